/*
 * Hosts a named-pipe server that waits for one client, reads its newline-terminated lines on a
 * background task, queues each non-empty line and raises NewMessageReceived for it, while callers
 * drain the queue through GetMessages. Outgoing strings are queued by SendMessage and written by a
 * delegate that the server loop installs only after a client connects. When a read fails or the
 * stream ends, the loop returns if shutdown was requested, and otherwise calls StartServer to
 * listen again. EndTask cancels the token and closes the pipe to break the blocking read, then
 * waits up to one second before disposing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DortaTor.Csa.Logging;

namespace DeviceViewDesigner.Communication
{
    /// <summary>
    /// Named pipe server to communicate with Device View Designer application
    /// </summary>
    public class NamedPipeServer : IServer
    {
        /// <summary>
        /// Filled by the server loop's thread and drained by GetMessages; each entry is one
        /// non-empty line from the client.
        /// </summary>
        private readonly Queue<string> receivedMessages = new Queue<string>();
        /// <summary>
        /// SendMessage adds to this queue and then runs messageToSend at once to empty it.
        /// </summary>
        private readonly Queue<string> messagesToSend = new Queue<string>();
        private Task task;
        /// <summary>
        /// Copy of tokenSource.Token that ServerLoop checks to tell a requested shutdown from an
        /// unexpected disconnect.
        /// </summary>
        private CancellationToken cancellationToken;
        private CancellationTokenSource tokenSource;
        private NamedPipeServerStream server;
        /// <summary>
        /// CreateNewPipe reads this, so SetName only takes effect on the next StartServer.
        /// </summary>
        private string pipeName = "testPipe";
        /// <summary>
        /// Set by ServerLoop after a client connects and bound to that connection's writer, so each
        /// restart replaces it.
        /// </summary>
        private Action messageToSend;
        private int retryCount;

        private const int MaxRetries = 10;
        private bool disposed;

        public event EventHandler<EventArgs> NewMessageReceived;

        public NamedPipeServer()
        {
            this.retryCount = 0;
        }

        /// <summary>
        /// Start new server task. This will create a new pipe if one does not exist.
        /// </summary>
        public void StartServer()
        {
            // These stay null if pipe creation throws, and the check below then skips starting a
            // task.
            StreamReader reader = null;
            StreamWriter writer = null;

            //If we already have a server running - kill it
            if (task != null && task.Status == TaskStatus.Running)
            {
                this.EndTask();
            }

            //Create new server pipe and reader/writer
            try
            {
                // If this throws, server keeps its previous value, but reader and writer stay
                // null.
                server = CreateNewPipe(out reader, out writer);
            }
            catch
            {
                TraceLogger.WriteLine("Error starting Device View Designer server named pipe");
            }

            //Start new server task as long as everything was created successfully
            if (reader != null && writer != null && server != null)
            {
                tokenSource = new CancellationTokenSource();
                cancellationToken = tokenSource.Token;

                // The streams go in as one state tuple, so the loop keeps using this connection's
                // objects even after the fields are replaced.
                task = Task.Factory.StartNew(this.ServerLoop, new Tuple<StreamReader, StreamWriter, NamedPipeServerStream>(reader, writer, server), tokenSource.Token);
            }
        }

        /// <summary>
        /// Get any enqueued client commands
        /// </summary>
        public IEnumerable<string> GetMessages()
        {
            // Runs lazily: items are dequeued only as the caller enumerates, until the queue is
            // empty at that moment.
            while (receivedMessages.Any())
            {
                yield return receivedMessages.Dequeue();
            }
        }

        /// <summary>
        /// Set the server name
        /// </summary>
        public void SetName(string name)
        {
            this.pipeName = name;
        }

        /// <summary>
        /// Write message to client
        /// </summary>
        public void SendMessage(string message)
        {
            // Writing happens on the caller's thread, through the current connection's writer.
            messagesToSend.Enqueue(message);
            messageToSend();
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // Set before EndTask, so a second Dispose call does nothing.
                    disposed = true;

                    EndTask();
                }
            }
        }

        #region Private Members
        
        private void EndTask()
        {
            if (this.task == null)
            {
                return;
            }

            // Cancelling before the close lets ServerLoop see the cancellation when its read
            // fails, so it returns instead of restarting.
            this.tokenSource.Cancel();

            this.server.Close();     //Will force exception in server thread

            // True when a restart comes from inside the server task itself. Waiting on it here
            // would only run out the timeout, and a running task cannot be disposed, so only the
            // references are dropped.
            if (this.task.Id == Task.CurrentId)
            {
                this.tokenSource.Dispose();
                this.tokenSource = null;
                this.task = null;
                return;
            }

            try
            {
                try
                {
                    // Wait throws AggregateException if the task faulted or was cancelled.
                    this.task.Wait(1000);   //Give it time to finish before forcing process to end

                    if (this.task.Status == TaskStatus.Running)
                    {
                        TraceLogger.WriteLine("Device View Designer Named Pipe Server did not close properly");
                    }
                }
                catch (AggregateException ae)
                {
                    // Cancellation is expected during shutdown; any other fault is logged.
                    if (!ae.InnerExceptions.Any(x => x is TaskCanceledException))
                    {
                        TraceLogger.WriteLine($"Unexpected exception while ending server task:\r\n{ae}");
                    }
                }
            }
            finally
            {
                this.tokenSource.Dispose();
                this.task.Dispose();
                this.tokenSource = null;
                this.task = null;
            }
        }

        private void ServerLoop(object param)
        {
            var state = param as Tuple<StreamReader, StreamWriter, NamedPipeServerStream>;
            var reader = state.Item1;
            var writer = state.Item2;
            var server = state.Item3;

            var message = default(string);

            server.WaitForConnection();

            this.messageToSend = ()=>
            {
                while (this.messagesToSend.Any())
                {
                    var messageToSend = this.messagesToSend.Dequeue();
                    writer.Write(messageToSend);
                    writer.Flush();
                }
            };

            while (true)
            {
                try
                {
                    // ReadLine blocks until a newline or end of stream. A null result means the
                    // client closed its end and is turned into an IOException so it takes the
                    // broken-pipe path.
                    message = reader.ReadLine();

                    if (message == null)
                    {
                        throw new IOException("Device View Designer Named Pipe Server closed unexpectedly");
                    }

                    // Empty lines are dropped without raising the event.
                    if (message.Length > 0)
                    {
                        receivedMessages.Enqueue(message);
                        message = string.Empty;

                        // Raised on the loop's thread after the enqueue, so a handler calling
                        // GetMessages sees this line.
                        OnNewMessageReceived();
                    }

                }
                catch (Exception e)
                {
                    //Can happen as result of closing the server pipe
                    if (e is IOException || e is InvalidOperationException)
                    {
                        if (cancellationToken.IsCancellationRequested)
                        {
                            return;
                        }

                        // The restart runs StartServer from within this task. Its EndTask takes
                        // the same-task branch, a new pipe and task are created, and this loop
                        // returns.
                        if (this.retryCount < MaxRetries)
                        {
                            TraceLogger.WriteLine("Exception caught in server loop {0}", e.StackTrace);
                            this.OnClientDisconnected();
                        }
                        return;
                    }
                    // Other exception types fault the task, and EndTask's Wait then logs them.
                    throw;
                }
            }
        }

        private void OnNewMessageReceived()
        {
            if (NewMessageReceived != null)
            {
                NewMessageReceived(this, EventArgs.Empty);
            }
        }

        private NamedPipeServerStream CreateNewPipe(out StreamReader reader, out StreamWriter writer)
        {
            // Allows up to two server instances under this name. The pipe uses message mode, but
            // reads are still split by line through the StreamReader.
            var pipeStream = new NamedPipeServerStream(pipeName, PipeDirection.InOut, 2, PipeTransmissionMode.Message, PipeOptions.Asynchronous);
         
            reader = new StreamReader(pipeStream);
            writer = new StreamWriter(pipeStream);

            return pipeStream;
        }

        #endregion

        /// <summary>
        /// Listens again under the current pipeName.
        /// </summary>
        private void OnClientDisconnected()
        {
            StartServer();
        }
    }
}
