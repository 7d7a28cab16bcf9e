/*
 * Code-behind for a register debugger panel that owns its RegisterDebugViewModel and shows it only
 * when the context resolves to a memory-map device. The Context setter accepts a device or a node
 * whose parent is one. It switches between the placeholder and the main grid and copies the view
 * model's selected register into the search box. The dropdown arrow, search text and focus
 * handlers forward to the view model and refill the search box suggestions from its SearchText.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DortaTor.Csa.Evaluation.UI.ViewModels;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.UI.Management;
using DortaTor.Csa.UI.Rad.Behaviors;
using IDisposable = System.IDisposable;

namespace DortaTor.Csa.Evaluation.UI.Views
{
    
    public sealed partial class RegisterDebugView : IToolView
    {
        public const string ViewName = "Register Debugger";
        public const string ViewIdentifier = "tool.registerdebugger";
        private readonly RegisterDebugViewModel registerDebugViewModel = new RegisterDebugViewModel();

        #region Constructor

        public RegisterDebugView()
        {
            InitializeComponent();
            DataContext = registerDebugViewModel;
            SelectedRegisterTextbox.FilteringBehavior = new EmptyTextFilteringBehaviour();
        }

        #endregion

        #region Properties

        public IObjectNode Context
        {
            get { return registerDebugViewModel.Context; }

            set
            {
                // Tries the value itself, then its parent; a null value, or neither being a
                // device, gives null, which clears the view model context and shows the no-chip
                // message.
                var memoryMapDevice = value as Evaluation.MemoryMap.IMemoryMapDevice ?? (value?.Parent) as Evaluation.MemoryMap.IMemoryMapDevice;
                registerDebugViewModel.Context = memoryMapDevice as IObjectNode;
                NoChipSelected.Visibility = memoryMapDevice == null ? Visibility.Visible : Visibility.Collapsed;
                // Hidden rather than Collapsed, so the grid keeps its layout space while the
                // placeholder shows.
                DebugViewMainGrid.Visibility = memoryMapDevice == null ? Visibility.Hidden : Visibility.Visible;
                SelectedRegisterTextbox.SearchText = registerDebugViewModel.SelectedRegister;
            }
        }

        #endregion

        public string Header
        {
            get { return ViewName; }
        }

        public string ViewId
        {
            get { return ViewIdentifier; }
        }

        public void Open()
        {
        }

        public void Close()
        {
        }

        #region Event Handlers

        public void Dispose()
        {
            registerDebugViewModel.Dispose();
        }

        private void AddressDropdownButtonOnClick(object sender, MouseButtonEventArgs e)
        {
            registerDebugViewModel.OnArrowClicked();
            SelectedRegisterTextbox.Focus();
            // Calls the search-text handler directly so the suggestion list refreshes right after
            // the arrow click, without waiting for the text to change.
            this.SelectedRegisterTextboxOnSearchTextChanged(sender, e);
        }

        private void SelectedRegisterTextboxOnSearchTextChanged(object sender, EventArgs e)
        {
            var viewModel = this.DataContext as RegisterDebugViewModel;
            // Reads the view model through DataContext rather than the field; if DataContext holds
            // another type, Populate receives null.
            this.SelectedRegisterTextbox.Populate(viewModel?.SearchText);

        }

        private void SelectedRegisterTextboxOnLostFocus(object sender, RoutedEventArgs e)
        {
            registerDebugViewModel.OnLostFocs();
        }

        #endregion
       
    }
}
