using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Validation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using static DortaTor.Csa.StringExtensions;
using static DortaTor.Csa.XmlExtensions;

// ReSharper disable ParameterHidesMember

namespace DortaTor.Csa.Sessions
{
    /// <summary>
    /// Represents a root for session elements that maintains the logic for creating, opening, and saving them.
    /// </summary>
    public class SessionRootElement : ISessionElementRestorable
    {
        /// <summary>
        /// XML attribute name for session root
        /// </summary>
        private const string SessionNameAttribute = "Name";

        /// <summary>
        /// XML element name for collection of session root elements.
        /// </summary>
        private const string XElementsCollectionName = "Elements";

        /// <summary>
        /// XML element name for session root element.
        /// </summary>
        private const string XElementName = "Element";

        /// <summary>
        /// XML element name for session root unique identifier.
        /// </summary>
        private const string XElementUniqueIdName = "Id";

        /// <summary>
        /// XML attribute name for the application version.
        /// </summary>
        private const string AppVersionAttribute = "AppVersion";

        /// <summary>
        /// XML attribute name for the file version.
        /// </summary>
        private const string FileVersionAttribute = "FileVersion";

        /// <summary>
        /// Maps each element to whether it is deferred; deferred elements are opened only during
        /// RestoreData, after the others are restored.
        /// </summary>
        private readonly Dictionary<ISessionElement, bool> elementMap = new Dictionary<ISessionElement, bool>();
        /// <summary>
        /// Remembers the XML passed to Open so RestoreData acts only on that same instance.
        /// </summary>
        private XElement openingElement;

        // Default the name value in case the session element is not available
        private string sessionName = "Session";

        /// <summary>
        /// Never assigned here, so the root always reports an empty identifier.
        /// </summary>
        private string uniqueId = string.Empty;
        private string appVersion = string.Empty;

        private string fileVersion = string.Empty;

      
        private bool isOpen;
        private bool hasChanged;
        private int index;
      


        /// <summary>
        /// Initializes a new instance of the <see cref="SessionRootElement"/> class.
        /// </summary>
        /// <param name="elements">
        /// A collection of all session element to be managed by root element. It is expected that the
        /// provided collection be ordered accordingly.
        /// </param>
        public SessionRootElement(IEnumerable<ISessionElement> elements)
        {
            // Elements with these identifiers, matched case-insensitively, are deferred until
            // restore time.
            var deferredElements = new List<string>(new[] { "Macros", "Views" });
            // Dictionary.Add throws on a duplicate key, so the same element instance cannot be
            // registered twice.
            elements.ForEach(e => elementMap.Add(e, deferredElements.Contains(e.UniqueId, StringComparer.OrdinalIgnoreCase)));
        }

        /// <inheritdoc />
        public event EventHandler StateChanged;

        /// <inheritdoc />
        public bool IsOpen => isOpen;

        /// <inheritdoc />
        public bool HasChanged => hasChanged;

        /// <inheritdoc />
        public string UniqueId => uniqueId;

        /// <inheritdoc />
        public int Index => index;

        /// <summary>
        /// Gets a collection of session root elements, in order.
        /// Ordering is important to preserve dependency orders during opening and closing of session file.
        /// </summary>
        public IEnumerable<ISessionElement> Elements => elementMap.Keys;

        /// <summary>
        /// Builds a new list on each access, so adding to the result does not reach the elements.
        /// </summary>
        public IList<ValidationMessage> LoadErrors => Elements.SelectMany(e => e.LoadErrors).ToList();

    public void Close()
        {
            // Only open elements are closed, because SessionElementBase.Close throws on a closed
            // element.
            foreach (ISessionElement element in elementMap.Keys.Where(element => element.IsOpen))
            {
                element.Close();
            }

            // Clears the element remembered by Open, so a later RestoreData does nothing.
            openingElement = null;
        }

        /// <inheritdoc />
        /// <exception cref="InvalidOperationException">The session element is in an open state.</exception>
        public void Open()
        {
            // Deferred elements are opened too; any element already open makes this throw partway
            // through.
            foreach (ISessionElement element in elementMap.Keys)
            {
                element.Open();
            }
        }

