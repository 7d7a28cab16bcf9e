using System;
using System.Linq;
using System.Threading;
using DortaTor.Csa;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Capture;
using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.Extensions;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Transactions;
using Hardware.IIOSupport;
using Hardware.IIOSupport.Protocol;
using Support.IIO.Boards;
using Support.IIO.Chips;

namespace Support.IIO.Controllers
{
    /// <summary>
    /// Overrides the default data capture controller with one that will interface properly with an EVAL-IIO board
    /// </summary>
    public class IIODataCaptureController : DataCaptureControllerBase
    {
        private readonly IIOCaptureChip captureDevice;

        #region Constructor
        
        /// <summary>
        /// Initializes a new instance of an IIO capture data controller
        /// </summary>
        /// <param name="parent">Data capture device/parent that the controller will be associated with</param>
        /// <param name="rawStreamProcessor">Stream processor that manages capturing</param>
        public IIODataCaptureController(IDataCaptureDevice parent, IByteProcessor rawStreamProcessor) :
            base(parent, rawStreamProcessor)
        {
            // Null when the parent is not an IIOCaptureChip; DoRunCapture checks for this before
            // capturing.
            captureDevice = parent as IIOCaptureChip;
        }

        /// <summary>
        /// Initializes a new instance of an IIO capture data controller
        /// </summary>
        /// <param name="parent">Data capture device/parent that the controller will be associated with</param>
        /// <param name="rawStreamProcessor">Stream processor that manages capturing</param>
        /// <param name="boardName">Name of the board</param>
        public IIODataCaptureController(IDataCaptureDevice parent, IByteProcessor rawStreamProcessor, string boardName) :
            this(parent, rawStreamProcessor)
        {
            BoardName = boardName;
        }

        /// <summary>
        /// Initializes a new instance of an IIO capture data controller
        /// </summary>
        /// <param name="parent">Data capture device/parent that the controller will be associated with</param>
        /// <param name="rawStreamProcessor">Stream processor that manages capturing</param>
        /// <param name="driverChannelsEnabling">Whether or not the driver supports disabling channels during capture</param>
        public IIODataCaptureController(IDataCaptureDevice parent, IByteProcessor rawStreamProcessor, bool driverChannelsEnabling) :
            this(parent, rawStreamProcessor)
        {
            IsDriverChannelDisablingSupported = driverChannelsEnabling;
        }

