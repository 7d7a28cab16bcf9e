using System;

using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Transactions;

using sdpApi1;

namespace DortaTor.Csa.Hardware.SdpSupport.Protocol
{
    /// <summary>
    /// Compares the firmware version of the SDP with the one required (the same, or at least it).
    /// </summary>
    [ContextName(typeof(IFirmwareCheckHandler))]
    public class CsaFirmwareCheckHandler : CsaHandlerBase<SdpBase>, IFirmwareCheckHandler
    {
        private bool result;

        public string FirmwarePath { get; set; }

        public bool ExactMatch { get; set; }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 0)]
        public string Version { get; set; }

        bool ITransactionResult<bool>.Result => this.result;

        protected override void DoProtocolOperation()
        {
            this.result = IsVersionMet(this.Peripheral, this.Version, this.ExactMatch);
        }

        /// <summary>
        /// Whether the board's firmware version (major.minor.maintenance.build) is the required one, or at least it.
        /// </summary>
        internal static bool IsVersionMet(SdpBase sdp, string required, bool exactMatch)
        {
            sdp.readFirmwareVersion(out int major, out int minor, out int maintenance, out int build, out _, out _);
            var current = new System.Version(major, minor, maintenance, build);
            if (string.IsNullOrEmpty(required) || !System.Version.TryParse(required, out var wanted))
            {
                return !exactMatch;
            }

            int compared = current.CompareTo(Pad(wanted));
            return exactMatch ? compared == 0 : compared >= 0;
        }

        private static System.Version Pad(System.Version v) =>
            new System.Version(v.Major, v.Minor, Math.Max(0, v.Build), Math.Max(0, v.Revision));
    }
}
