using DortaTor.Csa;
using DortaTor.Csa.Transactions;

namespace Hardware.IIOSupport.Protocol
{
    /// <summary>
    /// Base class for handler implementations that interact with an IIO device's registers.
    /// </summary>
    public abstract class RegisterHandlerBase : IIOHandlerBase
    {
        /// <summary>
        /// The IIO device object.
        /// </summary>
        [TransactionProperties]
        public InfoClasses.IIODevice Device { get; set; }

        /// <summary>
        /// The name of the IIO device.  This is used to retrieve the IIO device object.
        /// </summary>
        [TransactionProperties]
        public string DeviceName { get; set; }

        /// <summary>
        /// The address of the device register to access.
        /// </summary>
        [TransactionProperties]
        public uint RegisterAddress { get; set; }

        /// <summary>
        /// Validate the handler before beginning its operation.
        /// </summary>
        protected override void OnLocked()
        {
            base.OnLocked();

            // An explicitly assigned Device takes precedence, so DeviceName is only required and
            // looked up when Device is unset.
            if (Device == null)
            {
                DeviceName.AssertNotNullOrEmpty(nameof(DeviceName));
                Device = GetDevice(DeviceName);
            }

            // GetDevice may find nothing for the name, so the device is checked again after the
            // lookup.
            Device.AssertNotNull(nameof(Device));
            RegisterAddress.AssertNotNull(nameof(RegisterAddress));

            // Every other operation on the context is stopped after validation passes and before
            // this handler touches a register.
            ActiveContext.StopAllOperations();
        }
    }
}
