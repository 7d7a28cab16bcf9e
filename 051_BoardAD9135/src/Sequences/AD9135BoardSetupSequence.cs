namespace Board.AD9135.Sequences
{
    using Board.AD9154.Sequences;
    using DortaTor.Csa.Transactions;

    /// <summary>
    /// Setup of the AD9135 board: the clock, DAC and JESD204B link setup of the AD9154 board family (AD9135 is among
    /// the chips that sequence serves), under the type that this board's wizard runs.
    /// </summary>
    [ContextName("Setup")]
    public class AD9135BoardSetupSequence : AD9154BoardSetupSequence
    {
    }
}
