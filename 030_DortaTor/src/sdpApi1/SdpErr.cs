using System;
using System.Collections.Generic;

namespace sdpApi1
{
    /// <summary>
    /// Represents error codes returned by the SDP API. 
    /// </summary>
    public enum SdpErr
    {
        /// <summary>
        /// Zero is the only success value. Every other member, including ErrX at 99999, is a
        /// failure.
        /// </summary>
        Success = 0,					// Success

        /// <summary>
        /// Every later code is derived from AllocFailed, so changing this value shifts all codes
        /// from IndexNotInRange onward. For example, IndexNotInRange is 1 + 100 = 101 and
        /// GetClassDevsFailed is 1 + 1000 = 1001.
        /// </summary>
        AllocFailed = 1,				// Allocation memory has failed
        /// <summary>
        /// Codes 1 to 5 are written as literals and do not follow the offset pattern. A new low
        /// code added here must stay below 101 so it does not collide with IndexNotInRange.
        /// </summary>
        DeviceNotFound = 2,				// Device not found
        /// <summary>
        /// The numeric values are what the user sees and what callers compare against. Renumbering
        /// a member changes the meaning of any value already stored or reported.
        /// </summary>
        IllegalDeviceInstancePath = 3,	// Illegal device instance path
        InvalidArgument = 4,			// Invalid argument
        /// <summary>
        /// Members chained with + 1 depend on their position. Inserting a member in the middle of a
        /// chain renumbers every member after it. In the connection group, WinUsbInitializeFailed
        /// is 2010, WinUsbError is 2012 and UnexpectedEndpointConfig is 2013, so 2011 is not
        /// assigned.
        /// </summary>
        WaitTimeout = 5,				// Wait timeout

        /// <summary>
        /// Index not in range
        /// </summary>
        IndexNotInRange = (AllocFailed + 100),

        /// <summary>
        /// General error
        /// </summary>
        GeneralError = (IndexNotInRange + 1),

        /// <summary>
        /// Unexpected error 
        /// </summary>
        UnexpectedError = (GeneralError + 1),

        /// <summary>
        /// Buffer size too small
        /// </summary>
        BuffSizeTooSmall = (UnexpectedError + 1),

        /// <summary>
        /// SetupDiGetClassDevs failed
        /// </summary>
        GetClassDevsFailed = (AllocFailed + 1000),

        /// <summary>
        /// SetupDiEnumDeviceInterfaces failed
        /// </summary>
        EnumDevicesFailed = (GetClassDevsFailed + 1),

        /// <summary>
        /// SetupDiGetDeviceInterfaceDetail failed
        /// </summary>
        GetDeviceDetailsFailed = (EnumDevicesFailed + 1),

        /// <summary>
        /// Expected to receive primary device
        /// </summary>
        ExpectedPrimaryDevice = (GetClassDevsFailed + 100),

        /// <summary>
        /// Found more than MAXGUIDS set of devices
        /// </summary>
        MaxGuidsExceeded = (ExpectedPrimaryDevice + 1),

        /// <summary>
        /// Driver does not support class GUID
        /// </summary>
        IllegalDriverClassGuid = (MaxGuidsExceeded + 1),

        /// <summary>
        /// More devices exist in the device list
        /// </summary>
        MoreDevsInList = (IllegalDriverClassGuid + 1),

        /// <summary>
        /// Device already connected
        /// </summary>
        AlreadyConnectedToDevice = (GetClassDevsFailed + 1000),

        /// <summary>
        /// Device is connected to another SDP application
        /// </summary>
        DeviceInUse = (AlreadyConnectedToDevice + 1),

        /// <summary>
        /// Device queue is empty
        /// </summary>
        DeviceQEmpty = (DeviceInUse + 1),

        /// <summary>
        /// Failed getting read-pipe handle
        /// </summary>
        FailedToGetReadHandle = (DeviceQEmpty + 1),

        /// <summary>
        /// Failed getting write-pipe handle
        /// </summary>
        FailedToGetWriteHandle = (FailedToGetReadHandle + 1),

        /// <summary>
        /// Maximum number of connections exceeded
        /// </summary>
        MaxConnectionsExceeded = (FailedToGetWriteHandle + 1),

        /// <summary>
        /// Either failed to create mutex or event.
        /// Exact reason can be accessed by checking WindowsError.
        /// </summary>
        AppSyncError = (MaxConnectionsExceeded + 1),

        /// <summary>
        /// Exceeded maximum number of associated devices
        /// </summary>
        MaxAsocDevsExceeded = (AppSyncError + 1),

        /// <summary>
        /// Failed getting device file handle
        /// </summary>
        FailedToGetDevFileHandle = (MaxAsocDevsExceeded + 1),

        /// <summary>
        /// WinUsb_Intialize failed. 
        /// Causes:
        /// 1) Bad setup of device once plugged in. The device enumerates but does not have registry entries.
        /// 2) The device does not support the correct driver. The wrong inf may have been selected. 
        /// </summary>
        WinUsbInitializeFailed = (FailedToGetDevFileHandle + 1),

        /// <summary>
        /// Append error with WindowsError.
        /// </summary>
        WinUsbError = (WinUsbInitializeFailed + 2),

        /// <summary>
        /// Device Configuration not as expected.
        /// </summary>
        UnexpectedEndpointConfig = (WinUsbInitializeFailed + 3),

        /// <summary>
        /// Failed mapping shared memory
        /// </summary>
        FailedToMapSMemory = (AlreadyConnectedToDevice + 100),

        /// <summary>
        /// Invalid pipe number
        /// </summary>
        InvalidEndpointNumber = (FailedToMapSMemory + 1),

        /// <summary>
        /// Transfer timeout
        /// </summary>
        XferTimeout = (GetClassDevsFailed + 2000),

        /// <summary>
        /// Transfer incomplete (aka early return was requested)
        /// </summary>
        XferIncomplete = (XferTimeout + 1),

        /// <summary>
        /// Streaming not started
        /// </summary>
        StreamNotStarted = (XferIncomplete + 1),

        /// <summary>
        /// No transfer is pending
        /// </summary>
        NoXferPending = (StreamNotStarted + 1),

        /// <summary>
        /// Queue is full
        /// </summary>
        XferQueueFull = (NoXferPending + 1),

        /// <summary>
        /// Device is not responding
        /// </summary>
        DeviceNotResponding = (GetClassDevsFailed + 3000),

        /// <summary>
        /// The device is blacklisted
        /// </summary>
        DeviceIsBlackListed = (DeviceNotResponding + 100),

        /// <summary>
        /// Device is not available
        /// </summary>
        DeviceNotAvailable = (DeviceIsBlackListed + 1),

        /// <summary>
        /// Device not locked
        /// </summary>
        DeviceNotLocked = (DeviceNotAvailable + 1),

        /// <summary>
        /// Device info struct not initialised 
        /// </summary>
        InfoNotInitialised = (DeviceNotLocked + 1),

        /// <summary>
        /// Function not implemented
        /// </summary>
        FunctionNotImplemented = (GetClassDevsFailed + 4000),

        /// <summary>
        /// ERR_X
        /// </summary>
        ErrX = 99999
    }
}
