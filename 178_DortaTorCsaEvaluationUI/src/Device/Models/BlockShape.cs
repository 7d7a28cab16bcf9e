/*
 * Displays a Block as a diagram shape and keeps the two in step. Assigning Block tears down the
 * previous block's event handlers, connectors and wizard view model, and releases that block
 * through BlockFactory if this shape created it. It then sizes the shape from the new block's
 * defaults, shows the block as Content and creates a RadDiagramConnector for each port, updating
 * the connectors as ports and the port collection change. In runtime mode, a mouse-up on an
 * editable block opens either a wizard-based or a type-based editor in a popup. Closing the popup
 * records whether it left errors, which feeds the colours, cursor and tooltip chosen by
 * SetBlockVisualCues. Serialize and Deserialize carry the block's component name and XML so that a
 * loaded shape can recreate its block.
 */
namespace DortaTor.Csa.Evaluation.UI.Device.Models
{
    using DortaTor.Csa.Evaluation.Boards;
    using DortaTor.Csa.Evaluation.Devices;
    using DortaTor.Csa.Evaluation.Devices.Interfaces;
    using DortaTor.Csa.Evaluation.Devices.ViewModels;
    using DortaTor.Csa.Evaluation.UI;
    using DortaTor.Csa.Evaluation.UI.Device.Controls;
    using DortaTor.Csa.Evaluation.UI.Device.Editors;
    using DortaTor.Csa.Evaluation.Wizard;
    using DortaTor.Csa.Evaluation.Wizard.ViewModels;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.Diagrams;
    using Telerik.Windows.Controls.RibbonView;
    using Telerik.Windows.Diagrams.Core;
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Xml.Linq;
    using Csa;
    using Csa.UI;

    /// <summary>
    ///     Visual element for the Block
    /// </summary>
    public class BlockShape : DeviceDiagramShape
    {
        #region Private Fields

        /// <summary>
        /// Shared by every BlockShape: when false, Serialize leaves out the block's XML, so
        /// Deserialize recreates a block from its component name with no saved settings.
        /// </summary>
        private static bool serializeBlockInfo = true;
        /// <summary>
        /// Command that ends inline editing; it is created in the constructor and set to null in
        /// Dispose.
        /// </summary>
        private ICommand inlineEditComplete;

        /// <summary>
        /// The displayed block; change it through the Block property so that handlers and
        /// connectors move with it.
        /// </summary>
        private Block block;

        /// <summary>
        /// backing variable
        /// </summary>
        private bool disposed;

        /// <summary>
        /// whether the popup wizard associated with the block has errors
        /// </summary>
        private bool popupWizardHasErrors;

        /// <summary>
        /// whether this instances "owns" the block
        /// </summary>
        private bool ownsBlock;

        /// <summary>
        /// the popup wizard (if any) associated with the block
        /// </summary>
        private Wizard wizard;

        /// <summary>
        /// the wizard view model
        /// </summary>
        private WizardViewModel wizardViewModel;

        /// <summary>
        /// custom wizard based editor
        /// </summary>
        private CustomWizardRuntimeEditor customWizardRuntimeEditor;

        /// <summary>
        /// block runtime editor
        /// </summary>
        private UserControl blockRuntimeEditor;

        #endregion Private Fields

        #region Constructors and Destructor

        /// <summary>
        /// Initializes a new instance of the BlockShape class.
        /// </summary>
        public BlockShape()
        {
            // Ending an inline edit turns off the block's edit mode and clears keyboard focus;
            // with no block assigned the command does nothing.
            this.inlineEditComplete = new DelegateCommand(o =>
                        {
                            if (this.block != null)
                            {
                                this.block.IsInEditMode = false;
                                Keyboard.ClearFocus();
                            }
                        });

            // Mouse-down handles clickable blocks that have no editor; editors are opened on
            // mouse-up instead.
            this.MouseDown += this.OnMouseDown;
        }

