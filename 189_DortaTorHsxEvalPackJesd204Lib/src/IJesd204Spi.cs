namespace DortaTor.HsxEvalPack.Jesd204Lib
{
    /// <summary>
    /// Protocol revisions this library names.
    /// </summary>
    public enum Jesd204ProtocolEnum
    {
        JESD204B,
        JESD204C,
        /// <summary>
        /// The names of the AD9986 board (100): the revisions by letter, and the data protocols of its FPGA (octets or
        /// PCM samples) and the base JESD204 protocol.
        /// </summary>
        B = JESD204B,
        C = JESD204C,
        Octets,
        PCM,
        BASE_JESD204R2,
    }

    /// <summary>
    /// Observed levels of the SYNC signal, with Unknown when it has not been determined.
    /// </summary>
    public enum Jesd204SyncState
    {
        High,
        Low,
        Toggling,
        Unknown,
        /// <summary>
        /// The link states of the AD9986 board (100): running (synchronized), group sync found with a frame phase
        /// missing, waiting for code group sync, or a configuration the link cannot run.
        /// </summary>
        NominalOperation,
        Synchronized = NominalOperation,
        CgsPhase,
        WaitingForCgsInput,
        InvalidConfig
    }
}
