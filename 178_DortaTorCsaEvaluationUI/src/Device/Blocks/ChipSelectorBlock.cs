using System.Xml.Linq;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.UI.Device.Blocks.Enumerations;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI;
using DortaTor.Csa.UI.Transactions;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
    /// <summary>
    /// A chip on the diagram of a board: clicked at run time, it opens the view of that chip.
    /// </summary>
    public class ChipSelectorBlock : Block, IRuntimeClickable
    {
        private string chipName;
        private ChipStyleOption style;
        private ChipImageOption image;

        public ChipSelectorBlock()
        {
            this.DisplayName = "Chip";
            this.AllowRuntimeEditing = true;
            this.EnforceFrequencyRange = false;
        }

        /// <summary>
        /// Gets or sets the name (path below the board) of the chip that the block opens.
        /// </summary>
        public string ChipName
        {
            get => this.chipName;
            set => this.SetPropertyValue(ref this.chipName, value);
        }

        /// <summary>
        /// Gets or sets how the chip is drawn (primary, secondary, not selectable).
        /// </summary>
        public ChipStyleOption Style
        {
            get => this.style;
            set => this.SetPropertyValue(ref this.style, value);
        }

        /// <summary>
        /// Gets or sets the picture drawn on the chip.
        /// </summary>
        public ChipImageOption Image
        {
            get => this.image;
            set => this.SetPropertyValue(ref this.image, value);
        }

        /// <summary>
        /// Opens the chip's view, when the block may be used and names a chip.
        /// </summary>
        public virtual void RuntimeClicked(bool isDoubleClick)
        {
            if (!this.AllowRuntimeEditing || !this.IsEnabled || string.IsNullOrEmpty(this.chipName))
            {
                return;
            }

            var navigate = TransactionManager.TransactionBroker.Create<NavigateToRelativePathTransaction>();
            navigate.RelativePath = this.chipName;
            navigate.Command.Execute(null);
        }

        protected override void SerializeBlockInformation(XElement info)
        {
            info?.SetAttributeValue(nameof(this.ChipName), this.chipName);
            info?.SetAttributeValue(nameof(this.Style), this.style);
            info?.SetAttributeValue(nameof(this.Image), this.image);
        }

        protected override void DeserializeBlockInformation(XElement info)
        {
            if (info != null)
            {
                this.ChipName = info.AttributeValue(nameof(this.ChipName), this.chipName);
                this.Style = info.AttributeValue(nameof(this.Style), this.style);
                this.Image = info.AttributeValue(nameof(this.Image), this.image);
            }
        }
    }
}
