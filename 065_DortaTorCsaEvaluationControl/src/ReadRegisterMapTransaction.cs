namespace DortaTor.Csa.Evaluation.Control
{
    /// <summary>
    /// Accesses the hardware and updates all registers within the register map that do not have the
    /// <see cref="DortaTor.Csa.Evaluation.MemoryMap.RegisterState.WriteOnly"/> flag set.
    /// </summary>
    public class ReadRegisterMapTransaction : RawReadRegisterMapTransaction
    {
        /// <inheritdoc/>
        protected override bool DeviceOnly => false;
    }
}
