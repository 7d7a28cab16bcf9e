using System;
using System.Linq.Expressions;
using System.Windows;
using System.Xml.Linq;
using DortaTor.Csa;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.UI.Device.Blocks.Enumerations;
using DortaTor.Csa.Evaluation.UI.Device.Editors;


namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
    /// <summary>
    /// Base class of any <see cref="Block"/> that represents a driving pin.
    /// </summary>
    public abstract class InputOutputConnectorBlockBase : Block
    {
        #region Fields

        private SignalingType connectorType;

        #endregion

        #region Constructors

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the block's category.
        /// </summary>
        public override string BlockCategory
        {
            get { return "Containers and Connectors"; }
        }

        /// <summary>
        /// Gets the block's Description.
        /// </summary>
        public override string Description
        {
            get { return "A block that connects an external pin to the internal circuit"; }
        }

        /// <summary>
        /// Gets the block's default height.
        /// </summary>
        public override double DefaultHeight
        {
            // Height and width come from the same "connectorSize" resource, so a new connector
            // starts square. That resource must exist as a double, or the cast fails.
            get { return (double)Application.Current.FindResource("connectorSize"); }
        }

        /// <summary>
        /// Gets the block's default width.
        /// </summary>
        public override double DefaultWidth
        {
            get { return (double)Application.Current.FindResource("connectorSize"); }
        }

        /// <summary>
        /// Gets the block's properties editor control's type.
        /// </summary>
        public override Type PropertiesEditorType
        {
            get { return typeof(InputOutputConnectorPropertiesEditor); }
        }

        /// <summary>
        /// Gets the block's runtime editor control's type.
        /// </summary>
        public override Type RuntimeEditorType
        {
            get { return null; }
        }

        /// <summary>
        /// Gets or sets the connectors's type.
        /// </summary>
        public SignalingType ConnectorType
        {
            get { return this.connectorType; }
            set
            {
                // Only a real change resizes the block. Without this check, assigning the same
                // value again would scale the height a second time.
                if (value != this.connectorType)
                {
                    this.connectorType = value;

                    // Switching to differential doubles the current height and switching back to
                    // single-ended halves it, so each change returns the block to its earlier
                    // height. With a 40 px connector, going to differential gives 80 px and
                    // returning gives 40 px.
                    double heightFactor = value == SignalingType.Differential ? 2 : 0.5;

                    // The width is left unchanged and only the height is scaled by the factor.
                    this.RequestResize(null, (w, h) => heightFactor * h);

                    this.OnPropertyChanged(() => this.ConnectorType);
                }
            }
        }

        #endregion

        #region Methods

        #region Block Overrides

        /// <summary>
        /// Called on serialization: adds block information to the given node.
        /// </summary>
        protected override void SerializeBlockInformation(XElement info)
        {
            if (info != null)
            {
                info.SetAttributeValue("ConnectorType", this.ConnectorType);
            }
        }

        /// <summary>
        /// Called on deserialization: deserializes block information from the given node.
        /// </summary>
        protected override void DeserializeBlockInformation(XElement info)
        {
            if (info != null)
            {
                // The value goes through the ConnectorType setter, so the block is resized here as
                // well. A missing attribute falls back to single-ended, which causes no resize on
                // a block that is already single-ended.
                this.ConnectorType = info.AttributeValue<SignalingType>("ConnectorType", SignalingType.SingleEnded);
            }
        }

        #endregion

        #endregion
    }
}
