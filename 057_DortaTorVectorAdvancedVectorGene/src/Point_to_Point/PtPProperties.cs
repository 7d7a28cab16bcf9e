/*
 * Opens the point-to-point channel's settings as rows of a PropertiesForm; nothing is written to
 * the channel until the dialog closes with OK.
 */
namespace DortaTor.Vector.AdvancedVectorGenerator.Point_to_Point
{
    /// <summary>
    /// Advanced settings of a point-to-point channel: symbols, modulation rate, bandwidth, filter
    /// roll-off, modulation, data source and interpolation.
    /// </summary>
    internal class PtPProperties : PropertiesForm
    {
        public PtPProperties(PtPChannel channel)
            : base(channel.CarrierName + " Properties")
        {
            AddNumber("Power Level:", channel.PowerLevel, "dB", double.NegativeInfinity, 0, v => channel.PowerLevel = v);
            // The (int) casts in the setters drop any fraction the edit holds; Symbols is kept
            // between 1 and int.MaxValue, and Interpolation between 1 and 1024.
            AddNumber("Symbols:", channel.nsym, "", 1, int.MaxValue, v => channel.nsym = (int)v);
            AddNumber("Modulation Rate:", channel.baud, "Bd", 1, double.PositiveInfinity, v => channel.baud = v);
            AddNumber("Bandwidth:", channel.bandwidth, "Hz", 1, double.PositiveInfinity, v => channel.bandwidth = v);
            AddNumber("Roll-off (alpha):", channel.tx_alpha, "", 0, 1, v => channel.tx_alpha = v);
            // If the channel's current mt is not one of these five, 64QAM is shown and is written
            // back on OK.
            AddChoice("Modulation:", channel.mt, new[] { "64QAM", "128QAM", "256QAM", "512QAM", "1024QAM" }, v => channel.mt = v);
            AddText("Source:", channel.source, v => channel.source = v);
            AddNumber("Interpolation:", channel.interpolation, "", 1, 1024, v => channel.interpolation = (int)v);
        }
    }
}
