// Plain stand-in for NationalInstruments.VisaNS.ResourceManager (NI-VISA): the local resource
// manager, which on this machine knows no device. As the callers expect of VISA, a search that
// matches nothing throws ArgumentException.
using System;

namespace NationalInstruments.VisaNS
{
    public sealed class ResourceManager
    {
        private static readonly ResourceManager local = new ResourceManager();

        private ResourceManager()
        {
        }

        public static ResourceManager GetLocalManager()
        {
            return local;
        }

        public string[] FindResources(string expression)
        {
            throw new ArgumentException("No VISA resource matches '" + expression + "'.", "expression");
        }
    }
}
