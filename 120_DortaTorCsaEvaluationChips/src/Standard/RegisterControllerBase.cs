using System;
using System.Numerics;
using System.Xml.Linq;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.Chips.Standard
{
    /// <summary>
    /// Base for register controllers: exposes access state, lazily opens a validation provider, and
    /// declares the bus-specific command encoders and read decoder.
    /// </summary>
    public abstract class RegisterControllerBase : IRegisterController, IXElementSerializable
    {
        private DeviceControllerAccess access = DeviceControllerAccess.ReadWrite;
        private ValidationMessageProvider validation;
        private IObjectNode parent;
        private bool isWriteOnly;

        /// <summary>Initializes a new instance of the <see cref="RegisterControllerBase" /> class.</summary>
        protected RegisterControllerBase()
            : this(false)
        {
        }

        /// <summary>
        ///     Constructor allowing design time behavior setting.
        /// </summary>
        /// <param name="isWriteOnly">Flag to indicate Control is writeonly if true</param>
        protected RegisterControllerBase(bool isWriteOnly)
        {
            this.isWriteOnly = isWriteOnly;
            // Access starts as Write and only reaches ReadWrite once a derived class has set up
            // its handlers.
            access = DeviceControllerAccess.WriteOnly;
        }

        #region IDeviceController implementation

        /// <summary>
        ///     Occurs when <see cref="Access" /> has changed.
        /// </summary>
        public event EventHandler AccessChanged;

        /// <summary>
        ///     Gets the access of this device controller.
        /// </summary>
        public DeviceControllerAccess Access
        {
            get
            {
                // A write-only controller hides read access: ReadWrite is reported as Write, and
                // Read as None.
                if (isWriteOnly)
                {
                    if (access == DeviceControllerAccess.ReadWrite)
                    {
                        return (DeviceControllerAccess.WriteOnly);
                    }

                    if (access == DeviceControllerAccess.ReadOnly)
                    {
                        return (DeviceControllerAccess.None);
                    }
                }

                return (access);
            }

            protected set
            {
                // AccessChanged fires only when the stored value actually changes.
                if (access != value)
                {
                    var args = new EventArgs();
                    access = value;
                    args.Raise(this, ref AccessChanged);
                }
            }
        }

        private ValidationMessageProvider Validation
        {
            // The provider is opened on first use, from the parent path when the parent is rooted
            // and from an empty path otherwise, then cached.
            get { return validation ?? (validation = (Parent != null && Parent.IsRooted()) ? ValidationMessageService.OpenProvider(Parent.GetPath()) : ValidationMessageService.OpenProvider(string.Empty)); }
        }

        #endregion IDeviceController implementation

        #region IXElementSerializable implementations

        public virtual XElement SerializeNode()
        {
            return (null);
        }

        public virtual void DeSerializeNode(XElement element)
        {
        }

        #endregion IXElementSerializable implementations

        #region Standard Stuff

        public IObjectNode Parent
        {
            get { return parent; }
            set
            {
                if (ReferenceEquals(parent, value) == false)
                {
                    parent = value;
                    // Dropping the cached provider makes the next warning reopen it under the new
                    // parent's path.
                    validation = null;
                }
            }
        }

        #endregion Standard Stuff

        /// <summary>
        ///     Converts the raw value read on the communication bus to a value for the register
        /// </summary>
        /// <param name="reg">The reg being processed</param>
        /// <param name="wordBytes">Bus result bytes from transaction</param>
        /// <returns>New number for register</returns>
        protected abstract BigInteger ProcessRawReadData(IRegister reg, byte[] wordBytes);

        /// <summary>
        ///     Returns the read command for a given register appropriate for this device.
        /// </summary>
        /// <param name="reg"></param>
        /// <returns></returns>
        protected abstract byte[] GetReadCommandBytes(IRegister reg);

        /// <summary>
        ///     Returns the write command for a given register appropriate for this device with the register data
        /// </summary>
        /// <param name="reg"></param>
        /// <returns></returns>
        protected abstract byte[] GetWriteCommandBytes(IRegister reg);

        #region Validation

        /// <summary>Reports the data warning.</summary>
        /// <param name="reg">The reg.</param>
        /// <param name="message">The message.</param>
        protected void ReportDataWarning(IRegister reg, string message)
        {
            // Warnings are keyed per register address as four hex digits, so repeat reports for
            // one register share a key.
            Validation.AddMessage(this, String.Format("Register_0x{0:X4}", reg.Address), ValidationMessageType.Warning, ValidationMessageCode.ValueInvalid, message);
        }

        #endregion Validation

        #region Abstract functions

        /// <summary>Reads the registers.</summary>
        /// <param name="registers">The registers.</param>
        public abstract BigInteger[] ReadRegisters(params IRegister[] registers);

        /// <summary>Writes the registers.</summary>
        /// <param name="registers">The registers.</param>
        public abstract void WriteRegisters(params IRegister[] registers);

        #endregion Abstract functions
    }
}
