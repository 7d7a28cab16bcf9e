/*
 * Target frameworks, each tagged with a Description attribute holding its framework moniker
 * string, such as net472.
 */
using System.ComponentModel;

namespace DortaTor.Rosetta.Grafoi
{

    public enum TargetFrameworks
    {
        [Description("netstandard2.0")]
        NetStandard2p0,

        [Description("net472")]
        Net4p7p2,

        [Description("net6.0")]
        Net6p0,

        [Description("net8.0")]
        Net8p0
    }

}
