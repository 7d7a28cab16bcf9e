using DortaTor.Csa.Evaluation.UI.Interfaces;
using DortaTor.Csa.Evaluation.UI.ViewModels;

namespace DortaTor.Csa.Evaluation.UI.Views
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    using Telerik.Windows.Controls;

    /// <summary>
    /// Interaction logic for ScriptNodeToolbarView.xaml
    /// </summary>
    public partial class ScriptNodeToolbarView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ScriptNodeToolbarView" /> class.
        /// </summary>
        public ScriptNodeToolbarView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScriptNodeToolbarView" /> class.
        /// </summary>
        /// <param name="viewModel">Provides the model for view</param>
        /// <exception cref="System.ArgumentNullException">Occurs when viewModel is null</exception>
        public ScriptNodeToolbarView(IScriptRunnerViewModel viewModel)
        {
            viewModel.AssertNotNull(nameof(viewModel));
            this.InitializeComponent();
            this.DataContext = viewModel;
        }

        /// <summary>
        /// Triggers GenerateCommand to setup newly selected script language.
        /// </summary>
        private void GenerateLanguageOptionsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only a real user pick is acted on: the IsLoaded check skips selections made while
            // the list is still being built, and the AddedItems check skips the event raised when
            // the selection is cleared below.
            if (sender is ListBox lb && lb.IsLoaded
                                     && this.DataContext is ScriptNodeViewModel viewModel
                                     && e.AddedItems.Count > 0)
            {
                // The item is read before the reset below, because clearing the selection makes
                // SelectedItem null.
                viewModel.GenerateCommand.Execute(lb.SelectedItem);

                // Reset the selection to ensure selection is non-null before calling GenerateCodeCommand.
                // This way the ListView Selection Changed event will be trigger with the same selection when the execute dialog returns.
                // This will occur when the user attempt to add the same script language a second time.
                lb.SelectedItem = null;
            }
        }

        /// <summary>
        /// After selecting a script language option, the drop down needs to collapse.
        /// </summary>
        private void ScriptLanguageOptionsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Any selection change closes the drop down, including one that selects nothing.
            this.SimplifiedScriptRunnerButton.IsOpen = false;
        }

        #region Ribbon Correction
        /// <summary>
        /// We have the ability to specify the quick access Toolbar to not be displayed, but that is different setting than specifying the height of the second row equal to 0.
        /// The only other option, was to update the RibbonView.Template and remove the second RowDefinition.  However that would affect all instances of RibbonView and some
        /// extensibility scenario's may require the quick access toolbar. Just modify value of the TopGrid second row height (See RadRibbonView.Template for details).
        /// </summary>
        private void ScriptNodeRibbonViewLoaded(object sender, RoutedEventArgs e)
        {
            if (sender is RadRibbonView ribbonView)
            {
                // FindName returns null when the current template has no element named TopGrid, so
                // a restyled ribbon is left as it is.
                var templateRoot = (Grid)ribbonView.Template.FindName("TopGrid", ribbonView);
                if (templateRoot != null)
                {
                    // Row index 1 is the second row of TopGrid; this assumes the template gives
                    // that grid at least two rows.
                    templateRoot.RowDefinitions[1].Height = new GridLength(0);
                }
            }
        }
        #endregion
    }
}
