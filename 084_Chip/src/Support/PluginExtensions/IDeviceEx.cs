using System.Collections.Specialized;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Objects;

namespace Support.PluginExtensions
{
    /// <summary>
    ///     Defines an interface with properties and methods that extend into common devices.
    ///     This interface is specific to the private parameter collection, a collection that is not displayed to the user.
    /// </summary>
	public interface IDeviceEx
	{
		/// <summary>
		///     The parameter collection that is specific to the individual device.
		/// </summary>
		DeviceParameterCollection PrivateParameters { get; }

		/// <summary>
		///     The binding collection required to write and read from/to hardware access.
		/// </summary>
		DeviceParameterBindingCollection PrivateParameterBindings { get; }

		/// <summary>
		/// The public, user-facing parameter set, kept apart from the private collection above.
		/// </summary>
		IDeviceParameterCollection Parameters { get; }

		/// <summary>
		///     Adds a child node to this node. The specified node is added to the end of the list
		///     of child nodes.
		/// </summary>
		/// <param name="device">Child node to be added.</param>
		void AddChildNode(IObjectNode device);
	}

    /// <summary>
    ///     Defines an interface with properties and methods that extend into common device chips.
    /// </summary>
    public interface IDeviceExChip : IDeviceEx, IDevice, IObjectNode, INotifyCollectionChanged
	{
		/// <summary>
		///     Executes writes of all device chip registers.
		/// </summary>
		void WriteToChip();

		/// <summary>
		///     Executes reads of all device chip registers.
		/// </summary>
		void ReadFromChip();

		/// <summary>
		///     The device's parameters (the same collection that IDeviceEx and IDevice both name).
		/// </summary>
		new IDeviceParameterCollection Parameters { get; }
	}
}
