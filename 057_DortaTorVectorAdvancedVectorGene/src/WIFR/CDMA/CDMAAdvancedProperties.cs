/*
 * Shows a CDMA carrier's settings in a PropertiesForm and writes them back on OK; the Rx rows are
 * added only when showRxGenerateControls is true.
 */
using System.Linq;

namespace DortaTor.Vector.AdvancedVectorGenerator.WIFR.CDMA
{
    /// <summary>
    /// Advanced settings of a WCDMA or CDMA2k carrier: symbols, spreading factor, filter roll-off,
    /// the users' codes ("code:MT:source" separated by commas) and, when shown, the Rx settings.
    /// </summary>
    internal class CDMAAdvancedProperties : PropertiesForm
    {
        public CDMAAdvancedProperties(CDMACarrier carrier, bool showRxGenerateControls)
            : base(carrier.StandardName + " Carrier Properties")
        {
            AddNumber("Power Level:", carrier.PowerLevel, "dB", double.NegativeInfinity, 0, v => carrier.PowerLevel = v);
            AddNumber("Symbols:", carrier.nsym, "", 1, int.MaxValue, v => carrier.nsym = (int)v);
            AddNumber("Spreading Factor:", carrier.sf, "", 1, 512, v => carrier.sf = (int)v);
            AddNumber("Roll-off (alpha):", carrier.tx_alpha, "", 0, 1, v => carrier.tx_alpha = v);
            // The user list is joined into text and, on OK, rebuilt from that text and replaces
            // carrier.users: entries split on commas with empty ones dropped, then on colons; the
            // code goes through int.Parse, a missing MT becomes QPSK and a missing source Rand.
            // E.g. "3:16QAM:file1,5" gives user 3 (16QAM, file1) and user 5 (QPSK, Rand); fields
            // after the third are ignored.
            AddText("Users:", string.Join(",", carrier.users.Select(u => u.Code + ":" + u.MT + ":" + u.Source)), v =>
                carrier.users = v.Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries).Select(u => u.Split(':'))
                    .Select(u => new CDMACarrier.User { Code = int.Parse(u[0]), MT = u.Length > 1 ? u[1] : "QPSK", Source = u.Length > 2 ? u[2] : "Rand" }).ToList());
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
