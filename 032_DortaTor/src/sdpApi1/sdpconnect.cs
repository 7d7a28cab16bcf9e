namespace sdpApi1
{
    /// <summary>
    /// Handlers receive the device number and the kind of event that occurred on it.
    /// </summary>
    public delegate void DeviceEvent(int DevNum, CsaDevEvt EventType);
    public enum CsaDevEvt
    {
        NoEvent=0,
        Attach=1,
        Detach=2,
        Removed=3,
        AppRequest=4,
        HandleClosed=5
    };

    /// <summary>
    /// Codes are grouped in numeric bands by area, for example 1000s for enumeration, 2000s for
    /// connection and 3000s for transfers. Values are fixed numbers, so do not renumber them.
    /// </summary>
    public enum SdpErr
    {
        Success = 0,
        AllocFailed = 1,
        DeviceNotFound = 2,
        IllegalDeviceInstancePath = 3,
        InvalidArgument = 4,
        WaitTimeout = 5,
        IndexNotInRange = 101,
        GeneralError = 102,
        UnexpectedError = 103,
        BuffSizeTooSmall = 104,
        GetClassDevsFailed = 1001,
        EnumDevicesFailed = 1002,
        GetDeviceDetailsFailed = 1003,
        ExpectedPrimaryDevice = 1101,
        MaxGuidsExceeded = 1102,
        IllegalDriverClassGuid = 1103,
        MoreDevsInList = 1104,
        AlreadyConnectedToDevice = 2001,
        DeviceInUse = 2002,
        DeviceQEmpty = 2003,
        FailedToGetReadHandle = 2004,
        FailedToGetWriteHandle = 2005,
        MaxConnectionsExceeded = 2006,
        AppSyncError = 2007,
        MaxAsocDevsExceeded = 2008,
        FailedToGetDevFileHandle = 2009,
        WinUsbInitializeFailed = 2010,
        WinUsbError = 2012,
        UnexpectedEndpointConfig = 2013,
        FailedToMapSMemory = 2101,
        InvalidEndpointNumber = 2102,
        XferTimeout = 3001,
        XferIncomplete = 3002,
        StreamNotStarted = 3003,
        NoXferPending = 3004,
        XferQueueFull = 3005,
        DeviceNotResponding = 4001,
        DeviceIsBlackListed = 4101,
        DeviceNotAvailable = 4102,
        DeviceNotLocked = 4103,
        InfoNotInitialised = 4104,
        FunctionNotImplemented = 5001,
        ErrX = 99999
    }

    /// <summary>
    /// Only DevicePath has an explicit value. The rest follow in declaration order, so inserting a
    /// member shifts every later value.
    /// </summary>
    public enum CsaDevInfo       // Information that can be queried from a device
    {
        DevicePath = 0, // Instance path of the device
        SystemUQID,     // Unique ID OS assigns to each handle
        VendorID,       // VID in the USB device descriptor
        ProductID,      // PID in the USB device descriptor
        VendorDesc,     // Vendor description part of the USB device descriptor
        ProductDesc,    // Product description part of the USB device descriptor
        SerialNum,      // Unique serial number part of the USB device descriptor
        IsBlacklisted,  // Device is blacklisted for some connections
        IsAttached,     // True if the device is attached
        NumEndpoints,   // Number of endpoints, including the default control pipe
        NumInterfaces,  // Number of interfaces
        InterfaceIndex, // Interface index
        /// <summary>
        /// Smallest packet size in bytes.
        /// </summary>
        MinPacketBytes,
        MaxTransferBytes,// Maximum number of bytes in a data transfer
        TransferTimeout, // Number of milliseconds before a data transfer times out
        RequestCount    // Total number of requests on a pipe (bulk, int or iso)
    }

}
