/*
 * Builds the script runner toolbar from its XAML and binds it to the view model passed in, which
 * is first checked with AssertNotNull.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using DortaTor.Csa.Evaluation.UI.Interfaces;

namespace DortaTor.Csa.Evaluation.UI.Views
{
    /// <summary>
    /// Interaction logic for ScriptRunnerToolbarView.xaml.
    /// </summary>
    public partial class ScriptRunnerToolbarView : UserControl
    {
        public ScriptRunnerToolbarView(IScriptRunnerViewModel viewModel)
        {
            viewModel.AssertNotNull(nameof(viewModel));

            this.InitializeComponent();
            this.DataContext = viewModel;
        }

        /// <summary>
        /// Parameterless constructor leaves DataContext unset, so bindings use an inherited or
        /// later-assigned context.
        /// </summary>
        public ScriptRunnerToolbarView()
        {
            this.InitializeComponent();
        }
    }
}
