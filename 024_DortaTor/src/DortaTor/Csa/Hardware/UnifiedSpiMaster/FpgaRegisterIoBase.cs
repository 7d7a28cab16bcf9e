namespace DortaTor.Csa.Hardware.UnifiedSpiMaster
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DortaTor.Csa.Numerics;

    /// <summary>
    /// Implements the <see cref="ICachedFpgaRegisterIo" /> for access of hardware registers over a USB interface
    /// </summary>
    public abstract class FpgaRegisterIoBase : ICachedFpgaRegisterIo, IRegisterSequencer
    {
        /// <summary>
        /// Max address computed from the addressWidth.
        /// </summary>
        private readonly int maxAddress;

        /// <summary>
        /// The sequence.
        /// </summary>
        private List<SequenceStep> sequence;

        /// <summary>
        /// Flag to determine if we're currently sequencing.
        /// </summary>
        private bool isSequencing;

        /// <summary>
        /// Writes registers out to the hardware
        /// </summary>
        /// <param name="addresses">The addresses.</param>
        /// <param name="data">The data.</param>
        protected abstract void DoWriteRegisters(int[] addresses, uint[] data);

        /// <summary>
        /// Reads registers from the hardware
        /// </summary>
        /// <param name="addresses">The addresses.</param>
        /// <returns>The values read for each address.</returns>
        protected abstract uint[] DoReadRegisters(int[] addresses);

        /// <summary>
        /// Initializes a new instance of the <see cref="FpgaRegisterIoBase" /> class.
        /// </summary>
        protected FpgaRegisterIoBase()
            : this(16, 8)
        {
        }

        /// <summary>
        /// The cache maps register addresses to the last value written or read and is shared by
        /// reads and writes, including repeated FIFO reads.
        /// </summary>
        private Dictionary<int, uint> cachedRegisterState = new Dictionary<int, uint>();

        /// <summary>
        /// Gets whether the device can sequence, typically a resource issue, must check
        /// for a true state before using the sequencing methods.  If when calling BeginSequence()
        /// a false is returned, an exception will be returned.
        /// </summary>
        public bool CanSequence { get; protected set; } = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="FpgaRegisterIoBase" /> class.
        /// </summary>
        protected FpgaRegisterIoBase(int addressWidth, int registerWidth)
        {
            // addressWidth is kept at 31 or below so the shift for maxAddress does not overflow
            // int; the default 16 gives a maximum of 0xFFFF.
            addressWidth.AssertInRange(0, 31, "addressWidth");
            registerWidth.AssertInRange(0, 32, "registerWidth");
            this.AddressWidth = addressWidth;
            this.RegisterWidth = registerWidth;

            maxAddress = (1 << addressWidth) - 1;
        }

        /// <summary>
        /// Gets whether cache is enabled or disabled.
        /// </summary>
        public bool IsCacheEnabled { get; private set; }

        /// <summary>
        /// Gets whether cache is empty.
        /// </summary>
        public bool IsCacheEmpty
        {
            get
            {
                // Entries stay after the cache is disabled, so an old value can be returned when
                // it is enabled again unless ClearCache is called.
                return !this.cachedRegisterState.Any();
            }
        }

        /// <summary>
        /// FPGA read results after EndSequence or a CommitSequence.
        /// </summary>
        public uint[] Result { get; private set; }

        /// <summary>
        /// Gets the with cache.
        /// </summary>
        /// <param name="enabled">if set to <c>true</c> [enabled].</param>
        /// <returns>IDisposable.</returns>
        public IDisposable WithCache(bool enabled)
        {
            // Disposing the result restores the earlier cache state, so nested using blocks unwind
            // correctly.
            return new CacheStateRestorer(this, enabled);
        }

        /// <summary>
        /// Clears the cache.
        /// </summary>
        public void ClearCache()
        {
            this.cachedRegisterState.Clear();
        }

        /// <summary>
        /// Gets the address width.
        /// </summary>
        public virtual int AddressWidth { get; }

        /// <summary>
        /// Gets the register width.
        /// </summary>
        public virtual int RegisterWidth { get; }

        /// <summary>
        /// Writes 32-bit register at a specified address
        /// </summary>
        /// <param name="startAddress">The address of the register to be read.  Address will be 16-bit.</param>
        /// <param name="data">32-bit byte data to be written to the register</param>
        public void WriteRegisters(int startAddress, params uint[] data)
        {
            startAddress.AssertInRange(0, this.maxAddress, "startAddress");
            data.AssertNotNull("data");
            // Only the start address is range checked; later addresses may go past maxAddress.
            var addresses = Enumerable.Range(startAddress, data.Length).ToArray(data.Length);
            this.WriteRegisters(addresses, data);
        }

        /// <summary>
        /// Reads 32 bit register at a specified address through the FPGA
        /// </summary>
        /// <param name="startAddress">The address of the register to be read.  Address will be 16-bit.</param>
        /// <param name="count">count number of registers to read sequentially</param>
        /// <returns>uint16 array containing the register data</returns>
        public uint[] ReadRegisters(int startAddress, int count)
        {
            startAddress.AssertInRange(0, this.maxAddress, "startAddress");
            // A negative count makes Enumerable.Range throw.
            var addresses = Enumerable.Range(startAddress, count).ToArray(count);
            return this.ReadRegisters(addresses);
        }

        /// <summary>
        /// Writes a series of registers taking an array of addresses corresponding to
        /// data, then invokes the method that is overriden to communicate with the
        /// particular interface.
        /// </summary>
        /// <param name="addresses">The addresses.</param>
        /// <param name="data">The data.</param>
        public void WriteRegisters(int[] addresses, uint[] data)
        {
            addresses.AssertNotNull("addresses");
            data.AssertNotNull("data");

            // Lengths must match before filtering, because filtering pairs addresses with data by
            // position.
            if (data.Length != addresses.Length)
            {
                throw new InvalidOperationException("The addresses"
                    + " must be the same length as data!");
            }

            // If cache is enabled remove any items from the addresses/data set if the repeat the data that is
            // already in the cache.  Then if all data is repeated, don't even write to the FPGA. if not, put
            // the data into the cache and proceed with writing or sequencing
            if (this.IsCacheEnabled)
            {
                var newItemsList = new List<Tuple<int, uint>>(data.Length);
                uint value = 0;
                for (var i = 0; i < addresses.Length; i++)
                {
                    var address = addresses[i];
                    var newValue = data[i];
                    // A write is dropped only when the cached value equals the new one; the cache
                    // is updated before the hardware write, so a failed write leaves the cache out
                    // of step.
                    if (!this.cachedRegisterState.TryGetValue(address, out value) || value != newValue)
                    {
                        newItemsList.Add(new Tuple<int, uint>(address, data[i]));
                        this.cachedRegisterState[address] = newValue;
                    }
                }

                // Arrays are rebuilt only when something was filtered, so the caller's arrays are
                // passed unchanged otherwise.
                if (newItemsList.Count != addresses.Length)
                {
                    addresses = newItemsList.Select(t => t.Item1).ToArray(newItemsList.Count);
                    data = newItemsList.Select(t => t.Item2).ToArray(newItemsList.Count);
                }
            }

            // When every value matches the cache, nothing goes to hardware or into the sequence.
            if (addresses.Any() && data.Any())
            {
                if (!this.isSequencing)
                {
                    this.DoWriteRegisters(addresses, data);
                }
                else
                {
                    this.AddSequenceStep(true, addresses, data);
                }
            }
        }

        /// <summary>
        /// Reads a series of registers taking an array of addresses, then invokes the
        /// method that is overridden to communicate with the particular interface.
        /// </summary>
        /// <param name="addresses">Array of addresses to read</param>
        /// <returns>An array of values read for each address</returns>
        public uint[] ReadRegisters(params int[] addresses)
        {
            addresses.AssertNotNull("addresses");

            // If cache enabled lets see if we can use it before POPing the USB!  If every address is in the cache
            // then we'll use the cache and avoid the FPGA
            if (this.IsCacheEnabled)
            {
                var value = (uint)0;
                var tempData = new uint[addresses.Length];
                for (var i = 0; i < addresses.Length; i++)
                {
                    // One missing address sends the whole read to hardware; a partial cache hit is
                    // never used.
                    if (!this.cachedRegisterState.TryGetValue(addresses[i], out value))
                    {
                        tempData = null;
                        break;
                    }

                    tempData[i] = value;
                }

                if (tempData != null)
                {
                    return tempData;
                }
            }

            if (!this.isSequencing)
            {
                var data = this.DoReadRegisters(addresses);
                // Hardware reads always fill the cache, even with caching off, so a later cached
                // read may return a value the register has since changed.
                addresses.ForEach((i, a) => this.cachedRegisterState[a] = data[i]);
                return data;
            }

            this.AddSequenceStep(false, addresses);

            // During a sequence this returns an empty array, so callers that index the result,
            // such as the transfer status poll, fail until Result is used.
            return new uint[0]; // read results are available in Result once the sequence ends
        }

        /// <summary>
        /// Launches a Sequence that can greatly improve the performance
        /// of the machine in certain situations.  The main rule of thumb
        /// is to use sequencing where possible when you are reading different
        /// registers one-after-another, not always writing them one-after-another.
        /// We ask you write all your code to check "CanSequence" to see
        /// if the device allows sequencing.  If CanSequence is false, call
        /// EndSequence immediately and use the device in a traditional manner.
        /// You must ensure that you nest this sequence close until calling EndSequence
        /// or you could be setting yourself for a tough debugging session!
        /// </summary>
        /// <returns>Disposable that ends the sequence when disposed.</returns>
        public IDisposable BeginSequence()
        {
            if (!this.CanSequence)
            {
                throw new InvalidOperationException("Sequencing is not allowed!");
            }

            // Sequences cannot nest; a second BeginSequence throws before the first one is
            // changed.
            if (this.isSequencing)
            {
                throw new InvalidOperationException("Sequencing already in progress!");
            }

            this.isSequencing = true;
            this.sequence = new List<SequenceStep>();
            // Disposing the returned object calls EndSequence once; the delegate is cleared
            // afterwards so a second Dispose does nothing.
            return new SequencerEnder(this.EndSequence);
        }

        /// <summary>
        /// Ends the sequence.  Note that reads will not happen until this is called, to read
        /// everything out, this must be called.
        /// </summary>
        public void EndSequence()
        {
            if (!this.isSequencing)
            {
                throw new InvalidOperationException("Sequencing has already ended!");
            }

            try
            {
                // Result is cleared first so a failed commit leaves null rather than results from
                // an earlier sequence.
                this.Result = null;
                this.CommitSequence();
            }
            finally
            {
                // The state is reset even when the commit throws, so a new sequence can start.
                this.isSequencing = false;
                this.sequence = null;
            }
        }

        /// <summary>
        /// Adds the sequence step.  Consecutive read or writes will get grouped together, otherwise, the two get split
        /// to different sequence steps.
        /// </summary>
        /// <param name="isWrite">if set to <c>true</c> [is write].</param>
        /// <param name="addresses">The addresses.</param>
        /// <param name="data">The data.  Data is given only on write.</param>
        protected virtual void AddSequenceStep(bool isWrite, int[] addresses, uint[] data = null)
        {
            // Consecutive calls of the same kind are merged, keeping their order while reducing
            // the number of hardware calls.
            var lastStep = this.sequence.LastOrDefault();
            if (lastStep != null && lastStep.IsWrite == isWrite)
            {
                lastStep.Add(addresses, data);
                return;
            }

            this.sequence.Add(new SequenceStep(isWrite, addresses, data));
        }

        /// <summary>
        /// Commits The Sequence out to the hardware; groups each consecutive read and write for optimal performance.
        /// In subclasses, intercept this function and call base after adding some steps to write / read such
        /// as turning the LEDs on or off
        /// </summary>
        protected virtual void CommitSequence()
        {
            var output = new List<uint>();

            foreach (var step in this.sequence)
            {
                // Steps without addresses are skipped, so they add nothing to Result.
                if (step.Addresses.Any())
                {
                    if (step.IsWrite)
                    {
                        this.DoWriteRegisters(step.Addresses, step.Data);
                    }
                    else
                    {
                        var addresses = step.Addresses;
                        var data = this.DoReadRegisters(addresses);
                        addresses.ForEach((i, a) => this.cachedRegisterState[a] = data[i]);
                        // Result holds every read in sequence order, one after another, with no
                        // marker between separate read calls.
                        output.AddRange(data);
                    }
                }
            }

            this.Result = output.ToArray();
        }

        /// <summary>
        /// Used to help end the sequencing function.
        /// </summary>
        private class SequencerEnder : IDisposable
        {
            /// <summary>
            /// The dispose
            /// </summary>
            private Action dispose;

            /// <summary>
            /// Initializes a new instance of the <see cref="SequencerEnder" /> class.
            /// </summary>
            /// <param name="dispose">The dispose.</param>
            public SequencerEnder(Action dispose)
            {
                this.dispose = dispose;
            }

            /// <summary>
            /// Performs tasks associated with freeing, releasing, or resetting managed or unmanaged resources
            /// </summary>
            public void Dispose()
            {
                var endAction = this.dispose;
                // The end action runs through TryExecute with this message, so how an error
                // reaches the caller depends on that helper.
                endAction?.TryExecute(true, "An error happened while executing"
                    + " a FPGA Register IO sequence.");
                this.dispose = null;
            }
        }

        /// <summary>
        /// Stores information about the register io call to be used to take it as a whole and
        /// perform it as a batch in EndSequence.
        /// </summary>
        private class SequenceStep
        {
            /// <summary>
            /// The addresses
            /// </summary>
            private List<int> addresses = new List<int>();

            /// <summary>
            /// the data
            /// </summary>
            private List<uint> data = new List<uint>();

            /// <summary>
            /// Initializes a new instance of the <see cref="SequenceStep" /> class with optional data, required for Write, not used in read.
            /// </summary>
            /// <param name="isWrite">if set to <c>true</c> [is write].</param>
            /// <param name="addresses">The addresses.</param>
            /// <param name="data">The data.</param>
            /// <exception cref="ArgumentNullException">Data must not be null for a write sequence!</exception>
            public SequenceStep(bool isWrite, int[] addresses, uint[] data)
            {
                this.IsWrite = isWrite;
                this.Add(addresses, data);
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="SequenceStep" /> class for Read.
            /// </summary>
            /// <param name="addresses">The addresses.</param>
            public SequenceStep(int[] addresses)
                : this(false, addresses, null)
            {
            }

            /// <summary>
            /// Gets a value indicating whether this instance is write.
            /// </summary>
            public bool IsWrite { get; }

            /// <summary>
            /// Gets the addresses.
            /// </summary>
            /// <value>The addresses.</value>
            public int[] Addresses
            {
                get
                {
                    // Each access copies the list, so callers cannot change the stored step.
                    return this.addresses.ToArray();
                }
            }

            /// <summary>
            /// Gets the data.
            /// </summary>
            /// <value>The data.</value>
            public uint[] Data
            {
                get
                {
                    return this.data.ToArray();
                }
            }

            /// <summary>
            /// Computes the address and dataset with the given data
            /// </summary>
            /// <param name="addresses">The addresses.</param>
            /// <param name="data">The data.</param>
            public void Add(int[] addresses, uint[] data)
            {
                // A write step needs data; a read step ignores any data passed.
                if (data == null && this.IsWrite)
                {
                    throw new ArgumentNullException("data", "Data must not be null for a write sequence!");
                }

                this.addresses.AddRange(addresses);
                if (data != null)
                {
                    this.data.AddRange(data);
                }
            }

            /// <summary>
            /// Computes the address and dataset with the given data
            /// </summary>
            /// <param name="addresses">The addresses.</param>
            public void Add(int[] addresses)
            {
                this.Add(addresses, null);
            }
        }

        /// <summary>
        /// Class CacheStateRestorer.
        /// </summary>
        private class CacheStateRestorer : IDisposable
        {
            /// <summary>
            /// The FPGA register
            /// </summary>
            private FpgaRegisterIoBase fpgaRegisterIo;

            /// <summary>
            /// The saved state
            /// </summary>
            private bool savedState;

            /// <summary>
            /// Initializes a new instance of the <see cref="CacheStateRestorer"/> class.
            /// </summary>
            /// <param name="fpgaRegisterIo">The FPGA register io.</param>
            /// <param name="enabled">if set to <c>true</c> [enabled].</param>
            /// <exception cref="System.ArgumentNullException">fpgaRegisterIo</exception>
            public CacheStateRestorer(FpgaRegisterIoBase fpgaRegisterIo, bool enabled)
            {
                fpgaRegisterIo.AssertNotNull("fpgaRegisterIo");
                this.fpgaRegisterIo = fpgaRegisterIo;
                // The earlier state is saved before switching, so Dispose can restore it.
                this.savedState = fpgaRegisterIo.IsCacheEnabled;
                fpgaRegisterIo.IsCacheEnabled = enabled;
            }

            /// <summary>
            /// Restores the state of the save
            /// </summary>
            public void Dispose()
            {
                try
                {
                    if (this.fpgaRegisterIo != null)
                    {
                        this.fpgaRegisterIo.IsCacheEnabled = this.savedState;
                    }
                }
                finally
                {
                    // Clearing the reference makes a second Dispose do nothing.
                    this.fpgaRegisterIo = null;
                }
            }
        }
    }
}
