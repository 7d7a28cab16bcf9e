namespace DortaTor.Csa.Hardware
{
    using DortaTor.Csa.Hardware.Enumerations;
    using DortaTor.Csa.Transactions;

    /// <summary>
    /// This transaction asserts that two <see cref="HardwareState" /> Properties are equal or returns true without assertion.
    /// </summary>
    public class AssertEqualTransaction : AssertEqualTransaction<HardwareState>
    {
    }
}
