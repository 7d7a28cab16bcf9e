using System.Collections.Generic;

namespace DortaTor.Csa.Evaluation.Data.Analysis.Interfaces
{
    /// <summary>
    /// Settings for analyzer input data
    /// </summary>
    public interface IAnalyzerInputSettings
    {
        /// <summary>
        /// Paths that are allowed as input analysis sources
        /// For any instance that implements ISampleData, this can be the FilePath or CapturePath property.
        /// </summary>
        IEnumerable<string> AllowedSourcePaths { get; set; }

        /// <summary>
        /// Paths that are not allowed as input analysis sources
        /// For any instance that implements ISampleData, this can be the FilePath or CapturePath property.
        /// </summary>
        IEnumerable<string> DisallowedSourcePaths { get; set; }

        /// <summary>
        /// IDs of analyzers that this analyzer depends on for analysis input
        /// </summary>
        IEnumerable<string> DependsOnIds { get; set; }

        /// <summary>
        /// Determines whether or not a source file for capture is an allowed source to analyze
        /// Based on <see cref="AllowedSourcePaths"/> and <see cref="DisallowedSourcePaths"/>
        /// </summary>
        /// <param name="sourcePath">The source file path to check</param>
        /// <returns>True if the file is an allowed source for analysis</returns>
        bool IsAllowed(string sourcePath);
    }
}
