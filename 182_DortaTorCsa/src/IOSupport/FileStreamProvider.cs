/*
 * Opens a FileStream for a path after expanding its environment variables. The usual open failures
 * are rethrown as a single exception type that carries the path.
 */
using System;
using System.IO;
using System.Security;
using DortaTor.Csa.Exceptions;

namespace DortaTor.Csa.IOSupport
{
    public class FileStreamProvider : IFileStreamProvider
    {
        public Stream CreateStream(string filePath, FileStreamParameters parameters)
        {
            Stream stream = null;
            Exception e = null;

            ExceptionHelpers.AssertParameterNotNull(filePath, nameof(filePath));

            // A null path fails at the assertion above, so this check only catches the empty
            // string.
            if (string.IsNullOrEmpty(filePath))
            {
                throw new ArgumentException(@"Parameter filePath cannot be empty.", nameof(filePath));
            }

            try
            {
                // A path such as %TEMP%\x.log becomes the real temp folder before opening, and
                // that expanded path is the one reported on failure.
                filePath = Environment.ExpandEnvironmentVariables(filePath);

                // An ArgumentException from invalid path characters is not in the list below and
                // propagates unchanged.
                stream = new FileStream(filePath, parameters.FileMode, parameters.FileAccess, parameters.FileShare);
            }
            catch (NotSupportedException e1)
            {
                e = e1;
            }
            catch (SecurityException e2)
            {
                e = e2;
            }
            catch (UnauthorizedAccessException e3)
            {
                e = e3;
            }
            catch (FileNotFoundException e4)
            {
                e = e4;
            }
            catch (DirectoryNotFoundException e5)
            {
                e = e5;
            }
            catch (PathTooLongException e6)
            {
                e = e6;
            }
            catch (IOException e7)
            {
                // FileNotFound, DirectoryNotFound and PathTooLong derive from IOException, so they
                // must be caught before this clause.
                e = e7;
            }

            if (e != null)
            {
                // The original message and the original exception, kept as the inner exception,
                // are preserved under the wrapper type.
                throw new Exception<FileStreamExceptionArgs>(new FileStreamExceptionArgs(filePath), e.Message, e);
            }

            return stream;
        }
    }
}