        /// <summary>
        ///     Destructor
        /// </summary>
        ~BlockShape()
        {
            // From the finalizer, only the finally part of Dispose runs, which drops references;
            // event handlers are not detached on this path.
            this.Dispose(disposing: false);
        }

        #endregion Constructors and Destructor

        #region Public Properties

        /// <summary>
        /// Gets or sets a value indicating whether [serialize block information].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [serialize block information]; otherwise, <c>false</c>.
        /// </value>
        public static bool SerializeBlockInfo
        {
            get
            {
                return serializeBlockInfo;
            }

            set
            {
                // Changing this affects the next Serialize call of every shape, not just this one.
                serializeBlockInfo = value;
            }
        }

        /// <summary>
        ///     Gets or sets the currently associated device
        /// </summary>
        public Block Block
        {
            get
            {
                return this.block;
            }

            set
            {
                // Assigning the same block again does nothing, so handlers and connectors are not
                // duplicated.
                if (Equals(this.block, value))
                {
                    return;
                }

                if (this.block != null)
                {
                    // Teardown of the old block: its handlers go first, then the connector for
                    // each port is removed and that port is unsubscribed.
                    this.RemoveBlockHandlers();
                    this.block.Ports.ForEach(this.RemoveConnector);

                    if (this.wizardViewModel != null)
                    {
                        // The wizard view model belongs to the old block, so it is disposed and
                        // cleared; ResolvePopupWizard builds a new one for the next block when
                        // needed.
                        this.wizardViewModel.Dispose();
                        this.wizardViewModel = null;
                    }

                    this.wizard = null;

                    // ownsBlock is true only after Deserialize has created the block from
                    // BlockFactory; blocks assigned from outside are never released here.
                    if (this.ownsBlock)
                    {
                        // Only release this block when we created it
                        BlockFactory.ReleaseBlock(this.block);
                        this.ownsBlock = false;
                    }
                }

                this.block = value;

                if (this.block != null)
                {
                    // Cues are applied before the handlers below are attached, so the shape starts
                    // in the right disabled, error or normal state.
                    this.SetBlockVisualCues();
                    this.block.Parent = this;
                    this.Name = this.block.Id;
                    // When either default dimension is zero or negative,
                    // Block.SetDeviceDiagramShape is called with the block before the defaults are
                    // copied to Height and Width.
                    if ((this.block.DefaultHeight <= 0 || this.block.DefaultWidth <= 0)
                        && (this is BlockShape))
                    {
                        Block.SetDeviceDiagramShape(this.block);
                    }

                    this.Height = this.block.DefaultHeight;
                    this.Width = this.block.DefaultWidth;
                    // A block that supplies its own template selector chooses how its Content is
                    // drawn.
                    ICustomTemplateBlock customTemplateBlock = this.block as ICustomTemplateBlock;
                    if (customTemplateBlock != null)
                    {
                        this.ContentTemplateSelector = customTemplateBlock.TemplateSelector;
                    }

                    this.Content = this.block;
                    this.block.PropertyChanged += this.OnBlockPropertyChanged;
                    // A connector is created for each existing port, then the collection is
                    // watched so that later additions and removals are followed.
                    this.block.Ports.ForEach(this.AddConnector);
                    this.block.Ports.CollectionChanged += this.OnBlockPortsChanged;
                    // Lets the block ask the shape to resize itself; RemoveBlockHandlers sets this
                    // back to null.
                    this.block.RequestResizeAction = Block_RequestResize;
                }

                // Raised for null assignments too, after the old block has already been detached.
                this.OnPropertyChanged("Block");
            }
        }

