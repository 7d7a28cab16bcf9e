namespace Hardware.IIOSupport
{
    using Renci.SshNet;

    /// <summary>
    /// Provides operations for using SSH Commands
    /// </summary>
    public interface ISSHProvider
    {
        /// <summary>
        /// Gets the ssh client.
        /// </summary>
        /// <value>
        /// The ssh client.
        /// </value>
        SshClient SSHClient { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is waiting for ip.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is waiting for ip; otherwise, <c>false</c>.
        /// </value>
        bool IsWaitingForIp { get; }
    }
}
