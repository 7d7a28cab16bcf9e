/*
 * Hosts the diagram that its view model creates and hands each device block set as its data
 * context to that view model, until Dispose breaks the link.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.UI.Device.Models;
using DortaTor.Csa.Evaluation.UI.Device.ViewModels;

namespace DortaTor.Csa.Evaluation.UI.Device.Controls
{
    /// <summary>
    /// Shows the diagram of the device block that is its data context.
    /// </summary>
    public class DeviceBlockDiagramControl : UserControl, IDisposable
    {
        private DeviceBlockDiagramControlViewModel viewModel;

        public DeviceBlockDiagramControl()
        {
            this.viewModel = new DeviceBlockDiagramControlViewModel(this);
            this.Content = this.viewModel.Diagram;
            this.DataContextChanged += this.OnDataContextChanged;
        }

        public DeviceDiagram Diagram => this.viewModel?.Diagram;

        public DeviceBlockDiagramControlViewModel ViewModel => this.viewModel;

        public void Dispose()
        {
            if (this.viewModel != null)
            {
                // The handler is unhooked before the view model is disposed, so a later data
                // context change cannot reach it; the null check makes a repeated Dispose do
                // nothing.
                this.DataContextChanged -= this.OnDataContextChanged;
                this.Content = null;
                this.viewModel.Dispose();
                this.viewModel = null;
            }
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A null or non-block data context is ignored, so the last block stays on the diagram.
            if (this.viewModel != null && e.NewValue is IDeviceBlock block)
            {
                this.viewModel.DeviceBlock = block;
            }
        }
    }
}
