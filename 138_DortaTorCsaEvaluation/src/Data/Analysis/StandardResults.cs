#pragma warning disable 1591

namespace DortaTor.Csa.Evaluation.Data.Analysis
{
    /// <summary>
    /// Standard analysis results that will be shown by default through an AnalysisResults node
    /// </summary>
    public sealed class StandardResults
    {
        /// <summary>
        /// Shown text, such as "Dynamic Range", kept exactly as passed to the constructor.
        /// </summary>
        private readonly string name;
        /// <summary>
        /// Lower-case key without spaces, computed from name once; like name it is readonly and
        /// never changes for the instance.
        /// </summary>
        private readonly string uniqueId;

        /// <summary>
        /// Private, so the static readonly fields below are the only instances that can exist.
        /// </summary>
        private StandardResults(string name)
        {
            this.name = name;
            // Invariant lower-casing keeps the key the same under any culture. Only spaces become
            // hyphens and every other character stays, so "SNR FS" gives "snr-fs", "Noise / Hz"
            // gives "noise-/-hz" and "DC (Image) Power" gives "dc-(image)-power". A null name
            // would throw here.
            this.uniqueId = name.ToLowerInvariant().Replace(' ', '-');
        }

        public string Name => this.name;

        /// <summary>
        /// Read-only view of the key built in the constructor; use it where a lower-case,
        /// space-free form of Name is needed.
        /// </summary>
        public string UniqueId => this.uniqueId;

        /// <summary>
        /// Returns the display name, so an instance prints as its label in string interpolation or
        /// any display that calls ToString.
        /// </summary>
        public override string ToString()
        {
            return this.name;
        }