        /// <inheritdoc />
        /// <exception cref="InvalidOperationException">The session element is in an open state.</exception>
        public void Open(XElement element)
        {
            element.AssertParameterNotNull("element");
            // Missing attributes fall back to defaults; the version fallbacks are the attribute
            // names themselves.
            sessionName = element.AttributeValue(SessionNameAttribute, "Session");

            appVersion = element.AttributeValue(AppVersionAttribute, AppVersionAttribute);

            fileVersion = element.AttributeValue(FileVersionAttribute, FileVersionAttribute);

            // First open VectorGenerator because it's throwing off other element order.
            var vectorGeneratorElement = elementMap.Select(e => e.Key).FirstOrDefault(e => e.UniqueId.EqualsIgnoreCase("VectorGenerator"));
            // VectorGenerator is opened before the other non-deferred elements so its open runs
            // first.
            if (vectorGeneratorElement != null)
            {
                OpenElements(element, new[] { vectorGeneratorElement });
            }

            // Deferred elements are skipped here and opened later in RestoreData; VectorGenerator
            // is excluded because it is already open.
            OpenElements(element, elementMap.Where(e => e.Value == false).Select(e => e.Key).Where(e => e.UniqueId.EqualsIgnoreCase("VectorGenerator") == false));

            // Set only after every element opened, so a failed open leaves RestoreData doing
            // nothing.
            openingElement = element;
        }

        public bool Validate(XElement element)
        {
            foreach (var e in elementMap.Keys)
            {
                try
                {
                    // Only fails when a stored Element has no Id attribute; a missing entry for an
                    // element still counts as valid.
                    GetSessionXElement(element, e.UniqueId);
                }
                catch (Exception)
                {
                    return false;
                }
            }

            return true;
        }

        /// <inheritdoc />
        /// <exception cref="InvalidOperationException">The session element is in an open state.</exception>
        public void Save(XElement element)
        {
            element.AssertParameterNotNull("element");
            element.SetAttributeValue(SessionNameAttribute, sessionName);
            element.SetAttributeValue(AppVersionAttribute, appVersion);
            element.SetAttributeValue(FileVersionAttribute, fileVersion);

            // Child elements reuse the root's namespace so GetSessionXElements finds them on
            // reload.
            XNamespace ns = element.Name.NamespaceName;

            var xElementsCollection = new XElement(ns + XElementsCollectionName);
            foreach (var sessionElement in elementMap.Keys)
            {
                var xElement = new XElement(ns + XElementName);
                // The Id is written before the element saves into it, so the element sees its own
                // wrapper.
                xElement.SetAttributeValue(XElementUniqueIdName, sessionElement.UniqueId);
                sessionElement.Save(xElement);
                xElementsCollection.Add(xElement);
            }

            element.Add(xElementsCollection);
        }

        /// <inheritdoc />
        public void RestoreData(XElement element)
        {
            // Restores only the XML given to the last Open; any other element, or null, is
            // ignored.
            if ((element != null) && (openingElement == element))
            {
                RestoreElements(element, elementMap.Where(e => e.Value == false).Select(e => e.Key));

                // Second open and restore the deferred elements
                var toHandle = elementMap.Where(e => e.Value == true).Select(e => e.Key);

                // Deferred elements are opened only after every non-deferred element is restored,
                // then restored themselves.
                OpenElements(element, toHandle);
                RestoreElements(element, toHandle);
            }
        }

        private void OpenElements(XElement element, IEnumerable<ISessionElement> elements)
        {
            foreach (var e in elements)
            {
                var sessionXElement = GetSessionXElement(element, e.UniqueId);
                if (sessionXElement != null)
                {
                    e.Open(sessionXElement);
                }
                else
                {
                    // An element with no stored entry is created fresh instead of failing.
                    e.Open();
                }
            }
        }

        private void RestoreElements(XElement element, IEnumerable<ISessionElement> elements)
        {
            // Elements that do not implement restore are skipped.
            foreach (var e in elements.Where(e => e is ISessionElementRestorable))
            {
                var sessionXElement = GetSessionXElement(element, e.UniqueId);
                if (sessionXElement != null)
                {
                    ((ISessionElementRestorable)e).RestoreData(sessionXElement);
                }
            }
        }

        private IEnumerable<XElement> GetSessionXElements(XElement parent)
        {
            XNamespace ns = parent.Name.NamespaceName;
            var sessionElementsCollection = parent.Element(ns + XElementsCollectionName);
            // A missing Elements collection is treated as empty, so every element opens fresh.
            return sessionElementsCollection != null
                       ? sessionElementsCollection.Elements(ns + XElementName)
                       : Enumerable.Empty<XElement>();
        }

        private XElement GetSessionXElement(XElement parent, string id)
        {
            // Match is case-sensitive; an Element with no Id attribute throws
            // NullReferenceException.
            return GetSessionXElements(parent).FirstOrDefault(
                x => string.Equals(id, x.Attribute(XElementUniqueIdName).Value));
        }
    }
}
