using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.MemoryMap.Paged;
using DortaTor.Csa.Evaluation.UI.MemoryMap.ViewModels;

namespace DortaTor.Csa.Evaluation.UI.MemoryMap.ViewModels
{
    /// <summary>
    /// View model wrapper for a bit slice
    /// Used for the bit editor tips in the MemoryMapView
    /// </summary>
    public class BitSliceItem : ViewModelBase, IBitViewModel
    {
        /// <summary>
        /// Both caches treat an empty value as not yet computed, so an empty slice name is looked
        /// up again on every read.
        /// </summary>
        private string displayText = string.Empty;
        private string name = string.Empty;
        private RegisterViewModel registerVM;
        private IBitSlice slice;
        private PageGroup pageGroup;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent">Parent register view model</param>
        /// <param name="slice">Bit slice we're wrapping</param>
        public BitSliceItem(RegisterViewModel parent, IBitSlice slice)
        {
            this.registerVM = parent;
            this.slice = slice;
            if (slice is PagedBitSlice pagedBitSlice)
            {
                // A non-null page group is what marks this slice as paged; see PagedBitMask.
                this.pageGroup = pagedBitSlice.PageGroup;
            }
        }

        /// <summary>
        /// Text to display in the editors
        /// </summary>
        public string UiDisplayText
        {
            get
            {
                if (string.IsNullOrEmpty(this.displayText))
                {
                    // The address is padded to at least four hex digits, e.g. address 0x1A with
                    // name EN gives "0x001A: EN".
                    this.displayText = string.Format("0x{0:X4}: {1}", this.registerVM.Address, this.Name);
                }

                return this.displayText;
            }
        }

        /// <summary>
        /// Name of the bitslice
        /// </summary>
        public string Name
        {
            get
            {
                if (string.IsNullOrEmpty(this.name))
                {
                    this.name = this.slice.Name;
                }

                return this.name;
            }
        }

        /// <summary>
        /// Name of the associated page group, or string.Empty if not paged
        /// </summary>
        public string PageGroupName
        {
            get
            {
                if (this.IsPaged)
                {
                    // Safe to dereference because IsPaged is only true when pageGroup is not null.
                    return this.pageGroup.Name;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Gets or sets the current data for the register
        /// </summary>
        public BigInteger Data
        {
            get
            {
                return this.registerVM.Data;
            }
            set
            {
                // The register view model holds the value, so every slice of the same register
                // reads the same Data.
                this.registerVM.Data = value;
                this.OnPropertyChanged(nameof(this.Data));
            }
        }

        /// <summary>
        /// Gets the bit offset of this bit slice
        /// </summary>
        public int Offset => this.slice.TargetBinding.LowBitPosition;

        /// <summary>
        /// Gets the width of this bit slice
        /// </summary>
        public int Width => this.slice.Width;

        /// <summary>
        /// Gets the width of the register's data
        /// </summary>
        public int DataWidth => this.registerVM.Width;

        /// <summary>
        /// Gets whether or not this bit slice is (at least partially) paged
        /// </summary>
        public bool IsPaged
        {
            get
            {
                return this.PagedBitMask != 0;
            }
        }

        /// <summary>
        /// Gets mask indicating the bits that are 'read-only', which may be all, some, or none of them
        /// </summary>
        public BigInteger ReadOnlyBitMask
        {
            get
            {
                // All-or-nothing: a read-only slice whose write strobe check passes is still
                // treated as writable; any other access mode gives no read-only bits.
                if (this.slice.AccessMode != BitAccessMode.ReadOnly || this.slice.CheckWriteStrobeAccess())
                {
                    return BigInteger.Zero;
                }

                return BigInteger.MinusOne;
            }
        }

        /// <summary>
        /// Gets mask indicating the paged bits, which may be all, some, or none of them
        /// </summary>
        public BigInteger PagedBitMask
        {
            get
            {
                if (this.pageGroup == null)
                {
                    return BigInteger.Zero;
                }

                // All bits set (minus one) marks every bit paged; there is no partial mask at
                // slice level.
                return BigInteger.MinusOne;
            }
        }

        /// <summary>
        /// Gets the register view model this bit belongs to
        /// </summary>
        public RegisterViewModel RegisterVM => this.registerVM;

        /// <summary>
        /// Gets the source parameter, if this bit is assigned to a parameter
        /// </summary>
        public IDeviceParameter Parameter
        {
            get
            {
                // Null when the source element is not a device parameter.
                return this.slice.SourceBinding.Element as IDeviceParameter;
            }
        }

        /// <summary>
        /// Toggles the specified bit, raising the PropertyChanged event for Data, Hex, and Binary properties at the end
        /// </summary>
        /// <param name="bitOffset">The bit to toggle, using 0-based indexing where bit 0 is the LSB</param>
        public void ToggleBit(int bitOffset)
        {
            this.registerVM.ToggleBit(bitOffset);
        }
        
        /// <summary>
        /// Force the view to update their data bindings to the underlying register
        /// </summary>
        internal void NotifyDataChanged()
        {
            // Raised for Data only, for when the register changed through another path.
            this.OnPropertyChanged(nameof(this.Data));
        }
        
        /// <summary>
        /// Dispose method
        /// </summary>
        /// <param name="disposing">True if disposing</param>
        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed")]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // References are only dropped, not disposed, since the register, slice and page
                // group are shared.
                this.registerVM = null;
                this.slice = null;
                this.pageGroup = null;
            }
            base.Dispose(disposing);
        }
    }
}
