/*
 * Code-behind for a tool panel that records and plays macros through a MacroViewModel. The
 * constructor wires the record and play buttons to commands gated by CanRecord and CanPlay. It
 * also keeps the list selection and group box visibility in step with the Macros collection, sorts
 * the list, and hooks the main window's Closing event so modified macros are dealt with before the
 * app closes. Recording runs through RecordButtonClick and RecordOptionOnMouseUp, which set the
 * current macro and subscribe to its command list so the view scrolls while recording. Playback
 * runs through PlayButtonClick and PlayOptionOnMouseUp, and Dispose removes the subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DortaTor.Csa.Evaluation.UI.ViewModels;
using DortaTor.Csa.Events;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Management;
using DortaTor.Csa.UI.Transactions;
using Command = DortaTor.Csa.UI.Controls.Command;

namespace DortaTor.Csa.Evaluation.UI.Views
{
    public partial class MacroToolView : IToolView
    {
        
        public const string ViewName = "Macro Tools";
        public const string ViewIdentifier = "tool.macrorecorder";
        private readonly MacroViewModel viewModel;
        private bool disposed;
        private Window closingWindow;
        private CancelEventHandler closingHandler;

        public MacroToolView(MacroViewModel viewModel)
        {
            InitializeComponent();

            if (viewModel == null)
            {
                throw new ArgumentNullException("viewModel");
            }

            DataContext = this.viewModel = viewModel;
            // Each command reads its enabled state from the view model flag and runs the local
            // click handler, which may open an options popup instead of acting at once.
            RecordButton.Command = new Command(this.viewModel, o => this.viewModel.CanRecord, o => RecordButtonClick());
            PlayButton.Command = new Command(this.viewModel, o => this.viewModel.CanPlay, o => PlayButtonClick());

            // this is to detect when a new Macro is added to the Project Macros list.  We want to be able to select
            // the new macro automatically in the UI to make it easier for the user to use
            // need to detect if 1 or if 0 get rid of the groupbox containing the 2 listviews
            this.viewModel.Macros.CollectionChanged += (sender, args) =>
            {
                // When the last macro is gone, the group box hides and the current macro is
                // cleared so the view no longer points at a removed item.
                if (this.viewModel.Macros.Count < 1)
                {
                    MacrosGroupBox.Visibility = System.Windows.Visibility.Hidden;
                    this.viewModel.CurrentMacro = null;
                    return;
                }

                // On an Add the first added item is selected; on other changes that leave items,
                // such as a removal, the first item of the sorted list view is selected instead.
                object newMacro = args.NewItems != null ? args.NewItems[0] : MacrosListView.Items[0];
                MacrosListView.SelectedItem = newMacro;
                MacrosListView.ScrollIntoView(newMacro);
                // An item that is not a Macro becomes null through the as cast.
                this.viewModel.CurrentMacro = newMacro as Models.Macro;
                MacrosGroupBox.Visibility = System.Windows.Visibility.Visible;
            };

            // sorts the MacroViewModel.Macros collection to sort primarily by Macro Name and secondarily by Macro path
            MacrosListView.Items.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            MacrosListView.Items.SortDescriptions.Add(new SortDescription("Path", ListSortDirection.Ascending));
            closingHandler =
                (sender, args) =>
                {
                    // Deferred query over Macros; it is evaluated only when the window starts
                    // closing.
                    var modifiedMacros = from m in this.viewModel.Macros.OfType<Models.Macro>()
                                         where m.IsModified
                                         select m;

                    // For all modified macros, remove, either answering yes to the "do you want to save prompt", or no,
                    // (which removes the macro permanently)
                    if (modifiedMacros.ToList().Any(macro => !this.viewModel.RemoveMacro(macro)))
                    {
                        args.Cancel = true; // the user chose cancel
                    }
                };
            // The window and the delegate are kept in fields so Dispose can unsubscribe the same
            // handler from the same window.
            closingWindow = Application.Current.MainWindow;
            closingWindow.Closing += closingHandler;
        }

        public string Header
        {
            get { return ViewName; }
        }

        public string ViewId
        {
            get { return ViewIdentifier; }
        }

        public Objects.IObjectNode Context
        {
            get { return viewModel.CurrentMacro; }

            set
            {
                // Values that are not Macros are ignored, leaving the current macro as it was.
                if (value is Models.Macro)
                {
                    viewModel.CurrentMacro = (Models.Macro)value;
                    ShowSubCommandsCheckBox.IsChecked = !viewModel.CurrentMacro.AreSubcommandsHidden;
                }
            }
        }

        public void Open()
        {
        }

        public void Close()
        {
        }

        public bool PlayMacroFile(string macroFilePath)
        {
            return viewModel.PlayMacroFile(macroFilePath);
        }

        #region Event Handlers

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposed flag is set in the finally block, so a second call skips the cleanup even
        /// if the first one threw.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            try
            {
                if (disposing && !disposed)
                {
                    viewModel.Macros.RemoveEventHandlers();
                    if (closingWindow != null)
                    {
                        closingWindow.Closing -= closingHandler;
                    }
                    if (viewModel.CurrentMacro != null)
                    {
                        // Only the current macro's command list is unsubscribed here.
                        viewModel.CurrentMacro.MacroCommands.CollectionChanged -= MacroCommandsOnCollectionChanged;
                    }
                }
            }
            finally
            {
                disposed = true;
            }
        }

        /// <summary>
        /// A double click on a named macro navigates to it through a NavigateToPathTransaction; any
        /// click also selects the macro and makes it current.
        /// </summary>
        private void MacrosListViewItemOnMouseDown(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            var element = sender as FrameworkElement;
            if (element == null)
            {
                return;
            }

            var macro = element.DataContext as Models.Macro;

            if (mouseButtonEventArgs.ClickCount == 2 && !string.IsNullOrEmpty(macro.Name))
            {
                var transaction = TransactionManager.TransactionBroker.Create<NavigateToPathTransaction>();
                transaction.Context = macro;
                transaction.Command.Execute(null);
            }

            MacrosListView.SelectedItem = macro;
            viewModel.CurrentMacro = macro;
        }

        private void MacroCommandsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            // New commands are appended while recording, so scrolling to the bottom keeps the
            // latest one in view.
            if (viewModel.IsRecording)
            {
                MacroCommandsScrollViewer.ScrollToBottom();
            }
        }

        /// <summary>
        /// The first record option carries no macro, meaning start a new one, and the second
        /// carries the current macro; RecordOptionOnMouseUp reads these data contexts to choose
        /// which macro to record into.
        /// </summary>
        private void RecordButtonClick()
        {
            ((ListBoxItem)RecordOptionsList.Items[0]).DataContext = null;
            ((ListBoxItem)RecordOptionsList.Items[1]).DataContext = viewModel.CurrentMacro;

            // Clicking record while the popup is open just closes it.
            if (RecordOptionsPopup.IsOpen)
            {
                RecordOptionsPopup.IsOpen = false;
                return;
            }

            // With no current macro there is nothing to append to, so recording starts on a new
            // macro as if the first option were picked; the null event args are never read.
            if (viewModel.CurrentMacro == null)
            {
                RecordOptionOnMouseUp(RecordOptionsList.Items[0] as ListBoxItem, null);
            }
            else
            {
                RecordOptionsPopup.IsOpen = true;
            }
        }

        private void RecordOptionOnMouseUp(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            var element = sender as ListBoxItem;
            if (element != null)
            {
                if (viewModel.CurrentMacro != null)
                {
                    // The previous macro's scroll subscription is dropped before the current macro
                    // switches.
                    viewModel.CurrentMacro.MacroCommands.CollectionChanged -= MacroCommandsOnCollectionChanged;
                }

                var macro = element.DataContext as Models.Macro;
                if (macro == null)
                {
                    // Example: with "Untitled Macro" and "Untitled Macro_1" present, count is 2
                    // and the new name is "Untitled Macro_2"; with neither present, the name has
                    // no suffix.
                    int count = viewModel.Macros.Count(m => m.Name.StartsWith("Untitled Macro"));

                    macro = new Models.Macro { Name = "Untitled Macro" + (count == 0 ? string.Empty : "_" + count) };
                    viewModel.AddMacro(macro);
                }

                // Checked records nested macros to unlimited depth (int.MaxValue); unchecked or
                // indeterminate records at depth 0.
                viewModel.RecordDepth = ExpandMacrosChkbox.IsChecked.GetValueOrDefault() ? int.MaxValue : 0;
                viewModel.CurrentMacro = macro;
                viewModel.CurrentMacro.MacroCommands.CollectionChanged += MacroCommandsOnCollectionChanged;
                viewModel.IsRecording = true;
            }
            
            RecordOptionsPopup.IsOpen = false;
        }

        private void PlayButtonClick()
        {
            if (PlayOptionsPopup.IsOpen)
            {
                PlayOptionsPopup.IsOpen = false;
                return;
            }

            // With no commands selected there is no choice to offer, so the whole current macro
            // plays at once; otherwise the popup asks whether to play it all or only the
            // selection.
            if (MacroCommandsListView.SelectedItems.Count == 0)
            {
                // IsPlaying brackets the Play call and is cleared once Play returns.
                viewModel.IsPlaying = true;
                viewModel.Play(viewModel.CurrentMacro);
                viewModel.IsPlaying = false;
            }
            else
            {
                PlayOptionsPopup.IsOpen = true;
            }
        }

        private void PlayOptionOnMouseUp(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            PlayOptionsPopup.IsOpen = false;
            viewModel.IsPlaying = true;
            // Index 0 plays the whole macro; any other index plays only the selected commands,
            // filtered to MacroCommand items.
            if (PlayOptionsList.SelectedIndex == 0)
            {
                viewModel.Play(viewModel.CurrentMacro);
            }
            else
            {
                viewModel.Play(viewModel.CurrentMacro, MacroCommandsListView.SelectedItems.OfType<Models.MacroCommand>());
            }

            viewModel.IsPlaying = false;
        }

        #endregion
    }
}
