/*
 * Runs the INI builder's entry point inside the test process with folder, INI-path and FTP-site
 * arguments, then checks the exit code and the INI it wrote. Each instance gets its own temporary
 * root holding local, common and ftp folders plus the INI path, and Dispose deletes the whole
 * root. For the online case a pyftpdlib server is started as a child process that serves the ftp
 * folder. It is killed in a finally block once Main returns, so it does not outlive the test even
 * when Main throws.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace EvalBoardINIbuilder.Tests
{
    /// <summary>
    /// Runs the builder's own Main on update folders the tests fill, and on an FTP server
    /// (Debian's python3-pyftpdlib) started on a free 127.0.0.1 port for the test.
    /// </summary>
    public class IniBuilderTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "ebi-" + Guid.NewGuid().ToString("N"));
        private readonly string local, common, ftp, ini;

        public IniBuilderTests()
        {
            local = Directory.CreateDirectory(Path.Combine(root, "local")).FullName;
            common = Directory.CreateDirectory(Path.Combine(root, "common")).FullName;
            ftp = Directory.CreateDirectory(Path.Combine(root, "ftp")).FullName;
            ini = Path.Combine(root, "out.ini");
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        private static void Touch(string folder, string name)
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, name), "setup");
        }

        /// <summary>
        /// Invokes the assembly's entry point by reflection and casts its result to the exit code.
        /// This requires Main to return an int and the assembly to be loadable by name from the
        /// test's dependencies.
        /// </summary>
        private static int Run(params string[] args)
        {
            return (int)System.Reflection.Assembly.Load("EvalBoardINIbuilder").EntryPoint.Invoke(null, new object[] { args });
        }

        private Process StartFtpServer(out int port)
        {
            // A listener bound to port 0 gets a free port from the system. It is stopped at once
            // so the FTP server can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            var server = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                "-m pyftpdlib -i 127.0.0.1 -p " + port + " -d \"" + ftp + "\"")
            {
                UseShellExecute = false,
                RedirectStandardError = true,
            });
            // Standard error is redirected and read asynchronously with an empty handler, so the
            // server's log output is drained and cannot fill the pipe.
            server.ErrorDataReceived += (s, e) => { };
            server.BeginErrorReadLine();
            // Tries to connect up to 100 times, 100 ms apart, so about 10 s in all. The first
            // connection that succeeds shows the server is listening. Otherwise the process is
            // killed and a timeout is thrown.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port))
                        return server;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            server.Kill();
            throw new TimeoutException("FTP server did not start");
        }

        [Fact]
        public void KeepsNewestUpdatePerBoardFromFoldersAndFtpSite()
        {
            Touch(common, "HSDACUpdate_EVAL-AD9000_1.0.0.0.exe");
            Touch(local, "HSDACUpdate_EVAL-AD9000_1.2.0.0.exe");
            Touch(local, "HSDACUpdate_EVAL-AD9000_1.1.0.0.exe");
            Touch(local, "HSDACUpdate_EVAL-AD5000_3.0.exe");
            Touch(ftp, "HSDACUpdate_EVAL-AD9000_1.3.0.0.exe");
            Touch(ftp, "HSDACUpdate_EVAL-AD5000_3.0.exe");
            // a file that is no update is skipped
            Touch(ftp, "readme.txt");
            // This update lies only in the site's boards sub folder, which is passed as the last
            // argument to Run.
            Touch(Path.Combine(ftp, "boards"), "HSDACUpdate_EVAL-AD6000_4.0.1.exe");

            int port;
            var server = StartFtpServer(out port);
            int code;
            try
            {
                // Arguments in order: local folder, common folder, INI path, FTP site and the sub
                // folder on the site.
                code = Run(local, common, ini, "ftp://127.0.0.1:" + port, "boards");
            }
            finally
            {
                server.Kill();
                server.WaitForExit(5000);
                server.Dispose();
            }

            // Items are expected sorted by board name, AD5000 before AD6000 before AD9000, and
            // each section, the last one included, ends with an empty line.
            Assert.Equal(0, code);
            var url = "ftp://127.0.0.1:" + port + "/";
            Assert.Equal(new[]
            {
                "[Settings]", "Type=ListView", "Caption=Evaluation Boards",
                "HeadingText=Select which Evaluation Board software should be installed.",
                "GroupText=Evaluation Boards", "CheckBoxes=1", "ColumnHeader=0", "NoItemSelection=1", "",
                // Same version local and online: the local one stays.
                "[Item 1]", "Text=EVAL-AD5000 (Version 3.0 - Local)", "Path=" + Path.Combine(local, "HSDACUpdate_EVAL-AD5000_3.0.exe"),
                "Arguments=/nolicense", "Checked=1", "Location=Local", "",
                // Found only in the sub folder given as dir.
                "[Item 2]", "Text=EVAL-AD6000 (Version 4.0.1 - Online)", "Path=" + url + "boards/HSDACUpdate_EVAL-AD6000_4.0.1.exe",
                "Arguments=/nolicense", "Checked=1", "Location=Online", "",
                // Newer online: both listed, the online one checked.
                "[Item 3]", "Text=EVAL-AD9000 (Version 1.2.0.0 - Local)", "Path=" + Path.Combine(local, "HSDACUpdate_EVAL-AD9000_1.2.0.0.exe"),
                "Arguments=/nolicense", "Checked=0", "Location=Local", "",
                "[Item 4]", "Text=EVAL-AD9000 (Version 1.3.0.0 - Online)", "Path=" + url + "/HSDACUpdate_EVAL-AD9000_1.3.0.0.exe",
                "Arguments=/nolicense", "Checked=1", "Location=Online", "",
            }, File.ReadAllLines(ini));
        }

        [Fact]
        public void FileNamesAreReadAndComparedByTheirVersionNumbers()
        {
            // 1.10 must win over 1.9, so version parts are compared as numbers, not as text.
            Touch(local, "HSDACUpdate_EVAL-AD1000_1.9.exe");
            Touch(local, "HSDACUpdate_EVAL-AD1000_1.10.exe");
            Touch(common, "HSDACUpdate_EVAL-AD2000_2.1.0.1.exe");
            Touch(common, "HSDACUpdate_EVAL-AD2000_2.1.exe");
            Touch(local, "HSDACUpdate_EVAL-AD3000_5.0.0.0_PRE-RELEASE.exe");
            Touch(local, "HSDACUpdate_EVAL-AD4000_beta.exe");
            Touch(local, "Setup_EVAL-AD5000_1.0.exe");

            // The FTP site argument is empty and no server is started, so the INI lists only the
            // folder files.
            Assert.Equal(0, Run(local, common, ini, ""));

            var text = File.ReadAllText(ini);
            Assert.Contains("Text=EVAL-AD1000 (Version 1.10 - Local)", text);
            // No 1.9 anywhere in the INI means the older AD1000 file is not listed at all, not
            // even unchecked.
            Assert.DoesNotContain("1.9", text);
            Assert.Contains("Text=EVAL-AD2000 (Version 2.1.0.1 - Local)", text);
            Assert.DoesNotContain("Version 2.1 -", text);
            Assert.Contains("Text=EVAL-AD3000 (Pre-Release Version 5.0.0.0 - Local)", text);
            // A version that is no number and a file that is no update are left out.
            Assert.DoesNotContain("AD4000", text);
            Assert.DoesNotContain("AD5000", text);
        }

        [Fact]
        public void UnwritableIniReturnsOne()
        {
            Touch(local, "HSDACUpdate_EVAL-AD1000_1.0.exe");

            // The missing folder is never created, so the INI cannot be written and Main is
            // expected to return 1.
            Assert.Equal(1, Run(local, common, Path.Combine(root, "missing", "out.ini"), ""));
        }
    }
}
