namespace DortaTor.Csa.Remoting
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using DortaTor.Csa.Remoting.Loader;

    /// <summary>
    /// Provides an implementation of IResponseItem that includes an XML element to be returned in a remoting response.
    /// </summary>
    public class XmlResultItem : IResponseItem
    {
        private readonly IEnumerable<XElement> items;

        /// <summary>
        /// Initializes a new instance of the <see cref="XmlResultItem"/> class.
        /// </summary>
        /// <param name="items">XML items to return as the result.</param>
        public XmlResultItem(params XElement[] items)
        {
            this.items = items ?? Enumerable.Empty<XElement>();
        }

        private XmlResultItem()
        {
        }

        /// <summary>
        /// Converts the XML elements into a typical text format similar to JSON for readability.
        /// </summary>
        /// <returns>A simplified text version of the XML data.</returns>
        public string ToText()
        {
            return string.Join("\r\n", this.items.SelectMany(i => this.DumpElementToText(i)));
        }

        /// <inheritdoc />
        public void JoinResponse(RemotingResponse response)
        {
            var content = new XmlResultResponseContent
            {
                Any = this.items.Select(i => i.AsXmlElement()).ToArray()
            };

            response.XmlResult = new XmlResultResponse
            {
                Content = content,
            };
        }

        private IEnumerable<string> DumpElementToText(XElement element, int level = 0)
        {
            string indent = new string(' ', level * 2);
            var text = element.Nodes().OfType<XText>().Select(x => x.Value).ToArray();

            string line = indent + element.Name.LocalName;
            if (element.HasAttributes)
            {
                var atts = element.Attributes().Where(a => !a.IsNamespaceDeclaration);
                line += string.Join(",", atts.Select(a => $" {a.Name}=\"{a.Value}\""));
            }
            else if (text.Any())
            {
                line = line + "=\"" + text.First() + "\"";
                text = text.Skip(1).ToArray();
            }

            yield return line;

            foreach (string x in text)
            { yield return indent + "\"" + x + "\""; }

            foreach (string x in element.Elements().SelectMany(e => this.DumpElementToText(e, level + 1)))
            { yield return x; }
        }
    }
}
