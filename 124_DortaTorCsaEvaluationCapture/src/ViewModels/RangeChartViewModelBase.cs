using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Model;
using DortaTor.Csa.Evaluation.Wizard;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using DortaTor.Csa.Objects;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace DortaTor.Csa.Evaluation.Capture.ViewModels
{
    /// <summary>
    /// The basis class for a specialized extension of range chart VM.
    /// </summary>
    public abstract class RangeChartViewModelBase : ViewModelBase, IRangeChartViewModel
    {
        /// <summary>
        /// The series items
        /// </summary>
        private ObservableCollection<CategoricalRangeSeries> seriesItems;

        /// <summary>
        /// The Wizard VM.
        /// </summary>
        private WizardViewModel wizardVM;

        /// <summary>
        /// Gets the parent Device.
        /// </summary>
        public IDevice Device { get; }

        /// <summary>
        /// Gets or sets the wizard VM.
        /// </summary>
        public WizardViewModel WizardVM
        {
            get
            {
                return wizardVM;
            }
            set
            {
                // The property change event is raised only when a different instance is assigned.
                if(wizardVM != value)
                {
                    wizardVM = value;
                    OnPropertyChanged(nameof(WizardVM));
                }
            }
        }

        /// <summary>
        /// Gets or sets the series items.
        /// </summary>
        /// <value>
        /// The series items.
        /// </value>
        public ObservableCollection<CategoricalRangeSeries> SeriesItems
        {
            get
            {
                return seriesItems;
            }
            set
            {
                if (seriesItems != value)
                {
                    seriesItems = value;
                    OnPropertyChanged(nameof(SeriesItems));
                }
            }
        }

        /// <summary>
        /// Gets the message box service.
        /// </summary>
        /// <value>
        /// The message box service.
        /// </value>
        protected IMessageBoxService MessageBoxService { get; }

        /// <summary>
        /// Gets the file dialog service.
        /// </summary>
        /// <value>
        /// The file dialog service.
        /// </value>
        protected IFileDialogService FileDialogService { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RangeChartViewModelBase"/> class.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="messageBoxService">The message box service.</param>
        /// <param name="fileDialogService">The file dialog service.</param>
        /// <param name="wizardId">Optional, if specifies a control wizard</param>
        /// <exception cref="System.ArgumentNullException">
        /// device
        /// or
        /// messageBoxService
        /// or
        /// fileDialogService
        /// </exception>
        protected RangeChartViewModelBase(IDevice device, IMessageBoxService messageBoxService, IFileDialogService fileDialogService, string wizardId = "")
        {
            device.AssertNotNull(nameof(device));
            messageBoxService.AssertNotNull(nameof(messageBoxService));
            fileDialogService.AssertNotNull(nameof(fileDialogService));

            this.MessageBoxService = messageBoxService;
            this.FileDialogService = fileDialogService;
            this.Device = device;
            // CreateSeriesItems is an abstract call made from the base constructor, so it runs
            // before any derived constructor body. Derived fields are not yet set at that point.
            this.SeriesItems = CreateSeriesItems();

            // The wizard is built only when an id is supplied; otherwise WizardVM stays null.
            if (!String.IsNullOrEmpty(wizardId))
            {
                this.WizardVM = GetWizard(wizardId);
            }
        }

        /// <summary>
        /// Override this to create specialized Category series items.
        /// </summary>
        /// <returns></returns>
        public abstract ObservableCollection<CategoricalRangeSeries> CreateSeriesItems();

        /// <summary>
        /// Updates the series items.
        /// </summary>
        public virtual void UpdateSeriesItems()
        {
            // NOP
        }

        /// <summary>
        /// Gets the wizard.
        /// </summary>
        /// <param name="wizardId">The wizard identifier.</param>
        /// <returns></returns>
        protected virtual WizardViewModel GetWizard(string wizardId)
        {
            // Wizard ids are matched ignoring case. An unknown id, or a device with no wizards,
            // gives null.
            var wiz = Device?.Wizards?.FirstOrDefault(w => w.Id.EqualsOrdinal(wizardId, true));

            if (wiz == null)
            {
                return null;
            }
            else if (wiz is CustomizableWizard)
            {
                return new CustomizableWizardViewModel(Device, (CustomizableWizard)wiz, MessageBoxService, FileDialogService, Device.GetMediator());
            }
            else
            {
                return new WizardViewModel(Device, wiz, MessageBoxService, Device.GetMediator());
            }
        }
    }
}
