using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation.UI.Device.Editors;
using System;
using System.Xml.Linq;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
	/// <summary>
	/// A block that adds added characteristics.
	/// </summary>
	public class TableBlockV3 : TableBlockV2
	{
		#region Fields

		private bool hideAddRowButton;
		private bool hideExportButton;
		private bool hideImportButton;
		private bool isReadonlyTable;

		#endregion

		#region Constructor

		/// <summary>
		/// Constructor with file menu handling.
		/// </summary>
		public TableBlockV3(IFileDialogService fileDialogService, IMessageBoxService messageBoxService) : base(fileDialogService, messageBoxService)
		{
		}

		/// <summary>
		/// Constructor for internal use only.
		/// </summary>
		internal TableBlockV3()
		{
		}

		#endregion

		/// <summary>
		/// Gets the category for this block
		/// </summary>
		/// <value>
		/// The category.
		/// </value>
		public override string BlockCategory => "Collection Blocks";

		/// <summary>
		/// Gets a brief description of the block
		/// </summary>
		/// <value>
		/// The Description of the block
		/// </value>
		public override string Description => "A block that adds a data grid style table to the diagram, with readonly customization options.";

		/// <summary>
		/// Gets the properties editor that should be used when the user edits this block.
		/// </summary>
		/// <value>
		/// The properties editor type.
		/// </value>
		public override Type PropertiesEditorType => typeof(TableBlockV3PropertiesEditor);

		/// <summary>
		/// If true, this block' AddRow button is hidden.
		/// </summary>
		/// <value>
		/// The hide add row button.
		/// </value>
		public bool HideAddRowButton
		{
			get => this.hideAddRowButton;
			set
			{
				// Notifications are raised only on a real change, so loading identical values does
				// not trigger a UI update.
				if (this.hideAddRowButton != value)
				{
					this.hideAddRowButton = value;
					this.OnPropertyChanged("HideAddRowButton");
				}
			}
		}

		/// <summary>
		/// If true, this block's Import button is hidden.
		/// </summary>
		/// <value>
		/// The hide import button.
		/// </value>
		public bool HideImportButton
		{
			get => this.hideImportButton;
			set
			{
				if (this.hideImportButton != value)
				{
					this.hideImportButton = value;
					this.OnPropertyChanged("HideImportButton");
				}
			}
		}

		/// <summary>
		/// Gets or sets the hide export button.
		/// </summary>
		/// <value>
		/// The hide export button.
		/// </value>
		public bool HideExportButton
		{
			get => this.hideExportButton;
			set
			{
				if (this.hideExportButton != value)
				{
					this.hideExportButton = value;
					this.OnPropertyChanged("HideExportButton");
				}
			}
		}

		/// <summary>
		/// If true, this block is readonly.
		/// </summary>
		/// <value>
		/// Is readonly table.
		/// </value>
		public bool IsReadonlyTable
		{
			get => this.isReadonlyTable;
			set
			{
				if (this.isReadonlyTable != value)
				{
					// This flag is only stored and announced here; any effect on editing depends
					// on the code that reads it.
					this.isReadonlyTable = value;
					this.OnPropertyChanged("IsReadonlyTable");
				}
			}
		}

		/// <summary>
		/// Serializes the block information to the specified <see cref="T:System.Xml.Linq.XElement" />.
		/// </summary>
		/// <param name="info">The <see cref="T:System.Xml.Linq.XElement" /> to populate with information.</param>
		protected override void SerializeBlockInformation(XElement info)
		{
			if (info == null)
			{
				return;
			}

			// The base class writes its own data first, and the four options are then added as
			// attributes to the same element.
			base.SerializeBlockInformation(info);
			info.SetAttributeValue("HideAddRowButton", this.HideAddRowButton);
			info.SetAttributeValue("HideExportButton", this.HideExportButton);
			info.SetAttributeValue("HideImportButton", this.HideImportButton);
			info.SetAttributeValue("IsReadonlyTable", this.IsReadonlyTable);
		}

		/// <summary>
		/// Deserializes block information from the specified <see cref="T:System.Xml.Linq.XElement" />.
		/// </summary>
		/// <param name="info">The <see cref="T:System.Xml.Linq.XElement" /> that contains information for this block.</param>
		protected override void DeserializeBlockInformation(XElement info)
		{
			if (info == null)
			{
				return;
			}

			// Each option falls back to its current field value when the attribute is missing.
			// Older saves without these attributes therefore keep whatever the block already
			// holds, which is false on a new instance.
			base.DeserializeBlockInformation(info);
			this.HideAddRowButton = info.AttributeValue("HideAddRowButton", this.hideAddRowButton);
			this.HideExportButton = info.AttributeValue("HideExportButton", this.hideExportButton);
			this.HideImportButton = info.AttributeValue("HideImportButton", this.hideImportButton);
			this.IsReadonlyTable = info.AttributeValue("IsReadonlyTable", this.isReadonlyTable);
		}
	}
}
