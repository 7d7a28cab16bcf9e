using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace DortaTor.EvalClient
{
    /// <summary>
    /// Manages a server process on this machine; Reboot and Shutdown do nothing here.
    /// </summary>
    public class LocalServerManager : ServerManager
    {
        public LocalServerManager(string serverDir, string serverName) : base(null, null, null, serverDir, serverName) { }

        public override bool IsRunning {
            get {
                return 0 != Process.GetProcessesByName(ServerName).Length;
            }
        }

        public override Version Version {
            get {
                string version = "";

                // Get the version number of the process
                string serverPath = Path.Combine(ServerDir, ServerName);
                // If the plain name is missing, the latest versioned file in the directory is used
                // instead.
                if (!File.Exists(serverPath)) {
                    serverPath = new DirectoryDescriptor(ServerDir, "localhost", "", "").GetLatestFileVersion(ServerName);
                }

                using (var process = new Process()) {
                ProcessStartInfo startInfo = new ProcessStartInfo(serverPath, "--version");
                startInfo.UseShellExecute = false;
                startInfo.RedirectStandardOutput = true;
                process.StartInfo = startInfo;
                process.Start();
                // The process is waited on before its output is read, so large output could fill
                // the pipe and stop the process.
                process.WaitForExit();
                version = process.StandardOutput.ReadToEnd();
                }

                // [PLTF-2270] This only works if we have all four parts, make sure we do before we create the object
                while ((version).Split('.').Length < 4) {
                    version = version + ".0";
                }

                return new Version(version);
            }
        }

        public override void Start(string args = "")
        {
            string serverPath = Path.Combine(ServerDir, ServerName);
            if (!File.Exists(serverPath)) {
                serverPath = new DirectoryDescriptor(ServerDir, "localhost", "", "").GetLatestFileVersion(ServerName);
            }
            // Any running copy is killed before the new one starts.
            Stop();

            var process = new Process();
            ProcessStartInfo startInfo = new ProcessStartInfo(serverPath, args);
            startInfo.UseShellExecute = false;
            process.StartInfo = startInfo;
            process.Start();
        }

        public override void Stop(string pattern = "")
        {

            Process[] currentProcesses;
            // In this instance, the term 'pattern' refers to the side part of the server name:
            //    EvalServer : the QAPPA has the main server,
            //    EvalServerHelper: the DT1 halves require a helper process)

            if (!string.IsNullOrWhiteSpace(pattern)) {
                // The pattern is a regular expression matched anywhere in the process name, so it
                // can match unrelated processes.
                currentProcesses = Process.GetProcesses().Where(p => System.Text.RegularExpressions.Regex.IsMatch(p.ProcessName, pattern)).ToArray();
            } else {
                currentProcesses = System.Diagnostics.Process.GetProcessesByName(ServerName);
             }
              foreach (Process pi in currentProcesses)
                  {
                  pi.Kill();
            }
        }

        public override void Reboot()
        {
            // We cannot reboot our own system
        }

        public override void Shutdown()
        {
            // We cannot shutdown our own system
        }

        public override String RunCommand(string command, bool synchronous)
        {
            throw new NotImplementedException("LocalServerManager does not support executing commands. Use System.Process instead.");
        }
    }
}
