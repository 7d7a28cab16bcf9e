/*
 * Holds four settable JESD link values (pclk, bitrate, F and S) as a plain mutable object with no
 * validation.
 */
namespace Board.AD9154.Sequences
{
    internal class JesdParams
    {
        #region Data

        private byte f;
        private byte s;
        private double pclk;
        private double bitrate;

        #endregion

        #region Properties

        public double Pclk
        {
            get { return pclk; }
            set { pclk = value; }
        }

        public double Bitrate
        {
            get { return bitrate; }
            set { bitrate = value; }
        }

        public byte S
        {
            get { return s; }
            set { s = value; }
        }

        public byte F
        {
            get { return f; }
            set { f = value; }
        }

        #endregion

        /// <summary>
        /// Stores the arguments unchanged; no range checks are made on any of them.
        /// </summary>
        public JesdParams(double pclk, double bitrate, byte f, byte s)
        {
            this.pclk = pclk;
            this.bitrate = bitrate;
            this.f = f;
            this.s = s;
        }

        /// <summary>
        /// Leaves every field at its default: both rates stay 0.0 and F and S stay 0 until they are
        /// set.
        /// </summary>
        public JesdParams()
        {
        }
    }
}
