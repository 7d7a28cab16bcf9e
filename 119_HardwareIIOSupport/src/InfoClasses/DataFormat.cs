namespace Hardware.IIOSupport.InfoClasses
{
    /// <summary>
    /// Contains more info about the channel than just the name id.
    /// Use this to determine how to display data.
    /// </summary>
    public struct DataFormat
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataFormat" /> struct.
        /// </summary>
        /// <param name="format">The format struct from the C# binding libiio_sharp</param>
        public DataFormat(iio.Channel.DataFormat format)
        {
            // All fields are copied once from libiio's format struct. The struct is immutable, so
            // it does not follow later changes on the channel. Scale is meaningful only when
            // WithScale is true. Repeat is the number of samples stored per scan for the channel.
            Length = format.length;
            Bits = format.bits;
            Shift = format.shift;
            IsSigned = format.is_signed;
            IsFullyDefined = format.is_fully_defined;
            IsBigEndian = format.is_be;
            WithScale = format.with_scale;
            Scale = format.scale;
            Repeat = format.repeat;
        }

        /// <summary>
        /// Gets the length.
        /// </summary>
        /// <value>
        /// The length.
        /// </value>
        public uint Length { get; }
        
        /// <summary>
        /// Gets the bits.
        /// </summary>
        /// <value>
        /// The bits.
        /// </value>
        public uint Bits { get; }

        /// <summary>
        /// Gets the shift.
        /// </summary>
        /// <value>
        /// The shift.
        /// </value>
        public uint Shift { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is signed.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is signed; otherwise, <c>false</c>.
        /// </value>
        public bool IsSigned { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is fully defined.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is fully defined; otherwise, <c>false</c>.
        /// </value>
        public bool IsFullyDefined { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is big endian.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is big endian; otherwise, <c>false</c>.
        /// </value>
        public bool IsBigEndian { get; }

        /// <summary>
        /// Gets a value indicating whether [with scale].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [with scale]; otherwise, <c>false</c>.
        /// </value>
        public bool WithScale { get; }

        /// <summary>
        /// Gets the scale.
        /// </summary>
        /// <value>
        /// The scale.
        /// </value>
        public double Scale { get; }

        /// <summary>
        /// Gets the repeat.
        /// </summary>
        /// <value>
        /// The repeat.
        /// </value>
        public uint Repeat { get; }
    }
}
