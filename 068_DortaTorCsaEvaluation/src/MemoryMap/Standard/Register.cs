using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.ThreadSafe;

namespace DortaTor.Csa.Evaluation.MemoryMap.Standard;

/// <summary>
/// Class for a device memory register.
/// </summary>
public class Register : RegisterBase<IBitSlice>, IDocumentedParameter
{
    /// <summary>
    /// The register's data store.
    /// </summary>
    private readonly IDeviceDataStore dataStore;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="uniqueId">The register identifier.</param>
    /// <param name="name">The register name.</param>
    /// <param name="width">The width.  Must be greater than 0.</param>
    /// <param name="address">The address.</param>
    /// <param name="defaultData">The Default.</param>
    [SuppressMessage("Microsoft.Usage", "CA2233:OperationsShouldNotOverflow", MessageId = "width-1", Justification = "width - 1 has already been verified.")]
    public Register(string uniqueId, string name, int width, int address, BigInteger defaultData)
        : base(uniqueId, name, width, address)
    {
        // The default is trimmed to the register width, so bits above width are dropped. For
        // example, width 8 and default 0x1FF store 0xFF. width must be at least 1 for width - 1 to
        // be a valid bit index.
        defaultData = defaultData.GetBits(width - 1, 0);
        this.dataStore = new DeviceDataStore(defaultData);
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="uniqueId">The register identifier.</param>
    /// <param name="name">The register name.</param>
    /// <param name="width">The width.  Must be greater than 0.</param>
    /// <param name="address">The address.</param>
    /// <param name="defaultData">The Default.</param>
    /// <param name="description">(Optional) The Description.</param>
    /// <param name="documentation">(Optional) The Documentation.</param>
    [SuppressMessage("Microsoft.Usage", "CA2233:OperationsShouldNotOverflow", MessageId = "width-1", Justification = "width - 1 has already been verified.")]
    public Register(string uniqueId, string name, int width, int address, BigInteger defaultData, string description = "", string documentation = "")
        : base(uniqueId, name, width, address, description)
    {
        // The trim is the same as in the other constructor, so both paths start the store with
        // in-range data.
        defaultData = defaultData.GetBits(width - 1, 0);
        this.dataStore = new DeviceDataStore(defaultData);
        this.Documentation = documentation;
    }

    #region IMemoryMapNode implementation

    /// <summary>
    /// The register state.
    /// </summary>
    public override BitElementState State
    {
        get
        {
            // The access check runs before taking the lock, so a denied read never contends for
            // AccessControl.
            this.AssertAccess(AccessLevel.Read);
            // State is read under the same lock the base class uses for access control, so it is
            // not observed midway through an update.
            lock (this.AccessControl)
            {
                return this.dataStore.State;
            }
        }
    }

    #endregion IMemoryMapNode implementation

    #region IDocumentedParameter Members

    /// <summary>
    /// The documentation.
    /// </summary>
    public string Documentation { get; set; }

    #endregion IDocumentedParameter Members

    #region RegisterBase<TResolution> Implementation

    /// <summary>
    /// Reads the underlying device memory data.
    /// </summary>
    /// <param name="level">Level of data.</param>
    /// <returns>The device memory data.</returns>
    protected sealed override BigInteger DoGetData(DeviceDataLevel level)
    {
        return this.dataStore.GetData(level);
    }

    /// <summary>
    /// Writes data to the underlying device memory.
    /// </summary>
    /// <param name="level">Level of data.</param>
    /// <param name="newData">The device memory data.</param>
    /// <returns>True if the call has modified the internal data, false if there is no change.</returns>
    protected sealed override bool DoSetData(DeviceDataLevel level, BigInteger newData)
    {
        // The register's own width is passed so every write is masked to the register size,
        // whichever level it targets.
        return this.dataStore.SetData(level, this.Width, newData);
    }

    #endregion RegisterBase<TResolution> Implementation
}
