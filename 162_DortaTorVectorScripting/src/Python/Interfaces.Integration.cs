/*
 * Declares how an object converts to and from a PyTuple through a PythonInterpreter, with
 * TupleLength giving the tuple size, and how a parameter dictionary is exposed.
 */
using System.Collections;
using System.Collections.Generic;

namespace DortaTor.Vector.Scripting.Python
{
    public interface IPyConvertible
    {
        int TupleLength { get; }
        PyTuple ToPyTuple(PythonInterpreter interpreter);
        void FromPyTuple(PythonInterpreter interpreter, PyTuple pyTuple);
    }
    public interface IPyParameterProvider
    {
        IDictionary ParamDict { get; }
    }
}
