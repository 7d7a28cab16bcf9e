/*
 * Reads and writes a single value of type TData through Data.
 */
namespace DortaTor.Csa.Evaluation.Devices
{
    public interface IUnboundDataProvider<TData>
    {
        TData Data { get; set; }
    }
}
