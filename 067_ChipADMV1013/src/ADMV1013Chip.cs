/*
 * Models an evaluation chip. Its register parameters are looked up by name in the inherited
 * parameter collection. Three virtual parameters (quadrupler on/off, common-mode voltage and quad
 * filter band) are kept in step with registers through two-way bindings. The constructor gives the
 * base class an SPI register controller. InitializeParameters then lets the base build its
 * parameters, adds the virtual parameters and bindings, and refreshes them. Each binding pairs a
 * forward action, which writes the register from the virtual value, with a reverse action, which
 * writes the virtual value back from the register.
 */
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Parameters.Converters;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.PluginSupport;
using DortaTor.Csa.Transactions;
using Chip.ADMV1013;
using System;
using System.Numerics;

using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Validation;
using DortaTor.Csa.UI;
using static System.Math;
namespace Chip.ADMV1013
{
	public sealed class ADMV1013Chip : StandardMemoryChip
	{
		/// <summary>
		/// Obtained in the constructor and used by CreateChipParameters to create the three virtual
		/// parameters.
		/// </summary>
		private VirtualParameterSupport parameterSupport;
		/// <summary>
		/// The two pairs of slope and intercept give the linear maps from common-mode voltage to
		/// MIXER_VGATE: 23.89·V + 81 up to 1.8, and 23.75·V + 1.25 above it.
		/// </summary>
		private static readonly decimal Zeroto1p8V_Slope = 23.89m;
		private static readonly decimal OneP8to2p6V_Slope = 23.75m;
		private static readonly decimal Zeroto1p8V_Intercept = 81m;
		private static readonly decimal OneP8to2p6V_Intercept = 1.25m;
		/// <summary>
		/// These are the register windows the reverse conversion accepts. 81–124 covers the first
		/// map over 0 to 1.8, since 0 gives 81 and 1.8 gives 124.002, which rounds to 124. 44–63
		/// covers the second map, since 1.81 gives 44.2375, which rounds to 44, and 2.6 gives 63.
		/// The windows do not overlap.
		/// </summary>
		private static readonly decimal Zeroto1p8V_LowerRange = 81m;
		private static readonly decimal Zeroto1p8V_UpperRange = 124m;
		private static readonly decimal OneP8to2p6V_LowerRange = 44m;
		private static readonly decimal OneP8to2p6V_UpperRange = 63m;
		/// <summary>
		/// A voltage equal to this boundary still uses the first map.
		/// </summary>
		private static readonly decimal MixerVgate_Eqn1_UpperRange = 1.8m;

		private BindingSupport parameterBindingSupport;
		public ADMV1013Chip() : base(new AdrfSpiRegisterController())
		{
			this.parameterSupport = PluginSupport.GetParameterSupport(this);
			this.parameterBindingSupport = PluginSupport.GetBindingSupport(this);
		}

		/// <summary>
		/// The base must create the register parameters first, because the bindings look them up by
		/// name. The refresh at the end brings the bindings and values into step once everything
		/// exists.
		/// </summary>
		protected override void InitializeParameters()
		{
			base.InitializeParameters();
			this.CreateChipParameters();
			this.InternalParameterBindings.RefreshBindings();
		}