        /// <summary>
        ///     PropertiesEditorType
        /// </summary>
        public override Type PropertiesEditorType
        {
            get
            {
                if (this.block != null)
                {
                    // Without a block there is no properties editor type, so null is returned.
                    return this.block.PropertiesEditorType;
                }

                return null;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [is runtime mode].
        /// </summary>
        /// <value>
        /// <c>true</c> if [is runtime mode]; otherwise, <c>false</c>.
        /// </value>
        public override bool IsRuntimeMode
        {
            get
            {
                return base.IsRuntimeMode;
            }
            set
            {
                // Cues are recomputed only on an actual change, because the cursor and colours
                // depend on runtime mode.
                if (base.IsRuntimeMode != value)
                {
                    base.IsRuntimeMode = value;
                    this.SetBlockVisualCues();
                }
            }
        }

        /// <summary>
        /// Gets or sets the device diagram shape name.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                // Name and description come from the block and are null when no block is assigned.
                return this.block != null ? this.block.DisplayName : null;
            }
            set
            {
                // Setting a name while no block is assigned is silently ignored.
                if (this.block != null)
                {
                    this.block.DisplayName = value;
                }
            }
        }

        /// <summary>
        /// Gets the device diagram shape description.
        /// </summary>
        public override string Description
        {
            get
            {
                return this.block != null ? this.block.Description : null;
            }
        }

        /// <summary>
        /// Gets the in line edit complete.
        /// </summary>
        public ICommand InLineEditComplete
        {
            get { return this.inlineEditComplete; }
        }

        /// <summary>
        /// Gets a value indicating whether [popup wizard has errors].
        /// </summary>
        public bool PopupWizardHasErrors
        {
            get
            {
                return this.popupWizardHasErrors;
            }

            private set
            {
                // Raises change notification so bindings on the error flag update; DialogClosing
                // is the only place that sets this flag.
                this.popupWizardHasErrors = value;
                this.OnPropertyChanged("PopupWizardHasErrors");
            }
        }

        #endregion Public Properties

        #region Public Methods and Operators

        /// <summary>
        /// Serialize this instance.
        /// </summary>
        /// <returns>An instance of SerializationInfo.</returns>
        public override SerializationInfo Serialize()
        {
            SerializationInfo info = base.Serialize();

            // Connectors are not saved; they are rebuilt from the block's ports when the block is
            // assigned after loading.
            info["Connectors"] = null;

            // This component name is what Deserialize passes to BlockFactory.GetBlock; it is null
            // when no block is set.
            info["ShapeComponentName"] = this.Block?.GetType().ComponentName();

            if (this.Block != null && SerializeBlockInfo)
            {
                // The block's XML is stored as a string and parsed back with XElement.Parse on
                // load.
                info["BlockInfo"] = this.Block.Serialize().ToString();
            }

            return info;
        }

        /// <summary>
        /// Deserializes the specified element.
        /// </summary>
        /// <param name="info">The serialization information from which to deserialize the data.</param>
        public override void Deserialize(SerializationInfo info)
        {
            base.Deserialize(info);
            bool createBlock;
            // Block creation is skipped only when CreateBlock parses to false; a missing or
            // unparsable value makes TryParse fail, and the block is created.
            if (bool.TryParse(info["CreateBlock"] as string, out createBlock) && !createBlock)
            {
                // This block was already configured
                return;
            }

            // If GetBlock returns null, the XML is skipped and Block is set to null.
            Block _block = BlockFactory.GetBlock(info["ShapeComponentName"] as string);
            string blockInfo = info["BlockInfo"] as string;
            if (_block != null && blockInfo != null)
            {
                _block.Deserialize(XElement.Parse(blockInfo));
            }

            // The setter releases any previously owned block before ownsBlock is set, so the flag
            // refers only to the new block.
            this.Block = _block;
            this.ownsBlock = true;
        }

        /// <summary>
        /// Called when [block property changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="PropertyChangedEventArgs" /> instance containing the event data.</param>
        protected virtual void OnBlockPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Property names are matched as exact strings; any other name is ignored.
            if (args != null)
            {
                if ("ToolTip".Equals(args.PropertyName))
                {
                    // While the block has an error, the tooltip keeps the error content built by
                    // SetBlockErrorState, so a plain tooltip change does not overwrite it.
                    if (this.block != null && !this.block.HasError)
                    {
                        this.ToolTip = this.block.ToolTip;
                    }

                    return;
                }

                // These properties feed the colours and cursor, so all cues are recomputed.
                if ("Error".Equals(args.PropertyName) || "IsEnabled".Equals(args.PropertyName)
                    || "AllowRuntimeEditing".Equals(args.PropertyName))
                {
                    this.SetBlockVisualCues();
                    return;
                }

                // When the list of wizards changes, ResolvePopupWizard tries again to find the
                // custom editor wizard; it does nothing if a wizard view model already exists.
                if ("AvailableWizards".Equals(args.PropertyName))
                {
                    // Resolve the popup wizard
                    this.ResolvePopupWizard();
                }
            }
        }