        /// <summary>
        /// Initializes a new instance of an IIO capture data controller
        /// </summary>
        /// <param name="parent">Data capture device/parent that the controller will be associated with</param>
        /// <param name="rawStreamProcessor">Stream processor that manages capturing</param>
        /// <param name="boardName">Name of the board</param>
        /// <param name="driverChannelsEnabling">Whether or not the driver supports disabling channels during capture</param>
        public IIODataCaptureController(IDataCaptureDevice parent, IByteProcessor rawStreamProcessor, string boardName, bool driverChannelsEnabling) :
            this(parent, rawStreamProcessor, boardName)
        {
            IsDriverChannelDisablingSupported = driverChannelsEnabling;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Whether or not the hardware supports disabling of channels using the channel driver
        /// </summary>
        public bool IsDriverChannelDisablingSupported { get; set; }

        /// <summary>
        /// Name of the board
        /// </summary>
        protected string BoardName { get; set; }

        /// <summary>
        /// Number of samples the capture device will obtain
        /// </summary>
        protected virtual int SampleCount
        {
            // Sample count is stored as a BigInteger parameter; the cast to int throws
            // OverflowException above int.MaxValue.
            get { return (int)captureDevice.Parameters.FindVirtualParameter<System.Numerics.BigInteger>(@"virtual-parameter-samplecount").Data; }
            set { captureDevice.Parameters.FindVirtualParameter<System.Numerics.BigInteger>(@"virtual-parameter-samplecount").Data = value; }
        }

        /// <summary>
        /// Number of bytes per sample that the device will provide
        /// </summary>
        protected virtual int BytesPerSample
        {
            get { return captureDevice.Parameters.FindVirtualParameter<int>(@"virtual-parameter-bytespersample").Data; }
            set { captureDevice.Parameters.FindVirtualParameter<int>(@"virtual-parameter-bytespersample").Data = value; }
        }

        /// <summary>
        /// The sample format that device will provide
        /// </summary>
        protected virtual int PartResolution
        {
            get { return captureDevice.Parameters.FindVirtualParameter<int>(@"virtual-parameter-resolution").Data; }
            set { captureDevice.Parameters.FindVirtualParameter<int>(@"virtual-parameter-resolution").Data = value; }
        }

        /// <summary>
        /// Sampling frequency of the device which is used for data visualization
        /// </summary>
        protected virtual decimal SampleFrequency
        {
            get { return captureDevice.Parameters.FindVirtualParameter<decimal>(@"virtual-parameter-samplefreq").Data; }
            set { captureDevice.Parameters.FindVirtualParameter<decimal>(@"virtual-parameter-samplefreq").Data = value; }
        }

        /// <summary>
        /// Encoding used to the interpret the data captured from the device
        /// </summary>
        protected virtual BinaryNumberFormat Encoding
        {
            // The encoding is stored as an int and cast to the enum on each access.
            get { return (BinaryNumberFormat)captureDevice.Parameters.FindVirtualParameter<int>(@"virtual-parameter-encoding").Data; }
            set { captureDevice.Parameters.FindVirtualParameter<int>(@"virtual-parameter-encoding").Data = (int)value; }
        }

        /// <summary>
        /// The unit perceived by the user (e.g., if the part outputs codes, show the codes) similar to setting 'Capture As'
        /// </summary>
        protected Units DisplayUnits
        {
            get { return (Units)captureDevice.Parameters.FindVirtualParameter<int>(@"virtual-parameter-displayunits").Data; }
            set { captureDevice.Parameters.FindVirtualParameter<int>(@"virtual-parameter-displayunits").Data = (int)value; }
        }
        #endregion

        /// <summary>
        /// Performs a data capture on the defined data capture device
        /// </summary>
        /// <param name="token">Cancellation token for the capture.  It is the responsibility of the caller to 
        /// fire the cancellation task when this object decides to cancel itself or request the capture to stop.</param>
        /// <returns>Raw data capture result</returns>
        protected override byte[] DoRunCapture(CancellationToken token)
        {
            // Validate prerequisites
            captureDevice.AssertNotNull(@"Device could not be resolved as IIOCaptureChip");
            // Device info supplies the device name used by the capture handler.
            captureDevice.DeviceInfo.AssertNotNull(@"Could not acquire DeviceInfo from the IIOCaptureChip");

            // Capture needs at least one channel, since the byte size below scales with the
            // channel count.
            if (captureDevice.ChannelConfiguration.ChannelSequence.Count() == 0)
                throw new InvalidOperationException(@"This IIO board does not contain any channels");

            int numberOfChannels = captureDevice.ChannelConfiguration.ChannelSequence.Count();
            int bytesPerSample = BytesPerSample;
            int sampleCount = SampleCount;
            // Samples are counted across all channels; e.g. 1024 samples on 4 channels requests
            // 4096 samples.
            int totalCaptureCount = sampleCount * numberOfChannels;
            return RunIIODataCapture(totalCaptureCount);
        }

        /// <summary>
        /// Applies capture settings to the device
        /// </summary>
        protected override void DoApplyCaptureSettings()
        {
            // The ConfigureChannels sequence must be defined on the parent device; capture
            // settings cannot be applied without it.
            if (!Parent.Sequences.TryGetSequence(@"ConfigureChannels", out DeviceSequenceTransaction configureChannelsSequence))
                throw new DortaTor.Csa.Exceptions.Exception<ResolveExceptionArgs>(new ResolveExceptionArgs(), @"Could not resolve the configure channels sequence!");

            configureChannelsSequence.IsSilent = true;
            TransactionManager.ExecuteTransaction(configureChannelsSequence);
            configureChannelsSequence.TryThrow();

            // Always disable Interleaved mode because we are using the IIO Mixed data handling style
            Parent.ChannelConfiguration.Interleaved = false;
        }

        #region Helper Methods

        /// <summary>
        /// Performs the actual iio data capture.
        /// </summary>
        /// <param name="totalCaptureCount">Number of samples to acquire.</param>
        /// <returns>Raw data catpure that was obtained</returns>
        protected byte[] RunIIODataCapture(int totalCaptureCount)
        {
            var dataCapture = Parent.LookupHandler(SupportedIIOHandlers.RunDataCapture);
            // Capture size in bytes is samples times bytes per sample; e.g. 4096 samples at 2
            // bytes gives 8192. Convert.ToUInt32 throws on a negative product, and the int
            // multiplication can overflow first.
            dataCapture.TryConfigure<RunDataCaptureHandler>(h => h.DeviceName = captureDevice.DeviceInfo.Name,
                                                                h => h.CaptureSizeBytes = Convert.ToUInt32(totalCaptureCount * BytesPerSample),
                                                                h => h.BytesPerSample = (uint)BytesPerSample,
                                                                h => h.CircularBuffer = false,
                                                                h => h.RawRead = false,
                                                                h => h.UseChannelDrivers = IsDriverChannelDisablingSupported);

            TransactionManager.ExecuteTransaction(dataCapture);
            dataCapture.TryThrow();
            // Returns the raw bytes of a single, non-circular capture.
            return (dataCapture as ITransactionResult<byte[]>).Result;
        }

        #endregion
    }
}
