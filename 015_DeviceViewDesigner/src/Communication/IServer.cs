using System;
using System.Collections.Generic;

namespace DeviceViewDesigner.Communication
{
    // The type of window that was requested via communication
    public enum WindowTypeEnum
    {
        MainWindow,
        ToolbarWindow,
    }

    // The set of logical operations available via the communication interface.
    public enum WindowSetEnum
    {
        DeviceViewDesigner,
        ShowMainWindow,
        ShowToolbarWindow,
        Save,
        Set,
    }

    /// <summary>
    /// A named message server; set the name before StartServer.
    /// </summary>
    public interface IServer : IDisposable
    {
        // Defines the event that notifies subscribers that a new message was received.
        event EventHandler<EventArgs> NewMessageReceived;

        // Assigns the name to be used for this server instance.
        void SetName(string name);

        // Starts the server processing requests.
        void StartServer();

        // Asynchronously sends a message in a best-effort delivery procedure.
        void SendMessage(string message);

        // Gets all the messages received within the interval of time
        IEnumerable<string> GetMessages();
    }
}
