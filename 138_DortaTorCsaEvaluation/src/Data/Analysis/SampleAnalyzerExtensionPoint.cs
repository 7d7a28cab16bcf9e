using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Plugins.Extensions;


namespace DortaTor.Csa.Evaluation.Data.Analysis
{
    /// <summary>Extension point for  <ref>ISampleAnalyzer.</ref></summary>
    public class SampleAnalyzerExtensionPoint : ExtensionPoint, IAnalyzerFactory
    {
        // Used to get analyzer instances
        private IGenericFactory factory;

        /// <summary>Construct a  <ref>SampleAnalyzerExtensionPoint</ref>  instance.</summary>
        /// <param name="factory">Factory to use to get / release analyzers</param>
        public SampleAnalyzerExtensionPoint(IGenericFactory factory) : base(typeof(ISampleAnalyzer))
        {
            factory.AssertNotNull("factory");
            this.factory = factory;
        }


        /// <summary>Get an  <ref>ISampleAnalyzer</ref> instance by  id .</summary>
        /// <param name="extensionId">Id of analyzer to get</param>
        /// <returns>The appropriate  <ref>ISampleAnalyzer</ref> implementation</returns>
        public ISampleAnalyzer GetAnalyzer(string extensionId)
        {
            // Try get extension
            Extension analyzerExtension;
            // If no extension matches, the id is passed on as it is, and the factory decides how
            // to handle an unknown id.
            if (TryGetExtension(extensionId, out analyzerExtension))
            {
                // Assign extensionId so factory understands it
                extensionId = analyzerExtension.ExtensionId;
            }

            // Every analyzer obtained here should be handed back through ReleaseAnalyzer.
            return factory.GetById<ISampleAnalyzer>(extensionId);
        }


        /// <summary>Release an instance of  <ref>ISampleAnalyzer</ref> .</summary>
        /// <param name="analyzer">The instance to release</param>
        public void ReleaseAnalyzer(ISampleAnalyzer analyzer)
        {
            factory.Release(analyzer);
        }


        /// <inheritdoc />
        protected override void DoProcess(Extension extension)
        {
        }


        /// <inheritdoc />
        protected override bool DoRemoveExtension(Extension extension)
        {
            // Removal always reports success, because this point keeps no state per extension.
            return true;
        }
    }
}
