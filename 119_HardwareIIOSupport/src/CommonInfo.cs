using System;
using System.Collections.Generic;

namespace Hardware.IIOSupport
{
    /// <summary>
    /// Static identifier tables used to match connected boards by device interface GUID and USB
    /// VID/PID text.
    /// </summary>
    public static class CommonInfo
    {
        /// <summary>
        /// Device interface GUID
        /// </summary>
        public static readonly List<Guid> DeviceGuid = new List<Guid>() { new Guid("{a5dcbf10-6530-11d2-901f-00c04fb951ed}"), new Guid("{004f0043-004d-0035-0000-0000ae1b439d}"), new Guid("{4d36e978-e325-11ce-bfc1-08002be10318}") };

        /// <summary>
        /// VID/PIDs corresponding to the EVAL-INTERPOSERZ
        /// and UBTB itself.
        /// </summary>
        public static readonly List<string> DeviceVidPid = new List<string>() { @"VID_0456&PID_B66C", "VID_0456&PID_B671", "VID_0456&PID_B678"};

        /// <summary>
        /// VID/PIDs corresponding to the CN0374 EVAL-CN0374
        /// and mini_libiio in tinyiiod.
        /// </summary>
        public static readonly List<string> TinyiiodVidPid = new List<string>() { @"VID_0456&PID_B66C", @"VID_0D28&PID_0204", @"VID_0483&PID_374E", @"VID_0456&PID_8102" };
    }
}
