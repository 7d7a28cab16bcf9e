using System;
using System.Linq;
using System.Numerics;

using DortaTor.Csa;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Chips.Interfaces;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.MemoryMap.Standard;

namespace Support.HsdacFpga
{
	/// <summary>
	/// Memory chip for the FPGA register space. It also finds the FPGA image that matches a
	/// controller and component.
	/// </summary>
	public class HsdacFpgaChip : StandardMemoryChip, IFpgaImageProvider
	{
		public HsdacFpgaChip()
			: base(new SdpFpgaRegisterController(), CreateMemoryMap(0, 1000, 8))
		{

		}

		/// <summary>
		/// Gets the FpgaImage image path from the FpgaImage folder based on the controller and component ID's. 
		/// </summary>
		/// <param name="controllerId">The current controller ID.</param>
		/// <param name="componentId">The current component ID.</param>
		/// <returns>The path to the binary image contents.</returns>
		/// <exception cref="System.NotSupportedException">If the controller is not supported or
		/// the component is not valid for the controller an exception will be thrown.</exception>
		/// <exception cref="System.IO.FileNotFoundException">If no valid image for the controller and ID pair are found an exception will be thrown.</exception>
		public string GetImagePath(string controllerId, string componentId)
		{
			controllerId.AssertNotNull("controllerId");
			componentId.AssertNotNullOrEmpty("componentId");

			// Keeps only the last dot-separated part of the ID, so a namespaced controller ID
			// reduces to its short name.
			string cId = controllerId.Split('.').Last();

			if (!HsdacFpga.IsControllerSupported(cId))
			{
				throw new NotSupportedException(cId + " is not supported.");
			}

			// A supported chip can still have no image type or no file, and the check below
			// handles that.
			if (!HsdacFpga.IsChipSupported(cId, componentId))
			{
				throw new NotSupportedException(componentId + " is not supported on " + cId + ".");
			}

			string finalImagePath = HsdacFpga.GetFpgaImageFilePath(this.PluginDirectory, cId, componentId);

			// A null result from the file search also lands here.
			if (string.IsNullOrEmpty(finalImagePath) || string.IsNullOrWhiteSpace(finalImagePath))
			{
				throw new System.IO.FileNotFoundException("FPGA image for " + cId + " and " + componentId + " was not found.");
			}

			return finalImagePath;
		}

		/// <summary>
		/// Gets the FpgaImage image path from the FpgaImage folder based on the controller and component ID's. 
		/// </summary>
		/// <param name="controllerId">The current controller ID.</param>
		/// <param name="componentId">The current component ID.</param>
		/// <param name="imagePath">The path to the binary image contents.</param>
		/// <returns>True if an image was found.</returns>
		public bool TryGetImagePath(string controllerId, string componentId, out string imagePath)
		{
			imagePath = string.Empty;

			// Unlike GetImagePath, this never throws on bad input; it only returns false.
			if (string.IsNullOrWhiteSpace(controllerId) || string.IsNullOrWhiteSpace(componentId))
			{
				return false;
			}

			string cId = controllerId.Split('.').Last();

			// Skips the support checks; an unsupported pairing simply gives an empty path.
			imagePath = HsdacFpga.GetFpgaImageFilePath(this.PluginDirectory, cId, componentId);

			if (string.IsNullOrEmpty(imagePath) || string.IsNullOrWhiteSpace(imagePath))
			{
				return false;
			}

			return true;
		}

		private static IMemoryMap CreateMemoryMap(int startAddress, int regCount, int registerWidth)
		{
			var map = new MemoryMap("Generic Memory Map");
			RegisterMap rmap = new RegisterMap("unknownregisters", "Unknown Registers");
			for (int j = 0; j < regCount; j++)
			{
				// Each register gets a fresh GUID as its ID, so IDs differ between instances. The
				// names and addresses run in step from startAddress.
				rmap.AddRegister(new Register(Guid.NewGuid().ToString(), string.Format("Register {0}", startAddress + j), registerWidth, startAddress + j, 0));
			}

			map.AddRegisterMap(rmap);

			return map;
		}
	}
}
