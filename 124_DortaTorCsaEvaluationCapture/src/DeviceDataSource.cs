using System;
using System.Collections.Generic;
using System.IO;
using DortaTor.Csa.Evaluation.Capture.Enumerations;
using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.Capture.Standard;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using System.Linq;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Objects;

namespace DortaTor.Csa.Evaluation.Capture
{
    /// <summary>
    /// One capture channel of an <see cref="IDataCaptureDevice"/>: holds the channel's capture settings,
    /// receives its demuxed raw bytes (cached in memory or in temp capture files) and turns them into
    /// sample data when pulled. Data is kept per capture tag.
    /// </summary>
    public class DeviceDataSource : FileBackedDataSource
    {
        private readonly DataMetaInformation sourceInfo;
        private readonly List<Tuple<SampleConverter, string>> conversionSteps = new List<Tuple<SampleConverter, string>>();

        public DeviceDataSource(IDataCaptureDevice device, DataMetaInformation sourceInfo, int channelId, string name)
        {
            device.AssertNotNull(nameof(device));
            sourceInfo.AssertNotNull(nameof(sourceInfo));

            Device = device;
            this.sourceInfo = sourceInfo;
            ChannelId = channelId;
            Name = name;
            CaptureSettings = new StandardCaptureParameters(channelId);
        }

        public IDataCaptureDevice Device { get; }

        public int ChannelId { get; }

        public string Name { get; }

        /// <summary>
        /// Gets the channel's own capture settings (IsEnabled is always read from here).
        /// </summary>
        public StandardCaptureParameters CaptureSettings { get; }

        /// <summary>
        /// Gets the settings a capture uses: the device's global ones when the channel configuration
        /// asks for global capture parameters, the channel's own otherwise.
        /// </summary>
        public StandardCaptureParameters ActiveCaptureSettings =>
            Device.ChannelConfiguration?.UseGlobalCaptureParameters == true ? Device.GlobalCaptureSettings : CaptureSettings;

        public override int CacheByteSize =>
            (int)Math.Min(int.MaxValue, TempCaptureFileProvider.Settings?.MaxCaptureCacheBytes ?? int.MaxValue);

        /// <summary>
        /// Adds a conversion applied, in order, to every sample data this channel produces.
        /// </summary>
        public void AddConversionStep(SampleConverter converter, string conversionNotes)
        {
            converter.AssertNotNull(nameof(converter));
            lock (LockObject)
            {
                conversionSteps.Add(Tuple.Create(converter, conversionNotes));
            }
        }

        public override IDataMetaInformation GenerateMetaInfo()
        {
            var settings = ActiveCaptureSettings;
            var info = (DataMetaInformation)sourceInfo.Clone();
            var devicePath = Device.GetPath();
            info.SourcePath = devicePath.EndsWith(NodePath.RootAppendToken) ? devicePath + Name : devicePath + NodePath.PathSeparatorToken + Name;
            info.SourcePathType = SourcePathType.Context;
            info.SourceId = ChannelId;
            info.Tag = Device.GlobalCaptureSettings.CurrentTag ?? string.Empty;
            info.Resolution = settings.Resolution;
            info.BytesPerSample = settings.BytesPerSample;
            info.BitOffset = settings.BitOffset;
            info.Format = settings.Encoding;
            info.IsComplex = settings.IsComplex;
            info.SampleCount = settings.SampleCount;
            info.DisplayScale = settings.DisplayScale;
            info.DisplayOffset = settings.DisplayOffset;
            info.Unit = settings.DisplayUnits;
            info.Prefix = settings.UnitsPrefix;
            info.TimeOffset = settings.TimeOffset;
            info["SampleFrequencyHz"] = settings.SampleFrequencyHz;
            return info;
        }

        /// <summary>
        /// In <see cref="CaptureUpdateMode.Refresh"/> a new capture replaces the data not yet pulled.
        /// </summary>
        protected override void OnPushDataRequest()
        {
            base.OnPushDataRequest();
            if (!IsStreaming && CaptureSettings.UpdateMode == CaptureUpdateMode.Refresh && TotalDataItemCount > 0)
            {
                ClearData();
            }
        }

        protected override int DoCalculateSampleCount(int rawByteCount, IDataMetaInformation metaInfo)
        {
            return rawByteCount / metaInfo.BytesPerSample;
        }

        protected override int DoCalculateByteCount(int sampleCount, IDataMetaInformation metaInfo)
        {
            return sampleCount * metaInfo.BytesPerSample;
        }

        protected override Tuple<ISampleData, bool> DoProcessRawBytes(IDataMetaInformation metaInfo, byte[] rawData)
        {
            using (var stream = new MemoryStream(rawData, false))
            {
                return DoProcessRawBytes(metaInfo, stream, rawData.Length);
            }
        }

        protected override Tuple<ISampleData, bool> DoProcessRawBytes(IDataMetaInformation metaInfo, Stream rawDataStream, int byteCount)
        {
            int sampleCount = DoCalculateSampleCount(byteCount, metaInfo);
            var values = metaInfo.Format == BinaryNumberFormat.FloatingPoint
                             ? ParseFloatingPoint(metaInfo, rawDataStream, sampleCount)
                             : ConvertCodes(metaInfo, rawDataStream, sampleCount);
            var arrayData = new LazySegmentedArray<double>(Checked(values, sampleCount), sampleCount);
            arrayData.Evaluate();
            return GenerateSampleData(metaInfo, arrayData);
        }

