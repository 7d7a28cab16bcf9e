namespace DortaTor.Csa.Evaluation.Devices
{
    public enum BlockPortDirection
    {
        /// <summary>
        /// Direction of a block port.
        /// </summary>
        Input,
        Output
    }
}
