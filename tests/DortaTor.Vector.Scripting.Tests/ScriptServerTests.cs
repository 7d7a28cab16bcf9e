using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Xunit;

namespace DortaTor.Vector.Scripting.Tests
{
    /// <summary>
    /// A scriptable object served by the TCP script server on 127.0.0.1 through the XML script
    /// manager, and commands sent to it by the TCP script client.
    /// </summary>
    public class ScriptServerTests
    {
        /// <summary>
        /// The server finds this object by its Name. In a command name the part before the dot
        /// picks the object and the part after it picks the method, so "other.SetFrequency" fails
        /// on the object and "gen.Stop" fails on the method.
        /// </summary>
        public class Generator : IScriptable
        {
            public string Name { get; set; }
            public string Description { get; set; }
            public double Frequency { get; private set; }

            /// <summary>
            /// Returning twice the argument means a reply of 5 for 2.5 shows both that the call ran
            /// and that its return value came back in retvals.
            /// </summary>
            [Scriptable(Description = "Sets the frequency (Hz) and returns twice it.")]
            public double SetFrequency(double hz)
            {
                Frequency = hz;
                return hz * 2;
            }
        }

        /// <summary>
        /// Each command opens its own client connection. Disconnect in the finally block closes it
        /// even when the reply is not well-formed XML and LoadXml throws.
        /// </summary>
        private static XmlElement Send(TcpScriptServer server, string command)
        {
            var client = new TcpScriptClient("127.0.0.1", server.LocalEndPoint.Port);
            Assert.True(client.Connect());
            try
            {
                var doc = new XmlDocument();
                doc.LoadXml(client.ProcessCommand(command));
                return doc.DocumentElement;
            }
            finally
            {
                client.Disconnect();
            }
        }

        [Fact]
        public void TheServerCallsTheNamedMethodAndAWrongCommandGivesItsCode()
        {
            var generator = new Generator { Name = "gen" };
            var config = new ScriptConfig("Vectors", "Vector generator", "1.0");
            config.AddObject(generator);
            var server = new TcpScriptServer("127.0.0.1", 0, new XMLScriptManager(config));
            Assert.True(server.Activate());
            try
            {
                var reply = Send(server, "<command name=\"gen.SetFrequency\"><args><arg>2.5</arg></args></command>");
                Assert.Equal(2.5, generator.Frequency);
                Assert.Equal("gen.SetFrequency", reply.GetAttribute("name"));
                Assert.Equal("5", reply["retvals"]["retval"].InnerText);
                Assert.Equal("0", reply["status"].GetAttribute("code"));

                Assert.Equal("Vectors", Send(server, "ID?")["id"].GetAttribute("name"));
                // Each failing command is answered with a status code rather than an exception,
                // and Frequency is still 2.5 afterwards, so none of them reached the setter.
                Assert.Equal(((int)ScriptExceptionCode.Object).ToString(), Send(server, "<command name=\"other.SetFrequency\"><args /></command>")["status"].GetAttribute("code"));
                Assert.Equal(((int)ScriptExceptionCode.Method).ToString(), Send(server, "<command name=\"gen.Stop\"><args /></command>")["status"].GetAttribute("code"));
                Assert.Equal(((int)ScriptExceptionCode.ParameterCount).ToString(), Send(server, "<command name=\"gen.SetFrequency\"><args /></command>")["status"].GetAttribute("code"));
                // The args element is never closed, so the command is not well-formed XML and the
                // reply carries the Format code.
                Assert.Equal(((int)ScriptExceptionCode.Format).ToString(), Send(server, "<command name=\"gen.SetFrequency\"><args>")["status"].GetAttribute("code"));
                Assert.Equal(2.5, generator.Frequency);
            }
            finally
            {
                server.Deactivate();
            }
        }

        [Fact]
        public void AClientThatResetsItsConnectionLeavesTheServerAnsweringOthers()
        {
            var config = new ScriptConfig("Vectors", "Vector generator", "1.0");
            var server = new TcpScriptServer("127.0.0.1", 0, new XMLScriptManager(config));
            Assert.True(server.Activate());
            try
            {
                var dropped = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                dropped.Connect(server.LocalEndPoint);
                dropped.Send(new byte[] { (byte)'I', (byte)'D' });
                Thread.Sleep(200);
                // Closing with a zero linger time resets the connection.
                dropped.LingerState = new LingerOption(true, 0);
                dropped.Close();

                // Send runs on a task with a 10 s wait, so a server that stopped answering after
                // the reset fails the assertion instead of hanging the test.
                var reply = Task.Run(() => Send(server, "ID?"));
                Assert.True(reply.Wait(10000));
                Assert.Equal("Vectors", reply.Result["id"].GetAttribute("name"));
            }
            finally
            {
                server.Deactivate();
            }
        }
    }
}
