namespace DortaTor.Csa.App.Wpf
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Threading;
    using DortaTor.Csa.App.UI.Views;
    using DortaTor.Csa.App.Wpf.ViewModels;
    using DortaTor.Csa.Hardware.UI;
    using DortaTor.Csa.UI;
    using DortaTor.Csa.UI.Management;

    /// <summary>
    /// The main shell window: a side bar with the tools, start, sessions, plug-ins, help and recent sessions beside
    /// the navigation toolbar and the docking area, and the hardware monitor and status-bar icons below.
    /// </summary>
    public partial class MainWindowSidebar : IShell, IDisposable
    {
        private const string HardwareMonitorViewId = "tool.hardwaremonitor";
        private readonly MainWindowSidebarViewModel viewModel;
        private readonly UserSettings userSettings;
        private UsbAttachmentNotifier usbNotifier;
        private IDockingAdapter dockingAdapter;
        private IToolView hardwareMonitor;
        private bool disposed;

        public MainWindowSidebar(MainWindowSidebarViewModel viewModel, IDockingAdapter dockingAdapter, UserSettings userSettings, UsbAttachmentNotifier usbNotifier,
            NavigationToolbarView navigationToolbar)
        {
            this.InitializeComponent();
            this.viewModel = viewModel;
            this.userSettings = userSettings;
            this.usbNotifier = usbNotifier;
            this.DataContext = viewModel;
            this.NavigationToolbarContent.Content = navigationToolbar;
            this.DockingAdapter = dockingAdapter;
            this.HardwareMonitor = viewModel.ToolViewStore.GetToolView(HardwareMonitorViewId);
            // Keeps the side bar's tool toggles in step with the tool tabs, however they are opened or closed.
            dockingAdapter.TabAdded += this.OnTabAdded;
            dockingAdapter.TabClosed += this.OnTabClosed;
        }

        public IDockingAdapter DockingAdapter
        {
            get => this.dockingAdapter;
            private set
            {
                this.dockingAdapter = value;
                this.MainContentControl.Content = value.DataContent;
            }
        }

        public IToolView HardwareMonitor
        {
            get => this.hardwareMonitor;
            private set
            {
                this.hardwareMonitor = value;
                this.HardwareMonitorContent.Content = value;
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && !this.disposed)
            {
                this.disposed = true;
                this.dockingAdapter.TabAdded -= this.OnTabAdded;
                this.dockingAdapter.TabClosed -= this.OnTabClosed;
                if (this.usbNotifier != null)
                {
                    this.usbNotifier.Listener = null;
                    this.usbNotifier = null;
                }

                this.viewModel.Dispose();
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // The view model may cancel closing (an update download or a session still open).
            this.viewModel.NotifyClosing(e);
            if (e.Cancel)
            {
                return;
            }

            this.userSettings.Save();
            base.OnClosing(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            this.Dispose();
            base.OnClosed(e);
        }

        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            // "KEEP" on the command line skips restoring the saved layout, as in the classic main window.
            if (!Environment.GetCommandLineArgs().Any(arg => arg.Equals("KEEP", StringComparison.OrdinalIgnoreCase)))
            {
                this.userSettings.RestoreUISettings();
            }

            this.viewModel.Navigation.ShowStartViewCommand.Execute(null);
            // The USB listener needs the window handle, so it is attached once the window has rendered.
            this.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() => this.usbNotifier.Listener = this));
        }

        private void OnTabAdded(object sender, EventArgs<ITab<ITabView>> e)
        {
            if (e?.Data?.View is IToolView toolView)
            {
                this.viewModel.UpdateToolViewItemCheckedState(toolView.ViewId, true);
            }
        }

        private void OnTabClosed(object sender, TabClosedEventArgs e)
        {
            if (e.IsToolViewTab)
            {
                this.viewModel.UpdateToolViewItemCheckedState(e.ViewId, false);
            }
        }
    }
}
