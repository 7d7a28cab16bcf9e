namespace DortaTor.Csa.Evaluation.Devices
{
    public enum BlockPortDirection
    {
        /// <summary>
        /// Direction of a block port. North and InputFromLeft are inputs, South and OutputFromRight
        /// are outputs that are drawn on another side of the block.
        /// </summary>
        Input,
        Output,
        North,
        South,
        InputFromLeft,
        OutputFromRight
    }

    public static class BlockPortDirectionExtensions
    {
        /// <summary>
        /// Gets whether a port of this direction receives data from its net.
        /// </summary>
        public static bool IsInput(this BlockPortDirection direction) =>
            direction == BlockPortDirection.Input || direction == BlockPortDirection.North || direction == BlockPortDirection.InputFromLeft;
    }
}
