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
                var errors = p.StandardError.ReadToEndAsync();
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return (p.ExitCode, output, errors.Result);
            }
        }

        public static string Folder(params string[] subfolders)
        {
            string folder = Path.Combine(Path.GetTempPath(), "ifponto-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            foreach (string sub in subfolders) Directory.CreateDirectory(Path.Combine(folder, sub));
            return folder;
        }
    }
}
