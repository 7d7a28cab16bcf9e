/*
 * Wraps any exception as a hardware exception carrying USBi controller args, keeping the original
 * as the inner exception under the given message.
 */
using System;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Hardware.Exceptions;

namespace DortaTor.Csa.Hardware.UsbiSupport
{
    internal static class UsbiExceptionExtensions
    {
        public static Exception<HardwareExceptionArgs> Wrap(this Exception ex, string outerMessage)
        {
            return new Exception<HardwareExceptionArgs>(
                new UsbiHardwareExceptionArgs(ex),
                outerMessage,
                ex);

        }
    }
}
