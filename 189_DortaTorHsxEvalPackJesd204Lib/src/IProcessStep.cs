/*
 * A single processing step whose Execute call produces a result of type T.
 */
namespace DortaTor.HsxEvalPack.Jesd204Lib
{
    public interface IProcessStep<T>
    {
        T Execute();
    }
}
