/*
 * Mode settings with Reset inherited from IController. Subclass and several flags share names with
 * FPGARegisterMap.FMC_JESD204 fields, such as REG_MODE's SUBCLASS, SYSREF_ALWAYS and
 * DIS_ERR_RPTING and CSR_6's ENB_SYSREF.
 */
using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204
{
    public interface IJesd204ModeController : IController
    {
        SubclassMode Subclass { get; set; }

        bool EnableSysRefSourcing { get; set; }

        bool EnableSyncSourcing { get; set; }

        bool RequireSysrefToGainSync { get; set; }

        bool ConfigChecksumSelection { get; set; }

		bool SysrefAlways { get; set; }
        
		bool SupportLaneSync { get; set; }

        bool DisableErrorReporting { get; set; }
    }
}
