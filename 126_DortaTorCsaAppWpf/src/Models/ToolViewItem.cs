/*
 * Toggles one tool view: the checked command reads IsToolViewShown when it runs, so the flag must
 * already hold the new state, and then creates a show or hide transaction through the shared
 * transaction broker. Showing chooses a dock position from the view id and passes it as a string.
 * Hiding passes only the id.
 */
using System.Windows.Input;
using DortaTor.Csa.UI.Controls;
using DortaTor.Csa.UI.Transactions;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Management;
using System;

namespace DortaTor.Csa.App.Wpf.Models
{
    public class ToolViewItem : ViewModelBase
    {
        public ToolViewItem(string viewName, string viewId, bool isVisible)
            : base()
        {
            this.ViewName = viewName;
            this.ViewId = viewId;
            this.IsToolViewShown = isVisible;

            this.ToolViewItemCheckedCommand = new Command( this,
                                                          (param) => true,
                                                          (param) => this.HandleToolViewChecked());         
        }

        private bool isToolViewShown;
        public ICommand ToolViewItemCheckedCommand { get; private set; }
        public string ViewName { get; set; }
        public string ViewId { get; set; }
        public bool IsToolViewShown
        {
            get
            {
                return this.isToolViewShown;
            }
            set
            {
                // Notifies only on a real change, so setting the same value again raises no
                // PropertyChanged.
                if (this.isToolViewShown != value)
                {
                    this.isToolViewShown = value;
                    this.OnPropertyChanged("IsToolViewShown");
                }
            }
        }

        private void HandleToolViewChecked()
        {
            if (this.IsToolViewShown == true)
            {
                this.ShowToolView(this.ViewId);
            }
            else
            {
                this.HideToolView(this.ViewId);
            }
        }

        /// <summary>
        /// Display specified tool view
        /// </summary>
        /// <param name="viewId">View Id</param>
        private void ShowToolView(string viewId)
        {
            // Every id other than the validation and developer log views opens as a document tab;
            // for example, "tool.validation" docks at Bottom.
            TabDockPosition dockPosition = TabDockPosition.Document;
            if (viewId == "tool.validation")
            {
                dockPosition = TabDockPosition.Bottom;
            }

            if (viewId == "tool.developerlog")
            {
                dockPosition = TabDockPosition.Bottom;
            }

            var transaction = TransactionManager.TransactionBroker.Create<ShowToolTabTransaction>();
            transaction.ViewId = viewId;
            // The position goes to the transaction as the enum member's name, for example
            // "Bottom", rather than as the enum value.
            transaction.Position = Enum.GetName(typeof(TabDockPosition), dockPosition);
            transaction.Command.Execute(null);
            transaction.TryThrow();
        }

        private void HideToolView(string viewId)
        {
            var transaction = TransactionManager.TransactionBroker.Create<HideToolTabTransaction>();
            // Unlike the show transaction, the hide transaction receives the view id as the
            // command parameter instead of through a property.
            transaction.Command.Execute(viewId);
            transaction.TryThrow();
        }
    }
}
