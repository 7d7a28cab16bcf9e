/*
 * Edits a value one bit at a time: one bordered TextBlock per bit shows "1" or "0", and clicking
 * an editable bit asks the IBitViewModel in DataContext to toggle it. Setting DataContext picks
 * the view model and the bit count. The borders are then built or reused, styled from the view
 * model's offset, width and masks, and filled from its Data. Later GroupSize changes restyle and
 * regroup the bits, DataValue changes only rewrite the digits, and both are ignored until a view
 * model is set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.ComponentModel;
using System.Numerics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using DortaTor.Csa.Evaluation.UI.MemoryMap.ViewModels;
using DortaTor.Csa.Numerics;

namespace DortaTor.Csa.Evaluation.UI.MemoryMap.Views
{
    /// <summary>
    /// Interaction logic for BinaryDataEdit.xaml
    /// </summary>
    public partial class BinaryDataEdit : IDisposable
    {
        #region Constants

        /// <summary>
        /// A bit whose index is a multiple of GroupSize gets a right margin of 3, and every other
        /// bit gets -1.
        /// </summary>
        private const int DefaultGroupSize = 4;
        private const int GroupRightMargin = 3;
        private const int InsideRightMargin = -1;
        private const int RectangleWidth = 24;
        private const int RectangleHeight = 24;

        #endregion

        #region Fields

        private static readonly DependencyProperty GroupSizeProperty;
        private static readonly DependencyProperty DataValueProperty;
        private bool disposed;
        /// <summary>
        /// Set only from DataContext in OnBitVMChanged and null until then; the layout and value
        /// methods assume it is non-null.
        /// </summary>
        private IBitViewModel bitVm;
        /// <summary>
        /// Ordered by bit number: bitList[0] is the last border added to BitPanel, so list index
        /// and bit index agree.
        /// </summary>
        private List<Border> bitList;
        /// <summary>
        /// Number of borders to build, taken from the memory map's MaxDataWidth or the bit slice's
        /// DataWidth; it is 0 until a view model supplies it.
        /// </summary>
        private int dataWidthOverride;

        #endregion

        #region Dependency properties

        /// <summary>
        /// Gets or sets the size of bit groups.
        /// </summary>
        /// <value>The size of the group.</value>
        [Description("Gets or sets the size of bit groups.")]
        [Category("Layout")]
        public int GroupSize
        {
            get
            {
                return (int)this.GetValue(GroupSizeProperty);
            }

            set
            {
                this.SetValue(GroupSizeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the data value.
        /// </summary>
        /// <value>The data value.</value>
        [Description("Gets or sets the data value.")]
        [Category("Common")]
        public BigInteger DataValue
        {
            get
            {
                return (BigInteger)this.GetValue(DataValueProperty);
            }

            set
            {
                this.SetValue(DataValueProperty, value);
            }
        }

        #endregion

        #region Private properties

        /// <summary>
        /// Looked up once per instance at construction; FindResource throws if the application
        /// resources lack the key.
        /// </summary>
        private Brush BitSliceBackgroundBrush { get; } = (Brush)Application.Current.FindResource("BitSliceBackgroundBrush");

        private Brush BitSliceReadonlyBorderBrush { get; } = (Brush)Application.Current.FindResource("BitSliceReadonlyBorderBrush");

        private Brush DefaultLabelBrush { get; } = (Brush)Application.Current.FindResource("DefaultLabelBrush");

        private Brush DisabledTextBrush { get; } = (Brush)Application.Current.FindResource("DisabledTextBrush");

        private Brush OutOfRangeBitBrush { get; } = (Brush)Application.Current.FindResource("OutOfRangBitBrush");

        #endregion

        #region Constructors

        /// <summary>
        /// Both properties share one change callback, which tells them apart by e.Property.
        /// </summary>
        static BinaryDataEdit()
        {
            FrameworkPropertyMetadata groupSizePropertyMetadata = new FrameworkPropertyMetadata(DefaultGroupSize, OnDependencyPropertyChange);
            FrameworkPropertyMetadata dataValuePropertyMetadata = new FrameworkPropertyMetadata(BigInteger.Zero, OnDependencyPropertyChange);

            GroupSizeProperty = DependencyProperty.Register("GroupSize", typeof(int), typeof(BinaryDataEdit), groupSizePropertyMetadata);
            DataValueProperty = DependencyProperty.Register("DataValue", typeof(BigInteger), typeof(BinaryDataEdit), dataValuePropertyMetadata);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BinaryDataEdit"/> class.
        /// </summary>
        public BinaryDataEdit()
        {
            this.InitializeComponent();
            // bitVm is still null here, so this returns at once; the borders are first built after
            // DataContext is set.
            this.InitializeBitList();
            this.DataContextChanged += this.OnBitVMChanged;
        }

        #endregion

        #region Destructor

        /// <summary>
        /// Finalizes an instance of the <see cref="BinaryDataEdit"/> class.
        /// </summary>
        ~BinaryDataEdit()
        {
            this.Dispose(false);
        }

        #endregion

        #region IDisposable method

        /// <summary>
        /// Releases all resources used by this <see cref="BinaryDataEdit"/>.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            try
            {
                // A finalizer call (disposing false) or a repeat call only marks the instance
                // disposed and leaves the handlers attached.
                if (this.disposed || !disposing)
                {
                    return;
                }

                this.CleanupHandlers();
                this.DataContextChanged -= this.OnBitVMChanged;
            }
            finally
            {
                this.disposed = true;
            }
        }
        #endregion

        #region Dependency property methods

        private static void OnDependencyPropertyChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BinaryDataEdit binaryDataEdit = d as BinaryDataEdit;
            // Changes that arrive before a view model is set are dropped; OnBitVMChanged later
            // builds the control from the current GroupSize.
            if (binaryDataEdit?.bitVm == null)
            {
                return;
            }

            if (e.Property == GroupSizeProperty)
            {
                // GroupSize drives the margins, so a change needs a full restyle, not just new
                // digits.
                binaryDataEdit.InitializeEditControl();
            }
            else if (e.Property == DataValueProperty)
            {
                binaryDataEdit.InitializeBitValues();
            }
        }

        #endregion

        #region Private methods

        private void InitializeEditControl()
        {
            // Styling must run before the values, because styling clears the text of out-of-range
            // bits and the value pass writes only in-range bits.
            this.InitializeBitPanelChildren();
            this.InitializeBitValues();
        }

        private void InitializeBitPanelChildren()
        {
            // Detaching first lets UpdateBitListStyles subscribe again without adding a second
            // handler to a reused border.
            this.CleanupHandlers();

            // DisableProcessing holds back dispatcher work until the block ends, so nothing runs
            // against a half-built panel.
            using (this.Dispatcher.DisableProcessing())
            {
                // The borders are rebuilt only when the count differs from dataWidthOverride,
                // which is the count the borders are built from.
                if (this.BitPanel.Children.Count != this.dataWidthOverride)
                {
                    this.BitPanel.Children.Clear();
                    this.InitializeBitList();
                }

                // Runs whether or not the borders were rebuilt, because the offset, width and
                // masks may differ for a new view model.
                this.UpdateBitListStyles();
            }
        }

        private void InitializeBitList()
        {
            if (this.bitVm == null)
            {
                return;
            }

            // The layout width sums the per-bit margins. With 8 bits and GroupSize 4, bits 0 and 4
            // add 3 each and the other six add -1 each, so the margins total 0 and the width is 24
            // * 8 = 192.
            int rectangleCount = this.dataWidthOverride;
            int groupMargin = 0;
            this.bitList = new List<Border>(rectangleCount);

            for (int bitFieldIndex = 0; bitFieldIndex < rectangleCount; ++bitFieldIndex)
            {
                groupMargin += this.BitFieldRightMargin(bitFieldIndex);
            }

            this.MinHeight = RectangleHeight;
            this.MinWidth = (RectangleWidth * rectangleCount) + groupMargin;
            this.BitPanel.Height = RectangleHeight;
            this.BitPanel.Width = (RectangleWidth * rectangleCount) + groupMargin;

            for (int colIndex = 0; colIndex < rectangleCount; ++colIndex)
            {
                Border newBorder = new Border
                {
                    BorderThickness = new Thickness(1),
                    Height = RectangleHeight,
                    Width = RectangleWidth
                };

                // Inserting at the front reverses the order, so with 8 borders the first child
                // added becomes bitList[7] and the last becomes bitList[0].
                this.bitList.Insert(0, newBorder);
                this.BitPanel.Children.Add(newBorder);
            }

            foreach (Border border in this.bitList)
            {
                border.Child = new TextBlock
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center
                };
            }
        }

        private void UpdateBitListStyles()
        {
            // The editable range runs from Offset through Offset + Width - 1; for example, Offset
            // 2 and Width 3 give bits 2 to 4. The loop covers DataWidth bits, which must not
            // exceed the number of borders built.
            int maxBitIndex = this.bitVm.Offset + this.bitVm.Width - 1;
            int minBitIndex = this.bitVm.Offset;

            for (int colIndex = 0; colIndex < this.bitVm.DataWidth; ++colIndex)
            {
                Border border = this.bitList[colIndex];
                TextBlock block = (TextBlock)border.Child;

                Brush background = Brushes.White;
                Brush borderBrush = this.DefaultLabelBrush;
                Brush blockForeground = this.DefaultLabelBrush;
                Cursor cursor = Cursors.Hand;
                bool bitAvailable = true;

                // A mask of -1 marks every bit; otherwise the bit at colIndex is tested.
                bool isPaged = (this.bitVm.PagedBitMask == -1) || this.bitVm.PagedBitMask.IsBitSet(colIndex);
                bool isReadOnly = (this.bitVm.ReadOnlyBitMask == -1) || this.bitVm.ReadOnlyBitMask.IsBitSet(colIndex);

                if (isReadOnly)
                {
                    background = this.BitSliceBackgroundBrush;
                    borderBrush = this.BitSliceReadonlyBorderBrush;
                    blockForeground = this.DisabledTextBrush;
                    cursor = Cursors.Arrow;
                    bitAvailable = false;
                }

                // Checked after read-only, so an out-of-range read-only bit keeps the read-only
                // border and text brushes but takes the out-of-range background and loses its
                // digit.
                if (colIndex < minBitIndex || colIndex > maxBitIndex)
                {
                    background = this.OutOfRangeBitBrush;
                    cursor = Cursors.Arrow;
                    block.Text = string.Empty;
                    bitAvailable = false;
                }

                block.Foreground = blockForeground;
                block.IsEnabled = bitAvailable;
                block.Cursor = cursor;

                border.Background = background;
                border.BorderBrush = borderBrush;
                border.Cursor = cursor;
                border.IsEnabled = bitAvailable;

                if (isPaged)
                {
                    block.TextDecorations.Add(TextDecorations.Underline);
                }
                else
                {
                    block.TextDecorations.Clear();
                }

                // The "editable" tag marks which borders carry the click handler, so
                // CleanupHandlers and BitBorder_MouseDown can find them; unavailable bits stay
                // untagged after the previous cleanup.
                if (bitAvailable)
                {
                    border.Tag = "editable";
                    border.MouseLeftButtonDown += this.BitBorder_MouseDown;
                }
            }

            // Starts at 1, so this loop never sets bit 0's margin; with GroupSize 4, bits 4 and 8
            // get 3 and the rest get -1.
            for (int bitFieldIndex = 1; bitFieldIndex < this.bitVm.DataWidth; ++bitFieldIndex)
            {
                this.bitList[bitFieldIndex].Margin = new Thickness(0, 0, this.BitFieldRightMargin(bitFieldIndex), 0);
            }
        }

        private void InitializeBitValues()
        {
            int maxBitIndex = this.bitVm.Offset + this.bitVm.Width - 1;
            int minBitIndex = this.bitVm.Offset;

            IEnumerable<TextBlock> blockList = this.bitList.Select(border => border.Child as TextBlock);
            // Reads the view model's Data rather than DataValue; a DataValue change only triggers
            // this refresh.
            BigInteger shiftRegister = this.bitVm.Data;
            int shiftCnt = 0;
            foreach (TextBlock block in blockList)
            {
                // Bits outside the range keep the empty text set by UpdateBitListStyles. For
                // example, Data 11 (binary 1011) with Offset 0 and Width 4 gives bits 0 to 3 the
                // texts "1", "1", "0", "1".
                if (shiftCnt >= minBitIndex && shiftCnt <= maxBitIndex && block != null)
                {
                    block.Text = ((shiftRegister & BigInteger.One) != BigInteger.Zero) ? "1" : "0";
                }

                ++shiftCnt;
                // Shifting right one place each step puts bit shiftCnt of Data in the lowest
                // position when its border is reached.
                shiftRegister >>= 1;
            }
        }

        private int BitFieldRightMargin(int bitIndex)
        {
            // A GroupSize of 0 makes the modulo throw DivideByZeroException.
            return (bitIndex % this.GroupSize == 0) ? GroupRightMargin : InsideRightMargin;
        }

        private void BitBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Border bitBorder = sender as Border;

            // Borders without a tag are not editable and are ignored.
            if (bitBorder?.Tag == null)
            {
                return;
            }

            // Because bitList is ordered by bit number, the border's list index is the bit to
            // toggle. The digits are not rewritten here; they change only through a DataValue
            // change or a rebuild.
            int bitIndex = this.bitList.IndexOf(bitBorder);
            this.bitVm?.ToggleBit(bitIndex);
        }

        private void OnBitVMChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A DataContext that is not an IBitViewModel leaves bitVm null and skips the rebuild,
            // while the previous borders stay in place.
            this.bitVm = this.DataContext as IBitViewModel;
            // Register rows use the whole memory map's widest data width, while bit slices use
            // their own DataWidth.
            this.bitVm.RunIfType<RegisterViewModel>(regVm => this.dataWidthOverride = regVm.ParentRegisterMap.ParentMemoryMap.MaxDataWidth);
            this.bitVm.RunIfType<BitSliceItem>(bitSlice => this.dataWidthOverride = bitSlice.DataWidth);
            if (this.bitVm != null)
            {
                this.InitializeEditControl();
            }
        }

        private void CleanupHandlers()
        {
            // Only tagged borders were subscribed in UpdateBitListStyles, so clearing the tag and
            // the handler together keeps the two in step.
            foreach (var buttonControl in this.BitPanel.Children.OfType<Border>().Where(c => c.Tag != null))
            {
                buttonControl.Tag = null;
                buttonControl.MouseLeftButtonDown -= this.BitBorder_MouseDown;
            }
        }

        #endregion
    }
}
