namespace DortaTor.HsxEvalPack.Jesd204Lib
{
    /// <summary>
    /// A pipeline step that turns per-lane samples of type T into 16-bit words.
    /// </summary>
    public interface ITypeConverter<T> : IProcessStep<ushort[][]>
    {
    }
}
