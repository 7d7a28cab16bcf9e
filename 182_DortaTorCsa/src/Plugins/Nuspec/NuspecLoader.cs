/*
 * Deserializes nuspec XML into the generated package type. LoadXML reads the file through the
 * shared PluginXmlCache. If the root's default namespace differs from the one declared on
 * package's XmlRoot attribute, it rewrites it, then deserializes. A "$id$" placeholder id is
 * replaced by the plugin id derived from the file's directory. All state is static: the cache
 * comes from the first constructed instance, so a NuspecLoader must be constructed before LoadXML
 * can read anything. Every failure is rethrown as an AceException.
 */
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Logging;
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace DortaTor.Csa.Plugins.Nuspec
{
    internal class NuspecLoader
    {
        #region Contructors

        public NuspecLoader(PluginXmlCache xmlCache)
        {
            // Because the field is static, only the first instance's cache is kept and later
            // constructor arguments are ignored.
            if (pluginXmlCache == null)
            { 
                pluginXmlCache = xmlCache;
            }
        }

        #endregion
        #region Properties
        /// <summary>
        /// Static initializers run in textual order, so this must stay above NuspecSchemas, whose
        /// initializer reads it.
        /// </summary>
        private static readonly XNamespace NuspecNamespace = XNamespace.Get(GetCurrentNuspecNamespace());

        private static readonly XmlSerializer PackageSerializer = new XmlSerializer(typeof(package));
        private static readonly XmlSchemaSet NuspecSchemas = GetNuspecSchemas();
        private static XmlReaderSettings settings = null;
        private static PluginXmlCache pluginXmlCache = null;

        #endregion

        #region Methods

        public static package LoadXML(string file)
        {
            if (settings == null)
            {
                settings = new XmlReaderSettings();
            }

            try
            {
                using (XmlReader reader = UpdateAndCheckNamespace(file))
                {
                    var package = (package) PackageSerializer.Deserialize(reader);

                    // The "$id$" placeholder is compared case-insensitively.
                    if (package.metadata.id.EqualsIgnoreCase(@"$id$"))
                    {
                        package.metadata.id = new PluginFolderInfo(Path.GetDirectoryName(file)).PluginId;
                    }

                    return package;
                }
            }
            catch (Exception exception)
            {
                // Any exception from reading, namespace rewriting or deserializing is wrapped,
                // with the file path and the inner message.
                throw new AceException("Could not load file: " + file + " Error=" + exception.Message, exception);
            }
        }

        private static XmlSchemaSet GetNuspecSchemas()
        {
            XmlSchemaSet schemaSet = new XmlSchemaSet();
            // The schema file is resolved as "Schemas\nuspec.xsd" under the path GetExecutablePath
            // returns.
            schemaSet.Add(NuspecNamespace.NamespaceName, Path.Combine(schemaSet.GetExecutablePath(), @"Schemas\nuspec.xsd"));

            return schemaSet;
        }

        private static XmlReader UpdateAndCheckNamespace(string file)
        {
            var element = pluginXmlCache.ReadXml(file);

            // On a mismatch the element's namespace is rewritten in place and a warning is traced,
            // so deserialization still matches the package type's namespace.
            if (element.GetDefaultNamespace() != NuspecNamespace)
            {
                element.SetNamespace(NuspecNamespace);

                TraceLogger.WriteLine("Nuspec Warning: {0}\n\tNamespace is not valid, updating to correct Uri.", Path.GetFileName(file));
            }

            return XmlReader.Create(element.CreateReader(), settings);
        }

        private static void ValidationCallBack(object sender, ValidationEventArgs e)
        {
            TraceLogger.WriteLine(
                $"{e.Message}\n{e.Exception.SourceUri}\nLine: {e.Exception.LineNumber}\nColumn: {e.Exception.LinePosition}");
        }

       
        private static string GetCurrentNuspecNamespace()
        {

                // The namespace comes from package's XmlRootAttribute, with the fixed fallback
                // used when the attribute or its namespace is missing or empty.
                var xmlRoot = Attribute.GetCustomAttribute(typeof(package), typeof(XmlRootAttribute)) as XmlRootAttribute;

                if (xmlRoot == null || string.IsNullOrEmpty(xmlRoot.Namespace))
                {
                    return "http://schemas.microsoft.com/packaging/2013/05/nuspec.xsd";
                }

                return xmlRoot.Namespace;
       }

        #endregion
    }
}
