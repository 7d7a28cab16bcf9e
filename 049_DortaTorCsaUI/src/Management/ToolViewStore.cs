namespace DortaTor.Csa.UI.Management
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    using DortaTor.Csa.Factories;
    using DortaTor.Csa.Logging;
    using DortaTor.Csa.Plugins;
    using DortaTor.Csa.Plugins.Extensions;
    using DortaTor.Csa.Validation;

    using ArgumentNullException = System.ArgumentNullException;

    /// <summary>
    ///     Store for the <see cref="IToolView"/> views.
    /// </summary>
    public class ToolViewStore : ExtensionPoint
    {
        #region Fields

        /// <summary>
        ///     The view factory.
        /// </summary>
        private readonly ITypeFactory<IToolView> viewFactory;

        /// <summary>
        ///     The _views.
        /// </summary>
        private readonly StringKeyDictionary<IToolView> toolViews = new StringKeyDictionary<IToolView>();

        #endregion

        #region Constructors and Destructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="ToolViewStore" /> class.
        /// </summary>
        /// <param name="viewFactory">
        ///     The view factory.
        /// </param>
        /// <param name="dockingAdaptor">
        ///     The docking adaptor.
        /// </param>
        public ToolViewStore(ITypeFactory<IToolView> viewFactory, IDockingAdapter dockingAdaptor)
            : base(typeof(IToolView))
        {
            this.viewFactory = viewFactory;
        }

        #endregion

        #region Public Properties
        
        /// <summary>
        ///     Gets a list of all the tool views.
        /// </summary>
        [Obsolete("Use ToolViewIds and Select by Id", true)]
        public IEnumerable<IToolView> ToolViews
        {
            get
            {
                // Marked obsolete with error set to true, so any use fails to compile.
                return this.toolViews.Select(tv => tv.Value).ToList().AsReadOnly();
            }
        }

        /// <summary>
        /// Gets a list of all the tool view ids.
        /// </summary>
        public IEnumerable<string> ToolViewIds
        {
            get
            {
                // A snapshot copy, so callers can loop over ids while GetToolView writes to the
                // dictionary without a collection-modified error.
                return this.toolViews.Keys.ToList().AsReadOnly();
            }
        }

        #endregion
        #region Public Methods and Operators

        /// <summary>
        ///     The get view.
        /// </summary>
        /// <param name="viewId">
        ///     The view Id.
        /// </param>
        /// <returns>
        ///     The <see cref="IToolView" />.
        /// </returns>
        public IToolView GetToolView(string viewId)
        {
            IToolView view = null;
            // A null entry means the id is registered but no view has been created yet. Unknown
            // ids also go to the factory.
            if (!this.toolViews.TryGetValue(viewId, out view) || view == null)
            {
                try
                {
                    view = this.viewFactory.GetById(viewId);
                    // The created view is cached, so later calls return the same instance.
                    this.toolViews[viewId] = view;
                }
                catch (Exception ex)
                {
                    // Exceptions that RequiresThrow flags are rethrown; all others are logged and
                    // turned into a null result.
                    if (ex.RequiresThrow())
                    {
                        throw;
                    }

                    TraceLogger.WriteLine(
                        "Error getting tool view {0} from the view factory:\r\n\n{1}", 
                        viewId, 
                        ex);
                    // The entry stays null or absent, so the next call tries the factory again.
                    return null;
                }
            }

            return view;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Called when the tool view extensions have loaded
        /// </summary>
        /// <param name="extension">
        /// The extension.
        /// </param>
        protected override void DoProcess(Extension extension)
        {
            extension.AssertNotNull(nameof(extension));

            // Registration is queued on the UI dispatcher, so the id may not be in ToolViewIds
            // until the dispatcher runs it.
            Application.Current.Dispatcher.BeginInvoke(
                () =>
                    {
                        try
                        {
                            var toolViewType = extension.ExtensionId;
                            // Only the id is registered here; the view is built on first
                            // GetToolView.
                            this.toolViews[toolViewType] = null;
                        }
                        catch (Exception e)
                        {
                            LoadPluginValidationProvider.AddMessage(
                                extension.SourcePlugin.PluginId,
                                ValidationMessageType.Error,
                                ValidationMessageCode.DefaultMessageCode,
                                "Could not load tool view with ID=" + extension.ExtensionId,
                                e);
                        }
                    });
        }

        /// <summary>
        /// Called when the tool view extensions have been removed
        /// </summary>
        /// <param name="extension">
        /// The extension.
        /// </param>
        /// <returns>
        /// True when the extension is removed
        /// </returns>
        protected override bool DoRemoveExtension(Extension extension)
        {
            IToolView toolViewSharpType;
            if (this.toolViews.TryGetValue(extension.ExtensionId, out toolViewSharpType) )
            {
                // Only ids whose view has not been created can be removed. Once a view exists, or
                // the id is unknown, this returns false.
                if (toolViewSharpType == null)
                {
                    this.toolViews.Remove(extension.ExtensionId);
                    return true;
                }
            }

            return false;
        }
        #endregion


    }
}
