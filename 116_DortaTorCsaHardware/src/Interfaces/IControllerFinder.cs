using System;
using System.Collections.Generic;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Hardware.Interfaces
{
    /// <summary>
    /// Controller finder interface
    /// </summary>
    public interface IControllerFinder
    {
        /// <summary>
        /// Occurs when [controller attached].
        /// </summary>
        event EventHandler<AttachmentEventArgs> ControllerAttached;

        /// <summary>
        /// Occurs when [controller detached].
        /// </summary>
        event EventHandler<AttachmentEventArgs> ControllerDetached;

        /// <summary>
        /// Gets the board repository.
        /// </summary>
        /// <value>The board repository.</value>
        IEvalComponentRepository BoardRepository { get; }

        /// <summary>
        /// Gets the protocol handler broker.
        /// </summary>
        /// <value>The protocol handler broker.</value>
        ITransactionBroker ProtocolHandlerBroker { get; }

        /// <summary>
        /// Gets the controller list.
        /// </summary>
        /// <value>The controller list.</value>
        IEnumerable<IController> ControllerList { get; }

        /// <summary>
        /// Refreshes this instance.
        /// </summary>
        void Refresh();
    }
}
