using System.Linq;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Hardware.Settings
{
    /// <summary>
    /// Display names of the controller protocols; the ethernet configuration matches user-entered
    /// protocol names against these strings.
    /// </summary>
    public static class ControllerProtocolNames
    {
        /// <summary>
        /// Gets the DC590B
        /// </summary>
        public static string DC590B => "DC590B";

        /// <summary>
        /// Gets the DC590B V2 Enhanced BBBD
        /// </summary>
        public static string DC590BEnhanced => "DC590B_Enhanced";
        
        /// <summary>
        /// Gets the SDP.
        /// </summary>
        public static string SDP => "SDP";

        /// <summary>
        /// Gets the Measure Ware.
        /// </summary>
        public static string MeasureWare => "MeasureWare";

        /// <summary>
        /// Gets the M2M2.
        /// </summary>
        public static string M2M2 => "M2M2";

        /// <summary>
        /// Gets the device API.
        /// </summary>
        public static string DeviceApi => "Device API";

        /// <summary>
        /// Gets the IIO.
        /// </summary>
        public static string IIO => "IIO";

        /// <summary>
        /// Unspecified Protocol.
        /// </summary>
        public static string Other => "Other";

        /// <summary>
        /// Gets a protocol value.
        /// </summary>
        /// <param name="protocolValidator">The protocol validator.</param>
        /// <param name="displayName">The display name.</param>
        /// <returns>The protocol</returns>
        internal static string GetProtocolValue(this EnumerationValidator<int> protocolValidator, string displayName)
        {
            // Matches the display name case-insensitively and returns the element's numeric value
            // as text, for example "IIO" gives "1". An unknown name gives "-1", the value of
            // Other, so unknown names filter to servers whose protocol is Other.
            return protocolValidator.Elements.Where(p => p.DisplayName.EqualsOrdinal(displayName, true)).Select(p => p.Value.ToString()).FirstOrDefault() ?? "-1";
        }
    }
}
