// Stand-in for the licence service that the IXNEBEX2 device asks before it is used. The service is not
// rebuilt: this check refuses always, whatever key, setting or switch is present, so no device is made.
using System;

namespace DortaTor.IXNEBEX.Licensing
{
    public class LicenseCheck
    {
        public void CheckLicense()
        {
            throw new UnauthorizedAccessException("No licence for the IXNEBEX2 hardware support: the licence service refused.");
        }
    }
}
