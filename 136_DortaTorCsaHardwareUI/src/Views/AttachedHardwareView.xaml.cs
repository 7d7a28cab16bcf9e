/*
 * Code-behind for the hardware picker, which shows tile lists and grid lists of attached and
 * virtual hardware over an AttachedHardwareViewModel. Mouse and selection events from the XAML
 * controls are turned into view-model commands, such as auto-installing a plugin, adding the
 * selected hardware, manual add and refresh. Selection changes push the combined selection of both
 * lists into SelectedHardwareItems. When the view model reports a change to SearchedDevice, the
 * list grid runs its text search.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DortaTor.Csa.Hardware.UI.ViewModels;
using DortaTor.Csa.Logging;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using static DortaTor.Csa.CommonExtensions;
using static DortaTor.Csa.StringExtensions;

namespace DortaTor.Csa.Hardware.UI.Views
{
    /// <summary>
    /// Interaction logic for AttachedHardwareView.xaml
    /// </summary>
    public sealed partial class AttachedHardwareView
    {
        private readonly AttachedHardwareViewModel viewmodel;
        /// <summary>
        /// Telerik's routed search-by-text command, executed with the list grid as target so that
        /// grid filters on the searched text.
        /// </summary>
        private static readonly RoutedUICommand SearchCommand = RadGridViewCommands.SearchByText;

        public AttachedHardwareView(AttachedHardwareViewModel viewmodel)
        {
            ValidationExtensions.AssertNotNull(viewmodel, nameof(viewmodel));

            InitializeComponent();

            // The field and DataContext are set before subscribing, so ViewmodelPropertyChanged
            // can rely on the field.
            DataContext = this.viewmodel = viewmodel;
            this.viewmodel.PropertyChanged += ViewmodelPropertyChanged;
        }

        private async void TileItemDoubleClickAsync(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var content = (sender as ListBoxItem).Content;

                // Only real hardware tiles go on; non-hardware content and refresh tiles stop
                // here.
                if (!(content is AttachedHardwareItem hwItem) || content is RefreshAttachedHardwareItem)
                {
                    return;
                }

                if (hwItem.MatchedHardwareIds)
                {
                    var oldMessage = hwItem.WorkingStateContent;
                    hwItem.WorkingStateContent = "Installing Plugin...";
                    hwItem.IsWorkingState = true;
                    // The install command runs off the UI thread while the tile shows a working
                    // state. The continuation first restores that state, then rethrows any fault
                    // of the install task, so the awaited task fails and the catch below logs it.
                    await Task.Run(() =>
                            {
                                viewmodel.AutoInstallPluginCommand.Execute(hwItem.MatchedId);
                            })
                            .ContinueWith(t =>
                            {
                                hwItem.IsWorkingState = false;
                                hwItem.WorkingStateContent = oldMessage;
                                t.GetAwaiter().GetResult();
                            });
                    return;
                }

                // Adding happens only when exactly one item is selected across both tile lists: 1
                // + 0 adds, 1 + 1 does nothing.
                if ((AttachedHardwareList.SelectedItems.Count + VirtualHardwareTileGrid.SelectedItems.Count) == 1)
                {
                    viewmodel.AddAttachedHardwareCommand.Execute(null);
                }
            }
            catch (Exception ex)
            {
                TraceLogger.WriteLine($"Error occurred while adding hardware: {ex}");
            }
        }

        private void ListItemDoubleClick(object sender, MouseButtonEventArgs e)
        {
            (e.OriginalSource as FrameworkElement).RunIfNotNull(o =>
            {
                GridViewCell cell = o.ParentOfType<GridViewCell>();
                GridViewRow row = o.ParentOfType<GridViewRow>();

                // Double-clicks that did not start inside a grid cell or row are ignored.
                if (cell == null && row == null)
                {
                    return;
                }

                // As with tiles, the add command needs exactly one selected item across the two
                // lists.
                if ((AttachedHardwareList.SelectedItems.Count +
                        VirtualHardwareListGrid.SelectedItems.Count) == 1)
                {
                    viewmodel.AddAttachedHardwareCommand.Execute(null);
                }
            });
        }

        private void TileSelectedHardwareItemsChanged(object sender, SelectionChangedEventArgs e)
        {
            // The two selections are concatenated lazily, so the view model gets one sequence
            // covering both tile lists.
            var selected = AttachedHardwareList.SelectedItems.OfType<AttachedHardwareItem>()
                .Concat(VirtualHardwareTileGrid.SelectedItems.OfType<AttachedHardwareItem>());
            viewmodel.SelectedHardwareItems = selected;
        }

        private void ListSelectedHardwareItemsChanged(object sender, SelectionChangeEventArgs e)
        {
            AttachedHardwareList.SelectedItems.Clear();
            var selected = AttachedHardwareList.SelectedItems.OfType<AttachedHardwareItem>()
                .Concat(VirtualHardwareListGrid.SelectedItems.OfType<AttachedHardwareItem>());
            viewmodel.SelectedHardwareItems = selected;
        }

        private void TileSubsystemClicked(object sender, MouseButtonEventArgs e)
        {
            if (sender == null || viewmodel == null)
            {
                return;
            }

            var source = sender as ListBoxItem;
            var item = source?.Content as AttachedHardwareItem;
            if (source == null || item == null)
            {
                return;
            }

            if (item.IsManuallyAddSystem)
            {
                viewmodel.ManualAddBoardCommand.Execute(null);
                return;
            }

            if (item.IsRefreshAttachedHardware)
            {
                viewmodel.RefreshHardwareCommand.Execute(null);
                return;
            }

            // With left Ctrl held, both tile selections are cleared and only the clicked tile
            // stays selected.
            if (Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                AttachedHardwareList.SelectedIndex = -1;
                VirtualHardwareTileGrid.SelectedIndex = -1;
                source.IsSelected = true;
            }
        }

        private void ListSubsystemClicked(object sender, MouseButtonEventArgs e)
        {
            var source = sender as ListBoxItem;
            // In list mode this single-selection reset happens when left Ctrl is not held.
            if (source != null && !Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                AttachedHardwareList.SelectedIndex = -1;
                VirtualHardwareListGrid.SelectedItem = null;
                source.IsSelected = true;
            }
        }

        private void ViewmodelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.EqualsOrdinal(nameof(viewmodel.SearchedDevice), true))
            {
                // The searched text is the command parameter.
                SearchCommand.Execute(viewmodel.SearchedDevice, VirtualHardwareListGrid);
            }
        }
    }
}
