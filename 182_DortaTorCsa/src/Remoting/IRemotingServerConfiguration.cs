/*
 * Exposes whether the remoting server is enabled and the ports it uses, together with a
 * SettingsUpdated event.
 */
using System;
using System.Collections.Generic;

namespace DortaTor.Csa.Remoting
{
    public interface IRemotingServerConfiguration
    {
        event EventHandler SettingsUpdated;
        bool ServerEnabled { get; }
        IEnumerable<RemotingServerPort> Ports { get; }
    }
}
