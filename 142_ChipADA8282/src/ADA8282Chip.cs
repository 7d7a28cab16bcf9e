/*
 * Exposes a memory-mapped chip's register fields as typed parameters and adds four integer gain
 * selectors. Each selector is shown as a combo box and kept in step with a byte register field.
 * The platform calls InitializeParameters, which creates the selectors and their bindings through
 * helpers obtained in the constructor, then refreshes the base class's internal bindings. Every
 * public property looks up its parameter by string key in the base Parameters collection on each
 * access and casts it, so the key and element type must match what that collection holds.
 */
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Validation;
using DortaTor.Csa;
using DortaTor.Csa.UI;
using DortaTor.Csa.Evaluation.Devices.Parameters.Converters;
using DortaTor.Csa.PluginSupport;

namespace Chip.ADA8282
{
	public sealed class ADA8282Chip : StandardMemoryChip
	{
		/// <summary>
		/// Both helpers are obtained for this chip instance in the constructor, and
		/// CreateParameters relies on them being set before it runs.
		/// </summary>
		private VirtualParameterSupport parameterSupport;
		private BindingSupport bindingSupport;
		
		/// <summary>
		/// Acquires the helpers once per instance, so every parameter and binding created later is
		/// registered against this chip.
		/// </summary>
		public ADA8282Chip()
		{
			parameterSupport = PluginSupport.GetParameterSupport(this);
			bindingSupport = PluginSupport.GetBindingSupport(this);
		}
		
		/// <summary>
		/// Creates the virtual parameters and bindings, then refreshes the base bindings so they
		/// also take in what was just created.
		/// </summary>
		protected override void InitializeParameters()
		{
			CreateParameters();
			// If this refresh ran before CreateParameters, the new gain bindings would not be part
			// of the refreshed set.
			base.InternalParameterBindings.RefreshBindings();
		}
		
		private void CreateParameters()
		{
			// Maps the display labels "-6", "0", "6" and "12" to the stored values 0 to 3. For
			// example, picking "6" stores 2. One validator instance is shared by all four
			// selectors.
			VirtualEnumerationValidator<int> validator_gain = new VirtualEnumerationValidator<int>(new EnumerationElement<int>[] {new EnumerationElement<int> ("-6", 0),new EnumerationElement<int> ("0", 1),new EnumerationElement<int> ("6", 2),new EnumerationElement<int> ("12", 3)});
			
			// Creates the selector for channel 0 with default 0, which the validator shows as
			// "-6". The next three calls repeat this for channels 1 to 3 with the same validator
			// and widget.
			parameterSupport.CreateIntegerParameter("PGA-dB-Gain0", 0, validator_gain, Widgets.Combobox);
			parameterSupport.CreateIntegerParameter("PGA-dB-Gain1", 0, validator_gain, Widgets.Combobox);
			parameterSupport.CreateIntegerParameter("PGA-dB-Gain2", 0, validator_gain, Widgets.Combobox);
			parameterSupport.CreateIntegerParameter("PGA-dB-Gain3", 0, validator_gain, Widgets.Combobox);
			
			// Links register field pga_gain0 to its selector. One lambda casts the selector's int
			// to byte and writes it into the register, and the other copies the register value
			// back into the selector. The enumeration values 0 to 3 fit in a byte, so selecting
			// "12" writes 3. Both properties are looked up here, so both parameters must already
			// exist under their keys when this line runs.
			bindingSupport.CreateBinding(pga_gain0, virtual_parameter_pga_db_gain0, new ActionConverter(
				(provider, consumer) => pga_gain0.Data = (byte)virtual_parameter_pga_db_gain0.Data,
				(provider, consumer) => virtual_parameter_pga_db_gain0.Data = pga_gain0.Data
            ));
			
			// Same two-way copy as channel 0, for pga_gain1 and its selector.
			bindingSupport.CreateBinding(pga_gain1, virtual_parameter_pga_db_gain1, new ActionConverter(
				(provider, consumer) => pga_gain1.Data = (byte)virtual_parameter_pga_db_gain1.Data,
				(provider, consumer) => virtual_parameter_pga_db_gain1.Data = pga_gain1.Data
            ));
			
			// Same two-way copy as channel 0, for pga_gain2 and its selector.
			bindingSupport.CreateBinding(pga_gain2, virtual_parameter_pga_db_gain2, new ActionConverter(
				(provider, consumer) => pga_gain2.Data = (byte)virtual_parameter_pga_db_gain2.Data,
				(provider, consumer) => virtual_parameter_pga_db_gain2.Data = pga_gain2.Data
            ));
			
			// Same two-way copy as channel 0, for pga_gain3 and its selector.
			bindingSupport.CreateBinding(pga_gain3, virtual_parameter_pga_db_gain3, new ActionConverter(
				(provider, consumer) => pga_gain3.Data = (byte)virtual_parameter_pga_db_gain3.Data,
				(provider, consumer) => virtual_parameter_pga_db_gain3.Data = pga_gain3.Data
            ));
		}
		
