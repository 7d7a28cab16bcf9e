namespace DortaTor.Vector.AdvancedVectorGenerator.WIFR.LTE
{
    /// <summary>
    /// The pixel rectangle that the resource map draws its grid in; Width and Height follow the
    /// control's size.
    /// </summary>
    internal class Bounds
    {
        public int Left { get; set; }
        public int Top { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int Right => Left + Width;
        public int Bottom => Top + Height;

        /// <summary>
        /// True when the point lies inside the rectangle, its edges included.
        /// </summary>
        public bool Within(int x, int y)
        {
            return x >= Left && x <= Right && y >= Top && y <= Bottom;
        }
    }
}
