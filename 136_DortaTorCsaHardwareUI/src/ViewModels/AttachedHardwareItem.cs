/*
 * View model for one hardware controller shown as a tile, built around an IController. The main
 * constructor subscribes through the event mediator to the controller's operation state, system
 * info and, when present, busy indicator changes. Each system info change re-derives the component
 * names, the component tooltip and the plugin state, which in turn sets the alert, approval and
 * obsolete properties. Dispose detaches the same handlers through the same mediator and releases a
 * factory-made platform updater. The constructors without a controller leave Controller null, so
 * derived properties fall back to stored fields or defaults.
 */
namespace DortaTor.Csa.Hardware.UI.ViewModels
{
    using DortaTor.Csa.Evaluation;
    using DortaTor.Csa.Evaluation.Boards;
    using DortaTor.Csa.Events;
    using DortaTor.Csa.Exceptions;
    using DortaTor.Csa.Extensions;
    using DortaTor.Csa.Hardware.Enumerations;
    using DortaTor.Csa.Hardware.Exceptions;
    using DortaTor.Csa.Hardware.Extensions;
    using DortaTor.Csa.Hardware.Interfaces;
    using DortaTor.Csa.Hardware.UI.DataConverters;
    using DortaTor.Csa.Logging;
    using DortaTor.Csa.Package;
    using DortaTor.Csa.Plugins;
    using DortaTor.Csa.Security;
    using DortaTor.Csa.Transactions;
    using DortaTor.Csa.UI.Services;
    using DortaTor.Csa.UI.Transactions;
    using DortaTor.Csa.Validation;
    using NuGet.Common;
    using NuGet.Configuration;
    using NuGet.Protocol;
    using NuGet.Protocol.Core.Types;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using Telerik.Windows.Controls;


    using DortaTor.Csa.Factories;

    public class AttachedHardwareItem : DortaTor.Csa.ViewModelBase
    {
        /// <summary>
        /// NuGet v3 service index searched by RemoteHardwareIdPackageMatch for the hardware id of
        /// an unknown board.
        /// </summary>
        private const string PluginHardwareIdFeed = "https://feed.example/F/pluginfeed/api/v3/index.json";

        /// <summary>
        /// One shared converter, used only by RefreshComponentTip to turn a HardwareUsage value
        /// into tooltip text.
        /// </summary>
        private static readonly UsageToStringConverter UsageConverter = new UsageToStringConverter();

        private readonly ITypeFactory<IPlatformUpdaterViewModel> platformUpdaterFactory;

        /// <summary>
        /// Read by IsInErrorState and ErrorStateToolTip only while Controller is null; with a
        /// controller both come from its status instead.
        /// </summary>
        private readonly bool isInErrorState;
        private readonly string errorStateToolTip;

        private string evalComponentNames;
        private string componentTip;
        private bool hasEvalComponentNames;
        private bool isAcquired;
        private int numberOfBoards;
        private ICommand flashLedCommand;
        private ICommand openPluginManagerCommand;
        private bool isVisible;
        /// <summary>
        /// Starts true, so the tooltip built in the constructor carries no mismatch note until
        /// CheckExactMatch reports otherwise.
        /// </summary>
        private bool isExactMatch = true;
        private bool matchedInstalledPlugin;
        private string controllerComponentName;
        private string alertDetails;
        private string alertTitle;
        private ValidationMessageType alertSeverity;
        /// <summary>
        /// When set, RefreshPluginInfo uses this plugin alone and never asks the controller for its
        /// supporting plugins.
        /// </summary>
        private IPlugin blocked;
        private bool isPluginApproved;
        private string evalComponentVersions;
        /// <summary>
        /// Handlers are created and removed through this one instance, keyed by the handler method,
        /// so Dispose must use the same mediator to get back the callbacks that were attached.
        /// </summary>
        private EventMediator mediator = new UISafeEventMediator();
        private IPlugin plugin;
        private bool isPluginObsolete;
        private bool isWorkingState;
        private string workingStateContent = "Loading...";

        // ReSharper disable once RedundantDefaultMemberInitializer
        public IPlatformUpdaterViewModel PlatformUpdater { get; } = new EmptyPlatformUpdaterViewModel();

