using System;
using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Parameters.Converters;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.MemoryMap.Converters;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Validation;
using System.Numerics;
using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Numerics;

namespace DortaTor.Csa.Evaluation.Capture.Standard
{
    public class StandardJesd204BParameters : StandardParametersBase
    {
        private IDeviceParameter<byte> bid;
        private IDeviceParameter<byte> cf;
        private IDeviceParameter<byte> cs;
        private IDeviceParameter<byte> did;
        private IDeviceParameter<byte> f;
        private IDeviceParameter<bool> hd;
        private IDeviceParameter<byte> jesdv;
        private IDeviceParameter<byte> k;
        private IDeviceParameter<byte> l;
        private IDeviceParameter<byte> lid;
        private IDeviceParameter<byte> m;
        private IDeviceParameter<byte> n;
        private IDeviceParameter<byte> np;
        private IDeviceParameter<byte> s;
        private IDeviceParameter<bool> scr;
        private IDeviceParameter<byte> subclassv;
        private IDeviceParameter<byte> chksum;
        private IDeviceParameter<bool> isByRegister;
        private IDeviceParameter<byte> adjcnt;
        private IDeviceParameter<bool> adjdir;
        private IDeviceParameter<bool> phadj;
        private IDeviceParameter<byte> res1;
        private IDeviceParameter<byte> res2;
        private IDeviceParameter<decimal> sampleClock;
        private IDeviceParameter<decimal> laneLineRate;

        /// <summary>
        /// Initializes/constructs a new instance
        /// </summary>
        /// <param name="laneId">Lane ID this parameter instance is used for</param>
        public StandardJesd204BParameters(int? laneId = null)
        {
            // A lane ID gives every parameter name a "laneN-" prefix, so several lane instances
            // can sit side by side without name clashes. Without one, the prefix is empty and the
            // names are used bare.
            if (laneId.HasValue)
            {
                UniquePrefix = string.Format("lane{0}-", laneId);
                LookupPrefix = "virtual-parameter-" + UniquePrefix;
            }
            else
            {
                UniquePrefix = string.Empty;
                LookupPrefix = "virtual-parameter-" + UniquePrefix;
            }

            // This must run after both prefixes are set, because Initialize builds every parameter
            // name from UniquePrefix. It must also run before lid is used, since lid is null until
            // Initialize creates it.
            Initialize();

            // set the LID field to the supplied lane ID
            if (laneId.HasValue)
            {
                // The cast keeps only the low 8 bits of the lane ID. Whether a value outside 0..31
                // is accepted is left to the range validator on lid.
                lid.Data = (byte)laneId.Value;
            }
        }

        /// <summary>
        /// Initializes/constructs a new instance, copying the values from the supplied parameter instance
        /// </summary>
        /// <param name="source">Source values to copy</param>
        /// <param name="laneId">Lane ID this parameter instance is tied to</param>
        public StandardJesd204BParameters(StandardJesd204BParameters source, int laneId)
            : this(laneId)
        {
            // set the source value references to the new locations
            bid = source.bid;
            // These fields take over the source's parameter objects instead of copying their
            // values, so later changes on either instance show on both. LID, JESDV, CHKSUM,
            // ADJCNT, ADJDIR, PHADJ, RES1 and RES2 keep this instance's own objects.
            cf = source.cf;
            cs = source.cs;
            did = source.did;
            f = source.f;
            hd = source.hd;
            k = source.k;
            l = source.l;
            m = source.m;
            n = source.n;
            np = source.np;
            s = source.s;
            scr = source.scr;
            subclassv = source.subclassv;
            isByRegister = source.isByRegister;
            sampleClock = source.sampleClock;
            laneLineRate = source.laneLineRate;

            // LID still points at this lane's own parameter, so every lane keeps its own ID while
            // it shares the rest of the link settings.
            LID = (byte)laneId;
        }

