using System;
using System.Windows.Controls;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.UI.Device.ViewModels;
using DortaTor.Csa.Objects;
using DortaTor.Csa.UI.Management;

namespace DortaTor.Csa.Evaluation.UI.Device
{
    /// <summary>
    /// The work view of a board or chip: its block diagram (<see cref="DeviceViewViewModel.DiagramControl"/>), in
    /// its plainest form, a content control that shows the diagram of the device it is given.
    /// </summary>
    public class DeviceView : UserControl, IObjectNodeView, IWorkView, IDisposable
    {
        /// <summary>
        /// The view id under which the installer registers the view.
        /// </summary>
        public const string ViewIdentifier = "workview.device";

        private readonly IMessageBoxService messageBoxService;
        private readonly IFileDialogService fileDialogService;
        private IObjectNode objectNode;
        private DeviceViewViewModel viewModel;

        public DeviceView(IMessageBoxService messageBoxService, IFileDialogService fileDialogService)
        {
            messageBoxService.AssertNotNull(nameof(messageBoxService));
            fileDialogService.AssertNotNull(nameof(fileDialogService));
            this.messageBoxService = messageBoxService;
            this.fileDialogService = fileDialogService;
        }

        public IObjectNode ObjectNode
        {
            get => this.objectNode;
            set
            {
                if (this.objectNode == value)
                {
                    return;
                }

                this.objectNode = value;
                this.viewModel?.Dispose();
                this.viewModel = value is IDevice device ? new DeviceViewViewModel(this.messageBoxService, this.fileDialogService, device) : null;
                this.DataContext = this.viewModel;
                this.Content = this.viewModel?.DiagramControl;
            }
        }

        public string Header => this.objectNode?.Name ?? string.Empty;

        public string ViewId => ViewIdentifier;

        public void Open()
        {
        }

        public void Close()
        {
        }

        public void Dispose()
        {
            this.viewModel?.Dispose();
            this.viewModel = null;
        }
    }
}
