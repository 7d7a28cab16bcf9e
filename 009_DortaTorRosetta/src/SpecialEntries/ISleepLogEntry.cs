/*
 * A log entry that carries a sleep time as a double.
 */
using DortaTor.Rosetta.Core;

namespace DortaTor.Rosetta.SpecialEntries
{

    public interface ISleepLogEntry : ILogEntry
    {
        double SleepTime_s { get; }
    }

}
