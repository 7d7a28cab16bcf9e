namespace DortaTor.Csa.Remoting
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Provides a base remoting configuration that offers a single remoting server port.
    /// </summary>
    public class SinglePortRemotingServerConfiguration : IRemotingServerConfiguration
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SinglePortRemotingServerConfiguration"/> class.
        /// </summary>
        public SinglePortRemotingServerConfiguration(int portNumber)
        {
            this.Ports = new RemotingServerPort[]
            {
                new RemotingServerPort(portNumber, true)
            };
            this.ServerEnabled = true;
        }

        /// <inheritdoc />
        public event EventHandler SettingsUpdated;

        /// <inheritdoc />
        public bool ServerEnabled { get; private set; }

        /// <inheritdoc />
        public IEnumerable<RemotingServerPort> Ports { get; }
    }
}
