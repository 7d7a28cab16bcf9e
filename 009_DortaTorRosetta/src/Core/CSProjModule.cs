/*
 * Code module that writes its builder's text as name.csproj.
 */
namespace DortaTor.Rosetta.Core {
    public sealed class CSProjModule: CodeModule {
        public CSProjModule(string name, ProcedureCallCodeBuilder source) : base(name, "csproj", source) {
        }
    }
}
