/*
 * Reads attributes of a Python code object through GetAttribute and converts them to .NET values.
 * Each scalar getter disposes its temporary wrapper after converting it, and falls back to
 * string.Empty or -1 when the attribute is missing or not the expected wrapper type. VarNames
 * instead returns the tuple wrapper itself, undisposed, leaving its lifetime to the caller.
 */
using System;

namespace DortaTor.Vector.Scripting.Python
{
    public class PyCode : PyObject
    {
        internal PyCode(PythonInterpreter interpreter, IntPtr ptr, bool new_ref)
            : base(interpreter, ptr, new_ref)
        {
        }

        public string Name
        {
            get
            {
                // The as cast yields null for any attribute that is not a PyString, which leads to
                // the empty-string fallback.
                PyString o = GetAttribute("co_name") as PyString;
                if (o != null)
                {
                    string str = o.ToString();
                    o.Dispose();
                    return str;
                }
                return string.Empty;
            }
        }

        public string FileName
        {
            get
            {
                PyString o = GetAttribute("co_filename") as PyString;
                if (o != null)
                {
                    string str = o.ToString();
                    o.Dispose();
                    return str;
                }
                return string.Empty;
            }
        }

        public Int32 FirstLineNumber
        {
            get
            {
                PyInt o = GetAttribute("co_firstlineno") as PyInt;
                if (o != null)
                {
                    Int32 i = o.ToInt32();
                    o.Dispose();
                    return i;
                }
                // -1 marks a missing or non-integer attribute, since a real line number or
                // argument count is never negative.
                return -1;
            }
        }

        public Int32 ArgCount
        {
            get
            {
                PyInt o = GetAttribute("co_argcount") as PyInt;
                if (o != null)
                {
                    Int32 i = o.ToInt32();
                    o.Dispose();
                    return i;
                }
                return -1;
            }
        }

        public PyTuple VarNames
        {
            get
            {
                // No fallback: null when the attribute is not a tuple.
                return GetAttribute("co_varnames") as PyTuple;
            }
        }
    }
}
