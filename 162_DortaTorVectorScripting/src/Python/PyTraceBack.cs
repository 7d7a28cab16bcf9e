/*
 * Wraps a Python traceback object, reading its frame, line number and next link as attributes, and
 * formats the whole chain as indented text, one line per entry.
 */
using System;

namespace DortaTor.Vector.Scripting.Python
{
    class PyTraceBack : PyObject
    {
        internal PyTraceBack(PythonInterpreter interpreter, IntPtr ptr, bool new_ref) 
            : base(interpreter, ptr, new_ref)
        {
        }

        public PyFrame Frame
        {
            get
            {
                return GetAttribute("tb_frame") as PyFrame;
            }
        }

        public int LineNumber
        {
            get
            {
                // Returns -1 when tb_lineno is missing or is not an integer.
                PyInt p_no = GetAttribute("tb_lineno") as PyInt;
                if (p_no != null)
                {
                    int res = p_no.ToInt32();
                    p_no.Dispose();
                    return res;
                }
                else
                {
                    return -1;
                }
            }
        }

        public PyTraceBack Next
        {
            get
            {
                return GetAttribute("tb_next") as PyTraceBack;
            }
        }

        public string GetStackTrace()
        {
            PyFrame frame = this.Frame;
            PyCode code = frame.Code;
            PyTraceBack next = this.Next;

            // The line number comes from the traceback's tb_lineno, not from the frame's current
            // line.
            string s = string.Format("    Function \"{0}\" in {1}, line #{2}",
                code.Name, code.FileName, this.LineNumber);

            if (next != null)
            {
                // Recurses along tb_next and puts the deeper entries before this one, so the
                // innermost call is printed first and the entry this method was called on comes
                // last.
                s = next.GetStackTrace() + "\n" + s;
                next.Dispose();
            }

            // Each recursion level disposes the frame and code wrappers it fetched.
            code.Dispose();
            frame.Dispose();
            return s;
        }

    }
}
