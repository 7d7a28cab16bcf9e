/*
 * Builds and parses a multirecord that lists I2C devices, each a name with one or more addresses.
 * Each I2CDeviceDefinition turns its addresses and uppercased name into a stream of six-bit units.
 * The Data getter joins those streams and packs them least-significant-bit first after a nine-byte
 * prefix made of the header, the manufacturer ID and subtype/version; it also updates _Length to
 * match. The byte-array constructor reverses this: it unpacks the bits, decodes the six-bit text
 * and splits it into address and name runs. AddI2CDevice and RemoveI2CDevice edit the list and
 * call FireDataChanged.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;

namespace DortaTor.IPMI
{
    public class FMC_Subtype1 : MultiRecord
    {
        /// <summary>
        /// One device, with a name stored uppercased and a list of addresses that AddAddress keeps
        /// sorted; the constructor keeps the order it is given.
        /// </summary>
        public class I2CDeviceDefinition
        {
            string _Name;
            List<int> _Addresses = new List<int>();

            public I2CDeviceDefinition(string Name, int[] Addresses)
            {
                _Name = Name.ToUpper();
                _Addresses.AddRange(Addresses);
            }

            public string Name
            {
                get { return _Name; }
            }

            public void AddAddress(int Address)
            {
                _Addresses.Add(Address);
                _Addresses.Sort();
            }

            public int[] Addresses
            {
                get
                {
                    return _Addresses.ToArray();
                }
            }

            /// <summary>
            /// Writes each address as six bits, least significant first, so address 5 becomes
            /// 1,0,1,0,0,0, and drops any higher bits. The name's six-bit characters then go in
            /// starting at bit j. The array is sized at six bits per address and per name
            /// character.
            /// </summary>
            public System.Collections.BitArray Bits
            {
                get
                {
                    System.Collections.BitArray b = new System.Collections.BitArray((_Name.Length * 6) + (_Addresses.Count() * 6), false);
                    int j = 0;
                    foreach (int address in _Addresses)
                    {
                        for (int k = 0; k < 6; k++)
                        {
                            b[j++] = ((address >> k) & 1) > 0;
                        }
                    }

                    SixBitASCII.ToSixBitASCII(_Name, ref b, ref j);
                    return b;
                }
            }
        }

        /// <summary>
        /// Subtype is fixed at 1 and goes into the high nibble of byte 8; the version fills the low
        /// nibble.
        /// </summary>
        int _Subtype = 1;
        int _Version = 0;

        /// <summary>
        /// Kept in insertion order, which is the order in which Data serializes the devices.
        /// </summary>
        List<I2CDeviceDefinition> _I2CDevices = new List<I2CDeviceDefinition>();

        /// <summary>
        /// Starts as an empty list marked as end of list; the Data getter replaces the length of
        /// 13.
        /// </summary>
        public FMC_Subtype1()
        {
            _RecordType = 0xFA;
            _Length = 13;
            _EndOfList = true;
        }

        /// <summary>
        /// Expects a full record with the manufacturer ID at bytes 5 to 7 and subtype/version at
        /// byte 8, so device bits start at byte 9. _Length takes the raw record-length byte, and no
        /// checksum is verified.
        /// </summary>
        public FMC_Subtype1(byte[] Data)
        {
            _RecordType = 0xFA;
            _Length = Data[2];
            _Version = (Data[8] & 0xF);

            // l counts the whole six-bit units in the payload, and the array is rounded up to
            // whole bytes. With 4 payload bytes, l is 5 and the array holds 32 bits, exactly what
            // the loop below writes at eight bits per byte.
            int l = (((Data.Length - 9) * 8) / 6);
            System.Collections.BitArray a = new System.Collections.BitArray((int)(Math.Ceiling(l * 6 / 8.0) * 8));
            int c = 0;
            // Bits are unpacked least significant first, which mirrors the packing in Data.
            for (int i = 9; i < Data.Length; i++)
            {
                a[c++] = ((Data[i] & 1) != 0);
                a[c++] = ((Data[i] & 2) != 0);
                a[c++] = ((Data[i] & 4) != 0);
                a[c++] = ((Data[i] & 8) != 0);
                a[c++] = ((Data[i] & 0x10) != 0);
                a[c++] = ((Data[i] & 0x20) != 0);
                a[c++] = ((Data[i] & 0x40) != 0);
                a[c++] = ((Data[i] & 0x80) != 0);
            }

            string s = SixBitASCII.FromSixBitASCII(a);
            // Drops spaces at both ends of the decoded text.
            s = s.Trim();
            char[] data = s.ToCharArray();

            for (int j = 0; j < data.Length; )
            {
                // Read the addresses
                List<int> Addresses = new List<int>();
                // Characters up to '/' are addresses offset by 32, so a ' ' stands for address 0
                // and a '/' for 15. Reads continue until a name character appears.
                while (data[j] <= '/')
                {
                    Addresses.Add(data[j++] - 32);
                }

                // The name runs until the next character at or below '/', which starts the next
                // device's addresses, or until the end of the text.
                int start = j;
                while ((j < data.Length) && (data[j] > '/'))
                {
                    j++;
                }
                // The new definition uppercases the name and keeps the addresses in the order they
                // were read.
                _I2CDevices.Add(new I2CDeviceDefinition(s.Substring(start, j - start), Addresses.ToArray()));
            }
        }

        public int Subtype
        {
            get { return _Subtype; }
        }

        public int Version
        {
            get { return _Version; }
        }

        [DisplayName("I2C Devices")]
        public I2CDeviceDefinition[] I2CDevices
        {
            get { return _I2CDevices.ToArray(); }
        }

        /// <summary>
        /// Adds the address to an existing device of the same name, or creates a new device. An
        /// exact duplicate returns without calling FireDataChanged.
        /// </summary>
        public void AddI2CDevice(string Name, int Address)
        {
            foreach (I2CDeviceDefinition i in _I2CDevices)
            {
                // The name is uppercased before the compare, so case does not matter.
                if (i.Name == Name.ToUpper())
                {
                    foreach (int j in i.Addresses)
                    {
                        if (j == Address)
                        {
                            // Nothing to do here, the device already exists
                            return;
                        }
                    }
                    // The device exists, but not this address
                    i.AddAddress(Address);
                    FireDataChanged();

                    return;
                }
            }
            // Device doesn't exist
            I2CDeviceDefinition d = new I2CDeviceDefinition(Name, new int[] { Address });
            _I2CDevices.Add(d);
            FireDataChanged();
        }

        /// <summary>
        /// Removes the first device whose name matches regardless of case; a null name matches
        /// nothing. FireDataChanged is called even when nothing was removed.
        /// </summary>
        public void RemoveI2CDevice(string Name)
        {
            I2CDeviceDefinition i = null;
            foreach (I2CDeviceDefinition j in _I2CDevices)
            {
                if (Name != null && j.Name == Name.ToUpper())
                {
                    i = j;
                    break;
                }
            }
            if (i != null)
                _I2CDevices.Remove(i);
            FireDataChanged();
        }

        [Browsable(false)]
        public override ByteAndComment[] Data
        {
            get
            {
                // All device bit streams are joined before packing, so one device's bits can start
                // partway through a byte.
                List<bool> bits = new List<bool>();

                // Index of the next output byte; device data starts right after the
                // subtype/version byte.
                int l = 9;
                foreach (I2CDeviceDefinition i in _I2CDevices)
                {
                    string s = SixBitASCII.FromSixBitASCII(i.Bits);

                    foreach (bool bit in i.Bits)
                    {
                        bits.Add(bit);
                    }
                }

                // Pads to a whole number of bytes. One device with one address and a three-letter
                // name gives 6 + 18 = 24 bits, which needs no padding, so _Length becomes 3 + 9 =
                // 12.
                while ((bits.Count % 8) > 0)
                {
                    bits.Add(false);
                }
                _Length = (bits.Count / 8) + 9;
                ByteAndComment[] b = new ByteAndComment[_Length];

                b[8] = new ByteAndComment((byte)((_Subtype << 4) | (_Version & 0x0F)), "Subtype/Version");

                int j=0;
                for (int i = 0; i < bits.Count; i += 8)
                {
                    byte x = 0x00;
                    for (int k = 0; k < 8; k++)
                    {
                        // Bit k of each output byte comes from the next bit in the list, least
                        // significant first.
                        x |= (byte)((bits[j++] ? 1 : 0) << k);
                    }
                    b[l++] = new ByteAndComment(x, "I2C Device Definition");
                }

                // Manufacturer ID for OEM record
                b[5] = new ByteAndComment(0xA2, "Manufacturer ID, LSB (VITA)");
                b[6] = new ByteAndComment(0x12, "Manufacturer ID, ISB (VITA)");
                b[7] = new ByteAndComment(0x00, "Manufacturer ID, MSB (VITA)");

                b[0] = new ByteAndComment((byte)_RecordType, "Record Type ID");
                b[1] = new ByteAndComment((byte)((_EndOfList ? 0x80 : 0) | (_RecordFormatVersion & 0xF)),
                    "7:7-End of List, 3:0-Record Format version");
                // Excludes the five header bytes.
                b[2] = new ByteAndComment((byte)(_Length - 5), "Record Length");
                byte sum = 0;
                // The record checksum makes bytes 5 through the end, plus the checksum itself, sum
                // to zero modulo 256.
                for (int i = 5; i < b.Length; i++)
                {
                    sum += b[i].Data;
                }
                b[3] = new ByteAndComment((byte)-sum, "Record Checksum");
                sum = 0;
                // Header checksum
                for (int i = 0; i < 4; i++)
                {
                    sum += b[i].Data;
                }
                // Computed after the record checksum because it covers byte 3.
                b[4] = new ByteAndComment((byte)-sum, "Header Checksum");

                return b;
            }
        }
    }
}
