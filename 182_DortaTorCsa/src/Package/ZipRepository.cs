/*
 * Serves packages from a zip archive as a NuGet local repository, reading through a ZipFileSystem
 * that is disposed along with the repository.
 */
using DortaTor.Csa.Analysis;
using NuGet;
using System;

namespace DortaTor.Csa.Package
{
	internal sealed class ZipRepository: LocalPackageRepository, IDisposable
	{
		private readonly ZipFileSystem filesystem;

		public ZipRepository(string path)
			: this(new ZipFileSystem(path))
		{ }

		public ZipRepository(ZipFileSystem filesystem)
			 : base(new DefaultPackagePathResolver(filesystem), filesystem)
		{
			// Kept so Dispose can release the archive; the base class receives the same instance.
			this.filesystem = filesystem;
		}

		public static bool Supports(string path)
		{
			return StringExtensions.EndsWithOrdinal(path, ".acezip", true) || StringExtensions.EndsWithOrdinal(path, ".zip", true);
		}

		public void Dispose()
		{
			if(filesystem != null)
			{
				filesystem.Dispose();
			}
		}
	}
}
