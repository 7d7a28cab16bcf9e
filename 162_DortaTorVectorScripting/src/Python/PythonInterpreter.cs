using DortaTor.Vector.Scripting.Python._ApiInterfaces;
using System;
using System.Collections.Generic;

namespace DortaTor.Vector.Scripting.Python
{
    /// <summary>
    /// This object represents a Python interpreter.
    /// Most functions fail if the interpreter has not been initialized by calling Initialize().
    /// </summary>
    public abstract class PythonInterpreter
    {
        /// <summary>
        /// Specifies whether the interpreter has been initialized.
        /// </summary>
        public abstract bool IsInitialized { get;  }

        /// <summary>
        /// Specifies the Python version.
        /// </summary>
        public abstract string Version { get; }

        /// <summary>
        /// Initializes the interpreter.
        /// </summary>
        /// <returns>True if initialized.</returns>
        public abstract bool Initialize();

        /// <summary>
        /// Initializes the interpreter.
        /// </summary>
        /// <param name="imports"> Specifies whether to include PyWinForms, PyWin32, and NumPy PackageOptions.</param>
        /// <returns>True if initialized.</returns>
        public abstract bool Initialize(PackageOptions imports);

        /// <summary>
        /// Closes the interpreter and all imported python scripts.
        /// </summary>
        public abstract void Close();

        /// <summary>
        /// Execute a Python command in the interpreter
        /// </summary>
        /// <param name="command">Python command as a string</param>
        /// <returns>return value of the python execution</returns>
        public abstract int PyRun_SimpleString(string command);

        /// <summary>
        /// Imports a Python script.
        /// </summary>
        /// <param name="file_name">The path and name of the Python script.</param>
        /// <returns>The imported Python module.</returns>
        public abstract PyModule ImportPyModule(string file_name);

        //#################################################################################
        #region Objects Creators
        /// <summary>
        /// Creates a Python integer object.
        /// </summary>
        /// <param name="value">The value of the integer object.</param>
        /// <returns>The created Python integer object.</returns>
        public abstract PyInt CreatePyInt(Int32 value);

        /// <summary>
        /// Creates a Python floating poing number.
        /// </summary>
        /// <param name="value">The value of the floating point object.</param>
        /// <returns>The created Python floating point object.</returns>
        public abstract PyFloat CreatePyFloat(double value);

        /// <summary>
        /// Creates a Python string.
        /// </summary>
        /// <param name="value">The string that is to become a Python string.</param>
        /// <returns>The desired Python string.</returns>
        public abstract PyString CreatePyString(string value);

        /// <summary>
        /// Creates a PyTuple of a specified size.
        /// </summary>
        /// <param name="count">The tuple size (the number of elements it will have).</param>
        /// <returns>The created PyTuple instance.</returns>
        public abstract PyTuple CreatePyTuple(Int32 count);

        /// <summary>
        /// Creates a PyTuple from a list of PyObject objects.
        /// </summary>
        /// <param name="values">The PyObject objects to be stored in the created tuple.</param>
        /// <returns>The created PyTuple instance.</returns>
        public abstract PyTuple CreatePyTuple(params PyObject[] values);

        /// <summary>
        /// Creates a PyList.
        /// </summary>
        /// <returns>The created PyList.</returns>
        public abstract PyList CreatePyList();

        /// <summary>
        /// Creates a PyList.
        /// </summary>
        /// <param name="count">The initial number of elements in the list.</param>
        /// <returns>The created PyList.</returns>
        public abstract PyList CreatePyList(Int32 count);

        /// <summary>
        /// Creates a PyList.
        /// </summary>
        /// <param name="values">The initial list contents.</param>
        /// <returns>The created PyList.</returns>
        public abstract PyList CreatePyList(params PyObject[] values);

        /// <summary>
        /// Creates a Python dictionary.
        /// </summary>
        /// <returns>A Python dictionary with no elements.</returns>
        public abstract PyDict CreatePyDict();

        /// <summary>
        /// Creates a Python list from a set of values.
        /// </summary>
        /// <param name="values">The values to build the array from.</param>
        /// <returns>An array containing the initial values..</returns>
        public abstract PyArray CreatePyArray(params char[] values);

        /// <summary>
        /// Creates a Python list from a set of values.
        /// </summary>
        /// <param name="values">The values to build the array from.</param>
        /// <returns>An array containing the initial values..</returns>
        public abstract PyArray CreatePyArray(params double[] values);

        /// <summary>
        /// Creates a Python list from a set of values.
        /// </summary>
        /// <param name="values">The values to build the array from.</param>
        /// <returns>An array containing the initial values..</returns>
        public abstract PyArray CreatePyArray(params float[] values);

