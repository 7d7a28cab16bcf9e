/*
 * Wraps a Python array object built from a .NET primitive array, or adopted from an existing
 * pointer, through the interpreter's array API. Each typed constructor tags its values with a type
 * code from one of two enum tables, chosen by the numpy flag. _SetArray asks the interpreter to
 * build the Python array and adopts the returned pointer, or raises the interpreter's last error.
 * Reading back, ElementType maps the array's code to a .NET type using the same table, and ToArray
 * allocates an array of that type and Length for the interpreter to fill.
 */
using DortaTor.Vector.Scripting.Python._ApiInterfaces;
using System;

namespace DortaTor.Vector.Scripting.Python
{
    public class PyArray : PyObject
    {
        /// <summary>
        /// Selects which code table the constructors and ElementType use; both must read the same
        /// table, because one number means different types in each, e.g. 2 is NPY_UBYTE here but
        /// PyArray_SBYTE in the other.
        /// </summary>
        private bool numpy = true;

        /// <summary>
        /// Codes follow declaration order from 0: NPY_BOOL is 0, NPY_FLOAT 11, NPY_DOUBLE 12,
        /// NPY_CHAR 23, and NPY_USERDEF is set explicitly to 256; inserting or reordering a member
        /// shifts every later code.
        /// </summary>
        private enum NPY_TYPES
        {
            NPY_BOOL = 0,
            NPY_BYTE,
            NPY_UBYTE,
            NPY_SHORT,
            NPY_USHORT,
            NPY_INT,
            NPY_UINT,
            NPY_LONG,
            NPY_ULONG,
            NPY_LONGLONG,
            NPY_ULONGLONG,
            NPY_FLOAT,
            NPY_DOUBLE,
            NPY_LONGDOUBLE,
            NPY_CFLOAT,
            NPY_CDOUBLE,
            NPY_CLONGDOUBLE,
            NPY_OBJECT,
            NPY_STRING,
            NPY_UNICODE,
            NPY_VOID,
            NPY_NTYPES,
            NPY_NOTYPE,
            NPY_CHAR,
            NPY_USERDEF = 256
        }

        /// <summary>
        /// Second code table, numbered 0 to 14 in declaration order, e.g. PyArray_FLOAT is 8 and
        /// PyArray_DOUBLE is 9.
        /// </summary>
        private enum PyArray_TYPES
        {
            PyArray_CHAR = 0,
            PyArray_UBYTE,
            PyArray_SBYTE,
            PyArray_SHORT,
            PyArray_USHORT,
            PyArray_INT,
            PyArray_UINT,
            PyArray_LONG,
            PyArray_FLOAT,
            PyArray_DOUBLE,
            PyArray_CFLOAT,
            PyArray_CDOUBLE,
            PyArray_OBJECT,
            PyArray_NTYPES,
            PyArray_NOTYPE
        }

        internal PyArray(PythonInterpreter interpreter, params char[] values)
            : base(interpreter)
        {
            // Each typed constructor follows this pattern: the element type of the params array
            // picks the code, so the values keep their .NET width when converted.
            _SetArray(values, (numpy) ? (int)NPY_TYPES.NPY_CHAR : (int)PyArray_TYPES.PyArray_CHAR);
        }

        internal PyArray(PythonInterpreter interpreter, params double[] values)
            : base(interpreter)
        {
            _SetArray(values, (numpy) ? (int)NPY_TYPES.NPY_DOUBLE : (int)PyArray_TYPES.PyArray_DOUBLE);
        }

        internal PyArray(PythonInterpreter interpreter, params float[] values)
            : base(interpreter)
        {
            _SetArray(values, (numpy) ? (int)NPY_TYPES.NPY_FLOAT : (int)PyArray_TYPES.PyArray_FLOAT);
        }

        internal PyArray(PythonInterpreter interpreter, params int[] values)
            : base(interpreter)
        {
            // int values are tagged LONG rather than INT; on reading back both LONG and INT map to
            // Int32, so ToArray yields Int32 elements either way.
            _SetArray(values, (numpy) ? (int)NPY_TYPES.NPY_LONG : (int)PyArray_TYPES.PyArray_LONG);
        }

        internal PyArray(PythonInterpreter interpreter, params short[] values)
            : base(interpreter)
        {
            _SetArray(values, (numpy) ? (int)NPY_TYPES.NPY_SHORT : (int)PyArray_TYPES.PyArray_SHORT);
        }

        internal PyArray(PythonInterpreter interpreter, params byte[] values)
            : base(interpreter)
        {
            _SetArray(values, (numpy) ? (int)NPY_TYPES.NPY_UBYTE : (int)PyArray_TYPES.PyArray_UBYTE);
        }

