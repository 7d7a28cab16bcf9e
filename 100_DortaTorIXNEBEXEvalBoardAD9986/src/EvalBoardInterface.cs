namespace DortaTor.IXNEBEX.EvalBoard.AD9986
{
    using System;
    using System.Collections.Generic;
    using Csa;
    using Hardware.ADS9;
    using Interfaces;
    using UI;

    /// <summary>
    /// Provides a IXNEBEX plugin interface to the AD9986 eval board.
    /// </summary>
    public class EvalBoardInterface : IConfigurableEvalBoardInterface
    {
        // member data
        private IControllerDevice ixnebexDevice;
        private IFpgaRegisterIo fpgaRegisterIo = null;

        private IEvalBoardFpgaImageFactory evalBoardFpgaImageFactory;

        /// <summary>
        /// Initializes a new instance of the <see cref="EvalBoardInterface"/> class.
        /// </summary>
        /// <param name="ixnebexDevice">The IXNEBEX controller device using the plugin.</param>
        public EvalBoardInterface(IControllerDevice ixnebexDevice)
        {
            this.ixnebexDevice = ixnebexDevice;
        }

        /// <summary>
        /// Array of supported pattern generator types.
        /// </summary>
        public string[] CompatiblePatternGenerators
        {
            get
            {
                return new string[] { "ADS9-V1", "ADS9-V2" };
            }
        }

        /// <summary>
        /// Friendly name, which may not match the eval board type.
        /// </summary>
        /// <remarks>Currently, the user must specify the evaluation board type, because it is
        /// not possible for the plugin to detect the presence of the AD80435 evaluation board from the AD9986 evaluation board
        /// when it is installed.
        /// </remarks>
        public string FriendlyName
		{
            get
            {
                return "AD9986";
            }
		}

        /// <summary>
        /// Array of supported evaluation boards attached to the IXNEBEX device.
        /// </summary>
        /// <param name="devicePaths">Array of device paths for the IXNEBEX.</param>
        /// <returns>Array of supported evaluation boards.</returns>
        public EvalBoardRef[] GetAttachedEvalBoards(string[] devicePaths)
        {
            // The prefix must end in a backslash so that Unit1 does not also match paths under
            // Unit10 or Unit11.
            string controllerDeviceNameWithIndex = this.ixnebexDevice.FriendlyName + "\\Unit" + this.ixnebexDevice.DeviceIndex + "\\";        // Note: must end in a backslash
            controllerDeviceNameWithIndex = controllerDeviceNameWithIndex.ToUpperInvariant();

            var list = new List<EvalBoardRef>();
            foreach (string path in devicePaths)
            {
                // Both sides are already upper-cased and the comparison ignores case as well, so
                // the match never depends on the casing of the device path.
                if (path.ToUpperInvariant().StartsWith(controllerDeviceNameWithIndex, System.StringComparison.OrdinalIgnoreCase))
                {
                    // Only the text after the controller prefix is searched; the first listed part
                    // number found wins, so a name holding two of them maps to the earlier one.
                    string evalBoardName = path.Substring(controllerDeviceNameWithIndex.Length).ToUpperInvariant();
                    if (evalBoardName.Contains("AD9081"))
                    {
                        list.Add(new EvalBoardRef(this.ixnebexDevice, path, "AD9081"));
                    }
                    else if (evalBoardName.Contains("AD9082"))
                    {
                        list.Add(new EvalBoardRef(this.ixnebexDevice, path, "AD9082"));
                    }
                    else if (evalBoardName.Contains("AD9986"))
                    {
                        list.Add(new EvalBoardRef(this.ixnebexDevice, path, "AD9986"));
                    }
                    else if (evalBoardName.Contains("AD9988"))
                    {
                        list.Add(new EvalBoardRef(this.ixnebexDevice, path, "AD9988"));
                    }
                    else if (evalBoardName.Contains("AD80435"))
                    {
                        list.Add(new EvalBoardRef(this.ixnebexDevice, path, "AD80435"));
                    }
                }
            }

            return list.ToArray();
        }
		/// <summary>
		/// The EvalBoardRef representation of the unconnected board.
		/// </summary>
		public EvalBoardRef UnconnectedEvalBoard
        {
            get
            {
                // An empty path with a leading asterisk marks the placeholder board shown when
                // nothing is attached.
                return new EvalBoardRef(this.ixnebexDevice, string.Empty, "*AD9986");
            }
        }

        /// <summary>
        /// The absolute path of the default configuration file.
        /// </summary>
        /// <remarks>If no default configuration file exists or is found, the path will be empty.</remarks>
        public string Configuration
		{
            get
            {
                // The factory is only assigned in GenerateUI, so before a UI exists the call fails
                // and, like any factory exception, is turned into an empty path.
                try
                {
                    return this.evalBoardFpgaImageFactory.GetDefaultImage();
                }
                catch
                {
                    return string.Empty;
                }
            }
		}

		#region IFpgaConfigCollectionInterface implementation
		/// <summary>
		/// Reads and returns the fpga configuration version from the fpga.
		/// </summary>
		public string FpgaConfigurationVersion
		{
			get
			{
				if (fpgaRegisterIo != null)
				{
					// Reads four consecutive registers; the first two form the version and the
					// third follows the slash, for example 0001, 0002 and 0003 give
					// "00010002/0003".
					uint[] ver = fpgaRegisterIo.ReadRegisters(0x08000100, 4);
					return ver[0].ToString("X04") + ver[1].ToString("X04") + "/" + ver[2].ToString("X04");
				}
				else
				{
					return "? no fpga register i/o ?";
				}
			}
		}

		/// <summary>
		/// Gets the default device connection type.
		/// </summary>
		public string DeviceConnectionType
		{
			get
			{
				return "axi";
			}
		}

		/// <summary>
		/// Gets a value indicating whether the supported FPGA configuration is loaded.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if [fpga configuration loaded]; otherwise, <c>false</c>.
		/// </value>
        public bool IsSupportedFpgaConfigLoaded
        {
            get
            {
                // Relies on the fallback text containing "?", which the hex digits of a real
                // version never do, so this is false exactly when no register I/O is set.
                return !FpgaConfigurationVersion.Contains("?");
            }
        }

        /// <summary>
        /// Gets or sets the FPGA register IO for the plugin.
        /// </summary>
        public IFpgaRegisterIo FpgaRegisterIo
        {
            get { return this.fpgaRegisterIo; }
            set { this.fpgaRegisterIo = value; }
        }

		#endregion

		#region IUiInterface implementation:
		/// <summary>
		/// Returns a user control that has a presenter assigned to it.
		/// </summary>
		/// <param name="evalBoard">The evaluation board to control.</param>
		/// <param name="parentControl">The parent controller UI, if present.</param>
		/// <returns>
		///   The user control for the evaluation board.
		/// </returns>
		public EvalBoardDeviceUserControl GenerateUI(EvalBoardRef evalBoard, IndividualUnitControl parentControl)
        {
            // Modes are chosen by the board display name, so "AD80435" and "AD9986" can get
            // different mode sets.
            var modes = EvalBoardDeviceModesFactory.GetInstance().CreateEvalBoardDeviceModes(evalBoard.DisplayName);
            var devSupport = this.ixnebexDevice as IHardwareDeviceSupport;
            var ioSupport = this.ixnebexDevice as IFpgaIoSupport;
            // Both casts are checked before any hardware object is built, so an unsuitable
            // controller fails here with InvalidCastException.
            if (devSupport == null)
            {
                throw new System.InvalidCastException("The IHardwareDevice object must implement IHardwareDeviceSupport.");
            }
            if (ioSupport == null)
            {
                throw new System.InvalidCastException("The IHardwareDevice object must implement IFpgaIoSupport.");
            }

            var simpleTxSpi = new TxFESimpleSpi(this.ixnebexDevice);
            var ad9986Jesd204Tx = new Jesd204Control.Ad9986Ads9v1204b(ioSupport.FpgaRegisterIo, ioSupport.FpgaMemoryIo, simpleTxSpi);

            // The downloader wraps the same Tx object as the presenter, so vectors and playback go
            // through one shared link state.
            var jesd204Downloader = new HsxEvalPack.Jesd204HwCtrl.Jesd204TxVectorDownloadByChunks(new Jesd204Control.Ad9986ChunkableVectorLoader(ad9986Jesd204Tx));
            var presenter = new EvalBoardDevicePresenter(ad9986Jesd204Tx, modes, jesd204Downloader);
            var userControl = new AD9986UserControl(parentControl, presenter);

            // The debug panel with its register dump is added only for ADS9-series controllers;
            // other controllers get the panel without it.
            if (evalBoard.IXNEBEX is Ads9SeriesDevice ads9Device)
            {
                userControl.SetDebugPanel(new AD9986.DebugPanel(ads9Device)
                {
                    RegDumpForm = new RegDump.RegDumpForm(ioSupport.FpgaRegisterIo),
                });
            }
            // The view is attached only after the debug panel is set, so the presenter sees the
            // complete control.
            presenter.View = userControl;
            // Replaced on every call, so Configuration reflects the board whose UI was generated
            // last.
            this.evalBoardFpgaImageFactory = new EvalBoardFpgaImageFactory(this.ixnebexDevice.FriendlyName, evalBoard.ResourceName);
            return userControl;
        }
        #endregion
    }
}
