namespace DortaTor.Peitho
{
    using DortaTor.Hermes;

    /// <summary>
    /// Base for feature groups that inherit their settings from a device context.
    /// </summary>
    public abstract class FeatureSet : ChildExecutionContext
    {
        /// <summary>
        /// Builds each call of the generated feature sets and reads its reply; its buffer comes
        /// from the device context's buffer manager.
        /// </summary>
        protected readonly HermesClient client;

        public FeatureSet() : base()
        {

        }

        protected FeatureSet(ExecutionContextBase deviceContext) : base(deviceContext)
        {
            this.client = new HermesClient(this.BufferManager);
        }
    }
}
