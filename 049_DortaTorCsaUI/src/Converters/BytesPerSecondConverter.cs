/*
 * Pairs the KmgConverter base with the "Bps" unit suffix.
 */
namespace DortaTor.Csa.UI.Converters
{
    public class BytesPerSecondConverter : KmgConverter
    {
        public BytesPerSecondConverter() : base("Bps")
        {
        }
    }
}
