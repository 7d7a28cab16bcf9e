/*
 * Wraps one ADS9 series controller behind the device interfaces. Register and memory access go
 * through the injected IO objects, while LED, FMC supply, FPGA programming and board info calls go
 * straight to the DeviceController. The constructor hands this instance to an FMC board finder
 * inside the unit control plugin, so the finder can later read the device's name, index and board
 * infos. The extension method scans plugins found under the "DortaTor.IXNEBEX.EvalBoard." prefix,
 * skips any whose compatible pattern generator list lacks this device's friendly name, and turns
 * every board a remaining plugin reports into a combo-box item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DortaTor.IXNEBEX.HardwareControl;
using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.Hardware.ADS9
{
    public class Ads9SeriesDevice : IControllerDevice, IDisposable, IFpgaIoSupport, IHardwareDeviceSupport
    {
        /// <summary>
        /// The manager passes the hardware id ("ADS9-V1" or "ADS9-V2") as friendlyName, and the
        /// compatibility check in the extension method compares against that value.
        /// </summary>
        public Ads9SeriesDevice(string friendlyName,
                           DeviceController controller,
                           IFpgaRegisterIo fpgaRegisterIo,
                           IFpgaMemoryIo fpgaMemoryIo)
        {
            FriendlyName = friendlyName;
            this.controller = controller;
            FpgaRegisterIo = fpgaRegisterIo;
            FpgaMemoryIo = fpgaMemoryIo;

            // The finder only stores this reference and reads EvalBoardInfos when its
            // AttachedEvalBoards is read, so the controller is not queried during construction.
            var unitFinders = new IAttachedEvalBoardFinder[]
            {
                new FmcAttachedEvalBoardFinder(this)
            };
            individualUnitPlugin = new IndividualUnitPlugin(this, unitFinders);



        }

        /// <summary>
        /// The IO interface for registers
        /// </summary>
        public IFpgaRegisterIo FpgaRegisterIo { get; }

        /// <summary>
        /// The IO interface for FPGA memory
        /// </summary>
        public IFpgaMemoryIo FpgaMemoryIo { get; }

        /// <summary>
        /// Set by the manager right after construction; IXNEBEX compares it with freshly listed
        /// paths to decide which devices are gone.
        /// </summary>
        public string DevicePath { get; set; }

        /// <summary>
        /// Indicates whether the FPGA of the device has been loaded with it's configuration image
        /// </summary>
        public bool IsFpgaImageLoaded
        {
            get
            {
                // Queried from the controller on every read, so the result follows reprogramming
                // without any cached state.
                return controller.IsFpgaConfigLoaded();
            }
        }
        private DortaTor.IXNEBEX.UI.IndividualUnitControl individualUnitPlugin;
        bool disposed;

        DeviceController controller;

        /// <summary>
        /// Assigned from the manager's per-path map, so one path keeps one number; the finder
        /// writes it as "Unit" plus this number.
        /// </summary>
        public int DeviceIndex { get; set; }

        public IHardwareFirmware Firmware { get { throw new NotImplementedException(); } }

        public string FriendlyName { get; private set; }

        public Dictionary<string, EvalBoardInfo> EvalBoardInfos
        {
            get
            {
                // A new single-entry dictionary is built on each read, so every read asks the
                // controller again; the finder uses the "P1" key as the connector part of its
                // string.
                return new Dictionary<string, EvalBoardInfo>()
                {
                    {"P1", controller.GetBoardInfoOnDefaultConnector() }
                };
            }
        }

        public IConverterInterface ConverterInterface { get { throw new NotSupportedException(); } }

        public bool ResetPending { get { return false; } }

        #region Dispose

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only marks the instance as disposed; any later call returns at the guard.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;

            disposed = true;
        }

        #endregion

        #region public functions

        public void FlashLed(int numTimes)
        {
            // Each pass makes one controller call, so a zero or negative count flashes nothing.
            for (int i = 0; i < numTimes; i++)
            {
                controller.FlashLed();
            }
        }

        public void TurnOnFmcSupplies()
        {
            controller.TurnOnFmcSupplies();
        }

        public bool LoadFpgaImage(string imageFilePath)
        {
            // A result of 0 counts as success; FMC supplies are switched on only after a
            // successful load, and a failed load returns false without touching them.
            var error = controller.ProgramFpga(imageFilePath);

            if (error == 0)
            {
                TurnOnFmcSupplies();
            }

            return error == 0;
        }

        #region Fpga IO Calls
        public uint ReadRegister(uint address)
        {
            // Reads a block of one register and returns its single element.
            return FpgaRegisterIo.ReadRegisters(address, 1)[0];
        }

        public DortaTor.IXNEBEX.UI.IndividualUnitControl UnitControl()
        {
            return individualUnitPlugin;
        }

        public void WriteRegister(uint address, uint value)
        {
            FpgaRegisterIo.WriteRegisters(address, new uint[] { value });
        }
        #endregion
        #endregion
    }

    static class HardwareDeviceExtensions
    {
        /// <summary>
        /// Collects a combo-box item for each board reported by each "DortaTor.IXNEBEX.EvalBoard."
        /// plugin built for this device.
        /// </summary>
        public static EvalBoardComboBoxItem[] GetEvalBoardComoBoxItems(this IControllerDevice device,
            string[] connectedDevicePaths)
        {
            List<EvalBoardComboBoxItem> attachedEvalBoards = new List<EvalBoardComboBoxItem>();

            var deviceInterfaces = new PluginFinder.PluginFinder<IConfigurableEvalBoardInterface>(
           "DortaTor.IXNEBEX.EvalBoard.", new object[] { device });

            foreach (var evalIfc in deviceInterfaces.Plugins)
            {
                EvalBoardRef[] evalBoardRefs;
                // If reading CompatiblePatternGenerators throws, the empty catch lets the plugin
                // through as if compatible.
                try
                {
                    //First check if Eval Board Plugin works with Pattern Generator
                    bool plugin_works_with_PG = false;
                    foreach (string PG in evalIfc.CompatiblePatternGenerators)
                    {
                        // For example, a plugin listing "ADS9-V2" is kept for a V2 device and
                        // skipped for a V1 device.
                        if (device.FriendlyName == PG)
                        {
                            plugin_works_with_PG = true;
                            break;
                        }
                    }
                    if (!plugin_works_with_PG) { continue; }
                }
                catch (Exception)
                {
                    //Some Eval Board Plugins do not have the CompatiblePatternGenerator field. 
                }
                //determine if the evaluation board(s) are available
                evalBoardRefs = evalIfc.GetAttachedEvalBoards(connectedDevicePaths);

                // A plugin that reports no boards, as null or as an empty array, adds no items.
                if (evalBoardRefs == null || evalBoardRefs.Length == 0) continue;

                foreach (EvalBoardRef evalBoardRef in evalBoardRefs)
                {
                    attachedEvalBoards.Add(new EvalBoardComboBoxItem(evalIfc, evalBoardRef));
                }
            }

            return attachedEvalBoards.ToArray();
        }
    }
}
