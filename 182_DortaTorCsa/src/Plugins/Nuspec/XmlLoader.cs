/*
 * Loads a nuspec file into a package object. LoadXML builds schema-validating reader settings on
 * first use, then UpdateAndCheckNamespace parses the file, aligns the root with the namespace
 * taken from package's XmlRoot attribute, and wraps it in a validating reader for the shared
 * XmlSerializer. Schema problems are only logged, and any load failure surfaces as an AceException
 * naming the file.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Reflection;
using System.IO;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Logging;

namespace DortaTor.Csa.Plugins.Nuspec
{
    internal static class XmlLoader
    {
        internal static package LoadXML(string file)
        {
            // Settings are built once and reused by later calls; they must exist before
            // UpdateAndCheckNamespace runs, since it hands them to XmlReader.Create.
            if (settings == null)
            {
                settings = new XmlReaderSettings();
                settings.ValidationType = ValidationType.Schema;
                settings.Schemas = NuspecSchemas;
                settings.ValidationEventHandler += ValidationCallBack;
            }
            try
            {
                using (var reader = UpdateAndCheckNamespace(file))
                {
                    package packageFile = (package)PackageSerializer.Deserialize(reader);
                    // Handle the pattern seen in. https://docs.nuget.org/Create/Nuspec-Reference#id "$id$"
                    if (packageFile.metadata.id.EqualsIgnoreCase("$id$"))
                    {
                        // An id of "$id$", compared ignoring case, is replaced by the PluginId of
                        // the folder holding the file.
                        packageFile.metadata.id = new PluginFolderInfo(Path.GetDirectoryName(file)).PluginId;
                    }

                    return packageFile;
                }
            }
            catch (Exception ex)
            {
                // Every failure, whether IO, parsing or deserialization, is wrapped with the file
                // path, keeping the original as the inner exception.
                throw new AceException("Could not load file: " + file + " Error=" + ex.Message, ex);
            }
        }

        private static readonly XNamespace NuspecNamespace = XNamespace.Get(GetCurrentNuspecNamespace());
        private static readonly XmlSerializer PackageSerializer = new XmlSerializer(typeof(package));
        /// <summary>
        /// Declared after NuspecNamespace because static initializers run in textual order and
        /// GetNuspecSchemas reads it.
        /// </summary>
        private static readonly XmlSchemaSet NuspecSchemas = GetNuspecSchemas();

        private static XmlSchemaSet GetNuspecSchemas()
        {
            var schemas = new XmlSchemaSet();
            schemas.Add(NuspecNamespace.NamespaceName, Path.Combine(schemas.GetExecutablePath(), @"Schemas\nuspec.xsd"));
            return schemas;
        }

        static XmlReaderSettings settings = null;

        private static XmlReader UpdateAndCheckNamespace(string file)
        {
            XDocument doc = XDocument.Load(file);
            // The serializer and the schema are both bound to NuspecNamespace, so a root in
            // another default namespace would match neither.
            if (doc.Root.GetDefaultNamespace() != NuspecNamespace)
            {
                doc.Root.SetNamespace(NuspecNamespace);
            }
            return XmlReader.Create(doc.CreateReader(), settings);
        }

        private static void ValidationCallBack(object sender, ValidationEventArgs e)
        {
            // With a handler attached, validation errors and warnings arrive here instead of
            // throwing, so an invalid document is still deserialized.
            TraceLogger.WriteLine(string.Format("{0}\n{1}\nLine: {2}\nColumn: {3}", e.Message, e.Exception.SourceUri, e.Exception.LineNumber, e.Exception.LinePosition));
        }

        private static string GetCurrentNuspecNamespace()
        {
            // read the properties of the Xml root attribute and get its current namespace.
            var attributes = Attribute.GetCustomAttribute(typeof(package), typeof(XmlRootAttribute)) as XmlRootAttribute;
            // Falls back to a fixed namespace when package has no XmlRoot attribute or that
            // attribute sets no namespace.
            if (attributes == null || string.IsNullOrEmpty(attributes.Namespace))
            {
                return "http://schemas.microsoft.com/packaging/2013/05/nuspec.xsd";

            }
            return attributes.Namespace;
        }
    }
}
