using System.Numerics;

namespace DortaTor.Csa.Evaluation.MemoryMap
{
    /// <summary>
    /// Extends the notion of bit target with support for Target (register) to recognize
    /// a particular data transfers (read and write) so that interpretation of the data
    /// can be processed based on the requested operation.
    /// </summary>
    public interface IBitOperationTarget : IBitTarget
    {
        /// <summary>
        /// Gets the most recent operation performed on the target.
        /// </summary>
        BitOperation LastOperation { get; }

        /// <summary>
        /// Write the full register with given operation mode
        /// and new data.
        /// </summary>
        /// <param name="operation">Direction of data transfer.</param>
        /// <param name="data">128-Bit full register data.</param>
        void SetData(BitOperation operation, BigInteger data);
    }
}
