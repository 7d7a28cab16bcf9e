/*
 * Exposes a session's open state, its change flag and its file path, plus a FilePathChanged event.
 */
using System;

namespace DortaTor.Csa.Sessions
{
    public interface ISession
    {
        event EventHandler FilePathChanged;

        bool IsOpen { get; }
        bool HasChanged { get; }
        string FilePath { get; }
    }
}
