/*
 * Abstract warning base holding a kind and a message, both settable only inside the class; the
 * nested overlapping-harmonics subclass fixes the kind and takes its message from the caller.
 */
using System;


namespace FFTAnalysis
{
    public abstract class Warning
    {
        public enum WarningTypes
        {
            OverlappingHarmonics
        }

        public class OverlappingHarmonicsWarning : Warning
        {
            public OverlappingHarmonicsWarning(string message)
            {
                Type = WarningTypes.OverlappingHarmonics;

                Message = message;
            }
        }

        public WarningTypes Type { get; private set; }

        public string Message { get; private set; }
    }
}
