namespace IXNEBEXDownloader
{
    /// <summary>
    /// Outcome codes of a firmware update: 0 when it succeeded, or a request that the device be
    /// reset.
    /// </summary>
    public enum FirmwareUpdateResult
    {
        Success = 0,
        ResetDevice = 1
    }
}
