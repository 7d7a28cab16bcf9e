using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.ThreadSafe;
using DortaTor.Csa.UI;
using System;

namespace DortaTor.Csa.Evaluation.Capture
{
    /// <summary>
    /// Parameter to select the Evaluation system context
    /// based on attacehd board.
    /// </summary>
    public class ContextParameter : VirtualParameter<string>
    {
        /// <summary>
        /// This value means no controller is attached. SelectableDataCaptureController ignores a
        /// selection change to it.
        /// </summary>
        public const string DefaultValue = "none";

        private readonly IObjectNode node;
        private IHardwareStateControl stateControl;

        /// <summary>
        /// Create an instance of <see cref="ContextParameter"/>, bases on and
        /// uses an attached evaluation system node for context information.
        /// </summary>
        /// <param name="node">The attached evaluation system node</param>
        /// <param name="id">The parameter Id</param>
        /// <param name="widget">The parameter Widget</param>
        public ContextParameter(IObjectNode node, string id = "context", Widgets widget = Widgets.TextBox)
            : this(node, id, id, widget)
        {
        }

        /// <summary>
        /// Create an instance of <see cref="ContextParameter"/>, bases on and
        /// uses an attached evaluation system node for context information.
        /// </summary>
        /// <param name="node">The attached evaluation system node</param>
        /// <param name="name">The parameter name</param>
        /// <param name="uniqueId">The parameter unique Id</param>
        /// <param name="widget">The parameter Widget</param>
        public ContextParameter(IObjectNode node, string name, string uniqueId, Widgets widget = Widgets.TextBox)
            : base(name, uniqueId, DefaultValue, widget)
        {
            this.node = node;
            // The subscription is removed in Dispose. Without that, the node would keep this
            // parameter alive.
            this.node.ParentChanged += HandleParentChanged;
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            node.ParentChanged -= HandleParentChanged;
            // Handlers are detached from the old state control before the new one is attached, so
            // a changing parent never leaves two subscriptions.
            if (stateControl != null)
            {
                stateControl.StateChanged -= HandleStateChanged;
            }
            base.Dispose(disposing);
        }

        private void HandleParentChanged(object sender, ValueChangedEventArgs<IObjectNode> eventArgs)
        {
            var parentController = eventArgs.NewValue as IHardwareStateControllable;
            if (stateControl != null)
            {
                stateControl.StateChanged -= HandleStateChanged;
            }
            stateControl = parentController?.StateControl;

            if (stateControl != null)
            {
                stateControl.StateChanged += HandleStateChanged;
            }
        }

        private void HandleStateChanged(object sender, EventArgs eventArgs)
        {
            var controller = node.ResolveController(null, out _);
            string val = DefaultValue;
            if (controller != null && controller.AttachmentState != ControllerAttachmentState.Detached)
            {
                // A virtual controller gets the "virtual-" prefix, so real and virtual boards with
                // the same component id select different contexts.
                val = (controller.AttachmentCategory == ControllerAttachmentCategory.Virtual
                        ? "virtual-" : string.Empty) + controller.ControllerComponentInfo.ComponentId;
            }

            // Data is written under write access, which raises the data-changed event that
            // switches the capture controller.
            using (AccessControl.GetAccess(AccessLevel.Write))
            {
                Data = val;
            }
        }
    }
}
