using DortaTor.Csa.Evaluation.Device.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Parameters.Converters;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.ThreadSafe;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace DortaTor.Csa.Evaluation.Chips
{
	/// <summary>
	/// GPIO port with 1..n pins with parameters defining the GPIO port.
	/// </summary>
	/// <seealso cref="DeviceParameterBase{System.Numerics.BigInteger}" />
	/// <seealso cref="IGpioPort" />
	/// <seealso cref="IDeviceParameterManagement" />
	/// <created>2017-11-16</created>
	/// <changed>2019-04-09</changed>
	public class GpioPort : DeviceParameterBase<BigInteger>, IGpioPort, ICloneable, IDeviceParameterManagement
	{
		/// <summary>
		/// Port-wide values are not checked; direction rules are enforced per pin by each pin's
		/// direction validator.
		/// </summary>
		private static readonly IValidator<BigInteger> DefaultValidator = new EmptyValidator<BigInteger>();
		private BigInteger outputMask;
		private BigInteger inputMask;
		private DeviceParameterCollection deviceParameters = new DeviceParameterCollection();
		private Pin[] portPins;
		private List<PinMapping> mappings = new List<PinMapping>();
		private List<IGpioPort> mappedSourcePorts = new List<IGpioPort>();
		private DeviceParameterBindingCollection pinBindings;
		private BindingsManager bindingsManager;

		/// <summary>
		/// Initializes a new instance of the <see cref="GpioPort" /> class.
		/// </summary>
		/// <param name="parent">The GPIO port's parent device.</param>
		/// <param name="index">The GPIO port index in its parent device.</param>
		/// <param name="name">The GPIO port name.</param>
		/// <param name="uniqueId">The GPIO port unique identifier.</param>
		/// <param name="width">The amount of GPIO pins the device has.</param>
		/// <param name="inputMask">The input mask from previous GPIO port's.</param>
		/// <param name="outputMask">The output mask from next GPIO port's.</param>
		/// <created>2017-11-13</created>
		/// <changed>2017-11-21</changed>
		public GpioPort(IDevice parent, int index, string name, string uniqueId, int width, BigInteger inputMask, BigInteger outputMask)
			: base(name, uniqueId.ToLowerInvariant().Replace(' ', '-'), Widgets.Gpio)
		{
			parent.AssertNotNull(nameof(parent));
			Parent = parent;
			pinBindings = new DeviceParameterBindingCollection(Parent);
            // The manager wraps the current binding collection; ClearPinBindings must hand it the
            // new collection when that is replaced.
            bindingsManager = new BindingsManager(pinBindings);

            // Pins are named "GPIO 0" through "GPIO width-1"; their parameters get these names in
            // their ids.
            portPins = Enumerable.Range(0, width).Select(i => 
				new Pin()
				{
					Name = string.Format("GPIO {0}", i)
				}).ToArray();

            Index = index;
            this.BuildGpioPort(inputMask, outputMask);

        }

		/// <summary>
		/// Initializes a new instance of the <see cref="GpioPort"/> class.
		/// </summary>
		/// <param name="parent">The GPIO port's parent device.</param>
		/// <param name="index">The GPIO port index in its parent device.</param>
		/// <param name="name">The GPIO port name.</param>
		/// <param name="uniqueId">The GPIO port unique identifier.</param>
		/// <param name="width">The amount of GPIO pins the device has.</param>
		/// <created>2017-11-13</created>
		/// <changed>2017-11-21</changed>
		public GpioPort(IDevice parent, int index, string name, string uniqueId, int width)
			: this(parent, index, name, uniqueId, width, 0, 0)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="GpioPort"/> class.
		/// </summary>
		/// <param name="parent">The GPIO port's parent device.</param>
		/// <param name="index">The GPIO port index in its parent device.</param>
		/// <param name="name">The GPIO port name.</param>
		/// <param name="uniqueId">The GPIO port unique identifier.</param>
		/// <param name="inputMask">The input mask from previous GPIO port's.</param>
		/// <param name="outputMask">The output mask from next GPIO port's.</param>
		/// <param name="pinNames">The GPIO pins names.</param>
		/// <created>2017-11-13</created>
		/// <changed>2017-11-21</changed>
		public GpioPort(IDevice parent, int index, string name, string uniqueId, BigInteger inputMask, BigInteger outputMask, params string[] pinNames)
			: base(name, uniqueId.ToLowerInvariant().Replace(' ', '-'), Widgets.Gpio)
		{
			parent.AssertNotNull(nameof(parent));
			Parent = parent;
			pinBindings = new DeviceParameterBindingCollection(Parent);
			this.bindingsManager = new BindingsManager(pinBindings);
			
            portPins = pinNames.Select(n => new Pin()
			{
				Name = n
			}).ToArray();

			Index = index;

			this.BuildGpioPort(inputMask, outputMask);

		}

		/// <summary>
		/// Initializes a new instance of the <see cref="GpioPort"/> class.
		/// </summary>
		/// <param name="parent">The GPIO port's parent device.</param>
		/// <param name="index">The GPIO port index in its parent device.</param>
		/// <param name="name">The GPIO port name.</param>
		/// <param name="uniqueId">The GPIO port unique identifier.</param>
		/// <param name="pinNames">The GPIO pins names.</param>
		/// <created>2017-11-13</created>
		/// <changed>2017-11-21</changed>
		public GpioPort(IDevice parent, int index, string name, string uniqueId, params string[] pinNames)
			: this(parent, index, name, uniqueId, 0, 0, pinNames)
		{
		}

		/// <summary>
		/// Represents a GPIO Port pin.
		/// </summary>
		/// <created>2017-11-17</created>
		/// <changed>2017-11-17</changed>
		private class Pin
		{
			public string Name
			{
				get; set;
			}

			public GpioParameter State
			{
				get; set;
			}

			public GpioParameter Direction
			{
				get; set;
			}
		}

		/// <summary>
		/// Defines a pin mapping object
		/// </summary>
		/// <created>2018-12-10</created>
		private class PinMapping
		{
            public IGpioPort SourcePort { get; set; }

            public IEnumerable<GpioParameter> Sources { get; set; }

			public IEnumerable<GpioParameter> Targets
			{
				get; set;
			}
		}

		/// <summary>
		/// Gets the parameter validator.
		/// </summary>
		/// <value>The validator.</value>
		/// <created>2017-11-21</created>
		/// <changed>2017-11-21</changed>
		public override IValidator<BigInteger> Validator
		{
			get { return DefaultValidator; }
		}

		/// <summary>
		/// Gets a value indicating whether this instance is read only.
		/// </summary>
		/// <created>2017-11-21</created>
		/// <changed>2017-11-21</changed>
		public override bool IsReadOnly
		{
			get { return false; }
		}

		/// <summary>
		/// Gets a value indicating whether this data is dirty (has not been written to server).
		/// </summary>
		/// <created>2017-11-21</created>
		/// <changed>2017-11-21</changed>
		public override bool IsDirty
		{
			// The port counts as dirty as soon as any pin direction or state parameter is.
			get { return this.PortParameters.Any(p => p.IsDirty); }
		}

		/// <summary>
		/// Gets the index of the GPIO port in its parent.
		/// </summary>
		/// <created>2017-11-13</created>
		/// <changed>2017-11-21</changed>
		public int Index
		{
			get;
		}

		/// <summary>
		/// Gets the width of the port in number of pins.
		/// </summary>
		/// <created>2017-11-13</created>
		/// <changed>2017-11-21</changed>
		public int Width
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets the parent device.
		/// </summary>
		/// <created>2017-11-13</created>
		/// <changed>2017-11-21</changed>
		public IDevice Parent
		{
			get;
		}

		/// <summary>
		/// Gets or sets a value indicating whether this GPIO port is a passthrough.
		/// </summary>
		/// <created>2017-11-21</created>
		/// <changed>2017-11-21</changed>
		public bool IsPassthrough
		{
			get; set;
		}

		/// <summary>
		/// Gets all parameters controlling the GPIO port.
		/// </summary>
		/// <created>2017-11-21</created>
		/// <changed>2017-11-21</changed>
		public IDeviceParameterCollection PortParameters
		{
			get
			{
				// Callers get a read-only wrapper, so parameters can only be added by
				// BuildGpioPort.
				return new ReadOnlyDeviceParameterCollection(this.deviceParameters);
			}
		}

		/// <summary>
		/// Gets an IEnumerable of output pin parameters.
		/// </summary>
		/// <created>2017-11-21</created>
		/// <changed>2017-11-21</changed>
		public IEnumerable<IDeviceParameter<bool>> OutputPins
		{
			get
			{
				this.AccessControl.AssertAccess(AccessLevel.Read);
				lock (this.AccessControl)
				{
					return
					this.portPins.Where(p => p.Direction.Data == true).Select(p => p.State).ToList();
				}
			}
		}

		/// <summary>
		/// Gets an IEnumerable of input pin parameters.
		/// </summary>
		/// <created>2017-11-21</created>
		/// <changed>2017-11-21</changed>
		public IEnumerable<IDeviceParameter<bool>> InputPins
		{
			get
			{
				this.AccessControl.AssertAccess(AccessLevel.Read);
				lock (this.AccessControl)
				{
					return this.portPins.Where(p => p.Direction.Data == false).Select(p => p.State).ToList();
				}
			}
		}

		/// <summary>
		/// Gets the mapped source ports.
		/// </summary>
		/// <created>2018-12-11</created>
		/// <changed>2018-12-11</changed>
		public IEnumerable<IGpioPort> MappedSourcePorts
		{
			get
			{
				return mappedSourcePorts.AsReadOnly();
			}
		}

		/// <summary>
		/// Gets the mapped source port roots (i.e., the first source port in the chain).
		/// </summary>
		/// <created>2019-01-22</created>
		/// <changed>2019-01-22</changed>
		public IEnumerable<IGpioPort> MappedSourcePortRoots
		{
			get
			{
				// The walk is lazy and runs again on every enumeration, so it reflects the
				// attachment state at that time.
				return GetSourcePortRoots(this);
			}
		}

		/// <summary>
		/// Gets the direction.
		/// </summary>
		/// <created>2017-11-21</created>
		/// <changed>2017-11-21</changed>
		public BigInteger Direction
		{
			get
			{
				// Bit i is set when pin i is an output; pin 0 is the least significant bit.
				BigInteger direction = 0;

				for (int i = 0; i < Width; i++)
				{
					if (portPins[i] != null)
					{
						// For example, with outputs on pins 0 and 2 this gives 0b101 = 5.
						direction |= portPins[i].Direction.Data ? BigInteger.One << i : 0;
					}
					else
					{
						direction |= (~(outputMask | (BigInteger.One << Width)) & (BigInteger.One << i));
					}
				}

				return direction;
			}

			set
			{
				for (int i = 0; i < Width; i++)
				{
					if (portPins[i] != null)
					{
						// Bits at or above Width are ignored.
						portPins[i].Direction.Data = ((value & (BigInteger.One << i)) != 0) ? true : false;
					}
				}
			}
		}

		/// <summary>
		/// Gets the bindings manager.
		/// </summary>
		/// <created>2017-11-17</created>
		/// <changed>2017-11-17</changed>
		IBindingsManager IDeviceParameterManagement.BindingsManager
		{
			get
			{
				return this.bindingsManager;
			}
		}

		/// <summary>
		/// Performs data validation and creates the pin bindings for the specified pin mappings between this port and the source port.
		/// </summary>
		/// <param name="source">The source.</param>
		/// <param name="sourcePinName">Name of the source pin.</param>
		/// <param name="targetPinName">Name of the target pin.</param>
		/// <created>2017-11-16</created>
		/// <changed>2019-01-22</changed>
		public void CheckAndCreatePinBindings(IGpioPort source, string sourcePinName, string targetPinName)
		{
			source.AssertNotNull(nameof(source));

			// Passthrough flags are read now; changing them later does not affect bindings already
			// made.
			var directionConverter = new GpioDirectionConverter(source.IsPassthrough, this.IsPassthrough);

			//set bindings from the source port to the target device
			var targetPin = this.portPins.FirstOrDefault(p => p.Name.EqualsOrdinal(targetPinName, true));
            if (targetPin == null)
            {
                return;
            }

            //"this" mapping
            var mapping = new PinMapping()
			{
                SourcePort = source,
                Sources = source.PortParameters.
				OfType<GpioParameter>().Where(p => p.Name.StartsWithOrdinal(sourcePinName, true)).ToList(),
				Targets = new List<GpioParameter>()
				{
					targetPin.State, targetPin.Direction
				}
			};

			//ensure that mapping is defined
			if (!mapping.Sources.Any())
			{
				// Nothing is recorded when the source has no matching parameters.
				return;
			}

			//bind the direction parameter
			var directionParameter = mapping.Sources.FirstOrDefault(p => p.UniqueId.Contains("direction", true));
			if (directionParameter != null)
			{
				pinBindings.CreateBinding(directionParameter, targetPin.Direction, directionConverter, source.Parent, this.Parent);
			}

			//bind the pin state parameter
			var stateParameter = mapping.Sources.FirstOrDefault(p => p.UniqueId.Contains("data", true));
			if (stateParameter != null)
			{
				// Pin state is copied without inversion; only direction changes meaning across the
				// link.
				pinBindings.CreateBinding(stateParameter, targetPin.State, new BoolToBoolConverter(), source.Parent, this.Parent);
			}

			this.mappings.Add(mapping);
			// A source is listed once even when several of its pins are mapped.
			if (!this.mappedSourcePorts.Contains(source))
			{
				this.mappedSourcePorts.Add(source);
			}

			// Refreshing after each call pushes the new bindings' values straight away.
			this.pinBindings.RefreshBindings();
		}

		/// <summary>
		/// Clears the pin bindings.
		/// </summary>
		/// <created>2017-11-16</created>
		/// <changed>2018-12-10</changed>
		public void ClearPinBindings()
		{
            // The old collection is disposed before a fresh one replaces it, so its bindings stop
            // forwarding values.
            this.pinBindings.Dispose();
			this.pinBindings = new DeviceParameterBindingCollection(this.Parent);
			this.bindingsManager.UpdateBindings(pinBindings);
            this.mappedSourcePorts.Clear();
            this.mappings.Clear();   
		}

		/// <summary>
		/// Enables the bindings for this GPIO port.
		/// </summary>
		/// <created>2017-11-15</created>
		/// <changed>2017-11-21</changed>
		public void EnableBindings()
		{
			this.bindingsManager.EnableBindings();
		}

		/// <summary>
		/// Disables the bindings for this GPIO port.
		/// </summary>
		/// <created>2017-11-15</created>
		/// <changed>2017-11-21</changed>
		public void DisableBindings()
		{
			this.bindingsManager.DisableBindings();
		}

		/// <summary>
		/// Clones this instance.
		/// </summary>
		/// <returns>A new GpioPort cloned from this instance.</returns>
		/// <created>2017-11-16</created>
		/// <changed>2017-11-17</changed>
		public object Clone()
		{
			// The clone gets new, unbound parameters with the same pin names and masks; bindings,
			// mappings and the Direction value set on this port are not copied.
			return new GpioPort(this.Parent, this.Index, this.Name, this.UniqueId, this.inputMask, this.outputMask, this.portPins.Select(p => p.Name).ToArray());
		}

		/// <summary>
		/// Syncs specific parameters in this GPIO port.
		/// </summary>
		/// <param name="pinsToSync">The parameters to sync.</param>
		/// <created>2017-11-16</created>
		/// <changed>2018-12-10</changed>
		public void Sync(IEnumerable<IDeviceParameter> pinsToSync)
		{
			//find associated pin
			var pin = pinsToSync.Select(p => this.portPins.FirstOrDefault(p2 => p2.State == p || p2.Direction == p)).Distinct().ToList();
			// Passing a state or direction parameter of another port throws; no pin is synced in
			// that case.
			if (pin.Any(p => p == null))
			{
				throw new ArgumentException("Some pins supplied don't belong to this port and cannot be synced", nameof(pinsToSync));
			}


			foreach (var p in pin)
			{
				p.State.Sync();
				p.Direction.Sync();

				// Syncing goes on to the source ports mapped to this pin; a port mapped to itself
				// is skipped so it does not call itself again.
				this.mappings.Where(m => m.Targets.Contains(p.State) && m.SourcePort != this).ForEach(m => m.SourcePort.Sync(m.Sources), null);
			}
		}

		/// <summary>
		/// Restores the parameter defaults.
		/// </summary>
		/// <created>2017-11-15</created>
		/// <changed>2017-11-21</changed>
		void IDeviceParameterManagement.RestoreParameterDefaults()
		{
			((IDeviceParameterManagement)this).RestoreParameterDefaults(p => true);
		}

		/// <summary>
		/// Restores the parameter defaults that pass the given filter.
		/// </summary>
		/// <param name="filter">The filter.</param>
		/// <created>2017-11-17</created>
		/// <changed>2017-11-21</changed>
		void IDeviceParameterManagement.RestoreParameterDefaults(Func<IDeviceParameter, bool> filter)
		{
			// Bindings are suspended while defaults are restored, so the reset values are not
			// passed on to linked ports.
			using (var unused = this.bindingsManager.SuspendBindings())
			{
				this.PortParameters.Where(filter).ForEach(p => p.SetToDefault());
			}
		}

		/// <summary>
		/// Gets the data from this parameter.
		/// </summary>
		/// <param name="level">The level of data to get.</param>
		/// <returns>The data on this parameter.</returns>
		/// <created>2017-11-17</created>
		/// <changed>2017-11-17</changed>
		public override BigInteger GetData(DeviceDataLevel level)
		{
			this.AccessControl.AssertAccess(AccessLevel.Read);
			BigInteger value = 0;
			lock (this.AccessControl)
			{
				for (int i = 0; i < Width; i++)
				{
					if (portPins[i] != null)
					{
						// Each pin state makes one bit of the value, so states true on pins 1 and
						// 3 give 0b1010 = 10.
						value |= (portPins[i].State.GetData(level)) ? BigInteger.One << i : 0;
					}
				}
			}

			return value;
		}

		/// <summary>
		/// Does the set data action.
		/// </summary>
		/// <param name="level">The level.</param>
		/// <param name="data">The data.</param>
		/// <created>2017-11-17</created>
		/// <changed>2017-11-17</changed>
		protected override void DoSetData(DeviceDataLevel level, BigInteger data)
		{
			this.AccessControl.AssertAccess(AccessLevel.Write);
			lock (this.AccessControl)
			{
				for (int i = 0; i < Width; i++)
				{
					if (portPins[i] != null)
					{
						// Bits at or above Width are ignored, so a wide value only sets the pins
						// that exist.
						portPins[i].State.SetData(level, (data & (BigInteger.One << i)) != 0 ? true : false);
					}
				}
			}
		}

		/// <summary>
		/// Gets the source port roots for the specified initial port.
		/// </summary>
		/// <param name="initial">The initial port.</param>
		/// <returns>The source port roots.</returns>
		/// <created>2019-04-09</created>
		/// <changed>2019-04-09</changed>
		private static IEnumerable<IGpioPort> GetSourcePortRoots(IGpioPort initial)
		{
			//need to check that the parent is still attached and that the port isn't mapped in a terminal fashion
			var controllerComponent = initial.Parent as IControllerComponent;
			// A parent that is not a controller component counts as detached, so the search goes
			// on through its source ports.
			if (controllerComponent != null && controllerComponent.Controller.AttachmentState != Hardware.Enumerations.ControllerAttachmentState.Detached)
			{
				//A. the port is attached, so we should return it
				yield return initial;
			}
			else
			{
				//B. the port is not attached, keep digging down mapped source ports
				foreach (var mappedPort in initial.MappedSourcePorts)
				{
					// A source with no sources of its own ends the chain and counts as a root even
					// when detached.
					if (!mappedPort.MappedSourcePorts.Any())
					{
						yield return mappedPort;
					}
					else
					{
						// The recursion has no visited set, so a loop of mapped ports would never
						// end.
						foreach (var rootPort in GetSourcePortRoots(mappedPort))
						{
							yield return rootPort;
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds the GPIO port.
		/// </summary>
		/// <param name="inputMask">The input mask.</param>
		/// <param name="outputMask">The output mask.</param>
		/// <created>2017-11-21</created>
		/// <changed>2017-11-21</changed>
		private void BuildGpioPort(BigInteger inputMask, BigInteger outputMask)
		{
			// Width always equals the number of pins; the constructors set it only through this
			// method.
			Width = portPins.Length;
			this.outputMask = outputMask;
			this.inputMask = inputMask;
			for (int i = 0; i < Width; i++)
			{
				var pin = portPins[i];
				var pinUniqueId = pin.Name.ToLowerInvariant().Replace(' ', '-');
				var pinIndex = i;
				//build direction parameters
				pin.Direction = new GpioParameter((pin.Name + " Direction, " + this.Name).TrimEnd(new char[] { ',', ' ' }), pinUniqueId + "-direction-" + this.UniqueId, false, new ActionValidator<bool>(value => ValidateDirection(pinIndex, value)));
				deviceParameters.Add(pin.Direction);

				//build input/output parameters
				pin.State = new GpioParameter((portPins[i].Name + ", " + this.Name).TrimEnd(new char[] { ',', ' ' }), pinUniqueId + "-data-" + this.UniqueId, false);
				deviceParameters.Add(pin.State);
			}
		}

		/// <summary>
		/// Validates the direction.
		/// </summary>
		/// <param name="pinIndex">The index of the pin.</param>
		/// <param name="value">The value.</param>
		/// <returns>ValidationResult.</returns>
		/// <created>2017-02-07</created>
		/// <changed>2017-11-22</changed>
		private ValidationResult ValidateDirection(int pinIndex, bool value)
		{
			// The pin's own bit is checked, where true means output: a pin in the input mask may
			// not be an output, and a pin in the output mask may not be an input.
			var pinMask = BigInteger.One << pinIndex;
			if (value && (this.inputMask & pinMask) != 0)
			{
				return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.ValueInvalid, string.Format("GPIO Pin Direction does not adhere to input mask specification."));
			}

			// For example, outputMask 0b0110 refuses an input on pin 1 or pin 2.
			if (!value && (this.outputMask & pinMask) != 0)
			{
				return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.ValueInvalid, string.Format("GPIO Pin Direction does not adhere to output mask specification."));
			}

			return ValidationResult.Success;
		}
	}
}
