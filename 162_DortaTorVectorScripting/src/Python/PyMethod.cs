using DortaTor.Vector.Scripting.Python._ApiInterfaces;
using System;
using System.Collections;
using System.IO;

namespace DortaTor.Vector.Scripting.Python
{
    /// <summary>
    /// Represents a Python method.
    /// </summary>
    public class PyMethod : PyObject
    {
        /// <summary>
        /// Empty means calls run in the process's current directory.
        /// </summary>
        private string runDir;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="interpreter">The PythonInterpreter this object is tied to.</param>
        /// <param name="ptr">The pointer to the underlying Python object.</param>
        /// <param name="new_ref">Whether a new python object is created. If true, the destructor will decrement the Python interpreter reference count.</param>
        internal PyMethod(PythonInterpreter interpreter, IntPtr ptr, bool new_ref) : base(interpreter, ptr, new_ref)
        {
            // Never null; the RunDirectory setter ignores null.
            runDir = string.Empty;
        }

        /// <summary>
        /// Returns the doc string of this method.
        /// </summary>
        public string Doc
        {
            get
            {
                // func_doc and func_name are Python 2 function attribute names.
                PyString doc = GetAttribute("func_doc") as PyString;
                if (doc != null)
                {
                    string res = doc.ToString();
                    doc.Dispose();
                    return res;
                }
                else
                {
                    return string.Empty;
                }
            }
        }
        
