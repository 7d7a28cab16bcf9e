using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Xml.Linq;

using DortaTor.Csa;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.SdpSupport.UnifiedSpiMaster;
using DortaTor.Csa.Numerics;

using sdpApi1.Peripherals;

namespace Support.HsdacFpga
{
	/// <summary>
	/// Register controller that reaches the FPGA registers through the controller's FPGA interface
	/// instead of SPI command bytes, so the byte-level overrides below are never used.
	/// </summary>
	public class SdpFpgaRegisterController : RegisterControllerBase
	{
		/// <summary>
		/// Created lazily on the first read or write, once a controller can be resolved.
		/// </summary>
		DynamicFpgaRegisterIo fpgaIo;
		private int registerWidth = 8;

		public SdpFpgaRegisterController()
			: base()
		{
		}

		/// <summary>
		/// Reads every requested register in one call; results come back in the same order as the
		/// registers passed in.
		/// </summary>
		public override BigInteger[] ReadRegisters(params IRegister[] registers)
		{
			BigInteger[] result = null;
			Action operation = () =>
			{
				uint[] data = fpgaIo.ReadRegisters(registers.Select(r => r.Address).ToArray());
				// The raw 32-bit words are widened to BigInteger, and the array is sized to the
				// number of registers requested.
				result = data.Select(d => (BigInteger)d).ToArray(registers.Length);
			};


			DoFpgaRegisterIo(operation);
			return result;
		}

		/// <summary>
		/// Each register is written as its own single-word write, and all of them sit inside one
		/// sequence so they go out together.
		/// </summary>
		public override void WriteRegisters(params IRegister[] registers)
		{
			Action operation = () =>
			{
				using (fpgaIo.BeginSequence())
				{
					for (int i = 0; i < registers.Length; i++)
					{
						// The cast keeps only the low 32 bits of the register data.
						fpgaIo.WriteRegisters(registers[i].Address, new uint[] { (uint)registers[i].Data });
					}
				}
			};

			DoFpgaRegisterIo(operation);
		}

		/// <summary>
		/// Reads RegisterWidth from the node and falls back to 8 when the attribute is absent.
		/// </summary>
		public override void DeSerializeNode(XElement element)
		{
			this.registerWidth = element.AttributeValue<int>("RegisterWidth", 8);
		}

		protected override byte[] GetReadCommandBytes(IRegister reg)
		{
			throw new NotSupportedException();
		}

		protected override byte[] GetWriteCommandBytes(IRegister reg)
		{
			throw new NotSupportedException();
		}

		protected override BigInteger ProcessRawReadData(IRegister reg, byte[] wordBytes)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Runs one FPGA access while the controller is locked, so no other access can interleave
		/// with it. The lock is always released, even when the operation throws.
		/// </summary>
		private void DoFpgaRegisterIo(Action operation)
		{
			IEvalConnector testBoard;
			IController controller = this.Parent.ResolveController(null, out testBoard);
			// Waits up to 1000 for the lock before going on.
			controller.Lock(1000);
			try
			{
				if (fpgaIo == null)
				{
					IFpga fpga;
					// Fails early when the controller has no FPGA interface, rather than building
					// the I/O object on a controller that can't serve it.
					if (controller.TryGetInterface<IFpga>(out fpga) == false)
					{
						throw new InvalidOperationException("Could not retrieve an IFpga interface!");
					}

					fpgaIo = new DynamicFpgaRegisterIo(this.registerWidth, controller);
				}

				operation();
			}
			finally
			{
				controller.Unlock();
			}
		}
	}

	/// <summary>
	/// Class for the HSDAC FPGA compatibility and helper methods
	/// </summary>
	public static class HsdacFpga
	{
		/// <summary>
		/// Checks whether the controller is compatible with the fpga component
		/// </summary>
		public static bool IsControllerSupported(string controllerId)
		{
			// Matches by substring, ignoring case, so a controller ID that contains a key (for
			// example one holding "SDPH1") counts as supported.
			return ControllerChipCompatibility.Keys.Any(c => controllerId.Contains(c, true));
		}

		/// <summary>
		/// Checks whether the chip is compatible with the fpga integration on the given controller
		/// </summary>
		/// <param name="controllerId">Controller Id</param>
		public static bool IsChipSupported(string controllerId, string chipId)
		{
			// Dictionary order decides which key wins when an ID contains more than one key.
			var controllerKey = ControllerChipCompatibility.Keys.FirstOrDefault(c => controllerId.Contains(c, true));
			if (string.IsNullOrEmpty(controllerKey))
			{
				return false;
			}

			// A null chipId throws here; an unknown chip returns false.
			return ControllerChipCompatibility[controllerKey].Any(c => chipId.Contains(c, true));
		}

