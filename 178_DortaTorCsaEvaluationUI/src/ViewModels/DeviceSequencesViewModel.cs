using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.UI.Device.ViewModels;
using DortaTor.Csa.Evaluation.UI.MemoryMap.Transactions;
using DortaTor.Csa.Evaluation.UI.Transactions;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.ViewModels;
using Command = DortaTor.Csa.UI.Controls.Command;

namespace DortaTor.Csa.Evaluation.UI.ViewModels
{
    /// <summary>
    /// The device toolbar's commands: the device's apply, read, diff and reset sequences, back to software
    /// defaults, auto apply and state polling on and off, and the chip and memory map side by side. A command
    /// whose sequence the device lacks stays disabled.
    /// </summary>
    public class DeviceSequencesViewModel : ViewModelBase
    {
        public DeviceSequencesViewModel(IDevice device)
        {
            Device = device;
            ApplyAllRegisters = CreateSequenceCommand(DeviceSequenceId.ApplySettings);
            ReadAllRegisters = CreateSequenceCommand(DeviceSequenceId.ReadSettings);
            DiffValues = CreateSequenceCommand(DeviceSequenceId.DiffSettings);
            ResetDevice = CreateSequenceCommand(DeviceSequenceId.Reset);

            if (device == null)
            {
                ResetDefaultValues = Disabled();
                SideBySideCommandVM = Disabled();
                ToggleAutoApply = Disabled();
                TogglePollDevice = Disabled();
                return;
            }

            var setToDefaults = TransactionManager.TransactionBroker.Create<SetToSoftwareDefaultsTransaction>();
            setToDefaults.Context = device;
            ResetDefaultValues = new TransactionCommandViewModel(setToDefaults);

            var sideBySide = TransactionManager.TransactionBroker.Create<NavigateToChipAndMemoryMapTransaction>();
            sideBySide.Context = device;
            SideBySideCommandVM = new TransactionCommandViewModel(sideBySide);

            var autoApply = TransactionManager.TransactionBroker.Create<ToggleAutoApplyTransaction>();
            autoApply.Context = device;
            ToggleAutoApply = new TransactionCommandViewModel(autoApply);

            var checkState = TransactionManager.TransactionBroker.Create<ToggleCheckStateTransaction>();
            checkState.Context = device;
            TogglePollDevice = new TransactionCommandViewModel(checkState);
        }

        /// <summary>
        /// Gets the device the commands run on.
        /// </summary>
        public IDevice Device { get; }

        /// <summary>
        /// Gets or sets the device view's view model, which acquires the controllers picked on the toolbar.
        /// </summary>
        public DeviceViewViewModel DeviceViewVM { get; set; }

        public TransactionCommandViewModel ApplyAllRegisters { get; }

        public TransactionCommandViewModel ReadAllRegisters { get; }

        public TransactionCommandViewModel ResetDefaultValues { get; }

        public TransactionCommandViewModel ResetDevice { get; }

        public TransactionCommandViewModel DiffValues { get; }

        public TransactionCommandViewModel SideBySideCommandVM { get; }

        /// <summary>
        /// Gets the command that turns the auto apply of the device's hardware on or off.
        /// </summary>
        public TransactionCommandViewModel ToggleAutoApply { get; }

        /// <summary>
        /// Gets the command that turns the polling of the device's hardware state on or off.
        /// </summary>
        public TransactionCommandViewModel TogglePollDevice { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ApplyAllRegisters.Dispose();
                ReadAllRegisters.Dispose();
                ResetDefaultValues.Dispose();
                ResetDevice.Dispose();
                DiffValues.Dispose();
                SideBySideCommandVM.Dispose();
                ToggleAutoApply.Dispose();
                TogglePollDevice.Dispose();
            }

            base.Dispose(disposing);
        }

        private static TransactionCommandViewModel Disabled()
        {
            return new TransactionCommandViewModel(new Command(o => false, o => { }));
        }

        private TransactionCommandViewModel CreateSequenceCommand(DeviceSequenceId sequenceId)
        {
            DeviceSequenceTransaction sequence = null;
            return Device?.Sequences?.TryGetSequence(sequenceId, out sequence) == true
                ? new TransactionCommandViewModel(sequence)
                : Disabled();
        }
    }
}
