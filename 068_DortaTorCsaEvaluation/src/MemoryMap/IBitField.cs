/*
 * Joins memory-map, bit-source, aggregate, parameter, access-control and functional-group roles
 * into one bit field.
 */
using System.Numerics;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.ThreadSafe;

namespace DortaTor.Csa.Evaluation.MemoryMap
{
    public interface IBitField : IMemoryMapElement, IBitSource, IBitAggregate, IDeviceParameter, IAccessControlledResource,
        IFunctionalGroupElement
    {
        /// <summary>
        /// Redeclared so these members resolve unambiguously across the several base interfaces.
        /// </summary>
        string UniqueId { get; }

        string Name { get; }

        BigInteger Data { get; set; }

        BigInteger GetData(DeviceDataLevel level);
    }
}
