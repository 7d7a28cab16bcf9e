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

namespace ADC.Helpers
{
    /// <summary>
    /// The values of the chip's chip_app_mode field that the capture bindings compare against: 0 is the real
    /// (full-bandwidth) mode with no DDC.
    /// </summary>
    public static class ChipAppMode
    {
        public const int Real_Mode = 0;
    }

    /// <summary>
    /// The values of the chip's chip_i_only field: 0 passes the DDC's complex (I/Q) output through, 1 keeps I only.
    /// </summary>
    public enum ChipApplicationMode
    {
        Chip_Application_MODE_Pass_Through = 0,
        Chip_Application_MODE_I_Only = 1
    }
}
