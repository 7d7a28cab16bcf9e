/*
 * Models an IPMI FRU board info area that can be parsed from raw bytes or edited through
 * properties and rebuilt as commented bytes. The byte-array constructor walks the area field by
 * field with a running offset. It checks that the declared length matches the array and that all
 * bytes sum to zero, then stores each decoded field. Property setters store a value and raise the
 * base class change notification. The Data getter re-encodes every field from scratch, pads, fixes
 * the length byte, appends the checksum and refreshes _Length. Strings are always written as 8-bit
 * ASCII type/length fields, while reading also accepts BCD for the serial number and FRU file ID.
 */
namespace DortaTor.IPMI
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Text;

    /// <summary>
    /// Board Info Area
    /// </summary>
    public class BoardInfoArea : IPMI_Area_WithChecksum
    {
        /// <summary>
        /// Language codes
        /// </summary>
        /// <remarks>Initializing to English doesn't really work... you can end up with
        /// all zero data being read as English</remarks>
        public enum LanguageCodes
        {
            /// <summary>
            /// English
            /// </summary>
            English = 0x19,
        }

        /// <summary>
        /// Defaults used by the parameterless constructor; the manufacture time defaults to the
        /// moment the object is created, in UTC.
        /// </summary>
        LanguageCodes _LanguageCode = LanguageCodes.English;
        DateTime _MfgDateTime = DateTime.UtcNow;
        string _BoardManufacturer = "DortaTor";
        string _BoardProductName = "";
        string _BoardSerialNumber = "";
        string _BoardPartNumber = "";
        string _FRUFileID = "";
        string _PCBRev = "";
        string _InternalPCBname = "";


        /// <summary>
        /// Creates a Board Info Area
        /// </summary>
        public BoardInfoArea() 
        {
            // Building Data once encodes the default fields, so _Length starts at the size the
            // encoding would have; the getter also assigns _Length itself.
            _Length = Data.Length;
        }

        /// <summary>
        /// Creates a Board Info Area from existing data. The checksum is verified on reading
        /// </summary>
        /// <param name="Data">The bytes of the Area</param>
        /// <exception cref="ArgumentException">Thrown when an unknown language code is encountered.</exception>
        /// <exception cref="ArgumentOutOfRangeException">Thrown when a field has an unrecognized type.</exception>
        /// <exception cref="Exception">Thrown when the reported length does not match the number of bytes, or the checksum fails.</exception>
        public BoardInfoArea(byte[] Data)
        {
            // Byte 0 holds the format version, which is skipped without being checked.
            int CurOffset = 0;

            // Format Version number and Area Length
            CurOffset++;
            // The length byte counts 8-byte units, so a value of 4 means the array must be exactly
            // 32 bytes, padding and checksum included, or the next check throws before any field
            // is decoded.
            int Length = Data[CurOffset++] * 8;

            if (Length != Data.Length)
                throw new Exception("Reported length of Board Info Area does not match actual data length");

            // Common Header
            if ((Data[CurOffset] == (byte)LanguageCodes.English) || (Data[CurOffset]==0))
                _LanguageCode = LanguageCodes.English;
            else
                throw new ArgumentException("Unknown Language Code in BoardInfoArea");
            // Both 0x19 and 0 were accepted as English above, so all-zero language data still
            // parses; any other value has already thrown.
            CurOffset++;

            // Manufacture time is stored as minutes since midnight on 1 January 1996.
            DateTime MfgDate = new DateTime(1996, 1, 1, 0, 0, 0);
            // C# evaluates the operands left to right, so the first byte is least significant:
            // 0x10, 0x00, 0x00 give 16 minutes, i.e. 00:16 on 1 January 1996. Assigning through
            // MfgDateTime rather than the field runs the setter's FireDataChanged.
            MfgDateTime = MfgDate.Add(new TimeSpan(0, Data[CurOffset++] | (Data[CurOffset++] << 8) | (Data[CurOffset++] << 16), 0));

            // Board Manufacturer
            if (Data[CurOffset] >> 6 == 0x3)
                _BoardManufacturer = Encoding.ASCII.GetString(Data, CurOffset + 1, Data[CurOffset] & 0x3F).Trim('\0');
            else
                throw new ArgumentOutOfRangeException("Unrecognized Type for Board Manufacturer");
            // A type/length byte keeps the type in bits 7:6 and the byte count in bits 5:0, so
            // this skips the header byte plus its data; e.g. 0xC8 is type 3 with 8 bytes and
            // advances the offset by 9. Manufacturer and product name accept only type 3 and throw
            // otherwise.
            CurOffset += (Data[CurOffset] & 0x3F) + 1;

            // Board Product Name
            if (Data[CurOffset] >> 6 == 0x3)
                _BoardProductName = Encoding.ASCII.GetString(Data, CurOffset + 1, Data[CurOffset] & 0x3F).Trim('\0');
            else
                throw new ArgumentOutOfRangeException("Unrecognized Type for Board Product Name");
            CurOffset += (Data[CurOffset] & 0x3F) + 1;

            // Board Serial Number
            switch (Data[CurOffset] >> 6)
            {
                // Type 1 holds packed digits, decoded two per byte by BCDDecode.
                case 0x1:
                    _BoardSerialNumber = BCDDecode(Data, CurOffset + 1, Data[CurOffset] & 0x3F);
                    break;
                // Type 3 is read as ASCII, with NUL characters trimmed from both ends.
                case 0x3:
                    _BoardSerialNumber = Encoding.ASCII.GetString(Data, CurOffset + 1, Data[CurOffset] & 0x3F).Trim('\0');
                    break;
                default:
                    throw new ArgumentOutOfRangeException("Unrecognized Type for Board Serial Number");
            }
            CurOffset += (Data[CurOffset] & 0x3F) + 1;

            // Board Part Number
            if (Data[CurOffset] >> 6 == 0x3)
                _BoardPartNumber = Encoding.ASCII.GetString(Data, CurOffset + 1, Data[CurOffset] & 0x3F).Trim('\0');
            else
                throw new ArgumentOutOfRangeException("Unrecognized Type for Board Part Number");
            CurOffset += (Data[CurOffset] & 0x3F) + 1;

            // FRU File ID
            switch (Data[CurOffset] >> 6)
            {
                // The FRU file ID also accepts type 0 and reads it as ASCII like type 3; type 2
                // throws.
                case 0x0:
                case 0x3:
                    _FRUFileID = Encoding.ASCII.GetString(Data, CurOffset + 1, Data[CurOffset] & 0x3F).Trim('\0');
                    break;
                case 0x1:
                    _FRUFileID = BCDDecode(Data, CurOffset + 1, Data[CurOffset] & 0x3F);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("Unrecognized Type for FRU File ID");
            }
            CurOffset += (Data[CurOffset] & 0x3F) + 1;

            // Manufacturer Info Fields
            while (Data[CurOffset] != 0xC1)
            {
                // Fields are read until a byte equal to 0xC1; the array must contain that marker,
                // or indexing runs past its end and throws IndexOutOfRangeException. Only types 0
                // and 3 are accepted here.
                switch (Data[CurOffset] >> 6)
                {
                    case 0x0:
                    case 0x3:
                        // The first data byte is an identifier: 0 selects the PCB revision and 1
                        // the internal PCB name, with the remaining length minus one bytes as
                        // text. Other identifiers are stepped over without error. This matches the
                        // layout the Data getter writes.
                        switch (Data[CurOffset + 1])
                        {
                            case 0:
                                _PCBRev = Encoding.ASCII.GetString(Data, CurOffset + 2, (Data[CurOffset] & 0x3F) - 1).Trim('\0');
                                break;
                            case 1:
                                _InternalPCBname = Encoding.ASCII.GetString(Data, CurOffset + 2, (Data[CurOffset] & 0x3F) - 1).Trim('\0');
                                break;
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("Unrecognized Type for Mfg Info Fields");
                }
                // The length covers the identifier byte, so this lands on the next field's
                // type/length byte.
                CurOffset += (Data[CurOffset] & 0x3F) + 1;
            }
            // Steps past the 0xC1 marker; padding is not parsed, since the checksum loop below
            // covers every byte.
            CurOffset++;

            // Padding
            // Checksum
            byte sum = 0;
            // Byte addition wraps modulo 256, so a valid area, checksum byte included, sums to
            // zero.
            for (int i = 0; i < Data.Length; i++)
                sum += Data[i];

            if (sum != 0)
            {
                throw new Exception("Checksum failed on Board Info Area");
            }
            // _Length comes from re-encoding the parsed fields, which can differ from the input
            // size; e.g. a BCD serial number is written back as ASCII, one byte per digit instead
            // of two digits per byte.
            _Length = this.Data.Length;
        }

        /// <summary>
        /// Turns length bytes from starting_index into text, high nibble first: nibbles 0 to 9 give
        /// digits, 0xA a space, 0xB '-', 0xC '.', and 0xD to 0xF add nothing. For example, 0x12
        /// 0xB3 becomes "12-3".
        /// </summary>
        private string BCDDecode(byte[] data, int starting_index, int length)
        {
            string ret = "";
            for (int i = starting_index; i < starting_index + length; i++)
            {
                switch (data[i] >> 4)
                {
                    case 0x0:
                        ret += "0";
                        break;
                    case 0x1:
                        ret += "1";
                        break;
                    case 0x2:
                        ret += "2";
                        break;
                    case 0x3:
                        ret += "3";
                        break;
                    case 0x4:
                        ret += "4";
                        break;
                    case 0x5:
                        ret += "5";
                        break;
                    case 0x6:
                        ret += "6";
                        break;
                    case 0x7:
                        ret += "7";
                        break;
                    case 0x8:
                        ret += "8";
                        break;
                    case 0x9:
                        ret += "9";
                        break;
                    case 0xA:
                        ret += " ";
                        break;
                    case 0xB:
                        ret += "-";
                        break;
                    case 0xC:
                        ret += ".";
                        break;
                }
                // The low nibble is mapped the same way, so each byte yields up to two characters.
                switch (data[i] & 0xF)
                {
                    case 0x0:
                        ret += "0";
                        break;
                    case 0x1:
                        ret += "1";
                        break;
                    case 0x2:
                        ret += "2";
                        break;
                    case 0x3:
                        ret += "3";
                        break;
                    case 0x4:
                        ret += "4";
                        break;
                    case 0x5:
                        ret += "5";
                        break;
                    case 0x6:
                        ret += "6";
                        break;
                    case 0x7:
                        ret += "7";
                        break;
                    case 0x8:
                        ret += "8";
                        break;
                    case 0x9:
                        ret += "9";
                        break;
                    case 0xA:
                        ret += " ";
                        break;
                    case 0xB:
                        ret += "-";
                        break;
                    case 0xC:
                        ret += ".";
                        break;
                }
            }
            return ret;

        }

        #region Public Properties
        /// <summary>
        /// Language Code
        /// </summary>
        [DisplayName("Language Code")]
        [DefaultValue(LanguageCodes.English)]
        public LanguageCodes LanguageCode
        {
            get { return _LanguageCode; }
            set
            {
                _LanguageCode = value;
                // Each setter in this class stores the value and then raises the change
                // notification, so listeners can rebuild Data.
                FireDataChanged();
            }
        }
        /// <summary>
        /// Date & time of Manufacture
        /// </summary>
        [DisplayName("Manufactured Date/Time")]
        public DateTime MfgDateTime
        {
            get { return _MfgDateTime; }
            set
            {
                _MfgDateTime = value;
                FireDataChanged();
            }
        }
        /// <summary>
        /// Board Manufacturer
        /// </summary>
        [DisplayName("Board Manufacturer")]
        [DefaultValue("DortaTor")]
        public string BoardManufacturer
        {
            get { return _BoardManufacturer; }
            set
            {
                _BoardManufacturer = value;
                FireDataChanged();
            }
        }
        /// <summary>
        /// Board Product Name
        /// </summary>
        [DisplayName("Board Product Name")]
        public string BoardProductName
        {
            get { return _BoardProductName; }
            set
            {
                _BoardProductName = value;
                FireDataChanged();
            }
        }
        /// <summary>
        /// Board Serial Number
        /// </summary>
        [DisplayName("Board Serial Number")]
        public string BoardSerialNumber
        {
            get { return _BoardSerialNumber; }
            set
            {
                _BoardSerialNumber = value;
                FireDataChanged();
            }
        }
        /// <summary>
        /// Board Part Number
        /// </summary>
        [DisplayName("Board Part Number")]
        public string BoardPartNumber
        {
            get { return _BoardPartNumber; }
            set
            {
                _BoardPartNumber = value;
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
        /// <summary>
        /// PCB Revision (Manufacturer-specific field 1)
        /// </summary>
        [DisplayName("PCB Revision")]
        [Category("Manufacturer-Specific Fields")]
        public string PCBRev
        {
            get { return _PCBRev; }
            set
            {
                _PCBRev = value;
                FireDataChanged();
            }
        }
        /// <summary>
        /// Internal PCB Name (Manufacturer Specific field 2)
        /// </summary>
        [DisplayName("Internal PCB Name")]
        [Category("Manufacturer-Specific Fields")]
        public string InternalPCBName
        {
            get { return _InternalPCBname; }
            set
            {
                _InternalPCBname = value;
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
                /// Convert properties to bytes
                List<ByteAndComment> data = new List<ByteAndComment>();

                // Only the low nibble of the base class format version is written; the upper
                // nibble stays zero.
                data.Add(new ByteAndComment((byte)(_FormatVerisonNumber & 0x0F), "Board Info Area Format Version [7:4] reserved, [3:0] format version number"));
                // Placeholder, replaced once the padded size is known.
                data.Add(new ByteAndComment(0x00, "Board Info Area Length (in multiples of 8 bytes)"));

                data.Add(new ByteAndComment((byte)_LanguageCode, "Language Code (English)"));

                // Minutes since 1996 are truncated to whole minutes and written in three bytes,
                // least significant first; e.g. 16 minutes gives 0x10, 0x00, 0x00.
                TimeSpan t = this._MfgDateTime - new DateTime(1996, 1, 1, 0, 0, 0);
                int min1996 = (int)t.TotalMinutes;
                data.Add(new ByteAndComment((byte)(min1996), "Mfg Date/Time - Number of minutes from 0:00 hrs 1/1/96 LSbyte first"));
                data.Add(new ByteAndComment((byte)(min1996 >> 8), "Mfg Date/Time - Number of minutes from 0:00 hrs 1/1/96 LSbyte first"));
                data.Add(new ByteAndComment((byte)(min1996 >> 16), "Mfg Date/Time - Number of minutes from 0:00 hrs 1/1/96 LSbyte first"));
                // Type bits 0xC0 mark 8-bit ASCII and the low six bits take the string length, 0
                // to 63; an empty string emits only 0xC0.
                data.Add(new ByteAndComment((byte)(0xC0 | this._BoardManufacturer.Length), "Board Manufacturer type/length"));
                byte[] bytes = Encoding.ASCII.GetBytes(this._BoardManufacturer);
                // Encoding.ASCII yields one byte per character, replacing non-ASCII characters
                // with '?', so bytes[i] lines up with character i; each byte is labelled with its
                // character.
                for (int i = 0; i < this._BoardManufacturer.Length; i++)
                {
                    data.Add(new ByteAndComment(bytes[i], this._BoardManufacturer.Substring(i, 1)));
                }

                data.Add(new ByteAndComment((byte)(0xC0 | this._BoardProductName.Length), "Board Product Name type/length"));
                bytes = Encoding.ASCII.GetBytes(this._BoardProductName);
                for (int i = 0; i < this._BoardProductName.Length; i++)
                {
                    data.Add(new ByteAndComment(bytes[i], this._BoardProductName.Substring(i, 1)));
                }

                data.Add(new ByteAndComment((byte)(0xC0 | this._BoardSerialNumber.Length), "Board Serial Number type/length"));
                bytes = Encoding.ASCII.GetBytes(this._BoardSerialNumber);
                for (int i = 0; i < this._BoardSerialNumber.Length; i++)
                {
                    data.Add(new ByteAndComment(bytes[i], this._BoardSerialNumber.Substring(i, 1)));
                }

                data.Add(new ByteAndComment((byte)(0xC0 | this._BoardPartNumber.Length), "Board Part Number type/length"));
                bytes = Encoding.ASCII.GetBytes(this._BoardPartNumber);
                for (int i = 0; i < this._BoardPartNumber.Length; i++)
                {
                    data.Add(new ByteAndComment(bytes[i], this._BoardPartNumber.Substring(i, 1)));
                }

                data.Add(new ByteAndComment((byte)(0xC0 | this._FRUFileID.Length), "FRU File ID type/length byte"));
                bytes = Encoding.ASCII.GetBytes(this._FRUFileID);
                for (int i = 0; i < this._FRUFileID.Length; i++)
                {
                    data.Add(new ByteAndComment(bytes[i], this._FRUFileID.Substring(i, 1)));
                }

                // Manufacturer-specific fields are written only when non-empty. The type/length
                // byte has type 0 and counts the identifier plus the text; e.g. "A2" gives 0x03,
                // 0x00, 'A', '2'.
                if (_PCBRev != "")
                {
                    data.Add(new ByteAndComment((byte)(_PCBRev.Length + 1), "Manufacturer-Specific Field type/length byte"));
                    data.Add(new ByteAndComment(0, "PCB Revision"));
                    bytes = Encoding.ASCII.GetBytes(this._PCBRev);
                    for (int i = 0; i < this._PCBRev.Length; i++)
                    {
                        data.Add(new ByteAndComment(bytes[i], this._PCBRev.Substring(i, 1)));
                    }
                }

                // The internal PCB name uses identifier 1 in the same layout.
                if (_InternalPCBname != "")
                {
                    data.Add(new ByteAndComment((byte)(_InternalPCBname.Length + 1), "Manufacturer-Specific Field type/length byte"));
                    data.Add(new ByteAndComment(1, "Internal PCB Name"));
                    bytes = Encoding.ASCII.GetBytes(this._InternalPCBname);
                    for (int i = 0; i < this._InternalPCBname.Length; i++)
                    {
                        data.Add(new ByteAndComment(bytes[i], this._InternalPCBname.Substring(i, 1)));
                    }
                }

                // 0xC1 ends the field list; the parser's loop stops on this value.
                data.Add(new ByteAndComment(0xC1, "(type/length byte encoded to indicate no more info fields)"));

                // Pads with zeros to one byte short of a multiple of 8, leaving room for the
                // checksum: a count of 30 gets one pad byte to reach 31, the checksum makes 32,
                // and the length byte becomes 32 / 8 = 4.
                while ((data.Count + 1) % 8 > 0)
                    data.Add(new ByteAndComment(0, "Remaining unused space"));

                /// Update the Area Length
                data[1] = new ByteAndComment((byte)((data.Count + 1) / 8), "Board Info Area Length (in multiples of 8 bytes)");
                // Appended last, after the length byte has been fixed, because the checksum covers
                // it.
                data.Add(new ByteAndComment(FRU_Data.CalculateChecksum(data.ToArray(), 0, data.Count), "Checksum"));

                // Every read of Data refreshes _Length, so the stored length follows the latest
                // encoding.
                _Length = data.Count;
                return data.ToArray();
            }
        }

    }
}
