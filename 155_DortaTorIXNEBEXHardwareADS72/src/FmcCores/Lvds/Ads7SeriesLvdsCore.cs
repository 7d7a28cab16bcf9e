using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.Hardware.ADS72.FmcCores.Lvds
{
    /// <summary>
    /// LVDS core
    /// </summary>
    public class Ads7SeriesLvdsCore : ILvdsCore
    {
        /// <summary>
        /// Constructor of LVDS core
        /// </summary>
        public Ads7SeriesLvdsCore(ILvdsCoreClocks clocks, ILvdsCoreTx tx)
        {
            this.Clocks = clocks;
            this.Tx = tx;
        }

        /// <inheritdoc />
        public ILvdsCoreClocks Clocks { get; }

        /// <inheritdoc />
        public ILvdsCoreTx Tx { get; }
    }
}
