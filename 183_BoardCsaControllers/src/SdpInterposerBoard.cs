/*
 * Defines an interposer board that hides its navigation view. When chip overrides are applied, it
 * exposes one 8-line passthrough GPIO port on the first connector whose name contains "Ext". It
 * then maps each line, "GPIO 0" through "GPIO 7", from any port matching "sdp-con*" onto that port
 * under the same name.
 */
using System;
using System.Linq;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Device.Interfaces;

namespace Board.CsaControllers
{
    public class SdpInterposerBoard : BoardBase
    {
        public SdpInterposerBoard(IChipFactory factory)
            : base(factory)
        {
            this.ModifiableNavigationControl.IsViewAllowed = false;
        }

        protected override void ApplyChipOverrides()
        {
            string chipPortName = string.Empty;
            IGpioPort port = new GpioPort(this, 0, "Con Ext", "sdp-con-ext", 8) { IsPassthrough = true };
            this.AddPort(port, this.Connectors.FirstOrDefault(c => c.InstanceName.Contains("Ext")));
            for (int i = 0; i < 8; i++)
            {
                chipPortName = string.Format("GPIO {0}", i);
                // Each mapping pairs a name with itself, so for i = 3 "GPIO 3" maps to "GPIO 3" on
                // sdp-con-ext.
                this.AddPortMapping("sdp-con*", "sdp-con-ext", new string[][] { new string[] { chipPortName, chipPortName } });
            }
        }
    }
}
