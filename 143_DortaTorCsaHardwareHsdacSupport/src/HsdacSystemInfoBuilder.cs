/*
 * Turns a USB device path and a board ID into an IEvalSystemInfo holding one top-level component
 * taken from the component repository. Static members forward to one private shared instance, so
 * SetComponentRepo must run before any build; without a repository the lookups throw
 * InvalidOperationException. The PID parsed from the path decides between a lookup by board ID and
 * a fixed family component.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Csa = DortaTor.Csa;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Logging;

namespace DortaTor.Csa.Hardware.HsdacSupport
{
	internal class HsdacSystemInfoBuilder
	{
		#region Public

		public static IEvalSystemInfo EmptyInfo
		{
			get
			{
				return empty;
			}
		}

		/// <summary>
		/// Replaces the repository for every later build, since all callers share the one builder
		/// instance.
		/// </summary>
		public static void SetComponentRepo(IEvalComponentRepository repoTgt)
		{
			builder.repo = repoTgt;
		}

		/// <summary>
		/// Reads the four hex digits after "VID_" and after "PID_", searching without regard to
		/// case; for "...VID_ABCD&amp;PID_7024..." vid is 0xABCD and pid is 0x7024. Substring
		/// throws when fewer than four characters follow, and Int32.Parse throws FormatException on
		/// non-hex digits.
		/// </summary>
		public static IEvalSystemInfo BuildSystemInfo(string devicePath, string boardId)
		{
			// get the VID PID
			int vidIndex = devicePath.IndexOf("VID_", StringComparison.InvariantCultureIgnoreCase);
			int vidInt = 0;
			int pidInt;

			vidInt = Int32.Parse(devicePath.Substring(vidIndex + 4, 4), System.Globalization.NumberStyles.AllowHexSpecifier);
			vidIndex = devicePath.IndexOf("PID_", StringComparison.InvariantCultureIgnoreCase);
			pidInt = Int32.Parse(devicePath.Substring(vidIndex + 4, 4), System.Globalization.NumberStyles.AllowHexSpecifier);

			return BuildSystemInfo(vidInt, pidInt, boardId);
		}

		/// <summary>
		/// Never throws: any failure is logged and false returned, leaving info as a new empty
		/// SimpleEvalSystemInfo.
		/// </summary>
		public static bool TryBuildSystemInfo(string devicePath, string boardId, out IEvalSystemInfo info)
		{
			info = new SimpleEvalSystemInfo();
			try
			{
				info = BuildSystemInfo(devicePath, boardId);
			}
			catch (Exception ex)
			{
				TraceLogger.WriteLine("Exception while trying to build HSDAC SystemInfo:\n\t{0}", ex.ToString());
				return false;
			}
			return true;
		}

		#endregion

		#region Internal

		private static IEvalSystemInfo BuildSystemInfo(int vid, int pid, string boardId)
		{
			List<IEvalComponent> topComponents = new List<IEvalComponent>();
			List<EvalConnection> connections = new List<EvalConnection>();

			// Removing any leading space or tab and 0's to get an exact match
			// for the bootloader ID. (Make sure the boardId is Trimmed without 0's as boardId["0491"] = "491"
			string boardIdStr = boardId.TrimStart(new char[] { ' ', '\t', '0' });
			SimpleEvalSystemInfo info = new SimpleEvalSystemInfo(topComponents, connections);
			// These two PIDs resolve the board from its ID. Any other PID resolves to a IXNEBEX family
			// component.
			if (pid == 0x7024 || pid == 0x7029)
			{
				// boardIdStr has lost leading tabs as well as spaces and zeros, so "\t0049A" is
				// looked up as "49A". An ID made only of zeros and blanks becomes an empty string.
				IEvalComponent comp = builder.LookupProduct(boardIdStr);
				topComponents.Add(comp);
				return info;
			}
			else
			{
				//This is a XD Pass through board.
				topComponents.Add(builder.LookupIxnebexFamily(pid));
			}
			return info;

		}

		private IEvalComponent LookupProduct(string productId)
		{
			IEvalComponent component = null;
			IComponentInfo componentInfo = null;

			if (repo == null)
			{
				throw new InvalidOperationException("Cannot create HSDAC Boards without an IEvalComponentRepository");
			}
			// Takes the first IHardwareInfo whose flattened CSV hardware IDs, each trimmed, match
			// productId through EqualsOrdinal. A match that is not installed is handled the same
			// as no match.
			componentInfo = (IComponentInfo)repo.ComponentInfoCollection.OfType<IHardwareInfo>().FirstOrDefault(c => c.HardwareId.GetFlatCsvValues().Any(id => id.Trim().EqualsOrdinal(productId, true)));
			if (componentInfo != null && componentInfo.IsInstalled)
			{
				component = repo.GetComponent(componentInfo.ComponentId);
			}
			else
			{
				// Falls back to the GenericHsdacEvb component and, when its info is a BoardInfo,
				// relabels it with the product ID and a no-plug-in description.
				component = repo.GetComponent("GenericHsdacEvb");
				BoardInfo info = component.Info as BoardInfo;

				if (info != null)
				{
					info.Name = productId;
					info.Description = "No plug-in installed for " + productId;
				}
			}


			// Runs after either branch; where the info is also an IHardwareReportedInfo, these
			// assignments replace the Name and Description set above.
			IHardwareReportedInfo reportedInfo = component.Info as IHardwareReportedInfo;
			if (reportedInfo != null)
			{
				reportedInfo.Name = productId;
				reportedInfo.HardwareId = productId;
				reportedInfo.Description = productId;
			}

			return component;
		}

		private IEvalComponent LookupIxnebexFamily(int pid)
		{
			if (repo == null)
			{
				throw new InvalidOperationException("Cannot create HSDAC Boards without an IEvalComponentRepository");
			}
			// PID 0x7029 maps to ADS7V2 and every other PID to IXNEBEX3.
			return (pid == 0x7029) ? repo.GetComponent("ADS7V2") : repo.GetComponent("IXNEBEX3");
		}
		#endregion Private

		#region Fields

		private static HsdacSystemInfoBuilder builder = new HsdacSystemInfoBuilder();

		private static SimpleEvalSystemInfo empty = new SimpleEvalSystemInfo();

		private IEvalComponentRepository repo;

		#endregion
		#region Constructors

		private HsdacSystemInfoBuilder() { }

		#endregion
	}
}
