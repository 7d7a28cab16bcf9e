namespace DortaTor.Csa.Evaluation.Chips.Channels {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="DortaTor/Csa/Evaluation/Chips/Channels/DeviceChannelDefinition.xsd")]
    public class ChannelListDef {
        
        private ChannelDef[] channelField;
        
        private ChannelDef[] dummyChannelField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Channel")]
        public ChannelDef[] Channel {
            get {
                return this.channelField;
            }
            set {
                this.channelField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("DummyChannel")]
        public ChannelDef[] DummyChannel {
            get {
                return this.dummyChannelField;
            }
            set {
                this.dummyChannelField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="DortaTor/Csa/Evaluation/Chips/Channels/DeviceChannelDefinition.xsd")]
    public class ChannelConfigurationDefaultValues {
        
        private bool interleavedField;

        private bool useStreamingField;

        private bool useParallelCaptureField;

        private bool useGlobalCaptureParametersField;

        private bool autoSequenceField;

        private bool bypassDemuxerField;

        private int streamingBufferByteSizeField;

        public ChannelConfigurationDefaultValues() {
            this.interleavedField = true;
            this.useStreamingField = false;
            this.useParallelCaptureField = true;
            this.useGlobalCaptureParametersField = true;
            this.autoSequenceField = true;
            this.bypassDemuxerField = false;
            this.streamingBufferByteSizeField = 2097152;
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool Interleaved {
            get {
                return this.interleavedField;
            }
            set {
                this.interleavedField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool UseStreaming {
            get {
                return this.useStreamingField;
            }
            set {
                this.useStreamingField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool UseParallelCapture {
            get {
                return this.useParallelCaptureField;
            }
            set {
                this.useParallelCaptureField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool UseGlobalCaptureParameters {
            get {
                return this.useGlobalCaptureParametersField;
            }
            set {
                this.useGlobalCaptureParametersField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool AutoSequence {
            get {
                return this.autoSequenceField;
            }
            set {
                this.autoSequenceField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool BypassDemuxer {
            get {
                return this.bypassDemuxerField;
            }
            set {
                this.bypassDemuxerField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(2097152)]
        public int StreamingBufferByteSize {
            get {
                return this.streamingBufferByteSizeField;
            }
            set {
                this.streamingBufferByteSizeField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="DortaTor/Csa/Evaluation/Chips/Channels/DeviceChannelDefinition.xsd")]
    public enum BinaryNumberFormatOptions {
        
        /// <remarks/>
        StraightBinary,
        
        /// <remarks/>
        SignMagnitude,
        
        /// <remarks/>
        TwosComplement,
        
        /// <remarks/>
        OnesComplement,
        
        /// <remarks/>
        GrayCode,
        
        /// <remarks/>
        FloatingPoint,
        
        /// <remarks/>
        OffsetBinary,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="DortaTor/Csa/Evaluation/Chips/Channels/DeviceChannelDefinition.xsd")]
    public enum CaptureParameterOptions {
        
        /// <remarks/>
        BitOffset,
        
        /// <remarks/>
        BytesPerSample,
        
        /// <remarks/>
        DisplayScale,
        
        /// <remarks/>
        DisplayUnits,
        
        /// <remarks/>
        Encoding,
        
        /// <remarks/>
        IsComplex,
        
        /// <remarks/>
        IsEnabled,
        
        /// <remarks/>
        Resolution,
        
        /// <remarks/>
        SampleCount,
        
        /// <remarks/>
        SampleFreq,
        
        /// <remarks/>
        UnitsPrefix,
        
        /// <remarks/>
        UpdateMode,

        /// <remarks/>
        TimeOffset,

        /// <remarks/>
        EnableContinuousCaptureLimit,

        /// <remarks/>
        ContinuousCaptureLimit,

        /// <remarks/>
        CaptureInterval,

        /// <remarks/>
        DisplayOffset,

        /// <remarks/>
        Timeout,

        /// <remarks/>
        StrokeThickness,

        /// <remarks/>
        StrokeDashArray,

        /// <remarks/>
        PointMarker,

        /// <remarks/>
        DecimalPlaces,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="DortaTor/Csa/Evaluation/Chips/Channels/DeviceChannelDefinition.xsd")]
    public enum SourcePathType {
        
        /// <remarks/>
        File,
        
        /// <remarks/>
        Context,
        
        /// <remarks/>
        None,
    }


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="DortaTor/Csa/Evaluation/Chips/Channels/DeviceChannelDefinition.xsd")]
    public enum UnitOptions {
        
        /// <remarks/>
        None,
        
        /// <remarks/>
        Amps,
        
        /// <remarks/>
        Bits,
        
        /// <remarks/>
        Bytes,
        
        /// <remarks/>
        Coulombs,
        
        /// <remarks/>
        dB,
        
        /// <remarks/>
        dBFS,
        
        /// <remarks/>
        dBc,
        
        /// <remarks/>
        dBV,
        
        /// <remarks/>
        DegC,
        
        /// <remarks/>
        DegF,
        
        /// <remarks/>
        DegK,
        
        /// <remarks/>
        Degrees,
        
        /// <remarks/>
        Farads,
        
        /// <remarks/>
        Grams,
        
        /// <remarks/>
        Henrys,
        
        /// <remarks/>
        Hz,
        
        /// <remarks/>
        Meters,
        
        /// <remarks/>
        Newtons,
        
        /// <remarks/>
        Ohms,
        
        /// <remarks/>
        Radians,

        /// <remarks/>
        Samples,

        /// <remarks/>
        Seconds,

        /// <remarks/>
        Volts,

        /// <remarks/>
        Watts,

        /// <remarks/>
        dBFSPerHz,

        /// <remarks/>
        Codes,

        /// <remarks/>
        Hex,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="DortaTor/Csa/Evaluation/Chips/Channels/DeviceChannelDefinition.xsd")]
    public enum UnitPrefixOptions {
        
        /// <remarks/>
        None,
        
        /// <remarks/>
        Pico,
        
        /// <remarks/>
        Nano,
        
        /// <remarks/>
        Micro,
        
        /// <remarks/>
        Milli,
        
        /// <remarks/>
        Kilo,
        
        /// <remarks/>
        Mega,
        
        /// <remarks/>
        Giga,
    }
}