		/// <summary>
		/// Returns the path to the image file given a controller and a chip
		/// </summary>		
		/// <param name="basePath">Base Path for the content folder</param>
		/// <param name="controllerId">Controller Id</param>
		/// <param name="componentId">Chip Id</param>
		public static string GetFpgaImageFilePath(string basePath, string controllerId, string componentId)
		{
			return GetFpgaImageFilePath(basePath, controllerId, componentId, string.Empty);
		}

		/// <summary>
		/// Returns the path to the image file given a controller and a chip
		/// </summary>		
		/// <param name="basePath">Base Path for the content folder</param>
		/// <param name="controllerId">Controller Id</param>
		/// <param name="componentId">Chip Id</param>
		/// <param name="type">Type of image</param>
		public static string GetFpgaImageFilePath(string basePath, string controllerId, string componentId, string type)
		{
			// The trailing separator marks a folder; images are searched under
			// basePath\FpgaImages.
			string searchDir = Path.Combine(basePath, @"FpgaImages\");
			string finalFilePath = string.Empty;
			string controllerKey = ControllerChipCompatibility.Keys.FirstOrDefault(c => controllerId.Contains(c, true));
			// A null type becomes empty. Only the AD9789 branch reads the incoming type; every
			// other branch overwrites it.
			type = type ?? string.Empty;
			if (string.IsNullOrEmpty(controllerKey))
			{
				return finalFilePath;
			}

			// The groups are checked in order, and the first matching group sets the image type. A
			// chip listed in more than one group gets the earlier group's type.
			if (JesdChips.Any(c => componentId.Contains(c, true)))
			{
				type = "JESD";
			}
			else if (LvdsChips.Any(c => componentId.Contains(c, true)))
			{
				type = "LVDS";

				// On IXNEBEX3, parity chips need their own LVDS image.
				if (controllerKey.EqualsIgnoreCase("IXNEBEX3") && AD9129LvdsChips.Any(c => componentId.Contains(c, true)))
				{
					type = "ParityLVDS";
				}

				if (controllerKey.EqualsIgnoreCase("SDPH1") && AD9148Chips.Any(c => componentId.Contains(c, true)))
				{
					type = "AD9148";
				}
			}
			else if (LvcmosChips.Any(c => componentId.Contains(c, true)))
			{
				type = "LVCMOS";

				// These checks aren't exclusive, so the last matching list wins. For example,
				// "AD9963" ends up as "33SMALVCMOS".
				if (controllerKey.EqualsIgnoreCase("SDPH1"))
				{
					if (AD9122LvcmosChips.Any(c => componentId.Contains(c, true)))
					{
						type = "18LVCMOS";
					}

					if (DdrLvcmosChips.Any(c => componentId.Contains(c, true)))
					{
						type = "33DDRLVCMOS";
					}

					if (OtherLvcmosChips.Any(c => componentId.Contains(c, true)))
					{
						type = "33LVCMOS";
					}

					if (SmaLvcmosChips.Any(c => componentId.Contains(c, true)))
					{
						type = "33SMALVCMOS";
					}
				}

				// ADS7V2 loads LVDS images even for LVCMOS chips.
				if (controllerKey.EqualsIgnoreCase("ADS7V2"))
				{
					type = "LVDS";
				}
			}
			else if (GenericChips.Any(c => componentId.Contains(c, true)))
			{
				type = "LVCMOS";

				if (controllerKey.EqualsIgnoreCase("SDPH1"))
				{
					type = "33SMALVCMOS";
				}
			}
			else if (controllerKey.EqualsIgnoreCase("IXNEBEX3") && componentId.EqualsIgnoreCase("SingleLinkJESD"))
			{
				type = componentId;
			}
			else if (controllerKey.EqualsIgnoreCase("IXNEBEX3") && componentId.EqualsIgnoreCase("DualLinkJESD"))
			{
				type = componentId;
			}
			else if (AD974xChips.Any(c => componentId.Contains(c, true)))
			{
				type = "AD9744";
			}
			else if (AD9789Chips.Any(c => componentId.Contains(c, true)))
			{
				// The prefix is combined with the caller's type, so an empty type gives "AD9789_".
				type = "AD9789_" + type;
			}
			else
			{
				// An unknown chip gives an empty path rather than throwing.
				return finalFilePath;
			}

			if (!Directory.Exists(searchDir))
			{
				// If the content folder is missing, falls back to a content\FpgaImages folder two
				// levels above the running assembly.
				searchDir = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), @"..\..\content\FpgaImages\"));

				if (!Directory.Exists(searchDir))
				{
					return finalFilePath;
				}
			}

			try
			{
				// Files are named controller_type*, and the descending sort picks the name that
				// sorts last, for example "SDPH1_LVDS_2" over "SDPH1_LVDS_1". No match gives null,
				// not empty.
				finalFilePath = Directory
						.EnumerateFiles(searchDir, controllerKey + "_" + type + "*")
						.OrderByDescending(s => s)
						.FirstOrDefault();
			}
			catch
			{
				// Any failure while searching is reported as "no image" instead of throwing.
				finalFilePath = string.Empty;
				System.Diagnostics.Trace.WriteLine("Something went wrong when looking for fpga images");
			}
			return finalFilePath;
		}

