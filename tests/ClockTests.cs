/*
 * Drives a Device loaded by class name through each of its calls against a clock server started on
 * a free port, and checks what each call reads from or writes to that clock. xUnit builds a new
 * instance for every test, so each test gets its own clock and port, and Dispose stops the clock
 * afterwards. Punches, users and templates are seeded with Run.Post and then read back through the
 * device, or read straight from the clock over HTTP. The last tests stop the clock to check the
 * failure values, and run the device as a command-line program to check its exit codes.
 */
using System;
using com.zaldera.ifponto;
using org.json.simple;
using org.json.simple.parser;
using Xunit;

namespace tests
{
    /// <summary>IDClass, built as Device.main builds it, against the stand-in clock.</summary>
    public class ClockTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so the port is fixed before the
        /// clock starts and before the device configuration is built from it.
        /// </summary>
        private readonly int port = Run.FreePort();
        private readonly clock.Clock stand_in;
        private readonly Device device;

        public ClockTests()
        {
            stand_in = clock.Clock.start(port);
            device = Make(port);
        }

        public void Dispose() { stand_in.stop(); }

        /// <summary>
        /// Builds the configuration as string key/value pairs, with the port written as text and
        /// nro made unique per port. It then loads IDClass by name and calls its JSONObject
        /// constructor through reflection, as happens when a class is chosen at run time.
        /// </summary>
        internal static Device Make(int port)
        {
            JSONObject config = new JSONObject();
            config.put("ip", "127.0.0.1");
            config.put("porta", port.ToString());
            config.put("nro", "c" + port);
            config.put("library", "ifdevice4j");
            java.lang.Class type = java.lang.Class.forName("com.zaldera.ifponto.IDClass", null);
            // The parameter list holds the Java class literal of JSONObject, so getConstructor
            // finds the one-argument constructor that takes the configuration.
            return (Device)type.getConstructor(new[] { ikvm.@internal.ClassLiteral<JSONObject>.Value }, null).newInstance(new object[] { config }, null);
        }

        private static JSONArray Json(string text) { return (JSONArray)new JSONParser().parse(text); }

        private static long Now() { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }

        [Fact]
        public void GetTimeReadsTheClock()
        {
            // getTime gives milliseconds, so dividing by 1000 gives seconds, which are compared
            // with the host clock with five seconds of slack either way.
            Assert.InRange(device.getTime().getTime() / 1000, Now() - 5, Now() + 5);
        }

        [Fact]
        public void SetTimeShiftsTheClockByHours()
        {
            Assert.True(device.setTime(-3));
            // An argument of -3 moves the clock back three hours: 3 × 3600 = 10800 seconds, with
            // the same five-second margin.
            Assert.InRange(device.getTime().getTime() / 1000, Now() - 10800 - 5, Now() - 10800 + 5);
        }

        [Fact]
        public void GetInfoCopiesTheClockCounts()
        {
            Run.Post(port, "punch", "{\"rfid\":5}");
            JSONObject config = new JSONObject();
            device.getInfo(config);
            // One punch brings the count to 2, so a fresh clock starts counting at 1. getInfo
            // writes that count under nsr and the holder count under usuarios into the object it
            // is given.
            Assert.Equal("2", config.get("nsr").ToString());
            Assert.Equal("0", config.get("usuarios").ToString());
        }

        [Fact]
        public void GetEventsTurnsPunchesIntoCardsAndTimes()
        {
            JSONArray none = new JSONArray();
            // With no punches, getEvents adds nothing and returns the same number as getNsr. Its
            // return value is therefore the last record number, not the number of records added.
            Assert.Equal(device.getNsr(), device.getEvents(none));
            Assert.Equal(0, none.size());
            Run.Post(port, "time", "{\"time\":1700000000}");
            Run.Post(port, "punch", "{\"rfid\":820999}");
            Run.Post(port, "punch", "{\"rfid\":65537}");
            JSONArray punches = new JSONArray();
            // The two punches after the seeded time take numbers 2 and 3, and 3, the last, is
            // returned.
            Assert.Equal(3, device.getEvents(punches));
            // Card code 820999 comes back as nominal 1234567, which matches 12 × 65536 + 34567.
            // The time prefix stops before the last seconds digit, so punches taken within ten
            // seconds of 1700000000 still match.
            Assert.StartsWith("[{\"nsr\":2,\"cartao\":\"1234567\",\"datahora\":\"2023-11-14 22:13:2", punches.toJSONString());
            // 65537 = 1 × 65536 + 1, so it is written as 1 followed by the five digits 00001.
            Assert.Equal("100001", ((JSONObject)punches.get(1)).get("cartao"));
        }

        [Fact]
        public void SendUsersSendsValidBadgesAndReportsEachHolder()
        {
            JSONArray result = new JSONArray();
            // The invalid badge is reported ahead of the valid holder, and the return of 1 counts
            // only the holder that was sent. Each result copies cod and codigo from its input and
            // adds a status and a cod_error of 0 or 1.
            Assert.Equal(1, device.sendUsers(Json("[{\"cod\":\"1\",\"codigo\":\"A1\",\"nome\":\"Ana\",\"cracha\":\"1234567\"},{\"cod\":\"2\",\"codigo\":\"B2\",\"nome\":\"Bia\",\"cracha\":\"x\"}]"), result));
            Assert.Equal("[{\"cod\":\"2\",\"codigo\":\"B2\",\"status\":\"Cracha invalido\",\"cod_error\":1},{\"cod\":\"1\",\"codigo\":\"A1\",\"status\":\"OK\",\"cod_error\":0}]", result.toJSONString());
        }

