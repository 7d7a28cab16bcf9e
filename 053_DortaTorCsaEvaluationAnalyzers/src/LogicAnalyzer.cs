using DortaTor.Csa.Evaluation.Data.Analysis;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Settings;
using DortaTor.Csa.Evaluation.Analyzers.Settings;

namespace DortaTor.Csa.Evaluation.Analyzers
{
    /// <summary>
    /// Logic Analyzer class that returns a digital bit - not used at this time.
    /// </summary>
    public class LogicAnalyzer : AnalyzerBase, ILogicAnalyzer
    {
        private LogicAnalysisSettings settings;
        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="settings">Logic Analysis Settings</param>
        public LogicAnalyzer(LogicAnalysisSettings settings)
            : base(settings)
        {
            this.settings = settings;
        }

        /// <summary>
        /// The explicit interface member always returns null, so callers through ISampleAnalyzer
        /// get no analyzed data.
        /// </summary>
        IXyAnalysisData ISampleAnalyzer<IXyAnalysisData>.GetAnalyzedData()
        {
            return null;
        }

        /// <summary>
        /// Always returns null, because this analyzer produces no samples.
        /// </summary>
        public double[] GetAnalyzedData()
        {
            return null;
        }

        /// <summary>
        /// Sample analyzer processes data and returns nothing
        /// </summary>
        /// <param name="data">Sample Data</param>
        public override void ProcessData(ISampleData data)
        {
        }

        /// <summary>
        /// Analyzed data is ultimately what is returned.
        /// </summary>
        /// <returns>Analyzed data</returns>
        protected override object DoGetAnalyzedData()
        {
            // Always null. No processing takes place, since ProcessData is empty.
            return null;
        }
    }
}
