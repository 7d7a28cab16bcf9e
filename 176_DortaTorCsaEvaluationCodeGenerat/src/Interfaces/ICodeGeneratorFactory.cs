/*
 * Looks up code generators by string id and lists the ids on offer.
 */
using System.Collections.Generic;

namespace DortaTor.Csa.Evaluation.CodeGeneration.Interfaces
{
    public interface ICodeGeneratorFactory
    {
        IEnumerable<string> GeneratorIds { get; }
        bool TryGetCodeGenerator(string generatorId, out ICodeGenerator generator);
    }
}
