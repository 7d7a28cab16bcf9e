/*
 * Code module that writes its builder's text as name.m.
 */
namespace DortaTor.Rosetta.Core {
    public sealed class MatlabModule : CodeModule {
        public MatlabModule(string name, ProcedureCallCodeBuilder source) : base(name, "m", source) {
        }
    }
}
