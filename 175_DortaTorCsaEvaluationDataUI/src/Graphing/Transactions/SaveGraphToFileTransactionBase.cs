using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Evaluation.Data.UI.ViewModels;
using DortaTor.Csa.Evaluation.Data.UI.Views;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Management;

using System;
using System.IO;
using System.Linq;
using System.Windows.Controls;

namespace DortaTor.Csa.Evaluation.Data.UI.Graphing.Transactions
{
    /// <summary>
    ///     Base Transaction that allows saving a current chart to a file.
    /// </summary>
    public class SaveGraphToFileTransactionBase : Transaction, IContextAware
    {
        /// <summary>
        /// Held weakly so the transaction does not keep the context node alive. Context returns
        /// null once the node has been collected.
        /// </summary>
        private WeakReference context = new WeakReference(null);
        private readonly ViewStore viewStore;
        private readonly ObjectStore store;
        private readonly IContentViewFactory contentFactory;
        private string contextPath;
        private string filePath = string.Empty;

        /// <summary>
        /// Create an instance of <see cref="SaveGraphToFileTransactionBase"/>.
        /// </summary>
        /// <param name="store">The store of evaluation objects.</param>
        /// <param name="viewStore">The store of plugin views.</param>
        /// <param name="contentFactory">The factory to use to create content views given a work view</param>
        public SaveGraphToFileTransactionBase(ObjectStore store, ViewStore viewStore, IContentViewFactory contentFactory)
        {
            this.store = store;
            this.viewStore = viewStore;
            this.contentFactory = contentFactory;
        }

        /// <inheritdoc/>
        public IObjectNode Context
        {
            get
            {
                return this.context.Target as IObjectNode;
            }
            set
            {
                this.context.Target = value;
                if (value != null)
                {
                    // Setting Context to null leaves the previously stored path in place.
                    contextPath = value.GetPath();
                }
            }
        }

        /// <summary>
        /// Gets/sets the path of the file to save the chart to.
        /// </summary>
        [TransactionProperties(IsScriptable = true, HelpText = "Sets the chart image file path.")]
        public string FilePath
        {
            get
            {
                return this.filePath;
            }
            set
            {
                // Only null is rejected; an empty path is accepted here.
                ExceptionHelpers.AssertParameterNotNull(value, "value", "File path must not be null if you want to save the chart as an image.");
                this.filePath = value;
            }
        }

        /// <summary>
        /// The main transaction logic, saves the graph to the file path.
        /// </summary>
        protected override void DoInvoke()
        {
            AnalysisViewModel analysisVM = ResolveAnalysisViewModel();

            // Checking the analysis vm
            if (analysisVM == null)
            {
                throw new NotSupportedException("The analysis context could not be resolved, ensure you are calling PrintGraph from the Analysis View in ACE.");
            }
            // Either multi-chart mode is refused, so only a single shown chart can be saved.
            if (analysisVM.IsMultiMode || analysisVM.IsSingleAnalysisMultiMode)
            {
                throw new InvalidOperationException("Invalid operation, saving multiple charts is not currently supported from the remote client.");
            }

            // On failure, a new IOException is built with a prefixed message and the original
            // exception as its inner exception.
            ExceptionExtensions.ThrowOnError<IOException>(() => SaveImage(analysisVM.SelectedView, this.filePath), ex => new IOException("Error occurred saving session: " + ex.Message, ex));
            // Reports an error when the export returns without having written the file.
            if (!File.Exists(this.filePath))
            {
                throw new FileNotFoundException("Operation UnSuccessfull, Failed to export graph to " + this.filePath);
            }
        }

        /// <inheritdoc />
        protected override void InitializeClone(Transaction clone)
        {
            // The clone gets its own WeakReference to the same node, so changing Context on the
            // clone leaves this instance untouched.
            base.InitializeClone(clone);
            ((SaveGraphToFileTransactionBase)clone).context = new WeakReference(this.context.Target);
        }

        /// <summary>
        /// Saves an image of the chart.
        /// </summary>
        /// <param name="analysis">The target chart.</param>
        /// <param name="filePath">The path for the saved image.</param>
        protected virtual void SaveImage(DataSetViewModelBase analysis, string filePath)
        {
        }

        /// <summary>
        /// Find the AnalysisViewModel for the current analysis node.
        /// </summary>
        private AnalysisViewModel ResolveAnalysisViewModel()
        {
            ObjectView view;
            IObjectNode target = this.Context;

            try
            {
                // Get the view we want to use from the ObjectViewFactory
                var views = this.viewStore.CurrentViews.Where(v => v.ObjectNode is DataAnalysisNode && (v.WorkView as IUIElementProvider).UIElement != null);
                view = views.FirstOrDefault(v => ReferenceEquals(v.ObjectNode, target)) ?? views.First();
            }
            catch (Exception ex)
            {
                throw new NullReferenceException("Could not find a DataAnalysisNode in the current collection of views. This transaction will only work on a plug-in with a resolvable DataAnalysisNode.", ex);
            }

            // Get the AnalysisViewModel
            return ((((ContentControl)((IUIElementProvider)view.WorkView).UIElement).FindName("MainContentControl") as ContentControl).Content
                        as AnalysisMainView).DataContext as AnalysisViewModel;
        }
    }
}
