/*
 * Event data carrying one progress value, the download percentage the model forwards to listeners.
 */
using System;

namespace Board.LegacyQevModules
{
    public class LegacyQevModelProgressChangedEventArgs : EventArgs
    {
        public LegacyQevModelProgressChangedEventArgs(int progress)
        {
            Progress = progress;
        }

        public int Progress { get; }
    }
}
