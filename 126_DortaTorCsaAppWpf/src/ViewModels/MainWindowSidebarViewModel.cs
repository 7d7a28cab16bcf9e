/*
 * Holds the main window's sidebar state and commands, on top of the base main window view model.
 * Each constructor turns a table of tool display names and view ids into a bindable list of tool
 * items, and wires the help and dataset comparison commands. Both of those create a
 * ShowToolTabTransaction from the transaction broker, set a view id and dock position, and run it.
 * The pinned, open and banner flags raise change notifications only when their value actually
 * changes, and pinning also opens the sidebar. Outside code keeps each item's shown state in sync
 * through UpdateToolViewItemCheckedState, while the core updates and banner commands are built on
 * first access.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DortaTor.Csa.App.UI.ViewModels;
using DortaTor.Csa.App.Wpf.Models;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.PackageManagement.Package;
using DortaTor.Csa.Sessions;
using DortaTor.Csa.UI.Commands;
using DortaTor.Csa.UI.Controls;
using DortaTor.Csa.UI.Management;
using DortaTor.Csa.UI.Transactions;
using DortaTor.Csa.UI.ViewModels;
using DortaTor.Csa.Evaluation.UI.Controls;
using DortaTor.Csa.Transactions;
using Telerik.Windows.Controls;
using ICommand = System.Windows.Input.ICommand;

namespace DortaTor.Csa.App.Wpf.ViewModels
{
    /// <summary>
    /// View-Model for the <see cref="MainWindow"/>.
    /// </summary>
    public sealed class MainWindowSidebarViewModel : MainWindowViewModel
    {
        /// <summary>
        /// Backs IsSideBarPinned; turning it on through the property also sets isSideBarOpen.
        /// </summary>
        private bool isSideBarPinned;
        private bool isSideBarOpen;
        private bool isUpdateBannerDismissed;
        /// <summary>
        /// Stays null until OpenCoreUpdatesCommand is first read, and is then reused for every
        /// later read.
        /// </summary>
        private ICommand? openCoreUpdatesCommand;
        private ICommand? dismissUpdatesBannerCommand;

        // View Id lookup
        private readonly Dictionary<string, string> viewIdLookup = new()
        {
            { "Events", "tool.validation" },
            { "Register Debugger", "tool.registerdebugger" },
            { "FPGA Programmer", "tool.fpgaprogrammertool" },
            { "Firmware Programmer", "tool.firmwareprogrammertool" },
            { "Macro Tools", "tool.macrorecorder" },
            { "System Explorer", "ace.treeview"},
            { "EEPROM Recovery Tool", "Hardware.SdpSupport.EepromRecoveryToolView" },
            { "SDP-K1 Recovery Tool", "Hardware.SdpSupport.SdpK1RecoveryToolView" },
            { "Script Manager", "tool.scriptmanagertool" }
        };

        #region Constructor

        /// <summary>
        /// Initializes the <see cref="MainWindowSidebarViewModel"/>.
        /// </summary>
        public MainWindowSidebarViewModel(NavigationViewModel navigation,
                                          ToolViewStore toolViewStore,
                                          CommandManager commandManager,
                                          ISessionManager sessionManager,
                                          StatusBarIconTray statusBarIconTray,
                                          ProgressIndicatorViewModel progressIndicatorViewModel,
                                          PackageProvider appPackageProvider)
            : base(navigation, toolViewStore, commandManager, sessionManager, statusBarIconTray, progressIndicatorViewModel)
        {
            // Goes through the property rather than the field, so the sidebar is also opened and
            // notifications are raised; the field starts false, so the change check passes.
            IsSideBarPinned = true;

            // The field initializer runs once per instance, so this Add never meets a duplicate
            // key; adding a key already in the table would throw ArgumentException.
            viewIdLookup.Add("Platform API Logger", "tool.platformapiloggertool");

            // Each pair becomes an item of display name, view id and shown = false. The collection
            // is a copy, so later changes to viewIdLookup do not reach it.
            ToolViewIds = new ObservableCollection<ToolViewItem>(viewIdLookup.Select(vid => new ToolViewItem(vid.Key, vid.Value, false)));

            // CanExecute always returns true, so bound buttons are never disabled by these
            // commands.
            OpenDataSetComparisonCommand = new Command(this, o => { return true; }, o => OpenDataSetComparison());
            OpenHelpViewCommand = new Command(this, o => { return true; }, o => OpenHelpView());

            AppPackageProvider = appPackageProvider;
        }

        /// <summary>
        /// Initializes the <see cref="MainWindowSidebarViewModel"/> with an application updater and a message box service.
        /// </summary>
        public MainWindowSidebarViewModel(NavigationViewModel navigation,
                                          ToolViewStore toolViewStore,
                                          CommandManager commandManager,
                                          ISessionManager sessionManager,
                                          StatusBarIconTray statusBarIconTray,
                                          ProgressIndicatorViewModel progressIndicatorViewModel,
                                          ApplicationUpdaterViewModel applicationUpdaterViewModel,
                                          IMessageBoxService messageBox,
                                          PackageProvider appPackageProvider)
            : base(navigation, toolViewStore, commandManager, sessionManager, statusBarIconTray, progressIndicatorViewModel, applicationUpdaterViewModel, messageBox)
        {
            // Repeats the setup of the first constructor step for step; a change to one
            // constructor has to be made in the other too.
            IsSideBarPinned = true;

            viewIdLookup.Add("Platform API Logger", "tool.platformapiloggertool");

            ToolViewIds = new ObservableCollection<ToolViewItem>(viewIdLookup.Select(vid => new ToolViewItem(vid.Key, vid.Value, false)));

            OpenDataSetComparisonCommand = new Command(this, o => { return true; }, o => OpenDataSetComparison());
            OpenHelpViewCommand = new Command(this, o => { return true; }, o => OpenHelpView());

            AppPackageProvider = appPackageProvider;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the app's package provider.
        /// </summary>
        public PackageProvider AppPackageProvider { get; }

        /// <summary>
        /// Gets the open help view <see cref="ICommand"/>.
        /// </summary>
        public ICommand OpenHelpViewCommand { get; }

        /// <summary>
        /// Gets the open dataset comparison <see cref="ICommand"/>.
        /// </summary>
        public ICommand OpenDataSetComparisonCommand { get; }

        /// <summary>
        /// Gets the open core updates <see cref="ICommand"/>.
        /// </summary>
        public ICommand OpenCoreUpdatesCommand => openCoreUpdatesCommand ??= new DelegateCommand(_ =>
        {
            // Here the transaction is checked with TryThrow before ExecuteTransaction runs it,
            // whereas OpenHelpView and OpenDataSetComparison call TryThrow only after running the
            // command.
            OpenCorePluginUpdatesTransaction openCorePluginUpdates = TransactionManager.TransactionBroker.Create<OpenCorePluginUpdatesTransaction>();
            openCorePluginUpdates.TryThrow();
            TransactionManager.ExecuteTransaction(openCorePluginUpdates);
        });

        /// <summary>
        /// Gets the dismiss update banner <see cref="ICommand"/>.
        /// </summary>
        public ICommand DismissUpdatesBannerCommand => dismissUpdatesBannerCommand ??= new DelegateCommand(_ => IsUpdateBannerDismissed = true);

        /// <summary>
        /// Gets or sets whether the side bar is pinned.
        /// </summary>
        public bool IsSideBarPinned
        {
            get => isSideBarPinned;
            set
            {
                // Setting the value it already has raises no notification and does not reopen the
                // sidebar.
                if (isSideBarPinned != value)
                {
                    isSideBarPinned = value;
                    // Only pinning forces the sidebar open; unpinning leaves IsSideBarOpen as it
                    // was. IsSideBarOpen's notification is raised before IsSideBarPinned's.
                    if (isSideBarPinned)
                        IsSideBarOpen = true;

                    OnPropertyChanged(nameof(IsSideBarPinned));
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the update banner is dismissed.
        /// </summary>
        public bool IsUpdateBannerDismissed
        {
            get => isUpdateBannerDismissed;

            set
            {
                // Once DismissUpdatesBannerCommand sets this to true, it stays true unless
                // something sets it back to false.
                if (isUpdateBannerDismissed != value)
                {
                    isUpdateBannerDismissed = value;
                    OnPropertyChanged(nameof(IsUpdateBannerDismissed));
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the side bar is open.
        /// </summary>
        public bool IsSideBarOpen
        {
            get => isSideBarOpen;
            set
            {
                // The equality guard keeps repeated sets, such as pinning while already open, from
                // raising redundant notifications.
                if (isSideBarOpen != value)
                {
                    isSideBarOpen = value;
                    OnPropertyChanged(nameof(IsSideBarOpen));
                }
            }
        }

        /// <summary>
        /// Gets the collection of recent <see cref="ISession"/>s.
        /// </summary>
        public ObservableCollection<ISession> RecentSessions => SessionManager.RecentSessions;

        /// <summary>
        /// Get the <see cref="ToolViewItem"/> List.
        /// </summary>
        public ObservableCollection<ToolViewItem> ToolViewIds { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Update the Checked property state of a <see cref="ToolViewItem"/> that matches the view Id from the ToolViewToggleEvent
        /// </summary>
        /// <param name="viewId">view Id to search for.</param>
        /// <param name="ischecked">new state.</param>
        public void UpdateToolViewItemCheckedState(string viewId, bool ischecked)
        {
            // An exact case-insensitive ordinal match is tried first, and only then a suffix
            // match, taking the first hit in collection order. For example, "treeview" has no
            // exact match but matches "ace.treeview" by suffix, while "ACE.TREEVIEW" matches
            // exactly.
            var toolViewItem = ToolViewIds.FirstOrDefault(tv => tv.ViewId.EqualsOrdinal(viewId, true)) ??
                         ToolViewIds.FirstOrDefault(tv => tv.ViewId.EndsWithOrdinal(viewId, true));

            // A view id with no matching item is ignored without error.
            if (toolViewItem != null)
            {
                toolViewItem.IsToolViewShown = ischecked;
            }
        }
        
        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            // When disposing is false, it returns without calling the base, so base cleanup
            // happens only on explicit disposal.
            if (!disposing)
                return;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Opens the help tool tab docked in the middle; it runs when OpenHelpViewCommand is
        /// executed.
        /// </summary>
        private void OpenHelpView()
        {
            ShowToolTabTransaction showHelpViewTab = TransactionManager.TransactionBroker.Create<ShowToolTabTransaction>();
            // The view id and the dock position are both passed as strings to the tab transaction.
            showHelpViewTab.ViewId = "tool.acehelp";
            // Enum.GetName gives the member name, here "Middle", rather than its numeric value.
            showHelpViewTab.Position = Enum.GetName(typeof(TabDockPosition), TabDockPosition.Middle);

            // The transaction's own command runs with a null parameter, and TryThrow is called
            // only afterwards.
            showHelpViewTab.Command.Execute(null);
            showHelpViewTab.TryThrow();
        }

        private void OpenDataSetComparison()
        {
            // Same sequence as OpenHelpView, with a different view id and dock position.
            ShowToolTabTransaction showDataSetComparisonTab = TransactionManager.TransactionBroker.Create<ShowToolTabTransaction>();
            showDataSetComparisonTab.ViewId = "tool.datasetcomparison";
            // The dock position name here is "ClosableRight".
            showDataSetComparisonTab.Position = Enum.GetName(typeof(TabDockPosition), TabDockPosition.ClosableRight);

            showDataSetComparisonTab.Command.Execute(null);
            showDataSetComparisonTab.TryThrow();
        }

        #endregion
    }
}
