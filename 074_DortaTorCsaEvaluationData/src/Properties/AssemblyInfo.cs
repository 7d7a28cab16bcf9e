using System.Runtime.CompilerServices;

// The vector file plug-in (part 041) picks its importer through the internal FileFormatterFactory.SearchFormats.
[assembly: InternalsVisibleTo("Vector.File")]