        /// <summary>
        /// Creates a Python list from a set of values.
        /// </summary>
        /// <param name="values">The values to build the array from.</param>
        /// <returns>An array containing the initial values..</returns>
        public abstract PyArray CreatePyArray(params Int32[] values);

        /// <summary>
        /// Creates a Python list from a set of values.
        /// </summary>
        /// <param name="values">The values to build the array from.</param>
        /// <returns>An array containing the initial values..</returns>
        public abstract PyArray CreatePyArray(params Int16[] values);

        /// <summary>
        /// Creates a Python list from a set of values.
        /// </summary>
        /// <param name="values">The values to build the array from.</param>
        /// <returns>An array containing the initial values..</returns>
        public abstract PyArray CreatePyArray(params Byte[] values);

        /// <summary>
        /// Creates a Python list from a set of values.
        /// </summary>
        /// <param name="values">The values to build the array from.</param>
        /// <returns>An array containing the initial values..</returns>
        public abstract PyArray CreatePyArray(params UInt32[] values);

        /// <summary>
        /// Creates a Python list from a set of values.
        /// </summary>
        /// <param name="values">The values to build the array from.</param>
        /// <returns>An array containing the initial values..</returns>
        public abstract PyArray CreatePyArray(params UInt16[] values);
        #endregion
        //#################################################################################

        /// <summary>
        /// The type of build used by this interpreter.
        /// </summary>
        public enum InterpreterBuildType
        {
            /// <summary>
            /// Represents the standard Python interpreter.
            /// </summary>
            Python,

            /// <summary>
            /// Represents the enhanced Python interpreter.
            /// </summary>
            FenviRa
        }

        /// <summary>
        /// Extra packages that can be loaded during Initialize.
        /// </summary>
        public enum PackageOptions
        {
            None,
            NumPy
        }

        /// <summary>
        /// Returns the name of this interpreter.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Returns the build type of this interpreter.
        /// </summary>
        public InterpreterBuildType BuildType { get; }

        /// <summary>
        /// Returns the directory in which the Python interpreter is installed.
        /// </summary>
        public String InterpreterDirectory { get; protected set; }

        /// <summary>
        /// Converts every key and value to a Python string. An empty input returns an empty
        /// dictionary without any interpreter check.
        /// </summary>
        public PyDict CreatePyDict(Dictionary<string, string> dict)
        {
            PyDict pydict = this.CreatePyDict();
            PythonInterpreter interp;

            foreach (KeyValuePair<string,string> kvp in dict)
            {
                // The strings are created on the last registered interpreter, not on this
                // instance, and only if that interpreter is a FenviRa build.
                int pycount = PythonManager.Interpreters.Count;
                if (pycount > 0)
                {
                    if (PythonManager.Interpreters[pycount-1].BuildType == InterpreterBuildType.FenviRa)
                    {
                        interp = PythonManager.Interpreters[pycount - 1];
                    }
                    else
                    {
                        // Throws as soon as the first pair is reached, leaving the partly built
                        // dictionary undisposed.
                        throw (new ArgumentOutOfRangeException("No acceptable FenviRa version found! (Found " + pycount.ToString() + " interpreters total) "));
                    }
                }
                else
                {
                    throw (new ArgumentOutOfRangeException("No acceptable FenviRa version found! (Found " + pycount.ToString() + " interpreters total) "));
                }

                PyString pyKey = new PyString(interp, kvp.Key);
                PyString pyVal = new PyString(interp, kvp.Value);
                // Add receives new references; whether it takes them over depends on PyDict.
                pydict.Add(pyKey, pyVal);
            }

            return pydict;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">The name of the interpreter as a string.</param>
        /// <param name="buildType">The build type used by this interpreter.</param>
        internal PythonInterpreter(string name, InterpreterBuildType buildType)
        {
            this.Name = name;
            this.BuildType = buildType;
        }

        /// <summary>
        /// Throws only when the interpreter reports a pending error; otherwise it returns quietly,
        /// so callers still need their own null checks.
        /// </summary>
        internal void ThrowLastError()
        {
            PyAPIException ex = GetLastError();
            if(ex != null)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns null when no Python error is pending.
        /// </summary>
        internal abstract PyAPIException GetLastError();
        /// <summary>
        /// new_ref tells the wrapper whether it owns the reference and must decrement it on
        /// cleanup.
        /// </summary>
        internal abstract PyObject ToPyObject(IntPtr ptr, bool new_ref);
        internal abstract void Py_IncRef(IntPtr o);
        internal abstract void Py_DecRef(IntPtr o);
        internal abstract object GetApiInterface(Type apiType);
    }
}
