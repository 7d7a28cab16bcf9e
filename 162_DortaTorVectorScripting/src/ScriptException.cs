/*
 * An exception that carries an integer script error code together with its message, so a response
 * can report both. The constructors differ only in where the message and the code come from.
 */
using System;

namespace DortaTor.Vector.Scripting
{
    public class ScriptException : System.Exception
    {
        /// <summary>
        /// Wraps any exception, reusing its message and tagging it with code Inner.
        /// </summary>
        public ScriptException(System.Exception innerException)
            : base(innerException.Message, innerException)
        {
            Code = (int)ScriptExceptionCode.Inner;
        }

        public ScriptException(ScriptExceptionCode code, System.Exception innerException)
            : base(GetMessage(code), innerException)
        {
            Code = (int)code;
        }

        public ScriptException(ScriptExceptionCode code, string message, System.Exception innerException)
            : base(message, innerException)
        {
            Code = (int)code;
        }

        /// <summary>
        /// Takes the code as a raw int, for codes that already arrive as numbers.
        /// </summary>
        public ScriptException(int code, string message, System.Exception innerException)
            : base(message, innerException)
        {
            Code = code;
        }

        public int Code { get; }

        /// <summary>
        /// Maps a code to a fixed short message. Unknown and Inner share the same text, and any
        /// code without a case, such as None, gets "Success!".
        /// </summary>
        public static string GetMessage(ScriptExceptionCode code)
        {
            switch (code)
            {
                case ScriptExceptionCode.Unknown:
                case ScriptExceptionCode.Inner:
                    return "Unknown.";
                case ScriptExceptionCode.Argument:
                    return "Invalid argument type.";
                case ScriptExceptionCode.ArgumentNull:
                    return "Argument cannot be null.";
                case ScriptExceptionCode.Format:
                    return "Argument format incorrect.";
                case ScriptExceptionCode.InvalidCast:
                    return "Invalid cast.";
                case ScriptExceptionCode.Method:
                    return "Invalid method.";
                case ScriptExceptionCode.Object:
                    return "Invalid object.";
                case ScriptExceptionCode.Overflow:
                    return "Overflow occurred.";
                case ScriptExceptionCode.ParameterCount:
                    return "Invalid parameter count.";
                default:
                    return "Success!";
            }
        }
    }
}
