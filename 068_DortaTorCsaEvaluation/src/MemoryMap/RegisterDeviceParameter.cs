using System;
using System.Numerics;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.MemoryMap
{
    /// <summary>
    /// Represents a device parameter that is bound to a register instance.
    /// </summary>
    public class RegisterDeviceParameter : DeviceParameterBase<BigInteger>, IHexParameter
    {
        private readonly IRegister register;
        private readonly VirtualRangeValidator<BigInteger> validator;

        /// <summary>
        /// Initializes a new instance of the <see cref="RegisterDeviceParameter"/> class.
        /// </summary>
        /// <param name="register">The register.</param>
        public RegisterDeviceParameter(IRegister register)
            : base("Register" + register.Name + "DeviceParameter", Guid.NewGuid().ToString())
        {
            ExceptionHelpers.AssertParameterNotNull(register, nameof(register));
            // Valid values are 0 to 2^width - 1; for example, width 8 gives 0..255. Math.Pow
            // computes in double before the cast to BigInteger.
            this.validator = new VirtualRangeValidator<BigInteger>(BigInteger.Zero, (BigInteger)Math.Pow(2, register.Width) - 1, BigInteger.One);

            this.register = register;
            // This handler keeps the parameter reachable from the register until Dispose removes
            // it.
            this.register.DataChanged += this.RegisterOnDataChanged;
        }

        /// <summary>
        /// Gets a value indicating whether the device parameter is read-only.
        /// </summary>
        /// <value>True, if the value is not editable.</value>
        public override bool IsReadOnly => false;

        /// <summary>
        /// Gets a value indicating whether the cached copy of the parameter
        /// is different from its counterpart in the evaluation device.
        /// </summary>
        /// <value>True, if the parameter data was not yet transferred.</value>
        public override bool IsDirty => this.register.GetData(DeviceDataLevel.SoftwareData) != this.register.GetData(DeviceDataLevel.Cache);

        /// <summary>
        /// Gets the range validator for this parameter.
        /// </summary>
        /// <value>The validator.</value>
        public override IValidator<BigInteger> Validator => this.validator;

        /// <summary>
        /// Gets the parameter bit field format to use.
        /// </summary>
        /// <value>The bit field format.</value>
        public int HexParameterBitsWidth => this.register.Width;

        /// <summary>
        /// Gets the data.
        /// </summary>
        /// <param name="level">The level.</param>
        /// <returns>The data.</returns>
        public override BigInteger GetData(DeviceDataLevel level) => this.register.GetData(level);

        /// <summary>
        /// Performs the set data operation.
        /// </summary>
        /// <param name="level">Specifies the level of parameter whose data is going to be modified.</param>
        /// <param name="data">The data.</param>
        protected override void DoSetData(DeviceDataLevel level, BigInteger data)
        {
            // BitOperation.None makes SetData write the software level only and record None as the
            // last operation.
            this.register.SetData(BitOperation.None, data);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribes only when disposing, which pairs with the subscription made in the
                // constructor.
                this.register.DataChanged -= this.RegisterOnDataChanged;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Handles the register's DataChanged event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="DeviceDataChangedEventArgs"/> instance containing the event data.</param>
        private void RegisterOnDataChanged(object sender, DeviceDataChangedEventArgs args)
        {
            // Register events are forwarded with the same event arguments to this parameter's
            // listeners.
            this.OnDataChanged(args);
        }
    }
}
