/*
 * Exposes one bit of a shared device register, chosen by the lane index, as the lane's IsInverted
 * flag, so each lane reads and rewrites only its own bit. LaneNumber starts equal to the index but
 * can be set on its own.
 */
using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.Hardware.IXNEBEX3
{
    public class AlteraLane : IJESD204CoreLane
    {
        const uint QBFTransportLayerLanesEnable = 47;

        IXNEBEX3Device device;
        uint laneIndex;

        public AlteraLane(IXNEBEX3Device device, uint index)
        {
            this.device = device;
            this.laneIndex = index;
            this.LaneNumber = this.laneIndex;
        }

        public bool IsInverted 
        { 
            get 
            {
                uint value = this.device.ReadRegister(QBFTransportLayerLanesEnable);
                return (value & (1u << (int)this.laneIndex)) != 0;
            }
            set
            {
                // Read-modify-write: clear this lane's bit, then set it from value, so the other
                // lanes' bits survive. For example, lane 3 with the register at 0x05 and value
                // true writes 0x0D.
                uint val = this.device.ReadRegister(QBFTransportLayerLanesEnable);
                val &= ~(1u << (int)this.laneIndex);
                val |= (uint)((value ? 1 : 0) << (int)this.laneIndex);
                this.device.WriteRegister(QBFTransportLayerLanesEnable, val);
            }
        }

        public uint LaneNumber { get; set; }
    }
}
