/*
 * Runs the SpiReadOne sequence with 128 words per read instead of one.
 */
using DortaTor.Csa.Transactions;

namespace Board.Linduino.Sequences.Test
{
    [ContextName("SpiReadMany")]
    public class SpiReadMany : SpiReadOne
    {
        public SpiReadMany ()
        {
            ReadCount = 128;
        }
    }
}
