/*
 * Tx form of the shared subsystem controller, adding playback setup. The start address and byte
 * length of the vector to play go into the 32-bit RDMA_ADDR3 and RDMA_BC3 registers. PRBS mode and
 * memory priority are exposed as properties. Unlike the Rx form, it passes a trigger controller to
 * the base class.
 */
using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204
{
    public class TxSubSystemController : SubSystemControllerBase, IDownloadController
    {
        public TxSubSystemController(IAds7FpgaRegIo regIo, IAds7FpgaMemIo memIoDdr1, IAds7FpgaMemIo memIoDdr2, IPllSubSystemController pllSubSystem, SerDesController txSerDesController, IJesd204Params jesd204ParamsController, IJesd204LinkValidator linkValidator, ISignalLocationMapController signalLocationMapController, IJesd204ModeController txJesd204ModeController, IJesd204TriggerController txJesd204TriggerController)
            : base(ControllerDirection.Tx, regIo, memIoDdr1, memIoDdr2, pllSubSystem, txSerDesController, jesd204ParamsController, linkValidator, signalLocationMapController, txJesd204ModeController, txJesd204TriggerController)
        {
        }

        #region IDownloadController Members

        public ulong PlayStartAddress
        {
            get
            {
                return JesdRegIo.ReadRegister32(FPGARegisterMap.FMC_JESD204.RDMA_ADDR3.Address);
            }
            set
            {
                // The ulong value is cast to uint, so only its low 32 bits are written; the same
                // holds for PlayLength.
                JesdRegIo.WriteRegister32(FPGARegisterMap.FMC_JESD204.RDMA_ADDR3.Address, (uint)value);
            }
        }

        public ulong PlayLength
        {
            get
            {
                return JesdRegIo.ReadRegister32(FPGARegisterMap.FMC_JESD204.RDMA_BC3.Address);
            }
            set
            {
                JesdRegIo.WriteRegister32(FPGARegisterMap.FMC_JESD204.RDMA_BC3.Address, (uint)value);
            }
        }

        public PRBSMode PRBSMode
        {
            get
            {
                return (PRBSMode)JesdRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.REG_PRBS.Address);
            }
            set
            {
                // The enum is written as one raw byte and read back by a direct cast, so any
                // register value becomes a PRBSMode, whether or not it is a named member.
                JesdRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.REG_PRBS.Address, (byte)value);
            }
        }

        public MemoryPriority MemoryPriority
        {
            get
            {
                // Applies to whichever DDR memory is currently selected, which is index 0 after
                // the base Reset for Tx.
                return MemIo.MemoryPriority;
            }
            set
            {
                MemIo.MemoryPriority = value;
            }
        }

        public void SetupVectorToPlay(uint address, uint numBytes)
        {
            PlayStartAddress = address;
            PlayLength = numBytes;
        }

        #endregion
    }
}
