// Plain stand-in for the FX3 controller types of the SDP API (sdpApi1.FX3): reserved flash
// access, the ADS8 V1 controller, FX3 power-supply read-back and the ADS8 FPGA bus mode. No
// FX3 board is reached: the stand-in's unit (StandInUnit) takes flash images from files that
// must exist and needs no endpoint set-up; without it every call throws SdpApiErrEx.
using sdpApi1.Enum;

namespace sdpApi1.FX3
{
    public class FX3Reserved : SdpReserved
    {
        public FX3Reserved(SdpBase controller, string accessKey)
            : base(controller, accessKey)
        {
        }
    }

    public class ADS8V1Base : SdpBase
    {
        public ADS8V1Base()
        {
        }

        internal ADS8V1Base(StandInUnit unit)
            : base(unit)
        {
        }

        public void ActivateEndpoints(int timeout, bool force)
        {
            Board();
        }
    }

    public interface IFx3PsuControl
    {
        ushort[] ReadPowerSupplyVoltages();
    }

    public interface IADS8Fpga
    {
        void SetGpifMode(GpifMode mode);
    }
}
