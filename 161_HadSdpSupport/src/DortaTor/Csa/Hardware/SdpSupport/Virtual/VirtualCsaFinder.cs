/*
 * Creates virtual controllers from system info strings and keeps the base finder's attached and
 * detached lists in step with each controller's attachment state. The constructor passes the
 * repository to SimpleSystemInfoBuilder before any Create call, because the builder fails while no
 * repository is set. Each created controller is stored locally and its attachment-change event is
 * routed to the base Attach or Detach. A failed creation is logged as a fatal validation message
 * and returns null instead of throwing.
 */
using System;
using System.Collections.Generic;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Hardware.Infrastructure;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Hardware.SdpSupport.Virtual
{
    class VirtualCsaFinder : ControllerFinderBase
    {
        List<VirtualCsaController> virtualControllers = new List<VirtualCsaController>();

        public VirtualCsaFinder(IEvalComponentRepository repo, ITransactionBroker handlerBroker)
            : base(repo, handlerBroker)
        {
            // The builder keeps the repository in one static instance, so the most recently
            // constructed finder sets it for every builder call.
            SimpleSystemInfoBuilder.SetComponentRepo(repo);
        }

        public IEnumerable<VirtualCsaController> VirtualControllers
        {
            get { return virtualControllers.AsReadOnly(); }
        }

        public VirtualCsaController Create(ControllerAttachmentState initial, String systemInfo)
        {
            lock (SyncObj)
            {
                try
                {
                    var contr = new VirtualCsaController(initial, systemInfo, this.ProtocolHandlerBroker);
                    // Only later ActivateAttach or ActivateDetach calls reach the base lists; the
                    // initial state is not forwarded here.
                    contr.AttachmentStateChanged += new EventHandler<AttachmentEventArgs>(HandleAttachmentEvent);
                    virtualControllers.Add(contr);
                    return contr;
                }
                catch (Exception exc)
                {
                    LoadPluginValidationProvider.AddMessage("VirtualCsaFinder.Create", String.Format("Failed to load board='{0}'. Failed to create 'VirtualCsaController'. Error={1}", systemInfo, exc.Message), exc, this, ValidationMessageType.Fatal, ValidationMessageCode.Exception);
                }
            }
            return null;
        }

        private void HandleAttachmentEvent(Object sender, AttachmentEventArgs args)
        {
            // A null return happens only when the sender is not an IController.
            if (AttachControllerToControllerList(sender as IController, args.EventState) == null)
                throw new ArgumentException("Event sender was not an IController!", "sender");
        }

        private IController AttachControllerToControllerList(IController controller, ControllerAttachmentState attachState)
        {
            if (controller != null)
            {
                switch (attachState)
                {
                    case ControllerAttachmentState.Attached:
                        base.Attach(controller);
                        break;
                    // Every state other than Attached, including Detached, removes the controller
                    // through Detach.
                    default:
                        base.Detach(controller);
                        break;
                }
            }
            return controller;
        }
    }
}
