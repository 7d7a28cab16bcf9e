/*
 * A plain container for pclk, bitrate, F and S. It is filled either by the four-argument
 * constructor or through the properties after the empty constructor.
 */
using DortaTor.Csa.Transactions;

namespace Chip.AD9172.Sequences
{
    class JesdParams
    {
        byte f; // in Octets per frame
        byte s; // in Samples
        double pclk;
        double bitrate;

        public double Pclk { get { return this.pclk; } set { this.pclk = value; } }
        public double Bitrate { get { return this.bitrate; } set { this.bitrate = value; } }
        public byte S { get { return this.s; } set { this.s = value; } }
        public byte F { get { return this.f; } set { this.f = value; } }

        public JesdParams(double pclk, double bitrate, byte f, byte s)
        {
            this.pclk = pclk;
            this.bitrate = bitrate;
            this.f = f;
            this.s = s;
        }

        /// <summary>
        /// Leaves every field at zero until the properties are set.
        /// </summary>
        public JesdParams() { }
    }
}
