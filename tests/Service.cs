/*
 * Runs the IFPONTO service as a child process in its own temporary folder with conf, log and off
 * subfolders, and gives tests the means to check it. Start launches it with verbose logging on a
 * private port and gathers stdout and stderr into one buffer. Write, Read, Files and Reader seed
 * and inspect the folder, Until polls a condition, and Dispose kills the whole process tree.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

[assembly: Xunit.CollectionBehavior(MaxParallelThreads = -1)]

namespace tests
{
    /// <summary>
    /// The service (com.zaldera.ifponto.IFPONTO) run through the launcher in a folder of its own
    /// holding conf/, log/ and off/, as the README runs it.
    /// </summary>
    public sealed class Service : IDisposable
    {
        public readonly string folder = Run.Folder("conf", "log", "off");
        public readonly int webPort = Run.FreePort();
        private readonly StringBuilder output = new StringBuilder();
        private Process process;

        public void Start(params string[] settings)
        {
            ProcessStartInfo psi = new ProcessStartInfo("dotnet") { WorkingDirectory = folder, RedirectStandardOutput = true, RedirectStandardError = true };
            psi.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "java.dll"));
            psi.ArgumentList.Add("com.zaldera.ifponto.IFPONTO");
            // Verbosity 5 and this instance's web port come first, then the test's own settings,
            // such as --READERS 1,3,5.
            foreach (string s in new[] { "--VERBOSITY", "5", "--VERBOSITY_PORT", webPort.ToString() }.Concat(settings)) psi.ArgumentList.Add(s);
            process = Process.Start(psi);
            // The handlers run on pool threads, so the buffer is locked. Each line gets a trailing
            // newline so tests can match whole lines such as a Start line.
            process.OutputDataReceived += (o, e) => { lock (output) output.Append(e.Data).Append('\n'); };
            process.ErrorDataReceived += (o, e) => { lock (output) output.Append(e.Data).Append('\n'); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
        }

        public string Output { get { lock (output) return output.ToString(); } }

        public void Write(string path, string text) { File.WriteAllText(Path.Combine(folder, path), text); }

        public string Read(string path) { return File.ReadAllText(Path.Combine(folder, path)); }

        public string[] Files(string sub, string pattern) { return Directory.GetFiles(Path.Combine(folder, sub), pattern).OrderBy(f => f).ToArray(); }

        public void Reader(string nro, int clockPort, string more = "")
        {
            // The extra text is spliced in just before the closing brace, so it must begin with a
            // comma, as the timediff and centralizador settings do.
            Write("log/config_" + nro + ".json", "{\"nro\":\"" + nro + "\",\"ip\":\"127.0.0.1\",\"porta\":\"" + clockPort + "\",\"library\":\"ifdevice4j\",\"internal_delay\":\"1\"" + more + "}");
        }

        /// <summary>Waits, at most the given seconds, until the probe holds.</summary>
        public static async Task<bool> Until(Func<bool> probe, int seconds)
        {
            // Probes every 250 ms until the deadline, then once more after it, so a condition met
            // at the very end still counts.
            for (DateTime end = DateTime.UtcNow.AddSeconds(seconds); DateTime.UtcNow < end; await Task.Delay(250))
            {
                if (probe()) return true;
            }
            return probe();
        }

        /// <summary>
        /// Counts non-overlapping occurrences: "aXbXc" split on "X" gives three pieces, so the
        /// count is 2.
        /// </summary>
        public static int Count(string text, string part) { return text.Split(part).Length - 1; }

        /// <summary>Whether some process still holds the file open.</summary>
        public static bool Open(string path)
        {
            // Scans each process's fd links under the Linux /proc tree. Processes that vanish or
            // deny access are skipped by the catch.
            foreach (string proc in Directory.GetDirectories("/proc"))
            {
                try { if (Directory.GetFiles(proc + "/fd").Any(fd => new FileInfo(fd).LinkTarget == path)) return true; } catch (Exception) { }
            }
            return false;
        }

        public void Dispose()
        {
            if (process != null && !process.HasExited) process.Kill(true);
        }
    }
}
