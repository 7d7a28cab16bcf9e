namespace DortaTor.Csa.Evaluation.Data
{
    using System;
    using System.Collections.Generic;
    using System.Numerics;
    using System.Xml.Linq;
    using DortaTor.Csa.Evaluation.Data.Enumerations;
    using DortaTor.Csa.Evaluation.Data.Interfaces;
    using DortaTor.Csa.Exceptions;
    using DortaTor.Csa.Interfaces;
    using DortaTor.Csa.Numerics;

    /// <summary>
    /// A read only data meta info that wraps an instancted data meta info instance.
    /// </summary>
    public class ReadOnlyDataMetaInformation : IDataMetaInformation, ICloneable, IXElementSerializable, ITimeOffsetDataMetaInfo
    {
        private IDataMetaInformation wrapped;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReadOnlyDataMetaInformation"/> class.
        /// </summary>
        /// <param name="info">The info to wrap and make readonly.</param>
        public ReadOnlyDataMetaInformation(IDataMetaInformation info)
        {
            ExceptionHelpers.AssertParameterNotNull(info, "info");
            // Wrapping another read-only view is refused, which keeps the wrapped instance the
            // real mutable object and avoids chains of wrappers.
            if (info is ReadOnlyDataMetaInformation)
            {
                throw new ArgumentException("The parameter info cannot be an instance of ReadOnlyDataMetaInformation", "info");
            }

            // The wrapped object is not copied; changes made to it through other references show
            // through every getter here.
            this.wrapped = info;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is read only.
        /// </summary>
        /// <value>
        ///   Always <c>true</c>.
        /// </value>
        public bool IsReadOnly
        {
            // Constant regardless of what the wrapped instance reports.
            get { return true; }
        }

        /// <summary>
        /// Gets the meta information names.
        /// </summary>
        /// <value>
        /// The meta information names.
        /// </value>
        public IEnumerable<string> MetaInfoNames
        {
            get
            {
                return this.wrapped.MetaInfoNames;
            }
        }

        /// <summary>
        /// Gets the creation date.
        /// </summary>
        /// <value>
        /// The creation date.
        /// </value>
        public DateTime CreationDate
        {
            get { return this.wrapped.CreationDate; }
        }

        /// <summary>
        /// Gets the modified date.
        /// </summary>
        /// <value>
        /// The modified date.
        /// </value>
        public DateTime ModifiedDate
        {
            get { return this.wrapped.ModifiedDate; }
        }

        /// <summary>
        /// Gets the source path.
        /// </summary>
        /// <value>
        /// The source path.
        /// </value>
        public string SourcePath
        {
            get { return this.wrapped.SourcePath; }
        }

        /// <summary>
        /// Gets the type of the source path.
        /// </summary>
        /// <value>
        ///     The type of the source path.
        /// </value>
        public SourcePathType SourcePathType
        {
            get { return this.wrapped.SourcePathType; }
        }

        /// <summary>
        /// Gets the source id.
        /// </summary>
        /// <value>
        /// The source id.
        /// </value>
        public int SourceId
        {
            get { return this.wrapped.SourceId; }
        }

        /// <summary>
        /// Gets the tag of the serieson the y Axis.
        /// </summary>
        /// <value>
        /// The tag.
        /// </value>
        public string Tag
        {
            get { return this.wrapped.Tag; }
        }

        /// <summary>
        /// Gets the resolution.
        /// </summary>
        /// <value>
        /// The resolution.
        /// </value>
        public int Resolution
        {
            get { return this.wrapped.Resolution; }
        }

        /// <summary>
        /// Gets the display scale to apply to the value before its displayed
        /// </summary>
        /// <value>
        /// The display scale.
        /// </value>
        public double DisplayScale
        {
            get { return this.wrapped.DisplayScale; }
        }

        /// <summary>
        /// Gets the display offset to apply to the value before its displayed
        /// </summary>
        /// <value>
        /// The display offset.
        /// </value>
        public double DisplayOffset
        {
            get { return this.wrapped.DisplayOffset; }
        }

        /// <summary>
        /// Gets the binary number format.
        /// </summary>
        /// <value>
        /// The format.
        /// </value>
        public BinaryNumberFormat Format
        {
            get { return this.wrapped.Format; }
        }

        /// <summary>
        /// Gets the units of the series Y Values on the Y Axis.
        /// </summary>
        /// <value>
        /// The unit.
        /// </value>
        public Units Unit
        {
            get { return this.wrapped.Unit; }
        }

        /// <summary>
        /// Gets the prefix applied to the Units.
        /// </summary>
        /// <value>
        /// The prefix.
        /// </value>
        public Prefixes Prefix
        {
            get { return this.wrapped.Prefix; }
        }

        /// <summary>
        /// Gets any notes collected over the entire series as to how the values were converted from their native format.
        /// </summary>
        /// <value>
        /// The conversion notes.
        /// </value>
        public string ConversionNotes
        {
            get { return this.wrapped.ConversionNotes; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is complex.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is complex; otherwise, <c>false</c>.
        /// </value>
        public bool IsComplex
        {
            get { return this.wrapped.IsComplex; }
        }

        /// <summary>
        /// Gets the sample count.
        /// </summary>
        /// <value>
        /// The sample count.
        /// </value>
        public BigInteger SampleCount
        {
            get { return this.wrapped.SampleCount; }
        }

        /// <summary>
        /// Gets the bytes per sample.
        /// </summary>
        /// <value>
        /// The bytes per sample.
        /// </value>
        public int BytesPerSample
        {
            get { return this.wrapped.BytesPerSample; }
        }

        /// <summary>
        /// Gets the bit offsett into the src data that the data series belongs to that this instance is attached to.
        /// </summary>
        /// <value>
        /// The offset.
        /// </value>
        public int BitOffset
        {
            get { return this.wrapped.BitOffset; }
        }

        /// <summary>
        /// Gets this instances unique id.
        /// </summary>
        /// <value>
        /// The unique id.
        /// </value>
        public Guid UniqueId
        {
            get { return this.wrapped.UniqueId; }
        }

        /// <summary>
        /// Gets the display name override.
        /// </summary>
        /// <value>
        /// The display name override.
        /// </value>
        public string DisplayNameOverride
        {
            get { return this.wrapped.DisplayNameOverride; }
        }

        /// <summary>
        /// Gets the time offset. This value is applied to the series at runtime to adjust the series time when
        /// the y values are attached to a data source that has a different time scale than the y values were obtained
        /// from.
        /// </summary>
        /// <value>
        /// The time offset.
        /// </value>
        public double TimeOffset
        {
            // The cast assumes the wrapped instance also implements ITimeOffsetDataMetaInfo; if it
            // does not, reading this property throws InvalidCastException even though construction
            // succeeded.
            get { return ((ITimeOffsetDataMetaInfo)this.wrapped).TimeOffset; }
        }
        
        /// <summary>
        /// Indexer for the IDataMetaInfo serializer
        /// </summary>
        /// <param name="name">
        /// The basic item name.
        /// </param>
        /// <returns>
        /// The <see cref="object"/>
        /// </returns>
        public object this[string name]
        {
            get
            {
                // Returns whatever the wrapped indexer returns; if that is a mutable object,
                // callers can change it through this read-only view.
                return this.wrapped[name];
            }
        }

        /// <summary>
        /// Tries the name of the get meta information by.
        /// </summary>
        /// <typeparam name="T">The type of the expected information type.</typeparam>
        /// <param name="name">The name.</param>
        /// <param name="infoItem">The information item.</param>
        /// <returns>
        /// True if success and info holds the value.
        /// </returns>
        public bool TryGetMetaInfo<T>(string name, out T infoItem)
        {
            return this.wrapped.TryGetMetaInfo<T>(name, out infoItem);
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        public virtual object Clone()
        {
            // The wrapped instance must implement ICloneable or this cast throws. It is cloned so
            // the copy does not share mutable state with the original.
            var metaInfo = (IDataMetaInformation)wrapped.Clone();
            // MemberwiseClone keeps the runtime type, so a derived class's fields are copied as
            // well before the wrapped reference is replaced.
            var clone = (ReadOnlyDataMetaInformation)this.MemberwiseClone();
            clone.wrapped = metaInfo;
            return clone;
        }

        /// <summary>
        /// Serializes the information to an xml element.
        /// </summary>
        /// <returns>
        /// The serialized node.
        /// </returns>
        public XElement SerializeNode()
        {
            // Serializes the wrapped data only, so reading the element back yields the wrapped
            // kind of object, not a read-only view.
            return this.wrapped.SerializeNode();
        }

        /// <summary>
        /// De serializes information from an xml element.
        /// </summary>
        /// <param name="element">The element.</param>
        public void DeSerializeNode(XElement element)
        {
            // Always throws, since deserializing would change the wrapped data through a read-only
            // view.
            throw new NotSupportedException("Cannot deserialize into a ReadOnly DataMetaInformation");
        }
    }
}
