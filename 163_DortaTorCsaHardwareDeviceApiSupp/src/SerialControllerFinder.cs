using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.DeviceApiSupport;
using DortaTor.Csa.DeviceApiSupport.Factories;
using DortaTor.Csa.DeviceApiSupport.Resources;
using DortaTor.Csa.Hardware.Settings;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Hardware.DeviceApiSupport
{
	/// <summary>
	/// Finds device API controllers on the local serial ports.
	/// </summary>
	public class SerialControllerFinder : DeviceApiControllerFinderBase<SerialResourceProvider, SerialPortConfiguration>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SerialControllerFinder" /> class.
		/// </summary>
		/// <param name="repo">The repo.</param>
		/// <param name="handlerBroker">The handler broker.</param>
		/// <param name="configuration">The configuration provider.</param>
		/// <param name="platformProviderServices">The platform provider services.</param>
		public SerialControllerFinder(IEvalComponentRepository repo, ITransactionBroker handlerBroker, SerialPortConfiguration configuration, PlatformProviderServices platformProviderServices)
			: base(repo, handlerBroker, configuration, platformProviderServices)
		{ }

		/// <summary>
		/// Whether the controller finder is enabled.
		/// </summary>
		/// <param name="configuration">The settings/configuration.</param>
		/// <returns>true if enabled.</returns>
		protected override bool IsEnabled(SerialPortConfiguration configuration)
		{
			// Serial discovery cannot be switched off here. An empty port list still gives no
			// controllers.
			return true;
		}

		/// <summary>
		/// Creates the server resource providers.
		/// </summary>
		/// <param name="configuration">The settings/configuration.</param>
		/// <returns>List of created resource providers</returns>
		protected override IEnumerable<SerialResourceProvider> CreateServerResourceProviders(SerialPortConfiguration configuration)
		{
			// Ports carry no platform id, so each one is created with auto-detection of the id.
			return from port in configuration.GetExplicitPorts(ControllerProtocolNames.DeviceApi)
				   select new SerialResourceProvider(port, PlatformPropertiesManager.AutoDetectId);
		}
	}
}