        /// <summary>
        /// Constructor to set the JESD 204 only parameters
        /// </summary>
        /// <param name="l">Number of lanes</param>
        /// <param name="f">Octets in frame</param>
        /// <param name="k">Frame in multiframe</param>
        /// <param name="scr">Scrmabled</param>
        /// <param name="n">Converter resolution</param>
        /// <param name="np">Bits per sample</param>
        /// <param name="did">Device ID</param>
        /// <param name="bid">Bank ID</param>
        /// <param name="m">Converters per device</param>
        /// <param name="cs">Control bits per sample</param>
        /// <param name="s">Samples per frame</param>
        /// <param name="hd">High density</param>
        /// <param name="cf">Control words per hame</param>
        /// <param name="laneId">Lane ID this parameter instance is tied to</param>
        public StandardJesd204BParameters(byte l, byte f, byte k, bool scr, byte n, byte np, byte did, byte bid, byte m, byte cs, byte s, bool hd, byte cf, int? laneId = null)
            : this(laneId)
        {
            // By now this(laneId) has created every parameter, so the fields can be written
            // straight away.
            this.l.Data = l;
            this.f.Data = f;
            this.k.Data = k;
            this.scr.Data = scr;
            this.n.Data = n;
            this.np.Data = np;
            this.did.Data = did;
            this.bid.Data = bid;
            this.m.Data = m;
            this.cs.Data = cs;
            this.s.Data = s;
            this.hd.Data = hd;
            this.cf.Data = cf;
        }

        #region JESD204B Streaming Parameters
        /// <summary>
        /// Bank ID - It is an extension to the DID to allow multiple device of
        /// the same part to be differentiated.
        /// </summary>
        public byte BID
        {
            get { return bid.Data; }
            set { bid.Data = value; }
        }

        /// <summary>
        /// Control words per frame
        /// </summary>
        public byte CF
        {
            get { return cf.Data; }
            set { cf.Data = value; }
        }

        /// <summary>
        /// Control bits per sample
        /// </summary>
        public byte CS
        {
            get { return cs.Data; }
            set { cs.Data = value; }
        }

        /// <summary>
        /// Device ID - Serial number of the device on the link
        /// </summary>
        public byte DID
        {
            get { return did.Data; }
            set { did.Data = value; }
        }

        /// <summary>
        /// Octets in frame
        /// </summary>
        public byte F
        {
            get { return f.Data; }
            set { f.Data = value; }
        }

        /// <summary>
        /// High density
        /// </summary>
        public bool HD
        {
            get { return hd.Data; }
            set { hd.Data = value; }
        }

        /// <summary>
        /// The JSED Version
        /// </summary>
        public JesdVersion JESDV
        {
            // The raw byte is cast straight to the enum, so the enum values must line up with the
            // validator's 0 and 1.
            get { return (JesdVersion)jesdv.Data; }
        }

        /// <summary>
        /// Frames in multiframe. K = 32/F
        /// </summary>
        public byte K
        {
            get { return k.Data; }
            set { k.Data = value; }
        }

        /// <summary>
        /// Number of lanes
        /// </summary>
        public byte L
        {
            get { return l.Data; }
            set { l.Data = value; }
        }

        /// <summary>
        /// zero-based value used to reference Lane
        /// </summary>
        public byte LID
        {
            get { return lid.Data; }
            set { lid.Data = value; }
        }

        /// <summary>
        /// Converters per device
        /// </summary>
        public byte M
        {
            get { return m.Data; }
            set { m.Data = value; }
        }

        /// <summary>
        /// Converter Resolution
        /// </summary>
        public byte N
        {
            get { return n.Data; }
            set { n.Data = value; }
        }

        /// <summary>
        /// Bits per Sample
        /// </summary>
        public byte NP
        {
            get { return np.Data; }
            set { np.Data = value; }
        }

        /// <summary>
        /// Samples per frame
        /// </summary>
        public byte S
        {
            get { return s.Data; }
            set { s.Data = value; }
        }

        /// <summary>
        /// Scrambling
        /// </summary>
        public bool SCR
        {
            get { return scr.Data; }
            set { scr.Data = value; }
        }

        /// <summary>
        /// Subclass version
        /// </summary>
        public SubclassV SUBCLASSV
        {
            // The setter writes the enum's byte value, which must be one of the validator's values
            // 0..2.
            get { return (SubclassV)subclassv.Data; }
            set { subclassv.Data = (byte)value; }
        }