        /// <summary>
        /// Static fields are initialized in textual order when the class is first used. Each field
        /// calls the private constructor once, so every result kind exists as exactly one shared
        /// object.
        /// </summary>
        public static readonly StandardResults Unknown = new StandardResults("Unknown");
        public static readonly StandardResults Time = new StandardResults("Time");
        public static readonly StandardResults Date = new StandardResults("Date");
        public static readonly StandardResults SNR = new StandardResults("SNR");
        public static readonly StandardResults SNRFS = new StandardResults("SNR FS");
        public static readonly StandardResults SFDR = new StandardResults("SFDR");
        public static readonly StandardResults THD = new StandardResults("THD");
        public static readonly StandardResults SINAD = new StandardResults("SINAD");
        public static readonly StandardResults DynamicRange = new StandardResults("Dynamic Range");
        public static readonly StandardResults NoisePerHz = new StandardResults("Noise / Hz");
        /// <summary>
        /// Silences StyleCop's documentation spelling rule for the next field only.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1650:ElementDocumentationMustBeSpelledCorrectly", Justification = "Reviewed")]
        public static readonly StandardResults AvgBinNoise = new StandardResults("Avg Bin Noise");
        /// <summary>
        /// The DC entries pair a frequency and a power, each with an "(Image)" twin whose name
        /// inserts "(Image)" after "DC".
        /// </summary>
        public static readonly StandardResults DCFreq = new StandardResults("DC Frequency");
        public static readonly StandardResults DCPow = new StandardResults("DC Power");
        public static readonly StandardResults DCImagePow = new StandardResults("DC (Image) Power");
        public static readonly StandardResults DCImageFreq = new StandardResults("DC (Image) Frequency");
        /// <summary>
        /// Harmonics 2 through 6 each get a power and an "(Image)" power here; the matching
        /// frequencies and image frequencies follow in the same order below.
        /// </summary>
        public static readonly StandardResults Harm2Pow = new StandardResults("Harm 2 Power");
        public static readonly StandardResults Harm2ImagePow = new StandardResults("Harm 2 (Image) Power");
        public static readonly StandardResults Harm3Pow = new StandardResults("Harm 3 Power");
        public static readonly StandardResults Harm3ImagePow = new StandardResults("Harm 3 (Image) Power");
        public static readonly StandardResults Harm4Pow = new StandardResults("Harm 4 Power");
        public static readonly StandardResults Harm4ImagePow = new StandardResults("Harm 4 (Image) Power");
        public static readonly StandardResults Harm5Pow = new StandardResults("Harm 5 Power");
        public static readonly StandardResults Harm5ImagePow = new StandardResults("Harm 5 (Image) Power");
        public static readonly StandardResults Harm6Pow = new StandardResults("Harm 6 Power");
        public static readonly StandardResults Harm6ImagePow = new StandardResults("Harm 6 (Image) Power");
        public static readonly StandardResults Harm2Freq = new StandardResults("Harm 2 Frequency");
        public static readonly StandardResults Harm2ImageFreq = new StandardResults("Harm 2 (Image) Frequency");
        public static readonly StandardResults Harm3Freq = new StandardResults("Harm 3 Frequency");
        public static readonly StandardResults Harm3ImageFreq = new StandardResults("Harm 3 (Image) Frequency");
        public static readonly StandardResults Harm4Freq = new StandardResults("Harm 4 Frequency");
        public static readonly StandardResults Harm4ImageFreq = new StandardResults("Harm 4 (Image) Frequency");
        public static readonly StandardResults Harm5Freq = new StandardResults("Harm 5 Frequency");
        public static readonly StandardResults Harm5ImageFreq = new StandardResults("Harm 5 (Image) Frequency");
        public static readonly StandardResults Harm6Freq = new StandardResults("Harm 6 Frequency");
        public static readonly StandardResults Harm6ImageFreq = new StandardResults("Harm 6 (Image) Frequency");
        /// <summary>
        /// Worst Other follows the same frequency, power and "(Image)" pairing as the harmonics.
        /// </summary>
        public static readonly StandardResults WorstOtherFreq = new StandardResults("Worst Other Frequency");
        public static readonly StandardResults WorstOtherImageFreq = new StandardResults("Worst Other (Image) Frequency");
        public static readonly StandardResults WorstOtherPow = new StandardResults("Worst Other Power");
        public static readonly StandardResults WorstOtherImagePow = new StandardResults("Worst Other (Image) Power");
        /// <summary>
        /// Fund, Fund 1 and Fund 2 each get five entries: frequency, image frequency, power, image
        /// power and bins.
        /// </summary>
        public static readonly StandardResults FundFreq = new StandardResults("Fund Frequency");
        public static readonly StandardResults FundImageFreq = new StandardResults("Fund (Image) Frequency");
        public static readonly StandardResults FundPow = new StandardResults("Fund Power");
        public static readonly StandardResults FundImagePow = new StandardResults("Fund (Image) Power");
        public static readonly StandardResults FundBins = new StandardResults("Fund Bins");
        public static readonly StandardResults Fund1Freq = new StandardResults("Fund 1 Frequency");
        public static readonly StandardResults Fund1ImageFreq = new StandardResults("Fund 1 (Image) Frequency");
        public static readonly StandardResults Fund1Pow = new StandardResults("Fund 1 Power");
        public static readonly StandardResults Fund1ImagePow = new StandardResults("Fund 1 (Image) Power");
        public static readonly StandardResults Fund1Bins = new StandardResults("Fund 1 Bins");
        public static readonly StandardResults Fund2Freq = new StandardResults("Fund 2 Frequency");
        public static readonly StandardResults Fund2ImageFreq = new StandardResults("Fund 2 (Image) Frequency");
        public static readonly StandardResults Fund2Pow = new StandardResults("Fund 2 Power");
        public static readonly StandardResults Fund2ImagePow = new StandardResults("Fund 2 (Image) Power");
        public static readonly StandardResults Fund2Bins = new StandardResults("Fund 2 Bins");
        public static readonly StandardResults Samples = new StandardResults("Samples");
        public static readonly StandardResults SampleFreq = new StandardResults("Sample Frequency");
        /// <summary>
        /// Min through Transition Noise form one group, and the "-Q" entries at the end repeat it
        /// name for name.
        /// </summary>
        public static readonly StandardResults Min = new StandardResults("Min");
        public static readonly StandardResults Max = new StandardResults("Max");
        public static readonly StandardResults Range = new StandardResults("Range");
        public static readonly StandardResults Average = new StandardResults("Average");
        public static readonly StandardResults RMS = new StandardResults("RMS");
        public static readonly StandardResults TransNoise = new StandardResults("Transition Noise");
        /// <summary>
        /// The "#" is kept in the key, so "# of Hits" gives "#-of-hits".
        /// </summary>
        public static readonly StandardResults NumHits = new StandardResults("# of Hits");
        public static readonly StandardResults NumZeros = new StandardResults("# of Zeros");
        /// <summary>
        /// Same suppression as above, again for the next field only.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1650:ElementDocumentationMustBeSpelledCorrectly", Justification = "Reviewed")]
        public static readonly StandardResults AvgHitsPerBin = new StandardResults("Avg Hits / Bin");
        /// <summary>
        /// Each "-Q" name already holds a hyphen, so only its spaces and case change; "Transition
        /// Noise-Q" gives "transition-noise-q".
        /// </summary>
        public static readonly StandardResults MinQ = new StandardResults("Min-Q");
        public static readonly StandardResults MaxQ = new StandardResults("Max-Q");
        public static readonly StandardResults RangeQ = new StandardResults("Range-Q");
        public static readonly StandardResults AverageQ = new StandardResults("Average-Q");
        public static readonly StandardResults RMSQ = new StandardResults("RMS-Q");
        public static readonly StandardResults TransNoiseQ = new StandardResults("Transition Noise-Q");
    }
}
