/*
 * Builds a board whose external connector passes signals through. The chip-override step adds one
 * 8-line pass-through GPIO port on the first connector whose name contains Ext. It then maps each
 * of GPIO 0 through GPIO 7 from any sdp-con* port to the line of the same name on sdp-con-ext.
 */
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Device;
using System.Linq;
using System;

namespace Board.CsaControllers
{
    public class SdpInterposerBoard : BoardBase
    {
        public SdpInterposerBoard(IChipFactory factory)
            : base(factory)
        {
        }

        protected override void ApplyChipOverrides()
        {
            string portName = string.Empty;

            GpioPort sdpPort = new GpioPort(this, 0, "Con Ext", "sdp-con-ext", 8);
            sdpPort.IsPassthrough = true;

            AddPort(sdpPort, Connectors.FirstOrDefault( c => c.InstanceName.Contains("Ext")));

            for ( var i=0; i < 8; ++i)
            {
                portName = String.Format("GPIO {0}", i);

                AddPortMapping("sdp-con*", "sdp-con-ext", new string[][]{new string[] { portName, portName }});
            }
        }
    }
}