        /// <summary>
        /// Checksum of the configuration fields, the sum modulo 256
        /// </summary>
        public byte CHKSUM { get { return CalculateChecksum(); } }

        /// <summary>
        /// If true then the configuration data is stored in series of memory mapped registers
        /// </summary>
        public bool IsByRegister
        {
            get { return isByRegister.Data; }
            set { isByRegister.Data = value; }
        }

        /// <summary>
        /// In the JESD8 a for link latency insights
        /// </summary>
        public byte ADJCNT { get { return adjcnt.Data; } }

        /// <summary>
        /// In the JESD8 a for link latency insights
        /// </summary>
        public bool ADJDIR { get { return adjdir.Data; } }

        /// <summary>
        /// In the JESD8 b for link latency insights
        /// </summary>
        public bool PHADJ { get { return phadj.Data; } }

        /// <summary>
        /// Reserved
        /// </summary>
        public byte RES1 { get { return res1.Data; } }

        /// <summary>
        /// Reserved
        /// </summary>
        public byte RES2 { get { return res2.Data; } }

        /// <summary>
        /// The data sample clock rate for this Serdes Lane
        /// </summary>
        public decimal SampleClock
        {
            get { return sampleClock.Data; }
            set { sampleClock.Data = value; }
        }

        /// <summary>
        /// The Serdes Lane serial line rate
        /// </summary>
        public decimal LaneLineRate
        {
            get { return laneLineRate.Data; }
            set { laneLineRate.Data = value; }
        }
        #endregion

        #region IStandardParameters implementation
        /// <summary>
        /// Bind to the supplied collection of standard capture parameters, using the supplied lookup prefix
        /// </summary>
        /// <param name="bindings">Binding collection to update</param>
        /// <param name="standardCaptureParameters">Standard capture parameters to bind to</param>
        /// <param name="standardLookup">Standard paramters lookup string</param>
        public void BindToStandardCaptureParameters(
            DeviceParameterBindingCollection bindings, StandardCaptureParameters standardCaptureParameters,
            string standardLookup = "")
        {
            // These bindings tie bytes per sample to NP, resolution to N and sample frequency to
            // SampleClock. The byte-to-int converter bridges NP and N to the int capture settings.
            bindings.CreateBinding(
                standardCaptureParameters["bytespersample"],
                np,
                new ByteToIntConverter());


            bindings.CreateBinding(
                standardCaptureParameters["resolution"],
                n,
                new ByteToIntConverter());

            bindings.CreateBinding(
                standardCaptureParameters["samplefreq"],
                sampleClock,
                new DecimalToDecimalConverter());
        }
        #endregion

        /// <summary>
        /// Perform binding to the global link settings for a capture device instance
        /// </summary>
        /// <typeparam name="T">Value type for this binding</typeparam>
        /// <param name="parent">Parent of the global parameters to bind to</param>
        /// <param name="bindings">Binding collection to update with new bindings</param>
        /// <param name="id">Unique ID for this parameter instance</param>
        public override void BindToGlobal<T>(IDataCaptureDevice parent, DeviceParameterBindingCollection bindings, string id)
        {
            // Both public overloads go through one shared path, so the checks and the binding stay
            // the same for capture devices and plain devices.
            BindToGlobalShared<T>(parent, bindings, id);
        }

        /// <summary>
        /// Perform binding to the global link settings for a device instance
        /// </summary>
        /// <typeparam name="T">Value type for this binding</typeparam>
        /// <param name="parent">Parent of the global parameters to bind to</param>
        /// <param name="bindings">Binding collection to update with new bindings</param>
        /// <param name="id">Unique ID for this parameter instance</param>
        public override void BindToGlobal<T>(IDevice parent, DeviceParameterBindingCollection bindings, string id)
        {
            BindToGlobalShared<T>(parent, bindings, id);
        }

        /// <summary>
        /// Flags enter the checksum as 0 or 1 before any shift, so a set flag shifted by 7 adds
        /// 128.
        /// </summary>
        private static byte BoolToByteConverter(bool value)
        {
            return (byte)(value ? 1 : 0);
        }

