/*
 * Binds a Python 2.6-style C API, exported by one native library, and a few array routines from a
 * second library, as static P/Invoke methods using the Cdecl convention. Every object handle and
 * every C string crosses as a raw IntPtr. Callers must therefore marshal strings into unmanaged
 * null-terminated memory themselves, and must track which results are new references to release
 * with Py_DecRef and which are borrowed. Py_Initialize or Py_InitializeEx must run before the
 * other interpreter calls, and Py_Finalize ends that use. Two managed helpers wrap the private
 * version entry points and turn their native strings into managed ones.
 */
using System.Runtime.InteropServices;

namespace DortaTor.Vector.Scripting.Python.Fenvira2p6
{
	/// <summary>
	/// This class needs to remain internal/package-private due to complications
	/// with exposing the variable-length list of arguments of PyRun_*.
	/// </summary>
	internal static class FenviraApi2p6
	{
		/// <summary>
		/// Every interpreter entry point binds to this name; the runtime resolves it lazily, so a
		/// missing library surfaces as DllNotFoundException on the first call rather than when the
		/// class loads.
		/// </summary>
		private const string LibraryName = "fenvira26.dll";

		/// <summary>
		/// Only the Arrays group binds here, and each of its methods sets EntryPoint because its
		/// managed name differs from the exported symbol.
		/// </summary>
		private const string ArrayLibraryName = "adipyarray26.dll";

		// Execution

		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int PyRun_SimpleString(System.IntPtr command);

		// Reference Counters

		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern void Py_IncRef(System.IntPtr o);

		/// <summary>
		/// Releases one reference; pair it only with new references, never with borrowed results
		/// such as PyTuple_GetItem, PyList_GetItem, PyDict_GetItem or PyModule_GetDict, or the
		/// object is freed while still owned elsewhere.
		/// </summary>
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern void Py_DecRef(System.IntPtr o);

		// Exceptions
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern System.IntPtr PyErr_Occurred();

		/// <summary>
		/// Discards the pending exception without inspecting it; the C API expects no exception to
		/// be pending when the next call is made, so clear or fetch it once a zero or -1 result has
		/// been handled.
		/// </summary>
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern void PyErr_Clear();

		/// <summary>
		/// Moves the pending type, value and traceback into the three slots and clears the
		/// indicator; each slot receives a new reference or stays zero, so release every non-zero
		/// pointer with Py_DecRef afterwards.
		/// </summary>
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern void PyErr_Fetch(ref System.IntPtr ptype, ref System.IntPtr pvalue, ref System.IntPtr ptraceback);

		// Module import

		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern System.IntPtr PyImport_ImportModule(System.IntPtr name);

		/// <summary>
		/// The globals, locals and fromlist handles may be IntPtr.Zero; a non-empty fromlist makes
		/// the call return the named submodule instead of the top-level package.
		/// </summary>
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern System.IntPtr PyImport_ImportModuleEx(System.IntPtr name, System.IntPtr globals, System.IntPtr locals, System.IntPtr fromlist);

		/// <summary>
		/// Unlike PyImport_ImportModule, the name is a Python string object rather than a C string;
		/// the result is a new reference, or zero on failure.
		/// </summary>
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern System.IntPtr PyImport_Import(System.IntPtr name);

		/// <summary>
		/// Re-executes an already imported module object and returns a new reference, or zero with
		/// an exception pending.
		/// </summary>
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern System.IntPtr PyImport_ReloadModule(System.IntPtr m);

		/// <summary>
		/// Returns a borrowed reference and creates an empty module entry when the name is absent,
		/// so its result must not go to Py_DecRef.
		/// </summary>
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern System.IntPtr PyImport_AddModule(System.IntPtr name);

		/// <summary>
		/// Borrowed reference to the interpreter's table of loaded modules keyed by name; do not
		/// release it.
		/// </summary>
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern System.IntPtr PyImport_GetModuleDict();

		// Generic Object Wrapper

		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int PyObject_HasAttr(System.IntPtr o, System.IntPtr attr_name);

