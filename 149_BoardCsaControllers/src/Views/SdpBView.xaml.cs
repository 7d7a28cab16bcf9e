/*
 * Backs a WPF user control that exposes firmware-load and SPI write, read and write-read commands
 * for a controller node. Setting ObjectNode moves the attachment-state subscription to the new
 * node's controller, and resolves the protocol handlers if that controller is already attached.
 * Later attach events resolve them again. After each resolution the view raises PropertyChanged
 * for all properties, so that bindings, with the view as its own DataContext, read the four
 * command properties again.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DortaTor.Csa;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Management;


namespace Board.CsaControllers.Views
{
    /// <summary>
    /// Interaction logic for SdpBView.xaml
    /// </summary>
    public partial class SdpBView : UserControl, IObjectNodeView, INotifyPropertyChanged
    {
        private IControllerComponent objectNode;
        /// <summary>
        /// The four handler fields stay null until ResolveHandlers finds them, so each command
        /// property returns null until then.
        /// </summary>
        private ProtocolHandler firmwareLoader;
        private ProtocolHandler spiWriter;
        private ProtocolHandler spiReader;
        private ProtocolHandler spiWriteReader;

        public SdpBView()
        {
            this.InitializeComponent();
            this.DataContext = this;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public IObjectNode ObjectNode
        {
            get
            {
                return this.objectNode;
            }
            set
            {
                // Assigning the same node does nothing, so the handler is never subscribed twice.
                // The old controller is unsubscribed first, so its events stop reaching this view.
                if (this.objectNode != value)
                {
                    if (this.objectNode != null)
                    {
                        this.objectNode.Controller.AttachmentStateChanged -= this.HandleAttachmentStateChanged;
                    }
                    this.objectNode = value as IControllerComponent;
                    this.objectNode.Controller.AttachmentStateChanged += this.HandleAttachmentStateChanged;
                    // Resolving here covers a controller that is already attached when the node is
                    // set. Otherwise resolution waits for HandleAttachmentStateChanged.
                    if (this.objectNode.Controller.AttachmentState == ControllerAttachmentState.Attached)
                    {
                        this.ResolveHandlers();
                    }
                }
            }
        }

        public ICommand LoadFirmwareCommand
        {
            get
            {
                return this.firmwareLoader != null ? this.firmwareLoader.Command : null;
            }
        }

        public ICommand SpiWriteCommand
        {
            get
            {
                return this.spiWriter != null ? this.spiWriter.Command : null;
            }
        }

        public ICommand SpiReadCommand
        {
            get
            {
                return this.spiReader != null ? this.spiReader.Command : null;
            }
        }

        public ICommand SpiWriteReadCommand
        {
            get
            {
                return this.spiWriteReader != null ? this.spiWriteReader.Command : null;
            }
        }

        private void HandleAttachmentStateChanged(object sender, AttachmentEventArgs e)
        {
            // Only a change to Attached triggers resolution. Other states leave the handlers
            // resolved earlier in place.
            if (e.EventState == ControllerAttachmentState.Attached)
            {
                ResolveHandlers();
            }
        }

        private void ResolveHandlers()
        {
            // The SPI handlers are looked up on the first source-direction connector, while the
            // firmware loader is looked up without one. If no connector is a source, con0 is null.
            IEvalConnector con0 = objectNode.Connectors.FirstOrDefault(c => c.Direction == ConnectorDirection.Source);
            this.ObjectNode.TryLookupHandler(StandardHandlerId.FirmwareLoad, out firmwareLoader);
            if (this.ObjectNode.TryLookupHandler(StandardHandlerId.SpiWrite, con0, out this.spiWriter))
            {
                // Handlers get preset parameters by name: the write and write-read handlers get a
                // two-byte WriteBytes buffer, and the read and write-read handlers get a
                // ReadWordCount of 2.
                spiWriter.TryConfigure("WriteBytes", new byte[] { 0xbe, 0xbe });
            }

            if (this.ObjectNode.TryLookupHandler(StandardHandlerId.SpiRead, con0, out this.spiReader))
            {
                spiReader.TryConfigure("ReadWordCount", 2);
            }

            if (this.ObjectNode.TryLookupHandler(StandardHandlerId.SpiWriteRead, con0, out this.spiWriteReader))
            {
                spiWriteReader.TryConfigure("WriteBytes", new byte[] { 0xbe, 0xbe });
                spiWriteReader.TryConfigure("ReadWordCount", 2);
            }

            // Refresh bindings so the commands reach bound controls.
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                // An empty property name tells WPF bindings that every property of the source may
                // have changed.
                handler(this, new PropertyChangedEventArgs(string.Empty));
            }
        }
    }
}
