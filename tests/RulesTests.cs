/*
 * Checks the rules the jobs rely on: JSON parsing and writing, list splitting, the sorted holder
 * list, file and URL helpers, settings from ini files and command lines, card number conversion
 * and name cleaning. Log subclasses Verbosity so the tests can pass an instance to helpers that
 * take one. Each test builds its own input and folder, apart from the settings map taken from
 * IFPONTO_config.getParams.
 */
using System.IO;
using com.zaldera.ifponto;
using com.zaldera.utils;
using org.json.simple;
using org.json.simple.parser;
using Xunit;

namespace tests
{
    public class Log : Verbosity { }

    /// <summary>The rules the jobs rest on: JSON, lists, files, settings and card numbers.</summary>
    public class RulesTests
    {
        private static object Parse(string text) { return new JSONParser().parse(text); }

        [Fact]
        public void JsonRoundTripKeepsTypesAndEscapes()
        {
            // The C# text holds the accented character itself, not an escape. The round trip
            // therefore shows that the writer leaves it unescaped while it escapes the quote and
            // the newline.
            string text = "{\"a\":[1,2.5,true,null,\"x\\\"y\\n\u00e9\"],\"b\":{}}";
            JSONObject o = (JSONObject)Parse(text);
            JSONArray a = (JSONArray)o.get("a");
            Assert.IsType<java.lang.Long>(a.get(0));
            // Whole numbers parse as Long and decimals as Double.
            Assert.IsType<java.lang.Double>(a.get(1));
            Assert.IsType<java.lang.Boolean>(a.get(2));
            Assert.Null(a.get(3));
            Assert.Equal("x\"y\n\u00e9", a.get(4));
            Assert.Equal(text, o.toJSONString());
            // Both toJSONString and ToString reproduce the input exactly, keys in source order.
            Assert.Equal(text, Parse(o.ToString()).ToString());
        }

        [Fact]
        public void MalformedJsonGivesItsPositionAndLoadGivesNull()
        {
            ParseException e = Assert.Throws<ParseException>(() => Parse("[1,2"));
            // The position is a character index. For [1,2 it is 4, the end of the input; for
            // [1,2]x it is 5, where the extra x starts.
            Assert.Equal(4, e.getPosition());
            Assert.Equal(5, Assert.Throws<ParseException>(() => Parse("[1,2]x")).getPosition());
            string folder = Run.Folder();
            File.WriteAllText(Path.Combine(folder, "bad.json"), "[1,");
            File.WriteAllText(Path.Combine(folder, "obj.json"), "{\"a\":1}");
            File.WriteAllText(Path.Combine(folder, "ok.json"), "[{\"a\":1}]");
            Log v = new Log();
            // loadJSONArrayFile returns null instead of throwing for broken JSON, for a top-level
            // object and for a missing file.
            Assert.Null(Util.loadJSONArrayFile(v, Path.Combine(folder, "bad.json")));
            Assert.Null(Util.loadJSONArrayFile(v, Path.Combine(folder, "obj.json")));
            Assert.Null(Util.loadJSONArrayFile(v, Path.Combine(folder, "missing.json")));
            Assert.Equal(1, Util.loadJSONArrayFile(v, Path.Combine(folder, "ok.json")).size());
        }

        [Fact]
        public void ItemListSplitsKeepingOrSkippingEmptyFields()
        {
            ItemList kept = new ItemList("a, ,b,");
            // With the default comma separator, fields are trimmed and empty ones are kept, the
            // trailing one included. toString then joins them back without the spaces.
            Assert.Equal(new[] { "a", "", "b", "" }, kept.getArray());
            Assert.Equal("a,,b,", kept.toString());
            ItemList tokens = new ItemList("a;;b", ";", true);
            // The third argument, true, drops the empty fields.
            Assert.Equal(new[] { "a", "b" }, tokens.getArray());
            ItemList joined = new ItemList("a|b", "|");
            Assert.Equal("a|b", joined.toString());
            // An empty separator leaves the text whole.
            Assert.Equal(new[] { "a,b" }, new ItemList("a,b", "").getArray());
        }

        /// <summary>
        /// Gives each entry an nro of n plus its rfid, so lookups by either key can be checked.
        /// </summary>
        private static User Users(params string[] rfids)
        {
            JSONArray a = new JSONArray();
            foreach (string r in rfids)
            {
                JSONObject o = new JSONObject();
                o.put("rfid", r);
                o.put("nro", "n" + r);
                a.add(o);
            }
            return User.getUserList(a);
        }

        [Fact]
        public void UserListStaysSortedAndSurvivesSaveAndLoad()
        {
            User users = Users("5", "9", "3", "7", "0", "9");
            // Six rfids give four entries: the two 9s collapse into one and 0 is left out.
            Assert.Equal(4, users.size());
            Assert.Equal(new[] { 3, 5, 7, 9 }, Rfids(users));
            Assert.Equal("n7", users.getUserByRfid(7).get("nro"));
            Assert.Equal("9", users.getUserByNro("n9").get("rfid"));
            Assert.Null(users.getUserByRfid(4));
            // remove returns the head of the list, and that head changes when the first entry, 3,
            // is removed, so each result must replace the old reference.
            users = users.remove(5);
            Assert.Equal(new[] { 3, 7, 9 }, Rfids(users));
            users = users.remove(3);
            Assert.Equal(new[] { 7, 9 }, Rfids(users));
            // getJSON keeps the stored strings and the key order.
            Assert.Equal("[{\"rfid\":\"7\",\"nro\":\"n7\"},{\"rfid\":\"9\",\"nro\":\"n9\"}]", users.getJSON().toJSONString());
            string file = Path.Combine(Run.Folder(), "u.jdat");
            users.save(file);
            User back = User.load(file);
            Assert.Equal(new[] { 7, 9 }, Rfids(back));
            Assert.Equal("n9", back.getUserByRfid(9).get("nro"));
        }

