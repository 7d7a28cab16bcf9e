/*
 * Drives one pair of converter channels on an ADC evaluation chip by turning typed parameters into
 * register writes and keeping the derived clock-rate values consistent. ChipControl owns the
 * parameter set and its sub-controls: a JESD link control, two DDC controls, analog-input settings
 * and, for chips whose name contains "6684", NSR and VDR settings. CreateParameters must run
 * before BindParameters, which maps parameters onto register fields and wires change handlers that
 * recompute sample rates, decimation and DDC power state. Every write path first selects the pair
 * through register 9. ControlBase supplies the chip, pair, register controller and helpers that
 * create chip-private parameters named after the pair.
 */
using System;
using System.Threading;
using System.Xml.Serialization;
using System.Linq;

using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Parameters.Converters;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.UI;
using DortaTor.Csa.Classes;
using Support.PluginExtensions;

namespace Chip.AD9694
{
    /// <summary>
    /// The sub-controls are built with this object as owner, so they share its chip.
    /// </summary>
    public class ChipControl : ControlBase, IChipControl
    {
        public ChipParameters Parameters => parameters;
        private ChipParameters parameters;
        private JesdControl jesd;
        private DdcControl ddc0;
        private DdcControl ddc1;
        private NSRParameters nsr;
        private VDRParameters vdr;
        private AnalogInputParameters ain;

        public bool Enabled
        {
            get => Parameters.enabled.Data;
            set => Parameters.enabled.Data = value;
        }

        public decimal ClockInput => Parameters.clockInput.Data;
        /// <summary>
        /// The register field holds the divider minus one, so a divider of 4 is stored as 3.
        /// </summary>
        public int ClockDivider { get => Parameters.clockDivider.Data + 1; set => Parameters.clockDivider.Data = value - 1; }
        public bool ClockDetected => ReadClockDetect();
        public int ClockThreshold => Parameters.clockThreshold.Data;

        public ClockDelayMode ClockDelayMode => ClockDelayMode.NoDelay;

        public ChipAppMode AppMode { get => (ChipAppMode)Parameters.chipAppMode.Data; set => Parameters.chipAppMode.Data = (int)value; }
        public bool ChipIOnly => Parameters.chipIOnly.Data;
        public int ChipDecimationRatio
        {
            // The field stores log2 of the ratio: 3 reads back as 8. The setter truncates, so
            // setting 6 stores 2 and reads back 4.
            get => (int)Math.Pow(2, Parameters.chipDecimationRatio.Data);
            set => Parameters.chipDecimationRatio.Data = (int)Math.Log(value, 2);
        }
        public decimal Fs { get => Parameters.fs.Data; set => Parameters.fs.Data = value; }
        public decimal Fs2 => Parameters.fs2.Data;
        public decimal Fs4 => Parameters.fs4.Data;
        public decimal Fs8 => Parameters.fs8.Data;
        public decimal Fout { get => Parameters.fout.Data; set => Parameters.fout.Data = value; }
        public bool ShowDdcDetails => Parameters.showDdcDetails.Data;
        public int ChipId => parameters.chipId.Data;

        public JesdControl Jesd => jesd;
        public DdcControl Ddc0 => ddc0;
        public DdcControl Ddc1 => ddc1;
        public NSRParameters Nsr => nsr;
        public VDRParameters Vdr => vdr;
        public AnalogInputParameters Ain => ain;
        /// <summary>
        /// Invoked at the end of each full UpdateFrequencies pass, after all derived values are
        /// refreshed.
        /// </summary>
        public Action OnUpdate;

        public ChipControl(AD9694CaptureChip chip, Pairing pair) : base(chip, pair) {}

        protected int Read(int addr) => Chip.ReadRegister(addr);