		private void CreateChipParameters()
		{
			this.parameterSupport.CreateBooleanParameter("QuadruplerOn", true);
			VirtualRangeValidator<decimal> commonModeVoltageValidator = new VirtualRangeValidator<decimal>(0, 2.6m, 0.01m);
			this.parameterSupport.CreateDecimalParameter("commonModeVoltage", 0, commonModeVoltageValidator, Widgets.Editbox);
			// The element values 0, 5, 10 and 15 are the numbers the binding below writes straight
			// into QUAD_FILTERS.
			VirtualEnumerationValidator<decimal> QuadFilterValidator = new VirtualEnumerationValidator<decimal>(new[] {
		   new EnumerationElement<decimal>("LO Frequency BW:8.62 GHz to 10.25 GHz", (0)),
		   new EnumerationElement<decimal>("LO Frequency BW:6.6 GHz to 9.2 GHz", 5),
		   new EnumerationElement<decimal>("LO Frequency BW:5.4 GHz to 8 GHz", 10),
		   new EnumerationElement<decimal>("LO Frequency BW:5.4 GHz to 7 GHz", 15)
		   });
			this.parameterSupport.CreateDecimalParameter("QuadFilter", 0, QuadFilterValidator, Widgets.ComboBox);


			// The quadrupler switch maps true to QUAD_PD = 0 and false to QUAD_PD = 7.
			this.InternalParameterBindings.CreateBinding(QUAD_PD, virtual_parameter_quadrupleron, new ActionConverter(
		(provider, consumer) =>
		{
			if (virtual_parameter_quadrupleron.Data) { QUAD_PD.Data = 0; }
			else { QUAD_PD.Data = 7; }
		},
		(provider, consumer) =>
		{
			BigInteger data = (BigInteger)QUAD_PD.Data;
			// Only 0 and 7 are recognised here. Any other QUAD_PD value leaves the switch
			// unchanged.
			if (data == 0) { virtual_parameter_quadrupleron.Data = true; }
			else if (data == 7) { virtual_parameter_quadrupleron.Data = false; }
		}));

			// For example, 1.0 gives 23.89 + 81 = 104.89, which rounds to 105. The value 2.0 gives
			// 47.5 + 1.25 = 48.75, which rounds to 49.
			this.InternalParameterBindings.CreateBinding(MIXER_VGATE, virtual_parameter_commonmodevoltage, new ActionConverter(
			  (provider, consumer) =>
			  {
				  decimal commonvolt = virtual_parameter_commonmodevoltage.Data;
				  if (commonvolt <= MixerVgate_Eqn1_UpperRange)
				  {
					  decimal registerHex = Zeroto1p8V_Slope * commonvolt + Zeroto1p8V_Intercept;
					  // Math.Round on a decimal rounds a midpoint to the even neighbour. Both maps
					  // stay within 44–124 over 0–2.6, so the byte cast does not wrap there.
					  MIXER_VGATE.Data = (byte)(Round(registerHex));
				  }
				  else
				  {
					  decimal registerHex = OneP8to2p6V_Slope * commonvolt + OneP8to2p6V_Intercept;
					  MIXER_VGATE.Data = (byte)(Round(registerHex));
				  }},
			  (provider, consumer) =>
			  {
				  decimal registerHex = MIXER_VGATE.Data;
				  // The inverse is not exact because of the rounding: 105 reads back as (105 − 81)
				  // / 23.89 ≈ 1.0046. A register value outside both windows leaves the voltage
				  // unchanged.
				  if (registerHex >= Zeroto1p8V_LowerRange && registerHex <= Zeroto1p8V_UpperRange)
				  {
					  virtual_parameter_commonmodevoltage.Data = ((registerHex - Zeroto1p8V_Intercept) / Zeroto1p8V_Slope);
				  }
				  else if (registerHex >= OneP8to2p6V_LowerRange && registerHex <= OneP8to2p6V_UpperRange)
				  {
					  virtual_parameter_commonmodevoltage.Data = ((registerHex - OneP8to2p6V_Intercept) / OneP8to2p6V_Slope);
				  }
			  }
		  ));



			this.InternalParameterBindings.CreateBinding(QUAD_FILTERS, virtual_parameter_quadfilter, new ActionConverter(
			(provider, consumer) =>
			{
				// The decimal is converted to int, which drops any fractional part. The
				// enumeration values are whole numbers.
				QUAD_FILTERS.Data = (int)(virtual_parameter_quadfilter.Data);

			},
			(provider, consumer) =>
			{
				// The register value is copied as is, whether or not it matches an enumeration
				// element.
				virtual_parameter_quadfilter.Data = QUAD_FILTERS.Data;
			}
		));
		}
		/// <summary>
		/// Each accessor looks up its parameter by the exact name string and casts it to the stated
		/// type. The name and type must match what the base class or the parameter support created.
		/// </summary>
		public IDeviceParameter<bool> TOO_FEW_ERRORS_MASK { get { return (IDeviceParameter<bool>)this.Parameters["TOO_FEW_ERRORS_MASK"]; } }
		public IDeviceParameter<bool> PARITY_ERROR_MASK { get { return (IDeviceParameter<bool>)this.Parameters["PARITY_ERROR_MASK"]; } }
		public IDeviceParameter<bool> DET_EN { get { return (IDeviceParameter<bool>)this.Parameters["DET_EN"]; } }
		public IDeviceParameter<bool> MIXER_IF_EN { get { return (IDeviceParameter<bool>)this.Parameters["MIXER_IF_EN"]; } }
		public IDeviceParameter<bool> BG_PD { get { return (IDeviceParameter<bool>)this.Parameters["BG_PD"]; } }
		public IDeviceParameter<byte> LOAMP_PH_ADJ_Q_FINE { get { return (IDeviceParameter<byte>)this.Parameters["LOAMP_PH_ADJ_Q_FINE"]; } }
		public IDeviceParameter<byte> MXER_OFF_ADJ_I_N { get { return (IDeviceParameter<byte>)this.Parameters["MXER_OFF_ADJ_I_N"]; } }
		public IDeviceParameter<byte> MXER_OFF_ADJ_I_P { get { return (IDeviceParameter<byte>)this.Parameters["MXER_OFF_ADJ_I_P"]; } }
		public IDeviceParameter<byte> MXER_OFF_ADJ_Q_N { get { return (IDeviceParameter<byte>)this.Parameters["MXER_OFF_ADJ_Q_N"]; } }
		public IDeviceParameter<byte> MXER_OFF_ADJ_Q_P { get { return (IDeviceParameter<byte>)this.Parameters["MXER_OFF_ADJ_Q_P"]; } }
		public IDeviceParameter<byte> REVISION { get { return (IDeviceParameter<byte>)this.Parameters["REVISION"]; } }
		public IDeviceParameter<byte> CHIP_ID { get { return (IDeviceParameter<byte>)this.Parameters["CHIP_ID"]; } }
		public IDeviceParameter<bool> SPI_SOFT_RESET { get { return (IDeviceParameter<bool>)this.Parameters["SPI_SOFT_RESET"]; } }
		public IDeviceParameter<bool> PARITY_EN { get { return (IDeviceParameter<bool>)this.Parameters["PARITY_EN"]; } }
		public IDeviceParameter<bool> ADDRESS_RANGE_ERROR { get { return (IDeviceParameter<bool>)this.Parameters["ADDRESS_RANGE_ERROR"]; } }
		public IDeviceParameter<bool> TOO_MANY_ERRORS { get { return (IDeviceParameter<bool>)this.Parameters["TOO_MANY_ERRORS"]; } }
		public IDeviceParameter<bool> TOO_FEW_ERRORS { get { return (IDeviceParameter<bool>)this.Parameters["TOO_FEW_ERRORS"]; } }
		public IDeviceParameter<bool> PARITY_ERROR { get { return (IDeviceParameter<bool>)this.Parameters["PARITY_ERROR"]; } }
		public IDeviceParameter<bool> ADDRESS_RANGE_ERROR_MASK { get { return (IDeviceParameter<bool>)this.Parameters["ADDRESS_RANGE_ERROR_MASK"]; } }
		public IDeviceParameter<bool> TOO_MANY_ERRORS_MASK { get { return (IDeviceParameter<bool>)this.Parameters["TOO_MANY_ERRORS_MASK"]; } }
		public IDeviceParameter<int> QUAD_PD { get { return (IDeviceParameter<int>)this.Parameters["QUAD_PD"]; } }
		public IDeviceParameter<bool> MIXER_PD { get { return (IDeviceParameter<bool>)this.Parameters["MIXER_PD"]; } }
		public IDeviceParameter<bool> VGA_PD { get { return (IDeviceParameter<bool>)this.Parameters["VGA_PD"]; } }
		public IDeviceParameter<byte> MIXER_VGATE { get { return (IDeviceParameter<byte>)this.Parameters["MIXER_VGATE"]; } }
		public IDeviceParameter<byte> LOAMP_PH_ADJ_I_FINE { get { return (IDeviceParameter<byte>)this.Parameters["LOAMP_PH_ADJ_I_FINE"]; } }
		public IDeviceParameter<int> QUAD_FILTERS { get { return (IDeviceParameter<int>)this.Parameters["QUAD_FILTERS"]; } }
		public IDeviceParameter<int> QUAD_SE_MODE { get { return (IDeviceParameter<int>)this.Parameters["QUAD_SE_MODE"]; } }
		public IDeviceParameter<BigInteger> VVA_TEMPERATURE_COMPENSATION { get { return (IDeviceParameter<BigInteger>)this.Parameters["VVA_TEMPERATURE_COMPENSATION"]; } }
		/// <summary>
		/// The virtual accessors use hyphenated names, which differ from the names passed to
		/// CreateBooleanParameter and CreateDecimalParameter.
		/// </summary>
		public IDeviceParameter<bool> virtual_parameter_quadrupleron { get { return (IDeviceParameter<bool>)this.Parameters["virtual-parameter-quadrupleron"]; } }
		public IDeviceParameter<decimal> virtual_parameter_commonmodevoltage { get { return (IDeviceParameter<decimal>)this.Parameters["virtual-parameter-commonmodevoltage"]; } }
		public IDeviceParameter<decimal> virtual_parameter_quadfilter { get { return (IDeviceParameter<decimal>)this.Parameters["virtual-parameter-quadfilter"]; } }
	}
}
