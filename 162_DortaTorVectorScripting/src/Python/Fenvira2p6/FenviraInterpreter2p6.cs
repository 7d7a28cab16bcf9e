/*
 * Connects a managed Python-interpreter abstraction to a native interpreter library that sits in a
 * directory found through the registry. The constructor reads the install root, loads two native
 * libraries by full path and caches their version strings. Initialize sets the home directory,
 * starts the runtime and can import the array extension; Close reads any pending error, finalizes,
 * then throws that error. The creation methods build wrapper objects tied to this interpreter.
 * GetApiInterface hands out this same instance for each API interface it implements, and most
 * interface members forward IntPtr arguments unchanged or copy managed strings into temporary ANSI
 * buffers. GetLastError turns a pending native error into an exception, and ToPyObject picks a
 * wrapper class from an object's type text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

using DortaTor.Vector.Scripting.Python._ApiInterfaces;

using Microsoft.Win32;

namespace DortaTor.Vector.Scripting.Python.Fenvira2p6
{
	/// <summary>
	/// Implements every listed API interface so that GetApiInterface can return this one instance
	/// for each of them; the interface members are explicit, so they are reachable only through an
	/// interface reference.
	/// </summary>
	class FenviraInterpreter2p6
		: PythonInterpreter
		, DortaTor.Vector.Scripting.Python._ApiInterfaces.IPyImportApi
		, DortaTor.Vector.Scripting.Python._ApiInterfaces.IPyObjectApi
		, DortaTor.Vector.Scripting.Python._ApiInterfaces.IPySequenceApi
		, DortaTor.Vector.Scripting.Python._ApiInterfaces.IPyIntApi
		, DortaTor.Vector.Scripting.Python._ApiInterfaces.IPyFloatApi
		, DortaTor.Vector.Scripting.Python._ApiInterfaces.IPyStringApi
		, DortaTor.Vector.Scripting.Python._ApiInterfaces.IPyTupleApi
		, DortaTor.Vector.Scripting.Python._ApiInterfaces.IPyListApi
		, DortaTor.Vector.Scripting.Python._ApiInterfaces.IPyDictApi
		, DortaTor.Vector.Scripting.Python._ApiInterfaces.IPyMethodApi
		, DortaTor.Vector.Scripting.Python._ApiInterfaces.IPyModuleApi
		, DortaTor.Vector.Scripting.Python._ApiInterfaces.IPyArrayApi
	{
		#region // Private Members //

		/// <summary>
		/// Interpreter version text, read once in the constructor and returned by Version without
		/// another native call.
		/// </summary>
		String version;
		/// <summary>
		/// Version text reported by the array library, read in the constructor right after the
		/// interpreter version.
		/// </summary>
		String pyArrayVersion;

		#endregion

		internal FenviraInterpreter2p6()
			: base("FenviRa 2.6", PythonInterpreter.InterpreterBuildType.FenviRa)
		{
			// Any failure in this block, including the missing-path case below, leaves the
			// constructor as a PyException carrying the original message and inner exception.
			try
			{
				// The install root comes from the local-machine registry; GetValue returns null
				// when the key or value is absent, which leads to the else branch.
				object pyPath = Microsoft.Win32.Registry.GetValue(
					"HKEY_LOCAL_MACHINE\\SOFTWARE\\DortaTor\\Common", "Path",
					null);
				if (null != pyPath)
				{
					// For a root of D:\Tools the interpreter directory becomes D:\Tools\FenviRa26;
					// Initialize later passes this same directory to _SetPythonHome.
					this.InterpreterDirectory = System.IO.Path.Combine(pyPath.ToString(), "FenviRa26");

					// Both libraries are loaded by full path from the interpreter directory before
					// the first call into FenviraApi2p6 below.
					Kernal32.LoadLibrary(System.IO.Path.Combine(this.InterpreterDirectory, "fenvira26.dll"));
					Kernal32.LoadLibrary(System.IO.Path.Combine(this.InterpreterDirectory, "adipyarray26.dll"));

					// Both version strings are queried unconditionally, so construction needs the
					// array library even when NumPy is never imported.
					this.version = FenviraApi2p6.Py_GetVersion();
					this.pyArrayVersion = FenviraApi2p6.PyArray_GetVersion();
				}
				else
					throw new System.DllNotFoundException("FenviRa 2.6 path not found.");
			}
			catch (System.Exception e)
			{
				// The DllNotFoundException thrown above is caught here as well, so callers see
				// only PyException from construction.
				throw new PyException(e.Message, e);
			}
		}

		#region // Public Methods //

		#region -- PythonInterpreter Methods --

		public override Boolean IsInitialized
		{
			// Any nonzero value from the native call counts as initialized.
			get { return (0 != FenviraApi2p6.Py_IsInitialized()); }
		}

		public override String Version
		{
			get { return this.version; }
		}

		public override Boolean Initialize()
		{
			// Starts the runtime with PackageOptions.None, so the array extension import is
			// skipped.
			return this.Initialize(PythonInterpreter.PackageOptions.None);
		}

		public override Boolean Initialize(PythonInterpreter.PackageOptions imports)
		{
			// In the Python C API the home directory must be set before Py_Initialize, so the
			// runtime starts from the directory found in the constructor.
			_SetPythonHome(this.InterpreterDirectory);
			FenviraApi2p6.Py_Initialize();
			// PackageOptions is tested as a bit flag: if imports is NumPy combined with any other
			// option, the AND is still nonzero and the array import runs.
			if (0 != (imports & PythonInterpreter.PackageOptions.NumPy))
			{
				FenviraApi2p6.PyArray_Import();
			}
			
			// An error left pending by startup or by the array import is checked here through
			// ThrowLastError before the result is reported.
			this.ThrowLastError();

			return this.IsInitialized;
		}

		public override void Close()
		{
			// GetLastError reads live Python objects, so it runs before Py_Finalize; the exception
			// is thrown only after finalizing, so shutdown happens whether or not an error was
			// pending.
			PyException pye = this.GetLastError();

			FenviraApi2p6.Py_Finalize();

			if (pye != null)
				throw pye;
		}

		private static void _SetPythonHome(String value)
		{
			// The path is converted to an ANSI buffer because the native entry point takes a char
			// pointer.
			FenviraApi2p6.Py_SetPythonHome(Marshal.StringToHGlobalAnsi(value));
		}

		public override Int32 PyRun_SimpleString(String command)
		{
			// The command is copied into an unmanaged ANSI buffer for the native call; a null
			// command becomes a zero pointer.
			IntPtr p_command = Marshal.StringToHGlobalAnsi(command);

			Int32 p_int_result = FenviraApi2p6.PyRun_SimpleString(p_command);

			// The buffer is released before ThrowLastError, so an exception thrown there does not
			// skip the release.
			Marshal.FreeHGlobal(p_command);

			this.ThrowLastError();

			// The native status is returned as is; in the Python C API 0 means success and -1
			// means the code raised an exception.
			return p_int_result;
		}

		#endregion

		#region -- Creation Methods --

		public override PyModule ImportPyModule(String file_name)
		{
			// Each creation method passes this interpreter to the wrapper's constructor, which
			// ties the wrapper to this runtime.
			return new PyModule(this, file_name);
		}

		public override PyInt CreatePyInt(Int32 value)
		{
			return new DortaTor.Vector.Scripting.Python.PyInt(this, value);
		}

		public override PyFloat CreatePyFloat(Double value)
		{
			return new DortaTor.Vector.Scripting.Python.PyFloat(this, value);
		}

		public override PyString CreatePyString(String value)
		{
			return new DortaTor.Vector.Scripting.Python.PyString(this, value);
		}

		public override PyTuple CreatePyTuple(Int32 count)
		{
			return new DortaTor.Vector.Scripting.Python.PyTuple(this, count);
		}

		/// <summary>
		/// CreatePyTuple(3) binds to the Int32 overload, while a call with PyObject arguments such
		/// as CreatePyTuple(a, b, c) binds to this params overload.
		/// </summary>
		public override PyTuple CreatePyTuple(params PyObject[] values)
		{
			return new DortaTor.Vector.Scripting.Python.PyTuple(this, values);
		}

		public override PyList CreatePyList()
		{
			return new DortaTor.Vector.Scripting.Python.PyList(this);
		}

		public override PyList CreatePyList(Int32 count)
		{
			return new DortaTor.Vector.Scripting.Python.PyList(this, count);
		}

		public override PyList CreatePyList(params PyObject[] values)
		{
			return new DortaTor.Vector.Scripting.Python.PyList(this, values);
		}

		public override PyDict CreatePyDict()
		{
			return new DortaTor.Vector.Scripting.Python.PyDict(this);
		}

		/// <summary>
		/// There is one overload per element type, so a call such as CreatePyArray(1.0, 2.0) binds
		/// to the double overload and the typed array reaches the PyArray constructor.
		/// </summary>
		public override PyArray CreatePyArray(params char[] values)
		{
			return new DortaTor.Vector.Scripting.Python.PyArray(this, values);
		}

		public override PyArray CreatePyArray(params double[] values)
		{
			return new DortaTor.Vector.Scripting.Python.PyArray(this, values);
		}

		public override PyArray CreatePyArray(params float[] values)
		{
			return new DortaTor.Vector.Scripting.Python.PyArray(this, values);
		}

		public override PyArray CreatePyArray(params int[] values)
		{
			return new DortaTor.Vector.Scripting.Python.PyArray(this, values);
		}

		public override PyArray CreatePyArray(params short[] values)
		{
			return new DortaTor.Vector.Scripting.Python.PyArray(this, values);
		}

		public override PyArray CreatePyArray(params byte[] values)
		{
			return new DortaTor.Vector.Scripting.Python.PyArray(this, values);
		}

		public override PyArray CreatePyArray(params uint[] values)
		{
			return new DortaTor.Vector.Scripting.Python.PyArray(this, values);
		}

		public override PyArray CreatePyArray(params ushort[] values)
		{
			return new DortaTor.Vector.Scripting.Python.PyArray(this, values);
		}

		#endregion

		#endregion

		#region // Internal Methods //

		/// <summary>
		/// Returns null when no error is pending; otherwise builds a PyAPIException from the
		/// fetched type, value and traceback and clears the runtime's error state.
		/// </summary>
		internal override PyAPIException GetLastError()
		{
			String message = null;
			String stackTrace = null;
			IntPtr p_type = IntPtr.Zero;
			IntPtr p_val = IntPtr.Zero;
			IntPtr p_tb = IntPtr.Zero;

			// PyErr_Fetch hands this method the three references and resets the pending error; any
			// of them can come back zero, which ToPyObject maps to null.
			FenviraApi2p6.PyErr_Fetch(ref p_type, ref p_val, ref p_tb);

			// The wrappers are built with new_ref true because the fetched references now belong
			// to this method; each one is disposed once its text has been read.
			PyObject py_type = this.ToPyObject(p_type, true);
			if (py_type != null)
			{
				PyObject py_val = this.ToPyObject(p_val, true);

				// If the traceback pointer does not resolve to a PyTraceBack wrapper, the method
				// builds the shorter message with no stack trace.
				PyTraceBack py_tb = this.ToPyObject(p_tb, true) as PyTraceBack;
				if (py_tb != null)
				{
					// A value of None also maps to null in ToPyObject, so an error raised without
					// a value takes the else branch.
					if (py_val != null)
					{
						// The message names the error type, plus the function and line recorded by
						// this traceback entry, then the value on an indented line after a blank
						// line.
						message = String.Format("Python error \"{0}\" in function \"{1}\" at line #{2}.\n\n    {3}",
							py_type, py_tb.Frame.Code.Name, py_tb.LineNumber, py_val);
						stackTrace = "Stack Trace:\n\n" + py_tb.GetStackTrace();
						py_val.Dispose();
					}
					else
					{
						message = String.Format("Python error \"{0}\" in function \"{1}\" at line #{2}.",
							py_type, py_tb.Frame.Code.Name, py_tb.LineNumber);
						stackTrace = "Stack Trace:\n\n" + py_tb.GetStackTrace();
					}
					py_tb.Dispose();
				}
				else
				{
					if (py_val != null)
					{
						message = String.Format("Python error \"{0}\" - {1}", py_type, py_val);
						py_val.Dispose();
					}
					else
					{
						message = String.Format("Python error \"{0}\"", py_type);
					}
					// Without a traceback the stack trace is the empty string rather than null.
					stackTrace = String.Empty;
				}

				py_type.Dispose();

				// After this no error is pending, so a later call returns null until a new error
				// occurs.
				FenviraApi2p6.PyErr_Clear();

				return new PyAPIException(message, stackTrace);
			}

			return null;
		}

		internal override PyObject ToPyObject(IntPtr ptr, Boolean new_ref)
		{
			// A zero pointer yields null without calling into the runtime.
			if (IntPtr.Zero.Equals(ptr))
				return null;

			// PyObject_Type returns a new reference, so the temporary type wrapper owns it and is
			// disposed as soon as its text is read.
			PyTypeObject type = new PyTypeObject(this, FenviraApi2p6.PyObject_Type(ptr), true);
			// The type text is upper-cased to match the upper-case case labels, so letter case is
			// ignored; a text that differs in any other way goes to PyUnknown.
			String type_name = type.ToString().ToUpper();
			type.Dispose();

			switch (type_name)
			{
				// The array extension's type and the NumPy ndarray type both map to PyArray.
				case "<TYPE 'ARRAY'>":
					return new PyArray(this, ptr, new_ref);
				case "<TYPE 'CODE'>":
					return new PyCode(this, ptr, new_ref);
				case "<TYPE 'DICT'>":
					return new PyDict(this, ptr, new_ref);
				case "<TYPE 'FLOAT'>":
					return new PyFloat(this, ptr, new_ref);
				case "<TYPE 'FRAME'>":
					return new PyFrame(this, ptr, new_ref);
				// Plain Python functions are wrapped as PyMethod.
				case "<TYPE 'FUNCTION'>":
					return new PyMethod(this, ptr, new_ref);
				case "<TYPE 'INT'>":
					return new PyInt(this, ptr, new_ref);
				case "<TYPE 'LIST'>":
					return new PyList(this, ptr, new_ref);
				case "<TYPE 'MODULE'>":
					return new PyModule(this, ptr, new_ref);
				case "<TYPE 'NUMPY.NDARRAY'>":
					return new PyArray(this, ptr, new_ref);
				// None gives the same null result as a zero pointer, so callers cannot tell the
				// two apart.
				case "<TYPE 'NONETYPE'>":
					return null;
				case "<TYPE 'STR'>":
					return new PyString(this, ptr, new_ref);
				case "<TYPE 'TRACEBACK'>":
					return new PyTraceBack(this, ptr, new_ref);
				case "<TYPE 'TUPLE'>":
					return new PyTuple(this, ptr, new_ref);
				case "<TYPE 'TYPE'>":
					return new PyTypeObject(this, ptr, new_ref);
				default:
					return new PyUnknown(this, ptr, new_ref);
			}
		}

		/// <summary>
		/// Both reference-count members forward directly to the native library.
		/// </summary>
		internal override void Py_IncRef(IntPtr o)
		{
			FenviraApi2p6.Py_IncRef(o);
		}

		internal override void Py_DecRef(IntPtr o)
		{
			FenviraApi2p6.Py_DecRef(o);
		}

		internal override object GetApiInterface(Type apiType)
		{
			// The interpreter itself is returned when it implements apiType; for any other type
			// Convert.ChangeType throws InvalidCastException.
			return apiType.IsInstanceOfType(this) ? this : System.Convert.ChangeType(this, apiType);
		}

		#endregion

		#region -- PyImportApi Members --

		/// <summary>
		/// The name lives in a temporary ANSI buffer only for the call. A zero result means the
		/// import failed, and nothing is raised here, so the caller must check the pointer and the
		/// pending error.
		/// </summary>
		IntPtr IPyImportApi.PyImport_ImportModule(String name)
		{
			IntPtr p_name = Marshal.StringToHGlobalAnsi(name);

			IntPtr p_module = FenviraApi2p6.PyImport_ImportModule(p_name);

			Marshal.FreeHGlobal(p_name);

			return p_module;
		}

		/// <summary>
		/// The IntPtr-based import members pass their arguments through unchanged, so name must
		/// already be a Python object pointer.
		/// </summary>
		IntPtr IPyImportApi.PyImport_ImportModuleEx(IntPtr name, IntPtr globals, IntPtr locals, IntPtr fromlist)
		{
			return FenviraApi2p6.PyImport_ImportModuleEx(name, globals, locals, fromlist);
		}

		IntPtr IPyImportApi.PyImport_Import(IntPtr name)
		{
			return FenviraApi2p6.PyImport_Import(name);
		}

		IntPtr IPyImportApi.PyImport_ReloadModule(IntPtr m)
		{
			return FenviraApi2p6.PyImport_ReloadModule(m);
		}

		IntPtr IPyImportApi.PyImport_AddModule(IntPtr name)
		{
			return FenviraApi2p6.PyImport_AddModule(name);
		}

		IntPtr IPyImportApi.PyImport_GetModuleDict()
		{
			return FenviraApi2p6.PyImport_GetModuleDict();
		}

		#endregion

		#region -- PyObject Methods --

		Int32 IPyObjectApi.PyObject_HasAttr(IntPtr o, IntPtr attr_name)
		{
			return FenviraApi2p6.PyObject_HasAttr(o, attr_name);
		}

		/// <summary>
		/// The *String variants differ from the IntPtr ones only in copying attr_name into a
		/// temporary ANSI buffer that is freed before returning.
		/// </summary>
		Int32 IPyObjectApi.PyObject_HasAttrString(IntPtr o, String attr_name)
		{
			IntPtr p_attr_name = Marshal.StringToHGlobalAnsi(attr_name);

			Int32 p_int_result = FenviraApi2p6.PyObject_HasAttrString(o, p_attr_name);

			Marshal.FreeHGlobal(p_attr_name);

			return p_int_result;
		}

		IntPtr IPyObjectApi.PyObject_GetAttr(IntPtr o, IntPtr attr_name)
		{
			return FenviraApi2p6.PyObject_GetAttr(o, attr_name);
		}

		IntPtr IPyObjectApi.PyObject_GetAttrString(IntPtr o, String attr_name)
		{
			IntPtr p_attr_name = Marshal.StringToHGlobalAnsi(attr_name);

			IntPtr p_obj = FenviraApi2p6.PyObject_GetAttrString(o, p_attr_name);

			Marshal.FreeHGlobal(p_attr_name);

			return p_obj;
		}

		Int32 IPyObjectApi.PyObject_SetAttr(IntPtr o, IntPtr attr_name, IntPtr v)
		{
			return FenviraApi2p6.PyObject_SetAttr(o, attr_name, v);
		}

		Int32 IPyObjectApi.PyObject_SetAttrString(IntPtr o, String attr_name, IntPtr v)
		{
			IntPtr p_attr_name = Marshal.StringToHGlobalAnsi(attr_name);

			Int32 p_int_result = FenviraApi2p6.PyObject_SetAttrString(o, p_attr_name, v);

			Marshal.FreeHGlobal(p_attr_name);

			return p_int_result;
		}

		Int32 IPyObjectApi.PyObject_DelAttr(IntPtr o, IntPtr attr_name)
		{
			return FenviraApi2p6.PyObject_DelAttr(o, attr_name);
		}

		Int32 IPyObjectApi.PyObject_DelAttrString(IntPtr o, String attr_name)
		{
			IntPtr p_attr_name = Marshal.StringToHGlobalAnsi(attr_name);

			Int32 p_int_result = FenviraApi2p6.PyObject_DelAttrString(o, p_attr_name);

			Marshal.FreeHGlobal(p_attr_name);

			return p_int_result;
		}

		IntPtr IPyObjectApi.PyObject_Str(IntPtr o)
		{
			return FenviraApi2p6.PyObject_Str(o);
		}

		Int32 IPyObjectApi.PyCallable_Check(IntPtr o)
		{
			return FenviraApi2p6.PyCallable_Check(o);
		}

		/// <summary>
		/// args is passed straight through; in the Python C API a zero pointer here means a call
		/// with no arguments.
		/// </summary>
		IntPtr IPyObjectApi.PyObject_CallObject(IntPtr callable_object, IntPtr args)
		{
			return FenviraApi2p6.PyObject_CallObject(callable_object, args);
		}

		IntPtr IPyObjectApi.PyObject_Type(IntPtr o)
		{
			return FenviraApi2p6.PyObject_Type(o);
		}

		IntPtr IPyObjectApi.PyObject_Dir(IntPtr o)
		{
			return FenviraApi2p6.PyObject_Dir(o);
		}

		#endregion

		#region -- PySequence Methods --

		/// <summary>
		/// Sequence members forward unchanged, and failure codes such as -1 reach the caller
		/// without being turned into exceptions.
		/// </summary>
		Int32 IPySequenceApi.PySequence_Size(IntPtr o)
		{
			return FenviraApi2p6.PySequence_Size(o);
		}

		IntPtr IPySequenceApi.PySequence_GetItem(IntPtr o, Int32 i)
		{
			return FenviraApi2p6.PySequence_GetItem(o, i);
		}

		Int32 IPySequenceApi.PySequence_SetItem(IntPtr o, Int32 i, IntPtr v)
		{
			return FenviraApi2p6.PySequence_SetItem(o, i, v);
		}

		Int32 IPySequenceApi.PySequence_DelItem(IntPtr o, Int32 i)
		{
			return FenviraApi2p6.PySequence_DelItem(o, i);
		}

		Int32 IPySequenceApi.PySequence_Contains(IntPtr o, IntPtr value)
		{
			return FenviraApi2p6.PySequence_Contains(o, value);
		}

		Int32 IPySequenceApi.PySequence_Index(IntPtr o, IntPtr value)
		{
			return FenviraApi2p6.PySequence_Index(o, value);
		}

		IntPtr IPySequenceApi.PySequence_GetSlice(IntPtr o, Int32 i1, Int32 i2)
		{
			return FenviraApi2p6.PySequence_GetSlice(o, i1, i2);
		}

		Int32 IPySequenceApi.PySequence_SetSlice(IntPtr o, Int32 i1, Int32 i2, IntPtr v)
		{
			return FenviraApi2p6.PySequence_SetSlice(o, i1, i2, v);
		}

		IntPtr IPySequenceApi.PySequence_List(IntPtr o)
		{
			return FenviraApi2p6.PySequence_List(o);
		}

		IntPtr IPySequenceApi.PySequence_Tuple(IntPtr o)
		{
			return FenviraApi2p6.PySequence_Tuple(o);
		}

		#endregion

		#region -- PyInt Methods --

		IntPtr IPyIntApi.PyInt_FromLong(Int32 ival)
		{
			return FenviraApi2p6.PyInt_FromLong(ival);
		}

		Int32 IPyIntApi.PyInt_AsLong(IntPtr o)
		{
			return FenviraApi2p6.PyInt_AsLong(o);
		}

		#endregion

		#region -- PyFloat Methods --

		IntPtr IPyFloatApi.PyFloat_FromDouble(Double v)
		{
			return FenviraApi2p6.PyFloat_FromDouble(v);
		}

		Double IPyFloatApi.PyFloat_AsDouble(IntPtr pyfloat)
		{
			return FenviraApi2p6.PyFloat_AsDouble(pyfloat);
		}

		#endregion

		#region -- PyString Methods --

		IntPtr IPyStringApi.PyString_FromString(String v)
		{
			IntPtr p_v = Marshal.StringToHGlobalAnsi(v);

			IntPtr p_str = FenviraApi2p6.PyString_FromString(p_v);

			Marshal.FreeHGlobal(p_v);

			return p_str;
		}

		String IPyStringApi.PyString_AsString(IntPtr str)
		{
			// A zero pointer from the native call means the object could not be read as a string.
			IntPtr new_str = FenviraApi2p6.PyString_AsString(str);
			if (!IntPtr.Zero.Equals(new_str))
				return Marshal.PtrToStringAnsi(new_str);

			// If no error turns out to be pending, the method falls through and returns an empty
			// string instead of throwing.
			this.ThrowLastError();

			return String.Empty;
		}

		#endregion

		#region -- PyTuple Methods --

		IntPtr IPyTupleApi.PyTuple_New(Int32 len)
		{
			return FenviraApi2p6.PyTuple_New(len);
		}

		Int32 IPyTupleApi.PyTuple_Size(IntPtr p)
		{
			return FenviraApi2p6.PyTuple_Size(p);
		}

		IntPtr IPyTupleApi.PyTuple_GetItem(IntPtr p, Int32 pos)
		{
			return FenviraApi2p6.PyTuple_GetItem(p, pos);
		}

		/// <summary>
		/// In the Python C API this call takes over the caller's reference to o even on failure, so
		/// the caller must not release it afterward.
		/// </summary>
		Int32 IPyTupleApi.PyTuple_SetItem(IntPtr p, Int32 pos, IntPtr o)
		{
			return FenviraApi2p6.PyTuple_SetItem(p, pos, o);
		}

		IntPtr IPyTupleApi.PyTuple_GetSlice(IntPtr p, Int32 low, Int32 high)
		{
			return FenviraApi2p6.PyTuple_GetSlice(p, low, high);
		}
		#endregion

		#region -- PyList Methods --

		IntPtr IPyListApi.PyList_New(Int32 len)
		{
			return FenviraApi2p6.PyList_New(len);
		}

		Int32 IPyListApi.PyList_Size(IntPtr list)
		{
			return FenviraApi2p6.PyList_Size(list);
		}

		/// <summary>
		/// In the Python C API this returns a borrowed reference, which the list still owns.
		/// </summary>
		IntPtr IPyListApi.PyList_GetItem(IntPtr list, Int32 pos)
		{
			return FenviraApi2p6.PyList_GetItem(list, pos);
		}

		/// <summary>
		/// Like PyTuple_SetItem, this takes over the caller's reference to o.
		/// </summary>
		Int32 IPyListApi.PyList_SetItem(IntPtr list, Int32 pos, IntPtr o)
		{
			return FenviraApi2p6.PyList_SetItem(list, pos, o);
		}

		IntPtr IPyListApi.PyList_GetSlice(IntPtr list, Int32 low, Int32 high)
		{
			return FenviraApi2p6.PyList_GetSlice(list, low, high);
		}

		Int32 IPyListApi.PyList_SetSlice(IntPtr list, Int32 low, Int32 high, IntPtr itemlist)
		{
			return FenviraApi2p6.PyList_SetSlice(list, low, high, itemlist);
		}

		Int32 IPyListApi.PyList_Insert(IntPtr list, Int32 index, IntPtr item)
		{
			return FenviraApi2p6.PyList_Insert(list, index, item);
		}

		Int32 IPyListApi.PyList_Append(IntPtr list, IntPtr item)
		{
			return FenviraApi2p6.PyList_Append(list, item);
		}

		Int32 IPyListApi.PyList_Sort(IntPtr list)
		{
			return FenviraApi2p6.PyList_Sort(list);
		}

		Int32 IPyListApi.PyList_Reverse(IntPtr list)
		{
			return FenviraApi2p6.PyList_Reverse(list);
		}

		IntPtr IPyListApi.PyList_AsTuple(IntPtr list)
		{
			return FenviraApi2p6.PyList_AsTuple(list);
		}

		#endregion

		#region -- PyDict Methods --

		IntPtr IPyDictApi.PyDict_New()
		{
			return FenviraApi2p6.PyDict_New();
		}

		void IPyDictApi.PyDict_Clear(IntPtr p)
		{
			FenviraApi2p6.PyDict_Clear(p);
		}

		Int32 IPyDictApi.PyDict_Contains(IntPtr p, IntPtr key)
		{
			return FenviraApi2p6.PyDict_Contains(p, key);
		}

		IntPtr IPyDictApi.PyDict_Copy(IntPtr p)
		{
			return FenviraApi2p6.PyDict_Copy(p);
		}

		Int32 IPyDictApi.PyDict_SetItem(IntPtr p, IntPtr key, IntPtr val)
		{
			// Unlike the tuple and list item setters, dictionary insertion adds its own references
			// to key and val.
			return FenviraApi2p6.PyDict_SetItem(p, key, val);
		}

		Int32 IPyDictApi.PyDict_SetItemString(IntPtr p, String key, IntPtr val)
		{
			IntPtr p_key = Marshal.StringToHGlobalAnsi(key);

			Int32 p_int_result = FenviraApi2p6.PyDict_SetItemString(p, p_key, val);

			Marshal.FreeHGlobal(p_key);

			return p_int_result;
		}

		Int32 IPyDictApi.PyDict_DelItem(IntPtr p, IntPtr key)
		{
			return FenviraApi2p6.PyDict_DelItem(p, key);
		}

		Int32 IPyDictApi.PyDict_DelItemString(IntPtr p, String key)
		{
			IntPtr p_key = Marshal.StringToHGlobalAnsi(key);

			Int32 p_int_result = FenviraApi2p6.PyDict_DelItemString(p, p_key);

			Marshal.FreeHGlobal(p_key);

			return p_int_result;
		}

		/// <summary>
		/// In the Python C API this returns a borrowed reference, or zero when the key is absent,
		/// without raising a Python error.
		/// </summary>
		IntPtr IPyDictApi.PyDict_GetItem(IntPtr p, IntPtr key)
		{
			return FenviraApi2p6.PyDict_GetItem(p, key);
		}

		IntPtr IPyDictApi.PyDict_GetItemString(IntPtr p, String key)
		{
			IntPtr p_key = Marshal.StringToHGlobalAnsi(key);

			IntPtr p_obj = FenviraApi2p6.PyDict_GetItemString(p, p_key);

			Marshal.FreeHGlobal(p_key);

			return p_obj;
		}

		IntPtr IPyDictApi.PyDict_Items(IntPtr p)
		{
			return FenviraApi2p6.PyDict_Items(p);
		}

		IntPtr IPyDictApi.PyDict_Keys(IntPtr p)
		{
			return FenviraApi2p6.PyDict_Keys(p);
		}

		IntPtr IPyDictApi.PyDict_Values(IntPtr p)
		{
			return FenviraApi2p6.PyDict_Values(p);
		}

		Int32 IPyDictApi.PyDict_Size(IntPtr p)
		{
			return FenviraApi2p6.PyDict_Size(p);
		}

		#endregion

		#region -- PyMethod Methods --

		IntPtr IPyMethodApi.PyMethod_New(IntPtr func, IntPtr self, IntPtr cls)
		{
			return FenviraApi2p6.PyMethod_New(func, self, cls);
		}

		IntPtr IPyMethodApi.PyMethod_Class(IntPtr meth)
		{
			return FenviraApi2p6.PyMethod_Class(meth);
		}

		#endregion

		#region -- PyModule Methods --

		IntPtr IPyModuleApi.PyModule_New(IntPtr name)
		{
			return FenviraApi2p6.PyModule_New(name);
		}

		IntPtr IPyModuleApi.PyModule_GetDict(IntPtr module)
		{
			return FenviraApi2p6.PyModule_GetDict(module);
		}

		String IPyModuleApi.PyModule_GetName(IntPtr module)
		{
			IntPtr ptr = FenviraApi2p6.PyModule_GetName(module);
			if (!IntPtr.Zero.Equals(ptr))
			{
				String name = Marshal.PtrToStringAnsi(ptr);
				// The returned pointer is owned by the module object, so the text is copied and
				// the pointer is not released here.
				return name;
			}

			this.ThrowLastError();

			return String.Empty;
		}

		String IPyModuleApi.PyModule_GetFilename(IntPtr module)
		{
			// As in PyModule_GetName, a zero pointer means failure and leads to ThrowLastError,
			// and on success the text is copied from the module's buffer.
			IntPtr ptr = FenviraApi2p6.PyModule_GetFilename(module);
			if (!IntPtr.Zero.Equals(ptr))
			{
				return Marshal.PtrToStringAnsi(ptr);
			}

			this.ThrowLastError();

			return String.Empty;
		}

		Int32 IPyModuleApi.PyModule_AddObject(IntPtr module, String name, IntPtr value)
		{
			IntPtr p_name = Marshal.StringToHGlobalAnsi(name);

			// In the Python C API a successful call takes over the reference to value.
			Int32 p_int_result = FenviraApi2p6.PyModule_AddObject(module, p_name, value);

			Marshal.FreeHGlobal(p_name);

			return p_int_result;
		}

		Int32 IPyModuleApi.PyModule_AddIntConstant(IntPtr module, String name, Int32 value)
		{
			IntPtr p_name = Marshal.StringToHGlobalAnsi(name);

			Int32 p_int_result = FenviraApi2p6.PyModule_AddIntConstant(module, p_name, value);

			Marshal.FreeHGlobal(p_name);

			return p_int_result;
		}

		Int32 IPyModuleApi.PyModule_AddStringConstant(IntPtr module, String name, String value)
		{
			IntPtr p_name = Marshal.StringToHGlobalAnsi(name);
			// Name and value each get their own temporary buffer, and both are freed after the
			// call.
			IntPtr p_value = Marshal.StringToHGlobalAnsi(value);

			Int32 p_int_result = FenviraApi2p6.PyModule_AddStringConstant(module, p_name, p_value);

			Marshal.FreeHGlobal(p_name);
			Marshal.FreeHGlobal(p_value);

			return p_int_result;
		}

		#endregion

		#region -- PyArray Methods --

		Int32 IPyArrayApi.PyArray_Size(IntPtr o)
		{
			return FenviraApi2p6.PyArray_Size(o);
		}

		Int32 IPyArrayApi.PyArray_GetType(IntPtr o)
		{
			return FenviraApi2p6.PyArray_GetType(o);
		}

		IntPtr IPyArrayApi.PyArray_FromArray(Array values, Int32 type)
		{
			// Pinning holds the managed array at a fixed address during the native call; the
			// handle is freed right after, so the native side must not keep that address.
			GCHandle handle = GCHandle.Alloc(values, GCHandleType.Pinned);

			// The element count, not the byte count, is passed with the type code; for a double[]
			// of 4 elements the count is 4.
			IntPtr p = FenviraApi2p6.PyArray_FromArray(
				Marshal.UnsafeAddrOfPinnedArrayElement(values, 0),
				values.Length, type);

			handle.Free();

			return p;
		}

		Int32 IPyArrayApi.PyArray_ToArray(IntPtr o, Array values)
		{
			GCHandle handle = GCHandle.Alloc(values, GCHandleType.Pinned);

			// values must already be allocated by the caller; its Length is passed as the
			// capacity, and the native result is returned unchanged.
			int result = FenviraApi2p6.PyArray_ToArray(o,
				Marshal.UnsafeAddrOfPinnedArrayElement(values, 0), values.Length);

			handle.Free();

			return result;
		}

		#endregion
	}
}