		#region HelperMethods

		/// <summary>
		/// Sequence generator
		/// </summary>
		/// <typeparam name="T">Generic type</typeparam>
		/// <param name="sequences">Sequences of Interest</param>
		/// <returns>Generic IEnumerable object</returns>
		private static IEnumerable<T> Concat<T>(params IEnumerable<T>[] sequences)
		{
			// Lazily chains the lists, so the groups built from it are enumerated again on every
			// lookup.
			return sequences.SelectMany(x => x);
		}
		#endregion

		// Group of chips and supported fpga images
		#region PrivateChipIdCollections
		// JESD chips
		private static readonly string[] JesdChips = new[] { "BREAKOUT", "AD9144", "AD9134", "AD80314", "AD9136", "AD9135", "AD9154", "AD9152", "BARIUM", "AD9162", "AD9161", "AD9163", "AD9164", "AD9166", "DRFV1", "DRF3", "ADEXR", "AD9171", "AD9172", "AD9173", "AD9174", "AD9175", "AD9176", "AD80382", "DRFV2" };

		// 18-Bit LVCMOS DAC Chips
		private static readonly string[] AD9122LvcmosChips = new[] { "AD9123", "AD9124", "AD9125" };

		// Possible 3.3V interface chips (SMA or non DDR)
		private static readonly string[] OtherLvcmosChips = new[] { "AD9707", "AD9706", "AD9705", "AD9704", "AD9779A", "AD9778A", "AD9776A", "AD9788", "AD9787", "AD9785" };

		// 20-Bit DDR LVCMOS DAC Chips
		private static readonly string[] DdrLvcmosChips = new[] { "AD9717", "AD9117", "AD9716", "AD9116", "AD9715", "AD9115", "AD9714", "AD9114", "AD9747", "AD9746", "AD9745", "AD9743", "AD9741" };

		// DAC Chips that have SMAs... and may be Quad or 12-Bit
		private static readonly string[] SmaLvcmosChips = new[] { "AD9962", "AD9963 R1", "AD9963", "HSC09007", "HSC09010", "AD9961" };

		// Group of LVCMOS chips
		private static readonly IEnumerable<string> LvcmosChips = Concat(AD9122LvcmosChips, OtherLvcmosChips, DdrLvcmosChips, SmaLvcmosChips);

		// Parity chips
		private static readonly string[] AD9129LvdsChips = new[] { "AD9119", "AD9129", "AD9168", "Platinum" };

		// LVDS chips (these use vanilly lvds images)
		private static readonly string[] OtherLvdsChips =
			new[]
			{
			"AD9120", "AD9121", "AD9122", "AD9142", "AD9142A", "TX-SiP_Demonstrator_Board-Z", "HURON TX SIP", "MSDPD GEN 2",
			"MSDPD25-FMC", "AD9139-DUAL", "AD9138-DUAL", "AD9139", "AD9138", "AD9146", "AD80225A", "AD80225", "AD9736", "AD9735",
			"AD9734", "AD9739", "AD9737", "AD9739A", "AD9737A", "AD9739A-FMC", "AD9737A-FMC", "AD9783", "AD9780", "AD9781", "AD9993"
			};

		//AD9148 chip (uses destaged image)
		private static readonly string[] AD9148Chips = new[] { "AD9148" };

		// Group of LVDS chips
		private static readonly IEnumerable<string> LvdsChips = Concat(AD9129LvdsChips, OtherLvdsChips, AD9148Chips);

		// Generic chip image
		private static readonly string[] GenericChips = new[] { "Generic" };

		// 74x Chips
		private static readonly string[] AD974xChips = new[] { "AD9744", "AD9742", "AD9740", "AD9748" };

		// 9789 Chips
		private static readonly string[] AD9789Chips = new[] { "AD9789" };

		// Group of controllers and their compatible chips
		private static readonly Dictionary<string, IEnumerable<string>> ControllerChipCompatibility =
			new Dictionary<string, IEnumerable<string>>
			{
			{ "ADS7V1", JesdChips},
			{ "ADS7V2", Concat(JesdChips, LvdsChips, LvcmosChips)},
			{ "ADS8V1", JesdChips},
			{ "IXNEBEX3", Concat(LvcmosChips, LvdsChips, GenericChips)},
			{ "SDPH1", Concat(LvcmosChips, LvdsChips, SmaLvcmosChips, GenericChips, AD974xChips, AD9789Chips)},
			};
		#endregion
	}

}
