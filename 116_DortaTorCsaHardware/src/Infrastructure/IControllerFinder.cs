namespace DortaTor.Csa.Hardware.Infrastructure 
{
	using System;
	using System.Collections.Generic;
	using DortaTor.Csa.Evaluation;
	using DortaTor.Csa.Transactions;

    /// <summary>
	/// Represents a device which maintains a list of objects capable of hardware control.
	/// </summary>
	public interface IControllerFinder
	{
		#region - Events -
		/// <summary>
		/// Occurs when a controller is discovered and attached.
		/// </summary>
		event EventHandler<AttachmentEventArgs> ControllerAttached;

		/// <summary>
		/// Occurs when a controller is detached.
		/// </summary>
		event EventHandler<AttachmentEventArgs> ControllerDetached;
		#endregion

		#region - Properties -
		/// <summary>
		/// Gets the <see cref="IEvalComponentRepository"/> being used for board lookup.
		/// </summary>
		IEvalComponentRepository BoardRepository { get; }

		/// <summary>
		/// Gets the <see cref="ITransactionBroker"/> being used for protocol handler lookup.
		/// </summary>
		ITransactionBroker ProtocolHandlerBroker { get; }

		/// <summary>
		/// Gets a list of attached <see cref="IController"/> instances.
		/// </summary>
		IEnumerable<IController> ControllerList { get; }
		#endregion

		#region - Methods -
		/// <summary>
		/// Refreshes the controller list by synchronizing with currently attached controllers.
		/// </summary>
		void Refresh();
		#endregion
	}
}
