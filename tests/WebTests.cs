/*
 * Exercises the service's VERBOSITY_PORT listener over raw TCP. Requests carrying users for a
 * reader number get a multipart answer with a PNG, and a request with no query returns the waiting
 * queue as JSON. A connection that sends nothing becomes a log client fed every log line. Web
 * holds the raw-request, PNG-size and startup helpers shared by the test classes, and the last
 * test drives Verbosity in-process.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using com.zaldera.utils;
using Xunit;

namespace tests
{
    /// <summary>Online user requests and log clients on VERBOSITY_PORT, as IFPONTO serves them.</summary>
    public static class Web
    {
        /// <summary>Sends one request line and reads the answer until the server closes.</summary>
        public static string Get(int port, string target)
        {
            // The request is written verbatim and the answer read until the server closes; the
            // 60-second receive timeout bounds a reply that never comes.
            using (TcpClient client = new TcpClient("127.0.0.1", port) { ReceiveTimeout = 60000 })
            {
                NetworkStream stream = client.GetStream();
                byte[] request = Encoding.ASCII.GetBytes("GET " + target + " HTTP/1.1\r\nHost: ifponto\r\n\r\n");
                stream.Write(request, 0, request.Length);
                MemoryStream answer = new MemoryStream();
                stream.CopyTo(answer);
                // Latin1 maps each byte to one char, so the PNG bytes survive and PngSize can turn
                // them back into bytes.
                return Encoding.Latin1.GetString(answer.ToArray());
            }
        }

        /// <summary>
        /// Users are escaped into the query; for example, [ becomes %5B.
        /// </summary>
        public static string Users(string json) { return Uri.EscapeDataString(json); }

        /// <summary>The width and height of the PNG in a multipart answer.</summary>
        public static string PngSize(string answer)
        {
            int png = answer.IndexOf("\u0089PNG", StringComparison.Ordinal);
            // After the 8-byte PNG signature come the IHDR length and type, 4 bytes each. So width
            // and height are the big-endian ints at offsets 16 and 20, and bytes 00 00 00 FA give
            // 250.
            byte[] b = Encoding.Latin1.GetBytes(answer.Substring(png + 16, 8));
            return ((b[0] << 24) | (b[1] << 16) | (b[2] << 8) | b[3]) + "x" + ((b[4] << 24) | (b[5] << 16) | (b[6] << 8) | b[7]);
        }

        public static async Task<Service> Started(int clockPort)
        {
            Service s = new Service();
            // A port of 0 writes no reader config, leaving the service with no reader.
            if (clockPort > 0) s.Reader("1", clockPort);
            s.Start();
            await Service.Until(() => s.Output.Contains("Server running on port"), 20);
            return s;
        }
    }

    public class OnlineRequestTests
    {
        [Fact]
        public async Task HoldersReachTheClockAndTheClientGetsTheDonePicture()
        {
            int port = Run.FreePort();
            clock.Clock clk = clock.Clock.start(port);
            using (Service s = await Web.Started(port))
            {
                string answer = await Task.Run(() => Web.Get(s.webPort, "/?nro=1&users=" + Web.Users("[{\"cod\":\"1\",\"codigo\":\"A1\",\"nome\":\"Ana\",\"nro_cartao\":[{\"nro\":\"1234567\"}]}]")));
                Assert.StartsWith("HTTP/1.1 200 OK\r\n", answer);
                Assert.Contains("Content-type: image/png\r\n", answer);
                Assert.Equal("250x250", Web.PngSize(answer));
                Assert.EndsWith("--BoundaryString--\r\n\r\n", answer);
                // The holder's card reaches the clock, and a result file records OK.
                Assert.Equal("[{\"rfid\":820999,\"nome\":\"Ana\",\"codigo\":\"A1\"}]", Run.Get(port, "users"));
                Assert.Contains("\"status\":\"OK\"", s.Read(s.Files("off", "result_1_*.json")[0]));
            }
            clk.stop();
        }
    }

    public class FailedRequestTests
    {
        [Fact]
        public async Task AHolderWithoutCardOrUsersThatAreNotJsonGetTheErrorAnswer()
        {
            int port = Run.FreePort();
            clock.Clock clk = clock.Clock.start(port);
            using (Service s = await Web.Started(port))
            {
                // Both requests run at once. The holder without nro_cartao fails with Cracha
                // invalido in the result file, and plain text fails as users.
                Task<string> noCard = Task.Run(() => Web.Get(s.webPort, "/?nro=1&users=" + Web.Users("{\"cod\":\"2\",\"codigo\":\"B2\",\"nome\":\"Bia\"}")));
                Task<string> notJson = Task.Run(() => Web.Get(s.webPort, "/?nro=1&users=nada"));
                Assert.StartsWith("HTTP/1.1 500 Internal Error\r\n", await noCard);
                Assert.StartsWith("HTTP/1.1 500 Internal Error\r\n", await notJson);
                Assert.Contains("Cracha invalido", s.Read(s.Files("off", "result_1_*.json")[0]));
            }
            clk.stop();
        }
    }

    public class QueueTests
    {
        [Fact]
        public async Task NoUsersGetsTheOnlinePictureAndNoQueryTheQueue()
        {
            using (Service s = await Web.Started(0))
            {
                // This service has no reader 9, so the request stays waiting and shows up in the
                // queue.
                Task<string> waiting = Task.Run(() => Web.Get(s.webPort, "/?nro=9&users=" + Web.Users("[{\"cod\":\"1\",\"nome\":\"Ana\"}]")));
                string queue = "";
                await Service.Until(() => (queue = Web.Get(s.webPort, "/")).Contains("\"nro\":\"9\""), 15);
                Assert.EndsWith("\r\n\r\n[{\"nro\":\"9\",\"users\":[{\"cod\":\"1\",\"nome\":\"Ana\"}]}]", queue);
                DateTime start = DateTime.UtcNow;
                // A request with no users is answered at once with the picture, without waiting
                // behind reader 9.
                string online = Web.Get(s.webPort, "/?nro=1");
                Assert.True(DateTime.UtcNow - start < TimeSpan.FromSeconds(5));
                Assert.StartsWith("HTTP/1.1 200 OK\r\n", online);
                Assert.Equal("250x250", Web.PngSize(online));
                // Request lines with no slash or no space after the target get the queue; a bad escape fails.
                Assert.StartsWith("HTTP/1.1 200 OK\r\n", Web.Get(s.webPort, "?nro=1"));
                Assert.StartsWith("HTTP/1.1 200 OK\r\n", Web.Get(s.webPort, "nada\r\n"));
                Assert.StartsWith("HTTP/1.1 500 Internal Error\r\n", Web.Get(s.webPort, "/?nro=1&users=%zz\r\n"));
                Assert.False(waiting.IsCompleted);
            }
        }
    }

    public class LogClientTests
    {
        /// <summary>
        /// Reads until the marker appears; the 10-second read timeout throws instead of waiting
        /// forever for a line that never comes.
        /// </summary>
        private static string Lines(NetworkStream stream, string until)
        {
            StringBuilder text = new StringBuilder();
            byte[] buffer = new byte[4096];
            stream.ReadTimeout = 10000;
            while (!text.ToString().Contains(until)) text.Append(Encoding.Latin1.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length)));
            return text.ToString();
        }

        [Fact]
        public async Task ASilentConnectionGetsEveryLogLineUntilItCloses()
        {
            using (Service s = await Web.Started(0))
            {
                TcpClient client = new TcpClient("127.0.0.1", s.webPort);
                // The test expects a connection that sends nothing for a while to be taken as a
                // log client, so the delay comes before any request.
                await Task.Delay(2000);
                Web.Get(s.webPort, "/?nro=1");
                string lines = Lines(client.GetStream(), "nro = 1\r\n");
                Assert.Contains("|com.zaldera.ifponto.UserWebRequest|| GET /?nro=1 HTTP/1.1\r\n", lines);
                client.Close();
                // The closed client is noticed only when a later log line is written to it, so up
                // to three more requests produce such lines.
                for (int i = 0; i < 3 && !s.Output.Contains("Client closed. Total: 0"); i++) Web.Get(s.webPort, "/?nro=1");
                Assert.True(await Service.Until(() => s.Output.Contains("Client closed. Total: 0"), 5), s.Output);
                // The server still answers after dropping the client.
                Assert.StartsWith("HTTP/1.1 200 OK\r\n", Web.Get(s.webPort, "/?nro=1"));
            }
        }

        [Fact]
        public void ServerRunRefusesABusyPortAndServesLogClients()
        {
            TcpListener busy = new TcpListener(System.Net.IPAddress.Any, 0);
            busy.Start();
            int busyPort = ((System.Net.IPEndPoint)busy.LocalEndpoint).Port;
            // checkPort is false for a port already bound, and serverRun returns false instead of
            // serving there.
            Assert.False(Verbosity.checkPort(busyPort));
            Assert.False(Verbosity.serverRun(busyPort));
            busy.Stop();
            int port = Run.FreePort();
            new System.Threading.Thread(() => Verbosity.serverRun(port)) { IsBackground = true }.Start();
            // checkPort turning false shows that the server thread has bound the port.
            Assert.True(SpinWait.SpinUntil(() => !Verbosity.checkPort(port), 5000));
            using (TcpClient client = new TcpClient("127.0.0.1", port))
            {
                // The log line only reaches a client the server has registered, so the test waits
                // for clients to be non-empty first.
                Assert.True(SpinWait.SpinUntil(() => Verbosity.clients != null && Verbosity.clients.size() > 0, 5000));
                new Log().verboseDEBUG("linha de teste");
                Assert.Contains("|tests.Log|| linha de teste\r\n", Lines(client.GetStream(), "linha de teste\r\n"));
            }
        }
    }
}
