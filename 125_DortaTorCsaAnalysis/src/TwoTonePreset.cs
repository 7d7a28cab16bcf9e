/*
 * Builds the band list for a two-tone FFT analysis. The list holds a DC band, two fundamentals
 * found by power search, harmonics 2 through 6 of each tone, six intermodulation products and a
 * worst-other spur band. Bands are added in a fixed order. The fundamentals are tagged "f1" and
 * "f2", and the later bands use those tags in their location expressions, so the fundamentals come
 * ahead of every band that refers to them.
 */
using DortaTor.Csa.Analysis.Enumerations;

namespace DortaTor.Csa.Analysis
{
    /// <summary>
    /// This class represents a two-tone FFT analysis.
    /// </summary>
    public class TwoTonePreset : FftAnalysisPresetBase
    {

        #region Construction

        public TwoTonePreset()
        {
            
        }

        #endregion

        #region Base Class Overrides

        /// <summary>
        /// Each call builds a new list. Every band is sized in bins: 6 for DC, 10 for each
        /// fundamental and 3 for all the others.
        /// </summary>
        public override FrequencyBandList Preset( double[] sampleData, double samplingFreq, int isComplex, int binLeakage,
                                                  double fund1, double fund2 )
        {
            FrequencyBand fb;
            FrequencyBandList oList = new FrequencyBandList();

            // The DC band sits at location "0", is found by frequency and is marked SpurExclude.
            fb = new FrequencyBand( "DC", string.Empty, "0", "6",
                                    FrequencyBandUnits.Bins, PowerCalculationMode.SpurExclude, string.Empty,
                                    LocateMethod.Frequency, string.Empty );
            oList.Add( fb );

            // fundamental 1 (reference tone)
            fb = new FrequencyBand( "Fund 1", string.Empty, string.Empty, "10",
                                   FrequencyBandUnits.Bins, PowerCalculationMode.Reference, string.Empty,
                                   LocateMethod.NextMaxPower, "f1" );
            // Both fundamentals set this flag. They have no location expression and are found with
            // NextMaxPower instead.
            fb.DoAdjustFoundFrequency = true;
            oList.Add( fb );

            // fundamental 2 (spurAnalysis exclusion region) - frequency unknown
            fb = new FrequencyBand( "Fund 2", string.Empty, string.Empty, "10",
                                    FrequencyBandUnits.Bins, PowerCalculationMode.SpurExclude, string.Empty,
                                    LocateMethod.NextMaxPower, "f2" );
            // Fund 2 matches Fund 1 except that it uses SpurExclude rather than Reference and is
            // tagged "f2".
            fb.DoAdjustFoundFrequency = true;
            oList.Add( fb );

            // N x F1 (harmonic)
            for (int i=2;i<7;i++)
            {
                // With i running from 2 to 6, this adds five unnamed bands, "2 * f1" through "6 *
                // f1".
                string numPart = i.ToString();
                fb = new FrequencyBand( string.Empty, string.Empty, numPart + " * f1", "3", FrequencyBandUnits.Bins,
                                        PowerCalculationMode.Harmonic, string.Empty, LocateMethod.Frequency, string.Empty );
                oList.Add( fb );
            }

            // N x F2 (harmonic)
            for ( int i = 2; i < 7; i++ )
            {
                // This is the same loop for f2, so the harmonic loops add ten bands in all.
                string numPart = i.ToString();
                fb = new FrequencyBand( string.Empty, string.Empty, numPart + " * f2", "3", FrequencyBandUnits.Bins,
                                        PowerCalculationMode.Harmonic, string.Empty, LocateMethod.Frequency, string.Empty );
                oList.Add( fb );
            }

            // F1+F2 (2nd order IMD)
            fb = new FrequencyBand( "F1 + F2", "F1 + F2", "f1 + f2", "3", FrequencyBandUnits.Bins,
                PowerCalculationMode.Harmonic, string.Empty, LocateMethod.Frequency, string.Empty );
            // Intermodulation bands reuse Harmonic mode. For example, f1 = 10 MHz and f2 = 11 MHz
            // give f1 + f2 = 21 MHz here and f2 - f1 = 1 MHz next.
            oList.Add( fb );

            // F2-F1 (2nd order IMD)
            fb = new FrequencyBand( "F2 - F1", "F2 - F1", "f2 - f1", "3", FrequencyBandUnits.Bins,
                PowerCalculationMode.Harmonic, string.Empty, LocateMethod.Frequency, string.Empty );
            oList.Add( fb );

            // 2F1-F2 (3rd order IMD)
            fb = new FrequencyBand( "2F1 - F2", "2F1 - F2", "2 * f1 - f2", "3", FrequencyBandUnits.Bins,
                PowerCalculationMode.Harmonic, string.Empty, LocateMethod.Frequency, string.Empty );
            // With the same tones, 2 * f1 - f2 = 9 MHz, 2 * f1 + f2 = 31 MHz, 2 * f2 - f1 = 12 MHz
            // and 2 * f2 + f1 = 32 MHz.
            oList.Add( fb );

            // 2F1+F2 (3rd order IMD)
            fb = new FrequencyBand( "2F1 + F2", "2F1 + F2", "2 * f1 + f2", "3", FrequencyBandUnits.Bins,
                PowerCalculationMode.Harmonic, string.Empty, LocateMethod.Frequency, string.Empty );
            oList.Add( fb );

            // 2F2-F1 (3rd order IMD)
            fb = new FrequencyBand( "2F2 - F1", "2F2 - F1", "2 * f2 - f1", "3", FrequencyBandUnits.Bins,
                PowerCalculationMode.Harmonic, string.Empty, LocateMethod.Frequency, string.Empty );
            oList.Add( fb );

            // 2F2+F1 (3rd order IMD)
            fb = new FrequencyBand( "2F2 + F1", "2F2 + F1", "2 * f2 + f1", "3", FrequencyBandUnits.Bins,
                PowerCalculationMode.Harmonic, string.Empty, LocateMethod.Frequency, string.Empty );
            oList.Add( fb );

            // worst other
            fb = new FrequencyBand( "Worst Other", "+", string.Empty, "3", FrequencyBandUnits.Bins,
                                    PowerCalculationMode.SpurInclude, string.Empty, LocateMethod.NextMaxPower,
                                    string.Empty );
            // Worst Other has no location expression, is found with NextMaxPower, uses SpurInclude
            // and is flagged as excluded from the frequency calculation.
            fb.IsExcludedFromFreqCalc = true;
            oList.Add( fb );

            // The list holds 20 bands: 1 DC, 2 fundamentals, 10 harmonics, 6 intermodulation
            // products and 1 worst other.
            return ( oList );
        }

        #endregion

    }
}