        /// <summary>
        /// Sub-controls are built after parameters because they are constructed with this object
        /// and may read its state. NSR and VDR stay null unless the chip name contains "6684".
        /// </summary>
        public void CreateParameters(VirtualParameterEx<decimal> clockInput, VirtualParameterEx<int> chipId)
        {
            parameters = new ChipParameters(this, clockInput, chipId);
            jesd = new JesdControl(this);
            ddc0 = new DdcControl(this, 0);
            ddc1 = new DdcControl(this, 1);
            if (Chip.Name.Contains("6684"))
            {
                nsr = new NSRParameters(this);
                vdr = new VDRParameters(this);
            }
            ain = new AnalogInputParameters(this);
            // Switching the details flag refreshes what both DDCs show.
            Parameters.showDdcDetails.DataChanged += (obj, evt) => {
                ddc0.ShowDetails();
                ddc1.ShowDetails();
            };
        }
        /// <summary>
        /// Register 8 is set to 1 before the first value and 2 before the second, so both writes to
        /// 1360 carry different data. It is left at 3 afterwards.
        /// </summary>
        public void WriteDiagnostics()
        {
            Chip.WriteRegister(9, (int)Pair);
            Chip.WriteRegister(8, 1);
            Chip.WriteRegister(1360, Parameters.acTesting.Data);
            Chip.WriteRegister(8, 2);
            Chip.WriteRegister(1360, Parameters.bdTesting.Data);
            Chip.WriteRegister(8, 3);
            // The test point goes in the upper bits above the 4-bit mode: point 2 with mode 5
            // gives 0x25.
            int jrxAddress = Parameters.jtxTestPoint.Data << 4;
            Chip.WriteRegister(1300 + 95, jrxAddress + Parameters.jtxTestMode.Data);
        }
        public void WriteNSR()
        {
            // Each block writes the same three addresses (0x41E, 0x420, 0x422), and the preceding
            // value in register 8 decides which settings they receive.
            int baseAddress = 0x41E;

            Chip.WriteRegister(9, (int)this.Pair);

            Chip.WriteRegister(8, 1);
            // The filter bit sits at bit 7 above the decimate-by-2 flag: filter 1 and decBy2 1
            // give 0x81.
            Chip.WriteRegister(baseAddress, (Nsr.filter_0.Data << 7) + Nsr.decBy2_0.Data);
            Chip.WriteRegister(baseAddress + 2, Nsr.BWMode_0.Data << 1);
            Chip.WriteRegister(baseAddress + 4, Nsr.tuningWord_0.Data);

            Chip.WriteRegister(8, 2);
            Chip.WriteRegister(baseAddress, (Nsr.filter_1.Data << 7) + Nsr.decBy2_1.Data);
            Chip.WriteRegister(baseAddress + 2, Nsr.BWMode_1.Data << 1);
            Chip.WriteRegister(baseAddress + 4, Nsr.tuningWord_1.Data);

            Chip.WriteRegister(8, 3);
        }
        public void WriteVDR()
        {
            int baseAddress = 0x430;

            Chip.WriteRegister(9, (int)this.Pair);
            
            Chip.WriteRegister(8, 1);
            // The tuning words go to 0x434 under register-8 values 1 and 2. The shared mode byte
            // is written to 0x430 only after register 8 is set to 3.
            Chip.WriteRegister(baseAddress + 4, Vdr.tuningWord0.Data);

            Chip.WriteRegister(8, 2);
            Chip.WriteRegister(baseAddress + 4, Vdr.tuningWord1.Data);

            Chip.WriteRegister(8, 3);
            // BWMode is shifted past the input-mode bit: BWMode 2 with inputMode 1 gives 5.
            Chip.WriteRegister(baseAddress, (Vdr.BWMode.Data << 1) + Vdr.inputMode.Data);
        }
        /// <summary>
        /// Writes each analog-input setting to the same three addresses twice, once after register
        /// 8 is set to 1 and once after it is set to 2.
        /// </summary>
        public void WriteAin()
        {
            Chip.WriteRegister(9, (int)this.Pair); 

            Chip.WriteRegister(8, 1);
            Chip.WriteRegister(0x1910, ain.inputFS_0.Data);
            Chip.WriteRegister(0x1A4C, ain.bufferCtrl1_0.Data);
            Chip.WriteRegister(0x1A4D, ain.bufferCtrl2_0.Data);

            Chip.WriteRegister(8, 2);
            Chip.WriteRegister(0x1910, ain.inputFS_1.Data);
            Chip.WriteRegister(0x1A4C, ain.bufferCtrl1_1.Data);
            Chip.WriteRegister(0x1A4D, ain.bufferCtrl2_1.Data);
        }

