/*
 * Reads and writes device registers as byte-wide addresses through two shared raw register
 * transactions. Field, mirrored-field, 16-bit, 32-bit and multi-byte helpers are built on top of
 * them. Each method that uses the shared transactions calls Initialize first, then overwrites
 * their Context, Address and Data before executing. The read-modify-write helpers read the
 * register, clear the field with a mask, merge in the new bits and write the result back.
 * Multi-byte values go low byte first to consecutive addresses, and each execution is followed by
 * TryThrow before the next byte is touched.
 */
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using System;
using System.Numerics;

namespace Support.PluginExtensions
{
    public static class DeviceRegisterExtensions
    {
        /// <summary>
        /// Set once the shared transactions exist and never reset, so the same two instances are
        /// reused while the class is loaded.
        /// </summary>
        private static bool initialized;
        /// <summary>
        /// Shared by every caller; Context, Address and Data keep the values of the last call.
        /// </summary>
        private static RawWriteRegisterTransaction writer;
        private static RawReadRegisterTransaction reader;

        /// <summary>
        /// Creates the shared transactions on first use only; later calls return at once.
        /// </summary>
        private static void Initialize()
        {
            if (!initialized)
            {
                writer = TransactionManager.TransactionBroker.Create<RawWriteRegisterTransaction>();
                reader = TransactionManager.TransactionBroker.Create<RawReadRegisterTransaction>();
                initialized = true;
            }
        }

        public static void WriteRegister(this IDevice chip, int address, int data)
        {
            Initialize();
            writer.Context = chip;
            writer.Address = address;
            writer.Data = data;
            TransactionManager.ExecuteTransaction(writer);
            writer.TryThrow();
        }

        public static int ReadRegister(this IDevice chip, int address)
        {
            Initialize();
            reader.Context = chip;
            reader.Address = address;
            TransactionManager.ExecuteTransaction(reader);
            reader.TryThrow();
            return (int)reader.Result;
        }

        /// <summary>
        /// Replaces width bits starting at bit offset with data and keeps the other bits of the low
        /// byte. Example: register 0xA5, offset 2, width 3, data 5 gives shifted data 0x14, mask
        /// 0xE3, kept bits 0xA1 and a written value of 0xB5.
        /// </summary>
        public static void WriteRegisterBits(this IDevice chip, int address, int offset, int width, int data)
        {
            Initialize();
            int currentValue = ReadRegister(chip, address);

            // Starting from 0xFF limits the result to the low byte, so any higher bits of the read
            // value are cleared.
            int valueMask = 0xFF;
            data <<= offset;
            for (int i = offset; i < offset + width; i++)
            {
                valueMask &= ~(1 << i);
            }
            currentValue = currentValue & valueMask;

            // The field bits are zero after masking, so XOR sets them as OR would. Data is
            // expected to fit in width bits, because a wider value toggles bits outside the field.
            int newData = currentValue ^ data;
            WriteRegister(chip, address, newData);
        }

        /// <summary>
        /// clearBits is a keep mask: bits that are 0 in it are cleared, then setBits are ORed in.
        /// Example: register 0x3C, clearBits 0xF0 and setBits 0x01 give 0x31.
        /// </summary>
        public static void WriteRegister(this IDevice chip, UInt16 address, int clearBits, int setBits)
        {
            Initialize();
            int currentValue = ReadRegister(chip, address);
            int newValue = currentValue & clearBits;
            newValue = newValue | setBits;

            // The cast keeps only the low byte, and this call resolves to the three-argument
            // WriteRegister.
            WriteRegister(chip, address, (byte)newValue);
        }

        public static void WriteRegisterMirrorBits(this IDevice chip, int address, int offset, int width, byte data)
        {
            Initialize();
            // offset + width may be at most 4, so the bit positions used are 0..3 and their
            // mirrors 7..4. The mirror pairs never overlap.
            if (offset + width > 4)
            {
                throw new ArgumentException(string.Format("Cannot mirror more than 4 bits: addr = {0}; offset = {1}; width = {2}; data = {3}", address, offset, width, data));
            }
            int currentValue = ReadRegister(chip, address);

            int valueMask = 0xFF;
            // Shifting the field into place before the loop lets bit i of data be copied to its
            // mirror bit 7 - i.
            data = (byte)(data << offset);
            for (int i = offset; i < offset + width; i++)
            {
                valueMask = (byte)(valueMask & ~(1 << i));
                valueMask = (byte)(valueMask & ~(1 << (7 - i)));
                // Sets or clears mirror bit 7 - i to match bit i, so the field appears twice.
                // Example: offset 1, width 2, data 2 becomes 0x04, then 0x24; the mask becomes
                // 0x99, and the written value is (current & 0x99) ^ 0x24.
                if ((data & (1 << i)) != 0)
                {
                    data = (byte)(data | (1 << (7 - i)));
                }
                else
                {
                    data = (byte)(data & (~(1 << (7 - i))));
                }
            }
            currentValue = currentValue & valueMask;

            int newData = currentValue ^ data;
            WriteRegister(chip, address, newData);
        }

