namespace DortaTor.Csa.Evaluation.MemoryMap
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Numerics;
    using System.Xml.Linq;
    using DortaTor.Csa.Interfaces;

    /// <summary>
    /// Implements common <see cref="IRegister"/> functionality.
    /// </summary>
    /// <typeparam name="TBitSlice">The type of the bit slice.</typeparam>
    public abstract class RegisterBase<TBitSlice> : BitTargetBase<TBitSlice>, IRegister where TBitSlice : IBitSlice
    {
        private readonly int address;

        /// <summary>
        /// Initializes a new instance of the <see cref="RegisterBase{TBitSlice}" /> class.
        /// </summary>
        /// <param name="uniqueId">The unique identifier.</param>
        /// <param name="name">The name.</param>
        /// <param name="width">The width.</param>
        /// <param name="address">The address.</param>
        protected RegisterBase(string uniqueId, string name, int width, int address)
            : base(uniqueId, name, width)
        {
            this.address = address;
            // Both constructors start with an empty, mutable list; callers add group names
            // directly to it.
            this.FunctionalGroups = new List<string>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RegisterBase{TBitSlice}" /> class.
        /// </summary>
        /// <param name="uniqueId">The unique identifier.</param>
        /// <param name="name">The name.</param>
        /// <param name="width">The width.</param>
        /// <param name="address">The address.</param>
        /// <param name="description">The description.</param>
        protected RegisterBase(string uniqueId, string name, int width, int address, string description = "")
            : base(uniqueId, name, width, description)
        {
            this.address = address;
            this.FunctionalGroups = new List<string>();
        }

        /// <summary>
        /// Gets the memory address of the register.
        /// </summary>
        public int Address => this.address;

        /// <summary>
        /// Gets the list of Functional Groups associated with the register.
        /// </summary>
        public List<string> FunctionalGroups { get; }

        /// <summary>
        /// Serializes this data as an Xml node.
        /// </summary>
        /// <returns>An <see cref="XElement"/> containing the XML text for this node.</returns>
        public virtual XElement SerializeNode()
        {
            XElement info = new XElement(XName.Get("Register"));
            // Address and value are written as upper-case hex with no prefix, for example address
            // 26 becomes "1A".
            info.SetAttributeValue(XName.Get("Address"), "{0:X}".FormatInvariant(this.address));
            info.SetAttributeValue(XName.Get("Value"), "{0:X}".FormatInvariant(this.Data));
            return info;
        }

        /// <summary>
        /// Deserialize an xml element into this node.
        /// </summary>
        /// <param name="element">The xml element to deserialize.</param>
        public virtual void DeSerializeNode(XElement element)
        {
            // A missing Value attribute gives the default "x", which fails hex parsing, so Data
            // stays unchanged instead of being reset.
            if (BigInteger.TryParse(element.AttributeValue("Value", "x"), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out BigInteger value))
            {
                this.Data = value;
            }
        }
    }
}
