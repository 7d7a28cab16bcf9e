namespace DortaTor.Csa.Evaluation.Devices
{
    public enum BlockDisplayMode
    {
        /// <summary>
        /// Design shows only non-runtime blocks; Runtime shows all blocks.
        /// </summary>
        Design,
        Runtime
    }
}
