using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.ViewModels;
using DortaTor.Csa.Evaluation.Extensions;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.MemoryMap.Paged;
using DortaTor.Csa.Evaluation.UI.Interfaces;
using DortaTor.Csa.Events;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Objects;

namespace DortaTor.Csa.Evaluation.UI.MemoryMap.ViewModels
{
    /// <summary>
    ///     Extends the existing DeviceParam with some functionality for addressing the field within the register.
    /// </summary>
    public class PagedDeviceParameterViewModel<TData> : DeviceParameterViewModel<TData>, ICellExpandable, IPagedDeviceParameterViewModel
        where TData : IEquatable<TData>, IComparable<TData>
    {
        private PageGroupViewModel pageGroupViewModel;
        private bool isExpanded;

        /// <summary>
        ///     Returns the comma-separated functional groups of the parameter.
        /// </summary>
        public string FunctionalGroups { get; } = string.Empty;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parentDevice">Parent of this parameter</param>
        /// <param name="parameter">IDeviceParameter instance</param>
        /// <param name="memoryMapViewModel">The memory map view model that provides the context for the page group at the host level</param>
        /// <param name="mediator">EventMediator</param>
        public PagedDeviceParameterViewModel(IObjectNode parentDevice, IDeviceParameter<TData> parameter, MemoryMapViewModel memoryMapViewModel, EventMediator mediator)
            : base(parentDevice, GetBaseParameter(parameter), mediator)
        {
            // The memory map view model is required because the page group lookup below runs
            // against its PageGroups.
            ExceptionHelpers.AssertParameterNotNull(memoryMapViewModel, nameof(memoryMapViewModel));
            if (parameter is IPagedBitElement pagedParameter)
            {
                // Page groups are matched by reference to the element, so a parameter whose group
                // has no view model stays unpaged and never follows page selection.
                pageGroupViewModel = memoryMapViewModel.PageGroups.FirstOrDefault(pgvm => pagedParameter.PageGroup == pgvm.Element);

                if (pageGroupViewModel != null)
                {
                    // Update the parameter index to match the page
                    var converted = (IndexedDeviceParameter<TData>)Parameter;
                    if (converted != null)
                    {
                        // The index is seeded from the page already selected so the first read
                        // shows that page rather than a default index.
                        converted.Index = pageGroupViewModel.SelectedActivePage.Index;
                    }

                    // This subscription keeps the view model reachable from the page group, so
                    // Dispose must remove it.
                    pageGroupViewModel.SelectedActivePageChanged += SelectedActivePageChanged;
                }
            }

            // Parameter is the wrapped value, so RawParameter is null when the wrapper is not a
            // bit field.
            RawParameter = Parameter as IBitField;


            // Functional groups are only shown under a memory map device; elsewhere the property
            // stays empty.
            if (ParentNode is IMemoryMapDevice)
            {
                // Duplicate group names are dropped, so a field listed twice in a group shows that
                // group once.
                var functionalGroupNames = RawParameter?.FunctionalGroups?.Distinct();
                FunctionalGroups = functionalGroupNames.AnyOrDefault() ? string.Join(",", functionalGroupNames) : string.Empty;
            }
        }

        /// <summary>
        ///     Returns True is the parameter has Side Effects or is Volatile
        /// </summary>
        public bool HasSideEffectsOrIsVolatile => HasRawParameterValue &&
                                                  RawParameter.HasEffectsOrVolatile();

        /// <summary>
        ///     Gets/sets whether the associated combo control is expanded or not.
        /// </summary>
        public bool IsExpanded
        {
            get => isExpanded;
            set
            {
                if (isExpanded != value)
                {
                    isExpanded = value;
                    OnPropertyChanged(nameof(IsExpanded));
                }
            }
        }

        /// <summary>
        ///     Can the parameter be expanded
        /// </summary>
        public bool CanExpand => !string.IsNullOrEmpty(ParameterDescription);

        /// <summary>
        ///     Gets a string describing the named parameter
        /// </summary>
        public override string ParameterName => base.ParameterName;

        /// <summary>
        ///     True is the parameter is deemed to have a Raw Value
        /// </summary>
        public bool HasRawParameterValue => RawParameter != null;

        /// <summary>
        ///     Returns the raw value of the parameter, or zero if there is none.
        /// </summary>
        public BigInteger RawParameterValue => RawParameter?.Data ?? 0;

        /// <summary>
        ///     Returns the width, in bits, of the parameter.
        /// </summary>
        public int RawParameterWidth => RawParameter?.Width ?? 0;

        /// <summary>
        /// Returns the page group name if it is paged.
        /// </summary>
        public string PageGroupName
        {
            // Empty rather than null for unpaged parameters so bindings show nothing.
            get => pageGroupViewModel == null ? string.Empty : pageGroupViewModel.Name;
        }

        /// <summary>
        ///     Gets the name of the first register that holds the parameter.
        /// </summary>
        public virtual string ParameterHostRegister
        {
            get
            {
                var bitSource = Parameter as IBitField;
                // Only the first register is named; a field spanning several registers reports
                // just one, and null when there are none.
                var result = bitSource?.GetRegistersWithinElement(true)
                                        ?.FirstOrDefault()?.Name;
                return result;
            }
        }

        /// <summary>
        ///     Returns the best available description
        /// </summary>
        public string ParameterVisibleDescription => !string.IsNullOrEmpty(ParameterDescription)
                ? ParameterDescription
                : ParameterName;

        /// <summary>
        /// True is the parameter is paged.
        /// </summary>
        public bool IsPaged { get => pageGroupViewModel != null; }

        /// <summary>
        /// Returns true if the parameter is user modified.  It is user modified if IsDirty is true and, for a bit field,
        /// a register within it was last written.
        /// </summary>
        public bool IsUserModified
        {
            get
            {
                // For a bit field, being dirty alone is not enough: one of its registers must have
                // been written last, so a dirty value that came from a read is not shown as a user
                // change.
                if (RawParameter != null)
                {
                    IEnumerable<IRegister> registers = RawParameter.GetRegistersWithinElement(true);
                    if (IsDirty)
                    {
                        return registers.Any(r => r.LastOperation == BitOperation.Write);
                    }
                    else
                    {
                        return false;        
                    }
                }

                // Parameters without a bit field fall back to the plain dirty flag.
                return IsDirty;
            }
        }
        
        /// <summary>
        /// Returns the raw bit-field parameter, if available.
        /// </summary>
        protected IBitField RawParameter { get; private set; }

        /// <summary>
        /// Overridden method to return whether the specified device parameter is in the list.
        /// </summary>
        /// <param name="parameter">Parameter to be checked</param>
        /// <returns>true if the parameter is in the ParameterViewModel, false if not</returns>
        public override bool ContainsParameter(IDeviceParameter parameter)
        {
            // Indexed wrappers are compared against the paged parameter they wrap, since the
            // wrapper itself is never handed out to callers.
            if (Parameter is IndexedDeviceParameter<TData> converted)
            {
                return converted.PagedParameter == parameter;
            }

            return base.ContainsParameter(parameter);
        }

        /// <summary>
        /// Method to handle value change event in the parameter.  It raises the RawParameterValue event
        /// so any UI element using this model can know that the ParameterValue has changed.
        /// </summary>
        protected override void OnParameterValueChanged()
        {
            base.OnParameterValueChanged();
            // Raw value and user-modified state are derived from the parameter value, so the UI
            // must be told they changed too.
            OnPropertyChanged(nameof(RawParameterValue));
            OnPropertyChanged(nameof(IsUserModified));
        }

        /// <summary>
        /// Method to do any additional cleanup in derived classes.
        /// </summary>
        /// <param name="disposing">True if Dispose was called directly or indirectly in user code, false if Dispose
        /// was called from the Finalize.  If false, references should not be touched and only unmanaged resources
        /// should be cleaned up.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (pageGroupViewModel != null)
                {
                    // The page group may outlive this view model; without unsubscribing, page
                    // changes would keep reaching a disposed parameter.
                    pageGroupViewModel.SelectedActivePageChanged -= SelectedActivePageChanged;
                }
                RawParameter = null;
                pageGroupViewModel = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Private static method to determine the base parameter as open bit element or ordinary register parameter.
        /// </summary>
        /// <param name="parameter">Device parameter</param>
        /// <returns>IDeviceParameter instance</returns>
        private static IDeviceParameter<TData> GetBaseParameter(IDeviceParameter<TData> parameter)
        {
            // Paged bit fields are tested first because they also need the bit field wrapper so
            // that RawParameter is set.
            if (parameter is PagedBitField<TData> bitField)
            {
                return new IndexedBitField<TData>(bitField);
            }

            // The only time we need to make this change is when we know we have a IPagedDeviceParameter
            if (parameter is IPagedDeviceParameter<TData> pagedParameter)
            {
                return new IndexedDeviceParameter<TData>(pagedParameter);
            }

            // Otherwise it is a normal device parameter or bit slice parameter
            return parameter;
        }

        /// <summary>
        ///     Selected Page has changed for the parent group
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="e">The event arguments</param>
        private void SelectedActivePageChanged(object sender, EventArgs e)
        {
            if (pageGroupViewModel != null)
            {
                if (Parameter is IndexedDeviceParameter<TData> converted)
                {
                    // The index is moved before the refresh so the value is reread from the newly
                    // selected page.
                    converted.Index = pageGroupViewModel.SelectedActivePage.Index;
                    RefreshParameterValue();
                }
            }
        }
    }
}
