namespace DortaTor.Csa.Evaluation.MemoryMap.Standard
{
    using System.Numerics;
    using DortaTor.Csa.Evaluation.Devices.Parameters;
    using DortaTor.Csa.Numerics;

    /// <summary>
    /// Implements a standard <see cref="BitSliceBase{TSource, TTarget}"/>.
    /// </summary>
    /// <remarks>
    /// This class is sealed.
    /// </remarks>
    public sealed class BitSlice : BitSliceBase<IBitSource, IBitTarget>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BitSlice" /> class.
        /// </summary>
        /// <param name="width">The width.</param>
        /// <param name="source">The source.</param>
        /// <param name="sourceLowBitPosition">The source low bit position.</param>
        /// <param name="target">The target.</param>
        /// <param name="targetLowBitPosition">The target low bit position.</param>
        public BitSlice(int width, BitFieldBase<BitSlice> source, int sourceLowBitPosition, BitTargetBase<IBitSlice> target, int targetLowBitPosition)
            : base(width, source, sourceLowBitPosition, target, targetLowBitPosition)
        {
            // Constructing a slice registers it with both source and target, so a slice is part of
            // both once built; building a second identical slice adds it twice.
            source.AddSlice(this);
            target.AddSlice(this);
        }

        /// <summary>
        /// Gets the current element state.
        /// </summary>
        public override BitElementState State
        {
            get
            {
                BitElementState state;
                BigInteger user = this.DoGetData(DeviceDataLevel.User);
                BigInteger deviceData = this.DoGetData(DeviceDataLevel.Actual);

                // Dirty means the user value differs from the device value. When they match, the
                // slice is Default if it also equals the map value, otherwise InSync.
                if (user.Equals(deviceData))
                {
                    BigInteger map = this.DoGetData(DeviceDataLevel.Map);
                    state = user.Equals(map) ? BitElementState.Default : BitElementState.InSync;
                }
                else
                {
                    state = BitElementState.Dirty;
                }

                return state;
            }
        }

        /// <summary>
        /// Gets the bits of the target element covered by this slice.
        /// </summary>
        /// <param name="level">The level of data to get.</param>
        /// <returns>
        /// A BigInteger holding the bits of the target covered by this slice.
        /// </returns>
        protected override BigInteger DoGetData(DeviceDataLevel level)
        {
            // Reads the target's bits from LowBitPosition to LowBitPosition + Width - 1; for
            // example low bit 4 and width 3 covers target bits 6 to 4.
            return this.TargetBinding.Element.GetData(level).GetBits(this.TargetBinding.LowBitPosition + this.Width - 1, this.TargetBinding.LowBitPosition);
        }

        /// <summary>
        /// Tries to set the data held by this element represented by the provided big integer.
        /// </summary>
        /// <param name="newData">New data value.</param>
        /// <returns><c>True</c> if the bitfield data was changed, <c>False</c> otherwise.</returns>
        protected override bool DoSetData(BigInteger newData)
        {
            // Writes into the same inclusive bit range of the target that DoGetData reads.
            return this.TargetBinding.Element.SetSliceDataBits(this.TargetBinding.LowBitPosition + this.Width - 1, this.TargetBinding.LowBitPosition, newData);
        }
    }
}
