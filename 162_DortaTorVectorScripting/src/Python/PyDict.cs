/*
 * Exposes a Python dict through the non-generic IDictionary interface, forwarding each operation
 * to the interpreter's dict API on the wrapped pointer. Object keys and values are cast to
 * PyObject and their Ptr passed on, so any other type fails with a NullReferenceException. The
 * string overloads use the string-keyed dict calls instead. Keys, Values and Items each wrap a
 * fresh list, and enumeration is delegated to PyDictEnumerator.
 */
using DortaTor.Vector.Scripting.Python._ApiInterfaces;
using System;
using System.Collections;

namespace DortaTor.Vector.Scripting.Python
{
    public class PyDict : PyObject, IDictionary
    {
        /// <summary>
        /// The pointer from PyDict_New is taken as a new reference, so this wrapper owns the empty
        /// dict it creates.
        /// </summary>
        internal PyDict(PythonInterpreter interpreter)
            : base(interpreter, (interpreter as IPyDictApi).PyDict_New(), true)
        {
        }

        internal PyDict(PythonInterpreter interpreter, IntPtr ptr, bool new_ref)
            : base(interpreter, ptr, new_ref)
        {
        }

        public ICollection Items
        {
            get
            {
                // Each read builds a new list holding a new reference; callers own it and should
                // dispose it, as CopyTo does.
                return new PyList(Interpreter, (Interpreter as IPyDictApi).PyDict_Items(Ptr), true);
            }
        }

        public object this[string key]
        {
            get
            {
                // false marks the looked-up pointer as borrowed, since dict lookups in the Python
                // API add no reference.
                return Interpreter.ToPyObject((Interpreter as IPyDictApi).PyDict_GetItemString(Ptr, key), false);
            }
            set
            {
                (Interpreter as IPyDictApi).PyDict_SetItemString(Ptr, key, (value as PyObject).Ptr);
            }
        }

        /// <summary>
        /// Setting an existing key replaces its value rather than failing.
        /// </summary>
        public void Add(string key, object value)
        {
            (Interpreter as IPyDictApi).PyDict_SetItemString(Ptr, key, (value as PyObject).Ptr);
        }

        public void Remove(string key)
        {
            // A missing key leaves the dict unchanged, as IDictionary.Remove does, and sets no
            // Python error.
            if ((Interpreter as IPyDictApi).PyDict_GetItemString(Ptr, key) != IntPtr.Zero && (Interpreter as IPyDictApi).PyDict_DelItemString(Ptr, key) == -1)
            {
                Interpreter.ThrowLastError();
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public IDictionaryEnumerator GetEnumerator()
        {
            return new PyDictEnumerator(this);
        }

        public object this[object key]
        {
            get
            {
                // Borrowed result again, as in the string-keyed getter.
                return Interpreter.ToPyObject((Interpreter as IPyDictApi).PyDict_GetItem(Ptr, (key as PyObject).Ptr), false);
            }
            set
            {
                // -1 from the set call signals a Python error, which is raised here.
                if ((Interpreter as IPyDictApi).PyDict_SetItem(Ptr, (key as PyObject).Ptr, (value as PyObject).Ptr) == -1)
                {
                    Interpreter.ThrowLastError();
                }
            }
        }

        public void Remove(object key)
        {
            // Checking Contains first makes a missing key a no-op, matching the string overload.
            if (Contains(key) && (Interpreter as IPyDictApi).PyDict_DelItem(Ptr, (key as PyObject).Ptr) == -1)
            {
                Interpreter.ThrowLastError();
            }
        }

        public bool Contains(object key)
        {
            // The call returns 1 or 0 for found or not found, and -1 on error; only 0 and 1 reach
            // Convert.ToBoolean.
            int ret = (Interpreter as IPyDictApi).PyDict_Contains(Ptr, (key as PyObject).Ptr);
            if (ret > -1)
            {
                return Convert.ToBoolean(ret);
            }

            Interpreter.ThrowLastError();
            return false;
        }

        public void Clear()
        {
            (Interpreter as IPyDictApi).PyDict_Clear(Ptr);
        }

        public ICollection Values
        {
            get
            {
                return new PyList(Interpreter, (Interpreter as IPyDictApi).PyDict_Values(Ptr), true);
            }
        }

        public void Add(object key, object value)
        {
            // An existing key's value is replaced rather than rejected as a duplicate.
            if ((Interpreter as IPyDictApi).PyDict_SetItem(Ptr, (key as PyObject).Ptr, (value as PyObject).Ptr) == -1)
            {
                Interpreter.ThrowLastError();
            }
        }

        public ICollection Keys
        {
            get
            {
                return new PyList(Interpreter, (Interpreter as IPyDictApi).PyDict_Keys(Ptr), true);
            }
        }

        public bool IsFixedSize
        {
            get
            {
                return false;
            }
        }

        public bool IsSynchronized
        {
            get
            {
                return false;
            }
        }

        public int Count
        {
            get
            {
                return (Interpreter as IPyDictApi).PyDict_Size(Ptr);
            }
        }

        public void CopyTo(Array array, int index)
        {
            // Keys and values come from two separate lists paired by position i; entry i goes to
            // array slot index + i, so with index 2 and three keys slots 2, 3 and 4 are filled.
            PyList keys = Keys as PyList;
            PyList values = Values as PyList;
            for (int i = 0; i < keys.Count; ++i)
            {
                array.SetValue(new DictionaryEntry(keys[i], values[i]), index + i);
            }
            keys.Dispose();
            values.Dispose();
        }

        public object SyncRoot
        {
            get
            {
                // No synchronisation object is offered, consistent with IsSynchronized returning
                // false.
                return null;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            // The explicit IEnumerable version hands out the same enumerator type as the public
            // GetEnumerator.
            return new PyDictEnumerator(this);
        }
    }
}
