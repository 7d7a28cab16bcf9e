using System.Numerics;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.MemoryMap.Standard;
using DortaTor.Csa.Numerics;

namespace DortaTor.Csa.Evaluation.MemoryMap
{
    /// <summary>
    /// Represents a mock register that has an aggregate of slices
    /// to describe its internal bitfields.
    /// </summary>
    public sealed class MockRegister : RegisterBase<IBitSlice>
    {
        /// <summary>
        /// Holds the software, cache and default levels; State is read from it.
        /// </summary>
        private readonly IDeviceDataStore dataStore;

        /// <summary>
        /// Initializes a new instance of the <see cref="MockRegister"/> class.
        /// </summary>
        /// <param name="uniqueId">The element's unique identifier.</param>
        /// <param name="name">The register name.</param>
        /// <param name="width">The register width.</param>
        /// <param name="address">The register address.</param>
        /// <param name="defaultData">The default data.</param>
        public MockRegister(string uniqueId, string name, int width, int address, BigInteger defaultData)
            : base(uniqueId, name, width, address)
        {
            // Bits above the register width are discarded. For example, width 8 and default 0x1FF
            // give 0xFF.
            defaultData = defaultData.GetBits(width - 1, 0);
            this.dataStore = new DeviceDataStore(defaultData);
        }

        /// <summary>
        /// Gets the current state of the bit element.
        /// </summary>
        public override BitElementState State => this.dataStore.State;

        /// <summary>
        /// Constructs the mock object as a copy of the specified register.
        /// </summary>
        /// <param name="reg">The register.</param>
        /// <returns>MockRegister.</returns>
        public static MockRegister ConstructMockCopy(IRegister reg)
        {
            // Copies only identity, width, address and default data. The software and cache levels
            // of reg are not copied, and no slices are added.
            return new MockRegister(reg.UniqueId, reg.Name, reg.Width, reg.Address, reg.GetData(DeviceDataLevel.Default));
        }

        /// <summary>
        /// Gets the underlying data as it would be stored in the device register at this point in time.
        /// </summary>
        /// <returns>The last recorded device data.</returns>
        protected sealed override BigInteger DoGetData(DeviceDataLevel level)
        {
            return this.dataStore.GetData(level);
        }

        /// <summary>
        /// Sets the underlying register data.
        /// </summary>
        /// <param name="level">Specifies the level of this data modification operation.</param>
        /// <param name="newData">The new data.</param>
        /// <returns>True if the register data was changed, otherwise false.</returns>
        protected sealed override bool DoSetData(DeviceDataLevel level, BigInteger newData)
        {
            // The store's change result decides whether SetData in the base raises notifications.
            return this.dataStore.SetData(level, this.Width, newData);
        }
    }
}
