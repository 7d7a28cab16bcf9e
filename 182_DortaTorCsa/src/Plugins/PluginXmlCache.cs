using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Plugins
{
    /// <summary>
    /// Caches the XML files of the plug-ins (nuspecs, extensions and data files) while the plug-ins load,
    /// so each file is read from disk once.
    /// </summary>
    public class PluginXmlCache : IXmlCache
    {
        private static readonly XNamespace Xsi = "http://www.w3.org/2001/XMLSchema-instance";

        private readonly ConcurrentDictionary<string, XElement> elements = new ConcurrentDictionary<string, XElement>(StringComparer.OrdinalIgnoreCase);
        private readonly ConcurrentDictionary<string, XsdValidator> validators = new ConcurrentDictionary<string, XsdValidator>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Starts encaching the nuspec and XML files of the given plug-in folders.
        /// </summary>
        public Task BeginEncaching(IEnumerable<INugetPluginFolderInfo> plugins)
        {
            var files = plugins.SelectMany(p => p.XmlFiles.Prepend(p.NuspecPath)).Where(f => !string.IsNullOrEmpty(f)).ToList();
            return this.BeginEncaching(files);
        }

        public Task BeginEncaching(IEnumerable<string> xmlFiles)
        {
            var files = xmlFiles.ToList();
            return Task.Run(() => this.Encache(files));
        }

        public void Clear()
        {
            this.elements.Clear();
            this.validators.Clear();
        }

        public void Encache(IEnumerable<string> xmlFiles)
        {
            Parallel.ForEach(xmlFiles, file =>
            {
                try
                {
                    this.Load(file);
                }
                catch (Exception ex)
                {
                    if (ex.RequiresThrow())
                    {
                        throw;
                    }

                    // A file that cannot be read now fails again, with its error, when it is read.
                    TraceLogger.WriteLine("Could not cache XML file {0}: {1}", file, ex.Message);
                }
            });
        }

        /// <summary>
        /// Reads an XML file. Each call returns its own copy, so callers may change the element.
        /// </summary>
        public XElement ReadXml(string xmlFile)
        {
            return new XElement(this.Load(xmlFile));
        }

        /// <summary>
        /// Validates an XML file against the schema that its root names in xsi:schemaLocation or
        /// xsi:noNamespaceSchemaLocation (relative to the file's folder).
        /// </summary>
        /// <returns>The validation result; null when the file names no schema that can be found.</returns>
        public XsdValidator ValidateXml(string xmlFile)
        {
            if (this.validators.TryGetValue(xmlFile, out var cached))
            {
                return cached;
            }

            var schemaPath = this.FindSchema(xmlFile);
            if (schemaPath == null)
            {
                return null;
            }

            var validator = new XsdValidator();
            if (validator.AddSchema(schemaPath))
            {
                validator.IsValid(xmlFile);
            }

            return this.validators.GetOrAdd(xmlFile, validator);
        }

        private XElement Load(string xmlFile)
        {
            return this.elements.GetOrAdd(xmlFile, f => XElement.Load(f));
        }

        private string FindSchema(string xmlFile)
        {
            XElement root;
            try
            {
                root = this.Load(xmlFile);
            }
            catch (Exception ex)
            {
                if (ex.RequiresThrow())
                {
                    throw;
                }

                return null;
            }

            // schemaLocation holds pairs of namespace and location; the location is the second of a pair.
            var location = root.Attribute(Xsi + "noNamespaceSchemaLocation")?.Value
                           ?? root.Attribute(Xsi + "schemaLocation")?.Value
                                  .Split((char[])null, StringSplitOptions.RemoveEmptyEntries)
                                  .Skip(1)
                                  .FirstOrDefault();
            if (string.IsNullOrEmpty(location))
            {
                return null;
            }

            var path = Path.IsPathRooted(location) ? location : Path.Combine(Path.GetDirectoryName(Path.GetFullPath(xmlFile)) ?? string.Empty, location);
            return File.Exists(path) ? path : null;
        }
    }
}
