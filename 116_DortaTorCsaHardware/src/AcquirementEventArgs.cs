/*
 * Event data naming the controller being acquired: public subscribers see only its HardwareId,
 * while code in the same assembly can reach the controller itself through AcquirementTarget.
 */
using System;

namespace DortaTor.Csa.Hardware
{
    public class AcquirementEventArgs : EventArgs
    {
        private DortaTor.Csa.Hardware.Interfaces.IController controller;

        public AcquirementEventArgs(DortaTor.Csa.Hardware.Interfaces.IController ctrl)
        {
            controller = ctrl;
        }

        /// <summary>
        /// Returns null instead of throwing when the args were built with a null controller.
        /// </summary>
        public string HardwareId
        {
            get
            {
                if (controller != null)
                    return controller.HardwareId;
                else
                    return null;
            }
        }

        internal DortaTor.Csa.Hardware.Interfaces.IController AcquirementTarget
        {
            get
            {
                return controller;
            }
        }
    }
}
