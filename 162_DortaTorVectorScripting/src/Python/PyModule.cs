using DortaTor.Vector.Scripting.Python._ApiInterfaces;
using System;
using System.IO;

namespace DortaTor.Vector.Scripting.Python
{
    /// <summary>
    /// Represents a Python module (Python script).
    /// </summary>
    public class PyModule : PyObject
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="interpreter">The PythonInterpreter this object is tied to.</param>
        internal PyModule(PythonInterpreter interpreter) : base(interpreter)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="interpreter">The PythonInterpreter this object is tied to.</param>
        /// <param name="file_name">The file name of the module to be imported.</param>
        internal PyModule(PythonInterpreter interpreter, String file_name) : base(interpreter)
        {
            // Import failure throws from the constructor through ThrowLastError.
            Import(file_name);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="interpreter">The PythonInterpreter this object is tied to.</param>
        /// <param name="ptr">The pointer to the underlying Python object.</param>
        /// <param name="new_ref">Whether a new python object is created. If true, the destructor will decrement the Python interpreter reference count.</param>
        internal PyModule(PythonInterpreter interpreter, IntPtr ptr, bool new_ref) : base(interpreter, ptr, new_ref)
        {
            // Wrapping an existing pointer does not count as imported, so Methods stays null and
            // GetDict returns null.
            Imported = false;
        }

        /// <summary>
        /// Returns the name of this module.
        /// </summary>
        public string Name
        {
            get
            {
                PyString pyName = GetAttribute("__name__") as PyString;
                if (pyName != null)
                {
                    string res = pyName.ToString();
                    pyName.Dispose();
                    return res;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Returns the full path to this module.
        /// </summary>
        public string FileName
        {
            get
            {
                PyString pyFile = GetAttribute("__file__") as PyString;
                if (pyFile != null)
                {
                    string res = pyFile.ToString();
                    pyFile.Dispose();
                    return res;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Specifies whether this module is currently imported.
        /// </summary>
        public bool Imported { get; private set; }

        /// <summary>
        /// If imported, this property lists the methods that are defined in this module.
        /// </summary>
        public PyList Methods { get; private set; }

        /// <summary>
        /// Imports a Python module by file name.
        /// </summary>
        /// <param name="file_name">The file name of the module to be imported. This is typically something like myscript.py, where myscript corresponds to the Python module name, and .py is the file extension that identifies a Python script.</param>
        /// <returns>Returns true if succeeded. Otherwise returns false.</returns>
        public bool Import(string file_name)
        {
            IntPtr ptr;
            IntPtr modDict;

            // The module name is the file name without extension, e.g. "C:\\s\\calc.py" becomes
            // "calc".
            string module_name = Path.GetFileNameWithoutExtension(file_name);

            // Releases any module held before so its reference and Methods are not leaked.
            Close();

            // Check to see if the module is already imported
            modDict = ((IPyImportApi)Interpreter).PyImport_GetModuleDict();

            // Borrowed reference from sys.modules; reload returns a new reference on success.
            ptr = ((IPyDictApi)Interpreter).PyDict_GetItemString(modDict, module_name);


            // import the module if it is not already loaded
            if ( ptr != IntPtr.Zero )
            {
                ptr = ((IPyImportApi)Interpreter).PyImport_ReloadModule(ptr);
            }
            else
            {
                // The import statement will fail if the folder the python
                // script is located in is not in sys.path.
                string file_path = Path.GetDirectoryName(file_name);
                // Backslashes and single quotes are escaped so the path stays a valid Python
                // string literal.
                string escaped_path = (file_path ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'");

                // The directory is put first on sys.path so this script wins over modules with the
                // same name elsewhere.
                Interpreter.PyRun_SimpleString("import sys");
                Interpreter.PyRun_SimpleString(String.Format(
                    "if ('{0}' not in sys.path): sys.path.insert(0,'{0}')",
                    escaped_path));

                ptr = ((IPyImportApi)Interpreter).PyImport_ImportModule(module_name);
            }

            return _SetUpModule(ptr);
        }

        /// <summary>
        /// Reload the currently imported Python module.
        /// </summary>
        /// <returns>True if succeeded.</returns>
        public bool Reload()
        {
            IntPtr ptr;
            IntPtr modDict;

            string module_name = Path.GetFileNameWithoutExtension(FileName);

            // An empty name means there is no __file__, so the module was never imported.
            if (!("".Equals(module_name)))
            {
                // Close clears Ptr, so FileName must be read before this call.
                Close();

                modDict = ((IPyImportApi)Interpreter).PyImport_GetModuleDict();

                ptr = ((IPyDictApi)Interpreter).PyDict_GetItemString(modDict, module_name);

                // If the module has left sys.modules, ptr stays zero and _SetUpModule reports the
                // failure.
                if (ptr != IntPtr.Zero)
                {
                    ptr = ((IPyImportApi)Interpreter).PyImport_ReloadModule(ptr);
                }
            }
            else
            {
                throw new PyException("Error reloading non-imported module.");
            }

            return _SetUpModule(ptr);
        }

        /// <summary>
        /// Returns a dictionary object that contains keys and values corresponding to the module 
        /// name space.
        /// </summary>
        /// <returns>The dictionary object of the module's name space.</returns>
        public PyDict GetDict()
        {
            PyDict res = null;
            if (Imported)
            {
                // Create a PyDict object from the returned pointer (the function returns a borrowed reference).
                res = new PyDict(Interpreter, ((IPyModuleApi)Interpreter).PyModule_GetDict(Ptr), false);
            }
            return res;
        }

        /// <summary>
        /// If this module is imported, returns the PyMethod corresponding to the given method name, or null if no
        /// such method exists.
        /// </summary>
        /// <param name="method_name">The name of the method to return.</param>
        /// <returns>The corresponding PyMethod object or null.</returns>
        public PyMethod GetMethod(String method_name)
        {
            PyDict ns = GetDict();
            if (ns != null)
            {
                // Lookup comes from the borrowed dict; the PyMethod is checked for being callable
                // before it is returned.
                PyMethod method = ns[method_name] as PyMethod;
                ns.Dispose();
                if (method != null)
                {
                    if (((IPyObjectApi)Interpreter).PyCallable_Check(method.Ptr) == 1)
                    {
                        return method;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Closes this Python module.
        /// </summary>
        public void Close()
        {
            if (Imported)
            {
                if (Methods != null)
                {
                    Methods.Dispose();
                    Methods = null;
                }
                // Drops the module reference and sets Ptr to zero.
                CleanUp();
                Imported = false;
            }
        }

        /// <summary>
        /// Releases unmananged resources used by this object.
        /// </summary>
        /// <param name="disposing">True if called from Dispose().</param>
        protected override void Dispose(Boolean disposing)
        {
            // Methods holds its own references and is released here before the module itself.
            if (Methods != null)
            {
                Methods.Dispose();
                Methods = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns true if the module can be successfully imported and sets various properties.
        /// </summary>
        /// <param name="module_ptr">Pointer to a Python module object.</param>
        private bool _SetUpModule(IntPtr module_ptr)
        {
            if(module_ptr != IntPtr.Zero)
            {
                // Methods is built from the pointer before SetPtr takes ownership of it.
                Methods = _GetMethods(Interpreter, module_ptr);
                SetPtr(module_ptr, true);
                Imported = true;
            }
            else
            {
                if (Methods != null)
                {
                    Methods.Dispose();
                    Methods = null;
                }
                // Throws if Python reported an error; otherwise the method returns false.
                Interpreter.ThrowLastError();
                Imported = false;
            }
            return Imported;
        }

        /// <summary>
        /// Returns a sorted list of PyMethod objcets that are defined in the given python module.
        /// </summary>
        /// <param name="interpreter">The PythonInterpreter object this module object is tied to.</param>
        /// <param name="module_ptr">The pointer to the underlying Python module.</param>
        /// <returns>Sorted list of PyMethod objcets that are defined in the given python module.</returns>
        private static PyList _GetMethods(PythonInterpreter interpreter, IntPtr module_ptr)
        {
            if (new IntPtr().Equals(module_ptr))
            {
                throw new PyException("Cannot retrieve methods using a null module pointer.");
            }
            else
            {
                PyList methods = interpreter.CreatePyList();
                // Only functions whose __module__ equals this module's name are kept, so imported
                // helpers are skipped.
                PyString id = interpreter.ToPyObject(((IPyObjectApi)interpreter).PyObject_GetAttrString(module_ptr, "__name__"), true) as PyString;
                if (id != null)
                {
                    string moduleName = id.ToString();
                    PyDict nameSpace = new PyDict(interpreter, ((IPyModuleApi)interpreter).PyModule_GetDict(module_ptr), false);
                    foreach (System.Collections.DictionaryEntry element in nameSpace)
                    {
                        PyMethod method = element.Value as PyMethod;
                        if (method != null && method.ModuleName.Equals(moduleName) && ((IPyObjectApi)interpreter).PyCallable_Check(method.Ptr) == 1)
                        {
                            // Insertion sort by name with ordinal-style string.Compare keeps the
                            // list ordered as it grows.
                            for (int i = 0; i < methods.Count; i++)
                            {
                                if (string.Compare(method.Name, (methods[i] as PyMethod).Name) < 0)
                                {
                                    // Insert and Add do not steal references, so the list and the
                                    // method wrapper each hold one.
                                    methods.Insert(i, method);
                                    method.Dispose();
                                    method = null;
                                    break;
                                }
                            }
                            if (method != null)
                            {
                                methods.Add(method);
                            }
                        }
                        if (method != null)
                        {
                            method.Dispose();
                        }
                    }
                    id.Dispose();
                    nameSpace.Dispose();
                }
                // If the module has no __name__, the list comes back empty.
                return methods;
            }
        }
    }
}
