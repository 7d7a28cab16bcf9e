/*
 * Decides whether the controller's firmware matches an expected version and stores that verdict on
 * the controller's firmware info provider. FirmwareHandlerBase copies the stored verdict when a
 * firmware handler locks. The expected version is either taken literally or, when the text starts
 * with virtual-parameter, resolved from the device's parameters at the moment it is assigned. A
 * match needs the context's fw_version attribute to equal the expected version and, when an
 * hw_mezzanine_status attribute exists, that status not to be mismatch. The transaction result is
 * that verdict.
 */
using System;
using DortaTor.Csa;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Transactions;

namespace Hardware.IIOSupport.Protocol
{
    [ContextName(typeof(DortaTor.Csa.Hardware.Protocol.IFirmwareCheckHandler))]
    public class FirmwareCheckHandler : FirmwareHandlerBase, DortaTor.Csa.Hardware.Protocol.IFirmwareCheckHandler
    {
        private bool match;
        private bool exactMatch;
        private string firmwarePath = string.Empty;
        /// <summary>
        /// Holds the resolved version text, not the name of the virtual parameter.
        /// </summary>
        private string expectedVersion;

        [TransactionProperties( IsScriptable = true, ScriptOrder = 0)]
        public string Version
        {
            get
            {
                lock (this.LockObject)
                {
                    return this.expectedVersion;
                }
            }
            set
            {
                lock (this.LockObject)
                {
                    // Resolution happens in the setter, so the Context must already be a device
                    // when the property is assigned, and later parameter changes are not picked
                    // up; a null value throws on StartsWith.
                    if (value.StartsWith("virtual-parameter", StringComparison.OrdinalIgnoreCase))
                    {
                        string paramName = value;

                        if (!(this.Context is IDevice device))
                        {
                            throw new ArgumentException("FirmwareCheck failed: Version property was supplied a virtual parameter but the Context cannot resolve it!");
                        }

                        this.expectedVersion = device.Parameters.FindVirtualParameter<string>(paramName).Data;
                    }
                    else
                    {
                        this.expectedVersion = value;
                    }
                }
            }
        }

        /// <summary>
        /// Stored here but not read by the check itself.
        /// </summary>
        [TransactionProperties( IsScriptable = true, ScriptOrder = 1)]
        public string FirmwarePath
        {
            get
            {
                return firmwarePath;
            }
            set
            {
                this.firmwarePath = value;
            }
        }

        /// <summary>
        /// Stored and exposed only; the comparison below does not consult it.
        /// </summary>
        [TransactionProperties( IsScriptable = true, ScriptOrder = 2)]
        public bool ExactMatch
        {
            get
            {
                return this.exactMatch;
            }
            set
            {
                this.exactMatch = value;
            }
        }

        bool ITransactionResult<bool>.Result => this.match;

        protected override void DoProtocolOperation()
        {
            try
            {
                // Checked first, so a controller without firmware support fails before any
                // attribute is read; like every failure in this block, it leaves wrapped in
                // InvalidOperationException.
                if (!this.Controller.TryGetInterface(out IFirmwareInfoProvider provider))
                {
                    throw new NotSupportedException("The Controller does not support Firmware operations.");
                }

                // The result of the lookup is ignored; a missing key leaves fw_version at its
                // default.
                this.ActiveContext.Attributes.TryGetValue("fw_version", out var fw_version);
                this.match = expectedVersion.EqualsOrdinal(fw_version);

                // The mezzanine status can only turn a match into a mismatch; for example, an
                // equal version with status mismatch gives false, and a missing status leaves the
                // version result unchanged.
                if (ActiveContext.Attributes.TryGetValue("hw_mezzanine_status", out string mezstatus)){
                    this.match = this.match && !mezstatus.EqualsOrdinal("mismatch");
                }

                // Writing the verdict back lets later firmware handlers see it in
                // FirmwareHandlerBase.OnLocked.
                provider.IsFirmwareMatch = this.match;
            }
            catch (Exception e)
            {
                throw new InvalidOperationException("FirmwareCheck handler failed:", e);
            }
        }
    }
}