        /// <summary>
        /// Passes null tile size and spacing, which become "S", and a null factory, which leaves
        /// the empty platform updater in place.
        /// </summary>
        public AttachedHardwareItem(IController controller)
            : this(controller, null, null, null)
        {
        }

        public AttachedHardwareItem(IController controller, string tileSize, string tileSpacing, ITypeFactory<IPlatformUpdaterViewModel> platformUpdatorFactory)
        {
            controller.AssertNotNull(nameof(controller));
            // Null or empty sizes fall back to "S"; any other text is kept as given.
            this.TileSize = string.IsNullOrEmpty(tileSize) ? "S" : tileSize;
            this.TileSpacing = string.IsNullOrEmpty(tileSpacing) ? "S" : tileSpacing;
            
            this.Controller = controller;
            this.IsVisible = true;

            // The mediator wraps the handler, and its CallBack, not the method itself, is what
            // gets attached to the event.
            var operationListener = this.mediator.CreateHandler<OperationEventArgs>(this.HandleOperationStateChanged);

            this.Controller.Status.OperationStateChanged += operationListener.CallBack;

            var systemInfoListener = this.mediator.CreateHandler(this.ControllerSystemInfoChanged);

            this.Controller.SystemInfoChanged += systemInfoListener.CallBack;

            // The busy indicator is optional; the current working flag and message are copied at
            // once so the tile is right before the first ParametersChanged event.
            if ((this.Controller as IControllerResourceProvider)?.TryGetResourceInterface<IControllerBusyIndicatorControl>(out var busyIndicatorControl) == true)
            {
                var busyIndicatorListener = this.mediator.CreateHandler(this.BusyIndicatorPropertyChanged);

                busyIndicatorControl.BusyIndicatorHandle.ParametersChanged += busyIndicatorListener.CallBack;
                this.IsWorkingState = busyIndicatorControl.BusyIndicatorHandle.IsWorking;
                this.WorkingStateContent = busyIndicatorControl.BusyIndicatorHandle.WorkingMessage;
            }

            // Names come first, then the tooltip, which reads isExactMatch (still true here), then
            // plugin info, which with blocked null asks the controller for its supporting plugins.
            this.RefreshComponentNames();
            this.RefreshComponentTip();
            this.RefreshPluginInfo();
            this.platformUpdaterFactory = platformUpdatorFactory;
            // Replaces the initializer's empty updater only when a factory is given; the
            // controller is assigned afterwards in both cases.
            this.PlatformUpdater = this.platformUpdaterFactory == null
                                       ? new EmptyPlatformUpdaterViewModel()
                                       : this.platformUpdaterFactory.GetById("platformUpdaterViewModel");
            this.PlatformUpdater.Controller = this.Controller;
        }


        /// <summary>
        /// With no controller, IsVirtual reads true, AttachmentState reads Attached and
        /// IsInErrorState reads false; plugin info is never refreshed, so no alert is shown.
        /// </summary>
        public AttachedHardwareItem(string tileSize, string tileSpacing)
        { 
            this.TileSize = string.IsNullOrEmpty(tileSize) ? "S" : tileSize;
            this.TileSpacing = string.IsNullOrEmpty(tileSpacing) ? "S" : tileSpacing;
            // This constructor is used for viewmodel's DataContext only, thus this item must always be visible on UI
            this.IsVisible = true;
        }

        /// <summary>
        /// Constructor used by unit tests
        /// </summary>
        /// <param name="errorState"></param>
        /// <param name="errorStateTooltip"></param>
        /// <param name="controllerComponentName"></param>
        /// <param name="evalComponentNames"></param>
        /// <param name="tileSize"></param>
        /// <param name="tileSpacing"></param>
        internal AttachedHardwareItem(bool errorState, string errorStateTooltip, string controllerComponentName, string evalComponentNames, string tileSize, string tileSpacing)
            : this(errorState, errorStateTooltip, controllerComponentName, evalComponentNames, tileSize, tileSpacing, null)
        {
            // Set after the chained constructor, whose RefreshPluginInfo has already left the
            // versions as an empty string because there is no controller.
            this.EvalComponentVersions = "1.0.2345.6789-dev2b3";
        }

