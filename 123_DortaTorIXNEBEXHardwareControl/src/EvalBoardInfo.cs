/*
 * Holds the identity fields read from a daughter board's FRU EEPROM; the internal setters let only
 * this assembly fill them.
 */
namespace DortaTor.IXNEBEX.HardwareControl
{
    using System;

    public class EvalBoardInfo
    {
        public string PartNumber { get; internal set; }
        public string Revision { get; internal set; }
        public DateTime ManufacturingDate { get; internal set; }
        public string Manufacturer { get; internal set; }
        public string SerialNumber { get; internal set; }
    }
}