        private static int[] Rfids(User users)
        {
            var list = new System.Collections.Generic.List<int>();
            // Walks the next links from the head, so the array shows the order in which entries
            // are linked.
            for (User u = users; u != null; u = u.next) list.Add(u.rfid);
            return list.ToArray();
        }

        [Fact]
        public void UtilJoinsUrlsTimesAndFiles()
        {
            Assert.Equal("a,b", Util.join(",", new[] { "a", "b" }));
            Assert.Equal("", Util.join(",", new string[0]));
            Assert.Equal("http://h:80/x", Util.getURL("http", "h", "80", "x").toString());
            // An unknown scheme gives null instead of an exception.
            Assert.Null(Util.getURL("nada", "h", "80", "x"));
            // Times are formatted in UTC as year-month-day hours:minutes:seconds, so 0 gives the
            // start of Unix time.
            Assert.Equal("1970-01-01 00:00:00", Util.unixTimestamp2Timestamp(java.lang.Long.valueOf(0)));
            Assert.Equal("2023-11-14 22:13:20", Util.unixTimestamp2Timestamp(java.lang.Long.valueOf(1700000000)));
            string folder = Run.Folder();
            string file = Path.Combine(folder, "a.json");
            JSONArray a = (JSONArray)Parse("[{\"x\":1}]");
            Assert.True(Util.saveJSONArray(new Log(), a, file));
            Assert.Equal("[{\"x\":1}]", File.ReadAllText(file));
            // Saving into a folder that does not exist returns false.
            Assert.False(Util.saveJSONArray(new Log(), a, Path.Combine(folder, "no", "a.json")));
            Assert.Equal("[{\"x\":1}]", Util.getFromFile(file, false).ToString());
            // With true, getFromFile returns raw bytes: the 9 characters of the saved array become
            // 9 bytes.
            Assert.Equal(9, ((byte[])Util.getFromFile(file, true)).Length);
            Assert.Null(Util.getFromFile(Path.Combine(folder, "missing"), false));
        }

        [Fact]
        public void GetoptsTakesKnownIniKeysAndDashedArguments()
        {
            java.util.HashMap settings = IFPONTO_config.getParams();
            string ini = Path.Combine(Run.Folder(), "ifponto.ini");
            // NOVA is not a known key and is dropped, the line with no key is skipped, and LOOP
            // keeps everything after the first =.
            File.WriteAllText(ini, "VERBOSITY=2\nNOVA=1\n=x\nLOOP=a=b\n");
            Getopts.parseIniFile(settings, ini);
            Assert.Equal("2", settings.get("VERBOSITY"));
            Assert.Equal("a=b", settings.get("LOOP"));
            Assert.False(settings.containsKey("NOVA"));
            Getopts.parseCommandLine(settings, new[] { "--VERBOSITY", "5", "READERS", "1" });
            Assert.Equal("5", settings.get("VERBOSITY"));
            // --VERBOSITY 5 sets the value, while READERS, given without dashes, ends up as an
            // empty string.
            Assert.Equal("", settings.get("READERS"));
            Assert.Equal(5, Getopts.getIntValue(settings, "VERBOSITY"));
            // Non-numeric and absent values both read as 0.
            Assert.Equal(0, Getopts.getIntValue(settings, "LOOP"));
            Assert.Equal(0, Getopts.getIntValue(settings, "NADA"));
        }

        [Fact]
        public void CardNumbersConvertBothWays()
        {
            // The seven digits split into two leading and five trailing digits: 12 × 65536 + 34567
            // = 820999.
            Assert.Equal(820999L, Device.convertRFID_nominal2code("1234567"));
            Assert.Equal(123L, Device.convertRFID_nominal2code("123"));
            // A letter or a leading space makes the conversion give 0.
            Assert.Equal(0L, Device.convertRFID_nominal2code("12a4567"));
            Assert.Equal(0L, Device.convertRFID_nominal2code(" 123"));
            Assert.Equal("1234567", Device.convertRFID_code2nominal(820999L));
        }

        [Fact]
        public void CleanAsciiCleansNamesAndPicksTheFirstActiveCard()
        {
            // The first holder's cards are, in order: one marked inactive, one without ativo or
            // nro, one with nro 22, and one with nro 33. The pick is 22, the first card with a
            // number that is not marked inactive.
            JSONArray a = (JSONArray)Parse("[{\"nome\":\"Jos\u00e9  Silva\\t\",\"nro_cartao\":[{\"nro\":\"11\",\"ativo\":\"0\"},{\"ativo\":\"1\"},{\"nro\":\"22\"},{\"nro\":\"33\"}]},"
                + "{\"nro_cartao\":[{\"nro\":\"44\",\"ativo\":\"0\"}]},{\"nome\":null}]");
            BatchRequest.cleanASCII(a);
            JSONObject first = (JSONObject)a.get(0), second = (JSONObject)a.get(1), third = (JSONObject)a.get(2);
            // The accented letter, both spaces and the tab are all removed.
            Assert.Equal("JosSilva", first.get("nome"));
            Assert.Equal("22", first.get("cracha"));
            // A missing name becomes empty, and a holder with only inactive cards gets 0. The
            // third holder, with a null name and no card list, gets no cracha key at all.
            Assert.Equal("", second.get("nome"));
            Assert.Equal("0", second.get("cracha"));
            Assert.False(third.containsKey("cracha"));
        }
    }
}
