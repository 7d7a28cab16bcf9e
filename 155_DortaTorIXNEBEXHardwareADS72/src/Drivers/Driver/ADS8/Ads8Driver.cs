/*
 * Base for ADS8 drivers that hold a DeviceController and route FPGA programming, board reset, LED
 * flashing and board-info lookup to it. The constructor only stores the controller, so a subclass
 * must call Init itself, as ADS8V1Driver does.
 */
using System;
using DortaTor.IXNEBEX.HardwareControl;
using DortaTor.IXNEBEX.Hardware.ADS72.Drivers;

namespace DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.ADS8
{
    public abstract class ADS8Driver : Ads7SeriesDriver
    {
        private bool isInit;

        protected ADS8Driver(DeviceController csaUsb)
        {
            this.CsaUsb = csaUsb;
        }

        public override string HardwareVersion
        {
            get
            {
                return "B";
            }
        }

        public DeviceController CsaUsb { get; private set; }

        protected EvalBoardInfo Fmc1EvalBoardInfo
        {
            get
            {
                return this.CsaUsb.GetBoardInfoOnDefaultConnector();
            }
        }

        public override void Init()
        {
            base.Init();
            // isInit only records that Init has run, and base.Init still executes on every call.
            if (!this.isInit)
            {
                isInit = true;
            }
        }

        public override bool DownloadConfiguration(string fpgaFilePath)
        {
            var fpgaProgramStatus = 0;

            try
            {
                // Status 0 means success. Any exception is mapped to status 1, so the method
                // returns false instead of throwing.
                fpgaProgramStatus = this.CsaUsb.ProgramFpga(fpgaFilePath);
            }
            catch (Exception)
            {
                fpgaProgramStatus = 1;
            }

            return fpgaProgramStatus == 0;
        }

        public override void RestartDevice()
        {
            // Any exception from ResetBoard is caught and discarded, so this call never throws.
            try
            {
                this.CsaUsb.ResetBoard();
            }
            catch
            {
            }
        }

        public override int FlashLed()
        {
            return this.CsaUsb.FlashLed();
        }
    }
}
