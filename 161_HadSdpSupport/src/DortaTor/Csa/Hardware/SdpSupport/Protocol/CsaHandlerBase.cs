using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Hardware.Exceptions;
using DortaTor.Csa.Hardware.Protocol;

using sdpApi1;

namespace DortaTor.Csa.Hardware.SdpSupport.Protocol
{
    /// <summary>
    /// The peripheral that a handler of the SDP works through while it is locked: the SDP board, which the controller
    /// reaches through its descriptor interface, or an interface that the controller hands out (the FPGA).
    /// </summary>
    public abstract class CsaHandlerBase<T> : ProtocolHandler where T : class
    {
        protected T Peripheral { get; private set; }

        protected override void OnLocked()
        {
            T peripheral;
            if (typeof(T) == typeof(SdpBase))
            {
                peripheral = CsaController.TryGetSdp(Controller, out SdpBase sdp) ? sdp as T : null;
            }
            else
            {
                Controller.TryGetInterface(out peripheral);
            }

            this.Peripheral = peripheral ?? throw new Exception<ProtocolExceptionArgs>(new ProtocolExceptionArgs(), "Could not get the " + typeof(T).Name + " object!");
        }

        protected override void CreateValidators()
        {
        }

        protected override void OnUnlocking()
        {
            this.Peripheral = null;
        }
    }
}
