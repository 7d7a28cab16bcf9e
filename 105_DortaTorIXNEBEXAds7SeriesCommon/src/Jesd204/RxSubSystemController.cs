/*
 * Rx form of the shared subsystem controller, adding capture control. SetupCapture stops any
 * running capture and programs the write DMA address and byte count. StartCapture then sets one
 * mode bit in RX_CAPTURE. Captured data is read back from whichever DDR memory the base class
 * currently selects; the base Reset sets index 1 for Rx.
 */
using System;
using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204
{
    public class RxSubSystemController : SubSystemControllerBase, ICaptureController
    {
        public RxSubSystemController(IAds7FpgaRegIo regIo, IAds7FpgaMemIo memIoDdr1, IAds7FpgaMemIo memIoDdr2, IPllSubSystemController pllSubSystem, SerDesController rxSerDesController, IJesd204Params jesd204ParamsController, IJesd204LinkValidator linkValidator, Ads7SeriesCommon.Jesd204.SignalLocationMapController signalLocationMapController, Jesd204ModeController rxJesd204ModeController)
            : base(ControllerDirection.Rx, regIo, memIoDdr1, memIoDdr2, pllSubSystem, rxSerDesController, jesd204ParamsController, linkValidator, signalLocationMapController, rxJesd204ModeController)
        {
        }

        #region ICaptureController Members

        public CaptureState CaptureStatus
        {
            get
            {
                var status = JesdRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.RX_CAPTURE.Address);
                // Any of the three mode bits that StartCapture can set counts as running.
                return ((status & 0x07) != 0) ? CaptureState.Running : CaptureState.Stopped;
            }
        }

        public byte[] ReadCapture(uint address, uint numBytes)
        {
            return MemIo.ReadMemory(address, numBytes);
        }

        public void SetupCapture(uint address, uint numSamples)
        {
            if (address % 64 != 0)
            {
                throw new ArgumentException("Capture address must be on 64-byte boundary.");
            }

            if (numSamples < 256)
            {
                throw new ArgumentException("Min # of samples to capture is 256.");
            }

            // Writing 0 stops any running capture before the DMA registers change, so SetupCapture
            // must be called before StartCapture.
            JesdRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.RX_CAPTURE.Address, 0);
            JesdRegIo.WriteRegister32(FPGARegisterMap.FMC_JESD204.WDMA_ADDR3.Address, address);
            // The byte count is samples times 2 times M, rounded up to a multiple of 64. For
            // example, 300 samples with M = 3 give 1800 bytes, which round up to 1856.
            uint numBytes = numSamples * 2 * Jesd204ParamsController.M;
            numBytes = (uint)(Math.Ceiling(numBytes / 64.0) * 64);
            JesdRegIo.WriteRegister32(FPGARegisterMap.FMC_JESD204.WDMA_BC3.Address, numBytes);
        }

        public void StartCapture(CaptureMode captureMode)
        {
            // A mode not listed in the switch keeps this default, which is the same bit as
            // Immediate.
            byte captureCtrl = 0x01;
            switch (captureMode)
            {
                case CaptureMode.Immediate:
                    captureCtrl = (1 << 0);
                    break;
                case CaptureMode.Trigger:
                    captureCtrl = (1 << 1);
                    break;
                case CaptureMode.StopWhenMemFull:
                    captureCtrl = (1 << 2);
                    break;
            }
            JesdRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.RX_CAPTURE.Address, captureCtrl);
        }

        public void StopCapture()
        {
            JesdRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.RX_CAPTURE.Address, 0x00);
        }

        #endregion
    }
}
