/*
 * Launches processes and talks to local endpoints for the tests. Java starts the java.dll entry
 * under dotnet in a given folder and returns its exit code and both output streams. FreePort asks
 * the OS for an unused loopback port. Post and Get make one HTTP call to a clock on 127.0.0.1.
 * Folder makes a fresh temporary directory with named subfolders.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace tests
{
    /// <summary>Runs a class's main through the java launcher stand-in, as a user does.</summary>
    public static class Run
    {
        public static (int code, string output, string errors) Java(string folder, params string[] args)
        {
            ProcessStartInfo psi = new ProcessStartInfo("dotnet") { WorkingDirectory = folder, RedirectStandardOutput = true, RedirectStandardError = true };
            psi.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "java.dll"));
            foreach (string arg in args) psi.ArgumentList.Add(arg);
            using (Process p = Process.Start(psi))
            {
                // Standard error is drained in the background while standard output is read here,
                // so neither pipe can fill and stall the child.
                var errors = p.StandardError.ReadToEndAsync();
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return (p.ExitCode, output, errors.Result);
            }
        }

        public static int FreePort()
        {
            // Port 0 lets the OS pick a port; the port is read back and the listener released, so
            // the caller gets a number that was free at that moment.
            System.Net.Sockets.TcpListener l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            l.Start();
            int port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>POSTs JSON to the stand-in clock, as the tester's badge swipe does.</summary>
        public static string Post(int port, string path, string json)
        {
            using (System.Net.Http.HttpClient client = new System.Net.Http.HttpClient())
            {
                return client.PostAsync("http://127.0.0.1:" + port + "/" + path, new System.Net.Http.StringContent(json)).Result.Content.ReadAsStringAsync().Result;
            }
        }

        public static string Get(int port, string path)
        {
            using (System.Net.Http.HttpClient client = new System.Net.Http.HttpClient())
            {
                return client.GetStringAsync("http://127.0.0.1:" + port + "/" + path).Result;
            }
        }

        public static string Folder(params string[] subfolders)
        {
            // A GUID in N form (32 hex digits, no dashes) keeps concurrent tests from sharing a
            // folder.
            string folder = Path.Combine(Path.GetTempPath(), "ifponto-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            foreach (string sub in subfolders) Directory.CreateDirectory(Path.Combine(folder, sub));
            return folder;
        }
    }
}
