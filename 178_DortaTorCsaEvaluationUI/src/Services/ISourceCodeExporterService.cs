/*
 * Contract for generating a macro's source code in a named language, optionally registers only,
 * and for querying supported languages.
 */
using System.Collections.Generic;
using DortaTor.Csa.Evaluation.CodeGeneration.Interfaces;

namespace DortaTor.Csa.Evaluation.UI.Services
{
    public interface ISourceCodeExporterService
    {
        IEnumerable<string> AvailableLanguages { get;}

        string GenerateLanguage(IMacro macro, string language, bool registersOnly);

        bool IsLanguageSupported(string language);
    }
}
