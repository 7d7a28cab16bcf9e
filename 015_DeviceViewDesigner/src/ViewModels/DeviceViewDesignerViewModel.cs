using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DortaTor.Csa;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.UI.Device.Blocks;
using DortaTor.Csa.Evaluation.UI.Device.Models;
using DortaTor.Csa.Evaluation.UI.Extensions;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Plugins.Extensions;

namespace DeviceViewDesigner.ViewModels
{
    /// <summary>
    /// The designer's view model: the boards of the plug-ins, the device block of the one selected, built from the
    /// device view its extension holds (a DeviceModel element; empty if it holds none), the diagram that shows it, and the grid;
    /// the device view is saved as a DeviceModel element, as board and chip XML hold it. Its block gallery lists the
    /// blocks that a device view can hold: the evaluation UI's block types and the user-defined blocks of the plug-ins.
    /// </summary>
    public class DeviceViewDesignerViewModel : ViewModelBase
    {
        private readonly IDeviceBlockFactory blockFactory;
        private readonly IGenericFactory factory;
        private readonly Dictionary<string, Extension> extensions;
        private DiagramDeviceBlock deviceBlock = new DiagramDeviceBlock();
        private DeviceInfo selectedDevice;
        // The diagram and shape are WPF controls: held as objects and reached in methods of their own, the view
        // model's logic runs without WPF.
        private object diagram;
        private object selectedShape;
        private double? gridWidth = 10;
        private double? gridHeight = 10;

        public DeviceViewDesignerViewModel(IEnumerable<Extension> extensions, IDeviceBlockFactory blockFactory, IGenericFactory factory, UserDefinedBlockExtensionPoint userDefinedBlocks)
        {
            extensions.AssertNotNull(nameof(extensions));
            blockFactory.AssertNotNull(nameof(blockFactory));
            this.blockFactory = blockFactory;
            this.factory = factory;
            this.extensions = extensions.Where(e => e.IsService(typeof(IEvalComponent))).ToDictionary(e => e.ExtensionId);
            Devices = new ObservableCollection<DeviceInfo>(new[] { new DeviceInfo() }.Concat(this.extensions.Values.Select(e => new DeviceInfo(e))));
            selectedDevice = Devices[0];
            SubDeviceSequence = new SubDeviceSequenceItemsViewModel(this);
            BlockGallery = BlockFactory.GetBlockTypes(typeof(DiagramDeviceBlock).Assembly).OrderBy(t => t.Name)
                .Select(t => new BlockGalleryItem(t.Name, () => BlockFactory.GetBlock(t.ComponentName())))
                .Concat((userDefinedBlocks?.Extensions ?? Enumerable.Empty<Extension>())
                    .Select(e => new BlockGalleryItem(e.ExtensionId, () => userDefinedBlocks.GetUserDefinedBlock(e.ExtensionId))))
                .ToList();
        }

        public event EventHandler GridDimensionsChanged;

        public ObservableCollection<DeviceInfo> Devices { get; }

        public DiagramDeviceBlock DeviceBlock => deviceBlock;

        /// <summary>
        /// Gets the blocks of the block gallery, one item each, which a drag adds to the diagram.
        /// </summary>
        public IReadOnlyList<BlockGalleryItem> BlockGallery { get; }

        /// <summary>
        /// Gets the sub-devices that the device view steps through, which the properties pane edits.
        /// </summary>
        public SubDeviceSequenceItemsViewModel SubDeviceSequence { get; }

        /// <summary>
        /// Gets or sets the file the device view was opened from or saved to.
        /// </summary>
        public string FilePath { get; private set; }

        public bool IsVisible { get; private set; }

        /// <summary>
        /// Gets or sets the diagram of the designer view, which shows <see cref="DeviceBlock"/>.
        /// </summary>
        public DeviceDiagram Diagram
        {
            get { return (DeviceDiagram)diagram; }
            set
            {
                diagram = value;
                if (value != null)
                {
                    value.DeviceBlock = deviceBlock;
                }

                OnPropertyChanged("Diagram");
            }
        }