        /// <summary>
        /// Perform binding to the global link settings for a device instance
        /// </summary>
        /// <typeparam name="T">Value type for this binding</typeparam>
        /// <param name="parent">Parent of the global parameters to bind to</param>
        /// <param name="bindings">Binding collection to update with new bindings</param>
        /// <param name="id">Unique ID for this parameter instance</param>
        private void BindToGlobalShared<T>(IDevice parent, DeviceParameterBindingCollection bindings, string id) where T : IEquatable<T>
        {
            // The checks run before the type test, so a null parent is reported as null rather
            // than as the wrong type.
            ExceptionHelpers.AssertParameterNotNull(parent, "parent");
            ExceptionHelpers.AssertParameterNotNull(bindings, "bindings");
            ExceptionHelpers.AssertStringNotNullOrEmpty(id, "id");

            // Only an IJesd204BDevice has shared link settings to bind to. Any other IDevice
            // reaches the ArgumentException below.
            var obj = parent as IJesd204BDevice;
            if (obj != null)
            {
                // check that the target object of binding isn't this instance
                if (ReferenceEquals(this, obj.JESD204BSettings))
                {
                    throw new InvalidOperationException("Cannot bind Global capture parameters to themselves!");
                }

                // Both casts throw InvalidCastException when T does not match the value type of
                // the parameter named by id.
                var sourceParameter = (IDeviceParameter<T>)obj.JESD204BSettings[id];
                var destinationParameter = (IDeviceParameter<T>)this[id];

                // create binding to watch for changes to the source
                bindings.CreateBinding(
                    destinationParameter,
                    sourceParameter,
                    new DirectConverter<T>());

                return;
            }
            throw new ArgumentException("IDevice parameter \"parent\" needs to be an IJesd204BDevice");
        }

        /// <summary>
        /// The result depends on IsByRegister. In register mode, some fields are shifted to their
        /// bit positions inside packed register bytes before they are added. In field mode, every
        /// field is added as a plain value.
        /// </summary>
        private byte CalculateChecksum()
        {
            // sum all of the configuration fields together, modulo 256
            if (IsByRegister)
            {
                // The sum is done in int and then reduced with % 256, so it cannot overflow a byte
                // before the modulo. Worked example: DID=1, BID=2, L=3, F=1, K=31, M=2, N=16,
                // NP=16, S=1, SUBCLASSV=1, JESDV=1, and every other field 0. Here SUBCLASSV<<5 and
                // JESDV<<5 each add 32, so the sum is 137 and the checksum is 137.
                return (byte)(((did.Data +  // DID Byte
                               (adjcnt.Data << 4) + bid.Data + (BoolToByteConverter(adjdir.Data) << 6) + //BID Byte
                                (BoolToByteConverter(phadj.Data) << 5) + lid.Data + //Lane ID Chunked
                               (BoolToByteConverter(scr.Data) << 7) + l.Data + f.Data + k.Data + //LSETTINGS
                               m.Data + (cs.Data << 6) + n.Data + // MRES Chunked Word
                               (subclassv.Data << 5) + np.Data + // N' Chunked
                               (jesdv.Data << 5) + s.Data +  // SUBCLASS and JESDv
                                (BoolToByteConverter(hd.Data) << 7) + cf.Data + // FSETTINGS
                               res1.Data + res2.Data)) % 256); //Reserved Regs 
            }
            // Field mode uses the same fields without shifts, so the same example gives 75. Flags
            // count as 0 or 1.
            return (byte)(((did.Data +  // DID Byte
                              adjcnt.Data + bid.Data + BoolToByteConverter(adjdir.Data) + //BID Byte
                               BoolToByteConverter(phadj.Data) + lid.Data + //Lane ID Chunked
                              BoolToByteConverter(scr.Data) + l.Data + f.Data + k.Data + //LSETTINGS
                              m.Data + cs.Data + n.Data + // MRES Chunked Word
                              subclassv.Data + np.Data + // N' Chunked
                              jesdv.Data + s.Data +  // SUBCLASS and JESDv
                               BoolToByteConverter(hd.Data) + cf.Data + // FSETTINGS
                              res1.Data + res2.Data) % 256)); //Reserved Regs
        }

