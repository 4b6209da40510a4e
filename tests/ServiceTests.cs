/*
 * Drives the service end to end against clock.Clock instances on free ports. Each test seeds
 * reader configs and queued files in a Service folder and starts the service. It then polls the
 * output, the off and log folders and the clock's HTTP endpoints until the expected effect shows.
 * The clock is stopped after the service is disposed, except in the cycle test, which stops it
 * inside.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace tests
{
    /// <summary>Which reader files start a worker, once each, with the global settings.</summary>
    public class ReaderDiscoveryTests
    {
        [Fact]
        public async Task ListedReadersStartOnceAndBadFilesAreSkipped()
        {
            int port = Run.FreePort();
            clock.Clock clk = clock.Clock.start(port);
            using (Service s = new Service())
            {
                s.Write("conf/ifponto.ini", "CLIENTID=abc\n");
                // Readers 1, 3 and 4 are valid, 2 lacks nro, and 5 is cut off mid-JSON. So only 1
                // and 3 of the listed 1,3,5 should produce status files.
                s.Reader("1", port, ",\"timediff\":\"-3\"");
                s.Reader("3", port);
                s.Reader("4", port);
                s.Write("log/config_2.json", "{\"ip\":\"127.0.0.1\"}");
                s.Write("log/config_5.json", "{\"nro\":");
                s.Start("--READERS", "1,3,5", "--SYNCTIME", "0");
                Assert.True(await Service.Until(() => s.Files("log", "status_*").Length == 2, 20), s.Output);
                // The CLIENTID from conf/ifponto.ini is expected among the reader's global
                // settings.
                Assert.Contains("\"CLIENTID\":\"abc\"", s.Read("log/status_3.json"));
                Assert.Contains("log/config_5.json - Erro em", s.Output);
                Assert.Contains("Sincronizacao de horario desabilitada.", s.Output);
                // With SYNCTIME 0 the clock is never set, so despite timediff -3 its time stays
                // within a minute of now. The Split takes the number after the first colon of the
                // answer.
                Assert.InRange(long.Parse(Run.Get(port, "time").Split(':', '}')[1]), DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 60, long.MaxValue);
                // The 32-second wait lets any restart or late start show up before the Start lines
                // are counted.
                await Task.Delay(32000);
                Assert.Equal(1, Service.Count(s.Output, "Start: 1\n"));
                Assert.Equal(1, Service.Count(s.Output, "Start: 3\n"));
                Assert.Equal(0, Service.Count(s.Output, "Start: 4\n"));
                Assert.False(File.Exists(Path.Combine(s.folder, "log", "status_4.json")));
                // A config file that failed to parse must not be left open by the service.
                Assert.False(Service.Open(Path.Combine(s.folder, "log", "config_5.json")));
            }
            clk.stop();
        }
    }

    /// <summary>Time sync, punch collection and the restart of a reader whose clock stopped.</summary>
    public class WorkerCycleTests
    {
        [Fact]
        public async Task PunchesAreCollectedOnceAndASilentClockEndsItsWorker()
        {
            int port = Run.FreePort();
            clock.Clock clk = clock.Clock.start(port);
            // The punch is on the clock before the service starts, so the first collection must
            // pick it up.
            Run.Post(port, "punch", "{\"rfid\":820999}");
            using (Service s = new Service())
            {
                s.Reader("7", port, ",\"timediff\":\"-3\"");
                s.Start();
                Assert.True(await Service.Until(() => s.Files("off", "off_7_*.json").Length == 1, 20), s.Output);
                // The collected punch is expected as NSR 2, and conf/7.nsr keeps that last NSR so
                // the punch is not collected again.
                Assert.StartsWith("[{\"nsr\":2,\"cartao\":\"1234567\",\"datahora\":\"", s.Read(s.Files("off", "off_7_*.json")[0]));
                Assert.Equal("2\n", s.Read("conf/7.nsr"));
                string status = s.Read("log/status_7.json");
                Assert.Contains("\"ultimo_nsr\":2", status);
                Assert.Contains("\"usuarios\":0", status);
                Assert.Contains("\"porta\":\"" + port + "\"", status);
                long clockTime = long.Parse(Run.Get(port, "time").Split(':', '}')[1]);
                // timediff -3 means the clock is set three hours behind UTC, which is 10800
                // seconds, with 10 seconds of slack each way.
                Assert.InRange(clockTime, DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 10800 - 10, DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 10800 + 10);
                // A second "NSR: 2 (2)" line shows that a later poll found nothing newer.
                Assert.True(await Service.Until(() => Service.Count(s.Output, "NSR: 2 (2)") == 2, 10), s.Output);
                Run.Post(port, "punch", "{\"rfid\":65537}");
                Assert.True(await Service.Until(() => s.Files("off", "off_7_*.json").Length == 2, 45), s.Output);
                Assert.StartsWith("[{\"nsr\":3,\"cartao\":\"100001\",", s.Read(s.Files("off", "off_7_*.json")[1]));
                Assert.Equal("3\n", s.Read("conf/7.nsr"));
                // Stopping the clock makes collection fail, and the worker is expected to be
                // started again, which gives a second Start: 7 line.
                clk.stop();
                Assert.True(await Service.Until(() => Service.Count(s.Output, "Start: 7\n") == 2, 90), s.Output);
                Assert.Contains("Falha ao tentar obter eventos.", s.Output);
            }
        }
    }

    /// <summary>Staff lists and biometrics queued as files in log/ for one reader.</summary>
    public class BatchTests
    {
        [Fact]
        public async Task BatchesReachTheClockAndOnlyDoneFilesAreDeleted()
        {
            int port = Run.FreePort();
            clock.Clock clk = clock.Clock.start(port);
            using (Service s = new Service())
            {
                s.Reader("8", port);
                // A1 has an active card, while B2's only card is marked ativo 0. The clock is
                // expected to hold A1's name without the accent and spaces.
                s.Write("log/list_8_a.json", "[{\"cod\":\"1\",\"codigo\":\"A1\",\"nome\":\"Jos\u00e9  Silva\",\"nro_cartao\":[{\"nro\":\"1234567\"}]},{\"cod\":\"2\",\"codigo\":\"B2\",\"nome\":\"Bia\",\"nro_cartao\":[{\"nro\":\"55\",\"ativo\":\"0\"}]}]");
                s.Write("log/list_8_b.json", "[{\"cod\":\"3\",\"codigo\":\"C3\",\"nome\":\"Caio\",\"nro_cartao\":[]}]");
                s.Write("log/bio_8_c.json", "[{\"cod\":\"1\",\"codigo\":\"A1\",\"nro_cartao\":[{\"nro\":\"1234567\"}],\"templates\":[\"T1\"]}]");
                s.Start();
                Assert.True(await Service.Until(() => s.Files("off", "result_8_*.json").Length == 3, 40), s.Output);
                // Only A1 lands on the clock; B2 gets result code 1 with Cracha invalido.
                Assert.Equal("[{\"rfid\":820999,\"nome\":\"JosSilva\",\"codigo\":\"A1\"}]", Run.Get(port, "users"));
                Assert.Contains("\"templates\":[\"T1\"]", Run.Get(port, "bio?rfid=820999"));
                string results = string.Concat(Array.ConvertAll(s.Files("off", "result_8_*.json"), File.ReadAllText));
                Assert.Contains("{\"cod\":\"2\",\"codigo\":\"B2\",\"status\":\"Cracha invalido\",\"cod_error\":1}", results);
                Assert.Contains("{\"cod\":\"1\",\"codigo\":\"A1\",\"status\":\"OK\",\"cod_error\":0}", results);
                // list_8_a and the bio file are removed once handled, while list_8_b, whose holder
                // has no card, is expected to stay.
                Assert.True(await Service.Until(() => s.Files("log", "list_8_*.json").Length == 1 && s.Files("log", "bio_8_*.json").Length == 0, 50), s.Output);
                Assert.True(File.Exists(Path.Combine(s.folder, "log", "list_8_b.json")));
            }
            clk.stop();
        }
    }

    /// <summary>Biometrics read on a centralizing reader's clock and handed to another reader.</summary>
    public class PrebioTests
    {
        [Fact]
        public async Task TemplatesReadOnTheCentralizerReachTheTargetReader()
        {
            int portA = Run.FreePort(), portB = Run.FreePort();
            clock.Clock a = clock.Clock.start(portA), b = clock.Clock.start(portB);
            // Only clock A has templates at first. The prebio file asks for them to be read there
            // through centralizer 10 and written to reader 11's clock B.
            Run.Post(portA, "bio", "[{\"rfid\":820999,\"templates\":[\"TA\"]}]");
            using (Service s = new Service())
            {
                s.Reader("11", portB);
                s.Reader("10", portA, ",\"centralizador\":\"1\"");
                s.Write("log/prebio_11_x.json", "[{\"cod\":\"1\",\"codigo\":\"A1\",\"nro_cartao\":[{\"nro\":\"1234567\"}]},{\"cod\":\"2\",\"codigo\":\"B2\",\"nro_cartao\":[{\"nro\":\"55\"}]}]");
                s.Start();
                Func<string> results = () => string.Concat(Array.ConvertAll(s.Files("off", "result_11_*.json"), File.ReadAllText));
                Assert.True(await Service.Until(() => results().Contains("{\"cod\":\"1\",\"codigo\":\"A1\",\"status\":\"OK\",\"cod_error\":0}") && Run.Get(portB, "bio?rfid=820999").Contains("\"templates\":[\"TA\"]"), 90), s.Output);
                // B2 has no templates on clock A, so it must produce neither a result nor a
                // processing failure.
                Assert.False(results().Contains("B2") || s.Output.Contains("Falha ao tentar processar: 'log/prebio_11_x.json'"), s.Output);
            }
            a.stop();
            b.stop();
        }
    }
}
