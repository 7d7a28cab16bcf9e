namespace DortaTor.Peitho
{
    /// <summary>
    /// Base for feature groups that inherit their settings from a device context.
    /// </summary>
    public abstract class FeatureSet : ChildExecutionContext
    {
        public FeatureSet() : base()
        {

        }

        protected FeatureSet(ExecutionContextBase deviceContext) : base(deviceContext)
        {

        }
    }
}
