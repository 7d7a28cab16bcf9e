/*
 * Generates source text from a macro with a code generator that the injected factory looks up by
 * language. The constructor rejects any generator id without a dot, then keys each id by its
 * second dot-separated segment, so "a.b.c" becomes "b". These keys are the language names that
 * callers list, check and pass back in.
 */
using DortaTor.Csa.Evaluation.CodeGeneration.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DortaTor.Csa.Evaluation.UI.Services
{
    public class SourceCodeExporterService : ISourceCodeExporterService
    {
        private readonly ICodeGeneratorFactory factory;

        private Dictionary<String, String> idMap;

        public SourceCodeExporterService(ICodeGeneratorFactory factory)
        {
            factory.AssertNotNull(nameof(factory));
            this.factory = factory;
            // This check must run before the map is built, because the split below reads index 1
            // and fails on an id with no dot. Two ids with the same second segment make
            // ToDictionary throw.
            CheckGeneratorIdsAreValid();

            //map generator ids to something a little more presentable
            idMap = this.factory.GeneratorIds.ToDictionary(k => k.Split('.')[1], v => v);
        }
        
        public IEnumerable<string> AvailableLanguages => idMap.Keys;


        public string GenerateLanguage(IMacro macro, String language, bool registersOnly)
        {
            // An unsupported language, or an id the factory cannot resolve, returns an empty
            // string instead of throwing.
            if (IsLanguageSupported(language) && factory.TryGetCodeGenerator(idMap[language], out ICodeGenerator generator))
            {
                return generator.Generate(macro);
            }
            return string.Empty;
        }

        public bool IsLanguageSupported(string language) => AvailableLanguages.Contains(language);

        private void CheckGeneratorIdsAreValid()
        {
            var invalidIds = factory.GeneratorIds?.Any(id => id.Contains('.') == false);
            if(invalidIds == true)
            {
                throw new InvalidOperationException("Generator ID's in incorrect format");
            }
        }
    }
}