        public void BindParameters()
        {
            // App mode and I-only share register 0x200 and are separated by the extra field
            // arguments.
            Controller.Add(0x108, Parameters.clockDivider);
            Controller.Add(0x110, Parameters.clockDelayMode);
            Controller.Add(0x11A, Parameters.clockThreshold, 3);
            Controller.Add(0x200, Parameters.chipAppMode, 0, 4);
            Controller.Add(0x200, Parameters.chipIOnly, 5, 1);
            Controller.Add(0x201, Parameters.chipDecimationRatio);

            // The JESD and DDC controls add their own fields to this same controller, so one
            // Commit writes them all.
            jesd.ApplyRegisters(Controller);
            ddc0.ApplyRegisters(Controller);
            ddc1.ApplyRegisters(Controller);

            // Any change to the input clock, divider or Fs recomputes every derived rate.
            // UpdateFrequencies itself sets Fs, so its guard stops that from recursing.
            Parameters.fs.DataChanged += (obj, evt) => { UpdateFrequencies(); };
            Parameters.clockDivider.DataChanged += (obj, evt) => { UpdateFrequencies(); };
            Parameters.clockInput.DataChanged += (obj, evt) => { UpdateFrequencies(); };
            // The ordering of ChipAppMode matters. DDC0 is powered down for Off or any mode beyond
            // DDC1, and DDC1 runs only in DDC01. I-only becomes true when any running DDC has
            // complex-to-real enabled.
            Parameters.chipAppMode.DataChanged += (obj, evt) => {
                var m = AppMode;                
                Parameters.fullBandwidth.Data = m == ChipAppMode.FullBandwidth;
                ddc0.Powerdown = (AppMode == ChipAppMode.Off || AppMode > ChipAppMode.DDC1);
                ddc1.Powerdown = (AppMode != ChipAppMode.DDC01);
                // Nsr and Vdr are touched only for chip ID 6684, where the NSR/VDR modes set their
                // enable flags.
                if (ChipId == 6684)
                {
                    Nsr.nsrEnabled.Data = AppMode == ChipAppMode.NSR;
                    Vdr.vdrEnabled.Data = AppMode == ChipAppMode.VDR;
                }
                Parameters.chipIOnly.Data = (!ddc0.Powerdown && ddc0.C2R) || (!ddc1.Powerdown && ddc1.C2R);
                jesd.AppModeChanged(m);
            };
            // Hooks the NSR decimate-by-2 flags into rate updates, because they affect the
            // decimation ratio when DDC0 is off.
            if (ChipId == 6684) 
            {
                AD6684ParametersUpdate();
            }
          
            // On I-Only changed
            ddc0.IOnlyChanged += () => { Parameters.chipIOnly.Data = ddc0.Powerdown || (!ddc0.MixerSelect && (ddc1.Powerdown || !ddc1.MixerSelect)); };
            ddc1.IOnlyChanged += () => { Parameters.chipIOnly.Data = ddc0.Powerdown || (!ddc0.MixerSelect && (ddc1.Powerdown || !ddc1.MixerSelect)); };
            ddc0.Parameters.C2rEnable.DataChanged += (obj, evt) => { Parameters.chipIOnly.Data = ((!ddc0.Powerdown && ddc0.C2R) || (!ddc1.Powerdown && ddc1.C2R)); };
            ddc1.Parameters.C2rEnable.DataChanged += (obj, evt) => { Parameters.chipIOnly.Data = ((!ddc0.Powerdown && ddc0.C2R) || (!ddc1.Powerdown && ddc1.C2R)); };
            // Changing a DDC's NCO frequency resets only that DDC.
            ddc0.Parameters.NcoFreq.DataChanged += (obj, evt) => { ddc0.Reset(); };
            ddc1.Parameters.NcoFreq.DataChanged += (obj, evt) => { ddc1.Reset(); };

            // Runs once so the derived rates are valid before any change event fires.
            UpdateFrequencies();
        }

        public void Read()
        {
            Controller.Read();
        }

        /// <summary>
        /// Disabled chips are skipped entirely. The pair is selected before the controller flushes,
        /// and the 100 ms pause follows every write.
        /// </summary>
        public void Commit()
        {
            if (Enabled)
            {
                Chip.WriteRegister(9, (int)this.Pair);
                Controller.Commit();
                Thread.Sleep(100);
            }
        }

        public void AD6684ParametersUpdate()
        {
            Nsr.decBy2_0.DataChanged += (obj, evt) => { UpdateFrequencies(); };
            Nsr.decBy2_1.DataChanged += (obj, evt) => { UpdateFrequencies(); };

        }

