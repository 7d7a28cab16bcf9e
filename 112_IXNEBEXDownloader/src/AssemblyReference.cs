/*
 * Reads an assembly's name metadata from a file path without loading it, and loads the assembly
 * itself only on first access to Assembly, caching it afterward. BadImageFormatException passes
 * through unchanged; any other failure becomes a FileLoadException carrying the path.
 */
using System;
using System.IO;
using System.Reflection;

namespace IXNEBEXDownloader
{
	public class AssemblyReference
	{
		private Assembly assembly;

		public AssemblyReference(string path)
		{
			try
			{
				AssemblyName name = AssemblyName.GetAssemblyName(path);

				Name = name.Name;
				FullName = name.FullName;
				Path = path;
			}
			catch (BadImageFormatException)
			{
				throw;
			}
			catch (Exception e)
			{
				throw new FileLoadException("Could not load assembly " + path, path, e);
			}
		}
		public string Name { get; }
		public string FullName { get; }
		public string Path { get; }

		public bool IsLoaded
		{
			get { return (assembly != null); }
		}

		public Assembly Assembly
		{
			get
			{
				if (assembly == null)
				{
					assembly = Assembly.LoadFrom(Path);
				}
				return assembly;
			}
		}
	}
}
