/*
 * Supplies the main navigation commands: Start, System, Vector Generator, and chip and memory map
 * side by side. Three navigate-to-path transactions drive the first three. The Start target is
 * fixed to the object store root and is shared with the toolbar view model. The System and Vector
 * Generator targets are refreshed whenever the system or the vector generator changes. Opening the
 * vector generator first creates a session if none is active. The System command logs a usage
 * metric and creates a new session when no system is loaded.
 */
using System;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Usage;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Sessions;
using DortaTor.Csa.Sessions.Transactions;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Controls;
using DortaTor.Csa.UI.Transactions;
using DortaTor.Csa.UI.ViewModels;
using DortaTor.Csa.VectorGenerator.Interfaces;
using System.Windows.Input;
using DortaTor.Csa.App.Profiling.Metrics;

namespace DortaTor.Csa.App.UI.ViewModels
{
    public sealed class NavigationViewModel : ViewModelBase
    {
        #region Private Fields

        private readonly IEvalSystemManager evalSystemManager;
        private readonly IVectorGeneratorManager vectorGeneratorManager;
        private readonly ISessionManager sessionManager;
        /// <summary>
        /// Run by OpenVectorGenerator when no session is active.
        /// </summary>
        private readonly CreateNewSessionTransaction createNewSessionTransaction;
        private readonly NavigateToPathTransaction showStartViewTransaction;
        private readonly NavigateToPathTransaction showSystemViewTransaction;
        private readonly NavigateToPathTransaction showVectorGeneratorViewTransaction;
        private readonly NavigationToolbarViewModel navigationToolbarViewModel;
        private readonly Command showSystemViewCommand;

        #endregion

        #region Constructor

        public NavigationViewModel(NavigationToolbarViewModel navigationToolbarViewModel, ObjectStore objectStore,
            IEvalSystemManager evalSystemManager, ITransactionBroker transactionBroker, IVectorGeneratorManager vectorGeneratorManager,
            ISessionManager sessionManager)
        {
            this.navigationToolbarViewModel = navigationToolbarViewModel;

            this.evalSystemManager = evalSystemManager;
            this.vectorGeneratorManager = vectorGeneratorManager;
            this.sessionManager = sessionManager;

            createNewSessionTransaction = transactionBroker.Create<CreateNewSessionTransaction>();
            // A custom command rather than the transaction's own command, so that usage is logged
            // and a missing system is handled before navigating.
            showSystemViewCommand = new Command(o => true, o => ShowAndLogSystemView());

            // The cast requires the broker to return a NavigateToPathTransaction for
            // "navigate.topath"; anything else throws InvalidCastException here.
            this.showSystemViewTransaction = (NavigateToPathTransaction)transactionBroker.Create<Transaction>("navigate.topath");
            this.showVectorGeneratorViewTransaction = (NavigateToPathTransaction)transactionBroker.Create<Transaction>("navigate.topath");
            this.showStartViewTransaction = (NavigateToPathTransaction)transactionBroker.Create<Transaction>("navigate.topath");
            // Start always targets the root node and is enabled unconditionally, unlike the other
            // two, whose contexts follow the loaded system and generator.
            this.showStartViewTransaction.Context = objectStore.RootNode;
            this.showStartViewTransaction.Command.IsEnabled = true;
            // Handed to the toolbar view model through its internal setter.
            this.navigationToolbarViewModel.ShowStartViewTransaction = this.showStartViewTransaction;

            ShowVectorGeneratorViewCommand = new Command(o => true, o => OpenVectorGenerator());

            // Runs once before the change events are subscribed, so both contexts match the state
            // at construction.
            RefreshNavigationTransactions();
            this.evalSystemManager.SystemChanged += EvalSystemManagerSystemChanged;
            this.vectorGeneratorManager.VectorGeneratorChanged += VectorGeneratorChanged;
        }

        #endregion

        #region Private Members

        private void OpenVectorGenerator()
        {
            // Creates a session first so the vector generator view opens inside one; the view
            // transaction runs in either case.
            if (!this.sessionManager.HasActiveSession())
            {
                this.createNewSessionTransaction.Command.Execute(null);
            }

            this.showVectorGeneratorViewTransaction.Command.Execute(null);
        }

        private void EvalSystemManagerSystemChanged(object sender, EventArgs e)
        {
            RefreshNavigationTransactions();
        }

        private void VectorGeneratorChanged(object sender, EventArgs e)
        {
            RefreshNavigationTransactions();
        }

        /// <summary>
        /// Contexts are reset to null when nothing is loaded, so a navigation cannot target an
        /// unloaded system or generator.
        /// </summary>
        private void RefreshNavigationTransactions()
        {
            // Set up the navigation for the currently loaded target
            if (this.evalSystemManager.HasSystem)
            {
                this.showSystemViewTransaction.Context = this.evalSystemManager.System;
            }
            else
            {
                this.showSystemViewTransaction.Context = null;
            }

            // Set up the navigation for the currently loaded target
            if (this.vectorGeneratorManager.HasVectorGenerator)
            {
                this.showVectorGeneratorViewTransaction.Context = this.vectorGeneratorManager.VectorGenerator;
            }
            else
            {
                this.showVectorGeneratorViewTransaction.Context = null;
            }
        }

        private void ShowAndLogSystemView()
        {
            // The metric is logged on every click, before any session creation or navigation.
            UsageLogger.LogUsage(new ToolUsageMetric("toolbarSystemView"));
            if (!evalSystemManager.HasSystem)
            {
                // Creates a fresh transaction and runs it through TransactionManager, not the
                // createNewSessionTransaction field used by OpenVectorGenerator.
                TransactionManager.ExecuteTransaction(TransactionManager.TransactionBroker.Create<CreateNewSessionTransaction>());
            }
            this.showSystemViewTransaction.Command.Execute(null);            
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Returns the NavigationToolbarViewModel which facilitates the navigation toolbar and its breadcrumbs
        /// </summary>
        public NavigationToolbarViewModel NavigationToolbarViewModel
        {
            get
            {
                return navigationToolbarViewModel;
            }
        }

        public ICommand ShowStartViewCommand
        {
            // Exposes the transaction's command directly, so its enabled state is the one set in
            // the constructor.
            get { return showStartViewTransaction.Command; }
        }


        public ICommand ShowSystemViewCommand
        {
            get { return showSystemViewCommand; }
        }

        public ICommand ShowVectorGeneratorViewCommand { get; }

        public ICommand ShowChipAndMMSideBySideCommand
        {
            // Its enabled state is managed by the toolbar view model, which turns it on only for
            // memory-map nodes.
            get { return navigationToolbarViewModel.ShowChipAndMemoryMapSideBySide.Command; }
        }

        #endregion
    }
}
