using DortaTor.Csa.Events;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.ViewModels;
using DortaTor.Csa.Evaluation.Interfaces;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.MemoryMap.Paged;
using DortaTor.Csa.Evaluation.UI.Interfaces;
using DortaTor.Csa.Evaluation.UI.MemoryMap.Factories;
using DortaTor.Csa.Evaluation.UI.ViewModels;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Settings;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI;
using DortaTor.Csa.UI.Commands;
using DortaTor.Csa.UI.ViewModels;
using DortaTor.Csa.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.UI.Services;

namespace DortaTor.Csa.Evaluation.UI.MemoryMap.ViewModels
{
    /// <summary>
    /// Object to show the MemoryMap defined for a device.
    /// Deals with nested display of the functional map
    /// </summary>
    public class MemoryMapViewModel : MemoryMapElementViewModelBase<IMemoryMap>
    {
        private readonly IMessageBoxService messageBoxService;
        private readonly MemoryMapConfiguration configuration;
        private readonly CommandManager commandManager;
        private readonly List<RegisterMapViewModel> registerMaps;
        private readonly List<FunctionalGroupViewModel> functionalGroups;
        private readonly SelectPageTransaction selectPageTransaction;
        private readonly WriteRegisterTransaction syncWrite;
        private readonly ReadRegisterTransaction syncRead;
        private IDevice parentDevice;
        private DeviceParameterViewModel selectedBitParameter;
        private RegisterViewModel selectedRegister;
        private List<PageGroupViewModel> pageGroups;
        private bool isDirty;
        private bool isMinimized;
        private bool disposed;
        private int maxDataWidth;
        private StringKeyDictionary<bool> columnVisibility = new StringKeyDictionary<bool>();
        private bool registersDisplayed = true;
        private FunctionalGroupViewModel selectedFunctionalGroup;
        private string searchText = string.Empty;
        private List<BitSliceItem> searchResults = new List<BitSliceItem>();
        private BitSliceItem selectedSearchResult;
        private bool nonPagedSelected = true;
        /// <summary>
        /// Initializes a new instance of the <see cref="MemoryMapViewModel"/> class.
        /// </summary>
        public MemoryMapViewModel()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MemoryMapViewModel"/> class.
        /// </summary>
        [Obsolete("An EventMediator should be supplied")]
        public MemoryMapViewModel(IMemoryMap memoryMap)
            : this(memoryMap, new UISafeEventMediator())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MemoryMapViewModel"/> class.
        /// </summary>
        /// <param name="memoryMap">The <see cref="IMemoryMap"/>.</param>
        /// <param name="mediator">EventMediator for UI Safe event handling.</param>
        public MemoryMapViewModel(IMemoryMap memoryMap, EventMediator mediator)
            : base(memoryMap, mediator)
        {
            this.columnVisibility = new StringKeyDictionary<bool>();
            this.registersDisplayed = true;

            // When the element is not an object node, or its parent is not a device, parentDevice
            // stays null and is passed on that way to the parameter factory and the sequences view
            // model.
            var parentNode = this.MemoryMaps as IObjectNode;
            if (parentNode != null)
            {
                parentDevice = parentNode.Parent as IDevice;
            }

            // Parameter view models are built in parallel, but ToList keeps them in source order.
            // The factory is handed this instance while the constructor is still running, so it
            // sees a partly initialized object.
            DeviceParameters = Element.Parameters.AsParallel().Select(bf => CreatePagedViewModel(parentDevice, bf, this)).ToList().AsReadOnly();
            // Only parameters whose view model implements the paged interface become visible, so
            // it can hold fewer entries than DeviceParameters.
            VisibleBitParameters =
                DeviceParameters.OfType<IPagedDeviceParameterViewModel>().ToList();

            registerMaps = new List<RegisterMapViewModel>(memoryMap.RegisterMaps.Count());
            functionalGroups = new List<FunctionalGroupViewModel>(memoryMap.FunctionalGroups.Count());

            Sequences = new DeviceSequencesViewModel(parentDevice);

            this.selectPageTransaction = TransactionManager.TransactionBroker.Create<SelectPageTransaction>();
            this.selectPageTransaction.MemoryMap = memoryMap;
            this.syncWrite = TransactionManager.TransactionBroker.Create<WriteRegisterTransaction>();
            this.syncWrite.MemoryMap = memoryMap;

            this.syncRead = TransactionManager.TransactionBroker.Create<ReadRegisterTransaction>();
            this.syncRead.MemoryMap = memoryMap;

            // Built eagerly here, so PageGroups only rebuilds lazily after Dispose has set the
            // list to null.
            pageGroups = Element.PageGroups.Select(pg => new PageGroupViewModel(pg, Mediator)).ToList();

            foreach (IFunctionalGroup functionalGroup in memoryMap.FunctionalGroups)
            {
                functionalGroups.Add(new FunctionalGroupViewModel(functionalGroup, this, Mediator));
            }
            FunctionalGroups = functionalGroups.AsReadOnly();

            foreach (IRegisterMap registerMap in memoryMap.RegisterMaps)
            {
                registerMaps.Add(new RegisterMapViewModel(registerMap, this, Mediator));
            }
            RegisterMaps = registerMaps.AsReadOnly();

            // A memory map with no registers in any register map gets a maximum data width of zero.
            MaxDataWidth = RegisterMaps.SelectMany(regMap => regMap.Registers).Select(reg => reg.DataWidth).DefaultIfEmpty().Max();

            // Apply and read are allowed only while a register is selected and registers, not
            // bitfields, are displayed. WriteRegister and ReadRegister check the same thing again
            // before acting.
            ApplySelectedRegister = new TransactionCommandViewModel(syncWrite, new Command(this, o => SelectedRegister != null && RegistersDisplayed, o => WriteRegister(SelectedRegister)));
            ReadSelectedRegister = new TransactionCommandViewModel(syncRead, new Command(this, o => SelectedRegister != null && RegistersDisplayed, o => ReadRegister(SelectedRegister)));
            // Export and import are always enabled and are bound to the read transaction.
            ExportRegisters = new TransactionCommandViewModel(syncRead, new Command(this, o => true, o => DoExportRegisters()));

            ImportRegisters = new TransactionCommandViewModel(syncRead, new Command(this, o => true, o => DoImportRegisters()));

            VisibleRegisters = RegisterMaps.SelectMany(map => map.Registers).ToList();
            // Left null when there are no registers, which keeps the apply and read commands
            // disabled.
            SelectedRegister = VisibleRegisters.FirstOrDefault();

            var dirtyProvider = parentDevice as IDirtyStateProvider;
            if (dirtyProvider != null)
            {
                // The handler is removed in Dispose through Mediator.RemoveHandler, so the device
                // does not keep this view model alive afterwards.
                dirtyProvider.IsDirtyChanged += Mediator.CreateHandler(DeviceOnIsDirtyChanged).CallBack;
                // Copied once so the view starts out matching the device; after that only the
                // event updates it.
                this.isDirty = dirtyProvider.IsDirty;
            }

            AnyBitfieldHasFunctionalGroups = this.VisibleBitParameters.Any(b => !string.IsNullOrEmpty(b.FunctionalGroups));
            AnyRegisterHasFunctionalGroups = this.VisibleRegisters.Any(r => !string.IsNullOrEmpty(r.FunctionalGroups));

            // Set so the first read of ColumnVisibility recalculates from the configuration.
            UserPreferencesUpdated = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MemoryMapViewModel"/> class.
        /// </summary>
        /// <param name="memoryMap">The <see cref="IMemoryMap"/>.</param>
        /// <param name="mediator">The mediator.</param>
        /// <param name="messageBoxService">Interface for popup messages.</param>
        public MemoryMapViewModel(IMemoryMap memoryMap, EventMediator mediator, IMessageBoxService messageBoxService)
            : this(memoryMap, mediator)
        {
            // This check runs after the chained constructor has already finished its work.
            messageBoxService.AssertNotNull("messageBoxService");

            this.messageBoxService = messageBoxService;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MemoryMapViewModel"/> class.
        /// </summary>
        /// <param name="memoryMap">The <see cref="IMemoryMap"/>.</param>
        /// <param name="mediator">The mediator.</param>
        /// <param name="messageBoxService">Interface for popup messages.</param>
        /// <param name="configuration">The ui memory map configuration.</param>
        /// <param name="commandManager">The command manager.</param>
        public MemoryMapViewModel(IMemoryMap memoryMap, EventMediator mediator, IMessageBoxService messageBoxService, MemoryMapConfiguration configuration, CommandManager commandManager)
            : this(memoryMap, mediator, messageBoxService)
        {
            this.configuration = configuration;
            this.commandManager = commandManager;

            // Created only by this overload; with the other constructors the command stays null.
            this.EditSettingsCommand = new Command(o => true, o => EditSettings());
        }

        /// <summary>
        /// Gets the memory map being viewed
        /// </summary>
        public IMemoryMap MemoryMaps
        {
            get
            {
                return Element;
            }
        }

        /// <summary>
        /// Gets the SequencesViewModel for the device
        /// </summary>
        public DeviceSequencesViewModel Sequences { get; private set; }

        /// <summary>
        /// Gets the memory map name.
        /// </summary>
        public string MemoryMapName
        {
            get
            {
                return Name;
            }
        }

        /// <summary>
        /// Gets the register maps belong to the memory map.
        /// </summary>
        public IEnumerable<RegisterMapViewModel> RegisterMaps { get; }

        /// <summary>
        /// Gets the device parameters belong to the memory map.
        /// </summary>
        public IList<DeviceParameterViewModel> DeviceParameters { get; private set; }

        /// <summary>
        /// Gets the functional groups belong to the memory map.
        /// </summary>
        public IEnumerable<FunctionalGroupViewModel> FunctionalGroups { get; }

        /// <summary>
        /// Gets the page group belong to the memory map.
        /// </summary>
        public IEnumerable<PageGroupViewModel> PageGroups => this.pageGroups ?? (this.pageGroups = Element.PageGroups.Select(pg => new PageGroupViewModel(pg, Mediator)).ToList());

        /// <summary>
        /// Gets a value indicating whether the memory map has a page group
        /// </summary>
        public bool HasPageGroup => this.PageGroups.Any();

        /// <summary>
        /// Gets the registers that are displayed in the UI
        /// </summary>
        public List<RegisterViewModel> VisibleRegisters { get; private set; }

        /// <summary>
        /// Gets the parameters that are displayed in the UI
        /// </summary>
        public List<IPagedDeviceParameterViewModel> VisibleBitParameters { get; private set; }

        /// <summary>
        /// Gets the register maps ticked in the navigation.
        /// </summary>
        public IEnumerable<RegisterMapViewModel> SelectedRegisterMaps => RegisterMaps.Where(m => m.IsSelected);

        /// <summary>
        /// Gets the page groups ticked in the navigation.
        /// </summary>
        public IEnumerable<PageGroupViewModel> SelectedPageGroups => PageGroups.Where(p => p.IsSelected);

        /// <summary>
        /// Gets or sets whether the registers outside any page group are shown.
        /// </summary>
        public bool NonPagedSelected
        {
            get => this.nonPagedSelected;
            set => this.SetPropertyValue(ref this.nonPagedSelected, value, nameof(NonPagedSelected));
        }

        /// <summary>
        /// Gets or sets the functional group the shown registers are limited to (null for all).
        /// </summary>
        public FunctionalGroupViewModel SelectedFunctionalGroup
        {
            get => this.selectedFunctionalGroup;
            set
            {
                if (this.SetPropertyValue(ref this.selectedFunctionalGroup, value, nameof(SelectedFunctionalGroup)))
                {
                    this.RefreshVisibleRegisters();
                }
            }
        }

        /// <summary>
        /// Gets or sets the text the bit fields of the shown registers are searched for.
        /// </summary>
        public string SearchText
        {
            get => this.searchText;
            set
            {
                if (this.SetPropertyValue(ref this.searchText, value ?? string.Empty, nameof(SearchText)))
                {
                    this.UpdateSearchResults();
                }
            }
        }

        /// <summary>
        /// Gets the bit fields whose name holds the search text.
        /// </summary>
        public IEnumerable<BitSliceItem> SearchResults => this.searchResults;

        /// <summary>
        /// Gets or sets the search result picked; its register becomes the selected one.
        /// </summary>
        public BitSliceItem SelectedSearchResult
        {
            get => this.selectedSearchResult;
            set
            {
                if (this.SetPropertyValue(ref this.selectedSearchResult, value, nameof(SelectedSearchResult)) && value != null)
                {
                    this.SelectedRegister = value.RegisterVM;
                }
            }
        }

        /// <summary>
        /// Shows the registers of the ticked register maps and page groups (and the unpaged ones when
        /// ticked) that belong to the selected functional group.
        /// </summary>
        public void RefreshVisibleRegisters()
        {
            var pageGroups = this.SelectedPageGroups.Select(p => p.Element).ToList();
            var groupRegisters = this.SelectedFunctionalGroup?.Registers.ToList();
            this.VisibleRegisters = this.SelectedRegisterMaps.SelectMany(m => m.Registers)
                .Where(r => r.Element is IPagedRegister paged ? pageGroups.Contains(paged.PageGroup) : this.NonPagedSelected)
                .Where(r => groupRegisters == null || groupRegisters.Contains(r.Element))
                .ToList();
            this.OnPropertyChanged(nameof(VisibleRegisters));

            if (this.SelectedRegister != null && !this.VisibleRegisters.Contains(this.SelectedRegister))
            {
                this.SelectedRegister = this.VisibleRegisters.FirstOrDefault();
            }

            this.UpdateSearchResults();
        }

        /// <summary>
        /// Gets or sets the selected register.
        /// </summary>
        /// <value>
        /// The selected register.
        /// </value>
        public RegisterViewModel SelectedRegister
        {
            get
            {
                return this.selectedRegister;
            }

            set
            {
                this.SetPropertyValue(ref this.selectedRegister, value, "SelectedRegister");
            }
        }

        /// <summary>
        /// Gets or sets the selected bit parameter.
        /// </summary>
        /// <value>
        /// The selected bit parameter.
        /// </value>
        public DeviceParameterViewModel SelectedBitParameter
        {
            get
            {
                return this.selectedBitParameter;
            }

            set
            {
                this.SetPropertyValue(ref this.selectedBitParameter, value, "SelectedBitParameter");
            }
        }

        /// <summary>
        /// Gets a flag to determine whether the memory map is dirty
        /// </summary>
        public bool IsDirty
        {
            get
            {
                return this.isDirty;
            }

            private set
            {
                this.SetPropertyValue(ref this.isDirty, value, "IsDirty");
            }
        }

        /// <summary>
        /// Gets a memory map's control and to determine whether  it is minimized or not.
        /// </summary>
        public bool IsMinimized
        {
            get
            {
                return this.isMinimized;
            }

            set
            {
                this.SetPropertyValue(ref this.isMinimized, value, "IsMinimized");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether registers or bitfields are displayd
        /// Registers should be displayed if there is at least one
        /// </summary>
        public bool RegistersDisplayed
        {
            get
            {
                return this.registersDisplayed;
            }

            set
            {
                this.SetPropertyValue(ref this.registersDisplayed, value, "RegistersDisplayed");
            }
        }

        /// <summary>
        /// Gets the highest register data width
        /// </summary>
        public int MaxDataWidth
        {
            get
            {
                return this.maxDataWidth;
            }

            set
            {
                this.SetPropertyValue(ref this.maxDataWidth, value, "MaxDataWidth");
            }
        }

        /// <summary>
        /// Gets a value indicating whether any register has functional groups
        /// </summary>
        public bool AnyRegisterHasFunctionalGroups { get; }

        /// <summary>
        /// Gets a value indicating whether any bitfield has functional groups
        /// </summary>
        public bool AnyBitfieldHasFunctionalGroups { get; }

        /// <summary>
        /// Gets the column visibility settings.
        /// </summary>
        public StringKeyDictionary<bool> ColumnVisibility
        {
            get
            {
                this.columnVisibility.Clear();
                // Only the first top-level setting is consulted; when there is none, the
                // dictionary comes back empty.
                ConfigurationSetting visibilitySettings = this.configuration?.Settings.Item.FirstOrDefault();
                if (visibilitySettings != null)
                {
                    foreach (ConfigurationSetting visibilitySetting in visibilitySettings.Items)
                    {
                        string columnHeader = visibilitySetting.Items.GetSetting("Column Header").Value;
                        bool isVisible = bool.Parse(visibilitySetting.Items.GetSetting("Enabled").Value);
                        // When two settings name the same column header, only the first one counts
                        // and later duplicates are skipped. A value other than "True" or "False"
                        // makes bool.Parse throw.
                        if (!this.columnVisibility.ContainsKey(columnHeader))
                        {
                            this.columnVisibility.Add(columnHeader, isVisible);
                        }
                    }
                }

                return this.columnVisibility;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the user preferences has been updated
        /// It enables the recaluation of the ColumnVisibility property.
        /// </summary>
        public bool UserPreferencesUpdated { get; set; }

        /// <summary>
        /// Gets the edit settings command.
        /// </summary>
        public Command EditSettingsCommand { get; }

        /// <summary>
        /// Gets the command view model for applying all registers.
        /// </summary>
        public TransactionCommandViewModel ApplyAllRegisters
        {
            get
            {
                return Sequences.ApplyAllRegisters;
            }
        }

        /// <summary>
        /// Gets the read all registers command
        /// </summary>
        public TransactionCommandViewModel ReadAllRegisters
        {
            get
            {
                return Sequences.ReadAllRegisters;
            }
        }

        /// <summary>
        /// Gets the command view model for resetting default values.
        /// </summary>
        public TransactionCommandViewModel ResetDefaultValues
        {
            get
            {
                return Sequences.ResetDefaultValues;
            }
        }

        /// <summary>
        /// Gets the reset device command
        /// </summary>
        public TransactionCommandViewModel ResetDevice
        {
            get
            {
                return Sequences.ResetDevice;
            }
        }

        /// <summary>
        /// Gets the DiffValues command view model
        /// </summary>
        public TransactionCommandViewModel DiffValues
        {
            get
            {
                return Sequences.DiffValues;
            }
        }

        /// <summary>
        /// Gets the SideBySideCommand command view model
        /// </summary>
        public TransactionCommandViewModel SideBySideCommandVM
        {
            get
            {
                return Sequences.SideBySideCommandVM;
            }
        }

        /// <summary>
        /// Gets the export Registers command.
        /// </summary>
        public TransactionCommandViewModel ExportRegisters { get; }

        /// <summary>
        /// Gets the import Registers command.
        /// </summary>
        public TransactionCommandViewModel ImportRegisters { get; }

        /// <summary>
        /// Gets the command view model for applying a single register.
        /// </summary>
        public TransactionCommandViewModel ApplySelectedRegister { get; }

        /// <summary>
        /// Gets the command view model for reading a single register.
        /// </summary>
        public TransactionCommandViewModel ReadSelectedRegister { get; }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // The disposed flag makes a repeated Dispose skip straight to the base call. The
            // finally block makes sure the references are dropped and the flag is set even if
            // disposing a child throws.
            if (disposing && !this.disposed)
            {
                try
                {
                    this.ApplySelectedRegister.Dispose();
                    this.ReadSelectedRegister.Dispose();

                    // Only ApplySelectedRegister and ReadSelectedRegister are disposed here; the
                    // export, import and edit settings commands are not.
                    var dirtyProvider = this.parentDevice as IDirtyStateProvider;
                    if (dirtyProvider != null)
                    {
                        dirtyProvider.IsDirtyChanged -= Mediator.RemoveHandler(DeviceOnIsDirtyChanged).CallBack;
                    }

                    Sequences?.Dispose();

                    if (this.registerMaps != null)
                    {
                        this.registerMaps.ForEach(rm => rm.Dispose());
                        this.registerMaps.Clear();
                    }

                    if (this.functionalGroups != null)
                    {
                        this.functionalGroups.ForEach(fg => fg.Dispose());
                        this.functionalGroups.Clear();
                    }

                    if (this.pageGroups != null)
                    {
                        this.pageGroups.ForEach(pg => pg.Dispose());
                        this.pageGroups.Clear();
                    }

                    if (this.DeviceParameters != null)
                    {
                        // DeviceParameters is a read-only wrapper, so it is set to null instead of
                        // cleared.
                        this.DeviceParameters.ForEach(p => p.Dispose());
                        this.DeviceParameters = null;
                    }

                    if (this.VisibleRegisters != null)
                    {
                        // VisibleRegisters holds the same objects as the register maps' registers,
                        // so an object can be disposed twice if the register maps dispose their
                        // own registers.
                        this.VisibleRegisters.ForEach(p => p.Dispose());
                        this.VisibleRegisters.Clear();
                    }

                    if (this.VisibleBitParameters != null)
                    {
                        this.VisibleBitParameters.ForEach(p => p.Dispose());
                        this.VisibleBitParameters.Clear();
                    }
                }
                finally
                {
                    this.parentDevice = null;
                    this.Sequences = null;
                    this.selectedRegister = null;
                    this.pageGroups = null;
                    this.VisibleRegisters = null;
                    this.VisibleBitParameters = null;
                    // Mediator is cleared last, after the handler has been removed with it above.
                    this.Mediator = null;

                    this.disposed = true;
                }
            }

            // The base class is disposed on every call, including repeated ones and calls made
            // from the finalizer.
            base.Dispose(disposing);
        }

        /// <summary>
        /// A static wrapper that validates the parameter before the factory sees it; it is used
        /// from the parallel select in the constructor.
        /// </summary>
        private static DeviceParameterViewModel CreatePagedViewModel(IDevice parentDevice, IDeviceParameter parameter, MemoryMapViewModel memoryMapViewModel)
        {
            ExceptionHelpers.AssertParameterNotNull(parameter, "parameter");

            return PagedDeviceParameterVmFactory.CreatePagedDeviceParameterViewModel(parentDevice, parameter, memoryMapViewModel);
        }

        private void SelectPageIfPaged(RegisterViewModel registerViewModel)
        {
            // The page is switched before the register access, so that a paged register is read or
            // written on its active page rather than on whatever page the device last had
            // selected.
            if (registerViewModel.IsPaged)
            {
                // The shared transaction is reconfigured on each call, so overlapping calls would
                // overwrite each other's page settings.
                this.selectPageTransaction.PageGroupName = registerViewModel.PageGroupName;
                this.selectPageTransaction.PageIndex = registerViewModel.ActivePageIndex;

                this.selectPageTransaction.Command.Execute(null);
            }
        }

        private void WriteRegister(RegisterViewModel registerViewModel)
        {
            // Repeats the command guard because this method can also be reached when the command
            // state is stale.
            if (registerViewModel != null && RegistersDisplayed)
            {
                // The page has to be selected before the write transaction executes; reversing the
                // order would send the data to the wrong page.
                this.SelectPageIfPaged(registerViewModel);

                this.syncWrite.RegisterToWrite = registerViewModel.Element;
                // The value written is the view model's current data, which may include unsaved
                // edits.
                this.syncWrite.Data = registerViewModel.Data;
                this.syncWrite.Command.Execute(null);
            }
        }

        private void ReadRegister(RegisterViewModel registerViewModel)
        {
            if (registerViewModel != null && RegistersDisplayed)
            {
                this.SelectPageIfPaged(registerViewModel);

                this.syncRead.RegisterToRead = registerViewModel.Element;
                this.syncRead.Command.Execute(null);
            }
        }

        private void UpdateSearchResults()
        {
            this.searchResults = string.IsNullOrWhiteSpace(this.searchText)
                ? new List<BitSliceItem>()
                : this.VisibleRegisters.SelectMany(r => r.BitSlices)
                    .Where(b => b.Name.IndexOf(this.searchText.Trim(), StringComparison.OrdinalIgnoreCase) >= 0)
                    .ToList();
            this.OnPropertyChanged(nameof(SearchResults));
        }

        private void DeviceOnIsDirtyChanged(object sender, EventArgs eventArgs)
        {
            // The sender is used rather than parentDevice, so any provider that raises this event
            // updates the flag.
            IDirtyStateProvider dirtyProvider = sender as IDirtyStateProvider;
            if (dirtyProvider != null)
            {
                this.IsDirty = dirtyProvider.IsDirty;
            }
        }

        private void DoExportRegisters()
        {
            ExportRegistersTransaction sut = TransactionManager.TransactionBroker.Create<ExportRegistersTransaction>();
            sut.IsToolbarTransaction = true;
            // The context is the parent node of the memory map, so the export covers whatever that
            // node holds and not just this view.
            sut.Context = Element.GetNodeParent();

            TransactionManager.ExecuteTransaction(sut);
        }

        private void DoImportRegisters()
        {
            ImportRegistersTransaction sut = TransactionManager.TransactionBroker.Create<ImportRegistersTransaction>();
            sut.Context = Element.GetNodeParent();
            sut.IsToolbarTransaction = true;

            TransactionManager.ExecuteTransaction(sut);
        }

        private void EditSettings()
        {
            // Needs commandManager, which only the full constructor sets.
            this.commandManager["UI.EditSettingsCommand"].Execute("Memory Map");
            // Set after the settings command runs, so the next read of ColumnVisibility picks up
            // the edited preferences.
            this.UserPreferencesUpdated = true;
        }
    }
}
