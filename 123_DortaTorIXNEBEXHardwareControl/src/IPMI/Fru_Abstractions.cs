/*
 * Models an IPMI FRU image as a common header followed by internal use, chassis, board, product
 * and multi-record areas, and converts between that model and raw bytes. FRU_Data either builds
 * default areas or parses a byte image: it reads the area offsets from the 8-byte common header
 * and hands each slice to the matching area class. Its Data property packs the areas back to back,
 * recomputing their starting offsets, and returns the annotated byte image. Areas raise
 * DataChanged when edited, and FRU_Data forwards that through its own event. Areas encode
 * themselves in their Data getters, so lengths, offsets and checksums always reflect the current
 * field values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Xml.Serialization;

namespace DortaTor.IPMI
{
    /// <summary>
    /// Root of the FRU model: owns one instance of each area plus the multi-record list, serializes
    /// them, and relays their change notifications to a single DataChanged event.
    /// </summary>
    public class FRU_Data
    {
        /// <summary>
        /// Offsets of the single areas live in each area's _StartingAddress; only the multi-record
        /// offset is kept here, in _MultiRecordAreaStartingAddress, because the multi-record area
        /// is an array rather than one IPMI_Area.
        /// </summary>
        private InternalUseArea _InternalUseArea;
        private ChassisInfoArea _ChassisInfoArea;
        private BoardInfoArea _BoardInfoArea;
        private ProductInfoArea _ProductInfoArea;
        /// <summary>
        /// Order in this array is the order the records are written by Data.
        /// </summary>
        private MultiRecord[] _MultiRecordArea;

        private byte _FormatVerisonNumber = 0x01;
        /// <summary>
        /// Filled by CalculateStartingAddresses; 0 means the multi-record area is absent.
        /// </summary>
        private int _MultiRecordAreaStartingAddress = 0;

        public delegate void DataChangedHandler();
        public event DataChangedHandler DataChanged;

        /// <summary>
        /// Builds an editable default image: the single areas start disabled with length 0, and
        /// eight preset multi-records are created.
        /// </summary>
        public FRU_Data()
        {
            _InternalUseArea = new InternalUseArea();
            _ChassisInfoArea = new ChassisInfoArea();
            _BoardInfoArea = new BoardInfoArea();
            _ProductInfoArea = new ProductInfoArea();
            // Three DC_Output records, three DC_Load records and two FMC subtype records; the
            // constructor arguments are passed through as given.
            _MultiRecordArea = new MultiRecord[8];
            _MultiRecordArea[0] = new DC_Output(3);
            _MultiRecordArea[1] = new DC_Output(4);
            _MultiRecordArea[2] = new DC_Output(5);
            _MultiRecordArea[3] = new DC_Load(0);
            _MultiRecordArea[4] = new DC_Load(1);
            _MultiRecordArea[5] = new DC_Load(2);
            _MultiRecordArea[6] = new FMC_Subtype0();
            _MultiRecordArea[7] = new FMC_Subtype1();

            if (DataChanged != null)
                DataChanged();

            // Subscribing every area lets any field edit, in any area, surface as this object's
            // DataChanged.
            _InternalUseArea.DataChanged += new IPMI_Area.DataChangedHandler(Area_DataChanged);
            _ChassisInfoArea.DataChanged += new IPMI_Area.DataChangedHandler(Area_DataChanged);
            _BoardInfoArea.DataChanged += new IPMI_Area.DataChangedHandler(Area_DataChanged);
            _ProductInfoArea.DataChanged += new IPMI_Area.DataChangedHandler(Area_DataChanged);
            foreach (MultiRecord mr in _MultiRecordArea)
            {
                mr.DataChanged += new IPMI_Area.DataChangedHandler(Area_DataChanged);
            }
        }

        /// <summary>
        /// Initializes the FRU_Data class by reading it from a file.
        /// </summary>
        /// <param name="file_path"></param>
        public FRU_Data(string file_path)
            : this(new System.IO.FileStream(file_path, System.IO.FileMode.Open, System.IO.FileAccess.Read))
        {
        }

        /// <summary>
        /// Initializes the FRU_Data class by reading it from a FileStream.
        /// </summary>
        /// <param name="fs"></param>
        public FRU_Data(System.IO.FileStream fs)
        {
            // Reads the whole stream byte by byte, using EndOfStreamException as the loop exit,
            // then closes the stream before parsing so the file is released even if parsing
            // throws.
            System.IO.BinaryReader br = new System.IO.BinaryReader(fs);
            List<byte> data = new List<byte>();
            try
            {
                while (true)
                {
                    data.Add(br.ReadByte());
                }
            }
            catch (System.IO.EndOfStreamException) { }
            fs.Close();
            InitFromBytes(data.ToArray());
        }

        /// <summary>
        /// Parses an in-memory image directly; the array must at least hold the 8-byte common
        /// header.
        /// </summary>
        public FRU_Data(byte[] bytes)
        {
            InitFromBytes(bytes);
        }

        /// <summary>
        /// Initializes this object from the raw bytes in a file.
        /// </summary>
        /// <param name="raw"></param>
        public void InitFromBytes(byte[] raw)
        {
            // Common header bytes 1 to 5 give each area's offset in 8-byte units; an offset of 0
            // means the area is absent.
            int InternalUseAreaStartingOffset_InBytes = 0;
            int ChassisInfoAreaStartingOffset_InBytes = 0;
            int BoardAreaStartingOffset_InBytes = 0;
            int ProductInfoAreaStartingOffset_InBytes = 0;
            int MultiRecordAreaStartingOffset_InBytes = 0;

            // Example: raw[3] = 2 puts the board area at byte 16.
            InternalUseAreaStartingOffset_InBytes = raw[1] * 8;
            ChassisInfoAreaStartingOffset_InBytes = raw[2] * 8;
            BoardAreaStartingOffset_InBytes = raw[3] * 8;
            ProductInfoAreaStartingOffset_InBytes = raw[4] * 8;
            MultiRecordAreaStartingOffset_InBytes = raw[5] * 8;

            if (InternalUseAreaStartingOffset_InBytes > 0)
            {
                // The internal use area has no length byte of its own, so its size is the gap up
                // to the chassis area; internal at 8 and chassis at 80 gives 72 bytes.
                int Length = ChassisInfoAreaStartingOffset_InBytes - InternalUseAreaStartingOffset_InBytes;
                byte[] data = new byte[Length];
                for (int i = 0; i < Length; ++i)
                    data[i] = raw[InternalUseAreaStartingOffset_InBytes + i];
                _InternalUseArea = new InternalUseArea(data);
            }
            else
                _InternalUseArea = new InternalUseArea();

            if (ChassisInfoAreaStartingOffset_InBytes > 0)
            {
                // Byte 1 of a chassis, board or product area holds its length in 8-byte units; a
                // value of 4 copies 32 bytes including the area's own header and checksum.
                int Length = raw[ChassisInfoAreaStartingOffset_InBytes + 1] * 8;
                byte[] data = new byte[Length];
                for (int i = 0; i < Length; ++i)
                    data[i] = raw[ChassisInfoAreaStartingOffset_InBytes + i];
                // ChassisInfoArea's byte constructor throws NotSupportedException, so any image
                // with a nonzero chassis offset fails here.
                _ChassisInfoArea = new ChassisInfoArea(data);
            }
            else
                _ChassisInfoArea = new ChassisInfoArea();

            if (BoardAreaStartingOffset_InBytes > 0)
            {
                int Length = raw[BoardAreaStartingOffset_InBytes + 1] * 8;
                byte[] data = new byte[Length];
                for (int i = 0; i < Length; ++i)
                    data[i] = raw[BoardAreaStartingOffset_InBytes + i];
                _BoardInfoArea = new BoardInfoArea(data);
            }
            else
                _BoardInfoArea = new BoardInfoArea();

            if (ProductInfoAreaStartingOffset_InBytes > 0)
            {
                int Length = raw[ProductInfoAreaStartingOffset_InBytes + 1] * 8;
                byte[] data = new byte[Length];
                for (int i = 0; i < Length; ++i)
                    data[i] = raw[ProductInfoAreaStartingOffset_InBytes + i];
                _ProductInfoArea = new ProductInfoArea(data);
            }
            else
                _ProductInfoArea = new ProductInfoArea();

            // Walks the chain of records, each a 5-byte header plus RecordLength data bytes, until
            // a header carries the end-of-list flag.
            if (MultiRecordAreaStartingOffset_InBytes > 0)
            {
                int i = MultiRecordAreaStartingOffset_InBytes;
                List<MultiRecord> MultiRecords = new List<MultiRecord>();
                do
                {
                    byte RecordType = raw[i];
                    // Header byte 1 packs the end-of-list flag in bit 7 and the record format
                    // version in bits 3:0.
                    bool EndOfList = ((raw[i + 1] & 0x80) > 0) ? true : false;
                    byte FormatVersion = (byte)(raw[i + 1] & 0x0f);

                    byte RecordLength = raw[i + 2];
                    byte RecordChecksum = raw[i + 3];
                    byte HeaderChecksum = raw[i + 4];

                    // The five header bytes, including the header checksum, must sum to 0 modulo
                    // 256; any other result rejects the whole image.
                    byte ChecksumTest = (byte)(raw[i] + raw[i + 1] + raw[i + 2] + raw[i + 3] + raw[i + 4]);
                    if (ChecksumTest != 0)
                        throw new Exception("Header Checksum failed on MultiRecord");
                    // ChecksumTest is 0 here, so it accumulates only the data bytes; adding the
                    // record checksum must wrap to 0. Example: data summing to 0x30 needs a
                    // checksum of 0xD0.
                    for (int j = 0; j < RecordLength; ++j)
                        ChecksumTest += raw[i + 5 + j];
                    if (((byte)(ChecksumTest + RecordChecksum)) != 0)
                        throw new Exception("Record Checksum failed on MultiRecord");

                    // Each record object receives its own header plus data, not just the payload.
                    byte[] newmrdata = new byte[RecordLength + 5];
                    for (int j = 0; j < RecordLength + 5; ++j)
                        newmrdata[j] = raw[i + j];
                    MultiRecord newmr = null;
                    switch(RecordType)
                    {
                        case 1:
                            newmr = new DC_Output(newmrdata);
                            break;
                        case 2:
                            newmr = new DC_Load(newmrdata);
                            break;
                        // Type 250 records are only accepted when the 3-byte little-endian
                        // manufacturer ID in data bytes 5 to 7 matches the one constant checked,
                        // and the upper nibble of byte 8 selects subtype 0 or 1; any other type,
                        // ID or subtype throws.
                        case 250:
                            int man_num = newmrdata[5] + (newmrdata[6] << 8) + (newmrdata[7] << 16);
                            if (man_num == 0x12A2)
                            {
                                int subtype = newmrdata[8] >> 4;
                                if (subtype == 0)
                                    newmr = new FMC_Subtype0(newmrdata);
                                else if (subtype == 1)
                                    newmr = new FMC_Subtype1(newmrdata);
                                else
                                    throw new Exception("Unrecognized Subtype in OEM MultiRecord");
                            }
                            else
                                throw new Exception("Unrecognized Manufacturer ID in OEM MultiRecord");
                            break;
                        default:
                            throw new Exception("Unrecognized MultiRecord");
                    }
                    // The record keeps the end-of-list flag read from its header.
                    newmr._EndOfList = EndOfList;
                    MultiRecords.Add(newmr);
                    if (EndOfList)
                        break;

                    // Steps past this record's header and data to the next header.
                    i += RecordLength + 5;

                } while(true);
                _MultiRecordArea = MultiRecords.ToArray();
            }
            else
                _MultiRecordArea = new MultiRecord[0];

            if (DataChanged != null)
                DataChanged();

            // The freshly parsed areas replace the old ones, so they are subscribed here to keep
            // forwarding changes.
            _InternalUseArea.DataChanged += new IPMI_Area.DataChangedHandler(Area_DataChanged);
            _ChassisInfoArea.DataChanged += new IPMI_Area.DataChangedHandler(Area_DataChanged);
            _BoardInfoArea.DataChanged += new IPMI_Area.DataChangedHandler(Area_DataChanged);
            _ProductInfoArea.DataChanged += new IPMI_Area.DataChangedHandler(Area_DataChanged);
            foreach (MultiRecord mr in _MultiRecordArea)
            {
                mr.DataChanged += new IPMI_Area.DataChangedHandler(Area_DataChanged);
            }
        }

        /// <summary>
        /// Relays any area's change to this object's subscribers.
        /// </summary>
        private void Area_DataChanged()
        {
            if (DataChanged != null)
                DataChanged();
        }

        /// <summary>
        /// Two FRU_Data objects are equal when their encoded images have the same length and
        /// identical byte values; the comment strings are ignored. Any other type falls back to
        /// reference equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is FRU_Data)
            {
                // Both sides are fully re-encoded on each call, recomputing offsets and checksums.
                ByteAndComment[] d1 = this.Data;
                ByteAndComment[] d2 = ((FRU_Data)obj).Data;
                if (d1.Length != d2.Length)
                    return false;
                for (int i = 0; i < d1.Length; ++i)
                {
                    if (d1[i].Data != d2[i].Data)
                        return false;
                }
                return true;
            }
            else
                return (object)this == obj;
        }

        /// <summary>
        /// Casting to object avoids recursing into this operator; null equals only null, otherwise
        /// Equals decides.
        /// </summary>
        public static bool operator ==(FRU_Data a, object b)
        {
            if ((object)a == null)
            {
                if (b == null)
                    return true;
                else
                    return false;
            }
            else
                return a.Equals(b);
        }

        /// <summary>
        /// Mirror of operator ==: null differs from everything but null.
        /// </summary>
        public static bool operator !=(FRU_Data a, object b)
        {
            if ((object)a == null)
            {
                if (b == null)
                    return false;
                else
                    return true;
            }
            else
                return !a.Equals(b);
        }

        [DisplayName("Format Version Number")]
        public byte FormatVerisonNumber
        {
            get { return _FormatVerisonNumber; }
        }

        /// <summary>
        /// Each offset getter recomputes the layout first, so the value reflects the areas' current
        /// lengths rather than the offsets read from a file.
        /// </summary>
        [DisplayName("Internal Use Area Starting Offset")]
        public int InternalUseAreaStartingOffset
        {
            get
            {
                CalculateStartingAddresses();
                return InternalUseArea._StartingAddress;
            }
        }

        [DisplayName("Chassis Info Area Starting Offset")]
        public int ChassisInfoAreaStartingOffset
        {
            get
            {
                CalculateStartingAddresses();
                return _ChassisInfoArea._StartingAddress;
            }
        }

        [DisplayName("Board Area Starting Offset")]
        public int BoardAreaStartingOffset
        {
            get
            {
                CalculateStartingAddresses();
                return _BoardInfoArea._StartingAddress;
            }
        }

        [DisplayName("Product Info Area Starting Offset")]
        public int ProductInfoAreaStartingOffset
        {
            get
            {
                CalculateStartingAddresses();
                return _ProductInfoArea._StartingAddress;
            }
        }

        [DisplayName("Multi-Record Area Starting Offset")]
        public int MultiRecordAreaStartingOffset
        {
            get
            {
                CalculateStartingAddresses();
                return _MultiRecordAreaStartingAddress;
            }
        }

        [DisplayName("Internal Use Area")]
        public InternalUseArea InternalUseArea
        {
            get { return _InternalUseArea; }
        }

        [DisplayName("Chassis Info Area")]
        public ChassisInfoArea ChassisInfoArea
        {
            get { return _ChassisInfoArea; }
        }

        [DisplayName("Board Info Area")]
        public BoardInfoArea BoardInfoArea
        {
            get { return _BoardInfoArea; }
        }

        [DisplayName("Product Info Area")]
        public ProductInfoArea ProductInfoArea
        {
            get { return _ProductInfoArea; }
        }

        [DisplayName("MultiRecord Area")]
        public MultiRecord[] MultiRecordArea
        {
            get { return _MultiRecordArea; }
        }

        /// <summary>
        /// Produces the full annotated image: the 8-byte common header, then the internal use,
        /// chassis, board and product areas, then each multi-record with non-null Data.
        /// </summary>
        [Browsable(false)]
        public ByteAndComment[] Data
        {
            get
            {
                List<ByteAndComment> data = new List<ByteAndComment>();

                data.Add(new ByteAndComment((byte)(_FormatVerisonNumber & 0xf), "Common Header Format Version [7:4] reserved, [3:0] format version number"));
                // Reading these offset properties runs CalculateStartingAddresses before the area
                // bytes are collected below, so header offsets and area placement agree.
                data.Add(new ByteAndComment((byte)(InternalUseAreaStartingOffset / 8), "Internal Use Area Starting Offset (in multiples of 8 bytes)"));
                data.Add(new ByteAndComment((byte)(ChassisInfoAreaStartingOffset / 8), "Chassis Info Area Starting Offset (in multiples of 8 bytes)"));
                data.Add(new ByteAndComment((byte)(BoardAreaStartingOffset / 8), "Board Area Starting Offset (in multiples of 8 bytes)"));
                data.Add(new ByteAndComment((byte)(ProductInfoAreaStartingOffset / 8), "Product Info Area Starting Offset (in multiples of 8 bytes)"));
                data.Add(new ByteAndComment((byte)(MultiRecordAreaStartingOffset / 8), "MultiRecord Area Starting Offset (in multiples of 8 bytes)"));
                data.Add(new ByteAndComment(0, "Padding"));
                // Checksum covers header bytes 0 to 6; with version 1, internal use at 1, chassis
                // at 10 and the rest 0, the sum 12 gives 0xF4.
                data.Add(new ByteAndComment(CalculateChecksum(data.ToArray(),0,7),"Checksum"));
                foreach (ByteAndComment bc in _InternalUseArea.Data) data.Add(bc);
                foreach (ByteAndComment bc in _ChassisInfoArea.Data) data.Add(bc);
                foreach (ByteAndComment bc in _BoardInfoArea.Data) data.Add(bc);
                foreach (ByteAndComment bc in _ProductInfoArea.Data) data.Add(bc);
                foreach (MultiRecord mr in _MultiRecordArea)
                {
                    if (mr.Data == null)
                        continue;
                    foreach (ByteAndComment bc in mr.Data) data.Add(bc);
                }
                return data.ToArray();
            }
        }
        /// <summary>
        /// Areas are packed back to back from byte 8, right after the common header. An area of
        /// length 0 gets offset 0, meaning absent, and takes no space. The multi-record area starts
        /// after the last enabled area whenever any record exists. The board and product areas
        /// are encoded here, as that brings their lengths up to date with their fields.
        /// </summary>
        private void CalculateStartingAddresses()
        {
            // Example: internal use enabled at 72 bytes and chassis at 32 places internal use at 8
            // and chassis at 80, and the next area at 112.
            int NextStartAddress = 8;
            if (_InternalUseArea.Length > 0)
            {
                _InternalUseArea._StartingAddress = NextStartAddress;
                NextStartAddress += _InternalUseArea.Length;
            }
            else
                _InternalUseArea._StartingAddress = 0;
            if (_ChassisInfoArea.Length > 0)
            {
                _ChassisInfoArea._StartingAddress = NextStartAddress;
                NextStartAddress += _ChassisInfoArea.Length;
            }
            else
                _ChassisInfoArea._StartingAddress = 0;
            // Board and product are tested through Data.Length, which re-encodes them before their
            // Length is read.
            if (_BoardInfoArea.Data.Length > 0)
            {
                _BoardInfoArea._StartingAddress = NextStartAddress;
                NextStartAddress += _BoardInfoArea.Length;
            }
            else
                _BoardInfoArea._StartingAddress = 0;
            if (_ProductInfoArea.Data.Length > 0)
            {
                _ProductInfoArea._StartingAddress = NextStartAddress;
                NextStartAddress += _ProductInfoArea.Length;
            }
            else
                _ProductInfoArea._StartingAddress = 0;

            if (_MultiRecordArea.Length > 0)
                _MultiRecordAreaStartingAddress = NextStartAddress;
            else
                _MultiRecordAreaStartingAddress = 0;
        }

        /// <summary>
        /// Returns the two's-complement byte that makes data[StartIndex..EndIndex) plus itself sum
        /// to 0 modulo 256; EndIndex is exclusive and null entries count as 0, which lets an area
        /// pass its whole array while its own checksum slot is still empty.
        /// </summary>
        public static byte CalculateChecksum(ByteAndComment[] data, int StartIndex, int EndIndex)
        {
            byte res = 0;
            for (int i = StartIndex; i < EndIndex; ++i)
                if(data[i] != null) res += data[i].Data;

            return (byte)-res;
        }
    }

    /// <summary>
    /// Base for every area: holds the shared length, version and placement fields, and the change
    /// event; ExpandableObjectConverter lets a property grid expand the area's fields.
    /// </summary>
    [TypeConverter((typeof(System.ComponentModel.ExpandableObjectConverter)))]
    public class IPMI_Area
    {
        public delegate void DataChangedHandler();
        public event DataChangedHandler DataChanged;
        /// <summary>
        /// Called by subclasses after each setter so FRU_Data can relay the change.
        /// </summary>
        internal void FireDataChanged()
        {
            if (DataChanged != null)
                DataChanged();
        }

        /// <summary>
        /// Length is in bytes and stays a multiple of 8 in the shown areas; the default of 8
        /// applies to subclasses that do not set their own.
        /// </summary>
        internal int _Length = 8;
        internal int _FormatVerisonNumber = 1;
        /// <summary>
        /// Byte offset in the whole image, written by FRU_Data.CalculateStartingAddresses; 0 means
        /// not placed.
        /// </summary>
        internal int _StartingAddress = 0;

        [Description("Format Version (4 bits)")]
        [DefaultValue(1)]
        [DisplayName("Format Version")]
        public int FormatVersionNumber
        {
            get { return _FormatVerisonNumber; }
        }

        [Description("Byte Count")]
        public int Length
        {
            get { return _Length; }
        }

        [Browsable(false)]
        public virtual ByteAndComment[] Data
        {
            // The base area encodes as no bytes, so an area that does not override Data occupies
            // no space in the image.
            get { return new ByteAndComment[0]; }
        }
    }

    /// <summary>
    /// Area whose last encoded byte is a checksum.
    /// </summary>
    public class IPMI_Area_WithChecksum : IPMI_Area
    {
        [Description("Checksum")]
        [DefaultValue(1)]
        public int Checksum
        {
            // Reads the checksum by encoding the full area and taking its last byte, so it always
            // matches the current fields; a zero-length area reports 0.
            get
            {
                if (_Length == 0)
                    return 0;
                return Data[_Length - 1].Data;
            }
        }
    }

    /// <summary>
    /// Free-form internal use area: either absent, a fixed 72-byte block when enabled, or whatever
    /// size was read from an image.
    /// </summary>
    public class InternalUseArea : IPMI_Area
    {
        private bool _EnableArea = false;
        /// <summary>
        /// Raw bytes read from an image, or null for an area built by the default constructor.
        /// </summary>
        private byte[] data = null;

        public InternalUseArea()
        {
            _Length = 0x0;
        }

        /// <summary>
        /// Adopts the given array as is; its length becomes the area length.
        /// </summary>
        public InternalUseArea(byte[] data)
        {
            _Length = data.Length;
            this.data = data;
        }

        public bool EnableArea
        {
            get { return _EnableArea; }
            // Enabling sets a fixed 72-byte size (nine 8-byte blocks); disabling drops the area to
            // length 0 so it is left out of the image.
            set 
            { 
                _EnableArea = value;
                if (!_EnableArea)
                    _Length = 0x0;
                else
                    _Length = 0x48;
                FireDataChanged();
            }
        }

        public override ByteAndComment[] Data
        {
            get 
            {
                // Byte 0 is always regenerated from the format version; bytes 1 onward come from
                // the stored raw bytes by position, with zeros where none exist, such as after
                // enabling a fresh area.
                ByteAndComment[] data = new ByteAndComment[_Length];
                if (_Length == 0)
                    return data;

                data[0] = new ByteAndComment((byte)(_FormatVerisonNumber & 0xf), "Internal Use Format Version [7:4] reserved, [3:0] format version number");

                for (int i = 1; i < _Length; ++i)
                    data[i] = new ByteAndComment((this.data != null && i < this.data.Length) ? this.data[i] : (byte)0, "internal use");

                return data;
            }
        }
    }

    /// <summary>
    /// Chassis info area with chassis type, part number and serial number, encoded into a fixed
    /// 32-byte block when enabled.
    /// </summary>
    public class ChassisInfoArea : IPMI_Area_WithChecksum
    {
        public enum SystemEnclosureAndChassisTypes
        {
            Unspecified = 0,
            Other = 1,
            Unknown = 2,
            Desktop = 3,
            LowProfileDesktop = 4,
            PizzaBox = 5,
            MiniTower = 6,
            Tower = 7,
            Portable = 8,
            LapTop = 9,
            Notebook = 10,
            HandHeld = 11,
            DockingStation = 12,
            AllInOne = 13,
            SubNotebook = 14,
            SpaceSaving = 15,
            LunchBox = 16,
            MainServerChassis = 17,
            ExpansionChassis = 18,
            SubChassis = 19,
            BusExpansionChassis = 20,
            PeripheralChassis = 21,
            RAIDChassis = 22,
            RackMountChassis = 23
        }

        private SystemEnclosureAndChassisTypes _ChassisType = SystemEnclosureAndChassisTypes.Unspecified;
        private String _ChassisPartNumber = "";
        private String _ChassisSerialNumber = "";
        private bool _EnableArea = false;

        public ChassisInfoArea()
        {
            _Length = 0x0;
        }

        public ChassisInfoArea(byte[] Data)
        {
            throw new NotSupportedException("Chassis Info is not supported on reading in files");
        }

        /// <summary>
        /// Enabling fixes the area at 32 bytes, 4 units of 8; disabling removes it from the image.
        /// </summary>
        public bool EnableArea
        {
            get { return _EnableArea; }
            set 
            { 
                _EnableArea = value;
                if (!_EnableArea)
                    _Length = 0;
                else
                    _Length = 32;
                FireDataChanged();
            }
        }

        /// <summary>
        /// Each field setter raises DataChanged so offsets and checksums are recomputed on the next
        /// read.
        /// </summary>
        [DisplayName("Chassis Type")]
        [DefaultValue(SystemEnclosureAndChassisTypes.Unspecified)]
        public SystemEnclosureAndChassisTypes ChassisType
        {
            get { return _ChassisType; }
            set 
            { 
                _ChassisType = value;
                FireDataChanged();
            }
        }

        [DisplayName("Chassis Part Number")]
        public String ChassisPartNumber
        {
            get { return _ChassisPartNumber; }
            set 
            { 
                _ChassisPartNumber = value;
                FireDataChanged();
            }
        }

        [DisplayName("Chassis Serial Number")]
        public String ChassisSerialNumber
        {
            get { return _ChassisSerialNumber; }
            set 
            { 
                _ChassisSerialNumber = value;
                FireDataChanged();
            }
        }

        public override ByteAndComment[] Data
        {
            get 
            {
                // Array entries stay null until written; the checksum slot at the end is still
                // null when CalculateChecksum runs, so it contributes nothing to the sum.
                ByteAndComment[] data = new ByteAndComment[_Length];
                if (_Length == 0x0)
                    return data;
        
                int index = 0;
                data[index++] = new ByteAndComment((byte)(_FormatVerisonNumber & 0xf), "Chassis Info Area Format Version [7:4] reserved, [3:0] format version number");
                data[index++] = new ByteAndComment((byte)(_Length / 8), "Chassis Info Area Length (in multiples of 8 bytes)");
                data[index++] = new ByteAndComment((byte)_ChassisType, "Chassis Type (enumeration)");
                // Type/length byte: bits 7:6 set to 11 and the low bits set to the string length
                // plus one, so a 5-character part number gives 0xC6.
                data[index++] = new ByteAndComment((byte)(0xC0 | (_ChassisPartNumber.Length + 1)), "Chassis Part Number type/length");
                // ASCII encoding turns each non-ASCII character into one '?' byte, so the byte
                // count matches the character count used by the loop.
                byte[] bytes = System.Text.Encoding.ASCII.GetBytes(_ChassisPartNumber);
                for (int i = 0; i < _ChassisPartNumber.Length; ++i)
                    data[index++] = new ByteAndComment(bytes[i], _ChassisPartNumber.Substring(i, 1));
                data[index++] = new ByteAndComment((byte)(0xC0 | (_ChassisSerialNumber.Length + 1)), "Chassis Serial Number type/length");
                bytes = System.Text.Encoding.ASCII.GetBytes(_ChassisSerialNumber);
                for (int i = 0; i < _ChassisSerialNumber.Length; ++i)
                    data[index++] = new ByteAndComment(bytes[i], _ChassisSerialNumber.Substring(i, 1));
                // Six fixed bytes plus the checksum leave room for 25 part and serial characters
                // combined; longer strings run past the slots this 32-byte layout leaves.
                data[index++] = new ByteAndComment(0xC1, "(type/length byte encoded to indicate no more info fields)");
                // Zero padding fills up to the last byte, which is reserved for the checksum.
                while(index < (_Length - 1))
                    data[index++] = new ByteAndComment(0, "Remaining unused space");

                // Checksum over the whole area makes all 32 bytes sum to 0 modulo 256.
                data[_Length - 1] = new ByteAndComment(FRU_Data.CalculateChecksum(data, 0, _Length), "Checksum");

                return data; 
            }
        }

    }
}
