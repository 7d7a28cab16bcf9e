/*
 * Wraps a Python frame object and reads its code object and current line number through attribute
 * lookups on the frame.
 */
using System;

namespace DortaTor.Vector.Scripting.Python
{
    public class PyFrame : PyObject
    {
        internal PyFrame(PythonInterpreter interpreter, IntPtr ptr, bool new_ref)
            : base(interpreter, ptr, new_ref)
        {
        }

        public PyCode Code
        {
            get
            {
                // The returned code wrapper holds a new reference that the caller must dispose; it
                // is null when f_code is absent or is not a code object.
                return GetAttribute("f_code") as PyCode;
            }
        }

        public int LineNumber
        {
            get
            {
                // The temporary integer wrapper is disposed after reading. -1 means f_lineno is
                // missing or is not an integer.
                PyInt p_no = GetAttribute("f_lineno") as PyInt;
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
    }
}
