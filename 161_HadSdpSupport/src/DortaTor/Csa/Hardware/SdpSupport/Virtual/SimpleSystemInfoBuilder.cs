using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation;

namespace DortaTor.Csa.Hardware.SdpSupport.Virtual
{
	/// <summary>
	/// This is a static builder constructs an <see cref="IEvalSystemInfo"/> from system info strings.
	/// The system info format is specified by CSA-Boards and loads components from a component repository.
	/// NOTE: For correct operation originally set the component repository though <see cref="SimpleSystemInfoBuilder.SetComponentRepo(IEvalComponentRepository)"/>
	/// </summary>
	class SimpleSystemInfoBuilder
	{
		/// <summary>
		/// The singleton static instance.
		/// </summary>
		static SimpleSystemInfoBuilder builder = new SimpleSystemInfoBuilder();
		/// <summary>
		/// The target <see cref="IEvalComponentRepository"/> to load components from.
		/// </summary>
		private IEvalComponentRepository repo;

		/// <summary>
		/// Tries to build the system info.
		/// </summary>
		/// <param name="systemInfo">The system info string.</param>
		/// <param name="info">The out parameter generated from the system info string.</param>
		/// <returns>If the conversion was successful.</returns>
		public static bool TryBuildSystemInfo(string systemInfo, out IEvalSystemInfo info)
		{
			//Package and output some things
			var jsonList = new List<string>();
			// The lists are created before the guard so that the out parameter is always assigned,
			// even when the method returns false; on failure the caller gets an empty system info.
			var systemInfoComponents = new List<IEvalComponent>();
			var connections = new List<EvalConnection>();
			info = new SimpleEvalSystemInfo(systemInfoComponents, connections);

			//Guard against bad inputs or call before repo set.
			if (builder.repo == null || String.IsNullOrWhiteSpace(systemInfo))
				return false;

			//Split the input.
			jsonList.AddRange(systemInfo.Split(','));

			//return controller
			var controller = builder.LookupController(jsonList.First().Trim());
			// The first comma-separated entry is always the controller; every remaining entry is
			// treated as a daughterboard in order, so "C1, D1, D2" yields one controller and two
			// boards.
			systemInfoComponents.Add(controller);
			jsonList.RemoveAt(0);

			//Step through all daughterboards and create the boards and connector mappings.
			foreach (var jsonDgtr in jsonList)
			{
				// This picks the first controller connector not yet used as a source, only so the
				// unknown-board fallback has a connector to mirror; it may be null once all
				// connectors are taken.
				var srcConn = controller.Connectors.FirstOrDefault(c => !connections.Any(ct => ct.Source == c));
				var dgtrComp = builder.LookupDaughter(srcConn, jsonDgtr.Trim());
				systemInfoComponents.Add(dgtrComp);
				var tgtConn = dgtrComp.Connectors.First(dgtrC => dgtrC.Direction == ConnectorDirection.Target);

				// The source is chosen again, now requiring compatibility with the board's target
				// connector; if none is free and connectable, the board is still listed but left
				// unwired.
				srcConn = controller.Connectors.FirstOrDefault(c => !connections.Any(ct => ct.Source == c) && c.IsConnectable(tgtConn));
				if (srcConn != null)
					connections.Add(new EvalConnection(srcConn, tgtConn));
			}

			
			// info was assigned at the top, so this reports true whenever the guard passed.
			return info != null;
		}

		/// <summary>
		/// Sets the component repo.
		/// </summary>
		/// <param name="repoTgt">The target component repository to use.</param>
		public static void SetComponentRepo(IEvalComponentRepository repoTgt)
		{
			// The repository is held on the shared static instance, so the last call wins for
			// every later build in the process.
			builder.repo = repoTgt;
		}

		/// <summary>
		/// Looks up the controller component in the repo.
		/// </summary>
		/// <param name="ctrlId">The controller identifier.</param>
		/// <returns>A some instance of an component that is a controller.</returns>
		IEvalComponent LookupController(string ctrlId)
		{
			IEvalComponent ret = null;
			IComponentInfo info = null;

			//Let's look up controller info from the known list.
			info = repo.ComponentInfoCollection.FirstOrDefault(c => c.ComponentId.Equals(ctrlId, StringComparison.InvariantCultureIgnoreCase));

			//if we know it, use it.
			if (info != null)
			{
				ret = repo.GetComponent(info.ComponentId);
			}
			//If we don't, create the controller from the "Unknown" section.
			else
			{
				// An unrecognised identifier is still passed to the repository, and the result is
				// cast to the unknown-component type and renamed to the requested identifier.
				ret = repo.GetComponent(ctrlId);
				var plug = ret as IEvalUnknownComponent;
				plug.SetInfoName(ctrlId);
			}
			return ret;
		}

		/// <summary>
		/// Looks up the specified component ID from source connector.
		/// </summary>
		/// <param name="src">The source connector.</param>
		/// <param name="dgtrId">The component ID.</param>
		/// <returns>An instance of the daughter board component of <see cref="IEvalUnknownComponent"/> otherwise.</returns>
		IEvalComponent LookupDaughter(IEvalConnector src, string dgtrId)
		{
			IEvalComponent ret = null;
			IComponentInfo info = null;

			//Let's look up daughterboard info from the known list.
			info = repo.ComponentInfoCollection.FirstOrDefault(c => c.ComponentId.Equals(dgtrId, StringComparison.InvariantCultureIgnoreCase));

			//if we know it, use it.
			if (info != null && info.IsInstalled)
			{
				// A known board is used only when it is also installed; otherwise it falls through
				// to the unknown-component path.
				ret = repo.GetComponent(info.ComponentId);
			}
			//If we don't, create the dgtr from the "Unknown" section.
			else
			{
				var plug = (IEvalUnknownComponent)repo.GetComponent(dgtrId);
				plug.SetInfoName(dgtrId);
				plug.SetInfoDescription("Unknown Daughterboard, plugin not found!");
				// The placeholder board gets a target connector built from the source connector,
				// so the later connectability check can match it to the controller.
				plug.MakeConnector(src, ConnectorDirection.Target);
				ret = plug;
			}
			return ret;
		}
	}
}