		/// <summary>
		/// Returns 1 or 0 and does not raise; the String variants take a C char pointer, while the
		/// others take a Python string object as the name.
		/// </summary>
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int PyObject_HasAttrString(System.IntPtr o, System.IntPtr attr_name);

		/// <summary>
		/// New reference to the attribute, or zero with an exception pending when it is missing.
		/// </summary>
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern System.IntPtr PyObject_GetAttr(System.IntPtr o, System.IntPtr attr_name);

		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern System.IntPtr PyObject_GetAttrString(System.IntPtr o, System.IntPtr attr_name);

		/// <summary>
		/// Returns 0 on success and -1 on failure; v is not stolen, so the caller still owns its
		/// reference.
		/// </summary>
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int PyObject_SetAttr(System.IntPtr o, System.IntPtr attr_name, System.IntPtr v);

		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int PyObject_SetAttrString(System.IntPtr o, System.IntPtr attr_name, System.IntPtr v);

		/// <summary>
		/// Returns -1 with an exception pending when the attribute cannot be removed.
		/// </summary>
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int PyObject_DelAttr(System.IntPtr o, System.IntPtr attr_name);

		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int PyObject_DelAttrString(System.IntPtr o, System.IntPtr attr_name);

		/// <summary>
		/// Yields a new string object; read its characters with PyString_AsString before releasing
		/// it.
		/// </summary>
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern System.IntPtr PyObject_Str(System.IntPtr o);

		/// <summary>
		/// Returns 1 or 0 and cannot fail.
		/// </summary>
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int PyCallable_Check(System.IntPtr o);

		/// <summary>
		/// args must be a tuple, or zero for a call with no arguments; the result is a new
		/// reference, or zero with an exception pending.
		/// </summary>
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern System.IntPtr PyObject_CallObject(System.IntPtr callable_object, System.IntPtr args);

		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern System.IntPtr PyObject_Type(System.IntPtr o);

		/// <summary>
		/// New list reference holding the names, or zero on failure.
		/// </summary>
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern System.IntPtr PyObject_Dir(System.IntPtr o);

		// Sequences

		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int PySequence_Size(System.IntPtr o);

		/// <summary>
		/// Returns a new reference, unlike PyTuple_GetItem and PyList_GetItem, so the caller must
		/// release it.
		/// </summary>
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern System.IntPtr PySequence_GetItem(System.IntPtr o, int i);

		/// <summary>
		/// Does not steal v, unlike the tuple and list SetItem calls below.
		/// </summary>
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int PySequence_SetItem(System.IntPtr o, int i, System.IntPtr v);

		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int PySequence_DelItem(System.IntPtr o, int i);

		/// <summary>
		/// Returns 1 if found, 0 if not, and -1 on error.
		/// </summary>
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int PySequence_Contains(System.IntPtr o, System.IntPtr value);

		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int PySequence_Index(System.IntPtr o, System.IntPtr value);

		/// <summary>
		/// i1 is inclusive and i2 exclusive: slicing (a, b, c, d) with 1 and 3 gives (b, c).
		/// </summary>
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern System.IntPtr PySequence_GetSlice(System.IntPtr o, int i1, int i2);

		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int PySequence_SetSlice(System.IntPtr o, int i1, int i2, System.IntPtr v);

		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern System.IntPtr PySequence_List(System.IntPtr o);

		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern System.IntPtr PySequence_Tuple(System.IntPtr o);

		// Integer

		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern System.IntPtr PyInt_FromLong(int ival);

		/// <summary>
		/// -1 is both a valid value and the error signal, so when it comes back check
		/// PyErr_Occurred to tell them apart.
		/// </summary>
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int PyInt_AsLong(System.IntPtr o);

		// Float

		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern System.IntPtr PyFloat_FromDouble(double v);

		/// <summary>
		/// Like PyInt_AsLong, -1.0 doubles as the error signal and needs a PyErr_Occurred check.
		/// </summary>
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern double PyFloat_AsDouble(System.IntPtr pyfloat);

		// String

		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern System.IntPtr PyString_FromString(System.IntPtr v);