        [Fact]
        public void GetUsersReadsTheStoredHolders()
        {
            Run.Post(port, "users", "[{\"rfid\":7,\"nome\":\"Ana\",\"codigo\":\"A1\"}]");
            // Holders posted straight to the clock come back from getUsers with the same values
            // and the same key order.
            Assert.Equal("[{\"rfid\":7,\"nome\":\"Ana\",\"codigo\":\"A1\"}]", device.getUsers().toJSONString());
        }

        [Fact]
        public void SendBioStoresTemplatesByBadge()
        {
            JSONArray result = new JSONArray();
            Assert.Equal(1, device.sendBio(Json("[{\"cod\":\"1\",\"codigo\":\"A1\",\"cracha\":\"1234567\",\"templates\":[\"T1\"]}]"), result));
            Assert.Equal("OK", ((JSONObject)result.get(0)).get("status"));
            // Reads the clock's bio endpoint directly to show that the templates were stored under
            // card code 820999, the code form of badge 1234567.
            Assert.Contains("\"templates\":[\"T1\"]", new System.Net.Http.HttpClient().GetStringAsync("http://127.0.0.1:" + port + "/bio?rfid=820999").Result);
        }

        [Fact]
        public void GetBioFillsOnlyHoldersWithTemplates()
        {
            Run.Post(port, "bio", "[{\"rfid\":820999,\"templates\":[\"T1\",\"T2\"]}]");
            JSONArray holders = Json("[{\"cracha\":\"1234567\"},{\"cracha\":\"99\"}]");
            // Only the holder whose badge has templates on the clock is counted and gets a
            // templates key; the other object is left as it was.
            Assert.Equal(1, device.getBio(holders));
            Assert.Equal("[{\"cracha\":\"1234567\",\"templates\":[\"T1\",\"T2\"]},{\"cracha\":\"99\"}]", holders.toJSONString());
        }

        [Fact]
        public void AClockThatDoesNotAnswerFailsEveryOperation()
        {
            // Every call below runs after the clock has stopped: reads give null or -1, counts
            // give 0, and setTime gives false.
            stand_in.stop();
            JSONArray result = new JSONArray();
            Assert.Null(device.getTime());
            Assert.False(device.setTime(0));
            Assert.Equal(-1, device.getEvents(new JSONArray()));
            Assert.Null(device.getUsers());
            Assert.Equal(0, device.getBio(Json("[{\"cracha\":\"1\"}]")));
            Assert.Equal(0, device.sendUsers(Json("[{\"cod\":\"1\",\"codigo\":\"A1\",\"cracha\":\"1\"}]"), result));
            Assert.Equal(0, device.sendBio(Json("[{\"cod\":\"1\",\"codigo\":\"A1\",\"cracha\":\"1\",\"templates\":[\"T\"]}]"), result));
            // Both send calls append to the same result array, so it ends with one
            // communication-failure entry per call, each with cod_error 1.
            Assert.Equal("[{\"cod\":\"1\",\"codigo\":\"A1\",\"status\":\"Falha de comunicacao\",\"cod_error\":1},{\"cod\":\"1\",\"codigo\":\"A1\",\"status\":\"Falha de comunicacao\",\"cod_error\":1}]", result.toJSONString());
        }

        [Fact]
        public void DeviceToolRunsACommandAndReportsItsErrors()
        {
            string folder = Run.Folder();
            Run.Post(port, "punch", "{\"rfid\":820999}");
            string[] settings = { "ip", "127.0.0.1", "porta", port.ToString(), "nro", "1", "library", "ifdevice4j" };
            // Runs the device as a program through Device's main, passing type, command, input
            // file and then the settings as key/value pairs.
            var events = Run.Java(folder, Args("IDClass", "getEvents", "-", settings));
            Assert.Equal(0, events.code);
            Assert.Contains("[{\"nsr\":2,\"cartao\":\"1234567\",", events.output);
            var usage = Run.Java(folder, "com.zaldera.ifponto.Device", "IDClass", "getTime");
            // With too few arguments the program exits with 1 and lists every command on stderr as
            // a tab-indented line.
            Assert.Equal(1, usage.code);
            foreach (string cmd in new[] { "getTime", "setTime", "getInfo", "getEvents", "sendUsers", "getUsers", "sendBio", "getBio" }) Assert.Contains("\t" + cmd + "\n", usage.errors);
            // An unknown type exits with 2, and sendUsers with an input file it cannot read exits
            // with 10.
            Assert.Equal(2, Run.Java(folder, Args("Nada", "getTime", "-", settings)).code);
            Assert.Equal(10, Run.Java(folder, Args("IDClass", "sendUsers", "nada.json", settings)).code);
        }

        private static string[] Args(string type, string cmd, string file, string[] settings)
        {
            // The order is main class, type, command and file, followed by the flat key/value
            // settings.
            var args = new System.Collections.Generic.List<string> { "com.zaldera.ifponto.Device", type, cmd, file };
            args.AddRange(settings);
            return args.ToArray();
        }
    }
}
