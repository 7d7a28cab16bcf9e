/*
 * Keeps one VirtualController per installed board that declares a virtual subsystem not marked
 * debug-only, and keeps the base finder's attach state in step with them. The constructor hands
 * the repository to SimpleSystemInfoBuilder so every controller's system is built from it.
 * DoRefresh drops controllers whose boards are gone, rebuilds the rest, creates missing ones, and
 * then attaches or detaches each according to its state. Create lets the extension point configure
 * each new controller and turns any failure into a validation message and a null result.
 */
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Extensions;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Validation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DortaTor.Csa.Hardware.VirtualSupport {
    /// <summary>
    /// A controller finder for in-process virtual controllers.
    /// </summary>
    public class VirtualFinder : ControllerFinderBase {

        private readonly VirtualizerExtensionPoint virtualizerExtensionPoint;

        /// <summary>
        /// Keyed by BoardInfo, using its equality to decide whether a board already has a
        /// controller.
        /// </summary>
        private readonly Dictionary<BoardInfo, VirtualController> boardControllers = new Dictionary<BoardInfo, VirtualController>();

        public VirtualFinder(IEvalComponentRepository repo, ITransactionBroker handlerBroker, VirtualizerExtensionPoint virtualizerExtensionPoint)
            : base(repo, handlerBroker) {
            SimpleSystemInfoBuilder.SetComponentRepo(repo);
            this.virtualizerExtensionPoint = virtualizerExtensionPoint;
        }

        internal IEnumerable<VirtualController> VirtualControllers { get { return boardControllers.Values; } }

        /// <summary>
        /// An existing controller is returned without running setup again, so initial only applies
        /// to new controllers.
        /// </summary>
        internal VirtualController Create(ControllerAttachmentState initial, BoardInfo boardInfo) {
            lock (SyncObj) {
                try {
                    VirtualController controller;
                    if (!boardControllers.TryGetValue(boardInfo, out controller)) {
                        controller = new VirtualController(initial, boardInfo, ProtocolHandlerBroker);
                        // Subscribed before setup and removed if setup throws, so a discarded
                        // controller no longer reaches HandleAttachmentEvent.
                        controller.AttachmentStateChanged += this.HandleAttachmentEvent;
                        try {
                            virtualizerExtensionPoint.Setup(controller);
                        }
                        catch {
                            controller.AttachmentStateChanged -= this.HandleAttachmentEvent;
                            Detach(controller);
                            throw;
                        }
                        boardControllers.Add(boardInfo, controller);
                    }
                    return controller;
                }
                catch (Exception ex) {
                    // Constructor errors such as an unbuildable subsystem land here too; nothing
                    // is stored, and the board is tried again on the next refresh.
                    LoadPluginValidationProvider.AddMessage(@"Hardware.VirtualSupport", ValidationMessageType.MissingKey, ValidationMessageCode.MissingRequiredItem, @"Failed to load VirtualController for board '" + boardInfo.VirtualSubsystem + "': " + ex.Message);
                }
            }
            return null;
        }

        protected override void DoRefresh() {
            lock (SyncObj) {
                var boardList = BoardRepository.ComponentInfoCollection.OfType<BoardInfo>().Where(b => b.IsInstalled && !string.IsNullOrEmpty(b.VirtualSubsystem)).Where(b => !b.IsVirtualSubsystemDebugOnly);
                HashSet<BoardInfo> boards = new HashSet<BoardInfo>(boardList);

                // ToList takes a snapshot so entries can be removed from the dictionary inside the
                // loop.
                foreach (var bc in boardControllers.Where(bc => !boards.Contains(bc.Key)).ToList()) {
                    bc.Value.AttachmentStateChanged -= this.HandleAttachmentEvent;
                    Detach(bc.Value);
                    boardControllers.Remove(bc.Key);
                }

                boardControllers.Values.ForEach(c => TryRefreshSystemInfo(c));

                // Create only adds to boardControllers, not to boards, so this lazy query stays
                // valid while the loop runs.
                foreach (var b in boards.Where(b => !boardControllers.ContainsKey(b))) {
                    Create(ControllerAttachmentState.Attached, b);
                }

                // Add the virtual stuff to the list of stuff
                boardControllers.ForEach(bc => AttachControllerToControllerList(bc.Value, bc.Value.AttachmentState));
            }
        }

        /// <summary>
        /// A sender that is not an IController makes this throw back into the ActivateAttach or
        /// ActivateDetach call that raised the event.
        /// </summary>
        private void HandleAttachmentEvent(object sender, AttachmentEventArgs args) {
            if (AttachControllerToControllerList(sender as IController, args.EventState) == null) {
                throw new ArgumentException(@"Event sender was not an IController!", @"sender");
            }
        }

        /// <summary>
        /// Returns the controller it was given; null means nothing was attached or detached.
        /// </summary>
        private IController AttachControllerToControllerList(IController controller, ControllerAttachmentState attachState) {
            if (controller != null) {
                if (attachState == ControllerAttachmentState.Attached) {
                    Attach(controller);
                }
                else {
                    Detach(controller);
                }
            }
            return controller;
        }
    }
}
