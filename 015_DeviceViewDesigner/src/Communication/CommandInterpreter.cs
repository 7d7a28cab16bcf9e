/*
 * Turns messages from an IServer into window operations and replies. StartServer names the server,
 * subscribes to its message event and starts it. On each event, every pending message is read,
 * deserialized into a WindowHandleRequest, dispatched on its WindowSet, and answered with one
 * serialized WindowHandleResponse. StartServer may be called only once per instance, and Dispose
 * detaches the handler.
 */
using System;
using DortaTor.Csa;
using DeviceViewDesigner.DataObjects;

namespace DeviceViewDesigner.Communication
{
    public sealed class CommandInterpreter : IDisposable
    {
        private readonly IServer server;
        private readonly IWindowFactory windowFactory;
        private bool serverStarted = false;

        public CommandInterpreter(IServer server, IWindowFactory windowFactory)
        {
            server.AssertNotNull(nameof(server));
            windowFactory.AssertNotNull(nameof(windowFactory));
            this.server = server;
            this.windowFactory = windowFactory;
        }

        public void StartServer(string serverName)
        {
            serverName.AssertNotNullOrEmpty(nameof(serverName));
            // The flag makes a second call throw instead of subscribing the handler twice, which
            // would answer every message twice.
            if (serverStarted)
            {
                throw new InvalidOperationException("Server is already started");
            }

            serverStarted = true;
            server.SetName(serverName);
            // Subscribing before StartServer means messages that arrive as soon as the server runs
            // already reach the handler.
            server.NewMessageReceived += OnMessageReceived;
            server.StartServer();
        }

        public void Dispose()
        {
            server.NewMessageReceived -= OnMessageReceived;
        }

        private void OnMessageReceived(object sender, EventArgs e)
        {
            var messages = server.GetMessages();
            foreach (string msg in messages)
            {
                // Starts as the Done reply, which is what ShowMainWindow, ShowToolbarWindow, Set
                // and any unlisted WindowSet value send back.
                string response = new WindowHandleResponse("Done").Serialize();
                WindowHandleRequest request = WindowHandleRequest.Deserialize(msg);
                switch (request.WindowSet)
                {
                    case WindowSetEnum.DeviceViewDesigner:
                        WindowHandles win = windowFactory.GetWindows(request.FilePath, request.ExtensionId, false);
                        if (win != null)
                        {
                            // Window handles travel as 32-bit integers; a null result from the
                            // factory is reported as an error text instead.
                            response = new WindowHandleResponse(win.MainViewHandle.ToInt32(), win.ToolbarHandle.ToInt32()).Serialize();
                        }
                        else
                        {
                            response = new WindowHandleResponse("Unable to get window handles").Serialize();
                        }
                        break;
                    case WindowSetEnum.ShowMainWindow:
                        WindowFactory.Show(request.ExtensionId, WindowTypeEnum.MainWindow);
                        break;
                    case WindowSetEnum.ShowToolbarWindow:
                        WindowFactory.Show(request.ExtensionId, WindowTypeEnum.ToolbarWindow);
                        break;
                    case WindowSetEnum.Save:
                        var diagramXml = WindowFactory.GetDeviceDiagramXml(request.ExtensionId);
                        response = new WindowHandleResponse(diagramXml).Serialize();
                        break;
                    case WindowSetEnum.Set:
                        WindowFactory.SetDevice(request.ExtensionId);
                        break;
                }
                // Sent inside the loop, so a batch of three messages yields three replies in the
                // same order.
                server.SendMessage(response);
            }
        }
    }
}
