using DortaTor.Csa;
using Hardware.IIOSupport.Linux;
using System.Collections.Generic;
using System.Linq;
namespace Hardware.IIOSupport
{
    public static class Extensions
    {
        public static DeviceTreeProperty GetFromName(this IEnumerable<DeviceTreeProperty> properties, string name)
        {
            // Matches names case-sensitively and returns null when no property has the name or the
            // sequence is empty; with duplicates the first one wins.
            return properties.FirstOrDefault(p => p.Name.EqualsOrdinal(name));
        }
    }
}
