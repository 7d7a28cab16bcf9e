namespace sdpApi1
{
	#region Csa  Device  API  enumeration  constants
	/// <summary>
	/// Device Events
	/// </summary>
	public enum CsaDevEvt:int
	{
		/// <summary>
		/// No Event is occurring
		/// </summary>
		NoEvent			=       0  ,
		/// <summary>
		/// A device is attaching (applicable for Ekit04)
		/// </summary>
		Attach			=       1  ,
		/// <summary>
		/// A device is detaching (applicable for Ekit04)
		/// </summary>
		Detach			=       2  ,
		/// <summary>
		/// The Device Driver for a detached device has been removed
		/// </summary>
		Removed			=       3  ,
		/// <summary>
		/// Further device events beyond attach, detach and removal.
		/// </summary>
		AppRequest		=       4  ,
		HandleClosed	=       5
	}
	/// <summary>
	/// USB Device Info types
	/// </summary>
	public enum CsaDevInfo:int
	{
		/// <summary>
		/// Selectors for querying a device property. The numeric values are passed as-is, so they
		/// must not be renumbered.
		/// </summary>
		DevicePath		=     0  ,
		SystemUQID		=	  1  ,
		VendorID		=     2  ,
		ProductID		=     3  ,
		VendorDesc		=     4  ,
		ProductDesc		=     5  ,
		SerialNum		=     6  ,
		/// <summary>
		/// see WM_DEVICE_CHANGE message, values: BOOL TRUE=(Attach, Detach), FALSE=Removed
		/// </summary>
		IsBlacklisted   =     7  ,  
		/// <summary>
		/// returns TRUE if device is configured and system handle is open
		/// NOTE: not all devices/drivers exhibit valid operation with system handle open.
		/// </summary>
		IsAttached      =     8  ,
		/// <summary>
		/// number of device endpoints, excluding required default pipe at Endpoint0
		/// </summary>
		NumEndpoints    =     9  ,
		/// <summary>
		/// total number of interfaces
		/// </summary>
		NumInterfaces	=	 10  ,
		/// <summary>
		/// current device selection
		/// </summary>
		InterfaceIndex	=	 11  ,
		/// <summary>
		/// returns the FIFO fill level and packet size for endpoint
		/// Device supports high speed USB 2.0 at 1024 bytes max packet length per USB specification.
		/// </summary>
		MinPacketBytes	=	 12  ,

		/// <summary>
		/// maximum bytes supported per request xfer
		/// </summary>
		MaxTransferBytes=	 13  ,
		/// <summary>
		/// max pipe transfer time out value (default is 0 for infinite wait for transfer completion)
		/// </summary>
		TransferTimeout	=	 14  ,
		/// <summary>
		/// Last selector in the list.
		/// </summary>
		RequestCount	=    15
	}
	#endregion
}