        /// <summary>
        /// Example: a 3 GHz input with divider 2 gives clk 1.5 GHz, fs2 750 MHz, fs4 375 MHz and
        /// fs8 187.5 MHz. The threshold becomes 1, since anything at or above 300 MHz gives 1 and
        /// lower clocks give 3. If DDC1 is off and DDC0 decimates by 4, fout is 375 MHz.
        /// </summary>
        public void UpdateFrequencies()
        {
            // Setting Fs and the other parameters below raises change events that call back here.
            // The flag makes those nested calls return at once, and the finally block clears it
            // even when an exception is thrown.
            if (updatingFrequencies)
                return;
            updatingFrequencies = true;

            try
            {
                var clk = ClockInput / ClockDivider;
                Fs = clk;
                Parameters.fs2.Data = clk / 2;
                Parameters.fs4.Data = clk / 4;
                Parameters.fs8.Data = clk / 8;
                Parameters.clockThreshold.Data = clk >= 300e6m ? 1 : 3;
                // With DDC0 off the ratio is 1, or 2 on chip 6684 when both NSR decimate-by-2
                // flags are 1. With only DDC0 running, its decimation is used. With both running,
                // the smaller decimation is used.
                if (ddc0.Powerdown)
                {
                    if (ChipId == 6684)
                    {
                        ChipDecimationRatio = (Nsr.decBy2_0.Data == 1 && Nsr.decBy2_1.Data == 1) ? 2 : 1;
                    }
                    else
                    {
                        ChipDecimationRatio = 1;
                    }
                }
                else if (ddc1.Powerdown)
                {
                    ChipDecimationRatio = ddc0.Decimation;
                }
                else
                {
                    ChipDecimationRatio = Math.Min(ddc0.Decimation, ddc1.Decimation);
                }
                Parameters.fout.Data = clk / ChipDecimationRatio;
                // The DDCs and the JESD link update only after fout and the ratio are final,
                // because they derive from them.
                ddc0.UpdateFrequency();
                ddc1.UpdateFrequency();
                jesd.Update(null);

                OnUpdate?.Invoke();
            }
            finally
            {
                updatingFrequencies = false;
            }
        }

        /// <summary>
        /// Re-entrancy guard for UpdateFrequencies.
        /// </summary>
        bool updatingFrequencies;

        /// <summary>
        /// Returns the cached flag and reads bit 0 of 0x11B again only when the cached value has
        /// timed out. The pair is selected first so the read reaches this pair.
        /// </summary>
        private bool ReadClockDetect()
        {
            if (Parameters.clockDetected.TimedOut(2))
            {
                Switch();
                Parameters.clockDetected.Data = ((Chip.ReadRegister(0x11b) & 0x01) == 0x01);
            }
            return Parameters.clockDetected.Data;
        }

        #region Widgets

        /// <summary>
        /// Sets the mode, then the DDC power states, I-only and full-bandwidth flags for three
        /// modes. Any other mode changes only the mode value.
        /// </summary>
        private void SetChipAppMode(ChipAppMode value)
        {
            Parameters.chipAppMode.Data = (int)value;
            switch (value)
            {
                case ChipAppMode.FullBandwidth:
                    ddc0.Powerdown = false;
                    ddc1.Powerdown = false;
                    Parameters.chipIOnly.Data = true;
                    Parameters.fullBandwidth.Data = true;
                    break;
                case ChipAppMode.DDC0:
                    ddc0.Powerdown = true;
                    ddc1.Powerdown = false;
                    Parameters.chipIOnly.Data = ddc0.C2R;
                    Parameters.fullBandwidth.Data = false;
                    break;
                case ChipAppMode.DDC01:
                    ddc0.Powerdown = true;
                    ddc1.Powerdown = true;
                    Parameters.chipIOnly.Data = ddc0.C2R || ddc1.C2R;
                    Parameters.fullBandwidth.Data = false;
                    break;
            }
        }

        #endregion
    }

    /// <summary>
    /// A top-level control gets a pair and its own register controller. An owned sub-control reuses
    /// its owner's chip and leaves Pair, PairName and Controller unset.
    /// </summary>
    public abstract class ControlBase
    {
        public IDeviceExChip Chip { get; protected set; }
        public IChipControl Owner { get; }
        public Pairing Pair { get; protected set; }
        public string PairName { get; private set; }

        public DeviceRegisterController Controller { get; private set; }

        public ControlBase(IDeviceExChip chip, Pairing pair)
        {
            Owner = null;
            Chip = chip;
            Pair = pair;
            PairName = pair.ToString();
            Controller = new DeviceRegisterController(Chip);
        }

