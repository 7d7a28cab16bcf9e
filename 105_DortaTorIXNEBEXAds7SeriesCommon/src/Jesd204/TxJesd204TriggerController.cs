/*
 * Drives the trigger output and input through two registers on jesdRegIo. Bit 0 of SMA_CTRL
 * selects the output mode, and SYNC_CTRL holds the input mode, polarity, level status and
 * triggered flags. Each setter is a read-modify-write that changes one bit and keeps the rest.
 * Polarity and status are reversed when the board id obtained through baseRegIo matches the single
 * string compared in IsTrigInputInverted, so the same logical value maps to opposite bit states on
 * that board.
 */
using System;
using DortaTor.Csa;
using  DortaTor.IXNEBEX.Interfaces;

// ReSharper disable once CheckNamespace

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204
{
    // Encapsulates Trigger IO operations
    public class TxJesd204TriggerController : IJesd204TriggerController, IController
    {
        /// <summary>
        /// Used only to look up the board id; every trigger register goes through jesdRegIo.
        /// </summary>
        private IAds7FpgaRegIo baseRegIo;
        private IAds7FpgaRegIo jesdRegIo;

        public TxJesd204TriggerController(IAds7FpgaRegIo baseRegIo, IAds7FpgaRegIo jesdRegIo)
        {
            this.baseRegIo = baseRegIo;
            this.jesdRegIo = jesdRegIo;
        }

        public TriggerOutMode TriggerOutMode
        {
            get
            {
                var smaCtrl = jesdRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.SMA_CTRL.Address);
                return ((smaCtrl & 0x01) == 0) ? TriggerOutMode.Pulse : TriggerOutMode.Periodic;
            }
            set
            {
                var smaCtrl = jesdRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.SMA_CTRL.Address);
                switch (value)
                {
                    case TriggerOutMode.Pulse:
                        jesdRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.SMA_CTRL.Address, (byte)(smaCtrl & ~0x01));
                        break;
                    case TriggerOutMode.Periodic:
                        jesdRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.SMA_CTRL.Address, (byte)(smaCtrl | 0x01));
                        break;
                    default:
                        // Enum values outside the named cases throw here, as they do in the other
                        // setters.
                        throw new ArgumentException("Undefined trigger out mode.");
                }
            }
        }

        public TriggerInMode TriggerInMode
        {
            get
            {
                var syncCtrl = jesdRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.SYNC_CTRL.Address);
                // Bit 1 of SYNC_CTRL reads as Continuous when clear and OneShot when set.
                return ((syncCtrl & 0x02) == 0) ? TriggerInMode.Continuous : TriggerInMode.OneShot;
            }
            set
            {
                var syncCtrl = jesdRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.SYNC_CTRL.Address);
                switch (value)
                {
                    case TriggerInMode.Continuous:
                        jesdRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.SYNC_CTRL.Address, (byte)(syncCtrl & ~0x02));
                        break;
                    case TriggerInMode.OneShot:
                        jesdRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.SYNC_CTRL.Address, (byte)(syncCtrl | 0x02));
                        break;
                    default:
                        throw new ArgumentException("Undefined trigger mode.");
                }
            }
        }

        public TriggerInPolarity TriggerInPolarity
        {
            get
            {
                var syncCtrl = jesdRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.SYNC_CTRL.Address);
                // Bit 3 of SYNC_CTRL means Positive when clear and Negative when set, and both
                // meanings are swapped on the inverted board.
                return ((syncCtrl & 0x08) == 0) ? (IsTrigInputInverted ? TriggerInPolarity.Negative : TriggerInPolarity.Positive) : (IsTrigInputInverted ? TriggerInPolarity.Positive : TriggerInPolarity.Negative);
            }
            set
            {
                var syncCtrl = jesdRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.SYNC_CTRL.Address);
                switch (value)
                {
                    case TriggerInPolarity.Negative:
                        // Choosing Negative sets bit 3 on a normal board and clears it on the
                        // inverted one; Positive does the opposite.
                        if (IsTrigInputInverted)
                            jesdRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.SYNC_CTRL.Address, (byte)(syncCtrl & ~0x08));
                        else jesdRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.SYNC_CTRL.Address, (byte)(syncCtrl | 0x08));
                        break;
                    case TriggerInPolarity.Positive:
                        if (IsTrigInputInverted)
                            jesdRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.SYNC_CTRL.Address, (byte)(syncCtrl | 0x08));
                        else jesdRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.SYNC_CTRL.Address, (byte)(syncCtrl & ~0x08));
                        break;
                    default:
                        throw new ArgumentException("Undefined trigger polarity.");
                }
            }
        }

        public TriggerInStatus TriggerInStatus
        {
            get
            {
                byte syncCtrl = jesdRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.SYNC_CTRL.Address);
                // Bits 6 and 5 flag high and low input levels. Both set gives Uknown and neither
                // set gives Stable. A single flag maps to Hi or Lo, swapped on the inverted board.
                var hi = ((syncCtrl & 0x40) != 0);
                var lo = ((syncCtrl & 0x20) != 0);
                if (hi && lo) return TriggerInStatus.Uknown;
                if (hi && !lo) return IsTrigInputInverted ? TriggerInStatus.Lo : TriggerInStatus.Hi;
                if (!hi && lo) return IsTrigInputInverted ? TriggerInStatus.Hi : TriggerInStatus.Lo;
                return TriggerInStatus.Stable;
            }
        }

        public bool TriggerInIsTriggered
        {
            get
            {
                byte syncCtrl = jesdRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.SYNC_CTRL.Address);
                // Bit 7 of SYNC_CTRL flags that the trigger input has fired.
                return ((syncCtrl & 0x80) != 0);
            }
        }

        private bool IsTrigInputInverted
        {
            // GetInfo is called with baseRegIo on every evaluation, so each polarity or status
            // access repeats the board lookup.
            get { return (Ads7SeriesFpgaFinder.GetInfo(baseRegIo).BoardId == "ADS7-V2"); }
        }

        public void Reset()
        {
            // Overwrites the whole of SYNC_CTRL. Bit 0 is set, and the OneShot bit is cleared so
            // the mode reads Continuous. Bit 3 is set only on the inverted board, so
            // TriggerInPolarity reads Positive on either board.
            var syncCtrl = (IsTrigInputInverted ? 0x08 : 0) | 0x01;
            jesdRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.SYNC_CTRL.Address, (byte)syncCtrl);
        }
    }
}
