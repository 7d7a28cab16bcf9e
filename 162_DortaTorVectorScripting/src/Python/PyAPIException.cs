/*
 * Python error raised through the API, carrying the Python stack trace text alongside the message.
 */
namespace DortaTor.Vector.Scripting.Python {
    public class PyAPIException: PyException {
        internal PyAPIException(string message, string py_stack_trace) : base(message) {
            PyStackTrace = py_stack_trace;
        }
        public string PyStackTrace { get; }
    }
}
