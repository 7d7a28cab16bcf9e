using DortaTor.Csa.Transactions;

using sdpApi1.Peripherals;

namespace DortaTor.Csa.Hardware.SdpSupport.Protocol
{
    /// <summary>
    /// Whether the controller board answers with its FPGA, as the capture boards' state checks ask before and after
    /// the image load (ConnectionCheck, ControllerPowerCheck, HardwareDetection, DetectHardware): a controller that
    /// cannot hand out its FPGA fails the handler's lock.
    /// </summary>
    public class CsaControllerCheckHandler : CsaHandlerBase<IFpga>, ITransactionResult<bool>
    {
        private bool found;

        bool ITransactionResult<bool>.Result => this.found;

        protected override void DoProtocolOperation()
        {
            this.found = this.Peripheral != null;
        }
    }
}
