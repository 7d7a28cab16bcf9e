/*
 * Emits the client-side connection preamble of a generated script. It writes variables for the
 * server address and port, then the server management code of a paired provider. After that come
 * the client manager setup, a TCP transport, an execution context with its error retriever and
 * handler, and a platform with a fixed timeout. The target language changes only the
 * SnippetProvider fragments that are spliced in: indent, statement suffix, declaration keyword,
 * string delimiter, `new` keyword, modules directory and address helper. Each subclass only picks
 * the snippet provider for Python, MATLAB or C#.
 */
namespace DortaTor.Rosetta.CodeProviders
{
    using System;
    using System.Diagnostics.Contracts;
    using System.Text;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using DortaTor.EvalClient;
    using DortaTor.Peitho;
    using DortaTor.Rosetta.Core;

    public class TcpClientConnectionCodeProvider : IClientConnectionCodeProvider
    {
        /// <summary>
        /// Set by the constructor to a TcpServerManagementCodeProvider that shares the same
        /// properties and snippet provider; it can be replaced afterwards because the setter is
        /// public.
        /// </summary>
        public IServerManagementCodeProvider ServerManagementCodeProvider { get; set; }

        internal TcpServerProperties _serverProperties { get; }
        internal SnippetProvider _snippetProvider { get; }

        public TcpClientConnectionCodeProvider(TcpServerProperties serverProperties, SnippetProvider snippetProvider)
        {          
            this._serverProperties = serverProperties;
            this._snippetProvider = snippetProvider;

            ServerManagementCodeProvider = new TcpServerManagementCodeProvider(this._serverProperties, this._snippetProvider);
        }

        public void WriteClientConnectionCode(StringBuilder builder)
        {
            var prefix = _snippetProvider._indent;
            var suffix = _snippetProvider._suffix;
            var declaration = _snippetProvider._declaration;
            var s_delim = _snippetProvider._stringDelimiter;
            var new_keyword = _snippetProvider._new;

            // The address and port are both emitted as quoted string literals, copied from the
            // properties without escaping.
            builder.AppendLine(prefix + declaration + "ipAddress = " + s_delim + this._serverProperties._ip_address + s_delim + suffix);
            builder.AppendLine(prefix + declaration + "portNumber = " + s_delim + this._serverProperties._port_number + s_delim + suffix);

            // The server management code must come after ipAddress is declared, because the
            // serverManager creation line it writes names that variable.
            ServerManagementCodeProvider.WriteServerManagementCode(builder);

            builder.AppendLine(prefix + "EvalClientManager.Instance.Initialize(" + _snippetProvider._modulesDirectory + ")" + suffix);
            // The address helper is given the variable names rather than their values, so the
            // emitted transport call refers to the two variables declared above.
            builder.AppendLine(prefix + declaration + "transport = Transports.CreateDefaultTcpTransport(" + _snippetProvider._hwAddressProvider("ipAddress", "portNumber") + ")" + suffix);
            // The context wraps the transport, and both error properties are set before the
            // platform is created from that context.
            builder.AppendLine(prefix + declaration + "context = " + new_keyword + "ExecutionContext(transport)" + suffix);
            builder.AppendLine(prefix + "context.ErrorRetriever = " + new_keyword + "LabviewErrorRetriever()" + suffix);
            builder.AppendLine(prefix + "context.ErrorHandler = " + new_keyword + "ServerExceptionThrower()" + suffix);
            builder.AppendLine(prefix + declaration + "platform = EvalClientManager.Instance.PlatformBuilder.CreatePlatform(" +
                "System.String.Empty, context)" + suffix);
            // The timeout is a fixed value, written the same way for every target language.
            builder.AppendLine(prefix + "platform.Timeout = 60000" + suffix);
        }

        /// <summary>
        /// The connection code names the client manager, transports, contexts and error classes.
        /// </summary>
        public IEnumerable<Assembly> GetAssemblies() => new[] { typeof(ExecutionContext).Assembly, typeof(ServerExceptionThrower).Assembly };

        /// <summary>
        /// Collects the namespace of every exported type in the two assemblies above, with each
        /// namespace listed once.
        /// </summary>
        public IEnumerable<string> GetNamespaces() => GetAssemblies().SelectMany(a => a.GetExportedTypes()).Select(t => t.Namespace).Distinct();

        /// <summary>
        /// The connection needs no closing code; the platform closes with the script.
        /// </summary>
        public void WriteCloseoutCode(StringBuilder builder)
        {
        }
    }

    /// <summary>
    /// Uses the base class unchanged, supplying Python snippets and a TcpServerProperties built
    /// from the six strings in constructor order.
    /// </summary>
    public class PythonTcpClientConnectionCodeProvider : TcpClientConnectionCodeProvider
    {
        public PythonTcpClientConnectionCodeProvider(string ip_address, string username, string password,
            string server_path, string server_name, string port_number)
            : base(new TcpServerProperties(ip_address, username, password, server_path, server_name, port_number),
                   new PythonSnippetProvider())
        {
        }
    }

    public class MatlabTcpClientConnectionCodeProvider : TcpClientConnectionCodeProvider
    {
        public MatlabTcpClientConnectionCodeProvider(string ip_address, string username, string password,
            string server_path, string server_name, string port_number)
            : base(new TcpServerProperties(ip_address, username, password, server_path, server_name, port_number),
                   new MatlabSnippetProvider())
        {
        }
    }

    public class CSharpTcpClientConnectionCodeProvider : TcpClientConnectionCodeProvider
    {
        public CSharpTcpClientConnectionCodeProvider(string ip_address, string username, string password,
            string server_path, string server_name, string port_number)
            : base(new TcpServerProperties(ip_address, username, password, server_path, server_name, port_number),
                   new CSharpSnippetProvider())
        {
        }
    }
}
