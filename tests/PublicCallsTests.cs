/*
 * Checks device calls that talk to a web service, using a local HttpListener server that stores
 * the method, path, user agent and body of the latest request. The server answers with the status
 * and text the test sets beforehand. The device is built directly from a JSONObject that names the
 * server's host, port and ONLINE path, so each test instance gets its own server on a free port.
 * Further tests cover sending standard output and error to a file, and looking up saved holders by
 * card or by key.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using com.zaldera.ifponto;
using com.zaldera.utils;
using org.json.simple;
using org.json.simple.parser;
using Xunit;

namespace tests
{
    /// <summary>A small web server on 127.0.0.1 that records each request and gives a set answer.</summary>
    public sealed class WebServer : IDisposable
    {
        public readonly int port = Run.FreePort();
        private readonly HttpListener listener = new HttpListener();
        public int status = 200;
        public string answer = "";
        public string method, path, agent, body;

        public WebServer()
        {
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            // Only one request is awaited at a time; Serve arms the next wait.
            listener.BeginGetContext(Serve, null);
        }

        private void Serve(IAsyncResult result)
        {
            HttpListenerContext c;
            // After Close, EndGetContext throws, and returning here ends the accept loop.
            try { c = listener.EndGetContext(result); } catch (Exception) { return; }
            // The next wait is armed before the current request is handled, so a second call
            // within the same test is also served.
            listener.BeginGetContext(Serve, null);
            method = c.Request.HttpMethod;
            path = c.Request.Url.PathAndQuery;
            agent = c.Request.UserAgent;
            body = new StreamReader(c.Request.InputStream).ReadToEnd();
            // HttpListener needs the status set before any body bytes are written.
            c.Response.StatusCode = status;
            byte[] b = Encoding.UTF8.GetBytes(answer);
            c.Response.OutputStream.Write(b, 0, b.Length);
            c.Response.Close();
        }

        public void Dispose() { listener.Close(); }
    }

    /// <summary>Public calls with no caller inside the project yet.</summary>
    public class PublicCallsTests : IDisposable
    {
        private readonly WebServer web = new WebServer();
        private readonly Device device;

        public PublicCallsTests()
        {
            JSONObject config = new JSONObject();
            config.put("nro", "w" + web.port);
            config.put("WEBHOST", "127.0.0.1");
            config.put("WEBPORT", web.port.ToString());
            config.put("ONLINE", "online.php");
            device = new IDClass(config);
        }

        public void Dispose() { web.Dispose(); }

        [Fact]
        public void GetUserOnlinePostsTheAccessAndReturnsTheAnswerLines()
        {
            web.answer = "liberado\r\nfim";
            // The CRLF answer comes back as lines joined with \n, plus a trailing \n.
            Assert.Equal("liberado\nfim\n", User.getUserOnline(device, "{\"cartao\":\"123\",\"sentido\":\"S\",\"canal\":\"2\",\"datahora\":\"2026-01-02 03:04:05\"}"));
            Assert.Equal("POST /online.php zaldeRa SIIN", web.method + " " + web.path + " " + web.agent);
            // The body is form-encoded in a fixed field order, with spaces sent as + and colons as
            // %3A.
            Assert.Equal("sentido=S&nro_leitor=w" + web.port + "&cartao=123&canal=2&datahora=2026-01-02+03%3A04%3A05", web.body);
            User.getUserOnline(device, "{}");
            // An empty object falls back to sentido I, card 0, channel 0 and the current time.
            Assert.Matches("^sentido=I&nro_leitor=w\\d+&cartao=0&canal=0&datahora=\\d{4}-\\d\\d-\\d\\d\\+\\d\\d%3A\\d\\d%3A\\d\\d$", web.body);
            Assert.Null(User.getUserOnline(device, "{cartao"));
            web.status = 500;
            // Malformed JSON and a 500 status both give null.
            Assert.Null(User.getUserOnline(device, "{}"));
        }

        [Fact]
        public void TurnConfirmationPostsTheAccessCode()
        {
            web.answer = "ok";
            Assert.Equal("ok\n", User.turnConfirmation(device, "{\"sentido\":\"E\",\"cod_cartao\":\"9\",\"cod_acesso\":\"77\"}"));
            // cod_pessoa defaults to 0 when it is absent, and cod_acesso is sent under the name
            // access_code.
            Assert.Equal("sentido=E&cod_cartao=9&cod_pessoa=0&access_code=77", web.body);
        }

        [Fact]
        public void GetoptsHttpHelpersShapeTheAnswers()
        {
            string host = "127.0.0.1", port = web.port.ToString();
            web.answer = "{\"a\":\"d'agua\"}";
            // A single object is wrapped in an array, and its apostrophe is replaced by a space.
            Assert.Equal("[{\"a\":\"d agua\"}]", Getopts.httpGetJSON(device, host, port, "x", "q=1").toJSONString());
            Assert.Equal("GET /x?q=1", web.method + " " + web.path);
            web.answer = "[1,2]";
            Assert.Equal("[1,2]", Getopts.httpJsonPost(device, host, port, "y", "", "{\"b\":2}").toJSONString());
            Assert.Equal("POST {\"b\":2}", web.method + " " + web.body);
            web.answer = "texto";
            // Text that is not JSON comes back as an array holding that one string.
            Assert.Equal("[\"texto\"]", Getopts.httpGetJSON(device, host, port, "x", "").toJSONString());
            web.answer = "l1\nl2";
            // Each answer line is followed by the separator, the last line included.
            Assert.Equal("l1;l2;", Getopts.httpGetContent(device, host, port, "c", "", ";"));
            Assert.Equal("l1|l2|", Getopts.httpSendFile(device, host, port, "f", "", "|", Encoding.ASCII.GetBytes("dados")));
            Assert.Equal("POST dados", web.method + " " + web.body);
            web.status = 202;
            // A 202 is refused just like a 404, so of the statuses shown here only 200 counts as
            // success.
            Assert.Null(Getopts.httpGetJSON(device, host, port, "x", ""));
            web.status = 404;
            Assert.Null(Getopts.httpGetJSON(device, host, port, "x", ""));
        }

        [Fact]
        public void EnableFileOutputAppendsSystemOutAndErrToTheFile()
        {
            string file = Path.Combine(Run.Folder(), "ifponto.log");
            Verbosity.enableFileOutput(file);
            java.lang.System.@out.println("saida");
            java.lang.System.err.println("erro");
            // The second call appends rather than truncating, and both streams land in the one
            // file in the order they were written.
            Verbosity.enableFileOutput(file);
            java.lang.System.@out.println("mais");
            Assert.Equal("saida\nerro\nmais\n", File.ReadAllText(file));
        }

        [Fact]
        public void SavedHoldersAreFoundByCardAndByKeyOfTheSameType()
        {
            Directory.CreateDirectory("conf");
            // Before anything is saved, a lookup by card finds nothing.
            Assert.Null(User.getUserByRfid(device, 7));
            JSONArray holders = (JSONArray)new JSONParser().parse("[{\"rfid\":\"7\",\"nome\":\"Ana\",\"id\":5},{\"rfid\":\"9\",\"nome\":\"Bia\"}]");
            User.getUserList(holders).save(device);
            // getUserByRfid takes a number, while rfid is stored as a string.
            Assert.Equal("Bia", User.getUserByRfid(device, 9).get("nome"));
            Assert.Equal("7", User.getUserByKey(device, "nome", "Ana").get("rfid"));
            // The parser reads 5 as a java.lang.Long, so only a Long key matches. An Integer 5 and
            // the string 5 find nothing, because the match compares type as well as value.
            Assert.Equal("7", User.getUserByKey(device, "id", java.lang.Long.valueOf(5)).get("rfid"));
            Assert.Null(User.getUserByKey(device, "id", java.lang.Integer.valueOf(5)));
            Assert.Null(User.getUserByKey(device, "id", "5"));
        }
    }
}
