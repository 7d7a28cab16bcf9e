/*
 * Controls one logical JESD204 lane for Tx or Rx. It chooses which physical lane feeds it through
 * a per-lane mux register, and whether the lane is inverted through one bit of a polarity register
 * shared by all lanes of that direction.
 */
using DortaTor.IXNEBEX.Interfaces;
using System;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204
{
    public class Jesd204LaneController : IJESD204CoreLane, IController
    {
        private IAds7FpgaRegIo jesdRegIo;
        uint muxRegister;
        uint polarityRegister;
        uint logicalLaneNum;

        public Jesd204LaneController(ControllerDirection direction, IAds7FpgaRegIo regIo, uint logicalLaneNum)
        {
            this.jesdRegIo = regIo;
            this.logicalLaneNum = logicalLaneNum;
            // Any direction other than Rx is treated as Tx.
            switch (direction)
            {
                case ControllerDirection.Rx:
                    muxRegister = FPGARegisterMap.FMC_JESD204.RXMUX_0.Address + logicalLaneNum;
                    polarityRegister = FPGARegisterMap.FMC_JESD204.REG_RXPOL.Address;
                    break;
                case ControllerDirection.Tx:
                default:
                    muxRegister = FPGARegisterMap.FMC_JESD204.TXMUX_0.Address + logicalLaneNum;
                    polarityRegister = FPGARegisterMap.FMC_JESD204.REG_TXPOL.Address;
                    break;
            }
            // Construction already writes hardware by setting the mux to the logical lane number.
            LaneNumber = logicalLaneNum;
        }

        public UInt32 LaneNumber
        {
            // Returns whatever byte the mux holds, which differs from the logical number after a
            // remap; the setter keeps only the low 8 bits.
            get { return jesdRegIo.ReadRegister(muxRegister); }
            set { jesdRegIo.WriteRegister(muxRegister, (Byte)value); }
        }

        public bool IsInverted
        {
            get { return (jesdRegIo.ReadRegister(polarityRegister) & (1 << (byte)logicalLaneNum)) != 0; }
            set
            {
                // Read-modify-write keeps the other lanes' polarity bits; for example, lane 2 uses
                // mask 0x04.
                byte reg = jesdRegIo.ReadRegister(polarityRegister);
                if (value == true)
                    reg |= (byte)(1 << (byte)(logicalLaneNum));
                else
                    reg &= (byte)(~(1 << (byte)logicalLaneNum));

                jesdRegIo.WriteRegister(polarityRegister, reg);
            }
        }

        /// <summary>
        /// Restores the identity mapping and normal polarity for this lane only.
        /// </summary>
        public void Reset()
        {
            LaneNumber = this.logicalLaneNum;
            IsInverted = false;
        }
    }
}
