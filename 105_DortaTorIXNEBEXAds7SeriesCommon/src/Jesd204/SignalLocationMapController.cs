/*
 * Keeps named signal maps for one direction, each reached through a paged register interface whose
 * page register is TX_PAGE or RX_PAGE. The constructor registers SYNC0 and SYNC1 on SYNC_LOC with
 * indexes 0 and 1, and SYSREF on SREF_LOC with index 0. Reset then writes their default locations.
 */
using System.Collections.Generic;
using DortaTor.Csa;
using DortaTor.IXNEBEX.Interfaces;

// ReSharper disable once CheckNamespace

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204
{
    public class SignalLocationMapController : ISignalLocationMapController, IController
    {
        private readonly Dictionary<string, ISignalMap> signalMaps;
        private readonly ControllerDirection direction;

        public SignalLocationMapController(ControllerDirection direction, IAds7FpgaRegIo regIo)
        {
            this.direction = direction;
            Ads7FpgaPagedRegIo jesdPagedRegIo = null;
            switch (this.direction)
            {
                case ControllerDirection.Tx:
                    jesdPagedRegIo = new Ads7FpgaPagedRegIo(regIo, FPGARegisterMap.FMC_JESD204.TX_PAGE.Address);
                    break;
                case ControllerDirection.Rx:
                    jesdPagedRegIo = new Ads7FpgaPagedRegIo(regIo, FPGARegisterMap.FMC_JESD204.RX_PAGE.Address);
                    break;
            }

            signalMaps = new Dictionary<string, ISignalMap>();
            Add("SYNC0", new PagedSignalMap(regIo, jesdPagedRegIo, 0, FPGARegisterMap.FMC_JESD204.SYNC_LOC.Address))
            .Add("SYNC1", new PagedSignalMap(regIo, jesdPagedRegIo, 1, FPGARegisterMap.FMC_JESD204.SYNC_LOC.Address))
            .Add("SYSREF", new PagedSignalMap(regIo, jesdPagedRegIo, 0, FPGARegisterMap.FMC_JESD204.SREF_LOC.Address));
        }

        public SignalLocationMapController Add(string name, ISignalMap signalMap)
        {
            // Dictionary.Add throws ArgumentException on a duplicate name. Returning this lets
            // calls chain, as the constructor does.
            signalMaps.Add(name, signalMap);
            return this;
        }

        public void SetSignalMapping(string signalName, int laPort)
        {
            // An unknown signal name throws KeyNotFoundException, both here and in
            // GetSignalMapping.
            signalMaps[signalName].SetMapLocation(laPort);
        }

        public int GetSignalMapping(string signalName)
        {
            return signalMaps[signalName].GetMapLocation();
        }

        public void Reset()
        {
            SetSignalMapping("SYNC0", 1);
            // SYNC1 gets a default location only for Tx; on Rx it keeps whatever location it
            // already had.
            if (direction == ControllerDirection.Tx)
            {
                SetSignalMapping("SYNC1", 2);
            }
            SetSignalMapping("SYSREF", 0);
        }
    }
}
