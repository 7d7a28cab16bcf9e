namespace DortaTor.HsxEvalPack.Jesd204Lib
{
    /// <summary>
    /// Protocol revisions this library names.
    /// </summary>
    public enum Jesd204ProtocolEnum
    {
        JESD204B,
        JESD204C,
    }

    /// <summary>
    /// Observed levels of the SYNC signal, with Unknown when it has not been determined.
    /// </summary>
    public enum Jesd204SyncState
    {
        High,
        Low,
        Toggling,
        Unknown
    }
}
