using System;
using System.Linq;
using System.Text.RegularExpressions;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Scripting
{
    /// <summary>
    /// Provides a base type for implementors of <see cref="IScriptRecorder"/>
    /// </summary>
    /// <seealso cref="IScriptRecorder" />
    public abstract class ScriptRecorderBase : IScriptRecorder
    {
        #region Public/internal Members: RecordingMode Property

        /// <inheritdoc />
        public virtual bool IsRecording { get; set; }

        /// <inheritdoc />
        public string ScriptTypeId { get; protected set; }

        /// <inheritdoc />
        public abstract void StartRecording();

        /// <inheritdoc />
        public abstract void StopRecording();

        /// <inheritdoc />
        public string ScriptLanguage { get; protected set; }

        /// <inheritdoc />
        public FilterEntry FileFilter { get; protected set; }

        /// <summary>
        /// Gets or sets the validation provider delegating validation messages.
        /// </summary>
        /// <value>
        /// The validation message provider.
        /// </value>
        public ValidationMessageProvider ValidationMessage { get; set; }

        /// <summary>
        /// Applies the default extension to the file specified by <paramref name="path"/> using <see cref="FileFilter"/>
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>The file path with a default extension; if FileFilter is <see cref="FilterEntries.All"/>, path is returned unmodified.</returns>
        protected virtual string ApplyDefaultExtension(string path)
        {
            // Reference comparison against the shared All entry; a separate entry that also
            // matches all files is treated like any other.
            if (FileFilter == FilterEntries.All)
            {
                return path;
            }

            // Only the first listed extension is used; with none, an empty string is passed on.
            string ext = FileFilter.FileExtensions.FirstOrDefault() ?? String.Empty;
            // Strips a leading "*." so a filter pattern like "*.txt" becomes "txt" for
            // ChangeExtension.
            ext = filterPrefix.Replace(ext, String.Empty);

            // An existing extension is replaced, not appended to: "run.log" with "*.txt" becomes
            // "run.txt".
            return System.IO.Path.ChangeExtension(path, ext);
        }

        #endregion

        #region [Private] Fields: filterPrefix

        private readonly Regex filterPrefix = new Regex(@"^\*\.");

        #endregion
    }
}
