/*
 * Builds the IPMI FRU product info area as commented bytes from editable string properties;
 * reading existing bytes throws NotSupportedException. The area exists only while EnableArea is
 * set: otherwise Data is empty and _Length is 0. When enabled, Data writes the header, a language
 * byte, seven ASCII type/length fields, the end marker, zero padding and a checksum, then
 * refreshes _Length. ByteAndComment pairs each emitted byte with a text label.
 */
namespace DortaTor.IPMI
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Product Info Area
    /// </summary>
    public class ProductInfoArea : IPMI_Area_WithChecksum
    {

        /// <summary>
        /// Empty strings encode as a lone 0xC0 type/length byte each.
        /// </summary>
        string _ProductManufacturer = "";
        string _ProductName = "";
        string _ProductPartModelNumber = "";
        string _ProductVersion = "";
        string _ProductSerialNumber = "";
        string _AssetTag = "";
        string _FRUFileID = "";
        /// <summary>
        /// The area starts disabled.
        /// </summary>
        bool _EnableArea = false;

        /// <summary>
        /// Creates a Product Info Area
        /// </summary>
        public ProductInfoArea()
        {
            // The area is disabled here, so Data returns an empty array and _Length becomes 0.
            _Length = Data.Length;
        }

        /// <summary>
        /// Reading a Product Info Area from existing data is not supported
        /// </summary>
        /// <param name="Data">The bytes of the Area</param>
        /// <exception cref="NotSupportedException">Always thrown.</exception>
        public ProductInfoArea(byte[] Data)
        {
            // Always throws, so a product area can only be built through the properties.
            throw new NotSupportedException("Product Info is not supported on reading in files");
        }
        #region Public Properties
        /// <summary>
        /// Controls the presence of the product area in the FRU
        /// </summary>
        public bool EnableArea
        {
            get { return _EnableArea; }
            set
            {
                _EnableArea = value;
                // Disabling sets _Length to 0 directly; enabling builds Data once, which sets
                // _Length to the padded size including the checksum, before listeners are
                // notified.
                if (!_EnableArea)
                    _Length = 0;
                else
                    _Length = Data.Length;
                FireDataChanged();
            }
        }
        /// <summary>
        /// Product Manufacturer
        /// </summary>
        [DisplayName("Product Manufacturer")]
        public string ProductManufacturer
        {
            get { return _ProductManufacturer; }
            set
            {
                _ProductManufacturer = value;
                FireDataChanged();
            }
        }
        /// <summary>
        /// Product Name
        /// </summary>
        [DisplayName("Product Name")]
        public string ProductName
        {
            get { return _ProductName; }
            set
            {
                _ProductName = value;
                FireDataChanged();
            }
        }
        /// <summary>
        /// Product Part/Model Number
        /// </summary>
        [DisplayName("Product Part/Model Number")]
        public string ProductPartModelNumber
        {
            get { return _ProductPartModelNumber; }
            set
            {
                _ProductPartModelNumber = value;
                FireDataChanged();
            }
        }
        /// <summary>
        /// Product Version
        /// </summary>
        [DisplayName("Product Version")]
        public string ProductVersion
        {
            get { return _ProductVersion; }
            set
            {
                _ProductVersion = value;
                FireDataChanged();
            }
        }
        /// <summary>
        /// Product Serial Number
        /// </summary>
        [DisplayName("Product Serial Number")]
        public string ProductSerialNumber
        {
            get { return _ProductSerialNumber; }
            set
            {
                _ProductSerialNumber = value;
                FireDataChanged();
            }
        }
        /// <summary>
        /// Asset Tag
        /// </summary>
        [DisplayName("Asset Tag")]
        public string AssetTag
        {
            get { return _AssetTag; }
            set
            {
                _AssetTag = value;
                FireDataChanged();
            }
        }
        /// <summary>
        /// FRU File ID
        /// </summary>
        [DisplayName("FRU File ID")]
        [Description("The FRU File version field is a pre-defined field provided as a manufacturing aid for verifying the file that was used during manufacture or field update to load the FRU information. The content is manufacturer-specific.")]
        public string FRUFileID
        {
            get { return _FRUFileID; }
            set
            {
                _FRUFileID = value;
                FireDataChanged();
            }
        }
        #endregion

        /// <summary>
        /// Gets the bytes of the Area, including checksum, padding, etc
        /// </summary>
        public override ByteAndComment[] Data
        {
            get
            {
                // A disabled area contributes no bytes.
                if (!_EnableArea)
                    return new ByteAndComment[0];

                /// Convert properties to bytes
                List<ByteAndComment> data = new List<ByteAndComment>();

                data.Add(new ByteAndComment((byte)(_FormatVerisonNumber & 0x0F), "Product Area Format Version"));
                // Writes the previous _Length / 8 as a placeholder; it is replaced once the padded
                // size is known.
                data.Add(new ByteAndComment((byte)(_Length / 8), "Product Area Length (in multiples of 8 bytes)"));

                // Language code 0, which the board area reader also accepts as English.
                data.Add(new ByteAndComment(0, "Language Code (English)"));

                // Each field is 0xC0 ORed with the string length in the low six bits, followed by
                // one ASCII byte per character.
                data.Add(new ByteAndComment((byte)(0xC0 | this._ProductManufacturer.Length), "Product Manufacturer type/length"));
                byte[] bytes = Encoding.ASCII.GetBytes(this._ProductManufacturer);
                for (int i = 0; i < this._ProductManufacturer.Length; i++)
                {
                    data.Add(new ByteAndComment(bytes[i], this._ProductManufacturer.Substring(i, 1)));
                }

                data.Add(new ByteAndComment((byte)(0xC0 | this._ProductName.Length), "Product Name type/length"));
                bytes = Encoding.ASCII.GetBytes(this._ProductName);
                for (int i = 0; i < this._ProductName.Length; i++)
                {
                    data.Add(new ByteAndComment(bytes[i], this._ProductName.Substring(i, 1)));
                }

                data.Add(new ByteAndComment((byte)(0xC0 | this._ProductPartModelNumber.Length), "Product Part/Model Number type/length"));
                bytes = Encoding.ASCII.GetBytes(this._ProductPartModelNumber);
                for (int i = 0; i < this._ProductPartModelNumber.Length; i++)
                {
                    data.Add(new ByteAndComment(bytes[i], this._ProductPartModelNumber.Substring(i, 1)));
                }

                data.Add(new ByteAndComment((byte)(0xC0 | this._ProductVersion.Length), "Product Version type/length"));
                bytes = Encoding.ASCII.GetBytes(this._ProductVersion);
                for (int i = 0; i < this._ProductVersion.Length; i++)
                {
                    data.Add(new ByteAndComment(bytes[i], this._ProductVersion.Substring(i, 1)));
                }

                data.Add(new ByteAndComment((byte)(0xC0 | this._ProductSerialNumber.Length), "Product Serial Number type/length"));
                bytes = Encoding.ASCII.GetBytes(this._ProductSerialNumber);
                for (int i = 0; i < this._ProductSerialNumber.Length; i++)
                {
                    data.Add(new ByteAndComment(bytes[i], this._ProductSerialNumber.Substring(i, 1)));
                }

                data.Add(new ByteAndComment((byte)(0xC0 | this._AssetTag.Length), "Asset Tag type/length"));
                bytes = Encoding.ASCII.GetBytes(this._AssetTag);
                for (int i = 0; i < this._AssetTag.Length; i++)
                {
                    data.Add(new ByteAndComment(bytes[i], this._AssetTag.Substring(i, 1)));
                }

                data.Add(new ByteAndComment((byte)(0xC0 | this._FRUFileID.Length), "FRU File ID type/length byte"));
                bytes = Encoding.ASCII.GetBytes(this._FRUFileID);
                for (int i = 0; i < this._FRUFileID.Length; i++)
                {
                    data.Add(new ByteAndComment(bytes[i], this._FRUFileID.Substring(i, 1)));
                }

                // End of Product Area
                data.Add(new ByteAndComment(0xC1, "(type/length byte encoded to indicate no more info fields)"));

                // Pads to one byte short of a multiple of 8; e.g. 17 bytes grow to 23, the
                // checksum makes 24, and the length byte becomes 3.
                while ((data.Count + 1) % 8 > 0)
                    data.Add(new ByteAndComment(0, "Remaining unused space"));

                /// Update the Area Length
                data[1] = new ByteAndComment((byte)((data.Count + 1) / 8), "Product Area Length (in multiples of 8 bytes)");
                // Added last because the checksum also covers the final length byte.
                data.Add(new ByteAndComment(FRU_Data.CalculateChecksum(data.ToArray(), 0, data.Count), "Checksum"));
                // Count() from System.Linq gives the same value as the list's Count property.
                _Length = data.Count();
                return data.ToArray();
            }
        }
    }

    /// <summary>
    /// Class to hold a byte value and a comment
    /// </summary>
    public class ByteAndComment
    {
        /// <summary>
        /// Creates a ByteAndComment object
        /// </summary>
        /// <param name="Data">The byte</param>
        /// <param name="Comment">An associated comment</param>
        public ByteAndComment(byte Data, string Comment)
        {
            // Stores the byte and label as given; the builders above create one such pair per
            // output byte, labelled with a field name or the character it encodes.
            this.Data = Data;
            this.Comment = Comment;
        }

        /// <summary>
        /// The byte
        /// </summary>
        public byte Data = 0;
        /// <summary>
        /// The comment
        /// </summary>
        public string Comment = "";
    }
}
