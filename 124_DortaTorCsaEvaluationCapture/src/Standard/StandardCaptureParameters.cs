using System;
using System.Linq;
using System.Numerics;
using DortaTor.Csa;
using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation.Capture.Enumerations;
using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Parameters.Converters;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.Capture.Standard
{
    /// <summary>
    /// A standard collection of capture-related device parameters
    /// </summary>
    public class StandardCaptureParameters : StandardParametersBase
    {
        #region ContinuousCaptureLimit
        /// <summary>
        /// The max number of samples to capture (-1 means 'no limit').
        /// </summary>
        private IDeviceParameter<BigInteger> continuousCaptureLimit;
        #endregion

        #region EnableContinuousCaptureLimit
        /// <summary>
        /// If continuousCaptureLimit should be enforced.
        /// </summary>
        private IDeviceParameter<bool> enableContinuousCaptureLimit;
        #endregion

        #region IsEnabled
        /// <summary>
        /// If the channel should be captured.
        /// </summary>
        private IDeviceParameter<bool> isEnabled;
        #endregion

        #region Resolution
        /// <summary>
        /// The bit resolution of the captured data.
        /// </summary>
        private IDeviceParameter<int> resolution;
        #endregion

        #region BitOffset
        /// <summary>
        /// The number of bits from the bottom that the result is.
        /// </summary>
        private IDeviceParameter<int> offset;
        #endregion

        #region BytesPerSample
        /// <summary>
        /// The number of bytes each sample takes.
        /// </summary>
        private IDeviceParameter<int> bytesPerSample;
        #endregion

        #region SampleFrequencyHz
        /// <summary>
        /// The sample rate of the data.
        /// </summary>
        private IDeviceParameter<decimal> sampleFrequencyHz;
        #endregion

        #region SampleCount
        /// <summary>
        /// The the number of samples to capture.
        /// </summary>
        private IDeviceParameter<BigInteger> sampleCount;
        #endregion

        #region Encoding
        /// <summary>
        /// The encoding of the resulting data.
        /// </summary>
        private IDeviceParameter<int> encoding;
        #endregion

        #region UpdateMode
        /// <summary>
        /// Whether to capture one or many datasets.
        /// </summary>
        private IDeviceParameter<int> updateMode;
        #endregion

        #region CaptureInterval
        /// <summary>
        /// The amount of time between datasets.
        /// </summary>
        private IDeviceParameter<int> captureInterval;
        #endregion

        #region DisplayUnits
        /// <summary>
        /// The display units.
        /// </summary>
        private IDeviceParameter<int> displayUnits;
        #endregion

        #region UnitsPrefix
        /// <summary>
        /// The prefix for the display units.
        /// </summary>
        private IDeviceParameter<int> unitsPrefix;
        #endregion

        #region DisplayScale
        /// <summary>
        /// The scale factor to apply to data used in display.
        /// </summary>
        private IDeviceParameter<double> scale;
        #endregion

        #region DisplayOffset
        /// <summary>
        /// The offset to apply to data used in display.
        /// </summary>
        private IDeviceParameter<double> displayOffset;
        #endregion

        #region Tag
        /// <summary>
        /// Tag associated with next data capture.
        /// </summary>
        private IDeviceParameter<string> tag;
        #endregion

        #region IsComplex
        /// <summary>
        /// Flag denoting whether this data is real or complex.
        /// </summary>
        private IDeviceParameter<bool> isComplex;
        #endregion

        #region Timeout
        /// <summary>
        /// The data capture timeout (I/O specific)
        /// </summary>
        private IDeviceParameter<int> timeout;
        #endregion

        #region TimeOffset
        /// <summary>
        /// The offset to apply to data used in visualization.
        /// </summary>
        private IDeviceParameter<double> timeOffset;
        #endregion

        #region StrokeDashArray
        /// <summary>
        /// The line pattern to apply to data used in visualization.
        /// </summary>
        private IDeviceParameter<string> strokeDashArray;
        #endregion

        #region StrokeThickness
        /// <summary>
        /// The thickness of the line used to display a trace.
        /// </summary>
        private IDeviceParameter<int> strokeThickness;
        #endregion

        #region PointMarker
        /// <summary>
        /// The marker to use in capture visualization.
        /// </summary>
        private IDeviceParameter<string> pointMarker;
        #endregion

        #region DecimalPlaces
        /// <summary>
        /// The number of decimal places to display.
        /// </summary>
        private IDeviceParameter<int> decimalPlaces;
        #endregion

        /// <summary>
        /// Creates a new standard capture parameter collection.
        /// </summary>
        public StandardCaptureParameters()
        {
            // With no channel id the unique prefix is empty, so ids are bare base ids such as
            // "resolution".
            this.UniquePrefix = string.Empty;
            // The lookup prefix is built after UniquePrefix is set, so it already contains the
            // channel part. Its "virtual-parameter-" part must match the id the parameter type
            // reports, or lookups fail.
            this.LookupPrefix = "virtual-parameter-" + this.UniquePrefix;

            // Initialize must run after both prefixes are set, because Create reads UniquePrefix
            // when it builds each id.
            this.Initialize();
        }

        /// <summary>
        /// Creates a new standard capture parameter collection.
        /// </summary>
        /// <param name="channelId">The channel identifier.</param>
        public StandardCaptureParameters(int channelId)
        {
            // Each channel gets its own prefix, so channel 3 gives ids such as "ch3-resolution"
            // and parameters of different channels do not clash.
            this.UniquePrefix = $"ch{channelId}-";
            this.LookupPrefix = "virtual-parameter-" + this.UniquePrefix;

            this.Initialize();
        }

        #region DisplayScale
        /// <summary>
        /// Gets or Sets the scale.
        /// </summary>
        /// <value>
        /// The scale.
        /// </value>
        public double DisplayScale
        {
            get
            {
                return this.scale.Data;
            }

            set
            {
                this.scale.Data = value;
            }
        }
        #endregion

        #region DisplayOffset
        /// <summary>
        /// Gets or Sets the display offset.
        /// </summary>
        /// <value>
        /// The display offset.
        /// </value>
        public double DisplayOffset
        {
            get
            {
                return this.displayOffset.Data;
            }

            set
            {
                this.displayOffset.Data = value;
            }
        }
        #endregion

        #region DisplayUnits
        /// <summary>
        /// Gets or Sets the display units.
        /// </summary>
        /// <value>
        /// The display units.
        /// </value>
        public Units DisplayUnits
        {
            get
            {
                return (Units)this.displayUnits.Data;
            }

            set
            {
                this.displayUnits.Data = (int)value;
            }
        }
        #endregion

        #region UnitsPrefix
        /// <summary>
        /// Gets or Sets the units prefix.
        /// </summary>
        /// <value>
        /// The units prefix.
        /// </value>
        public Prefixes UnitsPrefix
        {
            get
            {
                return (Prefixes)this.unitsPrefix.Data;
            }

            set
            {
                this.unitsPrefix.Data = (int)value;
            }
        }
        #endregion

        #region CaptureInterval
        /// <summary>
        /// Gets or Sets the capture interval.
        /// </summary>
        /// <value>
        /// The capture interval.
        /// </value>
        public int CaptureInterval
        {
            get
            {
                return this.captureInterval.Data;
            }

            set
            {
                this.captureInterval.Data = value;
            }
        }
        #endregion

        #region IsEnabled
        /// <summary>
        /// Gets or Sets whether this channel is enabled.
        /// </summary>
        /// <value>
        /// Enabled or not.
        /// </value>
        public bool IsEnabled
        {
            get
            {
                return this.isEnabled.Data;
            }

            set
            {
                this.isEnabled.Data = value;
            }
        }
        #endregion

        #region Resolution
        /// <summary>
        /// Gets or Sets the resolution.
        /// </summary>
        /// <value>
        /// The resolution.
        /// </value>
        public int Resolution
        {
            get
            {
                return this.resolution.Data;
            }

            set
            {
                this.resolution.Data = value;
            }
        }
        #endregion

        #region BitOffset
        /// <summary>
        /// Gets or Sets the bit offset.
        /// </summary>
        /// <value>
        /// The bit offset.
        /// </value>
        public int BitOffset
        {
            get
            {
                return this.offset.Data;
            }

            set
            {
                this.offset.Data = value;
            }
        }
        #endregion

        #region BytesPerSample
        /// <summary>
        /// Gets or Sets the bytes per sample.
        /// </summary>
        /// <value>
        /// The bytes per sample.
        /// </value>
        public int BytesPerSample
        {
            get
            {
                return this.bytesPerSample.Data;
            }

            set
            {
                this.bytesPerSample.Data = value;
            }
        }
        #endregion

        #region SampleFrequencyHz
        /// <summary>
        /// Gets or Sets the sample frequency hz.
        /// </summary>
        /// <value>
        /// The sample frequency hz.
        /// </value>
        public decimal SampleFrequencyHz
        {
            get
            {
                return this.sampleFrequencyHz.Data;
            }

            set
            {
                this.sampleFrequencyHz.Data = value;
            }
        }
        #endregion

        #region SampleCount
        /// <summary>
        /// Gets or Sets the sample count.
        /// </summary>
        /// <value>
        /// The sample count.
        /// </value>
        public BigInteger SampleCount
        {
            get
            {
                return this.sampleCount.Data;
            }

            set
            {
                this.sampleCount.Data = value;
            }
        }

        #endregion

        #region TimeOffset
        /// <summary>
        /// Gets or Sets the time offset.
        /// </summary>
        /// <value>
        /// The time offset.
        /// </value>
        public double TimeOffset
        {
            get
            {
                return this.timeOffset.Data;
            }

            set
            {
                this.timeOffset.Data = value;
            }
        }
        #endregion

        #region EnableContinuousCaptureLimit
        /// <summary>
        /// Gets or Sets whether to enable continuous capture limit.
        /// </summary>
        /// <value>
        /// The enable continuous capture limit flag.
        /// </value>
        public bool EnableContinuousCaptureLimit
        {
            get
            {
                return this.enableContinuousCaptureLimit.Data;
            }

            set
            {
                this.enableContinuousCaptureLimit.Data = value;
            }
        }
        #endregion

        #region ContinuousCaptureLimit
        /// <summary>
        /// Gets or Sets the continuous capture limit.
        /// </summary>
        /// <value>
        /// The continuous capture limit.
        /// </value>
        public BigInteger ContinuousCaptureLimit
        {
            get
            {
                return this.continuousCaptureLimit.Data;
            }

            set
            {
                this.continuousCaptureLimit.Data = value;
            }
        }
        #endregion

        #region Encoding
        /// <summary>
        /// Gets or Sets the encoding.
        /// </summary>
        /// <value>
        /// The encoding.
        /// </value>
        public BinaryNumberFormat Encoding
        {
            get
            {
                return (BinaryNumberFormat)this.encoding.Data;
            }

            set
            {
                this.encoding.Data = (int)value;
            }
        }
        #endregion

        #region UpdateMode
        /// <summary>
        /// Gets or sets the channel capture update mode.
        /// </summary>
        public CaptureUpdateMode UpdateMode
        {
            get
            {
                return (CaptureUpdateMode)this.updateMode.Data;
            }

            set
            {
                this.updateMode.Data = (int)value;
            }
        }
        #endregion

        #region Tag
        /// <summary>
        /// Gets or Sets the tag.
        /// </summary>
        /// <value>
        /// The tag.
        /// </value>
        public string Tag
        {
            get
            {
                return this.tag.Data;
            }

            set
            {
                this.tag.Data = value;
            }
        }
        #endregion

        #region CurrentTag
        /// <summary>
        /// Internal helper to capture the current tag that is on a 'running capture'
        /// </summary>
        internal string CurrentTag { get; set; }
        #endregion

        #region IsComplex
        /// <summary>
        /// Gets or Sets if this data is complex (e.g. not-purely-real).
        /// </summary>
        /// <value>
        ///  is complex.
        /// </value>
        public bool IsComplex
        {
            get
            {
                return this.isComplex.Data;
            }

            set
            {
                this.isComplex.Data = value;
            }
        }
        #endregion

        #region Timeout
        /// <summary>
        /// Gets or Sets the capture timeout.
        /// </summary>
        /// <value>
        /// The timeout.
        /// </value>
        public int Timeout
        {
            get
            {
                return this.timeout.Data;
            }

            set
            {
                this.timeout.Data = value;
            }
        }
        #endregion

        #region StrokeDashArray
        /// <summary>
        /// Gets or Sets the StrokeDashArray.
        /// </summary>
        /// <value>
        /// The StrokeDashArray.
        /// </value>
        public string StrokeDashArray
        {
            get
            {
                return this.strokeDashArray.Data;
            }

            set
            {
                this.strokeDashArray.Data = value;
            }
        }
        #endregion

        #region StrokeThickness
        /// <summary>
        /// Gets or Sets the StrokeThickness.
        /// </summary>
        /// <value>
        /// The StrokeThickness.
        /// </value>
        public int StrokeThickness
        {
            get
            {
                return this.strokeThickness.Data;
            }

            set
            {
                this.strokeThickness.Data = value;
            }
        }
        #endregion

        #region PointMarker
        /// <summary>
        /// Gets or Sets the PointMarker.
        /// </summary>
        /// <value>
        /// The PointMarker.
        /// </value>
        public string PointMarker
        {
            get
            {
                return this.pointMarker.Data;
            }

            set
            {
                this.pointMarker.Data = value;
            }
        }
        #endregion

        #region DecimalPlaces
        /// <summary>
        /// Gets or Sets the DecimalPlaces.
        /// </summary>
        /// <value>
        /// The DecimalPlaces.
        /// </value>
        public int DecimalPlaces
        {
            get
            {
                return this.decimalPlaces.Data;
            }

            set
            {
                this.decimalPlaces.Data = value;
            }
        }
        #endregion

        /// <summary>
        /// Bind the parameters to a global parameter value.
        /// </summary>
        /// <typeparam name="T">Data type</typeparam>
        /// <param name="parent">Parent device.</param>
        /// <param name="bindings">Collection of bindings.</param>
        /// <param name="id">Parameter id.</param>
        public override void BindToGlobal<T>(IDataCaptureDevice parent, DeviceParameterBindingCollection? bindings, string id)
        {
            ExceptionHelpers.AssertParameterNotNull(parent, nameof(parent));
            ExceptionHelpers.AssertParameterNotNull(bindings, nameof(bindings));
            ExceptionHelpers.AssertStringNotNullOrEmpty(id, nameof(id));

            // Ensure we aren't binding to self
            if (ReferenceEquals(this, parent.GlobalCaptureSettings))
            {
                throw new InvalidOperationException("Cannot bind Global capture parameters to themselves!");
            }

            // The indexer throws KeyNotFoundException for an unknown id. The cast throws
            // InvalidCastException if T does not match the parameter's data type.
            var global = (IDeviceParameter<T>)parent.GlobalCaptureSettings[id];
#pragma warning disable CS8604 // Possible null reference argument.
            // The same id is looked up on this collection, so local and global parameters are
            // paired by base id and must both exist with data type T.
            var local = (IDeviceParameter<T>)this[id];
            // The DirectConverter passes values through unchanged between the local and global
            // parameter.
            bindings.CreateBinding(local, global, new DirectConverter<T>());
#pragma warning restore CS8604 // Possible null reference argument.
        }

        /// <summary>
        /// Bind the parameters to a global parameter value.
        /// </summary>
        /// <typeparam name="T">Data type</typeparam>
        /// <param name="parent">Parent device.</param>
        /// <param name="bindings">Collection of bindings.</param>
        /// <param name="id">Parameter id.</param>
        public override void BindToGlobal<T>(IDevice parent, DeviceParameterBindingCollection? bindings, string id)
        {
            // A parent that is not a data-capture device is ignored without error, so nothing is
            // bound for it.
            if (parent is IDataCaptureDevice dataCaptureDevice)
            {
                this.BindToGlobal<T>(dataCaptureDevice, bindings, id);
            }
        }

        #region Private Helper Methods
        /// <summary>
        /// Initialize this instance.
        /// </summary>
        private void Initialize()
        {
            this.captureInterval = this.Create<int>("CaptureInterval".CamelToTitleCase(), "captureinterval", 0);

            #region IsEnabled
            this.isEnabled = this.Create<bool>("IsEnabled".CamelToTitleCase(), "isenabled", true, Widgets.CheckBox);
            #endregion

            #region Resolution
            // The resolution must lie between 1 and 53 bits in steps of 1. The default of 32 falls
            // inside that range.
            var resv = new VirtualRangeValidator<int>(1, 53, 1);
            this.resolution = this.Create<int>("Resolution".CamelToTitleCase(), "resolution", 32, resv, Widgets.TextBox);
            #endregion

            #region BitOffset
            this.offset = this.Create<int>("Offset", $"bitoffset", 0, Widgets.TextBox);
            #endregion

            #region BytesPerSample
            this.bytesPerSample = this.Create<int>("BytesPerSample".CamelToTitleCase(), $"bytespersample", 0, Widgets.TextBox);
            #endregion

            #region SampleFrequencyHz
            // The lower bound of -1 lets a negative frequency through validation, and the default
            // of 0 is also accepted.
            var sampleRatev = new VirtualRangeValidator<decimal>(-1, decimal.MaxValue, 1, Prefixes.None, Units.Hz);
            this.sampleFrequencyHz = this.Create<decimal>("Sample Frequency (Hz)", $"samplefreq", 0, sampleRatev, Widgets.ComboBox);
            #endregion

            #region DisplayScale
            this.scale = this.Create<double>("DisplayScale".CamelToTitleCase(), $"displayscale", 0, Widgets.Numeric);
            #endregion

            #region DisplayOffset
            this.displayOffset = this.Create<double>("DisplayOffset".CamelToTitleCase(), $"displayoffset", 0, Widgets.Numeric);
            #endregion

            #region SampleCount
            // The count runs from 0 to long.MaxValue, even though it is stored as a BigInteger.
            var sampleCountv = new VirtualRangeValidator<BigInteger>(0, long.MaxValue, 1);
            this.sampleCount = this.Create<BigInteger>("SampleCount".CamelToTitleCase(), $"samplecount", BigInteger.Zero, sampleCountv, Widgets.TextBox);
            #endregion

            #region Encoding
            // The allowed values are built from every BinaryNumberFormat member, so a new enum
            // member is accepted without changing this code.
            var encoderv = new VirtualEnumerationValidator<int>((from BinaryNumberFormat b in Enum.GetValues(typeof(BinaryNumberFormat))
                                                                 select new EnumerationElement<int>(b.ToString(), (int)b)).ToList());
            this.encoding = this.Create<int>("Encoding".CamelToTitleCase(), $"encoding", 0, encoderv, Widgets.Enumeration);
            #endregion

            #region UpdateMode
            var updatev = new VirtualEnumerationValidator<int>((from CaptureUpdateMode m in Enum.GetValues(typeof(CaptureUpdateMode))
                                                                select new EnumerationElement<int>(m.ToString(), (int)m)).ToList());
            this.updateMode = this.Create<int>("UpdateMode".CamelToTitleCase(), $"updatemode", 0, updatev, Widgets.Enumeration);
            #endregion

            #region DisplayUnits
            // Unlike Encoding and UpdateMode, this enum-widget parameter has no validator, so any
            // integer may be stored and then cast to Units.
            this.displayUnits = this.Create<int>("Units", $"displayunits", 0, Widgets.Enumeration);
            #endregion

            #region UnitsPrefix
            var prefixes = from Prefixes p in Enum.GetValues(typeof(Prefixes))
                           orderby p == 0 ? int.MinValue : (int)p
                           select new EnumerationElement<int>(p.ToString(), (int)p);

            var prefixv = new VirtualEnumerationValidator<int>(prefixes.ToArray());
            var prefixw = Widgets.Enumeration;
            this.unitsPrefix = this.Create("Prefix", $"unitsprefix", 0, prefixv, prefixw);
            #endregion

            #region Tag
            this.tag = this.Create("Tag".CamelToTitleCase(), $"tag", "DataSet");
            // This starts empty, separate from the "DataSet" default of the scriptable Tag
            // parameter.
            this.CurrentTag = string.Empty;
            #endregion

            #region IsComplex
            this.isComplex = this.Create<bool>("IsComplex".CamelToTitleCase(), $"iscomplex", false, Widgets.CheckBox);
            #endregion

            #region Timeout
            this.timeout = this.Create<int>("Timeout".CamelToTitleCase(), $"timeout", 1500, Widgets.TextBox);
            #endregion

            #region TimeOffset
            this.timeOffset = this.Create<double>("TimeOffset".CamelToTitleCase(), $"timeoffset", 0, Widgets.TextBox);
            #endregion

            #region EnableContinuousCaptureLimit
            this.enableContinuousCaptureLimit = this.Create<bool>("enableContinuousCaptureLimit".CamelToTitleCase(), $"enablecontinuouscapturelimit", false, Widgets.CheckBox);
            #endregion

            #region ContinuousCaptureLimit
            // The default of -1 means "no limit", per the field comment. It uses no validator, so
            // negative values other than -1 are not rejected here.
            this.continuousCaptureLimit = this.Create<BigInteger>("continuousCaptureLimit".CamelToTitleCase(), $"continuouscapturelimit", -1, Widgets.TextBox);

            #endregion

            #region StrokeDashArray
            // This string uses the NumericTextBox widget even though its value is text.
            this.strokeDashArray = this.Create<string>("StrokeDashArray".CamelToTitleCase(), $"strokedasharray", "10,0", Widgets.Numeric);
            #endregion

            #region StrokeThickness
            this.strokeThickness = this.Create<int>("StrokeThickness".CamelToTitleCase(), $"strokethickness", 1, Widgets.TextBox);
            #endregion

            #region PointMarker
            this.pointMarker = this.Create<string>("PointMarker".CamelToTitleCase(), $"pointmarker", "none", Widgets.Enumeration);
            #endregion

            #region DecimalPlaces
            this.decimalPlaces = this.Create<int>("DecimalPlaces".CamelToTitleCase(), $"decimalplaces", 3, Widgets.TextBox);
            #endregion
        }

        #endregion Private Helper Methods
    }
}
