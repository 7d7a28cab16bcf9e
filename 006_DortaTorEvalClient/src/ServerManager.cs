using System;

namespace DortaTor.EvalClient
{
    public abstract class ServerManager
    {
        public static ServerManager CreateServerManager(string host, string username, string password, string serverDir, string serverName)
        {
            // Matching is exact and case-sensitive, so a host such as LOCALHOST gets the SSH
            // manager.
            if (host == "localhost" || host == "127.0.0.1")
                return new LocalServerManager(serverDir, serverName);
            else
                return new SshServerManager(host, username, password, serverDir, serverName);
        }

        protected string Host { get; }
        protected string Username { get; }
        protected string Password { get; }
        protected string ServerDir { get; }
        protected string ServerName { get; }

        protected ServerManager(string host, string username, string password, string serverDir, string serverName)
        {
            Host = host;
            Username = username;
            Password = password;
            ServerDir = serverDir;
            ServerName = serverName;
        }

        // Server controls and status
        public abstract bool IsRunning { get; }
        public abstract Version Version { get; }
        public abstract void Start(String args = "");
        /// <summary>
        /// Both implementations treat an empty or blank pattern as "stop by ServerName".
        /// </summary>
        public abstract void Stop(String pattern = "");
        public abstract void Shutdown();
        public abstract void Reboot();

        // Utility functions
        public abstract string RunCommand(string command, bool synchronous);
    }
}
