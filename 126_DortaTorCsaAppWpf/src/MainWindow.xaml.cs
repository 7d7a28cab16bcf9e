namespace DortaTor.Csa.App.Wpf
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;
    using DortaTor.Csa.App.Diagnostics.Profiling;
    using DortaTor.Csa.App.Plugins;
    using DortaTor.Csa.App.Wpf.ViewModels;
    using DortaTor.Csa.Dialogs;
    using DortaTor.Csa.Events;
    using DortaTor.Csa.Evaluation;
    using DortaTor.Csa.Evaluation.UI.Views;
    using DortaTor.Csa.Hardware.UI;
    using DortaTor.Csa.Logging;
    using DortaTor.Csa.Plugins;
    using DortaTor.Csa.Transactions;
    using DortaTor.Csa.UI;
    using DortaTor.Csa.UI.Enumerations;
    using DortaTor.Csa.UI.Management;
    using DortaTor.Csa.UI.Transactions;
    using DortaTor.Csa.UI.Views;
    using DortaTor.Csa.Validation;
    using StringExtensions = Csa.StringExtensions;

    /// <summary>
    /// Interaction logic for MainWindow.xaml, the main shell window for the application.
    /// </summary>
    public partial class MainWindow : IShell, IDisposable
    {
        /// <summary>
        /// The copyright prefix.
        /// </summary>
        private const string CopyrightPrefix = "Copyright © ";

        /// <summary>
        /// The start time.
        /// </summary>
        private readonly DateTime startTime;

        /// <summary>
        /// The message box service.
        /// </summary>
        private IMessageBoxService messageBoxService;

        /// <summary>
        /// The <seealso cref="MainWindowViewModel"/>.
        /// </summary>
        private MainWindowViewModel viewModel;

        /// <summary>
        /// The <seealso cref="UserSettings"/>.
        /// </summary>
        private UserSettings userSettings;

        /// <summary>
        /// The USB attachment notifier.
        /// </summary>
        private UsbAttachmentNotifier usbNotifier;

        /// <summary>
        /// The docking adapter.
        /// </summary>
        private IDockingAdapter dockingAdapter;

        /// <summary>
        /// The hardware monitor tool view.
        /// </summary>
        private IToolView hardwareMonitor;

        /// <summary>
        /// The disposed state.
        /// </summary>
        private bool disposed;

        #region Product Information Method(s)
        /// <summary>
        /// Gets the product name, which by default is set to the current assembly product name (at runtime, typically CSA Advanced Console Engine).
        /// </summary>
        /// <value>
        /// The product name.
        /// </value>
        public static string ProductName
        {
            get
            {
                return AssemblyExtensions.EntryAssemblyProductName;
            }
        }

        /// <summary>
        /// Gets the product version.
        /// </summary>
        /// <value>
        /// The product version.
        /// </value>
        public static string ProductVersion
        {
            get
            {
                return RuntimeEnvironment.CurrentApplicationVersion.ToString();
            }
        }

        /// <summary>
        /// Gets the product name and version string.
        /// </summary>
        /// <value>
        /// The product name and version.
        /// </value>
        public static string ProductNameAndVersion
        {
            get
            {
                // Developer Note:  Change format description value to change what displays in AboutAceTextBox of the AboutWindow
                return ProductName + " " + ProductVersion;
            }
        }

        /// <summary>
        /// Gets the product copyright.
        /// </summary>
        /// <value>
        /// The product copyright.
        /// </value>
        public static string ProductCopyright
        {
            // Developer Note:  Change format description value to change what displays in AboutAceTextBox of the AboutWindow
            get { return CopyrightPrefix + System.DateTime.Now.Year.ToString() + " by DortaTor, Inc."; }
        }

        /// <summary>
        /// Gets the product credits for use in the About dialog box.
        /// </summary>
        /// <value>
        /// The about acetext.
        /// </value>
        public static string AboutAceText
        {
            // Developer Note:  Change format description value to change what displays in AboutAceTextBox of the AboutWindow
            get { return ProductNameAndVersion + Environment.NewLine + ProductCopyright + Environment.NewLine; }
        }

        /// <summary>
        /// Gets the product credits for use in the Telerik portion About dialog box.
        /// </summary>
        /// <value>
        /// The about telerik text.
        /// </value>
        public static string AboutTelerikText
        {
            get
            {
                return @"CSA Advanced Console Engine"
                       + Environment.NewLine
                       + CopyrightPrefix + System.DateTime.Now.Year.ToString() + @" by DortaTor, Inc."
                       + Environment.NewLine
                       + Environment.NewLine
                       + "Uses Telerik's UI for WPF v2015 R2 SP1 of 12/3/2015"
                       + Environment.NewLine
                       + "Copyright (C) 2002 - 2016 Telerik EAD"
                       + Environment.NewLine
                       + "The following tools, components and utilities were used to help build the "
                       + ProductName
                       + ":"
                       + Environment.NewLine
                       + Environment.NewLine
                       + "Microsoft Windows, Visual Studio, SQL Server, SQL Server Management Studio"
                       + Environment.NewLine
                       + ".NET Framework including WPF and Entity Framework, Microsoft MSDN Subscription"
                       + Environment.NewLine
                       + "Resharper, Code Contracts, FxCop, DotTrace and other productivity tools provided by JetBrains, Inc."
                       + Environment.NewLine
                       + "SourceOffSite configuration and source control by SourceGear"
                       + Environment.NewLine
                       + "Atlassian Bamboo, Fisheye and JIRA collaboration, continuous integration and issue and defect tracking tools"
                       + Environment.NewLine
                       + "TestCase Generator by LDRA Limited                                              "
                       + Environment.NewLine
                       + "Telerik UI for WPF                                                              "
                       + Environment.NewLine
                       + "Castle Windsor                                                                  "
                       + Environment.NewLine
                       + "HighDPI Library for Windows Forms                                               "
                       + Environment.NewLine
                       + "Hex Editor Utility                                                              "
                       + Environment.NewLine
                       + "CLAP (Command Line Argument Parser) Library                                     "
                       + Environment.NewLine
                       + "log4net                                                                         "
                       + Environment.NewLine
                       + "Prism (Layout management), Microsoft prism.codeplex.com                         "
                       + Environment.NewLine
                       + "Evaluation Boards courtesy of the respective DortaTor Product Lines       "
                       + Environment.NewLine
                       + "Information Courtesy of Component Control LLC, www.componentcontrol.net        "
                       + Environment.NewLine
                       + "                                                                                "
                       + Environment.NewLine;
            }
        }

        /// <summary>
        /// Gets the about SciChart text.
        /// </summary>
        /// <value>
        /// The about SciChart text.
        /// </value>
        public static string AboutSciChartText
        {
            get
            {
                return @"By using this software you agree with Beta Software License Agreement. Read User Guide for more details."
                       + Environment.NewLine
                       + Environment.NewLine
                       + "Copyright © 2011 - "
                       + System.DateTime.Now.Year.ToString()
                       + " SciChart® Ltd, www.SciChart.com"
                       + Environment.NewLine
                       + "Copyright © 2015 Ivan Marek, www.docking.example           "
                       + Environment.NewLine
                       + "CastleCore code derived from Castle.Core source code"    
                       + Environment.NewLine
                       + "Castle Windsor Dependency Injection (C) Lars Berg, Copyright 2004 - 2014"
                       + Environment.NewLine
                       + "Digital Filter utilities from Digital Mental Health, LLC."
                       + Environment.NewLine
                       + "General viewing code from Tom Reyes and Nina Holt, Copyright 2015 - 2017 DortaTor."
                       + Environment.NewLine
                       + "DSP utilities from Dr. Paul Weber, Copyright 2017 DortaTor."
                       + Environment.NewLine;
            }
        }

        /// <summary>
        /// Gets the product credits for use in the Measurement Studio portion About dialog box.
        /// </summary>
        /// <value>
        /// The about measurement studio text.
        /// </value>
        public static string AboutMeasurementStudioText
        {
            get
            {
                return
                    "By using this software you agree with the license agreement in the /LICENSES/LICENSE directory. Read User Guide for more details. "
                    + Environment.NewLine
                    + Environment.NewLine
                    +
                    "Current Version: 2013 SP1 of 12/12/2013 Copyright © 1992 - "
                    + System.DateTime.Now.Year.ToString()
                    + " National Instruments Corporation"
                    + " National Instruments and NI are trademarks of National Instruments."
                    + " Other product and company names mentioned herein are trademarks or trade names of their respective companies."
                    + Environment.NewLine
                    + Environment.NewLine
                    +
                    "The following tools, components and utilities were used to help build the Measurement Studio portion of the "
                    + ProductName
                    + ":"
                    + Environment.NewLine
                    + Environment.NewLine
                    +
                    "Microsoft Windows, Visual Studio, SQL Server, SQL Server Management Studio, Internet Information Services, Team Foundation Server"
                    + Environment.NewLine
                    + ".NET Framework including WPF, MVC, MVVM, ADO.NET and LINQ, Microsoft MSDN Subscription"
                    + Environment.NewLine
                    +
                    "Resharper, Code Contracts, FxCop and other productivity tools provided by JetBrains, Inc."
                    + Environment.NewLine
                    + "SourceOffSite configuration and source control by SourceGear"
                    + Environment.NewLine
                    +
                    "Atlassian JIRA collaboration and issue and defect tracking tools as well as Crucible code review tools"
                    + Environment.NewLine;
            }
        }
        #endregion

        #region IShell Implementation
        /// <summary>
        /// Gets the docking adapter.
        /// </summary>
        /// <value>
        /// The docking adapter.
        /// </value>
        public IDockingAdapter DockingAdapter
        {
            get
            {
                return this.dockingAdapter;
            }

            private set
            {
                this.dockingAdapter = value;
                // The adapter's DataContent becomes the main content area, so value must not be
                // null.
                this.MainContentControl.Content = value.DataContent;
            }
        }

        /// <summary>
        /// Gets the hardware monitor tool view.
        /// </summary>
        /// <value>
        /// The hardware monitor.
        /// </value>
        public IToolView HardwareMonitor
        {
            get
            {
                return this.hardwareMonitor;
            }

            private set
            {
                this.hardwareMonitor = value;
                // The status bar shows the hardware monitor view itself, and null empties it.
                this.StatusBarContent.Content = this.hardwareMonitor;
            }
        }
        #endregion

        #region IDisposable Implementation
        /// <inheritdoc />
        public void Dispose()
        {
            this.Dispose(true);
            // After an explicit Dispose, the finalizer is skipped.
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        ///
        /// <param name="disposing"> true to release both managed and unmanaged resources; false to release only unmanaged resources. </param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && !this.disposed)
            {
                // The flag is set before any cleanup so that a second Dispose does nothing. A call
                // with disposing false never touches managed state.
                this.disposed = true;
                LoadPluginValidationProvider.ValidationMessageLogged -= this.OnValidationMessageLogged;
                this.dockingAdapter.TabAdded -= this.OnTabAdded;
                this.dockingAdapter.TabClosed -= this.OnTabClosed;
                this.viewModel = null;
                this.userSettings = null;

                if (this.usbNotifier != null)
                {
                    // The listener is cleared before the reference is dropped so that the notifier
                    // no longer calls back into this window.
                    this.usbNotifier.Listener = null;
                    this.usbNotifier = null;
                }

                this.dockingAdapter = null;
                this.hardwareMonitor = null;
            }
        }
        #endregion

        #region Window Overrides
        /// <inheritdoc />
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // The view model may cancel closing. On cancel, settings are not saved, event handlers
            // stay attached and base.OnClosing is not called, so the window keeps working.
            this.viewModel.NotifyClosing(e);

            if (e.Cancel)
            {
                return;
            }

            // Settings are saved only for a close that goes ahead, and before the docking and
            // window handlers are removed.
            this.userSettings.Save();
            this.dockingAdapter.RemoveEventHandlers();
            this.RemoveEventHandlers();
            base.OnClosing(e);
        }
        #endregion

        /// <summary>
        /// Handles a logged validation message.
        /// </summary>
        /// <param name="sender"> The "sender" argument. First argument of the event. </param>
        /// <param name="e"> The "e" argument. Second argument of the event. </param>
        private void OnValidationMessageLogged(object sender, EventArgs<ValidationMessage> e)
        {
            // The check is queued on the window's dispatcher at Normal priority instead of running
            // inline. The handler then unsubscribes itself, so only the first logged message
            // triggers it, and later messages are seen through IsEmpty when the queued call runs.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(this.ShowValidationMessagesIfAny));
            LoadPluginValidationProvider.ValidationMessageLogged -= this.OnValidationMessageLogged;
        }

        /// <summary>
        /// Shows the validation message tool view when validation messages exist.
        /// </summary>
        private void ShowValidationMessagesIfAny()
        {
            // The tool view opens only when at least one validation message is stored; with none,
            // nothing changes.
            if (!LoadPluginValidationProvider.IsEmpty)
            {
                this.ShowToolView(AcePaths.ValidationMessageToolName);
            }
        }

        /// <summary>
        /// Handles the initialization of the window.
        /// </summary>
        /// <param name="sender"> The sender. </param>
        /// <param name="e"> The event arguments. </param>
        private void OnWindowInitialized(object sender, System.EventArgs e)
        {
            Action action = this.AttachUsbListener;
            // ContextIdle runs below the Loaded, Render and Background priorities, so the listener
            // is attached and the startup time logged only after the window has loaded and
            // rendered.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, action);
        }

        /// <summary>
        /// Attaches this window as the listener of the USB attachment notifier.
        /// </summary>
        private void AttachUsbListener()
        {
            bool completed = false;
            // The finally block logs the startup time and restores the cursor even if attaching
            // the listener throws, and the exception still propagates afterwards.
            try
            {
                this.usbNotifier.Listener = this;
            }
            finally
            {
                this.OnStartupCompleted(ref completed);
            }
        }

        /// <summary>
        /// Logs the startup time once startup has completed.
        /// </summary>
        /// <param name="completed">
        /// Whether startup was already reported.
        /// </param>
        private void OnStartupCompleted(ref bool completed)
        {
            if (!completed)
            {
                TraceLogger.WriteLine(
                    string.Format(
                        "Analysis Studio loaded in {0} seconds.", (System.DateTime.Now.Subtract(this.startTime).TotalSeconds)));
                this.Cursor = System.Windows.Input.Cursors.Arrow;
            }

            // Setting the flag through ref lets callers that share one variable report startup
            // only once; a second call with the same variable logs nothing.
            completed = true;
        }

        private void AddViewMenuItem(string header, string viewId)
        {
            var menuItem =
                new System.Windows.Controls.MenuItem
                {
                    Header = header, IsCheckable = true, Tag = viewId
                };
            // Items added here share OnViewToolClick with the toolbar buttons. Their Tag carries
            // the view id that OnTabAdded and OnTabClosed match against.
            menuItem.Click += this.OnViewToolClick;

            this.ViewMenu.Items.Add(menuItem);
        }

        /// <summary>
        /// Shows or hides a tool view for the View menu items and the tool buttons.
        /// </summary>
        /// <param name="sender"> First "sender" argument from the event. </param>
        /// <param name="e"> Second "e" argument from the event. </param>
        private void OnViewToolClick(object sender, System.Windows.RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            // For a checkable MenuItem, WPF flips IsChecked before raising Click, so IsChecked
            // already holds the new state: checked means show the view, unchecked means hide it.
            // Tag holds the view id set in AddViewMenuItem.
            if (menuItem != null && menuItem.IsChecked)
            {
                this.ShowToolView((string)menuItem.Tag);
            }
            else if (menuItem != null && !menuItem.IsChecked)
            {
                var hideToolTabTransaction = TransactionManager.TransactionBroker.Create<HideToolTabTransaction>();
                hideToolTabTransaction.Command.Execute((string)menuItem.Tag);
            }

            var radButton = sender as Telerik.Windows.Controls.RadButton;
            if (radButton != null)
            {
                // The view id is built from the button's x:Name, so the names in MainWindow.xaml
                // (validation, registerdebugger, macrorecorder) must match the end of a tool view
                // id. Renaming a button changes which view opens, and a button without a Click
                // handler, like remotingconsole, never reaches here.
                this.ShowToolView(AcePaths.ToolViewPrefix + radButton.Name);
            }
        }

        /// <summary>
        /// Shows the tool view with the given identifier.
        /// </summary>
        /// <param name="viewId"> The tool view identifier. </param>
        private void ShowToolView(string viewId)
        {
            // Macro views and any unlisted view dock at the bottom, while validation messages and
            // the register debugger dock at the top.
            var tabDockPosition = viewId == AcePaths.MacroToolView
                ? TabDockPosition.Bottom
                : viewId == AcePaths.ValidationMessageToolName
                    ? TabDockPosition.Top
                    : (viewId == AcePaths.RegisterDebuggerToolView ? TabDockPosition.Top : TabDockPosition.Bottom);

            var showToolTabTransaction = TransactionManager.TransactionBroker.Create<ShowToolTabTransaction>();
            showToolTabTransaction.ViewId = viewId;
            // The transaction takes the position as the enum member name, for example "Top" or
            // "Bottom".
            showToolTabTransaction.Position = Enum.GetName(typeof(TabDockPosition), tabDockPosition);
            showToolTabTransaction.Command.Execute(null);
        }

        /// <summary>
        /// Handles the File menu -> "Exit"
        /// </summary>
        /// <param name="sender"> First "sender" argument from the event. </param>
        /// <param name="e"> Second "e" argument from the event. </param>
        private void OnExitClick(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Shows the About dialog box.
        /// </summary>
        /// <param name="sender"> The sender. </param>
        /// <param name="e"> The event arguments. </param>
        private void OnAboutClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // The nested initializers set Text on text boxes that the AboutWindow already holds;
            // the dialog is modal.
            var aboutBox = new AboutWindow
            {
                Title = "About " + ProductName,
                AboutAceTextBox = { Text = AboutAceText },
                AboutTelerikTextBox = { Text = AboutTelerikText },
                AboutSciChartTextBox = { Text = AboutSciChartText },
                AboutMeasurementStudioTextBox = { Text = AboutMeasurementStudioText }
            };

            aboutBox.ShowDialog();
        }

        /// <summary>
        /// Handles the Help menu -> "Release Notes"
        /// </summary>
        /// <param name="sender"> First "sender" argument from the event. </param>
        /// <param name="e"> Second "e" argument from the event. </param>
        private void OnReleaseNotesClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // The file is looked up next to the executable, not in the working directory.
            var releaseNotesPath = Path.Combine(
                ApplicationDataPathSettings.ExecutableFolderPath, UIStrings.ReleaseNotesFileName);
            try
            {
                var releaseNotes = new FileViewer(
                    "Release_Notes",
                    releaseNotesPath,
                    FileViewerFileFormat.Text,
                    false);
                // Topmost and Activate bring the viewer to the front before ShowDialog, which
                // blocks until the user closes it. The success line is therefore logged only after
                // the viewer closes.
                releaseNotes.Topmost = true;
                releaseNotes.Activate();
                releaseNotes.Focus();
                releaseNotes.ShowDialog();

                TraceLogger.WriteLine("Successfully opened Release Notes at: " + releaseNotesPath);
            }
            catch
            {
                // Every exception from creating or showing the viewer lands here. It is logged
                // with the path before the user is told.
                TraceLogger.WriteLine("Failed to open Release Notes at: " + releaseNotesPath);
                this.messageBoxService.Show(
                    "The Release Notes could not be opened. The Release Notes file might be in use by another process.",
                    "File Open Error",
                    Csa.Dialogs.MessageBoxButton.OK,
                    Csa.Dialogs.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Hides the overflow area of the toolbars in the "ButtonToolbar" panel.
        /// </summary>
        /// <param name="sender"> First "sender" argument from the event. </param>
        /// <param name="e"> Second "e" argument from the event. </param>
        private void OnToolBarPanelLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            foreach (var toolBar in
                (sender as System.Windows.Controls.Primitives.ToolBarPanel).Children.OfType<System.Windows.Controls.ToolBar>())
            {
                // "OverflowGrid" is looked up by name in the ToolBar's template, which is applied
                // by the time Loaded fires. A template without that part yields null, and that
                // toolbar keeps its overflow area.
                var overflowGridObject = toolBar.Template.FindName("OverflowGrid", toolBar) as FrameworkElement;

                if (overflowGridObject != null)
                {
                    overflowGridObject.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Handles the addition of a tab.
        /// </summary>
        /// <param name="sender"> The sender. </param>
        /// <param name="e"> The event arguments. </param>
        private void OnTabAdded(
                    object sender, 
                    EventArgs<ITab<ITabView>> e)
        {
            // Given the incoming new tab, determine if the new tab is a ToolViewTab of a type to be shown on the View menu.
            // If so, find the view menu item and position it to be held down to indicate that a tool view is open.
            var toolView = e != null && e.Data != null ? e.Data.View as IToolView : null;
            if (toolView != null)
            {
                foreach (var viewMenuItem in this.ViewMenu.Items)
                {
                    var toolViewMenuItem = viewMenuItem as MenuItem;
                    if (toolViewMenuItem != null && (string)toolViewMenuItem.Tag == toolView.ViewId)
                    {
                        // Setting IsChecked from code does not raise Click, so syncing the menu
                        // here never loops back into OnViewToolClick. Every item whose Tag matches
                        // is checked, not only the first.
                        toolViewMenuItem.IsChecked = true;
                    }
                }
            }
        }

        /// <summary>
        /// Handles the close of a tab.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        private void OnTabClosed(
            object sender, DortaTor.Csa.UI.Management.TabClosedEventArgs e)
        {
            if (!e.IsToolViewTab)
            {
                return;
            }

            foreach (var viewMenuItem in this.ViewMenu.Items)
            {
                var toolViewMenuItem = viewMenuItem as MenuItem;
                if (toolViewMenuItem != null && (string)toolViewMenuItem.Tag == e.ViewId)
                {
                    // As in OnTabAdded, unchecking from code raises no Click, so no hide
                    // transaction is issued for a tab that is already closed.
                    toolViewMenuItem.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Executes when the window "Loaded" event is fired.
        /// </summary>
        /// <param name="sender"> First "sender" argument from the event. </param>
        /// <param name="e"> Second "e" argument from the event. </param>
        private void OnWindowLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            var args = Environment.GetCommandLineArgs();
            // Index 0 of the args is the executable path. "KEEP" anywhere on the command line, in
            // any case, skips restoring the saved user layout.
            if (!args.Any(arg => arg.Equals("KEEP", StringComparison.OrdinalIgnoreCase)))
            {
                // Restore user setting
                this.userSettings.RestoreUISettings();
            }

            this.viewModel.Navigation.ShowStartViewCommand.Execute(null);
            // Validation messages already stored by this point open their tool view here, without
            // waiting for OnValidationMessageLogged.
            this.ShowValidationMessagesIfAny();

            // Only the first argument that starts with "StudioTitle:" and has text after it is
            // used, so a bare "StudioTitle:" is ignored. For "StudioTitle:Bench A" the title
            // becomes "Bench A", keeping the casing of the text after the prefix.
            var title = args.Where(arg => StringExtensions.StartsWithOrdinal(arg, "StudioTitle:", true) && arg.Length > "StudioTitle:".Length)
                .FirstOrDefault();
            if (title != null)
            {
                this.Title =
                    new string(title.Skip("StudioTitle:".Length).ToArray());
            }

            // Skip(1) leaves out the executable path. Every "@" is removed from each remaining
            // argument, so "@run.mac" becomes "run.mac", and the argument is treated as a macro
            // file when it ends in "mac" in any case.
            foreach (var s1 in args.Skip(1))
            {
                var s = s1.Replace("@", string.Empty);
                if (s.EndsWith("mac", StringComparison.OrdinalIgnoreCase))
                {
                    // A name with no backslash is taken relative to the current working directory,
                    // so "run.mac" becomes "<current directory>\run.mac"; anything containing a
                    // backslash is used as given.
                    s = s.IndexOf('\\') >= 0 ? s : Path.Combine(Environment.CurrentDirectory, s);
                    // Invoke at Background priority from the UI thread waits until the dispatcher
                    // has run all pending work queued at higher priority, such as layout and
                    // rendering. Earlier views therefore settle before the macro tool is opened,
                    // and the 1 ms sleep is only the body of that queued item.
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (System.Action)(() => { System.Threading.Thread.Sleep(1); }));
                    var showToolTabTransaction = TransactionManager.TransactionBroker.Create<ShowToolTabTransaction>();
                    // Here the view id is passed as the command parameter, whereas ShowToolView
                    // sets ViewId and Position on the transaction.
                    showToolTabTransaction.Command.Execute(AcePaths.MacroToolView);
                    var macroView = this.viewModel.ToolViewStore.GetToolView(AcePaths.MacroToolView) as MacroToolView;
                    // If the macro tool view cannot be found, the remaining arguments are not
                    // processed.
                    if (macroView is null)
                    {
                        break;
                    }

                    var t = macroView.PlayMacroFile(s);
                    // Macro files play in command-line order, and the first one that reports
                    // failure stops the rest.
                    if (!t)
                    {
                        return;
                    }
                }
            }
        }
    }
}
