using System.Numerics;
using DortaTor.Csa.Evaluation.MemoryMap;
namespace DortaTor.Csa.Evaluation.Control
{
    /// <remarks>
    /// Not thread safe write operations should be protecte by software,
    /// read operations are thread-safe.
    /// </remarks>
    public interface IExtendedRegisterController:IRegisterController
    {
        /// <summary>
        /// Gets a value indication whether the IRegisterController implementation can allow read operations using extended transfers.
        /// </summary>
        bool CanReadExtended { get; }

        /// <summary>
        /// Gets a value indication whether the IRegisterController implementation can allow write operations using extended transfers.
        /// </summary>
        bool CanWriteExtended { get; }

        /// <summary>
        /// Gets the max block bytes count that the controller can process in a single extended read or write transfer. 
        /// </summary>
        int MaxBlockByteCount { get; }

        /// <summary>
        /// Reads values for each <see cref="IRegister" /> from a device.
        /// </summary>
        /// <param name="registers">Registers to read values for.</param>
        /// <returns>
        /// An array of values where the element with index [i] corresponds to the data read for the register[i].
        /// </returns>
        BigInteger[] ReadExtended(params IRegister[] registers);

        /// <summary>
        /// Writes values given for each <see cref="IRegister" /> to a device.
        /// </summary>
        /// <param name="registers">All registers to write.</param>
        void WriteExtended(params IRegister[] registers);                                                                                                                                                                           
    }
}