        /// <summary>
        /// Cleanup
        /// </summary>
        /// <param name="disposing">true if this is called by Dispose.</param> 
        protected override void Dispose(bool disposing)
        {
            try
            {
                // Managed teardown runs once and only from Dispose; assigning Block = null goes
                // through the setter, which detaches handlers, removes connectors and releases an
                // owned block.
                if (disposing && !this.disposed)
                {
                    this.MouseDown -= this.OnMouseDown;
                    this.inlineEditComplete = null;

                    this.DataContext = null;

                    if (this.wizardViewModel != null)
                    {
                        this.wizardViewModel.Dispose();
                    }

                    this.Block = null;
                    // Any connectors left after the block was cleared are unbound and removed.
                    this.Connectors.OfType<RadDiagramConnector>().ForEach(c => c.DataContext = null);
                    this.Connectors.Clear();
                }
            }
            finally
            {
                // The finally block runs on every path, including the finalizer and repeated
                // calls, and marks the shape disposed so that later managed teardown is skipped.
                this.blockRuntimeEditor = null;
                this.customWizardRuntimeEditor = null;
                this.wizard = null;
                this.wizardViewModel = null;
                this.block = null;
                this.disposed = true;
            }

            base.Dispose(disposing);
        }

        #endregion Public Methods and Operators

        #region Methods

