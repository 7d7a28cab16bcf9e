/*
 * Collects the items that processing one remote request adds, keeping the order they were added.
 * It renders them either as one block of text, or as XML by letting each item write itself into a
 * RemotingResponse that is then serialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Remoting.Loader;

namespace DortaTor.Csa.Evaluation.Remoting
{
    /// <summary>
    /// The answer to one remote request: the items that processing it added, written as text or as Response.xsd XML.
    /// </summary>
    public class Response
    {
        private readonly List<IResponseItem> items = new List<IResponseItem>();

        public IEnumerable<IResponseItem> Items => this.items.AsReadOnly();

        public void AddItem(IResponseItem item)
        {
            item.AssertNotNull(nameof(item));
            this.items.Add(item);
        }

        public string ToString(RequestExecutorOutput output)
        {
            if (output == RequestExecutorOutput.Xml)
            {
                var response = new RemotingResponse();
                this.items.ForEach(i => i.JoinResponse(response));
                return response.SerializeToXmlString();
            }

            // Items whose text is null or empty are dropped, so they leave no blank lines between
            // the others.
            return string.Join(Environment.NewLine, this.items.Select(i => i.ToText()).Where(t => !string.IsNullOrEmpty(t)));
        }

        public override string ToString() => this.ToString(RequestExecutorOutput.Text);
    }
}