        /// <summary>
        /// Same read-modify-write as WriteRegisterBits, but over the two-byte value at address and
        /// address + 1 with a 16-bit mask.
        /// </summary>
        public static void WriteRegisterBits16(this IDevice chip, int address, int offset, int width, UInt16 data)
        {
            Initialize();
            UInt16 currentValue = ReadRegister16(chip, address);

            UInt16 valueMask = 0xFFFF;
            // The compound shift narrows back to UInt16, so field bits shifted past bit 15 are
            // lost.
            data <<= offset;
            for (int i = offset; i < offset + width; i++)
            {
                valueMask = (UInt16)(valueMask & ~(1 << i));
            }
            currentValue = (UInt16)(currentValue & valueMask);

            UInt16 newData = (UInt16)(currentValue ^ data);
            WriteRegister16(chip, address, newData & 0xffff);
        }

        /// <summary>
        /// Writes the low byte to address and data shifted right by 8 to address + 1, as two
        /// separate transactions.
        /// </summary>
        public static void WriteRegister16(this IDevice chip, int address, int data)
        {
            Initialize();
            writer.Context = chip;
            writer.Address = address;
            writer.Data = data & 0xff;
            TransactionManager.ExecuteTransaction(writer);
            writer.TryThrow();

            writer.Address = address + 1;
            writer.Data = data >> 8;
            TransactionManager.ExecuteTransaction(writer);
            writer.TryThrow();
        }

        /// <summary>
        /// Rebuilds a 16-bit value from two byte reads, low byte first. Example: 0x34 at address
        /// and 0x12 at address + 1 give 0x1234.
        /// </summary>
        public static UInt16 ReadRegister16(this IDevice chip, int address)
        {
            Initialize();
            reader.Context = chip;
            reader.Address = address;
            TransactionManager.ExecuteTransaction(reader);
            reader.TryThrow();
            UInt16 returnVal = (UInt16)(reader.Result & 0xff);

            reader.Address = address + 1;
            TransactionManager.ExecuteTransaction(reader);
            reader.TryThrow();
            returnVal += (UInt16)((reader.Result & 0xff) << 8);

            return returnVal;
        }

        /// <summary>
        /// Splits the low 32 bits of data into four bytes written to address through address + 3,
        /// lowest byte first; bits above 31 are not written.
        /// </summary>
        public static void WriteRegister32(this IDevice chip, ushort address, ulong data)
        {
            Initialize();
            writer.Context = chip;
            writer.Address = address;
            writer.Data = data & 0xff;
            TransactionManager.ExecuteTransaction(writer);
            writer.TryThrow();

            writer.Address = address + 1;
            writer.Data = (data >> 8) & 0xff;
            TransactionManager.ExecuteTransaction(writer);
            writer.TryThrow();

            writer.Address = address + 2;
            writer.Data = (data >> 16) & 0xff;
            TransactionManager.ExecuteTransaction(writer);
            writer.TryThrow();

            writer.Address = address + 3;
            writer.Data = (data >> 24) & 0xff;
            TransactionManager.ExecuteTransaction(writer);
            writer.TryThrow();
        }

        public static UInt64 ReadRegister32(this IDevice chip, ushort address)
        {
            Initialize();
            reader.Context = chip;
            reader.Address = address;
            TransactionManager.ExecuteTransaction(reader);
            reader.TryThrow();
            UInt64 returnVal = (UInt64)(reader.Result & 0xff);

            reader.Address = address + 1;
            TransactionManager.ExecuteTransaction(reader);
            reader.TryThrow();
            returnVal += (UInt64)((reader.Result & 0xff) << 8);

            reader.Address = address + 2;
            TransactionManager.ExecuteTransaction(reader);
            reader.TryThrow();
            returnVal += (UInt64)((reader.Result & 0xff) << 16);

            reader.Address = address + 3;
            TransactionManager.ExecuteTransaction(reader);
            reader.TryThrow();
            returnVal += (UInt64)((reader.Result & 0xff) << 24);

            return returnVal;
        }

        /// <summary>
        /// Writes the low length bytes of data to consecutive addresses, lowest byte first; a
        /// length of zero or less writes nothing.
        /// </summary>
        public static void WriteRegisters(this IDevice chip, int address, Int32 length, UInt64 data)
        {
            Initialize();
            writer.Context = chip;
            for (int i = 0; i < length; i++)
            {
                writer.Address = address + i;
                writer.Data = (data >> (8 * i)) & 0xff;
                TransactionManager.ExecuteTransaction(writer);
                writer.TryThrow();
            }
        }

        public static void ReadAllRegisters(this IDevice chip)
        {
            // Unlike the register helpers, each call creates its own map transaction, with the map
            // and the page group both named All.
            ReadRegisterMapTransaction transaction = TransactionManager.TransactionBroker.Create<ReadRegisterMapTransaction>();
            transaction.Context = chip;
            transaction.MapName = "All";
            transaction.PageGroupName = "All";
            transaction.PageIndex = -1;

            TransactionManager.ExecuteTransaction(transaction);
            transaction.TryThrow();
        }

        public static void WriteAllRegisters(this IDevice chip)
        {
            WriteRegisterMapTransaction transaction = TransactionManager.TransactionBroker.Create<WriteRegisterMapTransaction>();
            transaction.Context = chip;
            transaction.MapName = "All";
            transaction.PageGroupName = "All";
            transaction.PageIndex = -1;

            TransactionManager.ExecuteTransaction(transaction);
            transaction.TryThrow();
        }
    }
}
