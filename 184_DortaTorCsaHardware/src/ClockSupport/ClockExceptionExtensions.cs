using System;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Hardware.Exceptions;
using DortaTor.Csa.Hardware.ClockSupport.DriverInterface;

namespace DortaTor.Csa.Hardware.ClockSupport
{
    /// <summary>
    /// Extensions to support Native exceptions in this library
    /// </summary>
    internal static class ClockExceptionExtensions
    {
        /// <summary>
        /// Wrap a native error code up in a CSA Hardware Exception
        /// </summary>
        /// <param name="errorCode">Native error code</param>
        /// <param name="outerMessage">Outer exception message</param>
        /// <returns>An exception with detailed harware information</returns>
        public static Exception<HardwareExceptionArgs> Wrap(this ClockEvalError errorCode, String outerMessage)
        {
            // The recovery action carried by the exception comes from the mapping in
            // ClockHardwareExceptionArgs.
            return new Csa.Exceptions.Exception<HardwareExceptionArgs>(new ClockHardwareExceptionArgs(errorCode), outerMessage);
        }
    }
}
