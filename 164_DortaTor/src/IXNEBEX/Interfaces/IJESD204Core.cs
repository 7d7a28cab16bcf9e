/*
 * Groups a converter's JESD204 transmit, receive and clock controls behind one converter
 * interface.
 */
namespace DortaTor.IXNEBEX.Interfaces
{
    public interface IJESD204Core : IConverterInterface
    {
        IJESD204CoreInterfaceTx Tx { get; }
        IJESD204CoreInterfaceRx Rx { get; }
        IJESD204CoreInterfaceClocks Clocks { get; }
    }
}
