/*
 * Checks how response items are merged into a RemotingResponse, turned into the XML reply text and
 * read back. The reply is read back in two ways: by deserializing it directly, and through a
 * RequestClient whose transport is replaced by a fixed reply string. Reply builds the text the way
 * the executor does, with each item joining one shared response. The tests check which parts
 * survive the round trip, that empty items add no element, what the client returns for result,
 * help and error replies, and that a reply that is not a response becomes a communication failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Remoting.Clients;
using DortaTor.Csa.Remoting.Loader;
using Xunit;

namespace DortaTor.Csa.Tests
{
    public class RemotingResponseTests
    {
        // As the request executor writes its /OUTPUT=XML reply: every item joins one response.
        private static string Reply(params IResponseItem[] items)
        {
            var response = new RemotingResponse();
            foreach (var item in items)
            {
                // Each item writes its own part into the same response object, so several items
                // end up as sibling parts of one reply.
                item.JoinResponse(response);
            }

            // The serialized string is what the client later receives unchanged from its replaced
            // transport.
            return response.SerializeToXmlString();
        }

        [Fact]
        public void ResponseItemsSurviveTheXmlReply()
        {
            var debug = new DebugResponseItem();
            debug.AddLine("parsed");
            var results = new MultiValueResultItem(new[] { "first" });
            results.AddItem("Clock", "100");

            var response = Reply(new SingleValueResultItem("Context is Root::Board"), results,
                    new XmlResultItem(new XElement("Device", new XAttribute("Id", "C1"), new XElement("Rate", "10"))), debug)
                .DeserializeFromXmlString<RemotingResponse>();

            Assert.Equal("Context is Root::Board", response.Result.Value);
            // The item built from a plain string array carries a null name, so the expected pairs
            // put null with first ahead of the named Clock entry added afterwards.
            Assert.Equal(new[] { (null, "first"), ("Clock", "100") }, response.Results.Item.Select(i => (i.Name, i.Value)));
            // The XML result content comes back as raw nodes; re-parsing the single node's outer
            // XML lets the attribute and child be read with LINQ to XML.
            var device = XElement.Parse(response.XmlResult.Content.Any.Single().OuterXml);
            Assert.Equal(("C1", "10"), ((string)device.Attribute("Id"), (string)device.Element("Rate")));
            // Only the end of the debug line is compared, so text placed before the added line
            // does not fail the check.
            Assert.EndsWith("parsed", response.Debug.Line.Single().Text);
        }

        [Fact]
        public void EmptyItemsAddNothingToTheReply()
        {
            var response = Reply(new MultiValueResultItem(), new DebugResponseItem()).DeserializeFromXmlString<RemotingResponse>();

            // An empty multi-value item and an empty debug item write no element, so both
            // properties come back as null rather than as empty objects.
            Assert.Null(response.Results);
            Assert.Null(response.Debug);
        }

        [Fact]
        public void ClientReadsTheFirstResultPartOfTheReply()
        {
            var single = Reply(new SingleValueResultItem("42"), new MultiValueResultItem(new[] { "a" }));
            // With both a single-value and a multi-value result in the reply, Send returns the
            // single-value part, which deserializes to a SingleValueResultResponse holding 42.
            Assert.Equal("42", new ReplyClient(single).Send("GET VALUE").DeserializeFromXmlString<SingleValueResultResponse>().Value);

            var multi = Reply(new MultiValueResultItem(new[] { new KeyValuePair<string, string>("A", "1") }));
            Assert.Equal("1", new ReplyClient(multi).Send("GET VALUES").DeserializeFromXmlString<MultiValueResultResponse>().Item.Single().Value);

            // Help alone carries no result.
            var help = Reply(new HelpResponseItem(new HelpResponse { Command = "RESET", Arguments = new CommandArgument[0] }, typeof(object)));
            // Send returns an empty string for a reply that holds only help, while the help itself
            // is still present in the full response text.
            Assert.Equal(string.Empty, new ReplyClient(help).Send("HELP RESET"));
            Assert.Equal("RESET", help.DeserializeFromXmlString<RemotingResponse>().Help.Command);
        }

        [Fact]
        public void ErrorItemChainReachesTheClientAsNestedExceptions()
        {
            var cause = new InvalidOperationException("bus busy", new ArgumentException("no ack"));
            var error = new ErrorResponseItem(RemotingErrorCode.TransactionExecutionError, "Write failed", cause);
            // ToText puts ERROR> before the message and adds each inner exception message on its
            // own line, starting with CRLF and a tab, down to the end of the InnerException chain.
            Assert.Equal("ERROR> Write failed\r\n\t> bus busy\r\n\t> no ack", error.ToText());

            // The client turns the error part into an AceOperationException instead of returning
            // text.
            var thrown = Assert.Throws<AceOperationException>(() => new ReplyClient(Reply(error)).Send("RUN Write"));

            Assert.Equal("Write failed", thrown.Message);
            // The code is stored in Data under Code as the enum name; the first inner exception
            // carries it too, while the deepest one is checked only for its message and for ending
            // the chain.
            Assert.Equal("TransactionExecutionError", thrown.Data["Code"]);
            Assert.Equal("bus busy", thrown.InnerException.Message);
            Assert.Equal("TransactionExecutionError", thrown.InnerException.Data["Code"]);
            Assert.Equal("no ack", thrown.InnerException.InnerException.Message);
            Assert.Null(thrown.InnerException.InnerException.InnerException);
        }

        [Fact]
        public void ReplyThatIsNotAResponseIsACommunicationFailure()
        {
            // A reply whose root is not a response element raises a RemotingException whose Data
            // holds the CommunicationFailed code name.
            var thrown = Assert.Throws<System.Runtime.Remoting.RemotingException>(() => new ReplyClient("<Other />").Send("GET CONTEXT"));

            Assert.Equal(RemotingErrorCode.CommunicationFailed.ToString(), thrown.Data["Code"]);
        }

        /// <summary>Hands the client a reply as its transport would (the transports are tested with 173's server).</summary>
        private sealed class ReplyClient : RequestClient
        {
            private readonly string reply;

            public ReplyClient(string reply) => this.reply = reply;

            /// <summary>
            /// Ignores the request and the XML flag and returns the fixed reply, so the parsing in
            /// Send runs without any transport.
            /// </summary>
            protected override string DoSendReceive(string request, bool forceXml) => reply;
        }
    }
}
