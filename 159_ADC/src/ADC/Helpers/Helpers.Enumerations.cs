namespace ADC.Helpers
{
    /// <summary>
    /// AllocSize follows the real members, so its value equals their count plus one for Unknown.
    /// </summary>
    public enum DecimationBase
    {
        Unknown = 0,
        Div2,
        Div3,
        Div5,
        AllocSize
    }

    /// <summary>
    /// Result of the JESD204 parameter check. UnsupportedChip cancels set-up; UnsupportedCapture
    /// only warns.
    /// </summary>
    internal enum JesdValidation
    {
        UnsupportedChip,
        UnsupportedCapture,
        Supported,

        // The names that the link check and the set-up wizard give these results.
        Unsupported = UnsupportedChip,
        Invalid = UnsupportedCapture,
        ExtendedRange = Supported,
    }
}
