namespace DortaTor.Csa.Hardware.Interfaces
{
    /// <summary>
    /// Describes the subsystem that a virtual controller reports.
    /// </summary>
    public interface IVirtualSubsystemInfo
    {
        /// <summary>
        /// The controller "Subsystem" name for virtual controllers.
        /// </summary>
        string VirtualSubsystem { get; set; }

        bool IsVirtualSubsystemDebugOnly { get; set; }
        bool HasModel { get; set; }
    }

    /// <summary>
    /// Lets a subsystem say whether it should be shown in a list.
    /// </summary>
    public interface IVirtualSubsystemInfoIsValidForDisplay
    {
        bool IsValidForDisplay { get; }
    }
}
