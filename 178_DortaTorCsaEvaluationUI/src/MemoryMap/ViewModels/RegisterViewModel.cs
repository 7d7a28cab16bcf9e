using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.MemoryMap.Paged;
using DortaTor.Csa.Events;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.UI.MemoryMap.ViewModels
{
    /// <summary>
    /// A register row of the memory map view: its value (of the active page for a paged register), which is
    /// set through the register map's set-register and set-bit transactions so the edit can be recorded
    /// and auto-applied, its dirty state and its bit slices.
    /// </summary>
    public sealed class RegisterViewModel : MemoryMapElementViewModelBase<IRegister>, IBitViewModel, ICellExpandable
    {
        private readonly SetRegisterTransaction setRegister;
        private readonly SetRegisterBitTransaction setRegisterBit;
        private readonly EventHandlerObject<DeviceDataChangedEventArgs> dataChangedHandler;
        private List<BitSliceItem> bitSlices;
        private bool isExpanded;
        private bool isDirty;

        public RegisterViewModel(
            IRegister register,
            RegisterMapViewModel parentRegisterMap,
            SetRegisterTransaction setRegister,
            SetRegisterBitTransaction setRegisterBit,
            int addressWidth,
            EventMediator mediator)
            : base(register, mediator)
        {
            ParentRegisterMap = parentRegisterMap;
            this.setRegister = setRegister;
            this.setRegisterBit = setRegisterBit;
            AddressWidth = addressWidth;
            isDirty = register.IsDirty();

            if (mediator != null)
            {
                dataChangedHandler = mediator.CreateHandler<DeviceDataChangedEventArgs>(OnRegisterDataChanged);
                register.DataChanged += dataChangedHandler.CallBack;
            }
        }

        public RegisterMapViewModel ParentRegisterMap { get; }


        public int Address => Element.Address;

        /// <summary>
        /// Gets the number of address bits (16 to 64) the address is shown with.
        /// </summary>
        public int AddressWidth { get; }

        /// <summary>
        /// Gets the address in hexadecimal, as wide as <see cref="AddressWidth"/> asks.
        /// </summary>
        public string AddressText => "0x" + Address.ToString("X" + ((AddressWidth + 3) / 4));

        public int Offset => 0;

        public int Width => Element.Width;

        public int DataWidth => Element.Width;

        public bool IsPaged => Element is IPagedRegister;

        public string PageGroupName => (Element as IPagedRegister)?.PageGroup?.Name ?? string.Empty;

        /// <summary>
        /// Gets the page the value is shown for (-1 for an unpaged register).
        /// </summary>
        public int ActivePageIndex => (Element as IPagedRegister)?.PageGroup?.ActivePageIndex ?? -1;

        public string FunctionalGroups => Element.FunctionalGroups == null ? string.Empty : string.Join(", ", Element.FunctionalGroups);

        public BigInteger ReadOnlyBitMask
        {
            get
            {
                var mask = BigInteger.Zero;
                foreach (var slice in Element.Slices.Where(s => s.AccessMode == BitAccessMode.ReadOnly && !s.CheckWriteStrobeAccess()))
                {
                    mask |= ((BigInteger.One << slice.Width) - 1) << slice.TargetBinding.LowBitPosition;
                }

                return mask;
            }
        }

        public BigInteger PagedBitMask => (Element as IPagedRegister)?.PagedSectionMask ?? BigInteger.Zero;

        /// <summary>
        /// Gets or sets the register value; setting it runs the set-register transaction.
        /// </summary>
        public BigInteger Data
        {
            get => Element is IPagedRegister paged && paged.PageGroup != null
                ? paged.GetData(paged.PageGroup.ActivePageIndex, DeviceDataLevel.Software)
                : Element.Data;
            set
            {
                if (value == Data)
                {
                    return;
                }

                setRegister.Address = Address;
                setRegister.PageIndex = ActivePageIndex;
                setRegister.Data = value;
                TransactionManager.ExecuteTransaction(setRegister);
                setRegister.TryThrow();
                OnDataChanged();
            }
        }

        public bool IsDirty
        {
            get => isDirty;
            private set => SetPropertyValue(ref isDirty, value);
        }

        /// <summary>
        /// Gets the bit slices of the register, highest bits first.
        /// </summary>
        public IEnumerable<BitSliceItem> BitSlices =>
            bitSlices ?? (bitSlices = Element.Slices.OrderByDescending(s => s.TargetBinding.LowBitPosition).Select(s => new BitSliceItem(this, s)).ToList());

        public bool CanExpand => Element.Slices.Any();

        public bool IsExpanded
        {
            get => isExpanded;
            set => SetPropertyValue(ref isExpanded, value);
        }

        /// <summary>
        /// Inverts one bit of the value through the set-bit transaction.
        /// </summary>
        public void ToggleBit(int bitOffset)
        {
            setRegisterBit.RegisterToWrite = Element;
            setRegisterBit.BitIndex = bitOffset;
            setRegisterBit.BitValue = ((Data >> bitOffset) & BigInteger.One).IsZero;
            setRegisterBit.PageIndex = ActivePageIndex;
            TransactionManager.ExecuteTransaction(setRegisterBit);
            setRegisterBit.TryThrow();
            OnDataChanged();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (dataChangedHandler != null)
                {
                    Element.DataChanged -= dataChangedHandler.CallBack;
                    Mediator?.RemoveHandler<DeviceDataChangedEventArgs>(OnRegisterDataChanged);
                }

                bitSlices?.ForEach(b => b.Dispose());
                bitSlices = null;
            }

            base.Dispose(disposing);
        }

        private void OnRegisterDataChanged(object sender, DeviceDataChangedEventArgs e)
        {
            OnDataChanged();
        }

        private void OnDataChanged()
        {
            OnPropertyChanged(nameof(Data));
            bitSlices?.ForEach(b => b.NotifyDataChanged());
            IsDirty = Element.IsDirty();
        }
    }
}
