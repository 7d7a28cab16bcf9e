using DortaTor.Csa;
using DortaTor.Csa.Transactions;
using Hardware.IIOSupport.Linux;

namespace Hardware.IIOSupport.Protocol.Linux
{
    /// <summary>
    /// The instance class for Write/Read iio command in Linux.
    /// </summary>
    /// /// <example>
    /// var writeReadHandler = this.AddNewContext&lt;SendLinuxCommandHandler&gt;();
    /// writeReadHandler.Cmd = &quot;cat /proc/mounts&quot;;
    /// writeReadHandler.CommitTransaction();
    ///  string deviceInfor = writeReadHandler.Result;
    /// </example>
    [ContextName("SendLinuxCommandHandler")]
    public class SendLinuxCommandHandler : IIOHandlerBase, ITransactionResult<string>
    {
        /// <summary>
        /// Gets or sets the full iio command text which need to be written.
        /// Example: iio_readdev –u ip:[192.168.3.1] -b 1024 ad74413r - t LTC2986 memory –g I2S-TDM-In
        /// </summary>
        public string Cmd { get; set; }

        /// <inheritdoc />
        public string Result { get; private set; }

        /// <inheritdoc />
        protected override void DoProtocolOperation()
        {
            // This throws when no SSH client is attached, so the command is never attempted
            // without a session.
            this.SSHClient.AssertNotNull(
                nameof(this.SSHClient),
                "SSH required to send Linux Commands");

            // A null Cmd leaves Result unchanged from any earlier run rather than clearing it.
            if (this.Cmd != null)
            {
                this.Result = LinuxHelpers.WriteRead(SSHClient, this.Cmd);
            }
        }
    }
}
