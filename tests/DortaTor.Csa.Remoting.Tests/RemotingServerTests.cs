/*
 * Starts the remoting host or the NetMQ host on a free loopback port with a TestRequestExecutor,
 * whose ClientKeys hold the port while a host is open. Each test then reaches the host through
 * ClientManager, a raw NetMQ request socket, or the console client run as a child process. A host
 * opens in its manager's constructor, or on a SettingsUpdated event once the configuration
 * switches the server on. It closes when the server is switched off or the manager is disposed.
 * The nested usings dispose the client side before the server.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Remoting.Clients;
using DortaTor.Csa.Remoting.Servers;
using NetMQ;
using NetMQ.Sockets;
using Xunit;

namespace DortaTor.Csa.Remoting.Tests
{
    public class RemotingServerTests
    {
        [Fact]
        public void ServerOnConfiguredPortTakesRequestFromClient()
        {
            // FreePort returns a loopback port the OS has just released, so the host can bind it.
            int port = FreePort();
            var executor = new TestRequestExecutor();

            // As the application installer does for /RemoteControlPort=<port>.
            using (new RemotingServerManager(executor, new SinglePortRemotingServerConfiguration(port)))
            using (var manager = ClientManager.Create())
            {
                // The host opens inside the manager's constructor and its port is already
                // registered with the executor, so one configured port gives one key.
                Assert.Equal(new[] { port }, executor.ClientKeys);

                // The client opens its channel when it is created, so this fails without a server.
                var client = manager.CreateRequestClient(port.ToString());

                // RemotingService runs each request on the WPF application's dispatcher; with no WPF
                // application running (as here) its reply is empty.
                Assert.Equal(string.Empty, client.Send("GET CONTEXT"));
            }
        }

        [Fact]
        public void NetMQServerAnswersOnConfiguredPort()
        {
            int port = FreePort();
            var executor = new TestRequestExecutor();

            // The NetMQ host takes the same configuration type as the remoting host and registers
            // its port the same way.
            using (new NetMQServerManager(executor, new SinglePortRemotingServerConfiguration(port)))
            using (var socket = new RequestSocket(">tcp://localhost:" + port))
            {
                Assert.Equal(new[] { port }, executor.ClientKeys);

                // A request socket must send before it may receive, because requests and replies
                // alternate.
                socket.SendFrame("GET CONTEXT");
                // The ten-second timeout turns a silent host into a failed assert instead of a
                // hung test.
                Assert.True(socket.TryReceiveFrameString(TimeSpan.FromSeconds(10), out string reply));
                Assert.Equal(string.Empty, reply);
            }
        }

        [Fact]
        public void SettingsUpdateOpensAndClosesTheHost()
        {
            int port = FreePort();
            var executor = new TestRequestExecutor();
            // ServerEnabled starts false, so the manager opens no host until Switch(true) raises
            // SettingsUpdated.
            var configuration = new SwitchableConfiguration(port);

            using (new RemotingServerManager(executor, configuration))
            using (var manager = ClientManager.Create())
            {
                Assert.Empty(executor.ClientKeys);
                // With no host, creating a client throws, which is what AssertNothingListens
                // requires.
                AssertNothingListens(manager, port);

                // Switch raises SettingsUpdated synchronously, so the next assert relies on the
                // manager opening the host inside that handler.
                configuration.Switch(true);
                Assert.Equal(new[] { port }, executor.ClientKeys);
                // Creating the client opens its channel, so a non-null client shows that the host
                // accepts connections.
                Assert.NotNull(manager.CreateRequestClient(port.ToString()));

                // Switching off must close the host and drop its key before Switch returns.
                configuration.Switch(false);
                Assert.Empty(executor.ClientKeys);
                AssertNothingListens(manager, port);
            }
        }

        [Fact]
        public void PortInUseLeavesServerClosedAndDisposeUnregisters()
        {
            var executor = new TestRequestExecutor();
            // Port 0 lets the OS choose, and the listener keeps that port bound on all addresses
            // while the server tries to open it.
            var taken = new TcpListener(IPAddress.Any, 0);
            taken.Start();
            try
            {
                int port = ((IPEndPoint)taken.LocalEndpoint).Port;
                // The constructor does not throw on a taken port, because the open fails quietly.
                using (new RemotingServerManager(executor, new SinglePortRemotingServerConfiguration(port)))
                {
                    // A host that failed to open registers no key.
                    Assert.Empty(executor.ClientKeys);
                }
            }
            finally
            {
                // Stopping in finally frees the port even when an assert above fails.
                taken.Stop();
            }

            int freePort = FreePort();
            // This manager is not in a using, so the key can be checked both before and after the
            // explicit Dispose.
            var server = new RemotingServerManager(executor, new SinglePortRemotingServerConfiguration(freePort));
            Assert.Equal(new[] { freePort }, executor.ClientKeys);
            server.Dispose();
            // Dispose unregisters the port from the executor.
            Assert.Empty(executor.ClientKeys);
        }

        [Fact]
        public void ConsoleClientOpensClosesAndExits()
        {
            int port = FreePort();
            using (new RemotingServerManager(new TestRequestExecutor(), new SinglePortRemotingServerConfiguration(port)))
            {
                // Connected at start-up: no "Not connected." before the first prompt; after close it shows.
                var output = RunConsoleClient(port.ToString(), "close", "exit");
                // Text before the first prompt is what the client printed at start-up, and text
                // after it is what the commands produced.
                int prompt = FirstPrompt(output);
                Assert.DoesNotContain("Not connected.", output.Substring(0, prompt));
                Assert.Contains("Not connected.", output.Substring(prompt));
            }

            // Nothing listens any more: the open fails with an error and the console stays not connected.
            var failed = RunConsoleClient(port.ToString(), "exit");
            // The host was disposed when the using ended, so the client's open at start-up fails
            // and its output begins with the error prompt.
            Assert.StartsWith("ERROR> ", failed);
            Assert.Contains("Not connected.", failed.Substring(0, FirstPrompt(failed)));
        }

        [Fact]
        public void ConsoleClientEndsWhenItsInputEnds()
        {
            // The console client executable is expected in the same folder as the test assembly.
            string exe = Path.Combine(Path.GetDirectoryName(typeof(RemotingServerTests).Assembly.Location), "DortaTor.Csa.Remoting.ConsoleClient.exe");
            // Mono exposes the type Mono.Runtime, and under Mono the .exe is run through the mono
            // launcher with its path quoted.
            bool mono = Type.GetType("Mono.Runtime") != null;
            var start = new ProcessStartInfo(mono ? "mono" : exe, mono ? "\"" + exe + "\"" : string.Empty)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            using (var process = Process.Start(start))
            {
                // Closing standard input gives the client end of input before any command is sent.
                process.StandardInput.Close();
                // Reading output in the background keeps the child from blocking on a full pipe,
                // and the task is not awaited.
                process.StandardOutput.ReadToEndAsync();
                // Returns false if the client is still running after 20000 ms.
                bool ended = process.WaitForExit(20000);
                if (!ended)
                {
                    // The kill keeps a client that never ends from outliving the test, and the
                    // assert below then fails.
                    process.Kill();
                }

                Assert.True(ended);
            }
        }

        private static int FirstPrompt(string output)
        {
            // Multiline makes ^ match at each line start, so this finds the first line beginning
            // with '> '; an 'ERROR> ' line does not match.
            var prompt = System.Text.RegularExpressions.Regex.Match(output, "^> ", System.Text.RegularExpressions.RegexOptions.Multiline);
            // The output is the failure message, so a missing prompt shows what the client
            // printed.
            Assert.True(prompt.Success, output);
            return prompt.Index;
        }

        private static void AssertNothingListens(ClientManager manager, int port)
        {
            // Windows reports EndpointNotFoundException, Mono the SocketException itself.
            var error = Record.Exception(() => manager.CreateRequestClient(port.ToString()));
            // When no exception is recorded, the message reads 'connected'.
            Assert.True(error is CommunicationException || error is SocketException, error?.ToString() ?? "connected");
        }

        private static string RunConsoleClient(string arguments, params string[] commands)
        {
            string exe = Path.Combine(Path.GetDirectoryName(typeof(RemotingServerTests).Assembly.Location), "DortaTor.Csa.Remoting.ConsoleClient.exe");
            bool mono = Type.GetType("Mono.Runtime") != null;
            // This uses the same launch rule as above, and under Mono the arguments follow the
            // quoted exe path.
            var start = new ProcessStartInfo(mono ? "mono" : exe, mono ? "\"" + exe + "\" " + arguments : arguments)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            using (var process = Process.Start(start))
            {
                // All commands are written before any output is read.
                foreach (var command in commands)
                {
                    process.StandardInput.WriteLine(command);
                }

                // ReadToEnd returns only when the client closes its output, and standard input
                // stays open here, so the commands themselves must make the client exit.
                string output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(60000));
                // The exit code is 0 even after a failed open, which the stopped-host run relies
                // on.
                Assert.Equal(0, process.ExitCode);
                return output;
            }
        }

        private static int FreePort()
        {
            // Binding port 0 on loopback lets the OS pick an unused port, and stopping the
            // listener releases it for the test.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// A configuration whose server can be switched on and off, as the application's settings do.
        /// </summary>
        private sealed class SwitchableConfiguration : IRemotingServerConfiguration
        {
            public SwitchableConfiguration(int port)
            {
                // A single configured port gives one key while the server is enabled.
                Ports = new[] { new RemotingServerPort(port, true) };
            }

            public event EventHandler SettingsUpdated;

            /// <summary>
            /// The default of false keeps the server off until Switch(true).
            /// </summary>
            public bool ServerEnabled { get; private set; }

            public IEnumerable<RemotingServerPort> Ports { get; }

            public void Switch(bool enabled)
            {
                // The value is set before the event is raised, so handlers that read ServerEnabled
                // see the new state.
                ServerEnabled = enabled;
                SettingsUpdated?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
