using DortaTor.Vector.Scripting.Python._ApiInterfaces;
using System;

namespace DortaTor.Vector.Scripting.Python
{
    /// <summary>
    /// This is the base class of all Python objects.
    /// </summary>
    public abstract class PyObject : IDisposable
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="interpreter">The PythonInterpreter this object is tied to.</param>
        internal PyObject(PythonInterpreter interpreter) : this(interpreter, IntPtr.Zero, false)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="interpreter">The PythonInterpreter this object is tied to.</param>
        /// <param name="ptr">The pointer to the underlying Python object.</param>
        /// <param name="new_ref">Whether a new python object is created. If true, the destructor will decrement the Python interpreter reference count.</param>
        internal PyObject(PythonInterpreter interpreter, IntPtr ptr, bool new_ref)
        {
            Interpreter = interpreter;
            Ptr = ptr;
            IsNewRef = new_ref;
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        ~PyObject()
        {
            // The finalizer calls Py_DecRef on the finalizer thread, outside any interpreter
            // locking shown here.
            Dispose(false);
        }

        private bool disposed = false;

        /// <summary>
        /// Gets the unmanaged Python object pointer.
        /// </summary>
        public IntPtr Ptr { get; private set; }

        /// <summary>
        /// Specifies if this object represents a New python object. 
        /// If true, this object will decrement Python's reference count on destruction.
        /// </summary>
        public bool IsNewRef { get; private set; }

        /// <summary>
        /// Returns the object attributes as a list of strings. If no attributes exist, this returns a null list.
        /// </summary>
        public PyList Dir
        {
            get
            {
                // An unset pointer returns null instead of calling into Python.
                if (new IntPtr().Equals(Ptr))
                {
                    return null;
                }
                else
                {
                    return Interpreter.ToPyObject( ((IPyObjectApi)Interpreter).PyObject_Dir(Ptr), true ) as PyList;
                }
            }
        }

        protected internal PythonInterpreter Interpreter { get; }

        /// <summary>
        /// Called after a Python API call has taken over this object's reference, so cleanup must
        /// not decrement it again.
        /// </summary>
        internal void StealRef()
        {
            IsNewRef = false;
        }

        /// <summary>
        /// Releases the unmanaged resources.
        /// </summary>
        /// <param name="disposing">True if called from Dispose().</param>
        protected virtual void Dispose(Boolean disposing)
        {
            // Guarded so Dispose and the finalizer decrement at most once.
            if (!disposed)
            {
                CleanUp();
                disposed = true;
            }
        }

        protected void SetPtr(IntPtr ptr, bool new_ref)
        {
            // Setting the same pointer again keeps it alive; a different pointer releases the old
            // one first.
            if (!Ptr.Equals(ptr))
            {
                CleanUp();
            }
            else if (IsNewRef && new_ref)
            {
                Interpreter.Py_DecRef(ptr);
            }
            Ptr = ptr;
            IsNewRef = new_ref;
        }

        protected void CleanUp()
        {
            // Borrowed references are never decremented; only IsNewRef objects are.
            if (!new IntPtr().Equals(Ptr))
            {
                if (IsNewRef)
                {
                    Interpreter.Py_DecRef(Ptr);
                    IsNewRef = false;
                }
                this.Ptr = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Returns a string representation of this PyObject.
        /// </summary>
        public override String ToString()
        {
            // Uses Python str() of this object, not the type name.
            PyString pyStr = new PyString(Interpreter, this);
            string str = pyStr.ToString();
            pyStr.Dispose();
            return str;
        }

        /// <summary>
        /// Returns the Python type of this object, or null if the object is not initialized.
        /// </summary>
        public PyTypeObject GetPyType()
        {
            if (!new IntPtr().Equals(Ptr))
            {
                return new PyTypeObject(Interpreter, ((IPyObjectApi)Interpreter).PyObject_Type(Ptr), true);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the PyObject corresponding to the given attribute of this object, or null if no such attribute exists.
        /// </summary>
        /// <param name="attr_name">The name of the attribute to get.</param>
        /// <returns>The PyObject that corresponds to the given attribute name or null.</returns>
        public PyObject GetAttribute(String attr_name)
        {
            // HasAttr is checked first so a missing attribute returns null without leaving a
            // Python error pending.
            if ((!new IntPtr().Equals(Ptr)) && (((IPyObjectApi)Interpreter).PyObject_HasAttrString(Ptr, attr_name) != 0))
            {
                return Interpreter.ToPyObject( ((IPyObjectApi)Interpreter).PyObject_GetAttrString(Ptr, attr_name), true );
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Releases all resources used by this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
