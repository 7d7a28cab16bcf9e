/*
 * Defines a controller board that exposes five settings as virtual parameters: clock source, DAC
 * transmit switch, a chip reset flag, a SYSREF divider and a SYSREF clock. The constructor
 * registers all five in InternalParameters. It hooks only the clock source and the DAC switch to
 * one handler, so a change to either of them runs the board's "WriteGPIO" sequence when that
 * sequence exists.
 */
using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;

namespace Board.AD9162
{
    public class AD9162SystemBoard : ControllerBoardBase
    {


        /// <summary>
        /// An enumeration with 0 for the ADF4355 and 1 for an external clock; it defaults to 0.
        /// </summary>
        VirtualParameter<int> clockControlParameter = new VirtualParameter<int>(
       "Clock Control",
       "clockControl",
        0,
          new VirtualEnumerationValidator<int>(new[] {new EnumerationElement<int>("ADF4355", 0),
                                                new EnumerationElement<int>("External Clock", 1)}),
        Widgets.ComboBox);

        /// <summary>
        /// Defaults to 1 (Tx On), so transmit stays on unless it is changed.
        /// </summary>
        VirtualParameter<int> dacSwitchParameter = new VirtualParameter<int>(
       "DAC Switch",
       "dacSwitch",
        1,
          new VirtualEnumerationValidator<int>(new[] {new EnumerationElement<int>("Tx Off", 0),
                                                new EnumerationElement<int>("Tx On", 1)}),
        Widgets.ComboBox);

        VirtualParameter<bool> ad916xResetParameter = new VirtualParameter<bool>(
       "AD916xReset",
       "AD916xReset",
        false,
        Widgets.CheckBox);

        /// <summary>
        /// Checked by a range validator built with 1, 1024 and 1; it defaults to 1.
        /// </summary>
        VirtualParameter<int> Sysref1Div = new VirtualParameter<int>(
      "SYSREF Divider",
      "Sysref1Div",
       1, new VirtualRangeValidator<int>(1,1024,1),
       Widgets.NumericUpDown);

        /// <summary>
        /// A decimal entered in a text box, defaulting to 1.25e9, with no validator attached.
        /// </summary>
        VirtualParameter<decimal> SysrefClk = new VirtualParameter<decimal>(
     "SYSREF Clock",
     "SysrefClk",
     1.25e+9m,
     Widgets.TextBox);


        public AD9162SystemBoard(IChipFactory chipFactory) : base(chipFactory)
        {
            InternalParameters.Add(clockControlParameter);
            InternalParameters.Add(dacSwitchParameter);
            InternalParameters.Add(ad916xResetParameter);

            clockControlParameter.DataChanged += GpioParameterDataChanged;
            dacSwitchParameter.DataChanged += GpioParameterDataChanged;
            InternalParameters.Add(Sysref1Div);
            InternalParameters.Add(SysrefClk);

        }

        /// <summary>
        /// Not tied to the GPIO handler, so changing it runs no sequence here.
        /// </summary>
        public bool AD916xChipReset
        {
            get
            {
                return this.ad916xResetParameter.Data;
            }
            set
            {
                this.ad916xResetParameter.Data = value;
            }
        }

        public int ClockControl
        {
            get { return this.clockControlParameter.Data; }
            set { this.clockControlParameter.Data = value; }
        }

        /// <summary>
        /// Has no setter, so callers of this property can only read the switch state.
        /// </summary>
        public int DacSwitch
        {
            get { return this.dacSwitchParameter.Data; }
        }


        /// <summary>
        /// Both subscribed parameters share this handler, and it ignores which one changed. If no
        /// "WriteGPIO" sequence is defined, the change is dropped without an error.
        /// </summary>
        private void GpioParameterDataChanged(object sender, DeviceDataChangedEventArgs e)
        {
            DeviceSequenceTransaction sequence;

            if (Sequences.TryGetSequence("WriteGPIO", out sequence))
                TransactionManager.ExecuteTransaction(sequence);
        }


    }
}
