/*
 * A register contract: an address and a long data value, fields added by offset and width from a
 * parameter or a getter/setter pair, then read from or committed to a chip.
 */
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using System;

namespace Support.PluginExtensions
{
    public interface IDeviceRegister
    {
        int Address { get; }
        long Data { get; set; }
        void Add(IDeviceParameter parm, int offset = 0, int width = 0);
        void Add(int offset, int width, Func<long> getValue, Action<long> setValue);
        void Read(IDevice chip);
        void Commit(IDevice chip);
    }
}
