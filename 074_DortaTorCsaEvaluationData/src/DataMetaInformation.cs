namespace DortaTor.Csa.Evaluation.Data
{
    using DortaTor.Csa;
    using DortaTor.Csa.Config;
    using DortaTor.Csa.Evaluation.Data.Enumerations;
    using DortaTor.Csa.Evaluation.Data.Interfaces;
    using DortaTor.Csa.Exceptions;
    using DortaTor.Csa.Interfaces;
    using DortaTor.Csa.Logging;
    using DortaTor.Csa.Numerics;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Numerics;
    using System.Xml.Linq;

    /// <summary>
    /// A set of informational metadata about serialized data
    /// are kept about the stream that are bundled into a data object
    /// file.   Each item in this bundle is tagged with an enumerated key and
    /// marked with a string value.   This base class requires that the
    /// Date, Units and Prefix metadata exist.   They must default to
    /// the creation of the object.
    /// </summary>
    /// <lang>C#</lang>
    public class DataMetaInformation : IDataMetaInformation, ICloneable, IXElementSerializable, ITimeOffsetDataMetaInfo, IFFTDataMetaInformation
    {
        #region Fields

        private Dictionary<string, ConfigurationItem> metaInfo = new Dictionary<string, ConfigurationItem>();

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DataMetaInformation" /> class.
        /// </summary>
        public DataMetaInformation()
        {
            this.CreationDate = DateTime.UtcNow;
            // This copies the creation value, so both dates start identical. Reading CreationDate
            // here parses the string that was just written.
            this.ModifiedDate = this.CreationDate;
            this.SourcePath = string.Empty;
            this.SourcePathType = SourcePathType.None;
            this.SourceId = -1;
            this.Resolution = 32;
            this.Format = BinaryNumberFormat.TwosComplement;
            this.Unit = Units.None;
            this.Prefix = Prefixes.None;
            this.DisplayScale = 1.0;
            this.DisplayOffset = 0.0;
            this.ConversionNotes = string.Empty;
            this.Tag = string.Empty;
            this.IsComplex = false;
            this.BitOffset = 0;
            // This must run after Resolution is set, since it is derived from it. Rounding up to
            // whole bytes gives 32 bits → 4 bytes, and 12 bits → 2 bytes.
            this.BytesPerSample = (int)Math.Ceiling(this.Resolution / 8.0);
            this.UniqueId = Guid.NewGuid();
            this.SampleCount = 0;
            this.TimeOffset = 0.0;
            this.DisplayNameOverride = string.Empty;
            this.StrokeThickness = 1;
            this.StrokeDashArray = "10,0";
            this.PointMarker = "none";
            this.SpectrumLeftBoundFraction = 0.0;
            this.SpectrumRightBoundFraction = 1.0;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataMetaInformation" /> class from
        /// a given set of data meta information.
        /// </summary>
        /// <param name="other"></param>
        public DataMetaInformation(IDataMetaInformation other)
        {
            ExceptionHelpers.AssertParameterNotNull(other, "other");

            foreach (var metaname in other.MetaInfoNames)
            {
                // Every value is copied through the indexer, so the same value-type, string and
                // date rules apply as for any set. The base constructor does not run, so only the
                // names in other exist here. The typed properties throw KeyNotFoundException for
                // any name other lacks.
                this[metaname] = other[metaname];
            }
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets a flag indicating if this data is considered read-only
        /// compared to other data types of the same type.
        /// </summary>
        public virtual bool IsReadOnly
        {
            // The base class always reports writable. Read-only behaviour comes from the subclass
            // returned by AsReadOnly.
            get { return false; }
        }

        /// <summary>
        /// Gets an enumerable of all meta item names in the object.
        /// </summary>
        /// <lang>C#</lang>
        public IEnumerable<string> MetaInfoNames
        {
            get { return this.metaInfo.Keys; }
        }

        /// <summary>
        /// Gets or sets the creation date of the data set.
        /// </summary>
        public DateTime CreationDate
        {
            // The stored value is always a string, so it is parsed back. If parsing fails,
            // GetDateTime falls back to today's UTC date.
            get { return this.GetDateTime(this.metaInfo["CreationDate"].GetValue<string>()); }
            set { this["CreationDate"] = value; }
        }

        /// <summary>
        /// Gets or sets the modification date of the data set.
        /// </summary>
        public DateTime ModifiedDate
        {
            get { return this.GetDateTime(this.metaInfo["ModifiedDate"].GetValue<string>()); }
            set { this["ModifiedDate"] = value; }
        }

        /// <summary>
        /// Gets or sets the source path (if any) of the given data
        /// set.
        /// </summary>
        public string SourcePath
        {
            get { return this.metaInfo["SourcePath"].GetValue<string>(); }
            set { this["SourcePath"] = value; }
        }

        /// <summary>
        /// Gets or sets the display name to use in graphs that will override the file name.
        /// </summary>
        public string DisplayNameOverride
        {
            get { return this.metaInfo["DisplayNameOverride"].GetValue<string>(); }
            set { this["DisplayNameOverride"] = value; }
        }

        /// <summary>
        /// Gets of sets the source path type of this data set.
        /// </summary>
        public SourcePathType SourcePathType
        {
            get { return this.metaInfo["SourcePathType"].GetValue<SourcePathType>(); }
            // Enum properties store their name text, so the setter always passes a string. The
            // getter converts that name back through GetValue of the enum type.
            set { this["SourcePathType"] = value.ToString(); }
        }

        /// <summary>
        /// Gets or sets the source id of this data set.
        /// The source ID allows programs in versioned pathways
        /// to determine precedents for data.
        /// </summary>
        public int SourceId
        {
            get { return this.metaInfo["SourceId"].GetValue<int>(); }
            set { this["SourceId"] = value; }
        }

        /// <summary>
        /// Gets or sets the resolution in bits of data comprised
        /// in this set.
        /// </summary>
        public int Resolution
        {
            get { return this.metaInfo["Resolution"].GetValue<int>(); }
            set { this["Resolution"] = value; }
        }

        /// <summary>
        /// Gets or sets the scale applied to the display of the data set.
        /// </summary>
        public double DisplayScale
        {
            get { return this.metaInfo["DisplayScale"].GetValue<double>(); }
            set { this["DisplayScale"] = value; }
        }

        /// <summary>
        /// Gets or sets the offset applied to the display of the data set.
        /// </summary>
        public double DisplayOffset
        {
            get { return this.metaInfo["DisplayOffset"].GetValue<double>(); }
            set { this["DisplayOffset"] = value; }
        }

        /// <summary>
        /// Gets or sets the number binary format of the data set.
        /// </summary>
        public BinaryNumberFormat Format
        {
            get { return this.metaInfo["Format"].GetValue<BinaryNumberFormat>(); }
            set { this["Format"] = value.ToString(); }
        }

        /// <summary>
        /// Gets or sets the units for the data in this set.
        /// </summary>
        public Units Unit
        {
            get { return this.metaInfo["Unit"].GetValue<Units>(); }
            set { this["Unit"] = value.ToString(); }
        }

        /// <summary>
        /// Gets or sets the unit prefix information for the data in this set.
        /// </summary>
        public Prefixes Prefix
        {
            get { return this.metaInfo["Prefix"].GetValue<Prefixes>(); }
            set { this["Prefix"] = value.ToString(); }
        }

        /// <summary>
        /// Gets or sets an optional notation specifying how the data has been
        /// converted to the current representation in this data file.
        /// </summary>
        public string ConversionNotes
        {
            get { return this.metaInfo["ConversionNotes"].GetValue<string>(); }
            set { this["ConversionNotes"] = value; }
        }

        /// <summary>
        /// Gets or sets an optional tag string that allows dynamic
        /// code to self-select the type of data in this set.
        /// </summary>
        public string Tag
        {
            get { return this.metaInfo["Tag"].GetValue<string>(); }
            set { this["Tag"] = value; }
        }

        /// <summary>
        /// Gets or sets a flag indicating if the data set is complex.
        /// </summary>
        public bool IsComplex
        {
            get { return this.metaInfo["IsComplex"].GetValue<bool>(); }
            set { this["IsComplex"] = value; }
        }

        /// <summary>
        /// Gets or sets the count of the samples in this data set.
        /// </summary>
        public BigInteger SampleCount
        {
            get { return this.metaInfo["SampleCount"].GetValue<BigInteger>(); }
            set { this["SampleCount"] = value; }
        }

        /// <summary>
        /// Gets or sets the resolution of the bits per sample of data in this collection.
        /// </summary>
        public int BytesPerSample
        {
            get { return this.metaInfo["BytesPerSample"].GetValue<int>(); }
            set { this["BytesPerSample"] = value; }
        }

        /// <summary>
        /// Gets or sets the bit boundary offset where this data starts, if it lies
        /// on a small bit boundary rather than a byte boundary like most A/D data.
        /// </summary>
        public int BitOffset
        {
            get { return this.metaInfo["BitOffset"].GetValue<int>(); }
            set { this["BitOffset"] = value; }
        }

        /// <summary>
        /// The time in seconds of the time offset for the data set, if this data has
        /// a relative x-axis mapping offset like a burst recording.
        /// </summary>
        public double TimeOffset
        {
            get { return this.metaInfo["TimeOffset"].GetValue<double>(); }
            set { this["TimeOffset"] = value; }
        }

        /// <summary>
        /// A unique ID to distinguish different datasets captured at the same time.
        /// </summary>
        public Guid UniqueId
        {
            // UniqueId is read by parsing the stored text directly rather than through GetValue.
            get { return Guid.Parse(this.metaInfo["UniqueId"].Value); }
            set { this["UniqueId"] = value; }
        }


        /// <summary>
        /// Gets or sets the stroke dash array to use for a plot line that corresponds
        /// to this data set, if applicable.
        /// </summary>
        public string StrokeDashArray
        {
            get { return this.metaInfo["StrokeDashArray"].GetValue<string>(); }
            set { this["StrokeDashArray"] = value; }
        }

        /// <summary>
        /// Gets or sets the stroke thickness to use for a plot line for this
        /// data set, if applicable.
        /// </summary>
        public int StrokeThickness
        {
            get { return this.metaInfo["StrokeThickness"].GetValue<int>(); }
            set { this["StrokeThickness"] = value; }
        }

        /// <summary>
        /// Gets or sets the point marker to use for markers of this dataset, if
        /// applicable.
        /// </summary>
        public string PointMarker
        {
            get { return this.metaInfo["PointMarker"].GetValue<string>(); }
            set { this["PointMarker"] = value; }
        }

        /// <summary>
        /// Gets or sets the right bound fraction of the Visible Window of
        /// the plot to use for a clipping window over the spectrum analysis.
        /// </summary>
        public double SpectrumRightBoundFraction
        {
            get { return this.metaInfo["SpectrumRightBoundFraction"].GetValue<double>(); }
            set { this["SpectrumRightBoundFraction"] = value; }
        }

        /// <summary>
        /// Gets or sets the left bound fraction of the Visible Window of
        /// the plot to use for a clipping window over the spectrum analysis.
        /// </summary>
        public double SpectrumLeftBoundFraction
        {
            get { return this.metaInfo["SpectrumLeftBoundFraction"].GetValue<double>(); }
            set { this["SpectrumLeftBoundFraction"] = value; }
        }
        /// <summary>
        /// Gets the value of the given meta information item.  This can be a value
        /// type, struct, or string.  Other types must be allocated.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public object this[string name]
        {
            // Passing null returns the item's value as its stored type decides. A missing name
            // throws KeyNotFoundException.
            get { return this.metaInfo[name].GetValue(null); }
            set { this.DoSetMetaInfo(name, value); }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Tries to go get the given meta information item.
        /// </summary>
        /// <typeparam name="T">The expected type of the value.</typeparam>
        /// <param name="name">The name of the parameter to go get.</param>
        /// <param name="infoItem">(out) The type of the info item.</param>
        /// <returns>TRUE if the item was found and could be mapped, FALSE otherwise.</returns>
        public bool TryGetMetaInfo<T>(string name, out T infoItem)
        {
            infoItem = default(T);
            ConfigurationItem item;

            if (!this.metaInfo.TryGetValue(name, out item))
            {
                return false;
            }

            var t = typeof(T);

            // Dates are stored as strings, so they are parsed here and not handed to the item's
            // own conversion.
            if (t == typeof(DateTime))
            {
                DateTime date;
                if (!this.TryParseDateTime(item.Value, out date))
                {
                    return false;
                }
                infoItem = (T)(object)date;
                return true;
            }

            // A string request returns the raw stored text whatever the entry's type.
            if (t == typeof(string))
            {
                infoItem = (T)(object)item.Value;
                return true;
            }

            return item.TryGetValue(out infoItem);
        }

        /// <summary>
        /// Gets a readonly representation of this data.
        /// </summary>
        /// <returns>The representation of this data as read-only.</returns>
        public ReadOnlyDataMetaInformation AsReadOnly()
        {
            return new ReadOnlyDataMetaInformation(this);
        }

        #region ICloneable Members

        /// <summary>
        /// Clones the data deeply.
        /// </summary>
        /// <returns>The cloned data.</returns>
        public virtual object Clone()
        {
            // MemberwiseClone shares the dictionary reference. A fresh dictionary with cloned
            // items is needed so that changes to the copy never reach this instance.
            var copy = (DataMetaInformation)this.MemberwiseClone();

            copy.metaInfo = new Dictionary<string, ConfigurationItem>();

            foreach (var item in this.metaInfo)
            {
                copy.metaInfo[item.Key] = item.Value.Clone();
            }

            return copy;
        }

        #endregion ICloneable Members

        #region IXElementSerializable Members

        /// <summary>
        /// Serializes this object into an XML element.
        /// </summary>
        /// <returns>The serialized information.</returns>
        public XElement SerializeNode()
        {
            var node = new XElement("DataMetaInformation");

            foreach (var config in this.metaInfo.Values)
            {
                var item = new XElement("Item");

                item.SetAttributeValue("Name", config.Name);
                // Value and Type go out as the item's text forms. DeSerializeNode reads back
                // exactly these three attributes.
                item.SetAttributeValue("Value", config.Value);
                item.SetAttributeValue("Type", config.Type);

                node.Add(item);
            }

            return node;
        }

        /// <summary>
        /// Deserializes this object from the given XML element.
        /// </summary>
        /// <param name="element">The element that represents this XML object.</param>
        public void DeSerializeNode(XElement element)
        {
            // Descendants matches Item elements at any depth, not just direct children. Entries
            // merge into the current set: names that already exist are overwritten and others are
            // kept.
            foreach (var item in element.Descendants("Item"))
            {
                var config = new ConfigurationItem
                {
                    Name = item.AttributeValue("Name", string.Empty),
                    Value = item.AttributeValue("Value", string.Empty),
                    Type = item.AttributeValue("Type", "string"),
                };

                // Items with an empty or whitespace name are skipped, since they could not be
                // addressed by name.
                if (!string.IsNullOrWhiteSpace(config.Name))
                {
                    // This writes directly to the dictionary and bypasses DoSetMetaInfo. Loaded
                    // entries therefore skip the type-consistency check and keep whatever Type the
                    // XML gave.
                    this.metaInfo[config.Name] = config;
                }
            }
        }

        #endregion IXElementSerializable Members

        #endregion Methods

        #region Support

        private void DoSetMetaInfo(string name, object value)
        {
            ExceptionHelpers.AssertStringNotNullOrEmpty(name, "name");
            ExceptionHelpers.AssertParameterNotNull(value, "value");

            var type = value.GetType();

            if (name.EqualsOrdinal("CreationDate", false) ||
                name.EqualsOrdinal("ModifiedDate", false))
            {
                // Dates are always stored as round-trip "o" strings of the UTC value, typed as
                // string. This lets the getters parse them back and keeps the XML text independent
                // of culture. For example, a local 10:00 at UTC+2 is stored as
                // "…T08:00:00.0000000Z".
                this.metaInfo[name] = new ConfigurationItem(name, this.GetDateTimeString(value), typeof(string));
            }
            else
            {
                // Only value types and strings are accepted because every entry must survive a
                // round trip through its string Value and Type in XML. A reference type would have
                // no such form.
                if (!type.IsValueType && type != typeof(string))
                {
                    throw new ArgumentException("The value must be a value type, struct, number or string", "value");
                }

                ConfigurationItem item;

                // Once a name holds a value, later sets must be assignable to the first type.
                // Setting Resolution to a double after it held an int throws here, so a typed
                // getter never meets a value it cannot convert.
                if (
                    this.metaInfo.TryGetValue(name, out item) &&
                    !item.CheckAssignable(type)
                    )
                {
                    throw new ArgumentException("The value was previously set to a different type, you cannot change the value type once it is set.", "value");
                }

                this.metaInfo[name] = new ConfigurationItem(name, value, type);
            }
        }

        private bool TryParseDateTime(string value, out DateTime date)
        {
            // First this tries the round-trip "o" form that GetDateTimeString writes. As a
            // fallback it tries the en-US general "G" form, read as UTC. The "o" form also accepts
            // strings carrying an offset and converts them to UTC.
            return DateTime.TryParseExact(value, "o", DateTimeFormatInfo.InvariantInfo, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out date) ||
                   DateTime.TryParseExact(value, "G", new CultureInfo("en-US"), DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out date);
        }

        private DateTime GetDateTime(object value)
        {
            if (value is DateTime)
            {
                // We need to return it as UTC.
                var date = (DateTime)value;

                // ToUniversalTime treats an Unspecified kind as local time. A DateTime of
                // unspecified kind is therefore shifted by the machine's offset before it is
                // stored.
                return date.ToUniversalTime();
            }

            DateTime d;

            if (value is string && this.TryParseDateTime((string)value, out d))
            {
                // Return the date past.
                return d;
            }

            DeveloperLog.Write(
                string.Format("Unable to parse date {0}; using current UTC timestamp instead.", value)
                );

            // Return the current UTC date.
            var ret = DateTime.UtcNow;
            // If parsing fails, this returns midnight of the current UTC day, not the current
            // instant. The stored date then differs from "now" by up to a day.
            return ret.Date;
        }

        private string GetDateTimeString(object value)
        {
            var date = this.GetDateTime(value);

            return date.ToString("o");
        }

        #endregion Support
    }
}
