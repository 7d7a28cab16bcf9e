/*
 * Tracks a board's hardware state against the controller the board resolves to.
 * NotifyCheckController resolves that controller and follows its attachment changes. The
 * attachment changes and the completions of the board's CheckState, Reset and Setup sequences move
 * currentState through UpdateState. UpdateState forces Unavailable unless an attached controller
 * of known category exists, and it returns event args only on a change or a forced update.
 * StateChanged is raised after the lock is released. Sequence transactions are looked up lazily
 * and cached per id, and warning or error states save the previous state so it can be restored.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.Boards
{
    /// <summary>
    /// Handles state of a board and its virtual/physical state related to a controller.
    /// </summary>
    internal sealed class BoardStateControl : IHardwareStateControl, ICustomStateControl, IVirtualStateControl, IDisposable
    {
        /// <summary>
        /// Cache filled by GetSequence. It is cleared on every attach and on Dispose, so the next
        /// lookup fetches the board's sequence again.
        /// </summary>
        private readonly Dictionary<DeviceSequenceId, DeviceSequenceTransaction> sequences = new Dictionary<DeviceSequenceId, DeviceSequenceTransaction>();
        private readonly object syncObj = new object();

        private bool allowStatePolling = true;
        private HardwareState currentState;
        /// <summary>
        /// Holds the state from before SetWarningState or SetErrorState, and ClearCustomStates
        /// restores it. Two calls in a row overwrite it: SetWarningState and then SetErrorState
        /// leave CheckStatus here, so clearing restores CheckStatus.
        /// </summary>
        private HardwareState savedState;
        private BoardBase board;
        private IController controller;

        /// <summary>
        /// Set only by a successful reset and never cleared here. Until it is set, each failed
        /// CheckState tries a reset.
        /// </summary>
        private bool resetRunOnce;
        /// <summary>
        /// Set by a successful Setup. It is cleared by a successful reset and by detachment, so the
        /// board returns to Uninitialised until Setup runs again.
        /// </summary>
        private bool setupRunOnce;
        private bool disposed;
        private bool isCustomState;
        /// <summary>
        /// Makes board.OnHardwareAdded run once per attachment. Detachment clears it.
        /// </summary>
        private bool hardwareAdded;

        public BoardStateControl(BoardBase board)
        {
            board.AssertNotNull(nameof(board));
            this.board = board;
            // Dispose removes this handler again.
            this.board.Sequences.SequenceFinished += this.HandleSequenceFinished;
        }

        /// <inheritdoc/>
        public event EventHandler<EventArgs> StateChanged;

        /// <inheritdoc/>
        public HardwareVirtualState IsVirtual
        {
            get
            {
                lock (this.syncObj)
                {
                    if (this.controller == null || String.IsNullOrWhiteSpace(this.controller.HardwareId))
                    {
                        return HardwareVirtualState.Unavailable;
                    }

                    // Controllers whose hardware id begins with the virtual prefix count as
                    // virtual; any other non-blank id counts as real hardware.
                    return this.controller.HardwareId.StartsWith("Virtual&") ? HardwareVirtualState.Virtual : HardwareVirtualState.Hardware;
                }
            }
        }

        /// <inheritdoc/>
        public HardwareState CurrentState
        {
            get
            {
                lock (this.syncObj)
                {
                    return this.currentState;
                }
            }
        }

        /// <inheritdoc/>
        public bool CanCheckState => this.board?.Sequences.IsSupported(DeviceSequenceId.CheckState) ?? false;

        /// <inheritdoc/>
        public bool CanReset => this.board?.Sequences.IsSupported(DeviceSequenceId.Reset) ?? false;

        /// <inheritdoc/>
        public bool CanAutoApply => this.board?.Sequences.IsSupported(DeviceSequenceId.AutoApply) ?? false;

        /// <inheritdoc/>
        public bool AllowStatePolling
        {
            get
            {
                lock (this.syncObj)
                {
                    return this.allowStatePolling;
                }
            }

            set
            {
                lock (this.syncObj)
                {
                    this.allowStatePolling = value;
                }
            }
        }

        /// <inheritdoc/>
        public bool IsPollingState => this.GetSequence(DeviceSequenceId.CheckState)?.IsPolling() ?? false;

        /// <inheritdoc/>
        public bool IsAutoApplyActive => this.GetSequence(DeviceSequenceId.AutoApply)?.IsPolling() ?? false;

        /// <summary>
        /// When the board supports Setup, state stays Uninitialised until a Setup sequence
        /// succeeds.
        /// </summary>
        private bool IsSetupRequired => this.board?.Sequences.IsSupported(DeviceSequenceId.Setup) ?? false;

        /// <inheritdoc/>
        public void CheckState()
        {
            var checkState = this.GetSequence(DeviceSequenceId.CheckState);

            if (checkState != null && !checkState.IsPolling())
            {
                TransactionManager.ExecuteTransaction(checkState);
            }
        }

        /// <inheritdoc/>
        public void Reset()
        {
            var reset = this.GetSequence(DeviceSequenceId.Reset);

            if (reset != null)
            {
                // Completion arrives through SequenceFinished and is handled by ResetCompleted.
                TransactionManager.ExecuteTransaction(reset);
            }
        }

        /// <inheritdoc/>
        public void StartPollingState()
        {
            var checkState = this.GetSequence(DeviceSequenceId.CheckState);
            checkState?.StartPolling();
        }

        /// <inheritdoc/>
        public void StopPollingState()
        {
            var checkState = this.GetSequence(DeviceSequenceId.CheckState);
            checkState?.StopPolling();
        }

        /// <inheritdoc/>
        public void ActivateAutoApply()
        {
            var autoApply = this.GetSequence(DeviceSequenceId.AutoApply);
            autoApply?.StartPolling();
        }

        /// <inheritdoc/>
        public void DeactivateAutoApply()
        {
            var autoApply = this.GetSequence(DeviceSequenceId.AutoApply);
            autoApply?.StopPolling();
        }

        /// <inheritdoc/>
        public void SetWarningState()
        {
            // Raises no StateChanged. The custom state becomes visible when the next successful
            // CheckState forces UpdateState with the current value.
            this.isCustomState = true;
            this.savedState = this.currentState;
            this.currentState = HardwareState.CheckStatus;
        }

        /// <inheritdoc/>
        public void SetErrorState()
        {
            this.isCustomState = true;
            this.savedState = this.currentState;
            this.currentState = HardwareState.Error;
        }

        /// <inheritdoc/>
        public void ClearCustomStates()
        {
            this.isCustomState = false;
            this.currentState = this.savedState;
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            // Drops all handlers first, so teardown raises no further StateChanged.
            this.StateChanged = null;

            if (this.controller != null)
            {
                this.controller.AttachmentStateChanged -= this.ControllerAttachmentChanged;
                this.controller = null;
            }

            if (this.board != null)
            {
                this.board.Sequences.SequenceFinished -= this.HandleSequenceFinished;
            }

            // Polling is stopped before disposed is set, as GetSequence returns null after that.
            var checkStateSequence = this.GetSequence(DeviceSequenceId.CheckState);

            if (checkStateSequence != null)
            {
                checkStateSequence.StopPolling();
            }


            var autoApply = this.GetSequence(DeviceSequenceId.AutoApply);

            if (autoApply != null)
            {
                autoApply.StopPolling();
            }

            // From here on GetSequence returns null, so the polling, reset and check methods do
            // nothing.
            this.disposed = true;
            this.sequences.Clear();
            this.board = null;
        }

        internal void NotifyCheckController()
        {
            // Resolution happens outside the lock. A null result clears the controller, so state
            // is evaluated as having none.
            var newController = HandlerResolverExtension.ResolveController(this.board, null, out IEvalConnector connector);

            lock (this.syncObj)
            {
                // The same controller, or still none, needs no resubscription or state change.
                if (this.controller == newController)
                {
                    return;
                }

                if (this.controller != null)
                {
                    this.controller.AttachmentStateChanged -= this.ControllerAttachmentChanged;
                }

                this.controller = newController;
                if (newController != null)
                {
                    this.controller.AttachmentStateChanged += this.ControllerAttachmentChanged;
                }
            }

            // Runs the attachment logic directly so the state is re-evaluated for the new
            // controller, or for none.
            this.ControllerAttachmentChanged(null, null);
        }

        private void HandleSequenceFinished(object sender, TransactionEventArgs e)
        {
            // Non-sequence transactions are ignored. The switch also ignores sequence ids other
            // than CheckState, Reset and Setup.
            if (!(e.Transaction is DeviceSequenceTransaction devSeqTran))
            {
                return;
            }

            switch (devSeqTran.SequenceId)
            {
                case DeviceSequenceId.CheckState:
                    this.CheckStateCompleted(devSeqTran);
                    break;
                case DeviceSequenceId.Reset:
                    this.ResetCompleted(devSeqTran);
                    break;
                case DeviceSequenceId.Setup:
                    this.SetupCompleted(devSeqTran);
                    break;
            }
        }

        private void CheckStateCompleted(DeviceSequenceTransaction checkStateReceived)
        {
            EventArgs args = null;

            if (!checkStateReceived.HasException)
            {
                lock (this.syncObj)
                {
                    // Setup pending: the board reports Uninitialised rather than Good.
                    if (this.IsSetupRequired && !this.setupRunOnce && this.CurrentState != HardwareState.Error)
                    {
                        // Board requires setup. If state is error dont wipe out the state since setup wont solve the error
                        args = this.UpdateState(HardwareState.Uninitialised);
                    }
                    else
                    {
                        // A warning or error set by SetWarningState or SetErrorState survives
                        // successful checks until ClearCustomStates.
                        if (this.isCustomState)
                        {
                            // Force an update to the hardware state since it could've been cleared by the controller
                            args = this.UpdateState(this.currentState, true);
                        }
                        else
                        {
                            args = this.UpdateState(HardwareState.Good);
                        }
                    }
                }

                if (args != null)
                {
                    args.Raise(this, ref this.StateChanged);
                }
            }
            else
            {
                // FaultAssertion was in the pipeline, get it.
                Exception innerCause = checkStateReceived.ErrorCause;
                // Strips transaction wrapper exceptions. A chain of wrapper, wrapper, then assert
                // exception yields the assert, and its Code becomes the new state. Any other cause
                // yields Unknown.
                while (innerCause != null)
                {
                    if (innerCause is Exceptions.Exception<TransactionExceptionArgs> faultException)
                    {
                        innerCause = innerCause.InnerException;
                    }
                    else
                    {
                        break;
                    }
                }

                Exceptions.Exception<AssertExceptionArgs<HardwareState>> assertException = innerCause as Exceptions.Exception<AssertExceptionArgs<HardwareState>>;

                args = this.UpdateState(assertException is null ? HardwareState.Unknown : assertException.Args.Code);
                if (args != null)
                {
                    args.Raise(this, ref this.StateChanged);
                }

                lock (this.syncObj)
                {
                    // Keeps trying a reset after each failed check until one reset has succeeded.
                    if (!this.resetRunOnce && this.CanReset)
                    {
                        this.Reset();

                        // If the state is no longer unknown, this means the reset resolved, clear the error
                        if (this.CurrentState != HardwareState.Unknown)
                        {
                            checkStateReceived.ClearError();
                        }
                    }
                }
            }
        }

        private void ResetCompleted(DeviceSequenceTransaction resetReceived)
        {
            EventArgs args = null;
            var checkState = this.GetSequence(DeviceSequenceId.CheckState);

            lock (this.syncObj)
            {
                if (!resetReceived.HasException)
                {
                    // After a successful reset, a board that supports Setup must run it again
                    // before it reports Good.
                    var newState = this.IsSetupRequired ? HardwareState.Uninitialised : HardwareState.Good;

                    // The reset was successful - clear the error and force a poll on succeeding poll triggers.
                    this.resetRunOnce = true;
                    this.setupRunOnce = false;

                    // A check-state sequence whose execution failed has its error cleared, so its
                    // polling can run again.
                    if (checkState != null && checkState.PollingState == PollingState.ExecutionFailed)
                    {
                        checkState.ClearError();
                    }

                    args = this.UpdateState(newState);
                }
                else
                {
                    // A failed reset leaves the board in Unknown. resetRunOnce stays false, so the
                    // next failed check tries again.
                    args = this.UpdateState(HardwareState.Unknown);
                }
            }

            if (args != null)
            {
                args.Raise(this, ref this.StateChanged);
            }
        }

        private void SetupCompleted(DeviceSequenceTransaction setupReceived)
        {
            EventArgs args = null;

            // A failed Setup changes nothing: the state and setupRunOnce stay as they were.
            if (!setupReceived.HasException)
            {
                lock (this.syncObj)
                {
                    this.setupRunOnce = true;
                    args = this.UpdateState(HardwareState.Good);
                }
            }

            if (args != null)
            {
                args.Raise(this, ref this.StateChanged);
            }
        }

        /// <summary>
        /// Returns args for the caller to raise outside the lock. Example: with an attached
        /// controller of known category and currentState Good, UpdateState(Good) returns null and
        /// UpdateState(Good, true) returns args. With the controller detached, any requested state
        /// becomes Unavailable.
        /// </summary>
        private EventArgs UpdateState(HardwareState state, bool force = false)
        {
            EventArgs args = null;

            lock (this.syncObj)
            {
                if (this.controller == null || this.controller.AttachmentState != ControllerAttachmentState.Attached || this.controller.AttachmentCategory == ControllerAttachmentCategory.Unknown)
                {
                    state = HardwareState.Unavailable;
                }

                if (this.currentState != state || force)
                {
                    this.currentState = state;
                    args = new EventArgs();
                }
            }

            return args;
        }

        private void ControllerAttachmentChanged(object sender, AttachmentEventArgs e)
        {
            EventArgs args = null;

            // Detached or no controller: the flags reset, state polling stops and Unavailable is
            // forced.
            if (this.controller == null || this.controller.AttachmentState != ControllerAttachmentState.Attached)
            {
                this.setupRunOnce = false;
                this.hardwareAdded = false;
                this.StopPollingState();

                args = this.UpdateState(HardwareState.Unavailable, true);
            }
            else
            {
                // Example: a board that supports Reset or CheckState starts as Unknown until a
                // check completes. Otherwise it starts as Uninitialised if it supports Setup, or
                // else as Good.
                var state = this.CanReset || this.CanCheckState ? HardwareState.Unknown : (this.IsSetupRequired ? HardwareState.Uninitialised : HardwareState.Good);

                lock (this.syncObj)
                {
                    // A new attachment discards cached transactions so they are fetched again for
                    // this controller.
                    this.sequences.Clear();
                }

                args = this.UpdateState(state, true);

                if (!this.hardwareAdded)
                {
                    this.hardwareAdded = true;
                    this.board.OnHardwareAdded();
                }
            }

            if (args != null)
            {
                args.Raise(this, ref this.StateChanged);
            }
        }

        /// <summary>
        /// A missing entry is fetched and cached only on the main thread, and off it the method
        /// returns null. The lookup result is cached even when it fails, so no new lookup happens
        /// until the cache is cleared.
        /// </summary>
        private DeviceSequenceTransaction GetSequence(DeviceSequenceId sequenceId)
        {
            if (this.disposed)
            {
                return null;
            }

            lock (this.syncObj)
            {
                if (!this.sequences.TryGetValue(sequenceId, out DeviceSequenceTransaction checkStateSequence))
                {
                    if (Thread.CurrentThread.IsMainThread() && this.board != null)
                    {
                        this.board.Sequences.TryGetSequence(sequenceId, out checkStateSequence);
                        this.sequences.Add(sequenceId, checkStateSequence);                        
                    }
                }

                return checkStateSequence;
            }
        }
    }
}