        internal PyArray(PythonInterpreter interpreter, params uint[] values)
            : base(interpreter)
        {
            _SetArray(values, (numpy) ? (int)NPY_TYPES.NPY_UINT : (int)PyArray_TYPES.PyArray_UINT);
        }

        internal PyArray(PythonInterpreter interpreter, params ushort[] values)
            : base(interpreter)
        {
            _SetArray(values, (numpy) ? (int)NPY_TYPES.NPY_USHORT : (int)PyArray_TYPES.PyArray_USHORT);
        }

        /// <summary>
        /// Adopts an existing pointer without converting any values; new_ref is passed to the base
        /// unchanged, and the numpy flag keeps its default.
        /// </summary>
        internal PyArray(PythonInterpreter interpreter, IntPtr ptr, bool new_ref)
            : base(interpreter, ptr, new_ref)
        {
        }

        public Int32 Length
        {
            get
            {
                // Asked of the interpreter on every read, so it follows the Python object rather
                // than a cached count.
                return (Interpreter as IPyArrayApi).PyArray_Size(Ptr);
            }
        }

        public Type ElementType
        {
            get
            {
                if (numpy)
                {
                    return _GetNumpyType();
                }
                else
                {
                    return _GetNumericType();
                }
            }
        }

        public Array ToArray()
        {
            // Element type and length are both queried from the interpreter here; a nonzero result
            // from the copy raises the last error, and null is returned only if ThrowLastError
            // returns.
            Array arr = Array.CreateInstance(ElementType, Length);
            if ((Interpreter as IPyArrayApi).PyArray_ToArray(Ptr, arr) == 0)
            {
                return arr;
            }
            else
            {
                Interpreter.ThrowLastError();
                return null;
            }
        }

        private void _SetArray(Array values, Int32 type)
        {
            IntPtr arr_ptr = (Interpreter as _ApiInterfaces.IPyArrayApi).PyArray_FromArray(values, type);

            // A zero pointer means the interpreter could not create the array; otherwise passing
            // true adopts the pointer as a new reference held by this wrapper.
            if (!IntPtr.Zero.Equals(arr_ptr))
            {
                SetPtr(arr_ptr, true);
                return;
            }

            Interpreter.ThrowLastError();
        }

        private Type _GetNumpyType()
        {
            NPY_TYPES type = (NPY_TYPES)(Interpreter as IPyArrayApi).PyArray_GetType(Ptr);
            // Codes without a case, such as NPY_BOOL or NPY_ULONG, fall to the PyException naming
            // the enum member; e.g. code 7 reads as NPY_LONG and returns Int32.
            switch (type)
            {
                case NPY_TYPES.NPY_CHAR: return typeof(Char);
                case NPY_TYPES.NPY_DOUBLE: return typeof(Double);
                case NPY_TYPES.NPY_FLOAT: return typeof(Single);
                case NPY_TYPES.NPY_INT:
                case NPY_TYPES.NPY_LONG: return typeof(Int32);
                case NPY_TYPES.NPY_SHORT: return typeof(Int16);
                case NPY_TYPES.NPY_UBYTE: return typeof(Byte);
                case NPY_TYPES.NPY_UINT: return typeof(UInt32);
                case NPY_TYPES.NPY_USHORT: return typeof(UInt16);
            }
            throw new PyException(string.Format("Error in PyArray._GetNumpyType(). Type '{0}' is not supported.", type.ToString()));
        }

        private Type _GetNumericType()
        {
            PyArray_TYPES type = (PyArray_TYPES)(Interpreter as IPyArrayApi).PyArray_GetType(Ptr);
            // Same mapping over the second table; e.g. code 9 reads as PyArray_DOUBLE and returns
            // Double, while PyArray_SBYTE or PyArray_OBJECT throw.
            switch (type)
            {
                case PyArray_TYPES.PyArray_CHAR: return typeof(Char);
                case PyArray_TYPES.PyArray_DOUBLE: return typeof(Double);
                case PyArray_TYPES.PyArray_FLOAT: return typeof(Single);
                case PyArray_TYPES.PyArray_INT:
                case PyArray_TYPES.PyArray_LONG: return typeof(Int32);
                case PyArray_TYPES.PyArray_SHORT: return typeof(Int16);
                case PyArray_TYPES.PyArray_UBYTE: return typeof(Byte);
                case PyArray_TYPES.PyArray_UINT: return typeof(UInt32);
                case PyArray_TYPES.PyArray_USHORT: return typeof(UInt16);
            }
            throw new PyException(string.Format("Error in PyArray._GetNumericType(). Type '{0}' is not supported.",
                                                type.ToString()));
        }
    }
}
