using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("IXNEBEXDownloader.Tests")]
