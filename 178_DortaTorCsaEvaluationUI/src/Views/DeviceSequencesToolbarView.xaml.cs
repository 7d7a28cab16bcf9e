/*
 * A user control that builds a DeviceSequencesViewModel from the given device, binds to it, and
 * disposes it when the control is disposed. Picking an item in an attached-hardware list box asks
 * the view model's device view to acquire that controller, and the selection is then cleared.
 */
using System;
using System.Windows.Controls;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.UI.ViewModels;
using DortaTor.Csa.Hardware.UI.ViewModels;

namespace DortaTor.Csa.Evaluation.UI.Views
{
    /// <summary>
    /// Interaction logic for DeviceSequencesToolbarView.xaml
    /// </summary>
    public partial class DeviceSequencesToolbarView : UserControl, IDisposable
    {
        /// <summary>
        /// Set once cleanup has run, so repeated Dispose calls leave the view model alone.
        /// </summary>
        private bool disposed;

        public DeviceSequencesToolbarView(IDevice device)
        {
            this.InitializeComponent();
            // The one view model instance is both the binding source and the value of
            // DeviceSequenceVM.
            this.DataContext = this.DeviceSequenceVM = new DeviceSequencesViewModel(device);
        }

        public DeviceSequencesViewModel DeviceSequenceVM { get; private set; }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // A call with disposing false changes nothing, so only managed cleanup happens here.
            if (!this.disposed && disposing)
            {
                // Free managed resources.
                this.DeviceSequenceVM.RunIfNotNull(vm =>
                {
                    vm.Dispose();
                });
                this.DeviceSequenceVM = null;
                // Clearing DataContext detaches the bindings from the view model that was just
                // disposed.
                this.DataContext = null;

                // Note disposing has been done.
                this.disposed = true;
            }
        }

        /// <summary>
        /// Clearing the selection after each pick lets the same item be picked again. UnselectAll
        /// raises SelectionChanged again with no selected item, and that call fails the type check
        /// and acquires nothing.
        /// </summary>
        private void ConnectAttachedHardware(object sender, System.Windows.Controls.SelectionChangedEventArgs args)
        {
            if (sender is ListBox listbox)
            {
                if (listbox.SelectedItem is AttachedHardwareItem controller)
                {
                    this.DeviceSequenceVM.DeviceViewVM.AcquireController(controller);
                }

                ((ListBox)sender).UnselectAll();
            }
        }
    }
}