        private void Initialize()
        {
            // Each field gets its own allowed range. For example, BID and ADJCNT accept 0..15, CS
            // 0..3 and CF 0..32, while K, L, LID, N, NP and S accept 0..31.
            ByteRangeConverter bitValidator = new ByteRangeConverter(0, 15, 1, 0, 0, 1, Prefixes.None, Units.None, RangeDataFormatType.StraightBinary);
            bid = new VirtualParameter<byte>(
                "BID", UniquePrefix + "bid", 0, bitValidator);
            Parameters.Add(bid);

            bitValidator = new ByteRangeConverter(0, 255, 1, 0, 0, 1, Prefixes.None, Units.None, RangeDataFormatType.StraightBinary);
            did = new VirtualParameter<byte>(
                "DID", UniquePrefix + "did", 0, bitValidator);
            Parameters.Add(did);

            bitValidator = new ByteRangeConverter(0, 32, 1, 0, 0, 1, Prefixes.None, Units.None, RangeDataFormatType.StraightBinary);
            cf = new VirtualParameter<byte>(
                "CF", UniquePrefix + "cf", 0, bitValidator);
            Parameters.Add(cf);

            bitValidator = new ByteRangeConverter(0, 3, 1, 0, 0, 1, Prefixes.None, Units.None, RangeDataFormatType.StraightBinary);
            cs = new VirtualParameter<byte>(
                "CS", UniquePrefix + "cs", 0, bitValidator);
            Parameters.Add(cs);

            bitValidator = new ByteRangeConverter(0, 255, 1, 0, 0, 1, Prefixes.None, Units.None, RangeDataFormatType.StraightBinary);
            f = new VirtualParameter<byte>(
                "F", UniquePrefix + "f", 0, bitValidator);
            Parameters.Add(f);

            // "Enabled" maps to true and "Disabled" to false. The checksum counts only the
            // stored bool, not the label.
            VirtualEnumerationValidator<bool> validator = new VirtualEnumerationValidator<bool>(
                new[]
                {
                    new EnumerationElement<bool>("Enabled", true),
                    new EnumerationElement<bool>("Disabled", false)
                });
            hd = new VirtualParameter<bool>(
                "HD", UniquePrefix + "hd", false, validator);
            Parameters.Add(hd);

            VirtualEnumerationValidator<byte> jEnumValidator = new VirtualEnumerationValidator<byte>(
                new[]
                {
                    new EnumerationElement<byte>("JESD204", 0),
                    new EnumerationElement<byte>("JESD204B", 1)
                });

            // JESDV starts at 1 and has no public setter, so the checksum always includes it
            // unless it is changed through the Parameters collection.
            jesdv = new VirtualParameter<byte>(
                "JESDV", UniquePrefix + "jesdv", 1, jEnumValidator);
            Parameters.Add(jesdv);

            bitValidator = new ByteRangeConverter(0, 31, 1, 0, 0, 1, Prefixes.None, Units.None, RangeDataFormatType.StraightBinary);
            k = new VirtualParameter<byte>(
                "K", UniquePrefix + "k", 0, bitValidator);
            Parameters.Add(k);

            bitValidator = new ByteRangeConverter(0, 31, 1, 0, 0, 1, Prefixes.None, Units.None, RangeDataFormatType.StraightBinary);
            l = new VirtualParameter<byte>(
                "L", UniquePrefix + "l", 0, bitValidator);
            Parameters.Add(l);

            bitValidator = new ByteRangeConverter(0, 31, 1, 0, 0, 1, Prefixes.None, Units.None, RangeDataFormatType.StraightBinary);
            lid = new VirtualParameter<byte>(
                "LID", UniquePrefix + "lid", 0, bitValidator);
            Parameters.Add(lid);

            bitValidator = new ByteRangeConverter(0, 255, 1, 0, 0, 1, Prefixes.None, Units.None, RangeDataFormatType.StraightBinary);
            m = new VirtualParameter<byte>(
                "M", UniquePrefix + "m", 0, bitValidator);
            Parameters.Add(m);

            bitValidator = new ByteRangeConverter(0, 31, 1, 0, 0, 1, Prefixes.None, Units.None, RangeDataFormatType.StraightBinary);
            n = new VirtualParameter<byte>(
                "N", UniquePrefix + "n", 0, bitValidator);
            Parameters.Add(n);

            bitValidator = new ByteRangeConverter(0, 31, 1, 0, 0, 1, Prefixes.None, Units.None, RangeDataFormatType.StraightBinary);
            np = new VirtualParameter<byte>(
                "NP", UniquePrefix + "np", 0, bitValidator);
            Parameters.Add(np);

            bitValidator = new ByteRangeConverter(0, 31, 1, 0, 0, 1, Prefixes.None, Units.None, RangeDataFormatType.StraightBinary);
            s = new VirtualParameter<byte>(
                "S", UniquePrefix + "s", 0, bitValidator);
            Parameters.Add(s);

            // SCR, ADJDIR and PHADJ have no validator, so any bool is accepted.
            scr = new VirtualParameter<bool>(
                "SCR", UniquePrefix + "scr", false);
            Parameters.Add(scr);

            jEnumValidator = new VirtualEnumerationValidator<byte>(
                new[]
                {
                    new EnumerationElement<byte>("Subclass 0", 0),
                    new EnumerationElement<byte>("Subclass 1", 1),
                    new EnumerationElement<byte>("Subclass 2", 2)
                });
            // SUBCLASSV starts at 1, which adds 32 to the register-mode checksum and 1 to the
            // field-mode checksum.
            subclassv = new VirtualParameter<byte>(
                "SUBCLASSV", UniquePrefix + "subclassv", 1, jEnumValidator);
            Parameters.Add(subclassv);

            bitValidator = new ByteRangeConverter(0, 255, 1, 0, 0, 1, Prefixes.None, Units.None, RangeDataFormatType.StraightBinary);
            chksum = new VirtualParameter<byte>(
                "CHKSUM", UniquePrefix + "chksum", 0, bitValidator);
            Parameters.Add(chksum);

            validator = new VirtualEnumerationValidator<bool>(
                new[]
                {
                    new EnumerationElement<bool>("Use Registers", true),
                    new EnumerationElement<bool>("Use Fields", false)
                });
            // IsByRegister starts as true, so by default the checksum uses the shifted register
            // layout.
            isByRegister = new VirtualParameter<bool>(
                "IsByRegister", UniquePrefix + "isbyregister", true, validator);
            Parameters.Add(isByRegister);

            bitValidator = new ByteRangeConverter(0, 15, 1, 0, 0, 1, Prefixes.None, Units.None, RangeDataFormatType.StraightBinary);
            adjcnt = new VirtualParameter<byte>(
                "ADJCNT", UniquePrefix + "adjcnt", 0, bitValidator);
            Parameters.Add(adjcnt);

            adjdir = new VirtualParameter<bool>(
                "ADJDIR", UniquePrefix + "adjdir", false);
            Parameters.Add(adjdir);

            phadj = new VirtualParameter<bool>(
                "PHADJ", UniquePrefix + "phadj", false);
            Parameters.Add(phadj);

            bitValidator = new ByteRangeConverter(0, 255, 1, 0, 0, 1, Prefixes.None, Units.None, RangeDataFormatType.StraightBinary);
            res1 = new VirtualParameter<byte>(
                "RES1", UniquePrefix + "res1", 0, bitValidator);
            Parameters.Add(res1);

            bitValidator = new ByteRangeConverter(0, 255, 1, 0, 0, 1, Prefixes.None, Units.None, RangeDataFormatType.StraightBinary);
            res2 = new VirtualParameter<byte>(
                "RES2", UniquePrefix + "res2", 0, bitValidator);
            Parameters.Add(res2);

            // The sample clock and line rate start at 0 and have no range validator, so 0 stays
            // until a binding or caller sets them.
            sampleClock = new VirtualParameter<decimal>(
                "SampleClock", UniquePrefix + "sampleclock", 0);
            Parameters.Add(sampleClock);

            laneLineRate = new VirtualParameter<decimal>(
                "LaneLineRate", UniquePrefix + "lanelinerate", 0);
            Parameters.Add(laneLineRate);
        }
    }
}
