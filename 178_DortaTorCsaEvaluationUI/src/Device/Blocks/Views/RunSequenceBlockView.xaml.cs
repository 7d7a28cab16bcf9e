/*
 * Attaches an error indicator to a run-sequence block when its grid loads, and removes it when the
 * grid unloads, so each load starts with a fresh indicator. The grid's DataContext supplies the
 * sequence block, and the grid's first Button is the element the balloon points at.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DortaTor.Csa.Evaluation.UI.Controls;
using DortaTor.Csa.Evaluation.UI.Extensions;
using DortaTor.Csa.UI.Controls;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks.Views
{
    /// <summary>
    /// Interaction logic for RunSequenceBlockView.xaml
    /// </summary>
    public partial class RunSequenceBlockView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RunSequenceBlockView"/> class.
        /// </summary>
        public RunSequenceBlockView()
        {
            InitializeComponent();
        }

        private void OnRunSequenceBlockLoaded(object sender, RoutedEventArgs e)
        {
            var grid = sender as Grid;
            var viewModel = grid?.DataContext as RunSequenceBlock;
            var parentContainer = grid?.Children.OfType<Button>().FirstOrDefault();
            // Gallery blocks get no indicator, and the check for an existing indicator keeps
            // repeated Loaded events from adding a second one.
            if (grid is not null && viewModel is not null && parentContainer is not null && viewModel.IsGalleryBlock is false
                && grid.Children.OfType<TransactionCommandErrorIndicator>().Any() is false)
            {
                // Without a transaction there is nothing to report on, so a fixed
                // unsupported-sequence message is shown instead.
                if (viewModel.DeviceSequenceTransaction == null)
                {
                    grid.Children.AddErrorIndicator($"Sequence \"{viewModel.SequenceName}\" is not supported", parentContainer, BalloonPlacement.TopRight, true);
                }
                else
                {
                    grid.Children.AddErrorIndicator(viewModel.DeviceSequenceTransaction, parentContainer, BalloonPlacement.TopRight);
                }
            }
        }

        private void OnRunSequenceBlockUnLoaded(object sender, RoutedEventArgs e)
        {
            var grid = sender as Grid;
            grid?.Children.RemoveErrorIndicators();
        }
    }
}
