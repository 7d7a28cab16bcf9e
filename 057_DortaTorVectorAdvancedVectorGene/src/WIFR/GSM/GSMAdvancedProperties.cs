/*
 * Shows a GSM carrier's settings in a PropertiesForm, with one source row and one seed row per
 * entry of timeslot_sources, and writes them back on OK; the Rx rows appear only when
 * showRxGenerateControls is true.
 */
namespace DortaTor.Vector.AdvancedVectorGenerator.WIFR.GSM
{
    /// <summary>
    /// Advanced settings of a GSM carrier: modulation, filter roll-off, the source and random seed
    /// of each of the eight timeslots and, when shown, the Rx settings.
    /// </summary>
    internal class GSMAdvancedProperties : PropertiesForm
    {
        public GSMAdvancedProperties(GSMCarrier carrier, bool showRxGenerateControls)
            : base("GSM Carrier Properties")
        {
            AddNumber("Power Level:", carrier.PowerLevel, "dB", double.NegativeInfinity, 0, v => carrier.PowerLevel = v);
            AddChoice("Modulation:", carrier.Modulation, new[] { "GMSK", "8PSK" }, v => carrier.Modulation = v);
            AddNumber("Roll-off (alpha):", carrier.tx_alpha, "", 0, 1, v => carrier.tx_alpha = v);
            for (int i = 0; i < carrier.timeslot_sources.Length; i++)
            {
                // Each setter needs its own copy of the index, because the writers run after the
                // loop has ended, when i equals the array length. The seed row indexes
                // timeslot_randseeds with the same slot, so that array must be at least as long as
                // timeslot_sources.
                int slot = i;
                AddText("Timeslot " + slot + " Source:", carrier.timeslot_sources[slot], v => carrier.timeslot_sources[slot] = v);
                AddNumber("Timeslot " + slot + " Seed:", carrier.timeslot_randseeds[slot], "", 0, int.MaxValue, v => carrier.timeslot_randseeds[slot] = (int)v);
            }
            if (showRxGenerateControls)
            {
                AddCheck("Generate Rx:", carrier.generateRx, v => carrier.generateRx = v);
                AddText("Rx Reference File:", carrier.rx_rfn, v => carrier.rx_rfn = v);
                AddNumber("Rx Users:", carrier.rx_users, "", 0, 1000, v => carrier.rx_users = (int)v);
                AddNumber("Rx Tune:", carrier.rx_tune, "Hz", 0, double.PositiveInfinity, v => carrier.rx_tune = v);
                AddCheck("Demodulation:", carrier.demodulation_enable, v => carrier.demodulation_enable = v);
            }
        }
    }
}
