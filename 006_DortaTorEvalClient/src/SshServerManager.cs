/*
 * Controls a server on a remote host by running shell commands, each over its own SSH connection.
 * The server binary is the latest version GetLatestFileVersion finds in ServerDir over SFTP. Start
 * launches it detached with nohup. IsRunning requires both a process matching ServerName and a
 * netstat socket owned by one of its PIDs. Names and paths are single-quoted through ShellQuote
 * before reaching the shell.
 */
using System;
using System.IO;
using System.Threading;
using Renci.SshNet;

namespace DortaTor.EvalClient
{
    public class SshServerManager : ServerManager
    {
        /// <summary>
        /// Milliseconds to sleep before every command; zero means no delay.
        /// </summary>
        protected int SshDelay_ms { get; }

        public SshServerManager(string host, string username, string password, string serverDir, string serverName, int sshDelay_ms) : base(host, username, password, serverDir, serverName) {
            SshDelay_ms = sshDelay_ms;
        }

        public SshServerManager(string host, string username, string password, string serverDir, string serverName) : this(host, username, password, serverDir, serverName, 0) { }

        public override bool IsRunning {
            get {
                // PLTF-2264 switch to "netstat -tulpn" instead of "lsof -i4tcp"
                string pid = RunCommand("pgrep -f " + ShellQuote(ServerName), true);
                // pgrep prints one PID per line, and these are joined into a regex alternation.
                // For example, "123\n456\n" becomes 123|456.
                pid = string.Join("|", pid.Split(new[] { '\n', '\r', ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries));
                bool run1 = pid.Length > 0;
                // The pattern needs whitespace before the PID and a slash right after it, as in
                // netstat's PID/Program column. So PID 12 does not match 1234/server. If pgrep
                // found nothing, run1 is already false.
                pid = RunCommand("netstat -tulpn | grep -E " + ShellQuote("[[:space:]](" + pid + ")/"), true);
                bool run2 = pid.Length > 0;
                // Both checks must hold: a matching process exists and it owns a socket.
                return (run1 && run2);
            }
        }

        public override Version Version {
            get {
                // For backwards compatibility, we will still use this over a fixed path
                var remoteDir = new DirectoryDescriptor(ServerDir.Replace('\\', '/'), Host, Username, Password);
                string dstPath = remoteDir.GetLatestFileVersion(ServerName);
                string version = RunCommand(ShellQuote(dstPath) + " --version", true);

                // [PLTF-2270] This only works if we have all four parts, make sure we do before we create the object
                while((version).Split('.').Length < 4) {
                    version = version + ".0";
                }

                return new Version(version);
            }
        }

        private static string ShellQuote(string value)
        {
            // Wraps the value in single quotes and turns each embedded quote into '\'' so the
            // shell reads it literally. For example, it's becomes 'it'\''s', and null becomes ''.
            return "'" + (value ?? string.Empty).Replace("'", "'\\''") + "'";
        }

        private string logFileNameToFull(string logFileNameOnly)
        {
            string srvDir = ServerDir.Replace('\\', '/');

            // A blank name maps to /dev/null, which Start relies on by passing an empty name.
            if(!String.IsNullOrWhiteSpace(logFileNameOnly)) {return Path.Combine(srvDir, logFileNameOnly).Replace('\\', '/');}
            else {return "/dev/null"; }

        }

        public string ReadLog(int numLines = 50, string logFileNameOnly = "log.txt")
        {
            // head returns the first numLines lines of the log, not the newest ones.
            return RunCommand(String.Format("head -n {0} {1}", numLines, ShellQuote(logFileNameToFull(logFileNameOnly))), true);
        }

        public void StartAndLog(String args = "", string logFileNameOnly = "log.txt")
        {
            var remoteDir = new DirectoryDescriptor(ServerDir.Replace('\\', '/'), Host, Username, Password);

            // For backwards compatibility, we will still use this over a fixed path
            string dstPath = remoteDir.GetLatestFileVersion(ServerName);

            // Stop any existing servers
            Stop("");

            // Make sure server is executable
            string command = "chmod +x " + ShellQuote(dstPath);
            // Runs synchronously so the binary is executable before nohup launches it.
            RunCommand(command, true);

            // nohup with a trailing & detaches the server so the SSH command returns. stdout and
            // stderr both go to the log file. args is inserted unquoted and may hold several shell
            // words.
            command = "nohup " + ShellQuote(dstPath) + " " + args + " > " + ShellQuote(logFileNameToFull(logFileNameOnly)) + " 2>&1 &";
            RunCommand(command, true);
        }

        public override void Start(String args = "")
        {
            // The empty log name discards server output to /dev/null.
            StartAndLog(args, "");
        }

        public override void Stop(String pattern = "")
        {
            // With a pattern, pkill matches process names. Without one, every process whose full
            // command line matches ServerName gets SIGKILL, and xargs -r skips kill when pgrep
            // finds none.
            if (!string.IsNullOrWhiteSpace(pattern))
                RunCommand("pkill " + ShellQuote(pattern), true);
            else
                RunCommand("pgrep -f " + ShellQuote(ServerName) + " | xargs -r kill -9", true);
        }

        public override void Shutdown()
        {
            // Not awaited, since the host goes down with the connection.
            RunCommand("nohup poweroff &>/dev/null && exit", false);
        }

        public override void Reboot()
        {
            RunCommand("nohup reboot", false);

            // After a reboot we need to re-establish the SftpClient manually
            SftpClientFactory.DisconnectAllClients();
        }

        public override String RunCommand(string command, bool synchronous)
        {
            if (this.SshDelay_ms != 0) {
                Thread.Sleep(SshDelay_ms);
            }

            // A new SSH connection is opened and closed for each command; nothing is shared
            // between calls.
            SshClient client = new SshClient(Host, Username, Password);
            SshCommand cmd = null;
            try {
            client.Connect();
            cmd = client.CreateCommand(command);

            if (synchronous) {
                cmd.Execute();
            } else {
                // In asynchronous mode the command is only started, and the connection is closed
                // right after.
                cmd.BeginExecute();
            }
            client.Disconnect();

            return cmd.Result;
            } finally {
                if (cmd != null) {
                    cmd.Dispose();
                }
                // The command and client are disposed even when Connect or Execute throws.
                client.Dispose();
            }
        }
    }
}
