using DortaTor.Rosetta.Grafoi;
using DortaTor.Rosetta.CodeBuilderTypes;

namespace DortaTor.Rosetta
{
    /// <summary>
    /// A container to unify <see cref="IProcedureCallCodeBuilder"/>, which is
    /// a <see cref="ProcedureCallCodeBuilder"/>, and strings.
    /// </summary>
    public abstract class BaseProcedureCallCodeBuilder
    {
        /// <summary>
        /// Subclasses must supply ToString, which the implicit conversion to string relies on.
        /// </summary>
        public abstract override string ToString();

        public static implicit operator string(BaseProcedureCallCodeBuilder procedureCallReturn)
        {
            // A null builder throws NullReferenceException here.
            return procedureCallReturn.ToString();
        }
    }
}
