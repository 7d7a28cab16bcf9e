namespace DortaTor.Csa.Evaluation.Data
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using DortaTor.Csa.Evaluation.Data.Interfaces;
    using DortaTor.Csa.Factories;
    using DortaTor.Csa.Plugins.Extensions;

    /// <summary>
    /// Creates instances of <see cref="IFileFormatter"/> based on the requested file formatter format.
    /// </summary>
    public class FileFormatterFactory : ExtensionPoint
    {
        /// <summary>
        /// The factory
        /// </summary>
        private readonly IGenericFactory factory;

        /// <summary>
        /// The cached formatters
        /// </summary>
        private readonly Dictionary<IFileFormatter, string> cachedInstances = new Dictionary<IFileFormatter, string>();

        /// <summary>
        /// The file formats
        /// </summary>
        private readonly List<IFileFormatDescriptor> fileFormats = new List<IFileFormatDescriptor>();

        /// <summary>
        /// Initializes a new instance of the <see cref="FileFormatterFactory" /> class.
        /// </summary>
        /// <param name="genericFactory">The factory that produces IFileFormatter instances.</param>
        /// <param name="coreFormatters">The core formatters.</param>
        public FileFormatterFactory(IGenericFactory genericFactory, IEnumerable<IFileFormatter> coreFormatters) 
            : base(typeof(IFileFormatter))
        {
            genericFactory.AssertNotNull("genericFactory");
            coreFormatters.AssertNotNull("coreFormatters");

            this.factory = genericFactory;
            // Each core formatter is cached under its component name; plug-in formatters added
            // later are keyed by their extension id instead, so the same dictionary value serves
            // as the id passed to the factory's GetById.
            foreach (var coreFormatter in coreFormatters)
            {
                this.cachedInstances[coreFormatter] = coreFormatter.GetType().ComponentName();
                // Formats are appended without a duplicate check, so two formatters declaring the
                // same descriptor leave it listed twice in FileFormats.
                this.fileFormats.AddRange(coreFormatter.SupportedFormats);
            }
        }

        /// <summary>
        /// Gets all the formats known by all the managed IFileFormatter instances.
        /// </summary>
        /// <value>
        /// The formats.
        /// </value>
        public IEnumerable<IFileFormatDescriptor> FileFormats
        {
            get
            {
                // A read-only wrapper over the live list, not a copy: callers that hold it see
                // formats added or removed by later extension changes.
                return this.fileFormats.AsReadOnly();
            }
        }

        /// <summary>
        /// Gets the exporters.
        /// </summary>
        /// <param name="targetType">Type of the target.</param>
        /// <returns>Indicates whether data of this source type can be exported using this file exporter.</returns>
        public IEnumerable<IFileExporter> GetExporters(Type targetType)
        {
            targetType.AssertNotNull("targetType");
            return this.GetFormatters<IFileExporter>(targetType);
        }

        /// <summary>
        /// Gets the exporter.
        /// </summary>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="format">The format.</param>
        /// <returns>Gets the exporter that supports export of type.</returns>
        public IFileExporter GetExporter(Type targetType, string format)
        {
            targetType.AssertNotNull("targetType");
            return this.GetFormatter<IFileExporter>(targetType, format);
        }

        /// <summary>
        /// Gets the exporter.
        /// </summary>
        /// <typeparam name="T">The type of item to export</typeparam>
        /// <param name="format">The format.</param>
        /// <returns>Gets the exporter that supports export of type.</returns>
        public IFileExporter<T> GetExporter<T>(string format)
        {
            return (IFileExporter<T>)this.GetExporter(typeof(T), format);
        }

        /// <summary>
        /// Gets the importers.
        /// </summary>
        /// <param name="targetType">Type of the target.</param>
        /// <returns>Indicates whether data of this target type can be imported using this file importer.</returns>
        public IEnumerable<IFileImporter> GetImporters(Type targetType)
        {
            targetType.AssertNotNull("targetType");
            return this.GetFormatters<IFileImporter>(targetType);
        }

        /// <summary>
        /// Gets the importer that will import the specified type using the specified format.
        /// </summary>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="format">The format.</param>
        /// <returns>The importer that can import the type.</returns>
        public IFileImporter GetImporter(Type targetType, string format)
        {
            targetType.AssertNotNull("targetType");
            return this.GetFormatter<IFileImporter>(targetType, format);
        }

        /// <summary>
        /// Gets the importer.
        /// </summary>
        /// <typeparam name="T">The type of item to import.</typeparam>
        /// <param name="format">The format.</param>
        /// <returns>Gets the importer that supports import of type.</returns>
        public IFileImporter<T> GetImporter<T>(string format)
        {
            return (IFileImporter<T>)this.GetImporter(typeof(T), format);
        }

        /// <summary>
        /// Returns the formatter to the factory so that is can be released and stopped
        /// as needed. The formatter must exist as it was original constructed from this
        /// factory.
        /// </summary>
        /// <param name="formatter">The formatter to release.</param>
        public void Release(IFileFormatter formatter)
        {
            formatter.AssertNotNull("formatter");
            this.factory.Release(formatter);
        }

        /// <summary>
        /// Searches for formats that match the filter and are supported by this factory.
        /// </summary>
        /// <param name="csvWildcardfilters">The CSV wildcardfilters. E.g "*.sdf;*.csv;*.asc;*.txt"</param>
        /// <param name="target">The target.</param>
        /// <returns>An enumeration of formats.</returns>
        /// <exception cref="System.ArgumentNullException">String is null. - csvWildcardfilters or target</exception>
        /// <exception cref="System.ArgumentException">
        /// String must not be null or empty. - csvWildcardfilters
        /// or
        /// Type is abstract or an interface. - target
        /// </exception>
        /// <exception cref="System.NotSupportedException">Thrown when there are no matching file formats found.</exception>
        internal IEnumerable<IFileFormatDescriptor> SearchFormats(string csvWildcardfilters, Type target)
        {
            csvWildcardfilters.AssertNotNullOrEmpty("csvWildcardfilters");
            target.AssertNotNull("target");

            // Deferred query: it is evaluated once by Any below and again by every enumeration of
            // the returned sequence, so results follow the current format list. Descriptors for
            // the exact target type sort ahead of those for a base type or interface, within each
            // wildcard pattern in turn.
            var fileFormats =
                from regex in csvWildcardfilters.GetFlatCsvValues().Select(s => s.GetRegexFromCsv(RegexOptions.IgnoreCase))
                from fmt in this.FileFormats.Where(fmt => regex.IsMatch(fmt.FormatName) && fmt.SupportedType.IsAssignableFrom(target)).OrderByDescending(fmt => fmt.SupportedType == target ? 1 : 0)
                select fmt;

            // An empty result throws rather than returning an empty sequence, so callers never
            // need to handle no match.
            if (!fileFormats.Any())
            {
                throw new NotSupportedException(string.Format("No supporting File Format(s) '{0}' for type '{1}'", csvWildcardfilters, target));
            }

            return fileFormats;
        }

        /// <summary>
        /// Does the process.
        /// </summary>
        /// <param name="extension">The extension.</param>
        protected override void DoProcess(Extension extension)
        {
            // The instance is created through the generic factory so that Release can later hand
            // it back to the same factory.
            var instance = this.factory.GetById<IFileFormatter>(extension.ExtensionId);
            this.cachedInstances[instance] = extension.ExtensionId;
            this.fileFormats.AddRange(instance.SupportedFormats);
        }

        /// <summary>
        /// Does the removal of the extension
        /// </summary>
        /// <param name="extension">The extension.</param>
        /// <returns>Returns true if success</returns>
        protected override bool DoRemoveExtension(Extension extension)
        {
            // Materialized with ToList because entries are removed from the dictionary inside the
            // loop, and changing it during enumeration would throw.
            var toRemove =
                this.cachedInstances
                    .Where(i => i.Value == extension.ExtensionId)
                    .ToList();

            foreach (var remove in toRemove)
            {
                this.cachedInstances.Remove(remove.Key);
                // Each descriptor is removed by equality once per occurrence, so a descriptor also
                // declared by another formatter loses only one of its entries.
                remove.Key.SupportedFormats.ToList().ForEach(f => this.fileFormats.Remove(f));
                this.factory.Release(remove.Key);
            }

            // Always reports success, even when no cached instance carried this extension id.
            return true;
        }

        /// <summary>
        /// Finds the formatter ids.
        /// </summary>
        /// <typeparam name="T">The type of file formatter desired.</typeparam>
        /// <param name="selector">Selector for additional filtering that is run for each format for the type.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <returns>An enumeration of formatter ids from the cached instances that match the types.</returns>
        private IEnumerable<string> FindFormatterIds<T>(Func<IFileFormatDescriptor, bool> selector, Type targetType) where T : IFileFormatter
        {
            // The filter tests the cached instance's runtime type against T, so one formatter can
            // be found both as an importer and as an exporter. Formatters declaring the exact
            // target type rank first; ties are broken by id so the order is stable between calls.
            return this.cachedInstances
                .Where(p => typeof(T).IsAssignableFrom(p.Key.GetType())
                    && p.Key.SupportedFormats.Any(fmt => fmt.SupportedType.IsAssignableFrom(targetType) && selector(fmt)))
                .OrderByDescending(p => p.Key.SupportedFormats.Any(fmt => fmt.SupportedType == targetType) ? 1 : 0)
                .ThenBy(p => p.Value)
                .Select(p => p.Value);
        }

        /// <summary>
        /// Gets the formatters.
        /// </summary>
        /// <typeparam name="T">The type of formatter.</typeparam>
        /// <param name="targetType">Type of the target.</param>
        /// <returns>An enumeration of formatters that support the targetType.</returns>
        /// <exception cref="System.NotSupportedException">
        /// Thrown if the targetType cannot be supported by the desired formatter.
        /// </exception>
        private IEnumerable<T> GetFormatters<T>(Type targetType)
            where T : IFileFormatter
        {
            targetType.AssertNotNull("targetType");
            // ToArray runs the lookup once here so the emptiness check and the selection below
            // work on the same ids.
            var ids = this.FindFormatterIds<T>(fmt => true, targetType).ToArray();

            if (!ids.Any())
            {
                throw new NotSupportedException(string.Format("No {0} exists for Type=\"{1}\".", typeof(T).Name, targetType));
            }

            // Instances are only obtained and initialized when the result is enumerated, and again
            // on each enumeration; OfType silently drops any instance the factory returns that is
            // not a T.
            return ids.Select(id =>
            {
                var instance = this.factory.GetById<IFileFormatter>(id);
                instance.Init(this);
                return instance;
            })
            .OfType<T>();
        }

        /// <summary>
        /// Gets the exporter.
        /// </summary>
        /// <typeparam name="T">Exporter or Importer</typeparam>
        /// <param name="targetType">Type of the target object to export.</param>
        /// <param name="format">The format.</param>
        /// <returns>Returns IFileFormatter based on requirements.</returns>
        private T GetFormatter<T>(Type targetType, string format)
            where T : IFileFormatter
        {
            targetType.AssertNotNull("targetType");

            // Format names are compared ignoring case, and the requested string, not the
            // descriptor's own spelling, is later stored in the settings.
            var ids = this.FindFormatterIds<T>(fmt => fmt.FormatName.EqualsIgnoreCase(format), targetType).ToList();

            if (!ids.Any())
            {
                throw new NotSupportedException(string.Format("No {0} exists for Type=\"{1}\", Format=\"{2}\"", typeof(T).Name, targetType, format));
            }

            // Only the highest-ranked id is used: an exact type match first, otherwise the lowest
            // id.
            var formatter = (T)this.factory.GetById<IFileFormatter>(ids.First());

            // A formatter may implement both interfaces, in which case both settings receive the
            // format.
            formatter
                .RunIfType<IFileExporter>(e =>
                {
                    e.ExportSettings.Format = format;
                });

            formatter
                .RunIfType<IFileImporter>(imp =>
                {
                    imp.ImportSettings.Format = format;
                });

            // Init the instance
            formatter.Init(this);

            // Every call creates a new instance through the factory; callers return it with
            // Release when done.
            return formatter;
        }
    }
}
