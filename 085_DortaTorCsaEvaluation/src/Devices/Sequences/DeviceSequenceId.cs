namespace DortaTor.Csa.Evaluation.Devices.Sequences
{
    /// <summary>
    /// Represents a unique ID for each of the various standard sequences of actions that a device can perform.
    /// </summary>
    public enum DeviceSequenceId
    {
        /// <summary>
        /// Custom is pinned to zero so it is the default value; the later IDs follow in declaration
        /// order.
        /// </summary>
        Custom = 0,
        ApplySettings,
        ReadSettings,
        DiffSettings,
        Reset,
        AutoApply,
        CheckState,
        Setup,
        ReadGpios,
        WriteGpios,
        DetectChips,
        ConfigureChannels,
        AsyncDataCapture,
        DataCapture,
        WaitOnDataCapture,
        StopCapture,
        CreateNewScript,
        RawCaptureToFile,
        WaitOnRawCaptureToFile,
        FpgaImageLoad,
        GpioToggle,
        ShowPins,
        PrepareCapture,
        ReadBufUnderRun,
        PollingCommandSequence,
        Polling,
        DataCaptureComplete,
        PollJesdStat,

        // Sequences of the ADC capture chips, their FPGA chips and boards.
        BlockSetup,
        ApplyPreCaptureSettings,
        LinkState,
        PreChipInit,
        AD_DataCaptureDevice_ApplySettings,
        Configure,
        Boot,
        ResetChip,
        RESET = Reset
    }
}
