/*
 * Code-behind that exposes the firmware-load, SPI write, SPI read and SPI write-read commands of
 * the controller the view is bound to. Setting ObjectNode moves the attachment-state subscription
 * from the old controller to the new one. If the controller is already attached, the handlers are
 * resolved at once; otherwise this waits for the Attached event. Each command property returns
 * null until its handler is found. Because the view is its own DataContext, a PropertyChanged
 * event with an empty name makes bindings re-read every command after resolution.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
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
        #region Private Fields
        /// <summary>
        /// This field is assigned with "as", so a node that is not an IControllerComponent leaves
        /// it null.
        /// </summary>
        private IControllerComponent objectNode;
        private ProtocolHandler firmwareLoader;
        private ProtocolHandler spiWriter;
        private ProtocolHandler spiReader;
        private ProtocolHandler spiWriteReader;
        #endregion

        public SdpBView()
        {
            this.InitializeComponent();
            this.DataContext = this;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #region IObjectNodeView Members

        public IObjectNode ObjectNode
        {
            get { return objectNode; }
            set
            {
                if (objectNode != value)
                {
                    if (objectNode != null)
                    {
                        // The view unsubscribes before replacing the node, so the old controller's
                        // attachment changes no longer trigger handler resolution here.
                        objectNode.Controller.AttachmentStateChanged -= this.HandleAttachmentStateChanged;
                    }

                    // For a null or non-controller value the setter returns early, and previously
                    // resolved handlers stay in their fields.
                    objectNode = value as IControllerComponent;
                    if (objectNode == null)
                    {
                        return;
                    }

                    objectNode.Controller.AttachmentStateChanged += this.HandleAttachmentStateChanged;

                    // This covers a controller that was attached before the view received the
                    // node, since no Attached event would arrive for it.
                    if (objectNode.Controller.AttachmentState == ControllerAttachmentState.Attached)
                    {
                        this.ResolveHandlers();
                    }
                }
            }
        }

        #endregion

        #region Properties
        /// <summary>
        /// This returns null when no handler has been resolved, so a bound control has no command
        /// to run.
        /// </summary>
        public ICommand LoadFirmwareCommand
        {
            get { return this.firmwareLoader == null ? null : this.firmwareLoader.Command; }
        }

        public ICommand SpiWriteCommand
        {
            get { return this.spiWriter == null ? null : this.spiWriter.Command; }
        }

        public ICommand SpiReadCommand
        {
            get { return this.spiReader == null ? null : this.spiReader.Command; }
        }

        /// <summary>
        /// Property to retrieve the registered SpiWrite Read Command.
        /// </summary>
        public ICommand SpiWriteReadCommand
        {
            get { return this.spiWriteReader == null ? null : this.spiWriteReader.Command; }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Only the Attached transition triggers resolution, and other states leave the handlers
        /// and commands as they are.
        /// </summary>
        private void HandleAttachmentStateChanged(object sender, AttachmentEventArgs e)
        {
            if (e.EventState == ControllerAttachmentState.Attached)
            {
                this.ResolveHandlers();
            }
        }

        // Resolve protocol handlers for the controller.
        private void ResolveHandlers()
        {
            // The SPI lookups use the first input connector, which is null if there is none, while
            // the firmware loader is looked up without a connector.
            var inputConnector = ((IEvalComponent)this.objectNode).Connectors.FirstOrDefault(c => c.Direction == ConnectorDirection.In);
            // The handler is passed by ref so the lookup can write it into the field, and the
            // result of this call is ignored.
            StandardHandlerResolverExtension.TryLookupHandler(this.ObjectNode, StandardHandlerId.FirmwareLoader, ref this.firmwareLoader);

            if (StandardHandlerResolverExtension.TryLookupHandler(this.ObjectNode, StandardHandlerId.SpiWrite, inputConnector, ref this.spiWriter))
            {
                // A successful lookup is given a two-byte default payload.
                this.spiWriter.TryConfigure("WriteBytes", new byte[] { 0xBE, 0xBE });
            }

            if (StandardHandlerResolverExtension.TryLookupHandler(this.ObjectNode, StandardHandlerId.SpiRead, inputConnector, ref this.spiReader))
            {
                // The default read length is two words.
                this.spiReader.TryConfigure("ReadWordCount", 2);
            }

            if (StandardHandlerResolverExtension.TryLookupHandler(this.ObjectNode, StandardHandlerId.SpiWriteRead, inputConnector, ref this.spiWriteReader))
            {
                this.spiWriteReader.TryConfigure("WriteBytes", new byte[] { 0xBE, 0xBE });
                this.spiWriteReader.TryConfigure("ReadWordCount", 2);
            }

            // Refresh bindings so the commands reach bound controls.
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                // An empty property name tells WPF that all properties changed, so every command
                // binding refreshes at once.
                handler(this, new PropertyChangedEventArgs(string.Empty));
            }
        }
        #endregion
    }
}
