/*
 * Declares an internal class whose only member is an empty public constructor.
 */
using DortaTor.IXNEBEX.Ads7SeriesCommon;
using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.Hardware.ADS72
{
    class Ads7RegIo
    {            
        public Ads7RegIo()
        {            
        }        
    }    
}