        public ControlBase(IChipControl ctl)
        {
            Owner = ctl;
            Chip = ctl.Chip;
        }

        /// <summary>
        /// Writes this control's pair to register 9 so the registers that follow address this pair.
        /// </summary>
        protected void Switch()
        {
            Chip.WriteRegister(9, (int)Pair);
        }

        /// <summary>
        /// Uses the bare name as both label and key, so it is shared by all pairs.
        /// </summary>
        public VirtualParameterEx<T> CreateGlobalParam<T>(string name, T def)
        where T : IEquatable<T>, IComparable<T>
        {
            var vp = new VirtualParameterEx<T>(name, name, def, Widgets.TextBox);
            Chip.PrivateParameters.Add(vp);
            return vp;
        }

        /// <summary>
        /// Pair-specific: with pair name "P1", "Fs" is labelled "Fs (P1)" and keyed "P1-Fs", so
        /// both pairs can add the same name.
        /// </summary>
        public VirtualParameterEx<T> CreateParam<T>(string name, T def)
            where T : IEquatable<T>, IComparable<T>
        {
            var vp = new VirtualParameterEx<T>(name + " (" + PairName + ")", PairName + "-" + name, def, Widgets.TextBox);
            Chip.PrivateParameters.Add(vp);
            return vp;
        }

        /// <summary>
        /// Parameters come in max-then-min order but go to the constructor as min then max.
        /// </summary>
        public VirtualParameterEx<T> CreateParamRange<T>(string name, T def, T max, T min, T inc) 
        where T : IEquatable<T>, IComparable<T>
        {
            var vp = new VirtualParameterEx<T>(name + " (" + PairName + ")", PairName + "-" + name, def, min, max, inc, Widgets.TextBox);
            Chip.PrivateParameters.Add(vp);
            return vp;
        }

        /// <summary>
        /// The dropdown label is the bare name, and only the key carries the pair prefix.
        /// </summary>
        public VirtualParameterEx<T> CreateParamEnum<T>(string name, T def, params EnumerationElement<T>[] options)
        where T : IEquatable<T>, IComparable<T>
        {
            var vp = new VirtualParameterEx<T>(name ?? "", PairName + "-" + name, def, options, Widgets.DropDown);
            Chip.PrivateParameters.Add(vp);
            return vp;
        }

        /// <summary>
        /// The new parameter is linked to bindParam through a converter. fwd maps the source value
        /// into the new parameter's type, and rev maps an edited value back.
        /// </summary>
        public VirtualParameterEx<TT> CreateBindParam<TT, ST>(string name, TT def, IDeviceParameter<ST> bindParam, Func<ST, TT> fwd, Func<TT, ST> rev)
        where TT : IEquatable<TT>, IComparable<TT>
        where ST : IEquatable<ST>, IComparable<ST>
        {
            var ddd = new VirtualParameterEx<TT>(name + " (" + PairName + ")", PairName + "-" + name, def, Widgets.TextBox);
            Chip.PrivateParameters.Add(ddd);
            Chip.PrivateParameterBindings.CreateBinding(
                bindParam, ddd, new ActionConverter(
                    (src, tgt) => { tgt.SetFirst(fwd(src.GetFirst<ST>())); },
                    (src, tgt) => { tgt.SetFirst(rev(src.GetFirst<TT>())); })
                );
            return ddd;
        }

        /// <summary>
        /// Same binding as CreateBindParam, but the new parameter is a pair-keyed dropdown limited
        /// to the given options.
        /// </summary>
        public VirtualParameterEx<TT> CreateBindParamEnum<TT, ST>(string name, TT def, IDeviceParameter<ST> bindParam, Func<ST, TT> fwd, Func<TT, ST> rev, params EnumerationElement<TT>[] options)
        where TT : IEquatable<TT>, IComparable<TT>
        where ST : IEquatable<ST>, IComparable<ST>
        {
            var ddd = new VirtualParameterEx<TT>(name ?? "", PairName + "-" + name, def, options, Widgets.DropDown);
            Chip.PrivateParameters.Add(ddd);
            Chip.PrivateParameterBindings.CreateBinding(
                bindParam, ddd, new ActionConverter(
                    (src, tgt) => { tgt.SetFirst(fwd(src.GetFirst<ST>())); },
                    (src, tgt) => { tgt.SetFirst(rev(src.GetFirst<TT>())); })
                );
            return ddd;
        }

    }
}
