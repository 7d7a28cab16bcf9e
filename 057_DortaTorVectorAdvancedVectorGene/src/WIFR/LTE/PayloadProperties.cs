namespace DortaTor.Vector.AdvancedVectorGenerator.WIFR.LTE
{
    /// <summary>
    /// Settings of one payload of the LTE resource map: its slot and resource blocks, data source,
    /// modulation and power level.
    /// </summary>
    internal class PayloadProperties : PropertiesForm
    {
        public PayloadProperties(Payload payload)
            : base("Payload " + payload.ID + " Properties")
        {
            AddNumber("Slot:", payload.Slot, "", 0, 19, v => payload.Slot = (int)v);
            AddNumber("Start RB:", payload.StartRB, "", 0, 109, v => payload.StartRB = (int)v);
            AddNumber("End RB:", payload.EndRB, "", 0, 109, v => payload.EndRB = (int)v);
            AddText("Source:", payload.Source, v => payload.Source = v);
            AddChoice("Modulation:", payload.MT, new[] { "QPSK", "16QAM", "64QAM" }, v => payload.MT = v);
            AddNumber("Power Level:", payload.PL, "dB", double.NegativeInfinity, double.PositiveInfinity, v => payload.PL = v);
        }
    }
}
