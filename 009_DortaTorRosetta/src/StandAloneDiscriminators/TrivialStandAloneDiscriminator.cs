using DortaTor.Rosetta.Core;
using DortaTor.Rosetta.Grafoi;

namespace DortaTor.Rosetta.StandAloneDiscriminators
{
    /// <summary>
    /// Stand alone discriminator that makes no variables stand alone.
    /// </summary>
    public sealed class TrivialStandAloneDiscriminator : IStandAloneDiscriminator
    {
        /// <summary>
        /// Always false, so no value is ever given its own declaration.
        /// </summary>
        public bool IsStandAlone(GrafeasBase grafeas, System.Type type, object obj)
        {
            return false;
        }
    }
}
