/*
 * Supplies a protocol handler manager for the device API that hands the base class an empty list
 * of supported handler names and keeps the platform provider it is given, rejecting a null one.
 */
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.DeviceApiSupport.Protocol
{
	public class DeviceApiProtocolHandlerManager : ProtocolHandlerManager
	{
		private static readonly string[] SupportedHandlers = {};
		private readonly IPlatformProvider platformProvider;

		public DeviceApiProtocolHandlerManager(IController controller, string handlerPrefix, 
												ITransactionBroker broker, IPlatformProvider platformProvider) : base(controller, handlerPrefix, broker, SupportedHandlers)
		{
			platformProvider.AssertNotNull("platformProvider");
			this.platformProvider = platformProvider;
		}
	}
}