        /// <summary>
        /// Each property is evaluated on every access and does not cache the parameter. A parameter
        /// stored with a different element type than the one cast to fails at the cast.
        /// </summary>
        public IDeviceParameter<bool> gpio_write => (IDeviceParameter<bool>)base.Parameters["gpio_write"];
        public IDeviceParameter<bool> en_channel0 => (IDeviceParameter<bool>)base.Parameters["en_channel0"];
        public IDeviceParameter<byte> sparewr0 => (IDeviceParameter<byte>)base.Parameters["sparewr0"];
        public IDeviceParameter<bool> en_channel1 => (IDeviceParameter<bool>)base.Parameters["en_channel1"];
        public IDeviceParameter<bool> en_channel2 => (IDeviceParameter<bool>)base.Parameters["en_channel2"];
        public IDeviceParameter<bool> gpio_read => (IDeviceParameter<bool>)base.Parameters["gpio_read"];
        public IDeviceParameter<bool> en_channel3 => (IDeviceParameter<bool>)base.Parameters["en_channel3"];
        /// <summary>
        /// Some property names differ from their keys. This one reads the key "sparewr0.2", and the
        /// Unusedx46N properties read keys of the form "Unused.N", so lookups must use the dotted
        /// key.
        /// </summary>
        public IDeviceParameter<byte> sparewr0x462 => (IDeviceParameter<byte>)base.Parameters["sparewr0.2"];
        public IDeviceParameter<byte> Unusedx468 => (IDeviceParameter<byte>)base.Parameters["Unused.8"];
        public IDeviceParameter<bool> scan_test => (IDeviceParameter<bool>)base.Parameters["scan_test"];
        public IDeviceParameter<bool> en_bias_gen => (IDeviceParameter<bool>)base.Parameters["en_bias_gen"];
        public IDeviceParameter<byte> Unusedx4611 => (IDeviceParameter<byte>)base.Parameters["Unused.11"];
        public IDeviceParameter<byte> Unusedx469 => (IDeviceParameter<byte>)base.Parameters["Unused.9"];
        public IDeviceParameter<byte> test_mode => (IDeviceParameter<byte>)base.Parameters["test_mode"];
        public IDeviceParameter<byte> Unusedx4610 => (IDeviceParameter<byte>)base.Parameters["Unused.10"];
        public IDeviceParameter<bool> gpio_wr_mode => (IDeviceParameter<bool>)base.Parameters["gpio_wr_mode"];
        public IDeviceParameter<byte> intf_confa0 => (IDeviceParameter<byte>)base.Parameters["intf_confa0"];
        public IDeviceParameter<byte> lna_offset0 => (IDeviceParameter<byte>)base.Parameters["lna_offset0"];
        public IDeviceParameter<bool> lsbfirst0 => (IDeviceParameter<bool>)base.Parameters["lsbfirst0"];
        public IDeviceParameter<byte> Unusedx462 => (IDeviceParameter<byte>)base.Parameters["Unused.2"];
        public IDeviceParameter<byte> lna_offset1 => (IDeviceParameter<byte>)base.Parameters["lna_offset1"];
        public IDeviceParameter<byte> intf_confa1 => (IDeviceParameter<byte>)base.Parameters["intf_confa1"];
        public IDeviceParameter<bool> lsbfirst1 => (IDeviceParameter<bool>)base.Parameters["lsbfirst1"];
        public IDeviceParameter<byte> Unusedx463 => (IDeviceParameter<byte>)base.Parameters["Unused.3"];
        public IDeviceParameter<byte> intf_confa2 => (IDeviceParameter<byte>)base.Parameters["intf_confa2"];
        public IDeviceParameter<bool> soft_reset => (IDeviceParameter<bool>)base.Parameters["soft_reset"];
        public IDeviceParameter<byte> lna_offset2 => (IDeviceParameter<byte>)base.Parameters["lna_offset2"];
        public IDeviceParameter<byte> Unused => (IDeviceParameter<byte>)base.Parameters["Unused"];
        public IDeviceParameter<byte> Unusedx464 => (IDeviceParameter<byte>)base.Parameters["Unused.4"];
        public IDeviceParameter<byte> chip_idlow => (IDeviceParameter<byte>)base.Parameters["chip_idlow"];
        public IDeviceParameter<byte> lna_offset3 => (IDeviceParameter<byte>)base.Parameters["lna_offset3"];
        public IDeviceParameter<byte> chip_idhi => (IDeviceParameter<byte>)base.Parameters["chip_idhi"];
        public IDeviceParameter<byte> Unusedx465 => (IDeviceParameter<byte>)base.Parameters["Unused.5"];
        public IDeviceParameter<byte> revision => (IDeviceParameter<byte>)base.Parameters["revision"];
        public IDeviceParameter<byte> lna_bias_sel => (IDeviceParameter<byte>)base.Parameters["lna_bias_sel"];
        public IDeviceParameter<byte> pga_bias_sel => (IDeviceParameter<byte>)base.Parameters["pga_bias_sel"];
        public IDeviceParameter<byte> Unusedx466 => (IDeviceParameter<byte>)base.Parameters["Unused.6"];
        public IDeviceParameter<byte> pga_gain0 => (IDeviceParameter<byte>)base.Parameters["pga_gain0"];
        public IDeviceParameter<byte> pga_gain1 => (IDeviceParameter<byte>)base.Parameters["pga_gain1"];
        public IDeviceParameter<byte> pga_gain2 => (IDeviceParameter<byte>)base.Parameters["pga_gain2"];
        public IDeviceParameter<byte> pga_gain3 => (IDeviceParameter<byte>)base.Parameters["pga_gain3"];
        public IDeviceParameter<bool> standby0 => (IDeviceParameter<bool>)base.Parameters["standby0"];
        public IDeviceParameter<bool> standby1 => (IDeviceParameter<bool>)base.Parameters["standby1"];
        public IDeviceParameter<bool> standby2 => (IDeviceParameter<bool>)base.Parameters["standby2"];
        public IDeviceParameter<bool> standby3 => (IDeviceParameter<bool>)base.Parameters["standby3"];
        public IDeviceParameter<byte> Unusedx467 => (IDeviceParameter<byte>)base.Parameters["Unused.7"];
        /// <summary>
        /// These four int-typed properties are the selectors bound in CreateParameters. Their keys
        /// must resolve in Parameters once the selectors have been created.
        /// </summary>
        public IDeviceParameter<int> virtual_parameter_pga_db_gain0 => (IDeviceParameter<int>)base.Parameters["virtual-parameter-pga-db-gain0"];
        public IDeviceParameter<int> virtual_parameter_pga_db_gain1 => (IDeviceParameter<int>)base.Parameters["virtual-parameter-pga-db-gain1"];
        public IDeviceParameter<int> virtual_parameter_pga_db_gain2 => (IDeviceParameter<int>)base.Parameters["virtual-parameter-pga-db-gain2"];
        public IDeviceParameter<int> virtual_parameter_pga_db_gain3 => (IDeviceParameter<int>)base.Parameters["virtual-parameter-pga-db-gain3"];
	}
}
