namespace DortaTor.Csa.Evaluation.Devices
{
    /// <summary>
    /// Where a port sits on its block, as fractions of the block's width (X) and height (Y).
    /// </summary>
    public struct BlockPortLocation
    {
        public BlockPortLocation(double x, double y)
        {
            this.X = x;
            this.Y = y;
        }

        public double X { get; }

        public double Y { get; }

        public override string ToString() => "{0},{1}".FormatInvariant(this.X, this.Y);
    }
}