		/// <summary>
		/// Points into the string object's own buffer: read it with Marshal.PtrToStringAnsi while
		/// the object lives, and never free or change it.
		/// </summary>
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern System.IntPtr PyString_AsString(System.IntPtr str);

		// Tuple

		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern System.IntPtr PyTuple_New(int len);

		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int PyTuple_Size(System.IntPtr p);

		/// <summary>
		/// Borrowed reference; valid only while the tuple holds it.
		/// </summary>
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern System.IntPtr PyTuple_GetItem(System.IntPtr p, int pos);

		/// <summary>
		/// Steals the reference to o even on failure; meant for filling each slot of a tuple fresh
		/// from PyTuple_New once.
		/// </summary>
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int PyTuple_SetItem(System.IntPtr p, int pos, System.IntPtr o);

		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern System.IntPtr PyTuple_GetSlice(System.IntPtr p, int low, int high);

		// List

		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern System.IntPtr PyList_New(int len);

		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int PyList_Size(System.IntPtr list);

		/// <summary>
		/// Borrowed reference, like PyTuple_GetItem.
		/// </summary>
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern System.IntPtr PyList_GetItem(System.IntPtr list, int pos);

		/// <summary>
		/// Steals o and releases whatever the slot held before.
		/// </summary>
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int PyList_SetItem(System.IntPtr list, int pos, System.IntPtr o);

		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern System.IntPtr PyList_GetSlice(System.IntPtr list, int low, int high);

		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int PyList_SetSlice(System.IntPtr list, int low, int high, System.IntPtr itemlist);

		/// <summary>
		/// Unlike PyList_SetItem, Insert and Append do not steal item; the caller still releases
		/// its own reference.
		/// </summary>
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int PyList_Insert(System.IntPtr list, int index, System.IntPtr item);

		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int PyList_Append(System.IntPtr list, System.IntPtr item);

		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int PyList_Sort(System.IntPtr list);

		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int PyList_Reverse(System.IntPtr list);

		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern System.IntPtr PyList_AsTuple(System.IntPtr list);

		// Dictionary

		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern System.IntPtr PyDict_New();

		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern void PyDict_Clear(System.IntPtr p);

		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int PyDict_Contains(System.IntPtr p, System.IntPtr key);

		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern System.IntPtr PyDict_Copy(System.IntPtr p);

		/// <summary>
		/// Does not steal key or val; the dictionary takes its own references.
		/// </summary>
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int PyDict_SetItem(System.IntPtr p, System.IntPtr key, System.IntPtr val);

		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int PyDict_SetItemString(System.IntPtr p, System.IntPtr key, System.IntPtr val);

		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int PyDict_DelItem(System.IntPtr p, System.IntPtr key);

		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int PyDict_DelItemString(System.IntPtr p, System.IntPtr key);

		/// <summary>
		/// Borrowed reference; a missing key returns zero without setting an exception, so zero
		/// here is not an error.
		/// </summary>
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern System.IntPtr PyDict_GetItem(System.IntPtr p, System.IntPtr key);

		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern System.IntPtr PyDict_GetItemString(System.IntPtr p, System.IntPtr key);

		/// <summary>
		/// Items, Keys and Values each return a new list reference.
		/// </summary>
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern System.IntPtr PyDict_Items(System.IntPtr p);

		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern System.IntPtr PyDict_Keys(System.IntPtr p);

		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern System.IntPtr PyDict_Values(System.IntPtr p);

		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int PyDict_Size(System.IntPtr p);

		// Method

		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern System.IntPtr PyMethod_New(System.IntPtr func, System.IntPtr self, System.IntPtr cls);

		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern System.IntPtr PyMethod_Class(System.IntPtr meth);

		// Module

		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern System.IntPtr PyModule_New(System.IntPtr name);

		/// <summary>
		/// Borrowed reference to the module's namespace dictionary; do not release it.
		/// </summary>
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern System.IntPtr PyModule_GetDict(System.IntPtr module);