        /// <summary>
        /// Gets or sets the device whose device view is designed; selecting one loads its device view and creates
        /// the device, whose parameters the shapes bind to.
        /// </summary>
        public DeviceInfo SelectedDevice
        {
            get { return selectedDevice; }
            set
            {
                if (ReferenceEquals(selectedDevice, value) || value == null)
                {
                    return;
                }

                ReleaseSelectedDevice();
                selectedDevice = value;
                if (extensions.TryGetValue(value.PluginDeviceInfo.ExtensionId, out var extension))
                {
                    LoadDeviceModel(GetDeviceModel(extension));
                    value.PluginDeviceInfo.Device = factory == null ? null : GetDevice(extension.ExtensionId);
                }
                else
                {
                    // The "(none)" entry: an empty device view.
                    LoadDeviceModel(null);
                }

                OnPropertyChanged(() => SelectedDevice);
            }
        }

        public DeviceDiagramShape SelectedShape
        {
            get { return (DeviceDiagramShape)selectedShape; }
            set
            {
                selectedShape = value;
                OnPropertyChanged("SelectedShape");
            }
        }

        public double? GridWidth
        {
            get { return gridWidth; }
            set
            {
                gridWidth = value;
                OnPropertyChanged(() => GridWidth);
                GridDimensionsChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public double? GridHeight
        {
            get { return gridHeight; }
            set
            {
                gridHeight = value;
                OnPropertyChanged(() => GridHeight);
                GridDimensionsChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Selects the device of an extension id (as the host's Set request does).
        /// </summary>
        public void SelectDevice(string extensionId)
        {
            SelectedDevice = Devices.FirstOrDefault(d => d.ExtensionId.EqualsIgnoreCase(extensionId)) ?? SelectedDevice;
        }

        public IDevice GetDevice(string extensionId)
        {
            return factory.GetById<IEvalComponent>(extensionId) as IDevice;
        }

        public void ReleaseDevice(IDevice device)
        {
            factory?.Release(device);
        }

        public void NotifyVisibilityChanged(bool isVisible)
        {
            IsVisible = isVisible;
            OnPropertyChanged(() => IsVisible);
        }

        /// <summary>
        /// Opens a saved device view (a DeviceModel element, or the board or chip XML that holds one).
        /// </summary>
        public void OpenFile(string path)
        {
            var root = XElement.Load(path);
            LoadDeviceModel(root.Name.LocalName == "DeviceModel" ? root : root.Descendants().FirstOrDefault(e => e.Name.LocalName == "DeviceModel"));
            FilePath = path;
            OnPropertyChanged(() => FilePath);
        }

        /// <summary>
        /// Saves the device view to <paramref name="path"/>.
        /// </summary>
        public void Save(string path)
        {
            File.WriteAllText(path, GetDeviceDiagramXml());
            FilePath = path;
            OnPropertyChanged(() => FilePath);
        }

        /// <summary>
        /// Gets the device view as designed: the DeviceModel element with the diagram's shapes and connections.
        /// </summary>
        public string GetDeviceDiagramXml()
        {
            if (diagram != null)
            {
                TakeDiagram();
            }

            return deviceBlock.Serialize().Elements().First(e => e.Name.LocalName == "DeviceModel").ToString();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseSelectedDevice();
                SubDeviceSequence.Dispose();
            }

            base.Dispose(disposing);
        }

        private void ReleaseSelectedDevice()
        {
            var info = selectedDevice?.PluginDeviceInfo;
            if (info?.Device != null)
            {
                ReleaseDevice(info.Device);
                info.Device = null;
            }
        }

        private static XElement GetDeviceModel(Extension extension)
        {
            return extension.ExtensionConfiguration?.Element?.Descendants().FirstOrDefault(e => e.Name.LocalName == "DeviceModel");
        }

        private void LoadDeviceModel(XElement model)
        {
            deviceBlock = (model == null ? null : blockFactory.CreateDeviceBlock(model) as DiagramDeviceBlock) ?? new DiagramDeviceBlock();
            if (diagram != null)
            {
                ShowInDiagram();
            }

            OnPropertyChanged("Diagram");
        }

        private void ShowInDiagram()
        {
            Diagram.DeviceBlock = deviceBlock;
        }

        private void TakeDiagram()
        {
            deviceBlock.DeviceDiagramXml = XElement.Parse(Diagram.Save());
        }
    }
}
