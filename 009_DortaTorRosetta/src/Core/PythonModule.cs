/*
 * Code module that writes its builder's text as name.py.
 */
namespace DortaTor.Rosetta.Core {
    public sealed class PythonModule : CodeModule {
        public PythonModule(string name, ProcedureCallCodeBuilder source) : base(name, "py", source) {
        }
    }
}
