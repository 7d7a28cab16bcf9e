/*
 * Maps device parameters and callbacks onto bit fields of byte-addressed chip registers, and moves
 * values between those fields and the chip. DeviceRegister keeps a list of fields: for Commit it
 * ORs their shifted bits into one value, and on Read it hands the whole value back to every field,
 * each of which masks out its own bits. DeviceRegisterController keeps one register per starting
 * address, a list of parameter pairs with copy actions, and extra actions to run after writing.
 * Its Read fetches registers from the chip before copying bound values back. Commit copies bound
 * values forward first, then writes the registers, then runs the extra actions.
 */
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using Support.PluginExtensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Support.PluginExtensions
{
    public interface IDeviceRegister
    {
        int Address { get; }

        int AddressSize { get; set; }   // for multi-byte registers

        long Data { get; set; }

        void Add(IDeviceParameter parm, int offset = 0, int width = 0);
        void Add(int offset, int width, Func<long> getValue, Action<long> setValue);

        void Read(IDevice chip);
        void Commit(IDevice chip);
    }
    public class DeviceRegister : IDeviceRegister
    {
        public class DeviceRegisterData
        {
            /// <summary>
            /// Holds Width low bits set, e.g. width 5 gives 0x1F. The getter applies it before
            /// shifting and the setter applies it after shifting.
            /// </summary>
            protected long mask;

            protected IDeviceParameter parameter;
            public IDeviceParameter Param { get { return parameter; } }
            public Func<long> GetValue { get; set; }
            public Action<long> SetValue { get; set; }

            public int Offset { get; set; }     // right hand bit offset (0-7)
            public int Width { get; set; }      // number of bits in field (1-8)

            public long Data
            {
                get
                {
                    if (Param != null)
                    {
                        // Converts the parameter value to long (true becomes 1), keeps the low
                        // Width bits and moves them up to Offset; e.g. value 42, width 5, offset 3
                        // gives 42 & 31 = 10, then 10 << 3 = 80.
                        return ((long)Convert.ChangeType(Param.Data, typeof(long)) & mask) << Offset;
                    }
                    else
                    {
                        // Callback fields skip masking and shifting entirely, so the getter must
                        // return bits already in their register position.
                        return GetValue();
                    }
                }
                set
                {
                    if (Param != null)
                    {
                        // This reverses the getter: with offset 3 and width 5, register value 0x57
                        // gives (0x57 >> 3) & 31 = 10.
                        var val = (value >> Offset) & mask;

                        // Dispatch is by the runtime type name, so only int, bool, byte and
                        // decimal parameters can receive register data; any other type throws here
                        // during Read.
                        switch (parameter.DataType.Name)
                        {
                            case "Int32":
                                (parameter as IDeviceParameter<int>).Data = (int)val;
                                break;
                            case "Boolean":
                                (parameter as IDeviceParameter<bool>).Data = val != 0;
                                break;
                            case "Byte":
                                (parameter as IDeviceParameter<byte>).Data = (byte)val;
                                break;
                            case "Decimal":
                                (parameter as IDeviceParameter<decimal>).Data = val;
                                break;
                            default:
                                throw new Exception("DeviceRegister unsupported data type: "+parameter.DataType.Name);
                        }
                    }
                    else
                    {
                        // The callback receives the full register value rather than the extracted
                        // field, so it does its own shifting and masking.
                        SetValue(value);
                    }
                }
            }

            public DeviceRegisterData(IDeviceParameter p, int o, int w)
            {
                parameter = p;
                Offset = o;
                Width = w;
                mask = (1L << w) - 1L;


            }
            public DeviceRegisterData(Action<long> setMethod, Func<long> getMethod, int o, int w)
            {
                SetValue = setMethod;
                GetValue = getMethod;
                Offset = o;
                Width = w;
                mask = (1 << w) - 1;
            }
        }

        public int Address { get; private set; }
        public int AddressSize { get; set; }
        public long Data
        {
            get
            {
                var val = (long)0;
                foreach (var p in parameters)
                {
                    // Fields are combined with OR, so overlapping fields merge bitwise instead of
                    // overwriting each other; a register with no fields yields 0.
                    val |= p.Data;
                }
                return val;
            }
            set
            {
                foreach (var p in parameters)
                {
                    // Every field gets the whole value and extracts its own bits in its setter.
                    p.Data = value;
                }
            }
        }

        List<DeviceRegisterData> parameters = new List<DeviceRegisterData>();

        /// <summary>
        /// Size is in bytes and defaults to a single byte.
        /// </summary>
        public DeviceRegister(int addr, int size = 1)
        {
            Address = addr;
            AddressSize = size;
        }

        /// <summary>
        /// Add a parameter to the register
        /// </summary>
        /// <param name="parm">parameter</param>
        /// <param name="offset">bit offset from the right side 0 - 7</param>
        /// <param name="width">bit width of parm</param>
        public void Add(IDeviceParameter parm, int offset = 0, int width = 0)
        {
            // Width 0 means the field spans the whole register, e.g. 16 bits for a two-byte
            // register.
            if (width == 0)
            {
                width = AddressSize * 8;
            }
            var data = new DeviceRegisterData(parm, offset, width);
            parameters.Add(data);
        }

        /// <summary>
        /// Add a value to a register with get/set methods as callbacks
        /// </summary>
        /// <param name="offset">bit offset from the right side 0 - 7</param>
        /// <param name="width">bit width of parameter</param>
        /// <param name="getValue">callback for getting the applied value from the device</param>
        /// <param name="setValue">callback for setting the register onto the device</param>
        public void Add(int offset, int width, Func<long> getValue, Action<long> setValue)
        {
            parameters.Add(new DeviceRegisterData(setValue, getValue, offset, width));
        }


        public void Read(IDevice chip)
        {
            long data = 0;
            for (int i = 0; i < AddressSize; i++)
            {
                // Bytes are combined little-endian: the byte at Address is the low byte, so
                // reading 0x34 then 0x12 gives 0x1234.
                data = data + (chip.ReadRegister(Address + i) << (8 * i));
            }
            Data = data;
        }

        public void Commit(IDevice chip)
        {
            // blind write register
            var data = Data;
            for (int i = 0; i < AddressSize; i++)
            {
                // Splits the value back into bytes in the same order Read uses, with the lowest
                // byte going to Address.
                var val = (int)(data >> (8 * i)) & 0xFF;
                chip.WriteRegister(Address + i, val);
            }
        }
    }
    public class DeviceRegisterController
    {
        public IDeviceExChip Owner { get; set; }

        /// <summary>
        /// Keyed by starting address; a multi-byte register occupies one key even though it spans
        /// several addresses.
        /// </summary>
        protected Dictionary<int, IDeviceRegister> registers = new Dictionary<int, IDeviceRegister>();
        protected List<ParameterPair> bindings = new List<ParameterPair>();
        /// <summary>
        /// These run in insertion order at the end of Commit, after all register writes.
        /// </summary>
        protected List<Action> CommitActions = new List<Action>();

        protected class ParameterPair
        {
            public IDeviceParameter Source { get; set; }
            public IDeviceParameter Target { get; set; }
            public Action SourceToTarget { get; set; }
            public Action TargetToSource { get; set; }
            public ParameterPair(IDeviceParameter src, IDeviceParameter tgt, Action s2t, Action t2s)
            {
                this.Source = src;
                this.Target = tgt;
                this.SourceToTarget = s2t;
                this.TargetToSource = t2s;
            }
        }

        public DeviceRegisterController(IDeviceExChip owner)
        {
            Owner = owner;
        }

        public IDeviceRegister Add(int address, IDeviceParameter vp, int offset = 0, int width = 0)
        {
            if (width == 0)
            {
                // Width 0 fills the rest of the byte from offset, e.g. offset 3 gives width 5,
                // covering bits 3 to 7.
                width = 8 - offset;
            }

            IDeviceRegister reg;
            if (registers.ContainsKey(address))
            {
                reg = registers[address];
            }
            else
            {
                // Registers created here are always one byte wide, so fields from separate calls
                // that share an address land in the same byte.
                reg = new DeviceRegister(address);
                registers.Add(address, reg);
            }
            reg.Add(vp, offset, width);

            return reg;
        }

        public IDeviceRegister Add(int address, int value, int offset = 0, int width = 0)
        {
            if (width == 0)
            {
                width = 8 - offset;
            }

            IDeviceRegister reg;
            if (registers.ContainsKey(address))
            {
                reg = registers[address];
            }
            else
            {
                reg = new DeviceRegister(address);
                registers.Add(address, reg);
            }
            // Constant field: the getter returns value already shifted to offset and the setter
            // ignores incoming data, so the constant is written on every Commit and Read never
            // changes it.
            reg.Add(offset, width, () => (long)value << offset, val => { });

            return reg;
        }

        public void Add(Action method)
        {
            CommitActions.Add(method);
        }
        public IDeviceRegister Add(int address, Action<long> setMethod, Func<long> getMethod, int offset = 0, int width = 0)
        {
            // This method takes setMethod before getMethod, while DeviceRegister.Add takes the
            // getter first; the call below reorders them.
            IDeviceRegister reg = null;
            if (width == 0)
            {
                width = 8 - offset;
            }

            if (registers.ContainsKey(address))
            {
                reg = registers[address];
            }
            else
            {
                reg = new DeviceRegister(address);
                registers.Add(address, reg);
            }
            reg.Add(offset, width, getMethod, setMethod);

            return reg;
        }

        public IDeviceRegister Add(int address, int numBytes, IDeviceParameter vp)
        {
            var reg = new DeviceRegister(address, numBytes);
            reg.Add(vp);
            // Dictionary.Add throws ArgumentException if a register already exists at this
            // address, so a multi-byte register can't share its starting address with fields added
            // by the other overloads.
            registers.Add(address, reg);

            return reg;
        }

        public void Bind<TT,ST>(IDeviceParameter<TT> target, IDeviceParameter<ST> source,
            Func<ST,TT> fwd, Func<TT,ST> rev)
            where TT : IEquatable<TT>
            where ST : IEquatable<ST>
        {
            // Read and Commit use only the two actions stored in the pair, not its Source and
            // Target properties.
            bindings.Add(new ParameterPair(target, source,
                () => target.Data = fwd(source.Data),
                () => source.Data = rev(target.Data)));
        }
        public void Bind<T>(IDeviceParameter<T> target, IDeviceParameter<T> source)
            where T : IEquatable<T>
        {
            var pair = new ParameterPair(target, source,
                () => { target.Data = source.Data; },
                () => { source.Data = target.Data; });
            bindings.Add(pair);
        }
        public void BindFwd<TT, ST>(IDeviceParameter<TT> target, IDeviceParameter<ST> source,
            Func<ST, TT> fwd)
            where TT : IEquatable<TT>
            where ST : IEquatable<ST>
        {
            // No reverse action is given, so Read skips this pair through its null-conditional
            // call, while Commit still runs the forward copy.
            bindings.Add(new ParameterPair(target, source,
                () => target.Data = fwd(source.Data),
                null));
        }

        public void Read()
        {
            foreach (var reg in registers)
            {
                // Reads every byte address the register spans.
                reg.Value.Read(Owner);
            }

            // The copies run with the owner's private bindings disabled; bindings are re-enabled
            // and refreshed once after all pairs are done.
            Owner.PrivateParameterBindings.DisableBindings();
            // This runs after every register has been read, so each pair works from the values
            // just loaded from the chip; pairs from BindFwd have no reverse action and do nothing
            // here.
            bindings.ForEach(p =>{ p.TargetToSource?.Invoke(); });
            Owner.PrivateParameterBindings.EnableBindings();

            Owner.PrivateParameterBindings.RefreshBindings();
        }

        public void Commit()
        {
            Owner.PrivateParameterBindings.DisableBindings();
            // Forward copies run before the register writes below, so each register field sees the
            // freshly converted value when Data is assembled.
            bindings.ForEach(p => { p.SourceToTarget(); });
            Owner.PrivateParameterBindings.EnableBindings();

            Owner.PrivateParameterBindings.RefreshBindings();

            foreach (var reg in registers)
            {
                reg.Value.Commit(Owner);
            }

            // The extra actions run last, after every register has been written to the chip.
            CommitActions.ForEach(act => act());
        }
    }
}
