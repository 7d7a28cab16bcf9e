namespace DortaTor.Csa.UI.Converters
{
    /// <summary>
    /// Formats frequencies with the hertz unit suffix, e.g. "122.88 MHz".
    /// </summary>
    public class FrequencyConverter : KmgConverter
    {
        public FrequencyConverter() : base("Hz")
        {
        }
    }
}
