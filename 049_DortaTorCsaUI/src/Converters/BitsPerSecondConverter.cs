/*
 * Pairs the KmgConverter base with the "bps" unit suffix.
 */
namespace DortaTor.Csa.UI.Converters
{
    public class BitsPerSecondConverter : KmgConverter
    {
        public BitsPerSecondConverter():base("bps")
        {
        }
    }
}
