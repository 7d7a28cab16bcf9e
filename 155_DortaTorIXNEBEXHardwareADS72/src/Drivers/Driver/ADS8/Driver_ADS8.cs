/*
 * Abstract base for ADS8 drivers, which reach the board only through the CsaUsb object. It loads
 * FPGA configurations either synchronously or on a BackgroundWorker, and reports progress,
 * completion and failure through the Download events. Both download paths resolve the file with
 * Ads7FpgaConfigPathCreator and FpgaConfigDescriptorFactory, using generalDeviceInfo, which a
 * subclass must fill in before any download. The class also forwards reset, lock, LED and FMC
 * EEPROM requests to CsaUsb.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DortaTor.IPMI;
using System.Threading;
using DortaTor.IXNEBEX.Ads7SeriesCommon.FpgaConfiguration;
using DortaTor.IXNEBEX.Ads7SeriesCommon;
using DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.ADS8.USB;
using DortaTor.IXNEBEX.Hardware.ADS72.Firmware.ADS8Vx;
using System.IO;
using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.ADS8
{
    // ADS8 driver does NOT support concurrent access to the interface. Use multiple driver instances to provide multiple apps with
    // access to the same interface.
    public abstract class Driver_ADS8 : Ads7SeriesDriver, IDisposable
    {
        public override event EventHandler<DownloadStatusEventArgs> DownloadStatus;
        public override event EventHandler<DownloadCompletedEventArgs> DownloadCompleted;
        public override event EventHandler<DownloadErrorEventArgs> DownloadError;

        private FirmwareUpdaterAds8V1 fwUpdater;
        public abstract override string FriendlyName { get;  }
        private bool isInit = false;
        /// <summary>
        /// Not set by this class; Driver_ADS8_V1 assigns it in Init. The download methods and the
        /// GeneralDeviceInfo property read it.
        /// </summary>
        protected GeneralDeviceInfo generalDeviceInfo;

        protected Driver_ADS8(CSA_USB csaUsb)
        {
            // CsaUsb must be assigned before the firmware updater is built, because the updater is
            // given the property's value.
            CsaUsb = csaUsb;
            fwUpdater = new FirmwareUpdaterAds8V1(CsaUsb);
        }

        ~Driver_ADS8()
        {
        }
     
        public override void Init()
        {
            base.Init();

            if (isInit == false)
            {
                isInit = true;
            }
        }

        public override GeneralDeviceInfo GeneralDeviceInfo
        {
            get
            {
                return generalDeviceInfo;
            }
        }

        // abstract needs to be impelemented by subclass
        protected abstract double DDRInitialFreq { get;  }

      
        /// <summary>
        /// Returns true on failure and false on success. LastLoadedConfig and
        /// ConfigurationBuildDate are cleared first, so a failed attempt leaves them empty. Any
        /// exception from resolving the path, opening the file or PostFpgaDownloadInit also yields
        /// true. In the PostFpgaDownloadInit case, the name and date have already been recorded.
        /// </summary>
        public override bool DownloadConfiguration(string configName)
        {
            int downloadResult = 0;
            LastLoadedConfig = "";
            ConfigurationBuildDate = DateTime.MinValue;

            try
            {
                //FpgaConfigDescriptor retrieves the filepath from the config name
                Ads7FpgaConfigPathCreator pathCreator = new Ads7FpgaConfigPathCreator(generalDeviceInfo);
                FpgaConfigDescriptorFactory fpgaConfigDescriptorFactory = new FpgaConfigDescriptorFactory(pathCreator);
                FpgaConfigDescriptor fpgaDescriptor = fpgaConfigDescriptorFactory.Create(configName);

                using (FileStream fs = new FileStream(fpgaDescriptor.FilePath, FileMode.Open, FileAccess.Read))
                {
                    try
                    {
                       // Exceptions from programming are caught here so the stream is still closed
                       // and the result is flagged, instead of leaving through the outer catch.
                       CsaUsb.ProgramFpga(fs);
                    }
                    catch
                    {
                        downloadResult = 1;
                    }
                    finally
                    {
                        fs.Close();
                    }
                }

                if (downloadResult == 0)
                {
                    // ADS7, 8, 9 call calibration after loading FPGA.
                    LastLoadedConfig = fpgaDescriptor.ConfigName;
                    ConfigurationBuildDate = fpgaDescriptor.BuildDate;
                    // Subclass hook; it runs only after a successful synchronous download.
                    PostFpgaDownloadInit();
                }
            }
            catch (Exception)
            {
                downloadResult = 1;
            }

            return downloadResult != 0;
        }

      
        /// <summary>
        /// Returns true only when the descriptor cannot be created. A bit-format file throws
        /// instead. Otherwise it returns false as soon as the worker starts, so false means
        /// "started", not "finished". LastLoadedConfig is set before programming completes, and
        /// PostFpgaDownloadInit is not called on this path.
        /// </summary>
        public override bool DownloadConfigurationAsync(string configName)
        {
            LastLoadedConfig = "";
            ConfigurationBuildDate = DateTime.MinValue;

          
            //FpgaConfigDescriptor retrieves the filepath from the config name
            FpgaConfigDescriptor fpgaDescriptor = null;
            try
            {
                Ads7FpgaConfigPathCreator pathCreator = new Ads7FpgaConfigPathCreator(generalDeviceInfo);
                FpgaConfigDescriptorFactory fpgaConfigDescriptorFactory = new FpgaConfigDescriptorFactory(pathCreator);
                fpgaDescriptor = fpgaConfigDescriptorFactory.Create(configName);
            }
            catch (Exception)
            {
                return true;
            }
            if (fpgaDescriptor.IsBitFile)
            {
                throw new Exception("The FPGA config file is not a 'bin' file. ADS8 requires 'bin', not 'bit' file format.");
            }

            //Setup BWG for async operations
            BackgroundWorker bgw = new BackgroundWorker();
            // Progress reporting must be on for ProgramFpga's worker reports to reach
            // bgw_ProgressChanged; cancellation is not offered.
            bgw.WorkerReportsProgress = true;
            bgw.WorkerSupportsCancellation = false;

            bgw.DoWork += new DoWorkEventHandler(bgw_DoWork);
            bgw.ProgressChanged += new ProgressChangedEventHandler(bgw_ProgressChanged);
            bgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgw_RunWorkerCompleted);

            DownloadParams passedParams = new DownloadParams() { fpgaConfigDesciptor = fpgaDescriptor, configName = configName };
            bgw.RunWorkerAsync(passedParams);

            LastLoadedConfig = fpgaDescriptor.ConfigName;
            ConfigurationBuildDate = fpgaDescriptor.BuildDate;
            return false;
        }

        private struct DownloadParams
        {
            public FpgaConfigDescriptor fpgaConfigDesciptor { get; set; }
            public String configName { get; set; }
        }

        /// <summary>
        /// Runs on the worker thread. A failure inside ProgramFpga becomes ReturnCode 1 in the
        /// result. A failure to open the file escapes instead and reaches bgw_RunWorkerCompleted as
        /// e.Error.
        /// </summary>
        void bgw_DoWork(object sender, DoWorkEventArgs e)
        {
            bool downloadError = false;
            BackgroundWorker worker = sender as BackgroundWorker;

            DownloadParams passedParams = (DownloadParams)e.Argument;

            using (FileStream fs = new FileStream(passedParams.fpgaConfigDesciptor.FilePath, FileMode.Open, FileAccess.Read))
            {
                try
                {
                    CsaUsb.ProgramFpga(fs, worker);
                }
                catch
                {
                    downloadError = true;
                }
                finally
                {
                    fs.Close();
                }
            }

            DownloadCompletedEventArgs downloadArgs;
            downloadArgs = new DownloadCompletedEventArgs();
            downloadArgs.Msg = "Download completed " + (downloadError ? "Error" : "OK");
            // This copies the build date of the config passed to the worker.
            downloadArgs.ConfigurationBuildDate = passedParams.fpgaConfigDesciptor.BuildDate;
            downloadArgs.ReturnCode = (downloadError ? 1 : 0);
            downloadArgs.Time = DateTime.Now;
            // Read back in bgw_RunWorkerCompleted as e.Result.
            e.Result = downloadArgs;
        }

        /// <summary>
        /// A failed download raises only DownloadError, and a successful one only
        /// DownloadCompleted. Exceptions thrown by Completed handlers are swallowed. If DoWork
        /// threw, DownloadError is raised with the exception message.
        /// </summary>
        void bgw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                DownloadErrorEventArgs errorArgs = new DownloadErrorEventArgs();
                errorArgs.Msg = "Download completed Error: " + e.Error.Message;
                errorArgs.ReturnCode = 1;
                errorArgs.Time = DateTime.Now;

                if (DownloadError != null)
                {
                    DownloadError(sender, errorArgs);
                }
                return;
            }
            {
                // e.Result is read only on this branch because BackgroundWorker throws when Result
                // is accessed after DoWork failed. A nonzero ReturnCode is turned into an error
                // event that copies Msg, ReturnCode and Time.
                DownloadCompletedEventArgs resultArgs = (DownloadCompletedEventArgs)e.Result;
                if (resultArgs.ReturnCode != 0)
                {
                    DownloadErrorEventArgs downloadArgs;
                    downloadArgs = new DownloadErrorEventArgs();
                    downloadArgs.Msg = resultArgs.Msg;
                    downloadArgs.ReturnCode = resultArgs.ReturnCode;
                    downloadArgs.Time = resultArgs.Time;

                    if (DownloadError != null)
                    {
                        DownloadError(sender, downloadArgs);
                    }
                    return;
                }
                else if (DownloadCompleted != null)
                {
                    try
                    {
                        DownloadCompleted(sender, (DownloadCompletedEventArgs)e.Result);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Forwards only the percentage; whatever text ProgramFpga reports is replaced by a fixed
        /// message.
        /// </summary>
        void bgw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (DownloadStatus != null)
            {
                DownloadStatusEventArgs downloadArgs = new DownloadStatusEventArgs();
                downloadArgs.Msg = "Progress Change";
                downloadArgs.PercentComplete = e.ProgressPercentage;
                downloadArgs.Time = DateTime.Now;

                DownloadStatus(sender, downloadArgs);
            }
        }
        
        public override string HardwareVersion
        {
           // This fixed letter is copied into GeneralDeviceInfo by Driver_ADS8_V1, so path lookup
           // tries revision B and then A.
           get { return "B"; }
        }

        public override void RestartDevice()
        {
            try
            {
                // Reset failures are swallowed, so callers get no signal that it failed.
                this.CsaUsb.ResetBoard();
            }
            catch
            {                
            }
        }

        public override void LockDevice()
        {
            CsaUsb.Lock(10000, true);
        }

        public override void UnlockDevice()
        {
            CsaUsb.Unlock();
        }

        public override int FlashLed()
        {
            return this.CsaUsb.FlashLed();
        }

        public CSA_USB CsaUsb { get; private set; }

        /// <summary>
        /// The finalizer is empty, so the USB object is only released when Dispose is called
        /// explicitly.
        /// </summary>
        public void Dispose()
        {
            CsaUsb.Remove();
        }

        protected virtual void PostFpgaDownloadInit()
        {
        }

        /// <summary>
        /// The monitor on CsaUsb is held only for the EEPROM read, so other users of the same lock
        /// are not blocked while FRU_Data parses. The result is null when the read returns null or
        /// no bytes, or when the read or the parse throws.
        /// </summary>
        protected FRU_Data FMC1_FRUData
        {
            get
            {
                try
                {
                    Monitor.Enter(CsaUsb);
                    byte[] fruData;
                    int retval;
                    try
                    {
                        fruData = CsaUsb.ReadFmcEepromRawData(out retval);

                    }
                    finally
                    {
                        Monitor.Exit(CsaUsb);
                    }

                    if (fruData != null && fruData.Length > 0)
                    {
                        return new FRU_Data(fruData);
                    }
                    return null;
                }
                catch
                {
                    return null;
                }
            }
        }
    }
}
