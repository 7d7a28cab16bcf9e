/*
 * Two environment-gated tests use a real SSH host. One writes a looping shell script as the server
 * and checks with pgrep after Start and after Stop. The other copies a file to the host and back
 * through FileManager, then removes the remote folder with a server manager's command.
 */
using System;
using System.IO;
using Xunit;

namespace DortaTor.EvalClient.Tests
{
    /// <summary>
    /// Server management and file copy over SSH/SFTP against an sshd on this machine. The settings
    /// come from the environment: EVALCLIENT_SSH_HOST must name this machine without being spelled
    /// "localhost" or "127.0.0.1", which the code treats as local (for example LOCALHOST), with
    /// EVALCLIENT_SSH_USER and EVALCLIENT_SSH_PASSWORD. Without them these tests do nothing.
    /// </summary>
    public class SshTests
    {
        /// <summary>
        /// Read once when the class loads; each is null when the variable is unset.
        /// </summary>
        private static readonly string Host = Environment.GetEnvironmentVariable("EVALCLIENT_SSH_HOST");
        private static readonly string User = Environment.GetEnvironmentVariable("EVALCLIENT_SSH_USER");
        private static readonly string Password = Environment.GetEnvironmentVariable("EVALCLIENT_SSH_PASSWORD");

        [Fact]
        public void ServerManagerStartsAndStopsTheServerAndRunsCommands()
        {
            // With no host configured, the test returns at once and counts as passed.
            if (Host == null) return;
            var dir = "/tmp/evalclient-" + Guid.NewGuid().ToString("N");
            var name = "standin" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var manager = ServerManager.CreateServerManager(Host, User, Password, dir, name);
            // The bracketed first letter keeps pgrep from matching its own command line. For a
            // name such as "standinab12cd34", the pattern "[s]tandinab12cd34_1.0.0" still matches
            // the script's path but not the literal text of the pattern. Empty output means no
            // process.
            Func<string> running = () => manager.RunCommand($"pgrep -f '[{name[0]}]{name.Substring(1)}_1.0.0'", true);
            try
            {
                Assert.IsType<SshServerManager>(manager);
                // The printf writes a script that sleeps in an endless loop under {name}_1.0.0,
                // the name the running check looks for. The echo proves the whole chain ran, and
                // its newline is part of the expected output.
                Assert.Equal("ready\n", manager.RunCommand($"mkdir -p {dir} && printf '#!/bin/sh\\nwhile :; do sleep 1; done\\n' > {dir}/{name}_1.0.0 && echo ready", true));

                manager.Start();
                Assert.NotEqual("", running());

                manager.Stop();
                Assert.Equal("", running());
            }
            finally
            {
                // Removes the remote folder whether or not the assertions passed.
                manager.RunCommand($"rm -rf {dir}", true);
            }
        }

        [Fact]
        public void FileManagerCopiesAFileToTheHostAndBack()
        {
            if (Host == null) return;
            var localDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            var remoteDir = "/tmp/evalclient-" + Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(localDir);
            File.WriteAllText(Path.Combine(localDir, "out.txt"), "to the platform");
            try
            {
                // The remote sub folder does not exist beforehand, so the upload itself must
                // create it for Exists to hold.
                var remote = new FileDescriptor(remoteDir + "/sub/out.txt", Host, User, Password);
                FileManager.Copy(new FileDescriptor(Path.Combine(localDir, "out.txt")), remote);
                FileManager.Copy(remote, new FileDescriptor(Path.Combine(localDir, "back.txt")));

                Assert.True(remote.Exists);
                Assert.Equal("to the platform", File.ReadAllText(Path.Combine(localDir, "back.txt")));
            }
            finally
            {
                Directory.Delete(localDir, true);
                // The server name "none" is never started; the manager is used only to run the
                // remote clean-up command.
                ServerManager.CreateServerManager(Host, User, Password, remoteDir, "none").RunCommand($"rm -rf {remoteDir}", true);
            }
        }
    }
}
