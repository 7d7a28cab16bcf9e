/*
 * Runs an interactive console that reads commands from standard input and forwards them to a
 * remote request client, handling a few commands locally first. The constructor turns command-line
 * arguments into an initial open command, and Run then prompts, reads lines and passes each one to
 * ProcessCommand until input ends. ProcessCommand handles cls, exit, close and open itself, runs a
 * fixed property test on "test" when connected, and otherwise sends the line to the client and
 * prints the reply. The client field is the shared connection state: open replaces it, close and
 * Dispose tear it down, and Run shows connection help while it is null.
 */
namespace DortaTor.Csa.Remoting.ConsoleClient
{
    using System;
    using DortaTor.Csa.Remoting.Clients;
    using DortaTor.Csa.Evaluation.Remoting;

    /// <summary>
    /// Console client for ACE or Framework host.
    /// </summary>
    public class ConsoleClient : IDisposable
    {
        /// <summary>
        /// Creates every request client and lives for the whole lifetime of this object.
        /// </summary>
        private readonly ClientManager manager = ClientManager.Create();
        /// <summary>
        /// Null means not connected; while null, ProcessCommand ignores any command it does not
        /// handle locally.
        /// </summary>
        private RequestClient client;
        private bool disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConsoleClient"/> class.
        /// </summary>
        public ConsoleClient(string[] args)
        {
            // Arguments are joined with single spaces, so {"host:9000", "2000;2000;30000"} becomes
            // "host:9000 2000;2000;30000", while null or empty args give no connection attempt.
            string connectTo = (args == null || args.Length < 1) ? string.Empty : string.Join(" ", args);

            // if arguments where provided, try connecting to the host
            if (!string.IsNullOrEmpty(connectTo))
            {
                ProcessCommand("open " + connectTo);
                // "help" reaches the host only if the open succeeded; otherwise the client is
                // still null and the command is ignored.
                ProcessCommand("help");
            }
        }
        
        /// <summary>
        /// Runs the console client.
        /// </summary>
        public void Run()
        {
            // Run returns only when standard input ends; otherwise the process ends through the exit command.
            for (; ; )
            {
                // show a message if client was not yet connected
                if (client == null)
                {
                    Console.WriteLine(Environment.NewLine + " Not connected.");
                    Console.WriteLine("Use OPEN <port> or OPEN <host:port [connectionTimeout;sendTimeout;receiveTimeout]> to open a connection.");
                    Console.WriteLine("The host can be an IP address, a DNS host or a machine name.");
                    Console.WriteLine("The optional timeouts are in milliseconds, their default values are 2,2 and 30 seconds respectively." + Environment.NewLine);
                }

                // read a command and process it
                Console.Write("> ");
                string line = Console.ReadLine();
                // ReadLine returns null once standard input is closed or exhausted.
                if (line == null)
                {
                    return;
                }

                ProcessCommand(line);
            }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources;
        /// <c>false</c> to release only unmanaged resources.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // The disposed flag turns repeated calls into no-ops, and a call with disposing false
            // releases nothing.
            if (!this.disposed && disposing)
            {
                if (this.manager != null)
                {
                    this.manager.Dispose();
                }

                this.TeardownClient();
                this.disposed = true;
            }
        }

        private void ProcessCommand(string command)
        {
            // do nothing for empty commands
            if (string.IsNullOrEmpty(command))
            {
                return;
            }

            // clear the screen command
            if (command.Equals("cls", StringComparison.OrdinalIgnoreCase))
            {
                Console.Clear();
                return;
            }

            // trim command, exit on "exit"
            command = command.Trim();
            if (command.Equals("exit", StringComparison.OrdinalIgnoreCase))
            {
                // Exit ends the process at once, without returning to Run or calling Dispose.
                Environment.Exit(0);
            }

            // teardown the client on "close"
            if (command.Equals("close", StringComparison.OrdinalIgnoreCase))
            {
                this.TeardownClient();
                return;
            }

            try
            {
                // open a connection
                if (command.StartsWith("open ", StringComparison.OrdinalIgnoreCase))
                {
                    // The current connection is dropped before the new one is tried, so a failed
                    // open leaves the client disconnected.
                    this.TeardownClient();
                    try
                    {
                        // Substring(4) keeps everything after "open", including the leading space,
                        // so "open host:9000" passes " host:9000". A bare "open" no longer ends
                        // with a space after trimming, so it does not match this branch.
                        this.client = this.manager.CreateRequestClient(command.Substring(4));
                    }
                    catch
                    {
                        this.TeardownClient();
                        // Rethrowing lets the outer handlers print the error while the loop keeps
                        // running.
                        throw;
                    }
                }
                else if (client != null)
                {
                    // Each setter is followed by a read-back of the same property, and the
                    // sequence ends with debugging off and Text output, which later Send calls run
                    // with.
                    if (command.Trim().Equals("test", StringComparison.OrdinalIgnoreCase))
                    {
                        string context = @"\System\Subsystem_1\AD9528 Eval Board\AD9528";

                        Console.WriteLine();

                        Console.WriteLine("Setting context to \"{0}\"", context);
                        client.ContextPath = context;
                        Console.WriteLine("  - Context is \"{0}\"", client.ContextPath);

                        Console.WriteLine("Setting debugging on");
                        client.DebuggingEnabled = true;
                        Console.WriteLine("  - Debugging is {0}", client.DebuggingEnabled);

                        Console.WriteLine("Setting debugging off");
                        client.DebuggingEnabled = false;
                        Console.WriteLine("  - Debugging is {0}", client.DebuggingEnabled);

                        Console.WriteLine("Setting output format to XML");
                        client.OutputFormat = RequestExecutorOutput.Xml;
                        Console.WriteLine("  - Output format is {0}", client.OutputFormat);

                        Console.WriteLine("Setting output format to TEXT");
                        client.OutputFormat = RequestExecutorOutput.Text;
                        Console.WriteLine("  - Output format is {0}", client.OutputFormat);

                    }
                    else
                        Console.WriteLine(this.client.Send(command));
                }
            }
            catch (AceOperationException ex)
            {
                Console.WriteLine("ERROR> Operation failed in ACE:");
                // The loop starts at ex itself, so the ACE message prints as the first "+" line
                // under the fixed header.
                for (Exception e = ex; e != null; e = e.InnerException)
                {
                    Console.WriteLine("+ " + e.Message);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("ERROR> " + ex.Message);
                // Other errors put the top message on the ERROR line and list only the inner chain
                // below it.
                for (Exception e = ex.InnerException; e != null; e = e.InnerException)
                {
                    Console.WriteLine("+ " + e.Message);
                }
            }
        }

        private void TeardownClient()
        {
            // The null check lets close, open and Dispose call this even when there is no
            // connection.
            if (this.client != null)
            {
                this.client.Dispose();
                this.client = null;
            }
        }
    }
}