        /// <summary>
        /// Performs additional custom initialization when the element is initialized.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Content is set to whatever block is assigned at initialization, or to null if there
            // is none.
            this.Content = this.Block;
        }

        /// <summary>
        /// Called when [mouse up].
        /// </summary>
        /// <param name="e">The <see cref="MouseButtonEventArgs" /> instance containing the event data.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "If Activator.CreateInstance fails for ANY reason we just won't show the editor.")]
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);

            // Editors open only in runtime mode, for a block that allows runtime editing.
            if (!this.IsRuntimeMode || this.Block == null || !this.Block.AllowRuntimeEditing)
            {
                return;
            }

            // The click is marked handled for any editable block, even when no editor ends up
            // shown, for example because the block is disabled.
            e.Handled = true;
            if (this.Block.RuntimeEditorType != null || this.Block.HasCustomEditor)
            {
                if (this.Block.IsEnabled)
                {
                    // Instantiate the runtime editor and anchor it
                    string editorTitle = string.Empty;
                    // ConstructEditor returns null on any failure, and then no popup is shown.
                    FrameworkElement editorElement = this.ConstructEditor(out editorTitle);
                    // A wizard editor is kept in customWizardRuntimeEditor; otherwise
                    // blockRuntimeEditor receives the element if it is a UserControl.
                    // DialogClosing uses whichever field is set to check for errors.
                    this.customWizardRuntimeEditor = editorElement as CustomWizardRuntimeEditor;
                    if (this.customWizardRuntimeEditor == null)
                    {
                        this.blockRuntimeEditor = editorElement as UserControl;
                    }

                    if (editorElement != null)
                    {
                        // Put it inside a container
                        AdornerContainer container = new AdornerContainer { ContentElement = editorElement, Title = editorTitle };

                        // Start editing it.
                        this.Block.IsInEditMode = true;

                        // Put the container control within a popup and attach to this control.
                        var popupControl = new Popup { PlacementTarget = this, Child = container };

                        // Hook up the closing event so we can force the block to update its visuals
                        popupControl.Closed += this.DialogClosing;

                        // StaysOpen is false, so a click outside the popup closes it, and
                        // DialogClosing then runs.
                        popupControl.Placement = PlacementMode.Bottom;
                        popupControl.IsOpen = true;
                        popupControl.StaysOpen = false;
                    }
                }
            }
        }

        /// <summary>
        /// Called when [mouse down].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs" /> instance containing the event data.</param>
        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Same guard as OnMouseUp: only editable blocks in runtime mode react.
            if (!this.IsRuntimeMode || this.Block == null || !this.Block.AllowRuntimeEditing)
            {
                return;
            }

            // Blocks that have an editor are left to OnMouseUp, so a single click does not both
            // open an editor and trigger a runtime click.
            if (this.Block.HasCustomEditor || this.Block.RuntimeEditorType != null)
            {
                // Explicitly delegate to the block when the editor is set
                return;
            }

            var runtimeClickable = this.Block as Csa.UI.IRuntimeClickable;
            if (runtimeClickable != null)
            {
                // The flag is true for a double click or more (ClickCount of 2 or higher) and
                // false for a single click.
                runtimeClickable.RuntimeClicked(e.ClickCount > 1);
                var isEditMode = this.Block.IsInEditMode;
                return;
            }
        }

        /// <summary>
        /// Constructs the editor.
        /// </summary>
        /// <param name="editorTitle">The editor title.</param>
        /// <returns>The instance of FrameworkElement representing the editor.</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "If Activator.CreateInstance fails for ANY reason we just won't show the editor.")]
        private FrameworkElement ConstructEditor(out string editorTitle)
        {
            FrameworkElement editor = null;
            // Both outputs start empty, so a failure returns null with an empty title.
            editorTitle = string.Empty;

            try
            {
                if (this.Block.HasCustomEditor)
                {
                    // The wizard view model is created on demand here; if no wizard matches
                    // CustomEditorId, the editor stays null.
                    this.ResolvePopupWizard();
                    if (this.wizardViewModel != null)
                    {
                        editor = new CustomWizardRuntimeEditor(this.wizardViewModel);
                        // The popup title comes from the wizard for custom editors and from the
                        // block's display name otherwise.
                        editorTitle = this.wizard.Title;
                        editor.DataContext = this.Block;
                    }
                }
                else
                {
                    // If the created type is not a FrameworkElement, the cast gives null and
                    // setting DataContext throws; the catch then also turns this into a null
                    // result.
                    editor = Activator.CreateInstance(this.Block.RuntimeEditorType) as FrameworkElement;
                    editorTitle = this.Block.DisplayName;
                    editor.DataContext = this.Block;
                }
            }
            catch (Exception)
            {
                // Any exception, including one from the editor type's constructor, means no editor
                // is shown.
                editor = null;
            }

            return editor;
        }

        /// <summary>
        /// Resolves the popup wizard.
        /// </summary>
        private void ResolvePopupWizard()
        {
            // Runs only for blocks with a custom editor and only while no view model exists, so a
            // resolved wizard is kept until the block is replaced.
            if (this.Block.HasCustomEditor)
            {
                if (this.wizardViewModel == null)
                {
                    // The first wizard whose Id equals the block's CustomEditorId is used; if none
                    // matches, wizard stays null and a later call tries again.
                    this.wizard = this.Block.AvailableWizards.FirstOrDefault(w => w.Id == this.Block.CustomEditorId);
                    if (this.wizard != null)
                    {
                        this.wizardViewModel = new WizardViewModel(this.Block.Device, this.wizard, this.Block.Mediator);
                    }
                }
            }
        }

        /// <summary>
        /// Remove block handlers.
        /// </summary>
        private void RemoveBlockHandlers()
        {
            if (this.block != null)
            {
                this.block.PropertyChanged -= this.OnBlockPropertyChanged;
                // A copied list is used to unsubscribe from each port.
                this.block.Ports.ToList().ForEach(p => { p.PropertyChanged -= this.OnPortPropertyChanged; });
                this.block.Ports.CollectionChanged -= this.OnBlockPortsChanged;
                this.block.RequestResizeAction = null;
                // Connectors are unbound from their ports here but stay in the collection; the
                // setter removes them port by port right after this call.
                this.Connectors.OfType<RadDiagramConnector>().ForEach(c => c.DataContext = null);
            }
        }

        /// <summary>
        /// Sets the block visual cues.
        /// </summary>
        private void SetBlockVisualCues()
        {
            // Without an application instance, as at design time, nothing is changed.
            if (System.Windows.Application.Current == null)
            {
                // Appropriately handle the case where the
                // designer is loading the code.
                return;
            }

            if (this.block != null)
            {
                // The hand cursor appears only when a runtime click can do something: an editor
                // type, a clickable block or a custom editor.
                this.Cursor =
                    (
                        this.IsRuntimeMode
                        && this.Block.AllowRuntimeEditing
                        && (this.Block.RuntimeEditorType != null || this.Block is Csa.UI.IRuntimeClickable || this.Block.HasCustomEditor)
                    )
                        ? Cursors.Hand
                        : Cursors.Arrow;

                // Order of precedence: disabled in runtime mode first, then the error state (a
                // block error or errors left by a popup editor), then the normal look.
                if (this.IsRuntimeMode && !this.block.IsEnabled)
                {
                    this.Foreground = this.DisabledForegroundBrush;
                    this.block.Foreground = this.DisabledForegroundBrush;
                    this.block.Background = this.DisabledBackgroundBrush;
                    this.block.Shadow = this.NoShadowBrush;
                    this.ToolTip = this.block.ToolTip;
                    return;
                }

                if (this.block.HasError || this.PopupWizardHasErrors)
                {
                    this.SetBlockErrorState();
                    return;
                }

                this.Foreground = this.NormalForegroundBrush;
                this.block.Foreground = this.NormalForegroundBrush;
                this.block.Shadow = this.NoShadowBrush;

                // Editable blocks get the selectable background, others the non-selectable one.
                if (this.block.AllowRuntimeEditing)
                {
                    this.block.Background = this.NormalSelectableBackgroundBrush;
                }
                else
                {
                    this.block.Background = this.NormalNonSelectableBackgroundBrush;
                }

                this.ToolTip = this.block.ToolTip;
            }
        }

        /// <summary>
        /// Sets the error state.
        /// </summary>
        private void SetBlockErrorState()
        {
            this.Foreground = this.ErrorForegroundBrush;
            this.block.Foreground = this.ErrorForegroundBrush;
            this.block.Background = this.ErrorBackgroundBrush;
            // The error state adds a shadow; the disabled and normal states use no shadow.
            this.block.Shadow = this.ShadowBrush;

            // The tooltip panel holds the error text and, if the block has a tooltip, that text
            // below it with a top margin of 10.
            var toolTipContent = new StackPanel { Orientation = Orientation.Vertical };
            toolTipContent.Children.Add(new TextBlock { Text = this.block.Error, Foreground = this.ErrorForegroundBrush, HorizontalAlignment = HorizontalAlignment.Left });
            if (!string.IsNullOrEmpty(this.block.ToolTip))
            {
                toolTipContent.Children.Add(new TextBlock { Text = this.block.ToolTip, Margin = new Thickness(0, 10, 0, 0), HorizontalAlignment = HorizontalAlignment.Left });
                this.ToolTip = this.ToolTip?.ToString() + "\r\n\r\n" + this.block.ToolTip;
            }

            // Errors from a popup editor replace the detailed panel with a one-line summary:
            // "Error(s) detected on" followed by the block's DisplayName.
            if (this.PopupWizardHasErrors)
            {
                this.ToolTip = string.Format(CultureInfo.CurrentCulture, "Error(s) detected on {0}", this.Block.DisplayName);
                return;
            }

            this.ToolTip = toolTipContent;
        }

        /// <summary>
        /// Called when the blocks ports have changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="NotifyCollectionChangedEventArgs" /> instance containing the event data.</param>
        private void OnBlockPortsChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            // A move keeps the same ports, so the connectors stay as they are.
            if (args.Action == NotifyCollectionChangedAction.Move)
            {
                // The same ports remain, so the connectors stay as they are.
                return;
            }

            // Reset carries no item lists, so the ports bound to connectors are compared with the
            // current ports: stale ones are removed and missing ones are added.
            if (args.Action == NotifyCollectionChangedAction.Reset)
            {
                List<BlockPort> boundPorts = this.Connectors.OfType<RadDiagramConnector>().Select(c => c.DataContext).OfType<BlockPort>().ToList();
                boundPorts.Where(p => !this.block.Ports.Contains(p)).ToList().ForEach(this.RemoveConnector);
                this.block.Ports.Where(p => !boundPorts.Contains(p)).ToList().ForEach(this.AddConnector);
                return;
            }

            // For Add, Remove and Replace, new ports are added before old ones are removed; a null
            // item list counts as empty.
            IEnumerable<BlockPort> newPorts = args.NewItems == null ? new List<BlockPort>() : args.NewItems.OfType<BlockPort>();
            newPorts.ForEach(this.AddConnector);

            // If a replacement port has the same Name as the old one, AddConnector has already
            // rebound the old connector, so RemoveConnector finds no connector bound to the old
            // port and only unsubscribes it.
            IEnumerable<BlockPort> oldPorts = args.OldItems == null ? new List<BlockPort>() : args.OldItems.OfType<BlockPort>();
            oldPorts.ForEach(this.RemoveConnector);
        }

        /// <summary>
        /// Adds the specified port.
        /// </summary>
        /// <param name="port">The port.</param>
        private void AddConnector(BlockPort port)
        {
            // The port is watched for changes to its location, name and visibility.
            port.PropertyChanged += this.OnPortPropertyChanged;
            // Connectors are matched by Name here, so an existing connector with the port's name
            // is reused and rebound rather than duplicated.
            RadDiagramConnector connector = this.Connectors.FirstOrDefault(c => c.Name == port.Name) as RadDiagramConnector;
            if (connector == null)
            {
                // The connector offset copies the port's Location; an invisible port gets a Hidden
                // connector.
                connector = new RadDiagramConnector { Offset = new Point(port.Location.X, port.Location.Y), Name = port.Name, DataContext = port };
                connector.Visibility = port.IsVisible ? Visibility.Visible : Visibility.Hidden;
                this.Connectors.Add(connector);
            }
            else
            {
                // The offset is replaced only when it differs from the port's location.
                if (connector.Offset.X != port.Location.X || connector.Offset.Y != port.Location.Y)
                {
                    connector.Offset = new Point(port.Location.X, port.Location.Y);
                }

                connector.DataContext = port;
                connector.Visibility = port.IsVisible ? Visibility.Visible : Visibility.Hidden;
            }
        }

        /// <summary>
        /// Removes the specified port.
        /// </summary>
        /// <param name="port">The port.</param>
        private void RemoveConnector(BlockPort port)
        {
            // Unlike AddConnector, the connector is found by its bound port, not by its name.
            port.PropertyChanged -= this.OnPortPropertyChanged;
            RadDiagramConnector connector = this.Connectors.OfType<RadDiagramConnector>().FirstOrDefault(c => c.DataContext != null && c.DataContext.Equals(port));
            if (connector != null)
            {
                connector.DataContext = null;
                this.Connectors.Remove(connector);
            }
        }

        /// <summary>
        /// Called when the port property changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="PropertyChangedEventArgs" /> instance containing the event data.</param>
        private void OnPortPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Design-time guard, the same as in SetBlockVisualCues.
            if (System.Windows.Application.Current == null)
            {
                // Appropriately handle the case where the
                // designer is loading the code.
                return;
            }

            // The connector is looked up by bound port before checking that the sender is a port
            // at all.
            BlockPort port = sender as BlockPort;
            RadDiagramConnector connector = this.Connectors.OfType<RadDiagramConnector>().FirstOrDefault(c => c.DataContext != null && c.DataContext.Equals(port));
            if (port != null)
            {
                // A location change rebuilds the connector at the new offset. Connections attached
                // at this port's name are collected first and then reassigned to this shape, so
                // the diagram attaches them to the new connector.
                if ("Location".Equals(args.PropertyName))
                {
                    List<IConnection> incomingConnections = new List<IConnection>();
                    List<IConnection> outgoingConnections = new List<IConnection>();

                    if (connector != null)
                    {
                        // Source-side and target-side connections are matched on the port name as
                        // their connector position; with no bound connector, both lists stay
                        // empty.
                        incomingConnections = this.Diagram.Connections.Where(c => this.Equals(c.Source) && c.SourceConnectorPosition == port.Name).ToList();
                        outgoingConnections = this.Diagram.Connections.Where(c => this.Equals(c.Target) && c.TargetConnectorPosition == port.Name).ToList();
                    }

                    // Removing and then adding recreates the connector with the port's current
                    // Location.
                    this.RemoveConnector(port);
                    this.AddConnector(port);

                    incomingConnections.ForEach(c => c.Source = this);
                    outgoingConnections.ForEach(c => c.Target = this);

                    return;
                }
                else
                {
                    if (connector != null)
                    {
                        // Other property changes only refresh the existing connector's name and
                        // visibility.
                        connector.Name = port.Name;
                        connector.Visibility = port.IsVisible ? Visibility.Visible : Visibility.Hidden;
                    }
                }
            }
        }

        /// <summary>
        /// Blocks the request resize.
        /// </summary>
        /// <param name="widthFunction">The width function.</param>
        /// <param name="heightFunction">The height function.</param>
        private void Block_RequestResize(Func<double, double, double> widthFunction, Func<double, double, double> heightFunction)
        {
            // Width is updated first, and the height function then receives the new width. For
            // example, at 100 by 50 with a width function returning w*2, the width becomes 200 and
            // the height function is called with (200, 50). A null function leaves that dimension
            // unchanged.
            if (widthFunction != null)
            {
                this.Width = widthFunction(this.Width, this.Height);
            }

            if (heightFunction != null)
            {
                this.Height = heightFunction(this.Width, this.Height);
            }
        }

        /// <summary>
        /// Dialogs the closing.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void DialogClosing(object sender, EventArgs args)
        {
            // Focus returns to the main window before the editor's results are checked.
            if (this.customWizardRuntimeEditor != null)
            {
                System.Windows.Application.Current.MainWindow.Focus();
                // Any parameter with an error, in any step of the wizard, marks the popup as
                // having errors, which shows the error state even if the block itself has none.
                if (this.customWizardRuntimeEditor.ViewModel.Steps.SelectMany(s => s.Parameters.Select(p => p.ParameterViewModel)).Any(p => p.HasError))
                {
                    this.PopupWizardHasErrors = true;
                    this.SetBlockVisualCues();
                }
                else
                {
                    this.PopupWizardHasErrors = false;
                    this.SetBlockVisualCues();
                }

                // Clearing the field means the next close checks only the editor opened after this
                // one.
                this.customWizardRuntimeEditor = null;
            }

            if (this.blockRuntimeEditor != null)
            {
                // For a type-based editor, errors are read from the Properties of the Block bound
                // as its DataContext; any other DataContext counts as having no errors.
                Block blockPropertiesPanel = this.blockRuntimeEditor.DataContext as Block;
                if (blockPropertiesPanel != null && blockPropertiesPanel.Properties.Any(p => p.HasError))
                {
                    this.PopupWizardHasErrors = true;
                    this.SetBlockVisualCues();
                }
                else
                {
                    this.PopupWizardHasErrors = false;
                    this.SetBlockVisualCues();
                }

                this.blockRuntimeEditor = null;
            }

            ((Popup)sender).Closed -= this.DialogClosing;
        }

        #endregion Methods
    }
}
