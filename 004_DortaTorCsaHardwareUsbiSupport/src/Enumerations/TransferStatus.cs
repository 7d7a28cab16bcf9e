namespace DortaTor.Csa.Hardware.UsbiSupport.Enumerations
{
	/// <summary>
	/// None is the zero default, and the remaining values count up from 1.
	/// </summary>
	public enum TransferStatus : int
	{
		None = 0,
		Success,
		Writing,
		Reading = Writing,      // the read status poll answers the same busy code
		Failed,
		Error,                  // Transfer Exception
		Exception,              // Manager Exception
	}
}
