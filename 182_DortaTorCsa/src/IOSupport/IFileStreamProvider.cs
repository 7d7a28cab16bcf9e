/*
 * Opens a Stream for a file path using the given FileStreamParameters.
 */
using System.IO;

namespace DortaTor.Csa.IOSupport
{
	public interface IFileStreamProvider
	{
		Stream CreateStream(string filePath, FileStreamParameters parameters);
	}
}
