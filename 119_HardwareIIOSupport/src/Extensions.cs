using DortaTor.Csa;
using Hardware.IIOSupport.Linux;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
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
    
        /// <summary>
        /// Waits for a task that runs a libiio buffer operation; a fault comes back as the
        /// AggregateException that wraps it.
        /// </summary>
        public static void NonBlockingWait(this Task task)
        {
            task.Wait();
        }
    }
}
