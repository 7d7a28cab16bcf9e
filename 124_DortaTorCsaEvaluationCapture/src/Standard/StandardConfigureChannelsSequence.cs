using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Transactions;
using System;
using System.Linq;

namespace DortaTor.Csa.Evaluation.Capture.Standard
{
    /// <summary>
    /// A configure channels sequence that will apply all of the captureSettings 
    /// enabled in the data capture sequence to the device.
    /// </summary>
    [TransactionAttribute(IsScriptable = true, UpdatesHardware = false, ScriptedName = "@ConfigureChannels", HelpText = "Configure channels for data capture")]
    [ContextNameAttribute("ConfigureChannels")]
    public class StandardConfigureChannelsSequence : DeviceSequenceTransaction
    {
        private bool applySettingsOnExecution;

        /// <summary>
        /// Thread safe: the capture controller runs it from its capture task.
        /// </summary>
        public StandardConfigureChannelsSequence() : base(true)
        {
        }

        /// <summary>
        /// Gets or sets a value indicating whether to apply settings on execution.
        /// </summary>
        /// <value>
        /// <c>true</c> if settings should be applied on execution; otherwise, <c>false</c>.
        /// </value>
        [TransactionPropertiesAttribute(IsScriptable = true, ScriptOrder = 1, DefaultValue = "true", ScriptBase16 = false, HelpText = "A setting to indicate whether the ApplySettings transaction should be run when channel configuration is complete.")]
        public bool ApplySettingsOnExecution
        {
            get { lock (base.LockObject) { return applySettingsOnExecution; } }
            set { lock (base.LockObject) { applySettingsOnExecution = value; } }
        }

        /// <summary>
        /// Performs the actual Invoke operation
        /// </summary>
        protected override void DoInvoke()
        {
            lock (base.LockObject)
            {
                var captureDevice = this.Context as IDataCaptureDevice;

                if (captureDevice == null)
                {
                    throw new ArgumentNullException(nameof(captureDevice), "The context for the channel configuration sequence cannot be null. A device capable of data capture must be supplied as the context!");
                }

                // Only channels with capture enabled are kept, ordered by channel id, so the
                // configured sequence follows ascending id order whatever the source order.
                var channelSequence = captureDevice.Channels?.Where(ch => ch.CaptureSettings.IsEnabled).OrderBy(ch => ch.ChannelId).ToList();

                // A null channel list and an empty selection are both rejected before anything is
                // written to the device configuration.
                if (channelSequence == null || !channelSequence.Any())
                {
                    throw new ArgumentNullException(nameof(channelSequence), "No channels have been enabled for the current device, make sure that you have enabled data sources for the current capture!");
                }

                captureDevice.ChannelConfiguration.ChannelSequence = channelSequence;

                // The field defaults to false here, although the script metadata declares "true"
                // as its default value.
                if (applySettingsOnExecution)
                {
                    ApplySettings();
                }
            }
        }

        /// <summary>
        /// Applies the settings.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">Context could not be resolved!</exception>
        private void ApplySettings()
        {
            var device = this.Context as IDevice;

            if (device == null)
            {
                throw new InvalidOperationException("Context could not be resolved!");
            }

            DeviceSequenceTransaction applySettingsSequence;

            // Applying settings runs the device ApplySettings sequence. A device without one makes the
            // configuration fail after the channel sequence has already been stored.
            if (!device.Sequences.TryGetSequence(DeviceSequenceId.ApplySettings, out applySettingsSequence))
            {
                throw new Csa.Exceptions.Exception<ResolveExceptionArgs>(new ResolveExceptionArgs(), "Could not resolve the apply settings sequence! It may not be a registered sequence for the current device " + this.Context.Name + "!");
            }

            TransactionManager.ExecuteTransaction(applySettingsSequence);
            // Errors from the apply settings sequence are thrown to this sequence's caller.
            applySettingsSequence.TryThrow();
        }
    }
}
