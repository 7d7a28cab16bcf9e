using System.Linq;
using System.Numerics;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.ThreadSafe;

namespace DortaTor.Csa.Evaluation.MemoryMap
{
    /// <summary>
    /// Extends a <see cref="BitAggregateBase{TBitSlice}"/> object into a more specialized <see cref="IBitTarget"/> instance.
    /// </summary>
    /// <typeparam name="TBitSlice">The type of the bit slice.</typeparam>
    public abstract class BitTargetBase<TBitSlice> : BitAggregateBase<TBitSlice>, IBitOperationTarget
        where TBitSlice : IBitSlice
    {
        /// <summary>
        /// Read under AccessControl and written only through SetLastOperation.
        /// </summary>
        private BitOperation lastOperation;

        /// <summary>
        /// Initializes a new instance of the <see cref="BitTargetBase{TBitSlice}" /> class.
        /// </summary>
        /// <param name="uniqueId">The element's unique identifier.</param>
        /// <param name="name">The bit element name.</param>
        /// <param name="width">The bit element width.</param>
        protected BitTargetBase(string uniqueId, string name, int width)
            : base(uniqueId, name, width)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BitTargetBase{TBitSlice}" /> class.
        /// </summary>
        /// <param name="uniqueId">The element's unique identifier.</param>
        /// <param name="name">The bit element name.</param>
        /// <param name="width">The bit element width.</param>
        /// <param name="description">The bit element description.</param>
        protected BitTargetBase(string uniqueId, string name, int width, string description = "")
            : base(uniqueId, name, description, width)
        {
        }

        /// <summary>
        /// Gets the last operation that was used on the data transaction.
        /// </summary>
        /// <value>The last operation.</value>
        public BitOperation LastOperation
        {
            get
            {
                this.AssertAccess(AccessLevel.Read);
                lock (this.AccessControl)
                {
                    return this.lastOperation;
                }
            }
        }

        /// <summary>
        /// Adds the specified bit slice.
        /// </summary>
        /// <param name="bitSlice">The bit slice.</param>
        public virtual void AddSlice(TBitSlice bitSlice)
        {
            // The slice must already be bound to this instance as its target element; the check
            // compares references.
            if (this == bitSlice.TargetBinding.Element)
            {
                this.DoAddSlice(bitSlice);
            }
            else
            {
                throw new System.ArgumentException("The given slice's target element must be set to this register before adding the slice to the collection.", nameof(bitSlice));
            }
        }

        /// <summary>
        /// Sets new data of the cached copy at the specified data transfer level.
        /// </summary>
        /// <param name="operation">The target transfer operation (read or write) that is going to be used.</param>
        /// <param name="data">The data.</param>
        public void SetData(BitOperation operation, BigInteger data)
        {
            this.AssertAccess(AccessLevel.Write);

            bool dataIsChanged;
            bool opIsChanged;
            DeviceTargetDataChangedEventArgs e = null;
            BitSliceChangeNotifier notifier;
            // These are the levels reported to listeners. Read and Write report only the cache
            // level.
            var levels = new[] { DeviceDataLevel.Cache };

            lock (this.AccessControl)
            {
                // The snapshot is taken before any level is modified, inside the same locked
                // section as the change.
                notifier = new BitSliceChangeNotifier(this.Slices.OfType<IBitSlice>());

                switch (operation)
                {
                    case BitOperation.Read:
                        {
                            // A read stores what the device returned; software data is left
                            // untouched.
                            dataIsChanged = this.DoSetData(DeviceDataLevel.Cache, data);
                        }

                        break;
                    case BitOperation.Write:
                        {
                            BigInteger expectedData;

                            // Slice side effects may rewrite parts of the written value, and may
                            // update slice software data, before the result is stored as the
                            // cache.
                            this.ProcessSliceSideEffects(data, operation, out expectedData);
                            dataIsChanged = this.DoSetData(DeviceDataLevel.Cache, expectedData);
                        }

                        break;
                    case BitOperation.Update:
                        {
                            // Update writes the same value to both levels, so software and cache
                            // agree afterwards.
                            dataIsChanged = this.DoSetData(DeviceDataLevel.Cache, data);
                            dataIsChanged |= this.DoSetData(DeviceDataLevel.SoftwareData, data);
                            levels = new[] { DeviceDataLevel.SoftwareData, DeviceDataLevel.Cache };
                        }

                        break;
                    default:
                        {
                            // Any other operation, including None, edits software data only.
                            dataIsChanged = this.DoSetData(DeviceDataLevel.SoftwareData, data);
                            levels = new[] { DeviceDataLevel.SoftwareData };
                        }

                        break;
                }

                // The operation is recorded even when the data is unchanged, and a changed
                // operation alone still raises events.
                opIsChanged = this.SetLastOperation(operation);
            }

            // Notifications run after the lock is released, so handlers do not hold AccessControl.
            // Slices are notified before this target's own listeners.
            if (dataIsChanged || opIsChanged)
            {
                e = new DeviceTargetDataChangedEventArgs(dataIsChanged, opIsChanged, -1, levels);
                notifier.NotifyDataChanges(e);
                this.OnDataChanged(e);
            }
        }

        /// <summary>
        /// Sets the data bits of the cached copy within the specified bit range.
        /// </summary>
        /// <param name="highPosition">The high bit position.</param>
        /// <param name="lowPosition">The low bit position.</param>
        /// <param name="sliceData">The slice data.</param>
        /// <returns>True if the slice data was changed.</returns>
        public bool SetSliceDataBits(int highPosition, int lowPosition, BigInteger sliceData)
        {
            // Needs both read and write access, because current software data is read before the
            // merge.
            this.AssertAccess(AccessLevel.ReadWrite);

            bool isChanged;
            bool opIsChanged;
            lock (this.AccessControl)
            {
                // Merges the slice bits into the current software data. For example, high 7, low 4
                // and slice data 0x3 merged into 0x5A give 0x3A.
                var newData = this.DoGetData(DeviceDataLevel.SoftwareData).SetBits(highPosition, lowPosition, sliceData);
                isChanged = this.DoSetData(DeviceDataLevel.SoftwareData, newData);
                // A slice edit resets the last operation to None.
                opIsChanged = this.SetLastOperation(BitOperation.None);
            }

            if (isChanged || opIsChanged)
            {
                this.OnDataChanged(new DeviceTargetDataChangedEventArgs(isChanged, opIsChanged, DeviceDataLevel.SoftwareData));
            }

            // Also true when only the last operation changed.
            return isChanged || opIsChanged;
        }

        /// <summary>
        /// Performs the set data operation.
        /// </summary>
        /// <param name="newData">The new data.</param>
        /// <returns>True if the internal slice storage was changed.</returns>
        protected sealed override bool DoSetData(BigInteger newData)
        {
            // The snapshot must precede the write so the notifier can find which slices changed.
            var notifier = new BitSliceChangeNotifier(this.Slices.OfType<IBitSlice>());
            // Writes the software level only. This path notifies slices but does not raise this
            // target's own DataChanged.
            var storageIsModified = this.DoSetData(DeviceDataLevel.SoftwareData, newData);
            var opIsChanged = this.SetLastOperation(BitOperation.None);

            if (storageIsModified || opIsChanged)
            {
                notifier.NotifyDataChanges(new DeviceTargetDataChangedEventArgs(storageIsModified, opIsChanged, DeviceDataLevel.SoftwareData));
            }

            return storageIsModified || opIsChanged;
        }

        /// <summary>
        /// Sets the last operation so that later it can be identified by the connection.
        /// </summary>
        /// <param name="operation">The operation.</param>
        /// <returns>True, if the operation state was modified.</returns>
        protected bool SetLastOperation(BitOperation operation)
        {
            // All shown callers hold AccessControl when calling this.
            var opIsChanged = this.lastOperation != operation;
            this.lastOperation = operation;
            return opIsChanged;
        }

        /// <summary>
        /// Performs the set data operation.
        /// </summary>
        /// <param name="level">Specifies the data level that must be set on the bit element data storage.</param>
        /// <param name="newData">The new data.</param>
        /// <returns>True if the internal storage was changed.</returns>
        protected abstract bool DoSetData(DeviceDataLevel level, BigInteger newData);

        /// <summary>
        /// Processes the expected read slice side-effects that might change the expected write data.
        /// </summary>
        /// <param name="pendingData">The current/pending data that must be changed.</param>
        /// <param name="operation">The write operation being performed.</param>
        /// <param name="expectedData">The new data that must be applied when executing the write operation.</param>
        /// <returns><c>true</c>, if any side effect was processed; otherwise, <c>false</c>.</returns>
        private bool ProcessSliceSideEffects(BigInteger pendingData, BitOperation operation, out BigInteger expectedData)
        {
            var anySideEffect = false;
            expectedData = pendingData;

            // Side effects chain: each slice receives the data already changed by earlier slices,
            // so slice order can change the result.
            foreach (var slice in this.Slices)
            {
                // If has a side effect applied
                if (slice.ProcessBitSideEffects(pendingData, operation, out expectedData))
                {
                    pendingData = expectedData;
                    anySideEffect = true;
                }
            }

            return anySideEffect;
        }
    }
}
