using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace TorbeZa.Tests
{
    /// <summary>
    /// The Mx2 module stand-in (stubs/Mx2Device), started fresh for a test on /dev/ttyUSB0.
    /// commands holds every command it received, in order.
    /// </summary>
    public sealed class Module : IDisposable
    {
        public const string link = "/dev/ttyUSB0";
        /// <summary>
        /// Walks up from the test binaries' folder, one parent at a time, to the first folder that
        /// holds "stubs". The script path and the manual copied in SupportTests are built from it.
        /// </summary>
        public static readonly string top = find_top();
        /// <summary>
        /// Filled from the process's output thread. Readers must take the same lock.
        /// </summary>
        public readonly List<string> commands = new List<string>();
        readonly Process process;

        public Module(string options = "")
        {
            process = new Process();
            // The options string is appended unquoted after the quoted script path, so it can
            // carry several arguments, such as "--boot-failures 9".
            process.StartInfo = new ProcessStartInfo("python3", "\"" + Path.Combine(top, "stubs", "Mx2Device", "mx2_device.py") + "\" " + options)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            process.OutputDataReceived += (sender, e) =>
            {
                if (e.Data != null)
                {
                    lock (commands)
                    {
                        commands.Add(e.Data);
                    }
                }
            };
            process.Start();
            process.BeginOutputReadLine();
            Stopwatch watch = Stopwatch.StartNew();
            // The loop ends once the ready line is seen or ten seconds pass. Each got call blocks
            // for up to 1.5 s, so the real wait can run a little past ten seconds. If the line
            // never comes, the constructor returns without an error.
            while (!got("stand-in on") && watch.ElapsedMilliseconds < 10000)
            {
                Thread.Sleep(20);
            }
        }

        /// <summary>Whether the stand-in has received the command (it logs it within a moment).</summary>
        public bool got(string command)
        {
            return count(command) > 0;
        }

        /// <summary>
        /// Returns how many lines contain the text as a substring, so "XNEWCA" also counts
        /// "XNEWCA4". It polls every 50 ms. Once a match is seen, it stops at the first poll after
        /// 300 ms have passed. With no match it keeps going to 1.5 s. For example, a match logged
        /// at 100 ms is counted at about 300 ms, so later lines within that window are counted too.
        /// </summary>
        public int count(string command)
        {
            Stopwatch watch = Stopwatch.StartNew();
            int found;
            do
            {
                Thread.Sleep(50);
                lock (commands)
                {
                    found = commands.FindAll(c => c.Contains(command)).Count;
                }
            }
            while (watch.ElapsedMilliseconds < (found > 0 ? 300 : 1500));
            return found;
        }

        static string find_top()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(folder, "stubs")))
            {
                folder = Path.GetDirectoryName(folder.TrimEnd('/'));
            }
            return folder;
        }

        public void Dispose()
        {
            if (!process.HasExited)
            {
                process.Kill();
                process.WaitForExit();
            }
            // Runs even when the process had already exited.
            File.Delete(link);
        }
    }
}
