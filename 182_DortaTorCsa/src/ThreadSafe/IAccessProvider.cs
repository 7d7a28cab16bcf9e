/*
 * Defines flag-based access levels and a provider that grants them. GetAccess returns an
 * IDisposable handle and waits up to the default timeout or a given one, in milliseconds.
 * CheckAccess and AssertAccess test a level.
 */
using System;

namespace DortaTor.Csa.ThreadSafe
{

    [Flags]
    public enum AccessLevel
    {
        /// <summary>
        /// None is 0, so Enum.HasFlag(AccessLevel.None) is true for every level.
        /// </summary>
        Read = 1,
        Write = 2,
        /// <summary>
        /// Read 1 and Write 2 combine to 3. ReadWrite and Private have this same value, while
        /// Public and TargetRead equal Read and TargetWrite equals Write.
        /// </summary>
        WriteRead = Write | Read,
        None = 0,
        Public = Read,
        Private = WriteRead,
        ReadWrite = WriteRead,
        TargetRead = Read,
        TargetWrite = Write,
    };

    public interface IAccessProvider
    {
        int DefaultMilliTimeout { get; set; }
        IDisposable GetAccess(AccessLevel level);
        IDisposable GetAccess(AccessLevel level, int milliTimeout);
        bool CheckAccess(AccessLevel level);
        void AssertAccess(AccessLevel level);
    }
}