        /// <summary>
        /// Constructor used by unit tests
        /// </summary>
        /// <param name="errorState"></param>
        /// <param name="errorStateTooltip"></param>
        /// <param name="controllerComponentName"></param>
        /// <param name="evalComponentNames"></param>
        /// <param name="tileSize"></param>
        /// <param name="tileSpacing"></param>
        /// <param name="blocked"> </param>
        internal AttachedHardwareItem(bool errorState, string errorStateTooltip, string controllerComponentName, string evalComponentNames, string tileSize, string tileSpacing, IPlugin blocked)
        {
            // Builds an item from fixed values instead of a controller; IsInErrorState and
            // ErrorStateToolTip then return the stored errorState and tooltip.
            this.TileSize = string.IsNullOrEmpty(tileSize) ? "S" : tileSize;
            this.TileSpacing = string.IsNullOrEmpty(tileSpacing) ? "S" : tileSpacing;

            this.isInErrorState = errorState;
            this.errorStateToolTip = errorStateTooltip;
            this.ControllerComponentName = controllerComponentName;
            // The field is written directly, so EvalComponentNames raises no change notification
            // here; empty input gets placeholder text and HasEvalComponentNames false.
            if (string.IsNullOrEmpty(evalComponentNames))
            {
                this.evalComponentNames = "No daughterboards detected";
                this.HasEvalComponentNames = false;
            }
            else
            {
                this.evalComponentNames = evalComponentNames;
                this.HasEvalComponentNames = true;
            }

            this.blocked = blocked;
            // With blocked null and no controller, this takes the empty-plugin path: alert title
            // "Not Found" with severity None, and MatchedInstalledPlugin true because IsVirtual is
            // true.
            this.RefreshPluginInfo();
        }

        public ICommand PluginManagerCommand
        {
            get
            {
                // Created once and cached; each execution asks the transaction broker for a new
                // OpenPluginManagerTransaction, calls TryThrow on it, and then passes it to
                // ExecuteTransaction.
                return this.openPluginManagerCommand ?? (this.openPluginManagerCommand = new DelegateCommand(o =>
                {
                    var transaction = (Transaction)TransactionManager.TransactionBroker.Create<OpenPluginManagerTransaction>();

                    transaction.TryThrow();
                    TransactionManager.ExecuteTransaction(transaction);
                }));
            }
        }

        public ICommand FlashLedCommand
        {
            get
            {
                // Created on first read and cached; Dispose clears the cache.
                if (this.flashLedCommand == null)
                {
                    // Can-execute prefers the controller's own IHardwareIdentifyStatusProvider
                    // answer; otherwise the command is enabled only while the controller is
                    // attached.
                    this.flashLedCommand = new DelegateCommand(
                        o =>
                            {
                                try
                                {
                                    // The attachment state is checked again at execution because
                                    // the controller can be unplugged after can-execute was last
                                    // evaluated.
                                    if (this.Controller.AttachmentState == ControllerAttachmentState.Attached)
                                    {
                                      this.Controller.Identify();
                                    }
                                }
                                catch (Exception<HardwareExceptionArgs>)
                                {
                                    //Suppress the exception because controller has been unplugged.
                                }
                                catch (TimeoutException te)
                                {
                                    // A timeout is only traced with the hardware id, so the
                                    // command never throws to the UI for it.
                                    Trace.WriteLine("Error Flashing LED for AttachedHardwareItem {0}:\n\t{1}".FormatCurrent(this.Controller.HardwareId, te.ToString()));
                                }
                            },
                        o => (this.Controller as IHardwareIdentifyStatusProvider)?.CanIdentifyHardware ?? this.Controller.AttachmentState == ControllerAttachmentState.Attached  );
                }

                return this.flashLedCommand;
            }
        }

        public string TileSize { get; }

        public string TileSpacing { get; }

        /// <summary>
        /// Both flags are false here; derived tile types override them.
        /// </summary>
        public virtual bool IsManuallyAddSystem => false;

        public virtual bool IsRefreshAttachedHardware => false;

        public IPlugin Plugin
        {
            get => this.plugin;

            private set 
            {
                // Like most setters here, it raises PropertyChanged only when the value actually
                // changes.
                if (this.plugin != value)
                {
                    this.plugin = value;
                    this.OnPropertyChanged("Plugin");
                }
            }
        }

