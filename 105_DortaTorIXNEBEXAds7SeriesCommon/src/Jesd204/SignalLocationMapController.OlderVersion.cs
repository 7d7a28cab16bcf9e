/*
 * Keeps a name-keyed table of signal maps and sets or reads each signal's port location by name.
 * The constructor registers SYNC0, SYNC1 and SYSREF against the given accessors, and subclasses
 * supply Reset to write their own default routing.
 */
using System.Collections.Generic;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204
{
    public interface ISignalLocationMapController : IController
    {
    }
}

namespace DortaTor.IXNEBEX.Ads7SeriesCommon
{
    using DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204;

    public abstract class SignalLocationMapController : ISignalLocationMapController
    {
        /// <summary>
        /// Keys are the fixed signal names; lookups elsewhere must use exactly these strings.
        /// </summary>
        Dictionary<string, ISignalMap> signalMaps;
        
        protected SignalLocationMapController(Ads7FpgaRegIo regIo, Ads7FpgaPagedRegIo pagedRegIo)
        {
            this.signalMaps = new Dictionary<string, ISignalMap>();
            
            // SYNC0 and SYNC1 share the SYNC_LOC register and differ only in the third argument (0
            // versus 1). SYSREF uses SREF_LOC with 0.
            this.Add("SYNC0", 
                    new PagedSignalMap(regIo, pagedRegIo, 0, FPGARegisterMap.FMC_JESD204.SYNC_LOC.Address))
                .Add("SYNC1", 
                    new PagedSignalMap(regIo, pagedRegIo, 1, FPGARegisterMap.FMC_JESD204.SYNC_LOC.Address))
                .Add("SYSREF", 
                    new PagedSignalMap(regIo, pagedRegIo, 0, FPGARegisterMap.FMC_JESD204.SREF_LOC.Address));
        }

        /// <summary>
        /// Returns this so that calls can be chained. Dictionary.Add throws ArgumentException on a
        /// name already present, so a subclass cannot re-add the three built-in names.
        /// </summary>
        public SignalLocationMapController Add(string name, ISignalMap signalMap)
        {
            this.signalMaps.Add(name, signalMap);
            return this;
        }

        public abstract void Reset();

        public void SetSignalMapping(string signalName, int LAPort)
        {
            // An unregistered name throws KeyNotFoundException from the dictionary indexer.
            ISignalMap signalMap = this.signalMaps[signalName];
            signalMap.SetMapLocation(LAPort);
        }

        public int GetSignalMapping(string signalName)
        {
            ISignalMap signalMap = this.signalMaps[signalName];
            return signalMap.GetMapLocation();
        }
    }
}
