/*
 * Forwards every register call to a wrapped IFpgaRegisterIo. Subclasses override the virtual read
 * and write methods to change addresses or data, while the width properties always come straight
 * from the wrapped instance.
 */
namespace DortaTor.IXNEBEX.Interfaces.IoExtensions
{
    /// <summary>
    /// Base decorator for register references that passes all actions on to the decorated interface
    /// </summary>
    public abstract class FpgaRegisterIoDecorator : IFpgaRegisterIo
    {
        /// <summary>
        /// The wrapped interface is set once in the constructor, and all reads, writes and width
        /// queries go through it.
        /// </summary>
        private IFpgaRegisterIo fpgaRegisterIo;

        protected FpgaRegisterIoDecorator(IFpgaRegisterIo fpgaRegisterIo)
        {
            this.fpgaRegisterIo = fpgaRegisterIo;
        }

        public int AddressWidth
        {
            get { return fpgaRegisterIo.AddressWidth; }
        }

        public int RegisterWidth
        {
            get { return fpgaRegisterIo.RegisterWidth; }
        }

        public virtual uint[] ReadRegisters(uint startAddress, uint count)
        {
            return fpgaRegisterIo.ReadRegisters(startAddress, count);
        }

        public virtual void WriteRegisters(uint startAddress, params uint[] data)
        {
            fpgaRegisterIo.WriteRegisters(startAddress, data);
        }
    }
}
