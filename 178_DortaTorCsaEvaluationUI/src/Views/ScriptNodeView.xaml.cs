namespace DortaTor.Csa.Evaluation.UI.Views
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Controls;

    using DortaTor.Csa;
    using DortaTor.Csa.Interfaces;
    using DortaTor.Csa.Objects;
    using DortaTor.Csa.Scripting;
    using DortaTor.Csa.UI.Management;
    using DortaTor.Csa.UI.Management.Interfaces;
    using DortaTor.Csa.Evaluation.UI.ViewModels;

    /// <summary>
    /// Interaction logic for ScriptNodeView.xaml
    /// </summary>
    public partial class ScriptNodeView : UserControl, IWorkView, ITabView, IContextProvider, IObjectNodeView, IToolbarProvider, IDynamicTabView
    {
        public const string ViewIdentifier = "workview.scriptrunner";

        private readonly ScriptNodeViewModel scriptNodeVm;
        private IScriptManager scriptManager;

        private IScriptNode scriptNode;

        private bool isLoading;

        private bool isClosed;

        /// <summary>
        /// Initializes a new instance of the <see cref="ScriptNodeView" /> class.
        /// </summary>
        /// <param name="scriptNodeVm">Provides the ViewModel for the Script Node</param>
        /// <exception cref="ArgumentNullException">Occurs when <paramref name="scriptNodeVm" /> is null.</exception>
        public ScriptNodeView(ScriptNodeViewModel scriptNodeVm)
        {
            // The check runs before InitializeComponent so a null view model throws before any
            // control is built or any handler is attached.
            scriptNodeVm.AssertNotNull(nameof(scriptNodeVm));
            this.InitializeComponent();
            this.DataContext = this.scriptNodeVm = scriptNodeVm;
            this.Toolbar = new ScriptNodeToolbarView(scriptNodeVm);
            // The handler is attached here, so each later ObjectNode change reloads the editor
            // from that node's stream.
            this.ContextChanged += this.HandleContextChangeAsync;
            this.CodeEditorControl.TextChanged += this.HandleTextChanged;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScriptNodeView" /> class.
        /// </summary>
        /// <param name="scriptNodeVm">Provides the ViewModel for the Script Node</param>
        /// <param name="scriptManager">Provides the script manager</param>
        /// <exception cref="ArgumentNullException">Occurs when <paramref name="scriptNodeVm" /> is null.</exception>
        /// <exception cref="ArgumentNullException">Occurs when <paramref name="scriptManager" /> is null.</exception>
        public ScriptNodeView(ScriptNodeViewModel scriptNodeVm, IScriptManager scriptManager) : this(scriptNodeVm)
        {
            // This check runs after the chained constructor, so a null manager throws only once
            // the view and its handlers already exist.
            scriptManager.AssertNotNull(nameof(scriptManager));
            this.scriptManager = scriptManager;
        }

        /// <inheritdoc />
        public event EventHandler<EventArgs<string>> HeaderChanged;

        /// <inheritdoc />
        public event EventHandler<EventArgs> ContextChanged;

        /// <inheritdoc />
        public System.Collections.Generic.IEnumerable<IAutoCompleteListProvider> AutoCompleteOptions
        {
            get
            {
                return this.scriptNodeVm.AutoCompleteListProviders;
            }
        }

        /// <inheritdoc />
        public System.Windows.UIElement Toolbar { get; }

        /// <summary>
        /// Gets or sets the object node to build the UI from.
        /// </summary>
        public IObjectNode ObjectNode
        {
            get
            {
                return this.scriptNode;
            }

            set
            {
                // The arguments capture the old node before the field is overwritten, so
                // ContextChanged listeners see both old and new values.
                var changedArgs = new ValueChangedEventArgs<IObjectNode>(this.scriptNode, value);

                if (this.scriptNode != value)
                {
                    // remove the old context object, if there was one.
                    this.scriptNode.RunIfNotNull(
                        m =>
                            {
                                m.NameChanged -= this.ScriptNodeOnNameChanged;
                                m.ScriptChanged -= this.ScriptNodeOnScriptChanged;
                            });

                    // A node that is not an IScriptNode is stored as null, so the view then acts
                    // as if no node were set.
                    this.scriptNode = value as IScriptNode;

                    // add the new context object, if there is one.
                    this.scriptNode.RunIfNotNull(
                        m =>
                            {
                                m.NameChanged += this.ScriptNodeOnNameChanged;
                                m.ScriptChanged += this.ScriptNodeOnScriptChanged;
                            });

                    // The view model is updated before ContextChanged is raised, so ActiveScript
                    // is already current when the editor reload starts.
                    this.scriptNodeVm.ActiveScript = this.scriptNode;

                    changedArgs.Raise(this, ref this.ContextChanged);
                }
            }
        }

        /// <inheritdoc />
        public IObjectNode Context
        {
            get
            {
                return this.ObjectNode;
            }
        }

        /// <inheritdoc />
        public string Header
        {
            get
            {
                if (this.scriptNode == null)
                {
                    return "Unknown";
                }

                // The trailing " *" marks unsaved changes; a node named "Test" reads "Test *"
                // while modified.
                return this.scriptNode.IsModified ? this.scriptNode.Name + " *" : this.scriptNode.Name;
            }
        }

        /// <inheritdoc />
        public string ViewId
        {
            get
            {
                // The id follows the header, so it changes when the node is renamed or modified;
                // "Test *" gives "workview.scriptrunner.test *".
                return $"{ViewIdentifier}.{this.Header.ToLowerInvariant()}";
            }
        }

        /// <inheritdoc />
        public void Open()
        {
        }

        /// <inheritdoc />
        public void Close()
        {
            this.scriptNode.RunIfNotNull(m =>
            {
                // The manager is asked to close the tab only while it still lists this node, so a
                // node already removed there is not closed a second time.
                if (this.scriptManager != null && this.scriptManager.Scripts.Contains(this.scriptNode))
                {
                    this.scriptManager.CloseScriptTab(this.scriptNode);
                }
                // Unsubscribing keeps the node from holding this closed view alive and stops
                // header events after close.
                m.NameChanged -= this.ScriptNodeOnNameChanged;
                m.ScriptChanged -= this.ScriptNodeOnScriptChanged;
            });

            // The node is cleared last because the lambda above reads this.scriptNode.
            this.isClosed = true;
            this.scriptNode = null;
            this.CodeEditorControl.Dispose();
        }

        /// <summary>
        /// Event handler for the Script Node's NameChanged event.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="args">Evvrnt arguments</param>
        private void ScriptNodeOnNameChanged(object sender, ValueChangedEventArgs<string> args)
        {
            this.UpdateTabHeader();
        }

        /// <summary>
        /// Event handler for the Script Node's ScriptChanged event.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event arguments</param>
        private void ScriptNodeOnScriptChanged(object sender, EventArgs e)
        {
            this.UpdateTabHeader();
        }

        /// <summary>
        /// Update the tab header
        /// </summary>
        private void UpdateTabHeader()
        {
            new EventArgs<string>(this.Header).Raise(this, ref this.HeaderChanged);
        }

        /// <summary>
        /// Event handler that lets this view know ScriptNode has changed.
        /// </summary>
        private async void HandleContextChangeAsync(object sender, EventArgs e)
        {
            // A null node leaves the current editor text and language in place.
            if (this.scriptNode != null)
            {
                // Disabling the view model stops the ribbon from acting on half-loaded text; the
                // finally block always re-enables it, even if reading or loading throws.
                this.scriptNodeVm.IsEnabled = false;
                // TextChanged fires while the stream is loaded; this flag keeps that loaded text
                // from being written back into the node as an edit.
                this.isLoading = true;
                try
                {
                    using (var reader = this.scriptNode.GetReadStream())
                    {
                        // ConfigureAwait(true) resumes on the UI thread, which the editor and view
                        // model updates below require.
                        await this.CodeEditorControl.LoadFromStream(reader).ConfigureAwait(true);
                    }

                    if (this.isClosed)
                    {
                        return;
                    }

                    this.CodeEditorControl.SourceLanguage = this.scriptNode.ScriptLanguage;
                }
                finally
                {
                    this.isLoading = false;
                    this.scriptNodeVm.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Handles updating the Script Node's Script Lines when the code has changed.
        /// </summary>
        private void HandleTextChanged(object sender, EventArgs e)
        {
            if (!this.isLoading)
            {
                // The null check covers edits made after Close has cleared the node.
                this.scriptNode?.UpdateScriptLines(this.CodeEditorControl.GetLazyLines());
            }
        }
    }
}
