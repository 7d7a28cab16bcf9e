// Plain stand-in for sdpApi1.CsaController (SDP API): a USB controller as the driver enumerates
// it. Without a driver nothing is enumerated, so every instance keeps the values of a controller
// that was never found.
using sdpApi1.Generic;

namespace sdpApi1
{
    public abstract class CsaController
    {
        protected CsaController()
        {
            DeviceInstancePath = string.Empty;
            DeviceNumber = -1;
            ControllerType = GenericController.Unknown;
        }

        public string DeviceInstancePath { get; protected set; }

        public int Vid { get; protected set; }

        public int Pid { get; protected set; }

        /// <summary>
        /// Number by which the driver calls (CsaImports) address the device; -1 when none.
        /// </summary>
        public int DeviceNumber { get; protected set; }

        public GenericController ControllerType { get; protected set; }
    }
}
