namespace DortaTor.Csa.Remoting
{
    /// <summary>
    /// Provides a class describing the port number and configuration for a remoting server port.
    /// </summary>
    public class RemotingServerPort
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RemotingServerPort"/> class.
        /// </summary>
        /// <param name="number">The TCP port number for the server.</param>
        /// <param name="enabled">A value indicating that the port is enabled to open when used.</param>
        public RemotingServerPort(int number, bool enabled)
        {
            this.Number = number;
            this.Enabled = enabled;
        }

        /// <summary>
        /// Gets the TCP port number for the remote server.
        /// </summary>
        public int Number { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether the port should open and listen when starting the remoting server.
        /// </summary>
        public bool Enabled { get; set; }
    }
}