        public bool IsWorkingState
        {
            get => this.isWorkingState;

            internal set
            {
                if (this.isWorkingState != value)
                {
                    this.isWorkingState = value;

                    this.OnPropertyChanged("IsWorkingState");
                }
            }
        }

        public string WorkingStateContent
        {
            get => this.workingStateContent;
            internal set
            {
                if (this.workingStateContent != value)
                {
                    this.workingStateContent = value;

                    this.OnPropertyChanged("WorkingStateContent");
                }
            }
        }

        public bool MatchedInstalledPlugin
        {
            get => this.matchedInstalledPlugin;

            private set
            {
                if (this.matchedInstalledPlugin != value)
                {
                    this.matchedInstalledPlugin = value;
                    this.OnPropertyChanged("MatchedInstalledPlugin");
                }
            }
        }

        public bool IsVisible
        {
            get => this.isVisible;
            set
            {
                if (this.isVisible != value)
                {
                    this.isVisible = value;
                    this.OnPropertyChanged("IsVisible");
                }
            }
        }

        /// <summary>
        /// With a live controller, both the ErrorOccurred and Canceled operation states count as an
        /// error. Without one, the value passed to the test constructor is used.
        /// </summary>
        public bool IsInErrorState => this.Controller != null ? this.Controller.Status.OperationState == ControllerOperationState.ErrorOccurred || this.Controller.Status.OperationState == ControllerOperationState.Canceled : this.isInErrorState;

        /// <summary>
        /// With a controller this is its current operation message, whether or not an error is
        /// present.
        /// </summary>
        public string ErrorStateToolTip => this.Controller != null ? this.Controller.Status.OperationMessage : this.errorStateToolTip;

        public string ControllerComponentName
        {
            get => this.controllerComponentName;

            private set
            {
                if (this.controllerComponentName != value)
                {
                    this.controllerComponentName = value;
                    this.OnPropertyChanged("ControllerComponentName");
                }
            }
        }

        public string EvalComponentNames
        {
            get => this.evalComponentNames;

            private set
            {
                // Unlike most setters here, this raises PropertyChanged on every assignment, even
                // when the value is unchanged.
                this.evalComponentNames = value;
                this.OnPropertyChanged("EvalComponentNames");
            }
        }

        public string EvalComponentVersions
        {
            get => this.evalComponentVersions;

            private set
            {
                if (this.evalComponentVersions != value)
                {
                    this.evalComponentVersions = value;
                    this.OnPropertyChanged("EvalComponentVersions");
                }
            }
        }

        public bool HasEvalComponentNames
        {
            get => this.hasEvalComponentNames;

            private set
            {
                if (this.hasEvalComponentNames != value)
                {
                    this.hasEvalComponentNames = value;
                    this.OnPropertyChanged("HasEvalComponentNames");
                }
            }
        }

        public string ComponentToolTip
        {
            get => this.componentTip;
            private set
            {
                // Raises PropertyChanged on every assignment, so each RefreshComponentTip call
                // notifies even when the text is the same.
                this.componentTip = value;
                this.OnPropertyChanged("ComponentToolTip");
            }
        }