		/// <summary>
		/// Returns a char pointer owned by the module; do not free it.
		/// </summary>
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern System.IntPtr PyModule_GetName(System.IntPtr module);

		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern System.IntPtr PyModule_GetFilename(System.IntPtr module);

		/// <summary>
		/// Steals the reference to value on success, so do not release it afterwards.
		/// </summary>
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int PyModule_AddObject(System.IntPtr module, System.IntPtr name, System.IntPtr value);

		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int PyModule_AddIntConstant(System.IntPtr module, System.IntPtr name, int value);

		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int PyModule_AddStringConstant(System.IntPtr module, System.IntPtr name, System.IntPtr value);

		// Initialization and finalization

		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern void Py_Initialize();

		/// <summary>
		/// Passing 0 skips installing the interpreter's signal handlers; 1 behaves like
		/// Py_Initialize.
		/// </summary>
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern void Py_InitializeEx(int initsigs);

		/// <summary>
		/// Nonzero once the interpreter is initialized; checking it lets callers skip a second
		/// initialization.
		/// </summary>
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int Py_IsInitialized();

		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern void Py_Finalize();

		// Other entry points

		[DllImport(LibraryName, EntryPoint = "Py_GetVersion", CallingConvention = CallingConvention.Cdecl)]
		private static extern System.IntPtr _Py_GetVersion();

		/// <summary>
		/// Points into static storage owned by the interpreter; do not free it.
		/// </summary>
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern System.IntPtr Py_GetPrefix();

		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern void Py_SetPrefix(System.IntPtr value);

		/// <summary>
		/// The string must stay valid and unchanged while the interpreter runs, so do not free it
		/// after the call.
		/// </summary>
		[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
		public static extern void Py_SetPythonHome(System.IntPtr value);

		// Arrays

		[DllImport(ArrayLibraryName, EntryPoint = "DalleZa_GetVersion", CallingConvention = CallingConvention.Cdecl)]
		private static extern System.IntPtr _PyArray_GetVersion();

		[DllImport(ArrayLibraryName, EntryPoint = "DalleZaArray_Import", CallingConvention = CallingConvention.Cdecl)]
		public static extern int PyArray_Import();

		[DllImport(ArrayLibraryName, EntryPoint = "DalleZaArray_Size", CallingConvention = CallingConvention.Cdecl)]
		public static extern int PyArray_Size(System.IntPtr o);

		[DllImport(ArrayLibraryName, EntryPoint = "DalleZaArray_GetType", CallingConvention = CallingConvention.Cdecl)]
		public static extern int PyArray_GetType(System.IntPtr o);

		/// <summary>
		/// values is caller-owned memory that must stay valid and fixed in place for the duration
		/// of the call.
		/// </summary>
		[DllImport(ArrayLibraryName, EntryPoint = "DalleZaArray_FromArray", CallingConvention = CallingConvention.Cdecl)]
		public static extern System.IntPtr PyArray_FromArray(System.IntPtr values, int length, int type);

		/// <summary>
		/// The caller supplies the values buffer and its length, and keeps ownership of it.
		/// </summary>
		[DllImport(ArrayLibraryName, EntryPoint = "DalleZaArray_ToArray", CallingConvention = CallingConvention.Cdecl)]
		public static extern int PyArray_ToArray(System.IntPtr o, System.IntPtr values, int length);

		// Helper Methods

		public static string Py_GetVersion()
        {
            // Reads the native version text through the private entry point; the pointer is only
            // read here, never freed.
            System.IntPtr ptr = _Py_GetVersion();
            // PtrToStringAnsi returns null for a zero pointer, so this check makes the helper
            // return an empty string instead of null.
            if (!System.IntPtr.Zero.Equals(ptr))
            {
                return Marshal.PtrToStringAnsi(ptr);
            }
            return string.Empty;
        }

		public static string PyArray_GetVersion()
		{
			// Same pattern as Py_GetVersion, but reads from the array library, so the first call
			// loads that second library.
			System.IntPtr ptr = _PyArray_GetVersion();
			if (!System.IntPtr.Zero.Equals(ptr))
			{
				return Marshal.PtrToStringAnsi(ptr);
			}
			return string.Empty;
		}
	}
}
