using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Events;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Services;

namespace DortaTor.Csa.Evaluation.UI.MemoryMap.ViewModels
{
    /// <summary>
    ///     View model that represents a register map.
    /// </summary>
    public sealed class RegisterMapViewModel : MemoryMapElementViewModelBase<IRegisterMap>
    {
        private List<RegisterViewModel> registers;
        private RegisterViewModel selectedRegister;
        private bool isDirty;
        private bool disposed;
        private SetRegisterTransaction setRegister;
        private SetRegisterBitTransaction setRegisterBit;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="registerMap">IRegisterMap instance</param>
        /// <param name="parentMemoryMap">Parent MemoryMapViewModel</param>
        [Obsolete("EventMediator should be supplied", false)]
        public RegisterMapViewModel(IRegisterMap registerMap, MemoryMapViewModel parentMemoryMap)
            : this(registerMap, parentMemoryMap, new UISafeEventMediator())
        {
        }

        /// <summary>
        /// Register maps start selected.
        /// </summary>
        private bool isSelected = true;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="registerMap">IRegisterMap instance</param>
        /// <param name="parentMemoryMap">Parent MemoryMapViewModel</param>
        /// <param name="mediator">EventMediator</param>
        public RegisterMapViewModel(IRegisterMap registerMap, MemoryMapViewModel parentMemoryMap, EventMediator mediator)
            : base(registerMap, mediator)
        {
            ParentMemoryMap = parentMemoryMap;
            // One pair of transactions is shared by every register of the map, and both address
            // the parent memory map.
            setRegister = TransactionManager.TransactionBroker.Create<SetRegisterTransaction>();
            setRegister.MemoryMap = parentMemoryMap.Element;
            setRegisterBit = TransactionManager.TransactionBroker.Create<SetRegisterBitTransaction>();
            setRegisterBit.MemoryMap = parentMemoryMap.Element;

            // Reading Registers here builds the register view models, so the initial dirty state
            // reflects them.
            IsDirty = Registers.Any(r => r.IsDirty);
        }

        /// <summary>
        /// Returns the register map name
        /// </summary>
        public string RegisterMapName => Element.Name;

        /// <summary>
        ///     Returns the parent memory map
        /// </summary>
        public MemoryMapViewModel ParentMemoryMap { get; }

        /// <summary>
        /// Returns a list of RegisterViewModels
        /// </summary>
        public IEnumerable<RegisterViewModel> Registers
        {
            get
            {
                // Built once on first read; it also selects the first register, or none for an
                // empty map.
                if (registers == null)
                {
                    registers = new List<RegisterViewModel>();
                    var addressWidth = ValidateAddressWidth(Element.AddressWidth);
                    foreach (var register in Element.Registers)
                    {
                        var registerVM = new RegisterViewModel(register, this, setRegister, setRegisterBit, addressWidth, Mediator);
                        registers.Add(registerVM);
                        // Each register reports IsDirty changes so the map flag can be recomputed.
                        registerVM.PropertyChanged += RegisterViewModelOnPropertyChanged;
                    }

                    SelectedRegister = registers.Count == 0 ? null : registers.ElementAt(0);
                }

                return registers;
            }
        }

        /// <summary>
        /// Gets/sets the selected register
        /// </summary>
        public RegisterViewModel SelectedRegister
        {
            get => selectedRegister;
            set
            {
                selectedRegister = value;
                OnPropertyChanged(nameof(SelectedRegister));
            }
        }

        /// <summary>
        /// Gets/sets whether the register map has dirty register values.
        /// </summary>
        public bool IsDirty
        {
            get => isDirty;
            internal set
            {
                if (isDirty != value)
                {
                    isDirty = value;
                    OnPropertyChanged(nameof(IsDirty));
                }
            }
        }

        /// <summary>
        /// True is the current register map is selected.
        /// </summary>
        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if (isSelected != value)
                {
                    isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }

        /// <summary>
        /// Releases all the resources used by this object
        /// </summary>
        /// <param name="disposing">If true cleans up all resources associated to this object</param>
        protected override void Dispose(bool disposing)
        {
            try
            {
                // The disposed flag makes a repeat call skip the unsubscribe and dispose of the
                // registers.
                if (disposing && !disposed && registers != null)
                {
                    // Must dispose of subscription explicitly since memory map view model root remains alive in devices
                    registers.ForEach(r => r.PropertyChanged -= RegisterViewModelOnPropertyChanged);

                    registers.ForEach(r => r.Dispose());
                }
            }
            finally
            {
                // These are cleared even if disposing a register throws, so the map never keeps
                // half-disposed children.
                setRegister = null;
                setRegisterBit = null;
                registers = null;
                disposed = true;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        ///     When a register view model reports a change in IsDirty, check if any other are dirty.
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="propertyChangedEventArgs">The event arguments with the event details</param>
        private void RegisterViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName.EqualsOrdinal(nameof(IsDirty)))
            {
                // Any single dirty register marks the map dirty; it only clears when none remain.
                IsDirty = Registers.Any(r => r.IsDirty);
            }
        }

        /// <summary>
        /// Workaround method to limit AddressWidth to values which are supported by the ACE code generator.  Once the ACE
        /// code generator supports larger than 64 bits, this method will not be necessary.
        /// </summary>
        private int ValidateAddressWidth(int addressWidth)
        {
            // Widths below 15 become 16, so 15 itself passes through unchanged; widths above 64
            // become 64. For example 8 gives 16 and 72 gives 64.
            if (addressWidth < 15)
            {
                Trace.WriteLine($"AddressWidth: {addressWidth} not supported by ACE formatting, AddressWidth coerced to 16.");
                return 16;
            }
            else if (addressWidth > 64)
            {
                Trace.WriteLine($"AddressWidth: {addressWidth} not supported by ACE formatting, AddressWidth coerced to 64.");
                return 64;
            }
            else
            {
                return addressWidth;
            }
        }
    }
}