        public string SubsystemDescription
        {
            get
            {
                try
                {
                    // Builds one "Name: Description" line per component; for example, components A
                    // and B give "A: da\r\nB: db". It is null when there is no controller or no
                    // SystemInfo.
                    var componentInfo = this.Controller?.SystemInfo?.Components.Select(c => c.Info.Name + ": " + c.Info.Description).ToList();

                    return componentInfo == null ? null : string.Join("\r\n", componentInfo);
                }
                catch (InvalidOperationException ex)
                {
                    // An InvalidOperationException while reading components is logged and turned
                    // into null, not thrown to the binding.
                    TraceLogger.WriteLine("Error retrieving subsystem description\n{0}", ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// Only CheckExactMatch changes the field behind this, and it raises the notification
        /// itself.
        /// </summary>
        public bool IsExactMatch => this.isExactMatch;

        /// <summary>
        /// Without a controller the item reports itself as attached.
        /// </summary>
        public ControllerAttachmentState AttachmentState => this.Controller?.AttachmentState ?? ControllerAttachmentState.Attached;

        public bool IsAcquired
        {
            get => this.isAcquired;

            set
            {
                // Raises PropertyChanged on every assignment, even when the value is unchanged.
                this.isAcquired = value;
                this.OnPropertyChanged("IsAcquired");
            }
        }

        public bool IsVirtual
        {
            get
            {
                // No controller counts as virtual, which makes MatchedInstalledPlugin true when no
                // plugins are found.
                if (this.Controller == null)
                {
                    return true;
                }

                try
                {
                    return this.Controller.AttachmentCategory == ControllerAttachmentCategory.Virtual;
                }
                catch (InvalidOperationException)
                {
                    //Object may be disposed because plugin architecture has changed.
                    return true;
                }
            }
        }

        public int NumberOfBoards
        {
            get => this.numberOfBoards;
            private set
            {
                if (this.numberOfBoards != value)
                {
                    this.numberOfBoards = value;
                    this.OnPropertyChanged("NumberOfBoards");
                }
            }
        }
        

        /// <summary>
        /// Needs both a title and a severity other than None; the "Not Found" case sets a title
        /// with severity None, so it shows no alert.
        /// </summary>
        public bool IsAlertAvailable => !string.IsNullOrEmpty(this.AlertTitle) && this.AlertSeverity != ValidationMessageType.None;

        public ValidationMessageType AlertSeverity
        {
            get => this.alertSeverity;
            private set
            {
                if (this.alertSeverity != value)
                {
                    this.alertSeverity = value;
                    // Both title and severity setters also notify IsAlertAvailable, because that
                    // value is derived from them.
                    this.OnPropertyChanged("AlertSeverity");
                    this.OnPropertyChanged("IsAlertAvailable");
                }
            }
        }

        public string AlertTitle
        {
            get => this.alertTitle;
            private set
            {
                if (this.alertTitle != value)
                {
                    this.alertTitle = value;
                    this.OnPropertyChanged("AlertTitle");
                    this.OnPropertyChanged("IsAlertAvailable");
                }
            }
        }

        public string AlertDetails
        {
            get => this.alertDetails;

            private set
            {
                if (this.alertDetails != value)
                {
                    this.alertDetails = value;
                    this.OnPropertyChanged("AlertDetails");
                }
            }
        }

        public string CompatibleHardware
        {
            get
            {
                try
                {
                    // Splits each component's comma-separated compatibility text, trims it, drops
                    // duplicates ignoring case, then removes blanks and "CustomSDP". For example,
                    // "A, B" and "b,CustomSDP" give "A, B".
                    var compatibility = this.Controller.SystemInfo.Components.SelectMany(c => ((IHardwareInfo)c.Info).Compatibility.Split(','))
                                        .Select(id => id.Trim())
                                        .Distinct(StringComparer.InvariantCultureIgnoreCase)
                                        .Where(compat => !string.IsNullOrEmpty(compat) && !compat.EqualsIgnoreCase("CustomSDP"))
                                        .ToList();

                    return string.Join(", ", compatibility);
                }
                catch (ArgumentNullException ex)
                {
                    // An ArgumentNullException during the query is logged, and an empty list is
                    // shown.
                    TraceLogger.WriteLine("Error retrieving compatibility tags\n{0}", ex);

                    return string.Empty;
                }
            }
        }

        public bool IsPluginApproved
        {
            get => this.isPluginApproved;

            private set
            {
                if (this.isPluginApproved != value)
                {
                    this.isPluginApproved = value;
                    this.OnPropertyChanged("IsPluginApproved");
                }
            }
        }

        public bool IsPluginObsolete
        {
            get => this.isPluginObsolete;

            private set
            {
                if (this.isPluginObsolete != value)
                {
                    this.isPluginObsolete = value;
                    this.OnPropertyChanged("IsPluginObsolete");
                }
            }
        }

        /// <summary>
        /// True when any component's Info is a BoardInfo with HasModel; a null controller,
        /// SystemInfo or component list gives false.
        /// </summary>
        public bool HasModel => this.Controller?.SystemInfo?.Components?.Any(c => (c.Info as BoardInfo)?.HasModel ?? false) ?? false;

        /// <summary>
        /// All() is true for an empty component list, so a system with no components counts as a
        /// controller-only board.
        /// </summary>
        public bool IsPluginControllerBoard => this.Controller.SystemInfo.Components.All(
            c => (c.Info as IHardwareInfo)?.Usage == HardwareUsage.Controller);

        public string MatchedId { get; set; }

        public bool MatchedHardwareIds
        {
            get
            {
                // Each read of this getter runs the remote package search again and overwrites
                // MatchedId as a side effect; it returns true when a non-empty description was
                // found.
                var id = this.RemoteHardwareIdPackageMatch((this.Controller.SystemInfo as SimpleEvalSystemInfo).Components.ToList());

                this.MatchedId = id;

                return string.IsNullOrEmpty(id) == false;
            }
        }

        internal IController Controller { get; private set; }

        /// <summary>
        /// Always notifies IsExactMatch, but only the mismatch branch rebuilds the tooltip so that
        /// it gains the "not an exact match" note.
        /// </summary>
        public void CheckExactMatch(IControllerAcquirer ctrlAcq)
        {
            if (ctrlAcq.IsEvalSystemMatch(this.Controller))
            {
                this.isExactMatch = true;
                this.OnPropertyChanged("IsExactMatch");
            }
            else
            {
                this.isExactMatch = false;
                this.OnPropertyChanged("IsExactMatch");
                this.RefreshComponentTip();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The handlers are removed in the same way the constructor added them: RemoveHandler
            // returns the listener whose CallBack was attached, and that callback is detached from
            // the event.
            if (disposing)
            {
                try
                {
                    if (this.Controller != null)
                    {
                        var operationListener = this.mediator.RemoveHandler<OperationEventArgs>(this.HandleOperationStateChanged);
                        this.Controller.Status.OperationStateChanged -= operationListener.CallBack;

                        var systemInfoListener = this.mediator.RemoveHandler(this.ControllerSystemInfoChanged);

                        this.Controller.SystemInfoChanged -= systemInfoListener.CallBack;

                        // The busy indicator resource is looked up again; its handler is detached
                        // only if the controller still provides the interface.
                        if ((this.Controller as IControllerResourceProvider)?.TryGetResourceInterface<IControllerBusyIndicatorControl>(out var busyIndicatorControl) == true)
                        {
                            var busyIndicatorListener = this.mediator.RemoveHandler(this.BusyIndicatorPropertyChanged);

                            busyIndicatorControl.BusyIndicatorHandle.ParametersChanged -= busyIndicatorListener.CallBack;
                        }

                        this.mediator?.Dispose();
                    }

                    // The empty updater was not made by the factory, so only a factory-made
                    // updater is released to it.
                    if (this.platformUpdaterFactory != null && !(this.PlatformUpdater is EmptyPlatformUpdaterViewModel))
                    {
                        this.platformUpdaterFactory.Release(this.PlatformUpdater);
                    }

                }
                finally
                {
                    // Runs even if detaching throws, so the item no longer references the
                    // controller, the cached command or the mediator.
                    this.flashLedCommand = null;
                    this.Controller = null;
                    this.mediator = null;
                }
            }

            // The base Dispose is always called, whether or not disposing is true.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Looks only at the first UnknownBoard; with none it returns an empty string without any
        /// network call.
        /// </summary>
        private string RemoteHardwareIdPackageMatch(List<IEvalComponent> components)
        {
            var unknownBoard = components.OfType<UnknownBoard>().FirstOrDefault();

            if (unknownBoard == null)
            {
                return string.Empty;
            }

            var logger = NullLogger.Instance;

            var source = new NuGet.Configuration.PackageSource(PluginHardwareIdFeed)
            {
                ProtocolVersion = 3
            };

            var repository = Repository.Factory.GetCoreV3(source);
            // Each async call runs on the thread pool and is awaited by blocking on Result, so the
            // caller's thread waits for the network; failures surface as AggregateException.
            var search = Task.Run(() => repository.GetResourceAsync<PackageSearchResource>()).Result;
            // Searches by the board's hardware id with prerelease packages included, from the
            // first result with no upper limit on the count.
            var result = Task.Run(() => search.SearchAsync(unknownBoard.HardwareId, new SearchFilter(true), 0, int.MaxValue, logger, CancellationToken.None)).Result;
            var firstResult = result.FirstOrDefault();

            // Returns the first package's Description, or null when the search finds nothing;
            // MatchedHardwareIds treats both null and empty as no match.
            return firstResult?.Description;
        }

        private void UpdatePluginInfo(IEnumerable<IPlugin> plugins)
        {
            // Only an unsigned or unverified plugin clears this flag; an obsolete plugin changes
            // the alert but still counts as approved.
            bool approved = true;
            // The sequence is enumerated several times below, so a lazy sequence is evaluated
            // again on each pass.
            if (!plugins.Any())
            {
                // No plugins: the versions are cleared, the item counts as matched only if it is
                // virtual, and the "Not Found" text is set with severity None.
                this.EvalComponentVersions = string.Empty;
                this.MatchedInstalledPlugin = this.IsVirtual;
                this.AlertDetails = "Supporting plug-in was not found";
                this.AlertTitle = "Not Found";
                this.AlertSeverity = ValidationMessageType.None;
                this.IsPluginApproved=false;
                this.IsPluginObsolete = false;
                return;
            }

            // Lists every plugin version; for example, plugins 1.2.0 and 2.0.0 give "1.2.0,
            // 2.0.0".
            this.EvalComponentVersions = string.Join(", ", plugins.Select(p => p.SemanticPackageVersion));
            this.MatchedInstalledPlugin = true;

            // Finds the first plugin that has a signing error message, if any.
            var signedPlugin = plugins.Select(p => new{Plugin = p,Msg=PluginSignatureValidator.GetSigningErrorMessage(p)}).FirstOrDefault(p=>!string.IsNullOrEmpty(p.Msg));
            // The plugin with a signing error is preferred for Plugin; otherwise the first plugin
            // is used.
            this.Plugin = signedPlugin?.Plugin??plugins.FirstOrDefault();
            if (!string.IsNullOrEmpty(signedPlugin?.Msg))
            {
                this.AlertDetails = signedPlugin.Msg;
                this.AlertTitle = "Unverified";
                this.AlertSeverity = ValidationMessageType.Warning;
                approved = false;
            }
            else
            {
                this.AlertDetails = null;
                this.AlertTitle = null;
                this.AlertSeverity = ValidationMessageType.None;
            }
            // Runs after the signature check, so an obsolete plugin's Error alert replaces any
            // Unverified warning set just above.
            if (!IsPluginMarkedObsolete())
            {
                this.IsPluginObsolete = false;
            }

            this.IsPluginApproved = approved;
        }

        /// <summary>
        /// Relies on Plugin having just been set by UpdatePluginInfo; when the obsolete tag is
        /// present, it sets the alert and IsPluginObsolete as a side effect.
        /// </summary>
        private bool IsPluginMarkedObsolete()
        {
            if (this.Plugin.PackageTags.HasObsoleteTag)
            {
                this.AlertDetails = "This plug-in is marked as obsolete!";
                this.AlertTitle = "Obsolete";
                this.AlertSeverity = ValidationMessageType.Error;
                this.IsPluginObsolete = true;
            }
            return this.Plugin.PackageTags.HasObsoleteTag;
        }

        private void RefreshPluginInfo()
        {
            // A blocked plugin always takes precedence over whatever the controller reports.
            if (this.blocked != null)
            {
                this.UpdatePluginInfo(new IPlugin[] { this.blocked });

                return;
            }

            // A null controller, or a null result from it, becomes an empty sequence and takes the
            // "Not Found" path.
            var supportingPlugins = this.Controller?.GetSupportingPlugins();
            this.UpdatePluginInfo(supportingPlugins ?? Enumerable.Empty<IPlugin>());
            
        }

        private void RefreshComponentNames()
        {
            bool hasNonControllerDaughterboard = false;
            try
            {
                // If any of these reads fails, the properties already assigned keep their new
                // values and the rest keep their old ones.
                this.ControllerComponentName = this.Controller.ControllerComponentInfo.Name;
                this.EvalComponentNames = this.Controller.GetComponentNames(out hasNonControllerDaughterboard);
                this.HasEvalComponentNames = hasNonControllerDaughterboard;
                this.NumberOfBoards = this.Controller.SystemInfo.Components.Count();
                // SubsystemDescription is computed from the controller, so it is notified here as
                // its source may have changed.
                this.OnPropertyChanged(nameof(this.SubsystemDescription));
            }
            catch (Exception ex) when (ex is InvalidOperationException || ex is NullReferenceException)
            {
                // the controller could have been disposed in between the subsystem change 
                // (in which case this event handler was being removed) and this update.  
                // Ignore it.
                this.HasEvalComponentNames = false;
                // On failure the tile falls back to a single board with no daughterboard names.
                this.NumberOfBoards = 1;
                TraceLogger.WriteLine(
                    "Error while refreshing component name. Controller could be disposed(Plugged out or state changed) or undetected");
            }
        }

        private void RefreshComponentTip()
        {
            // Starts empty, or with the mismatch note; because the note makes the text non-empty,
            // a mismatched system with no daughterboards shows only the note.
            string str = string.Empty;
            if (!this.isExactMatch)
            {
                str = "NOTE: This hardware is not an exact match of the current subsystem.\n\n";
            }

            try
            {
                foreach (var component in this.Controller.SystemInfo.Components)
                {
                    // Components whose Info is not IHardwareInfo, and controller boards, are left
                    // out of the tooltip.
                    var info = component.Info as IHardwareInfo;

                    if (info == null || info.Usage == HardwareUsage.Controller)
                    {
                        continue;
                    }
                    
                    // Called in the IValueConverter style, with no target type or culture and an
                    // empty parameter.
                    object strUsage = UsageConverter.Convert(info.Usage, null, string.Empty, null);
                    // Each board adds a block such as "X:\n\tBoard Type: <usage>\n\tDescription:
                    // <desc>\n\n".
                    str = str + component.Info.Name + ":\n\tBoard Type: " + strUsage.ToString() + "\n\tDescription: " + component.Info.Description + "\n\n";

                }
            }
            catch (InvalidOperationException ex)
            {
                // the controller could have been disposed in between the subsystem change 
                // (in which case this event handler was being removed) and this update.  
                // Ignore it.
                TraceLogger.WriteLine("Error while refreshing component tooltip\n{0}", ex);
            }

            // Text built before an exception is kept; only a fully empty result is replaced by the
            // "no daughter board" message.
            this.ComponentToolTip = !string.IsNullOrEmpty(str) ? str : "No daughter board has been discovered.\n\n";
        }

        /// <summary>
        /// IsInErrorState is always notified, but the tooltip is notified only while in error,
        /// because that is when it is shown.
        /// </summary>
        private void HandleOperationStateChanged(object sender, OperationEventArgs e)
        {
            this.OnPropertyChanged("IsInErrorState");

            if (this.IsInErrorState)
            {
                this.OnPropertyChanged("ErrorStateToolTip");
            }
        }

        private void ControllerSystemInfoChanged(object sender, EventArgs e)
        {
            try
            {
                var eventController = sender as IController;

                // Updates only when the sender is a controller that has SystemInfo; other senders
                // are ignored.
                if (eventController?.SystemInfo != null)
                {
                    this.RefreshComponentNames();
                    this.RefreshComponentTip();
                    this.RefreshPluginInfo();
                    // The refresh may change the operation message, so the tooltip binding is told
                    // to read it again.
                    this.OnPropertyChanged("ErrorStateToolTip");
                }
            }
            catch (InvalidOperationException ex)
            {
                // the controller could have been disposed in between the subsystem change 
                // (in which case this event handler was being removed) and this update.  
                // Ignore it.
                TraceLogger.WriteLine("Error while updating {0}\n{1}", nameof(AttachedHardwareItem), ex);
            }
        }

        private void BusyIndicatorPropertyChanged(object sender, EventArgs args)
        {
            // Only a ControllerBusyIndicatorHandle sender updates the working flag and message;
            // the setters notify only on a change.
            if (sender is ControllerBusyIndicatorHandle indicatorHandle)
            {
                IsWorkingState = indicatorHandle.IsWorking;
                WorkingStateContent = indicatorHandle.WorkingMessage;
            }
        }
    }
}
