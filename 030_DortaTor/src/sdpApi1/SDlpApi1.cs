namespace sdpApi1
{
	/// <summary>
	/// Device CallBack event handler to handle Attachment or Removal
	/// DevNum    =   DevNum,
    /// EventType = one of the CsaDevEvt values
    /// </summary>
    /// <param name="DevNum">
    /// Device Number
    /// </param>
    /// <param name="EventType">
    /// The value can be any one of the CsaDevEvt values
    /// </param>

	public delegate void DeviceEvent(int DevNum, CsaDevEvt EventType);
}
