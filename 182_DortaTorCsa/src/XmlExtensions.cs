namespace DortaTor.Csa
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.Schema;
    using DortaTor.Csa.Exceptions;
    using DortaTor.Csa.Interfaces;

    /// <summary>
    /// Helper methods for <see cref="System.Xml"/> types.
    /// </summary>
    public static class XmlExtensions
    {
        /// <summary>
        /// Adds an attribute to the element and returns the element for chaining.
        /// </summary>
        /// <param name="element">The element to add the attribute to.</param>
        /// <param name="name">The name of the attribute.</param>
        /// <param name="value">The value of the attribute.</param>
        /// <returns>The <paramref name="element"/> for chaining.</returns>
        public static XElement AddAttribute(this XElement element, string name, string value)
        {
            element.SetAttributeValue(name, value);
            return element;
        }

        /// <summary>
        /// Moves an element to a new position relative to it's siblings.
        /// </summary>
        /// <param name="element">The element to move.</param>
        /// <param name="newIndex">The 0 based index to move to.</param>
        /// <remarks>Moving an element does not preserve formatting, warning comments or declarations, etc.</remarks>
        public static void Move(this XElement element, int newIndex)
        {
            element.AssertNotNull(nameof(element));

            var parent = element.Parent;

            if (parent == null)
            {
                throw new ArgumentException("Cannot move an element when it has no parent element.");
            }

            // The index counts element siblings only; text and comment nodes are ignored.
            if (newIndex < 0 || newIndex >= parent.Elements().Count())
            {
                throw new ArgumentException("Index is out of the range of parent elements.");
            }

            var index = parent.Elements().ToList().IndexOf(element);

            if (newIndex == index)
            {
                return;
            }

            element.Remove();

            if (newIndex < index)
            {
                // After Remove, positions before the old index are unchanged, so the element goes
                // before the one now at newIndex.
                parent.Elements().ElementAt(newIndex).AddBeforeSelf(element);
            }
            else
            {
                // Removing the element shifts later siblings down by one, so it goes after
                // position newIndex-1; for example moving index 0 to 2 in [a,b,c] gives [b,c,a].
                parent.Elements().ElementAt(newIndex - 1).AddAfterSelf(element);
            }
        }

        /// <summary>
        /// Converts an XmlElement into an XElement.
        /// </summary>
        /// <param name="node">The node to convert from.</param>
        /// <returns>A new instance of an XElement.</returns>
        public static XElement AsXElement(this XmlElement node)
        {
            // This round-trips through the outer XML text, so the result is detached from the
            // source document.
            return node != null ? XElement.Parse(node.OuterXml) : null;
        }

        /// <summary>
        /// Converts an XML string into an XElement.
        /// </summary>
        /// <param name="xml">The xml string to convert from.</param>
        /// <returns>A new instance of an XElement.</returns>
        public static XElement AsXElement(this string xml)
        {
            return XElement.Parse(xml);
        }

        /// <summary>
        /// Converts an instance of an XElement into an XmlElement.
        /// </summary>
        /// <param name="element">The instance to convert from.</param>
        /// <returns>New instance of an XmlElement.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Security", "CA3075:Insecure DTD processing in XML", Justification = "Unit test, not released code.")]
        public static XmlElement AsXmlElement(this XElement element)
        {
            if (element == null)
            {
                return null;
            }

            var document = new XmlDocument();

            return document.ReadNode(element.CreateReader()) as XmlElement;
        }

        /// <summary>
        /// Gets the value of an attribute or a default value if it isn't present.
        /// </summary>
        /// <typeparam name="T">The type of the attribute's value.</typeparam>
        /// <param name="element">The element whose attribute to get.</param>
        /// <param name="name">The name of the attribute.</param>
        /// <param name="defaultValue">The default value of the attribute of not present.</param>
        /// <returns>When was provided by the attribute or the default value.</returns>
        public static T AttributeValue<T>(this XElement element, string name, T defaultValue)
        {
            var attribute = element?.Attribute(name);
            // If conversion fails, SafeCast falls back to defaultValue, the same value used for a
            // missing attribute.
            return attribute != null ? attribute.Value.SafeCast(defaultValue) : defaultValue;
        }

        /// <summary>
        /// Removes an xml namespace from an element and all child elements and attributes.
        /// </summary>
        /// <param name="element">The element to strip.</param>
        /// <returns>The element with no namepsace.</returns>
        public static XElement StripNamespace(this XElement element)
        {
            element.AssertNotNull(nameof(element));

            foreach (var el in element.DescendantsAndSelf())
            {
                // Assigning LocalName works through the implicit string to XName conversion, which
                // drops the namespace.
                el.Name = el.Name.LocalName;
                // Namespace declarations are dropped so no xmlns attribute brings a namespace
                // back; other attributes lose their prefix.
                el.ReplaceAttributes(el.Attributes().Where(a => !a.IsNamespaceDeclaration).Select(a => new XAttribute(a.Name.LocalName, a.Value)));
            }

            return element;
        }

        /// <summary>
        /// Sets the namespace for all elements (recursively), and the default namespace for elements.
        /// </summary>
        /// <param name="element">The element whose name to set.</param>
        /// <param name="nameSpace">The namespace to set the elements to.</param>
        /// <returns>The element for chaining.</returns>
        public static XElement SetNamespace(this XElement element, XNamespace nameSpace)
        {
            element.AssertNotNull(nameof(element));

            if (element.Name.Namespace != nameSpace)
            {
                element.Name = nameSpace + element.Name.LocalName;

                // An existing xmlns attribute is updated so it does not conflict with the
                // element's new namespace when written.
                if (element.Attribute("xmlns") != null)
                {
                    element.SetAttributeValue("xmlns", nameSpace);
                }
            }

            // Children are processed even when this element's namespace already matched.
            element.Elements().ForEach(e => e.SetNamespace(nameSpace));

            return element;
        }

        /// <summary>
        /// Includes any imports that are local into an XmlSchema recursively.
        /// </summary>
        /// <param name="schema">The schema to include.</param>
        /// <param name="includepath">A path used to resolve relative path references for includes.</param>
        /// <returns>The schema for chaining.</returns>
        public static XmlSchema IncludeCameleons(this XmlSchema schema, string includepath)
        {
            schema.AssertNotNull(nameof(schema));
            includepath.AssertNotNullOrEmpty(nameof(includepath));

            // Only includes that have not been resolved yet are processed; resolved ones keep
            // their Schema.
            var includes = schema.Includes.OfType<XmlSchemaInclude>().Where(x => x.Schema == null).ToList();

            foreach (var include in includes)
            {
                // The path relative to includepath is tried first, then the location as written;
                // files that do not exist are skipped.
                foreach (var path in new[] { Path.Combine(includepath, include.SchemaLocation), include.SchemaLocation }.Where(File.Exists))
                {
                    try
                    {
                        var doc = XDocument.Load(path);
                        var root = doc.Root;

                        // Only chameleon schemas, those with no namespace of their own, take the
                        // namespace of the including schema; other files are left unresolved.
                        if (root != null && root.Attribute("xmlns") == null && root.Attribute("targetNamespace") == null)
                        {
                            root.SetAttributeValue("xmlns", schema.TargetNamespace);
                            root.SetAttributeValue("targetNamespace", schema.TargetNamespace);

                            var reader = XmlReader.Create(new StringReader(doc.ToString()), null, includepath);
                            var error = false;
                            // Any error-level validation event rejects this file, and the next
                            // candidate path is tried.
                            var imported = XmlSchema.Read(reader, (sender, args) => error |= args.Severity == XmlSeverityType.Error);

                            if (!error)
                            {
                                schema.Includes.Remove(include);
                                // The included schema is expanded recursively before it is
                                // attached; break stops at the first path that succeeds.
                                schema.Includes.Add(new XmlSchemaInclude { Schema = imported.IncludeCameleons(includepath) });
                                break;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Load and parse failures are swallowed so the next path can be tried;
                        // only exceptions that RequiresThrow flags propagate.
                        if (e.RequiresThrow())
                        {
                            throw;
                        }
                    }
                }
            }

            return schema;
        }

        /// <summary>
        /// Expands an include element.
        /// </summary>
        /// <param name="xmlWithInclude">The xml element that contains and include element.</param>
        /// <param name="basePath">The path to the location of the descriptor xml file.</param>
        /// <param name="includeInfo">An implementation can identify include elements.</param>
        /// <param name="xmlCache">An xml cache to use.</param>
        /// <returns>An <see cref="XElement"/> instance.</returns>
        public static XElement ExpandIncludes(this XElement xmlWithInclude, string basePath, IXElementInfo includeInfo, IXmlCache xmlCache)
        {
            // This stays -1 when the failing element is the include itself or has no line
            // information.
            int lineNumber = -1;

            try
            {
                if (includeInfo.IsIncludeFileElement(xmlWithInclude))
                {
                    var filename = xmlWithInclude.AttributeValue("File", string.Empty);
                    if (string.IsNullOrEmpty(filename))
                    {
                        throw new XmlIncludeException("Include tag must have a File attribute.");
                    }

                    // Forward slashes are normalized so include paths written on other platforms
                    // resolve on Windows.
                    filename = filename.Replace('/', Path.DirectorySeparatorChar);

                    // if the file name is not rooted, it means it is a relative path - try to load it from the base path
                    if (!Path.IsPathRooted(filename))
                    {
                        filename = Path.Combine(basePath, filename);
                    }

                    // Nested includes resolve against the same basePath, not the directory of the
                    // included file.
                    var expandedXml = xmlCache.ReadXml(filename).ExpandIncludes(basePath, includeInfo, xmlCache);

                    // if the include tag is from a different namespace, set the expanded XElement's namespace to match the include tag
                    if (xmlWithInclude.Attribute("xmlns") != null || expandedXml.Attribute("xmlns") == null)
                    {
                        expandedXml.SetNamespace(xmlWithInclude.Name.Namespace);
                    }

                    // The expanded content is added before the include element is removed, while
                    // the element still has a parent to anchor on.
                    xmlWithInclude.AddAfterSelf(expandedXml);
                    xmlWithInclude.Remove();
                }
                else
                {
                    // The ToList snapshot is needed because expanding an include replaces the node
                    // and would change a live Descendants enumeration.
                    var includes = xmlWithInclude.Descendants().Where(x => includeInfo.IsIncludeFileElement(x)).ToList();

                    foreach (var include in includes)
                    {
                        if (include is IXmlLineInfo info)
                        {
                            lineNumber = info.LineNumber;
                        }

                        include.ExpandIncludes(basePath, includeInfo, xmlCache);
                    }
                }
            }
            catch (Exception e)
            {
                // Every failure, including nested include failures, is rewrapped, so messages from
                // deep includes carry each enclosing base path and line.
                throw new XmlIncludeException("XML Include failed in \"" + basePath + "\" Line " + lineNumber + " " + e.Message, e);
            }

            return xmlWithInclude;
        }
    }
}