        /// <summary>
        /// Wraps the values in sample data of the meta information's kind and applies the conversion steps.
        /// </summary>
        protected Tuple<ISampleData, bool> GenerateSampleData(IDataMetaInformation metaInfo, ISegmentedArray<double> data)
        {
            var sampleFrequencyHz = (decimal)metaInfo["SampleFrequencyHz"];
            ISampleData sampleData = metaInfo.IsComplex
                                         ? new ComplexSampleData(metaInfo, data, sampleFrequencyHz, true)
                                         : new SampleData(metaInfo, data, sampleFrequencyHz);

            List<Tuple<SampleConverter, string>> steps;
            lock (LockObject)
            {
                steps = new List<Tuple<SampleConverter, string>>(conversionSteps);
            }

            foreach (var step in steps)
            {
                // The history holds read-only views; the step records its notes on a writable copy.
                var convertToInfo = new DataMetaInformation(sampleData.DataHistory.Last());
                convertToInfo.ConversionNotes = step.Item2 ?? string.Empty;
                sampleData.ApplyConversion(convertToInfo, step.Item1);
            }

            return new Tuple<ISampleData, bool>(sampleData, data.LongLength > 0);
        }

        /// <summary>
        /// Reads <paramref name="sampleCount"/> little-endian IEEE floats (4 bytes per sample) or doubles (8).
        /// </summary>
        protected IEnumerable<double> ParseFloatingPoint(IDataMetaInformation metaInfo, Stream rawDataStream, int sampleCount)
        {
            var buffer = new byte[metaInfo.BytesPerSample];
            for (int i = 0; i < sampleCount; i++)
            {
                ReadSample(rawDataStream, buffer);
                yield return buffer.Length >= 8 ? BitConverter.ToDouble(buffer, 0) : BitConverter.ToSingle(buffer, 0);
            }
        }

        /// <summary>
        /// Reads <paramref name="sampleCount"/> little-endian codes of BytesPerSample bytes, takes Resolution bits
        /// from BitOffset up and decodes them by the format. Straight and offset binary give the unsigned code
        /// (offset binary is shifted later by the analyzers).
        /// </summary>
        protected IEnumerable<double> ConvertCodes(IDataMetaInformation metaInfo, Stream rawDataStream, int sampleCount)
        {
            var buffer = new byte[metaInfo.BytesPerSample];
            int bits = Math.Min(metaInfo.Resolution, 64);
            ulong mask = bits >= 64 ? ulong.MaxValue : (1UL << bits) - 1;
            ulong signBit = 1UL << (bits - 1);

            for (int i = 0; i < sampleCount; i++)
            {
                ReadSample(rawDataStream, buffer);
                ulong code = 0;
                for (int b = 0; b < buffer.Length && b < 8; b++)
                {
                    code |= (ulong)buffer[b] << (8 * b);
                }

                code = (code >> metaInfo.BitOffset) & mask;
                switch (metaInfo.Format)
                {
                    case BinaryNumberFormat.TwosComplement:
                        yield return (code & signBit) != 0 ? -(double)((~code & mask) + 1) : code;
                        break;
                    case BinaryNumberFormat.OnesComplement:
                        yield return (code & signBit) != 0 ? -(double)(~code & mask) : code;
                        break;
                    case BinaryNumberFormat.SignMagnitude:
                        yield return (code & signBit) != 0 ? -(double)(code & ~signBit) : code;
                        break;
                    case BinaryNumberFormat.GrayCode:
                        for (ulong shift = code >> 1; shift != 0; shift >>= 1)
                        {
                            code ^= shift;
                        }
                        yield return code;
                        break;
                    default:
                        yield return code;
                        break;
                }
            }
        }

        /// <summary>
        /// Passes the values on and fails if they are not exactly <paramref name="expectedCount"/>.
        /// </summary>
        protected static IEnumerable<double> Checked(IEnumerable<double> values, int expectedCount)
        {
            int count = 0;
            foreach (var value in values)
            {
                count++;
                yield return value;
            }

            if (count != expectedCount)
            {
                throw new InvalidDataException($"Expected {expectedCount} samples but {count} were decoded!");
            }
        }

        protected override string GenerateFileName(long expectedBytes)
        {
            return FileProvider.GetFile(expectedBytes);
        }

        protected override void ReleaseFile(string path, long actualSize)
        {
            FileProvider.ReleaseFile(path, actualSize);
        }

        private static TempCaptureFileProvider FileProvider =>
            TempCaptureFileProvider.Instance ?? throw new InvalidOperationException("No temp capture file provider has been created!");

        private static void ReadSample(Stream stream, byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int n = stream.Read(buffer, read, buffer.Length - read);
                if (n == 0)
                {
                    throw new EndOfStreamException("The raw capture data ended inside a sample!");
                }
                read += n;
            }
        }
    }
}
