/*
 * Extracts the nuspec entry of a .nupkg, opened as an Open Packaging Conventions package, into the
 * directory holding the .nupkg. It returns the written file's full path, or an empty string when
 * no part URI contains "nuspec".
 */
using System.IO;
using System.IO.Packaging;

namespace DortaTor.Csa.Plugins.Nuspec
{
        internal static class UnZipNuspec
        {
            internal static string UnpackNuspecFromNugetPackage(string nupkgPath)
            {
                string uri = string.Empty;
                string nupkgDirectory = Path.GetDirectoryName(nupkgPath);

                // A trailing backslash lets plain concatenation build the output path, e.g.
                // "C:\pkgs" becomes "C:\pkgs\Foo.nuspec".
                if(!nupkgDirectory.EndsWith("\\"))
                {
                    nupkgDirectory += "\\";
                }

                using (System.IO.Packaging.Package package = System.IO.Packaging.Package.Open(nupkgPath))
                {
                    foreach (PackagePart part in package.GetParts())
                    {
                        // This is a case-sensitive substring test on the whole part URI, and only
                        // the first matching part is copied before the loop exits.
                        if (part.Uri.ToString().Contains("nuspec"))
                        {
                            uri = part.Uri.ToString();
                            using (Stream source = part.GetStream())
                            {
                                // FileMode.Create overwrites any existing file of that name.
                                using (FileStream target = new FileStream(nupkgDirectory + Path.GetFileName(uri), FileMode.Create, FileAccess.Write))
                                {
                                    CopyStream(source, target);

                                    break;
                                }
                            }
                        }
                    }
                    package.Close();
                }

                // Until here uri holds the part URI; it becomes the output file path only when a
                // part was found.
                if (!string.IsNullOrEmpty(uri))
                {
                    uri = nupkgDirectory + Path.GetFileName(uri);
                }

                return uri;
            }

            /// <summary>
            /// Copies the contents of a <see cref="Stream"/> into another.
            /// </summary>
            /// <param name="source">The input stream.</param>
            /// <param name="target">The target stream.</param>
            private static void CopyStream(Stream source, Stream target)
            {
                byte[] buffer = new byte[4096];
                int read = 0;

                // Copies in 4096-byte chunks until Read returns 0, writing only the bytes actually
                // read in each pass.
                while ((read = source.Read(buffer, 0, 4096)) > 0)
                {
                    target.Write(buffer, 0, read);
                }
            }
        }
}
