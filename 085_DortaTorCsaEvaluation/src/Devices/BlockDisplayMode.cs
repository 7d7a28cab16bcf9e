namespace DortaTor.Csa.Evaluation.Devices
{
    public enum BlockDisplayMode
    {
        /// <summary>
        /// Design shows only non-runtime blocks; Runtime shows all blocks; Properties shows the
        /// blocks of a device view, whose properties are bound to the device.
        /// </summary>
        Design,
        Runtime,
        Properties
    }
}
