namespace DortaTor.IXNEBEX.Interfaces
{
    /// <summary>
    /// The type of transceiver, transmitter or receiver
    /// </summary>
    public enum Jesd204XcvrType { Tx, Rx }

    /// <summary>
    /// Selecting the TX or RX PLL selects which transciever type will be used
    /// </summary>
    public enum Jesd204PllType { CPLL, QPLL }
}
