using System;

namespace DortaTor.IXNEBEX.Interfaces.IoExtensions
{
    /// <summary>
    /// Provides a base decorator for lowest level software IO to the FPGA
    /// Public functions of the Tranceiver should be supported on this base decorator 
    /// for activities that are common to the app layer.
    /// i.e. read, write, LateComTest, reads and writes for Tx and rx to the FPGA BOARD, etc, 
    /// </summary>
    public abstract class FpgaMemoryIoDecorator : IFpgaMemoryIo
    {
        private IFpgaMemoryIo fpgaMemoryIo;
        
        protected FpgaMemoryIoDecorator(IFpgaMemoryIo fpgaMemoryIo)
        {
            this.fpgaMemoryIo = fpgaMemoryIo;
        }

        /// <summary>
        /// Callers should call Unlock after a successful Lock.
        /// </summary>
        public bool Lock()
        {
            return this.fpgaMemoryIo.Lock();
        }

        public void Unlock()
        {
            this.fpgaMemoryIo.Unlock();
        }

        public virtual UInt32[] ReadMemory(UInt32 startAddress, UInt32 count)
        {
            return this.fpgaMemoryIo.ReadMemory(startAddress, count);
        }

        public virtual void WriteMemory(UInt32 startAddress, params UInt32[] data)
        {
            this.fpgaMemoryIo.WriteMemory(startAddress, data);
        }
    }
}
