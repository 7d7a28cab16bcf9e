/*
 * Carries the path of a file whose stream could not be opened and reports it as the exception's
 * detail text.
 */
using DortaTor.Csa.Exceptions;

namespace DortaTor.Csa.IOSupport
{
    public class FileStreamExceptionArgs : ExceptionArgs
    {
        private readonly string filePath;

        /// <summary>
        /// The parameterless form records an empty path.
        /// </summary>
        public FileStreamExceptionArgs() : this(string.Empty)
        {
        }

        public FileStreamExceptionArgs(string filePath)
        {
            this.filePath = filePath;
        }

        public string FilePath => this.filePath;

        public override string Details => StringExtensions.FormatInvariant(@"Filepath = {0}", this.filePath);
    }
}
