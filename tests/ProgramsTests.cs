/*
 * Runs three command-line programs as separate Java processes through Run.Java and checks their
 * standard output and exit codes. Each test works in a folder from Run.Folder, where files are
 * either prepared beforehand or written by one run and read by the next.
 */
using System.IO;
using System.Threading;
using Xunit;

namespace tests
{
    /// <summary>The command-line programs of the first commit, run as the README runs them.</summary>
    public class ProgramsTests
    {
        [Fact]
        public void UtilPrintsEachObjectButTheSecondAndTheCount()
        {
            var r = Run.Java(Run.Folder(), "com.zaldera.utils.Util");
            Assert.Equal(0, r.code);
            Assert.Contains("{\"a\":\"3\"}", r.output);
            Assert.DoesNotContain("{\"a\":\"2\"}", r.output);
            // The output lists the objects except the one whose a is 2, then ends with printed /
            // total, here 3 / 4.
            Assert.EndsWith("3 / 4\n", r.output);
        }

        [Fact]
        public void FiledirIterListsOldestFirstAndNeedsAFolder()
        {
            string folder = Run.Folder("d");
            File.WriteAllText(Path.Combine(folder, "d", "new"), "");
            File.WriteAllText(Path.Combine(folder, "d", "old"), "");
            // Backdating old puts it first even though it was written second, so the order follows
            // modification time. Without a folder argument the program exits with 1.
            File.SetLastWriteTimeUtc(Path.Combine(folder, "d", "old"), new System.DateTime(2020, 1, 1));
            var r = Run.Java(folder, "com.zaldera.utils.FiledirIter", "d");
            Assert.Equal("d/old\nd/new\n", r.output);
            Assert.Equal(1, Run.Java(folder, "com.zaldera.utils.FiledirIter").code);
        }

        [Fact]
        public void UserBuildsSavesAndReadsBackTheSortedList()
        {
            string folder = Run.Folder();
            File.WriteAllText(Path.Combine(folder, "h.json"),
                "[{\"rfid\":\"300\",\"name\":\"Carla\"},{\"rfid\":\"100\",\"name\":\"Ana\"},{\"rfid\":\"0\",\"name\":\"Zero\"},{\"rfid\":\"200\"},{\"rfid\":\"100\",\"name\":\"Ana Maria\"}]");
            // The duplicate rfid 100 keeps the later name and rfid 0 is dropped. Rfid 200, which
            // has no name, is counted but not printed, which gives two lines and Qty: 3.
            string expected = "100 - Ana Maria\n300 - Carla\nQty: 3\n";
            Assert.Equal(expected, Run.Java(folder, "com.zaldera.ifponto.User", "h.json").output);
            // The second run reads back users.ser, left by the first run, and prints the same
            // list.
            Assert.Equal(expected, Run.Java(folder, "com.zaldera.ifponto.User", "users.ser").output);
            Assert.Equal(1, Run.Java(folder, "com.zaldera.ifponto.User").code);
            File.WriteAllText(Path.Combine(folder, "none.json"), "[]");
            Assert.Equal("Qty: 0\n", Run.Java(folder, "com.zaldera.ifponto.User", "none.json").output);
            // An empty array and a missing serialized file both give an empty list rather than an
            // error.
            Assert.Equal("Qty: 0\n", Run.Java(folder, "com.zaldera.ifponto.User", "missing.ser").output);
        }
    }
}
