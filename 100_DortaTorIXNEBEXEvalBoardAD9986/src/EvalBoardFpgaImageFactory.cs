namespace DortaTor.IXNEBEX.EvalBoard.AD9986
{
	using System;
	using System.IO;
	using System.Reflection;
	using Csa;

	/// <summary>
	/// Selects the appropriate FPGA image based on controller and eval board IDs.
	/// </summary>
	internal class EvalBoardFpgaImageFactory : IEvalBoardFpgaImageFactory
	{
		// member data
		private string controllerType;
		private string evalBoardId;

		#region construction
		public EvalBoardFpgaImageFactory(string controllerType, string evalBoardId)
		{
			this.controllerType = controllerType;
			this.evalBoardId = evalBoardId;
		}

		#endregion

		/// <summary>
		/// Returns the default FPGA image file path if a match is found based on the controller and eval board IDs.
		/// </summary>
		/// <exception cref="ArgumentNullException">Controller type or eval board Id not specified</exception>
		/// <exception cref="FileNotFoundException">Could not find the FPGAImages folder</exception>
		/// <exception cref="ArgumentException">Unsupported eval board type</exception>
		/// <returns>Full path to the FPGA image file</returns>
		public string GetDefaultImage()
		{
			// Both values are checked before the plugin content folder is looked up, so a missing
			// ID fails fast with ArgumentNullException rather than a path error.
			if ((controllerType == null) || (evalBoardId == null)) { throw new ArgumentNullException("Controller type or eval board Id not specified"); }

			// The images ship as plugin content; without the FpgaImages folder no path can be
			// built, so this throws even for a supported board.
			if (!Assembly.GetExecutingAssembly().TryGetPluginContent("FpgaImages", out var pluginDataPath)) { throw new FileNotFoundException("Could not find fpga image path"); }

			// Only the ADS9-V2 controller has images here, although CompatiblePatternGenerators
			// also lists ADS9-V1; any other controller string ends in ArgumentException.
			if (controllerType == "ADS9-V2")
			{
				// Matching is a case-insensitive substring test, so an ID carrying extra prefix or
				// suffix text still matches; all sixteen FMC variants share one image.
				if (evalBoardId.Contains("AD9081-FMC-EBZ", true) ||
					evalBoardId.Contains("AD9082-FMC-EBZ", true) ||
					evalBoardId.Contains("AD9986-FMC-EBZ", true) ||
					evalBoardId.Contains("AD9988-FMC-EBZ", true) ||
					evalBoardId.Contains("AD9081-FMCA-EBZ", true) ||
					evalBoardId.Contains("AD9082-FMCA-EBZ", true) ||
					evalBoardId.Contains("AD9986-FMCA-EBZ", true) ||
					evalBoardId.Contains("AD9988-FMCA-EBZ", true) ||
					evalBoardId.Contains("AD9081-FMCB-EBZ", true) ||
					evalBoardId.Contains("AD9082-FMCB-EBZ", true) ||
					evalBoardId.Contains("AD9986-FMCB-EBZ", true) ||
					evalBoardId.Contains("AD9988-FMCB-EBZ", true) ||
					evalBoardId.Contains("AD9081-FMCC-EBZ", true) ||
					evalBoardId.Contains("AD9082-FMCC-EBZ", true) ||
					evalBoardId.Contains("AD9986-FMCC-EBZ", true) ||
					evalBoardId.Contains("AD9988-FMCC-EBZ", true))	// For ADS9V2, FMC002 file supports both 1 Octet and 1/2 Octet lanes.
				{
					return Path.Combine(pluginDataPath, "ad9986_ads9v2_fmc.gz");
				}
				else if (evalBoardId.Contains("AD9988-EBZ", true))
				{
					// This test comes after the FMC list, so an ID such as AD9988-FMC-EBZ takes
					// the FMC image and never reaches here.
					return Path.Combine(pluginDataPath, "MZ_ADS9V2_IF_11_20.bin");
				}
				else
				{
					throw new ArgumentException("Unsupported eval board ID " + evalBoardId);
				}
			}
			else
			{
				throw new ArgumentException("Unsupported controller type " + controllerType);
			}
		}
	}
}
