/*
 * Runs one FFT analyzer per input sample, all in parallel and all with the same settings. It then
 * measures each source's phase against a reference source and wraps the difference into the range
 * -π to π. It reports the difference in seconds, degrees or radians. Results are stored per source
 * path, and the first source's entry also carries every phase difference. ProcessMultiple must run
 * before GetAnalysisResults or GetAnalyzedData, because it rebuilds the analyzers list and
 * ResultsDictionary on each call.
 */
using DortaTor.Csa.Evaluation.Analyzers.Settings;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Analysis;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Validation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DortaTor.Csa.Evaluation.Analyzers.CommonFFT
{
    using System.Xml.Linq;

    public class MultiFFTAnalyzer : MultiAnalyzerBase, IFFTAnalyzer
    {
        #region Members

        private readonly IAnalyzerFactory analyzerFactory;
        private readonly MultiFFTSettings settings;
        /// <summary>
        /// Rebuilt on every ProcessMultiple call and later read by the explicit GetAnalyzedData
        /// implementation.
        /// </summary>
        private readonly List<AnalyzerInfo> analyzers = new List<AnalyzerInfo>();

        /// <summary>
        /// Pairs a source's dotted path and id with the analyzer created for it and the sample that
        /// analyzer will process.
        /// </summary>
        private class AnalyzerInfo
        {
            public AnalyzerInfo(string path, int sourceId, IFFTAnalyzer analyzer, ISampleData data)
            {
                this.Path = path;
                this.Analyzer = analyzer;
                this.Data = data;
                this.SourceId = sourceId;
            }

            public string Path { get; }

            public int SourceId { get; }

            public IFFTAnalyzer Analyzer { get; }

            /// <summary>
            /// Settable so the sample can be released once it has been processed.
            /// </summary>
            public ISampleData Data { get; set; }

            /// <summary>
            /// For example, a path of "a.b.Channel One" gives "channel-one", using
            /// invariant-culture lowercasing.
            /// </summary>
            public string FormattedSourceName()
            {
                return this.SourceName().ToLower(System.Globalization.CultureInfo.InvariantCulture).Replace(" ", "-");
            }

            public string SourceName()
            {
                // Takes the last dot-separated segment, so a path with no dot returns the whole
                // path.
                return this.Path.Split('.').Last();
            }
        }

        #endregion

        #region Constructors

        public MultiFFTAnalyzer(MultiFFTSettings settings, IAnalyzerFactory analyzerFactory) : base(settings)
        {
            this.analyzerFactory = analyzerFactory;
            this.analyzerFactory.AssertNotNull(nameof(analyzerFactory));
            this.settings = settings;
        }

        #endregion

        #region Properties

        public bool IsComplex { get; }

        #endregion

        #region Public_Methods

        public override void ProcessMultiple(IEnumerable<ISampleData> data)
        {
            // Drops analyzers and results from the previous call, so the outputs reflect only this
            // batch.
            this.analyzers.Clear();

            this.ClearResultData();
            this.ResultsDictionary.Clear();

            // The settings are serialized once here and restored into every child analyzer, so
            // each child analyzes with identical settings.
            XElement singleSettings = XElement.Parse(this.Settings.Settings.SerializeToXmlString());

            foreach (ISampleData sample in data)
            {
                // A fresh analyzer is created for each sample. The cast throws if the factory
                // returns something that is not an IFFTAnalyzer.
                IFFTAnalyzer calc = (IFFTAnalyzer)this.analyzerFactory.GetAnalyzer("FFT");
                if (calc is CommonFFTAnalyzer commonFFTAnalyzer)
                {
                    // Phase data is read later through TryGetPhase, which only accepts
                    // CommonFFTAnalyzer instances.
                    commonFFTAnalyzer.UsePhaseInfo = true;
                }

                // The source path and id come from the first history entry only. A sample with no
                // history aborts the whole call before any analyzer runs.
                if (sample.DataHistory.Any())
                {
                    var dataInfo = new DataMetaInformation(sample.DataHistory.First());
                    this.analyzers.Add(new AnalyzerInfo(dataInfo.SourcePath, dataInfo.SourceId, calc, sample));
                }
                else
                {
                    throw new InvalidOperationException("Analyzer must meta information defining a source path");
                }
            }

            Action<AnalyzerInfo> action = analyzerInfo =>
            {
                analyzerInfo.Analyzer.Settings.Settings.RestoreSettings(singleSettings);
                analyzerInfo.Analyzer.ProcessData(analyzerInfo.Data);
                // Releases the sample reference once it has been analyzed.
                analyzerInfo.Data = null;
            };

            // Each parallel action touches only its own AnalyzerInfo, so the child analyzers share
            // no state while they run.
            Parallel.ForEach(this.analyzers, action);

            AnalysisResultParameter<double> phaseResult = null;
            DeviceParameterCollection phaseDifferences = new DeviceParameterCollection();
            var firstAnalyzer = this.analyzers.FirstOrDefault();

            // A difference needs at least two sources. With zero or one source, phaseDifferences
            // stays empty.
            if (firstAnalyzer != null && this.analyzers.Count > 1)
            {
                // The reference is the source whose name matches settings.ReferenceChannel,
                // ignoring case. If none matches, the first source is used.
                var referenceAnalyzer = this.analyzers.FirstOrDefault(a => a.SourceName().EqualsIgnoreCase(this.settings.ReferenceChannel)) ?? firstAnalyzer;

                // If the reference analyzer has no readable phase, no differences are produced at
                // all.
                if (this.TryGetPhase(referenceAnalyzer.Analyzer, out var referencePhase))
                {
                    VirtualRangeValidator<double> phaseValidator = new VirtualRangeValidator<double>(-Math.PI, Math.PI, double.Epsilon, Prefixes.None, Units.Radians);
                    VirtualRangeValidator<double> phaseDegreeValidator = new VirtualRangeValidator<double>(-180.0, 180.0, double.Epsilon, Prefixes.None, Units.Degrees);
                    VirtualRangeValidator<double> phaseSecondsValidator = new VirtualRangeValidator<double>(-Math.PI, Math.PI, double.Epsilon, Prefixes.None, Units.Seconds);

                    var count = 0;
                    // Sources are excluded by SourceId, so any source that shares the reference's
                    // id is skipped as well.
                    foreach (var analyzer in this.analyzers.Where(a => a.SourceId != referenceAnalyzer.SourceId))
                    {
                        if (this.TryGetPhase(analyzer.Analyzer, out double phase))
                        {
                            string analysisResultName = referenceAnalyzer.SourceName() + " to " + analyzer.SourceName() + " Phase";
                            // Ids run "phase-difference", "phase-difference-1",
                            // "phase-difference-2" and so on. count only advances for sources
                            // whose phase was read.
                            string resultUniqueId = count == 0 ? "phase-difference" : $"phase-difference-{count}";

                            count++;
                            var difference = phase - referencePhase;
                            // Wraps the difference into the range -π to π. For example, a phase of
                            // 3.0 against a reference of -3.0 gives 6.0, which becomes 6.0 - 2π ≈
                            // -0.283.
                            while (difference > Math.PI)
                            {
                                difference -= 2 * Math.PI;
                            }

                            while (difference < -Math.PI)
                            {
                                difference += 2 * Math.PI;
                            }

                            if (this.settings.PhaseDifferenceUnits == Units.Seconds)
                            {
                                IDeviceParameter fundDeviceParameter = null;
                                // The time offset is radians / (2π·f), using the fundamental
                                // frequency of the non-reference source. For example, π/2 at 1e6
                                // Hz gives 2.5e-7 s.
                                if (analyzer.Analyzer.GetAnalysisResults().TryGetParameter($"virtual-parameter-{StandardResults.FundFreq.UniqueId}", out fundDeviceParameter))
                                {
                                    phaseResult = new AnalysisResultParameter<double>(
                                        analysisResultName,
                                        resultUniqueId,
                                        difference / (2.0 * Math.PI * (double)fundDeviceParameter.Data),
                                        phaseSecondsValidator,
                                        -1);
                                }
                                else
                                {
                                    // A missing fundamental frequency aborts the whole call rather
                                    // than skipping that source.
                                    throw new InvalidOperationException("Fundamental frequency needed to calculate phase difference in seconds.");
                                }
                            }
                            else if (this.settings.PhaseDifferenceUnits == Units.Degrees)
                            {
                                phaseResult = new AnalysisResultParameter<double>(analysisResultName, resultUniqueId, difference * 180.0 / Math.PI, phaseDegreeValidator, -1);
                            }
                            else
                            {
                                // Any unit other than seconds or degrees reports the difference in
                                // radians.
                                phaseResult = new AnalysisResultParameter<double>(analysisResultName, resultUniqueId, difference, phaseValidator, -1);
                            }

                            phaseDifferences.Add(phaseResult);
                        }
                    }
                }
            }
            // Combines the first source's own results with all phase differences.
            DeviceParameterCollection resultsAndPhase = new DeviceParameterCollection();
            firstAnalyzer?.RunIfNotNull(a => a.Analyzer.GetAnalysisResults().ForEach(res => resultsAndPhase.Add(res)));
            phaseDifferences.ForEach(res => resultsAndPhase.Add(res));
            this.analyzers.ForEach(analyzer =>
                                       {
                                           // Throws InvalidCastException if a child analyzer does
                                           // not implement ISampleAnalyzer<IXyAnalysisData>.
                                           this.AddResultData(analyzer.Path, ((ISampleAnalyzer<IXyAnalysisData>)analyzer.Analyzer).GetAnalyzedData());
                                           this.ResultsDictionary.Add(analyzer.Path, analyzer.Analyzer.GetAnalysisResults());
                                       });

            // Overwrites the first source's entry, so the phase differences appear under the first
            // source's path even when another source is the reference.
            firstAnalyzer?.RunIfNotNull(a => this.ResultsDictionary[a.Path] = resultsAndPhase);
        }

        public override IDeviceParameterCollection GetAnalysisResults()
        {
            // Merges every source's result collection into one.
            return new MultipleDeviceParameterCollection(this.ResultsDictionary.Values.ToArray());
        }

        /// <summary>
        /// Returns the data of the first child analyzer that implements
        /// ISampleAnalyzer&lt;double[]&gt;, or null if there is none or ProcessMultiple has not
        /// run.
        /// </summary>
        double[] ISampleAnalyzer<double[]>.GetAnalyzedData() => this.analyzers.Select(a => a.Analyzer).OfType<ISampleAnalyzer<double[]>>().FirstOrDefault()?.GetAnalyzedData();

        #endregion
        #region Private_Methods

        private bool TryGetPhase(IFFTAnalyzer analyzer, out double phase)
        {
            // Only CommonFFTAnalyzer exposes a phase. For any other analyzer the method returns
            // false and phase stays 0.
            phase = 0;
            if (analyzer is CommonFFTAnalyzer commonFFT)
            {
                phase = commonFFT.PhaseOfMaxAmplitude;
                return true;
            }
            return false;
        }
        #endregion
    }
}
