namespace DortaTor.Csa.Remoting
{
    using System.Collections.Generic;
    using System.Linq;
    using DortaTor.Csa.Remoting.Loader;

    /// <summary>
    /// Provides a simple implementation of IResponse item that returns a high-level message response to the caller with a key/value pair.
    /// </summary>
    public class MultiValueResultItem : IResponseItem
    {
        private readonly List<KeyValuePair<string, string>> items = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// Initializes a new instance of the <see cref="MultiValueResultItem"/> class with no items.
        /// </summary>
        public MultiValueResultItem()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MultiValueResultItem"/> class with initial values.
        /// </summary>
        /// <param name="items">Items to use to populate the result data.</param>
        public MultiValueResultItem(IEnumerable<string> items)
        {
            this.items.AddRange(items.Select(s => new KeyValuePair<string, string>(string.Empty, s)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MultiValueResultItem"/> class with initial values.
        /// </summary>
        /// <param name="items">Items to use to populate the result data.</param>
        public MultiValueResultItem(IEnumerable<KeyValuePair<string, string>> items)
        {
            this.items.AddRange(items);
        }

        /// <summary>
        /// Adds a key/value pair to the responses set of values.
        /// </summary>
        /// <param name="name">Name key to return with the value being returned.</param>
        /// <param name="value">Value to return in the response.</param>
        public void AddItem(string name, string value)
        {
            this.items.Add(new KeyValuePair<string, string>(name, value));
        }

        /// <summary>
        /// Generates a text version of this data, useful when printing response output to a terminal.
        /// </summary>
        /// <returns>A human-readable string dump of the result.</returns>
        public string ToText()
        {
            return string.Join("\r\n", this.items.Select(i => string.IsNullOrEmpty(i.Key) ? i.Value : "{0}={1}".FormatCurrent(i.Key, i.Value)));
        }

        /// <inheritdoc />
        public void JoinResponse(RemotingResponse response)
        {
            if (!this.items.Any())
            {
                return;
            }

            var item = this.items.Select(x => !string.IsNullOrEmpty(x.Key) ? new NameValuePair { Name = x.Key, Value = x.Value } : new NameValuePair { Value = x.Value }).ToArray();
            response.Results = new MultiValueResultResponse
            {
                Item = item
            };
        }
    }
}
