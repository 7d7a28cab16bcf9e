using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.Capture.Standard;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Validation;
using static System.Math;

namespace DortaTor.Csa.Evaluation.Capture
{
    /// <summary>
    /// Object to contain the configuration parameters
    /// </summary>
    /// <seealso cref="DortaTor.Csa.Evaluation.Capture.Standard.StandardParametersBase" />
    /// <seealso cref="DortaTor.Csa.Evaluation.Capture.Interfaces.IChannelCaptureConfiguration" />
    public class ChannelCaptureConfiguration : StandardParametersBase, IXElementSerializable, IChannelCaptureConfiguration
    {
        #region Readonly and Static Fields

        /// <summary>
        /// The buffer validator
        /// </summary>
        private static readonly RangeValidator<int> BufferValidator =
            new VirtualRangeValidator<int>(0,
                                           RuntimeEnvironment.LargeObjectByteSizeLimit >= 0
                                               ? (int)Min(int.MaxValue - 1048576,
                                                          RuntimeEnvironment.LargeObjectByteSizeLimit)
                                               : int.MaxValue - 1048576,
                                           1,
                                           Prefixes.None,
                                           Units.Bytes);

        /// <summary>
        /// The automatic sequence
        /// </summary>
        private readonly IDeviceParameter<bool> autoSequence;

        /// <summary>
        /// The bypass demuxer
        /// </summary>
        private readonly IDeviceParameter<bool> bypassDemuxer;

        /// <summary>
        /// The interleaved
        /// </summary>
        private readonly IDeviceParameter<bool> interleaved;

        /// <summary>
        /// The streaming buffer byte size
        /// </summary>
        private readonly IDeviceParameter<int> streamingBufferByteSize;

        /// <summary>
        /// The use global capture parameters
        /// </summary>
        private readonly IDeviceParameter<bool> useGlobalCaptureParameters;

        /// <summary>
        /// The use parallel capture
        /// </summary>
        private readonly IDeviceParameter<bool> useParallelCapture;

        /// <summary>
        /// The use streaming
        /// </summary>
        private readonly IDeviceParameter<bool> useStreaming;

        #endregion

        #region Fields

