namespace DortaTor.IXNEBEX.Interfaces.Enumerations
{
	///<summary>
	///	Defines the playback status of a IXNEBEX.
	///</summary>
	public enum PlayStatus
	{
		///<summary>
		///	The FPGA playback is stopped. ( 0 )
		///</summary>
		Stopped = 0,

		///<summary>
		///	Playback is underway. ( 1 )
		///</summary>
		Playing
	}
}
