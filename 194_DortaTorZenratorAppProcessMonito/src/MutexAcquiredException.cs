/*
 * Thrown by Monitor.Run when the mutex wait times out; Program.Main catches it and prints a
 * MutexError line instead of Success.
 */
using System;
using System.Runtime.Serialization;

namespace DortaTor.Zenrator.App.ProcessMonitor
{
    [Serializable]
    public class MutexAcquiredException : Exception
    {
        public MutexAcquiredException() {}
        public MutexAcquiredException(string message) : base(message) {}
        public MutexAcquiredException(string message, Exception inner) : base(message, inner) {}

        /// <summary>
        /// Serialization constructor; the base rebuilds the message and inner exception from info.
        /// </summary>
        protected MutexAcquiredException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
