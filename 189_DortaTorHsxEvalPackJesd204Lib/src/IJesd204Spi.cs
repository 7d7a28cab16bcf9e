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
        /// The names of the AD9986 board (100): the revisions by letter, and the same two as its FPGA's data protocol
        /// register knows them: octets (the 8b/10b base protocol, whose links report code group sync) or PCM.
        /// </summary>
        B = JESD204B,
        C = JESD204C,
        Octets = JESD204B,
        BASE_JESD204R2 = JESD204B,
        PCM = JESD204C,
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
