namespace Support.IIO
{
    /// <summary>
    /// The handler names that the IIO controller (Hardware.IIOSupport's IIOController) supports, as the
    /// boards, chips and sequences of this plug-in look them up; Reset names the chips' reset sequence.
    /// </summary>
    public static class SupportedIIOHandlers
    {
        public const string GetIIOContext = "GetIIOContextHandler";
        public const string PollDevice = "PollDeviceHandler";
        public const string SetTimeout = "SetTimeoutHandler";
        public const string RunDataCapture = "RunDataCaptureHandler";
        public const string RunWaveformGen = "RunWaveformGenHandler";
        public const string ReadStringAttribute = "ReadAttributeHandler";
        public const string WriteStringAttribute = "WriteAttributeHandler";
        public const string ReadRegister = "ReadRegisterHandler";
        public const string WriteRegister = "WriteRegisterHandler";
        public const string SetupFpga = "SetupFpgaHandler";
        public const string ReadDeviceTreeProperties = "ReadDeviceTreePropertiesHandler";
        public const string WriteDeviceTreeProperties = "WriteDeviceTreePropertiesHandler";
        public const string FirmwareLoad = "FirmwareLoad";
        public const string Reset = "Reset";
    }
}
