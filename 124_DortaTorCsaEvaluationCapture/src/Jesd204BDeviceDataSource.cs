/*
 * Builds a data source for JESD204B channel data. The constructor keeps per-channel JESD204B
 * parameters, and GenerateMetaInfo adds them to the base meta information along with a
 * "Decimation" key. DoProcessRawBytes later reads that key back, so the meta information it gets
 * must come from GenerateMetaInfo. It then turns raw bytes into sample values, thins them by the
 * decimation factor, and loads them eagerly before building the sample data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.Capture.Standard;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Numerics;

using static System.Math;

namespace DortaTor.Csa.Evaluation.Capture
{
    /// <summary>
    /// Defines the basic data source object for JESD204B data.
    /// </summary>
    public class Jesd204BDeviceDataSource : DeviceDataSource
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="device"></param>
        /// <param name="sourceInfo"></param>
        /// <param name="channelId"></param>
        /// <param name="parameters"></param>
        /// <param name="name"></param>
        public Jesd204BDeviceDataSource(IDataCaptureDevice device,
                                        DataMetaInformation sourceInfo,
                                        int channelId,
                                        StandardJesd204BParameters parameters,
                                        string name)
            : base(device, sourceInfo, channelId, name)
        {
            parameters.AssertNotNull(nameof(parameters));
            // Builds a separate parameter instance tied to this channel id instead of holding the
            // passed object.
            this.Jesd204BSettings = new StandardJesd204BParameters(parameters, channelId);
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the JESD204B level settings.
        /// </summary>
        /// <value>The jesd204 b settings.</value>
        public StandardJesd204BParameters Jesd204BSettings { get; private set; }

        #endregion

        #region overrides from DataSource

        public override IDataMetaInformation GenerateMetaInfo()
        {
            // The JESD204B keys are added to a clone rather than to the object the base returns.
            DataMetaInformation layered = (DataMetaInformation)base.GenerateMetaInfo().Clone();
            decimal sampleFrequencyHz = ActiveCaptureSettings.SampleFrequencyHz;
            layered["L"] = this.Jesd204BSettings.L;
            layered["M"] = this.Jesd204BSettings.M;
            layered["F"] = this.Jesd204BSettings.F;
            layered["Np"] = this.Jesd204BSettings.NP;
            layered["LaneLineRate"] = this.Jesd204BSettings.LaneLineRate;
            // Decimation is the global sample rate over the channel rate, truncated to an int. For
            // example, 1000 Hz over 250 Hz gives 4, and 1000 Hz over 300 Hz gives 3. A channel
            // rate of zero or below gives 1.
            layered["Decimation"] = sampleFrequencyHz > 0 ? (int)(this.Device.GlobalCaptureSettings.SampleFrequencyHz / sampleFrequencyHz) : 1;
            return layered;
        }

        #region Parsing, Decoding, Organizing

        /// <summary>
        /// Obtains single data source tuple from the passed raw data.
        /// </summary>
        /// <param name="metaInfo"></param>
        /// <param name="rawDataStream"></param>
        /// <param name="byteCount"></param>
        /// <returns></returns>
        protected override Tuple<ISampleData, bool> DoProcessRawBytes(IDataMetaInformation metaInfo,
                                                                      Stream rawDataStream,
                                                                      int byteCount)
        {
            ExceptionHelpers.AssertParameterNotNull(metaInfo, nameof(metaInfo));
            ExceptionHelpers.AssertParameterNotNull(rawDataStream, nameof(rawDataStream));
            ExceptionHelpers.AssertParameterGreaterThan(byteCount, 0, nameof(byteCount));

            int decimation = (int)metaInfo["Decimation"];
            // Integer division, so leftover bytes that don't fill a whole sample are dropped. For
            // example, 17 bytes at 2 bytes per sample give 8 samples.
            int sampleCount = byteCount / metaInfo.BytesPerSample;
            int decimatedSamples = sampleCount / decimation;

            var processedData = metaInfo.Format == BinaryNumberFormat.FloatingPoint
                                    ? Checked(this.ParseFloatingPoint(metaInfo, rawDataStream, sampleCount),
                                              sampleCount)
                                    : Checked(this.ConvertCodes(metaInfo, rawDataStream, sampleCount),
                                              sampleCount);
            // With 8 samples and decimation 2, decimatedSamples is 4, and Take caps the filtered
            // sequence at that count.
            var arrayData = new LazySegmentedArray<double>(this.RemoveDuplicatesFromUpsampling(processedData,decimation).Take(decimatedSamples), decimatedSamples);

            // no lazy loading
            arrayData.Evaluate();
            return this.GenerateSampleData(metaInfo, arrayData);
        }
        #endregion

        IEnumerable<double> RemoveDuplicatesFromUpsampling(IEnumerable<double> data, int decimation)
        {
            // In each block of 2 × decimation values, this keeps the first and last. For
            // decimation 2 it keeps indices 0, 3, 4 and 7. For decimation 1 every index passes, so
            // nothing is removed.
            return data.Where((d, i) => i % (decimation * 2) == 0 || (i + 1) % (decimation * 2) == 0);
        }
        #endregion
    }
}
