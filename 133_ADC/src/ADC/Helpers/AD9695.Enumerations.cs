namespace ADC.Helpers
{
    internal enum JesdValidation
    {
        UnsupportedChip,
        UnsupportedCapture,
        Supported
    }

    public enum DecimationBase
    {
        Unknown = 0,
        Div2 = 1,
        Div3 = 2,
        Div5 = 3,
        /// <summary>
        /// AllocSize comes after the real entries and equals their count including Unknown, so it
        /// can size arrays indexed by this enum.
        /// </summary>
        AllocSize = 4
    }
}
