/*
 * Code module that writes its builder's text as name.cs.
 */
namespace DortaTor.Rosetta.Core {
    public sealed class CSharpModule : CodeModule {
        public CSharpModule(string name, ProcedureCallCodeBuilder source) : base(name, "cs", source) {
        }
    }
}