        /// <summary>
        /// Returns the name of this method.
        /// </summary>
        public string Name
        {
            get
            {
                PyString name = GetAttribute("func_name") as PyString;
                if (name != null)
                {
                    string res = name.ToString();
                    name.Dispose();
                    return res;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Returns the name of the module in which this method is defined.
        /// </summary>
        public string ModuleName
        {
            get
            {
                PyString moduleName = GetAttribute("__module__") as PyString;
                if (moduleName != null)
                {
                    string res = moduleName.ToString();
                    moduleName.Dispose();
                    return res;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Returns the Python code object corresponding to this method.
        /// </summary>
        public PyCode Code
        {
            get
            {
                return GetAttribute("func_code") as PyCode;
            }
        }

        /// <summary>
        /// Gets the declaration of this python method, including input parameter names.
        /// </summary>
        public string Declaration
        {
            get
            {
                // Only the first ArgCount names in co_varnames are parameters; the rest are
                // locals.
                PyCode c = Code;
                if (c != null)
                {
                    PyTuple varNames = c.VarNames;
                    int nParams = c.ArgCount;
                    string[] pNames = new string[nParams];
                    for (int i = 0; i < nParams; i++)
                    {
                        pNames[i] = varNames[i].ToString();
                    }
                    varNames.Dispose();
                    c.Dispose();
                    // Example: a function f(a, b) gives "f ( a, b )".
                    return String.Format("{0} ( {1} )", Name, String.Join(", ", pNames));
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Used to specify the working directory for the python script.
        /// </summary>
        public string RunDirectory
        {
            get { return runDir; }
            set
            {
                // Null is ignored so runDir stays non-null; an empty string clears it.
                if(value!=null)
                {
                    runDir = value;
                }
            }
        }

        /// <summary>
        /// This is a convenience method. It wraps the 'Invoke' member.
        /// It will create a Python tuple object and populate it with the given arguments
        /// nor condidering tuple arguments. 
        /// It will call the Python object (assumes a callable Python object, throws exception otherwise).
        /// It will populate the retvals paramaters with the correct return values.
        /// This method throws an exception if there was an error in the called Python code or the call 
        /// was invalid.
        /// </summary>
        /// <param name="args">IConvertible arguments for this python method as an IList interface which accepts tuple input arguments, PyObjects.</param>
        /// <param name="retvals">List of IConvertible return variables to this method.</param>
        public void Invoke(IList args, IList retvals)
        { 
            int argCount = 0;
            // Each argument can cover several tuple positions. Example: argument lengths 1 and 3
            // give argCount 4.
            foreach(IPyConvertible arg in args)
            {
                argCount += arg.TupleLength;
            }

            int retCount = 0;
            foreach(IPyConvertible retval in retvals)
            {
                retCount += retval.TupleLength;
            }

            PyTuple pyargs;

            if (argCount > 0)
            {
                // Create list of PyObject arguments.
                PyList pyargList = Interpreter.CreatePyList();
                int j = 0;
                foreach (IPyConvertible arg in args)
                {
                    var argTuple = arg.ToPyTuple(Interpreter);
                    // Assigning the slice [j, j+len) on the list appends the converted values in
                    // order, since j equals the current list length.
                    pyargList[ j, j + arg.TupleLength ] = argTuple;
                    j += arg.TupleLength;
                    argTuple.Dispose();
                }
                // Convert list to tuple.
                pyargs = pyargList.ToTuple();
                pyargList.Dispose();
            }
            else
            {
                pyargs = Interpreter.CreatePyTuple(0);
            }

            // Call python method here.
            PyTuple pyretvals = Invoke(pyargs);

            // check count of return values
            if (retCount == pyretvals.Count)
            {

                // Convert return values to CLI values.
                int j = 0;
                foreach(IPyConvertible retval in retvals)
                {
                    // Each return value takes its TupleLength items in order from the result
                    // tuple.
                    PyTuple pyslice = pyretvals[ j, j + retval.TupleLength ] as PyTuple;
                    retval.FromPyTuple(Interpreter, pyslice);
                    j += retval.TupleLength;
                    pyslice.Dispose();
                }
            }
            else
            {
                string msg = String.Format("Return value count ({0}) does not match the number of return values ({1}) from Python method \"{2}.{3}\".",
                    retCount, pyretvals.Count, ModuleName, Name);
                pyargs.Dispose();
                pyretvals.Dispose();
                throw new PyException(msg);
            }

            pyargs.Dispose();
            pyretvals.Dispose();
        }

        /// <summary>
        /// Calls a Python method with the given arguments.
        /// </summary>
        /// <param name="args">The python method arguments as a PyTuple</param>
        /// <returns> a PyTuple object containing the return value(s). There must be an exact match between the number of the Python method's arguments and args.</returns>
        public PyTuple Invoke(PyTuple args)
        {
            PyObject retObj = null;
            string origRunDir = null;
            // The working directory is process-wide, so it is switched only for the call and
            // restored right after it.
            if (runDir != string.Empty && Directory.Exists(runDir))
            {
                origRunDir = Environment.CurrentDirectory;
                Environment.CurrentDirectory = runDir;
            }
            // Null or empty args call with no argument tuple.
            if (args != null && args.Count > 0)
            {
                retObj = Interpreter.ToPyObject(((IPyObjectApi)Interpreter).PyObject_CallObject(Ptr, args.Ptr), true );
            }
            else
            {
                retObj = Interpreter.ToPyObject( ((IPyObjectApi)Interpreter).PyObject_CallObject(Ptr, IntPtr.Zero), true );
            }
            if (origRunDir != null)
            {
                // Restored before errors are checked, so a failing Python call does not leave the
                // directory changed.
                Environment.CurrentDirectory = origRunDir;
            }

            // Throws the Python error, including when the call returned null.
            Interpreter.ThrowLastError();

            if (retObj != null)
            {
                // A tuple result is returned as-is, so multiple Python return values map
                // one-to-one; any other single result is wrapped in a one-element tuple.
                if (retObj.GetType().Equals(typeof(PyTuple)))
                {
                    return retObj as PyTuple;
                }
                else
                {
                    // Wrapping steals retObj's reference into the new tuple.
                    return Interpreter.CreatePyTuple(retObj);
                }
            }
            else
            {
                // A null result with no pending error gives an empty tuple.
                return Interpreter.CreatePyTuple(0);
            }
        }

        /// <summary>
        /// Calls a Python method with no arguments. 
        /// </summary>
        /// <returns>a PyTuple object containing the return value(s). This method must not have any arguments.</returns>
        public PyTuple Invoke()
        {
            return Invoke(null);
        }

        /// <summary>
        /// Returns the name of this method.
        /// </summary>
        /// <returns>The name of this method</returns>
        public override String ToString()
        {
            return Name;
        }
    }
}
