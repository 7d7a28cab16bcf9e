/*
 * Holds an optional height and width, each fixed at construction and possibly null.
 */
namespace DeviceViewDesigner.DataObjects
{
    public class GridDimensions
    {
        public GridDimensions(double? height, double? width)
        {
            Height = height;
            Width = width;
        }

        public double? Height { get; private set; }

        public double? Width { get; private set; }
    }
}
