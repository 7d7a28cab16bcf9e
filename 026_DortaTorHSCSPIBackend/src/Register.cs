/*
 * Keeps one Register per address in a SortedList, so that callers asking for the same address
 * share one object. Each Register holds its last 16-bit value, raises PropertyChanged whenever
 * Value is set, and passes writes to its chip's WriteRegister. RegisterWriteEventArgs carries a
 * chip name, address and data as read-only values.
 */
using System;
using System.ComponentModel;

namespace DortaTor.HSC.SPI.Backend {
    
    internal sealed class ListOfRegisters {
        private readonly System.Collections.Generic.SortedList<ushort, Register> listofRegisters;

        internal ListOfRegisters() {
            listofRegisters = new System.Collections.Generic.SortedList<ushort, Register>();
        }

        internal System.Collections.Generic.SortedList<ushort, Register> Registers {
            get { return listofRegisters; }
        }

        /// <summary>
        /// Reuses the register already stored at a repeated address. ContinuousRead is only ever
        /// switched on here, never off. For example, adding address 5 with false and then with true
        /// leaves it true.
        /// </summary>
        internal Register AddRegister(ushort address, Chip c, bool cRead) {
            if (!listofRegisters.ContainsKey(address))
                listofRegisters[address] = new Register(address, c, cRead);
            else if (cRead) listofRegisters[address].ContinuousRead = true;
            return listofRegisters[address];
        }
    }

    internal sealed class Register {
        private readonly ushort address;
        private readonly Chip chip;
        private ushort currentValue;

        internal Register(ushort address, Chip c, bool cRead) {
            this.address = address;
            chip = c;
            ContinuousRead = cRead;
        }

        internal event PropertyChangedEventHandler PropertyChanged;

        internal ushort Address { get { return address; } }
        internal bool ContinuousRead { get; set; }

        internal ushort Value {
            get { return currentValue; }
            // The event fires on every set, even when the new value equals the old one.
            set { currentValue = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("Value"));
            }
        }

        internal void Write(ulong data) {
            chip.WriteRegister(this, data);
        }
    }

    public class RegisterWriteEventArgs : EventArgs {
        private readonly ushort address;
        private readonly string chip;
        private readonly ulong data;

        public RegisterWriteEventArgs(string chip, ushort address, ulong data) {
            this.chip = chip;
            this.address = address;
            this.data = data;
        }

        public ushort Address { get { return address; } }
        public string Chip { get { return chip; } }
        public ulong Data { get { return data; } }
    }
    
}
