/// <summary>
/// Carries the device number and endpoint for an asynchronous transfer.
/// </summary>
public struct AsyncXferInfo
{	// structure to hold info used in async transfers
	public int devNum;		// current device number
	public int endpoint;	// current endpoint address
};