        /// <summary>
        /// The channel sequence references
        /// </summary>
        private List<int> channelSequenceReferences = new List<int>();

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelCaptureConfiguration" /> class.
        /// </summary>
        public ChannelCaptureConfiguration()
        {
            // Parameters created below are looked up under this prefix; an empty unique prefix
            // leaves their ids as the lowercase names given here.
            this.LookupPrefix = "virtual-parameter-";
            this.UniquePrefix = string.Empty;

            this.interleaved =
                this.Create<bool>("Interleaved".CamelToTitleCase(), "Interleaved".ToLowerInvariant(), true);
            this.useStreaming =
                this.Create<bool>("UseStreaming".CamelToTitleCase(), "UseStreaming".ToLowerInvariant(), false);
            // Default of 2097152 bytes (2 MiB); BufferValidator bounds it to 0 up to int.MaxValue
            // minus 1 MiB, or the large-object limit if that is lower.
            this.streamingBufferByteSize = this.Create<int>("StreamingBufferByteSize".CamelToTitleCase(),
                                                            "StreamingBufferByteSize".ToLowerInvariant(),
                                                            2097152,
                                                            BufferValidator);
            this.useParallelCapture = this.Create<bool>("UseParallelCapture".CamelToTitleCase(),
                                                        "UseParallelCapture".ToLowerInvariant(),
                                                        true);

            // The display name differs from the property name, and the XML attribute is
            // "UseGlobal", so the three names must be kept in step by hand.
            this.useGlobalCaptureParameters = this.Create<bool>("Use Global Capture Settings",
                                                           "UseGlobalCaptureParameters".ToLowerInvariant(),
                                                           true);

            this.autoSequence = this.Create<bool>("AutoSequence".CamelToTitleCase(),
                                                  "AutoSequence".ToLowerInvariant(),
                                                  true);

            // BypassDemuxer is not written by SerializeNode nor read by DeSerializeNode, so it
            // keeps its current value across a save and load.
            this.bypassDemuxer = this.Create<bool>("BypassDemuxer".CamelToTitleCase(),
                                                   "BypassDemuxer".ToLowerInvariant(),
                                                   false);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the parent.
        /// </summary>
        /// <value>The parent.</value>
        public IDataCaptureDevice Parent { get; set; }

        #endregion

        #region Implementation of IChannelCaptureConfiguration

        /// <summary>
        /// Gets or sets a value indicating whether this instance is interleaved.
        /// </summary>
        /// <value><c>true</c> if interleaved; otherwise, <c>false</c>.</value>
        /// <returns></returns>
        public bool Interleaved
        {
            get { return this.interleaved.Data; }
            set { this.interleaved.Data = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [use streaming].
        /// </summary>
        /// <value><c>true</c> if [use streaming]; otherwise, <c>false</c>.</value>
        /// <returns></returns>
        public bool UseStreaming
        {
            get { return this.useStreaming.Data; }
            set { this.useStreaming.Data = value; }
        }

        /// <summary>
        /// Gets or sets the size of the streaming buffer byte.
        /// </summary>
        /// <value>The size of the streaming buffer byte.</value>
        /// <returns></returns>
        public int StreamingBufferByteSize
        {
            get { return this.streamingBufferByteSize.Data; }
            set { this.streamingBufferByteSize.Data = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [use parallel capture]
        /// </summary>
        /// <value><c>true</c> if [use parallel capture]; otherwise, <c>false</c>.</value>
        /// <returns></returns>
        public bool UseParallelCapture
        {
            get { return this.useParallelCapture.Data; }
            set { this.useParallelCapture.Data = value; }
        }

        /// <inheritdoc />
        /// <summary>
        /// Gets or sets a value indicating whether [use global capture parameters].
        /// </summary>
        /// <value><c>true</c> if [use global capture parameters]; otherwise, <c>false</c>.</value>
        /// <returns></returns>
        public bool UseGlobalCaptureParameters
        {
            get { return this.useGlobalCaptureParameters.Data; }
            set { this.useGlobalCaptureParameters.Data = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [automatic sequence].
        /// </summary>
        /// <value><c>true</c> if [automatic sequence]; otherwise, <c>false</c>.</value>
        /// <returns></returns>
        public bool AutoSequence
        {
            get { return this.autoSequence.Data; }
            set { this.autoSequence.Data = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [bypass demuxer].
        /// </summary>
        /// <value><c>true</c> if [bypass demuxer]; otherwise, <c>false</c>.</value>
        /// <returns></returns>
        public bool BypassDemuxer
        {
            get { return this.bypassDemuxer.Data; }
            set { this.bypassDemuxer.Data = value; }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the sequence of channels to read them all. Useful for GPIO2 triggering.
        /// </summary>
        /// <value>The channel sequence.</value>
        public IEnumerable<DeviceDataSource> ChannelSequence
        {
            get
            {
                // Channel ids are resolved against Parent.Channels, so reading the sequence needs
                // Parent.
                if (this.Parent == null)
                {
                    throw new InvalidOperationException("Cannot retrieve channel sequence unless Parent device is set.");
                }

                // Ids with no matching channel on the parent are dropped silently rather than
                // raising; the result is lazy, so it reflects Parent.Channels at enumeration time.
                return this.channelSequenceReferences.Select(item => this.Parent.Channels
                                                                          .FirstOrDefault(c => c.ChannelId
                                                                                               == item))
                           .Where(channel => channel != null);
            }

            set
            {
                ExceptionHelpers.AssertParameterNotNull(value, nameof(value));
                // Only ids are stored, so the sequence survives replacement of the channel objects
                // as long as ids stay the same.
                this.channelSequenceReferences = value.Select(channel => channel.ChannelId)
                                                      .ToList();
            }
        }

        /// <summary>
        /// Gets the sequence identifier of channels to read them all. Useful for GPIO2 triggering.
        /// </summary>
        /// <value>The channel sequence.</value>
        public IEnumerable<int> ChannelSequenceById
        {
            // Returns a copy so callers cannot change the stored list.
            get { return this.channelSequenceReferences.ToList(); }

            // The input is copied; a null value throws from ToList rather than from a parameter
            // check as in ChannelSequence.
            set { this.channelSequenceReferences = value.ToList(); }
        }
        #endregion

        /// <summary>
        /// Unsupported global binding
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="parent"></param>
        /// <param name="bindings"></param>
        /// <param name="id"></param>
        public override void BindToGlobal<T>(IDataCaptureDevice parent,
                                             DeviceParameterBindingCollection bindings,
                                             string id)
        {
            // Both overloads always throw; this configuration has no global counterpart to bind
            // to.
            throw new NotSupportedException("The ChannelCaptureConfiguration does not support binding to global, no equivalent global settings to bind");

        }

        /// <summary>
        /// Unsupported global binding
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="parent"></param>
        /// <param name="bindings"></param>
        /// <param name="id"></param>
        public override void BindToGlobal<T>(IDevice parent,
                                             DeviceParameterBindingCollection bindings,
                                             string id)
        {
            throw new NotSupportedException("The ChannelCaptureConfiguration does not support binding to global, no equivalent global settings to bind");

        }

        #region IXElementSerializable

        /// <summary>
        /// Serializes to an <see cref="XElement" /> node.
        /// </summary>
        /// <returns>
        /// The serialized node.
        /// </returns>
        public XElement SerializeNode()
        {
            XElement element = new XElement("ChannelCaptureConfiguration");

            // Attribute names here must match those read in DeSerializeNode;
            // UseGlobalCaptureParameters is written as "UseGlobal".
            element.SetAttributeValue("Interleaved", this.Interleaved);
            element.SetAttributeValue("UseStreaming", this.UseStreaming);
            element.SetAttributeValue("StreamingBufferByteSize", this.StreamingBufferByteSize);
            element.SetAttributeValue("UseParallelCapture", this.UseParallelCapture);
            element.SetAttributeValue("UseGlobal", this.UseGlobalCaptureParameters);
            element.SetAttributeValue("AutoSequence", this.AutoSequence);

            XElement sequenceElement = new XElement("ChannelSequence");
            // Goes through ChannelSequence, so serializing throws if Parent is null, and ids with
            // no matching channel are not written.
            foreach (DeviceDataSource channel in this.ChannelSequence)
            {
                XElement referenceElement = new XElement("ChannelReference");
                referenceElement.SetAttributeValue("Name", channel.Name);
                referenceElement.SetAttributeValue("Id", channel.ChannelId);
                sequenceElement.Add(referenceElement);
            }

            element.Add(sequenceElement);

            return element;
        }

        /// <summary>
        /// Deserializes the node.
        /// </summary>
        /// <param name="element"></param>
        public void DeSerializeNode(XElement element)
        {
            // Missing attributes fall back to the same defaults the constructor uses.
            this.Interleaved = element.AttributeValue("Interleaved", true);
            this.UseStreaming = element.AttributeValue("UseStreaming", false);
            this.StreamingBufferByteSize = element.AttributeValue("StreamingBufferByteSize", 2097152);
            this.UseParallelCapture = element.AttributeValue("UseParallelCapture", true);
            this.UseGlobalCaptureParameters = element.AttributeValue("UseGlobal", true);
            this.AutoSequence = element.AttributeValue("AutoSequence", true);


            XElement sequenceRoot = element.Element("ChannelSequence");
            if (sequenceRoot != null)
            {
                // Only the Id attribute is read; Name is informational. Missing ids (-1) and ids
                // of zero or below are discarded.
                this.channelSequenceReferences = sequenceRoot.Descendants("ChannelReference")
                                                         .Select(item => item.AttributeValue("Id", -1))
                                                         .Where(item => item > 0)
                                                         .ToList();
            }
            else
            {
                // An element with no ChannelSequence child gives an empty sequence rather than
                // keeping the previous one.
                this.channelSequenceReferences.Clear();//if configuration has no stored sequence
            }
        }

        #endregion
    }
}
