/*
 * Dictionary of FRU_Data keyed by string, adding no behavior of its own.
 */
using System.Collections.Generic;
using DortaTor.IPMI;

namespace DortaTor.IXNEBEX.Interfaces
{
    public class FRU_Collection : Dictionary<string, FRU_Data>
    {
        public FRU_Collection()
            : base()
        {

        }
    }
}
