/*
 * Shared base for the IIO protocol handlers. It resolves the active context, marks the controller
 * busy while a handler holds its lock and ready again when unlocking, and looks up devices,
 * channels and attributes by name. The context comes first from the controller's context info
 * provider, then from the shared context collection by ControllerUri, and then from the provider
 * again after a system info refresh. For USB controllers with a serial URI, locking also extracts
 * the COM port that FirmwareLoadHandler uses. Network controllers that have an SSH provider expose
 * an SSH client for the device tree handlers.
 */
using System;
using System.Linq;
using DortaTor.Csa;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Transactions;
using Hardware.IIOSupport.InfoClasses;
using Renci.SshNet;

namespace Hardware.IIOSupport.Protocol
{
    public abstract class IIOHandlerBase : DortaTor.Csa.Hardware.ProtocolHandler
    {
        protected string ComPort { get; set; } = string.Empty;

        [TransactionProperties]
        public string ControllerUri { get; set; }

        /// <summary>
        /// Evaluated again on every access, so repeated reads repeat the lookup, and a miss can
        /// trigger a controller refresh each time.
        /// </summary>
        protected IIOContext ActiveContext
        {
            get
            {
                if (!this.TryGetContextFromController(out IIOContext ctx))
                {
                    TraceLogger.WriteLine("Could not acquire context from the controller.\nSearching for context using the ControllerUri... " + this.ControllerUri);
                    // Reaching this point without a ControllerUri fails;
                    // TryGetContextFromController has already filled it from the provider's
                    // identifier when one existed.
                    this.ControllerUri.AssertNotNullOrEmpty("ControllerUri");

                    if (!IIOContextCollection.TryAcquireContext(this.ControllerUri, out ctx))
                    {
                        TraceLogger.WriteLine("Could not acquire existing context from the collection. URI: " + this.ControllerUri + ".\nTrying to refresh controller.");
                        this.Controller.RefreshSystemInfo();
                        this.TryGetContextFromController(out ctx);
                    }
                }

                // Can still be null after all three attempts; OnLocked asserts on this.
                return ctx;
            }
        }

        protected SshClient SSHClient
        {
            get
            {
                // USB-attached controllers get null here even if they carry an SSH provider.
                if (this.Controller.AttachmentCategory == ControllerAttachmentCategory.Network 
                    && this.Controller.TryGetInterface(out ISSHProvider sshProvider))
                {
                    return sshProvider.SSHClient;
                }

                TraceLogger.WriteLine("SSHClient is not supported!");
                return null;
            }
        }

        protected override void CreateValidators()
        {
        }

        protected override void OnLocked()
        {
            // Each overriding subclass in these handlers calls this first, so the context
            // assertion runs before their own setup.
            this.ActiveContext.AssertNotNull("ActiveContext", "IIO Operation Failed: Could not resolve context.");

            if (this.Controller.AttachmentCategory == ControllerAttachmentCategory.Usb 
                && this.ControllerUri.StartsWith("serial", System.StringComparison.OrdinalIgnoreCase))
            {
                // Takes the text between the first colon and the next comma, trimmed; for example,
                // serial:COM3,115200 yields COM3, and a URI without a comma yields everything
                // after the colon.
                this.ComPort = new string(this.ControllerUri.SkipWhile(c => c != ':')
                    .Skip(1)
                    .TakeWhile(c => c != ',')
                    .ToArray())
                    .Trim();
            }

            this.Controller.Status.UpdateOperationState(ControllerOperationState.Busy, "Running ProtocolHandler on " + this.ControllerUri + ": " + this.FriendlyName);


        }

        protected override void OnUnlocking()
        {
            this.Controller.Status.UpdateOperationState(ControllerOperationState.Ready, "Completed ProtocolHandler Operation on " + this.ControllerUri + ": " + this.FriendlyName);

        }

        /// <summary>
        /// Uses an ordinal name match and returns null for an unknown device; the channel and
        /// attribute lookups pass that null on.
        /// </summary>
        protected IIODevice GetDevice(string deviceName)
        {
            return this.ActiveContext.Devices.FirstOrDefault(d => d.Name.EqualsOrdinal(deviceName));
        }

        protected IIOChannel GetChannel(string deviceName, string channelName)
        {
            var dev = this.GetDevice(deviceName);

            if (dev == null)
            {
                return null;
            }

            return dev.Channels.FirstOrDefault(ch => ch.Name.EqualsOrdinal(channelName));
        }

        protected IIOAttribute GetAttribute(string deviceName, string attributeName)
        {
            var dev = this.GetDevice(deviceName);

            if (dev == null)
            {
                return null;
            }

            return dev.Attributes.FirstOrDefault(a => a.Name.EqualsOrdinal(attributeName));
        }

        protected IIOAttribute GetAttribute(string deviceName, string channelName, string attributeName)
        {
            var ch = this.GetChannel(deviceName, channelName);

            if (ch == null)
            {
                return null;
            }

            return ch.Attributes.FirstOrDefault(a => a.Name.EqualsOrdinal(attributeName));
        }

        /// <summary>
        /// For example, an hw_carrier of Board A becomes board_a when formatted, and stays Board A
        /// otherwise.
        /// </summary>
        protected string GetCarrier(bool formatForLinux = true)
        {
            if (formatForLinux)
            {
                return this.ActiveContext.Attributes["hw_carrier"].Replace(" ", "_").ToLower();
            }

            return this.ActiveContext.Attributes["hw_carrier"];
        }

        protected static string QuoteShellArgument(string argument)
        {
            // Wraps the argument in single quotes and rewrites each embedded quote as '\'' so the
            // shell reads one literal argument; for example, it's becomes 'it'\''s', and null
            // becomes ''.
            return "'" + (argument ?? string.Empty).Replace("'", "'\\''") + "'";
        }

        private bool TryGetContextFromController(out IIOContext context)
        {
            // The provider may be missing; the null-conditionals then set an unset ControllerUri
            // to null and report no context.
            this.Controller.TryGetInterface(out IContextInfoProvider contextInfo);

            if (string.IsNullOrEmpty(this.ControllerUri))
            {
                // Fills an unset ControllerUri from the provider's identifier, which the later
                // collection lookup and log lines rely on.
                this.ControllerUri = contextInfo?.Identifier;
            }

            context = contextInfo?.Context;

            return context != null;
        }
    }
}
