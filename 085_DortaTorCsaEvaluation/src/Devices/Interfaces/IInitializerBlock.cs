namespace DortaTor.Csa.Evaluation.Devices.Interfaces
{
    /// <summary>
    /// Describes a block that is to be used as an initializing (or "tune") block
    /// </summary>
    public interface IInitializerBlock
    {
        /// <summary>
        /// Runs the initializing, or tune, step for this block.
        /// </summary>
        void Initialize();
    }
}
