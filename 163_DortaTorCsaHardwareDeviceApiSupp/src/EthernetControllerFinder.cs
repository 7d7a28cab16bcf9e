using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.DeviceApiSupport;
using DortaTor.Csa.DeviceApiSupport.Resources;
using DortaTor.Csa.Hardware.Settings;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Hardware.DeviceApiSupport
{
	/// <summary>
	/// Finds device API controllers on the local Ethernet network.
	/// </summary>
	public class EthernetControllerFinder : DeviceApiControllerFinderBase<TcpResourceProvider, EthernetServerConfiguration>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="EthernetControllerFinder" /> class.
		/// </summary>
		/// <param name="repo">The repo.</param>
		/// <param name="handlerBroker">The handler broker.</param>
		/// <param name="configuration">The configuration provider.</param>
		/// <param name="platformProviderServices">The platform provider services.</param>
		public EthernetControllerFinder(IEvalComponentRepository repo, ITransactionBroker handlerBroker, EthernetServerConfiguration configuration, PlatformProviderServices platformProviderServices)
			: base(repo, handlerBroker, configuration, platformProviderServices)
		{
		}

		/// <summary>
		/// Whether the controller finder is enabled.
		/// </summary>
		/// <param name="configuration">The settings/configuration.</param>
		/// <returns>true if enabled.</returns>
		protected override bool IsEnabled(EthernetServerConfiguration configuration)
		{
			// Ethernet discovery follows the configured enabled flag; when disabled, the base
			// removes all controllers.
			return configuration.Enabled;
		}

		/// <summary>
		/// Creates the server resource providers.
		/// </summary>
		/// <param name="configuration">The settings/configuration.</param>
		/// <returns>List of created resource providers</returns>
		protected override IEnumerable<TcpResourceProvider> CreateServerResourceProviders(EthernetServerConfiguration configuration)
		{
			// Only explicit server entries for the device API protocol become controllers. Each
			// entry carries its own URI and platform id.
			return from entry in configuration.GetExplicitServerEntries(ControllerProtocolNames.DeviceApi)
				   select new TcpResourceProvider(entry.ServerUri, entry.PlatformId);
		}
	}
}
