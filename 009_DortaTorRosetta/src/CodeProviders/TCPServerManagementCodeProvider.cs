/*
 * Writes script lines that declare the server credentials and location, create a server manager
 * from them and start it. It then emits a loop that polls IsRunning up to five times, sleeping
 * between tries. Username and password are escaped for the target language, the path has its
 * backslashes turned into forward slashes, and the server name is written as given. The creation
 * line comes from a virtual method so a subclass can replace it; the order of the other steps is
 * fixed.
 */
namespace DortaTor.Rosetta.CodeProviders
{
    using System;
    using System.Diagnostics.Contracts;
    using System.Text;
    using DortaTor.Rosetta.Core;

    public class TcpServerManagementCodeProvider : IServerManagementCodeProvider
    {
        public TcpServerManagementCodeProvider(TcpServerProperties serverProperties, SnippetProvider snippetProvider)
        {
            this.ServerProperties = serverProperties;
            this.SnippetProvider = snippetProvider;
        }

        protected TcpServerProperties ServerProperties { get; }
        protected SnippetProvider SnippetProvider { get; }

        /// <summary>
        /// A null value is returned unchanged, so the concatenation leaves nothing between the
        /// delimiters. For non-MATLAB targets, backslashes are doubled first, so that the backslash
        /// later added before a delimiter is not doubled again. For example, with delimiter " the
        /// value a\b"c becomes a\\b\"c. With an empty delimiter only the backslashes are doubled.
        /// For MATLAB with delimiter ', it's becomes it''s.
        /// </summary>
        private string EscapeLiteral(string value, string delimiter)
        {
            if (value == null)
            {
                return value;
            }
            // MATLAB takes backslashes literally and doubles a quote inside a char literal.
            if (this.SnippetProvider is MatlabSnippetProvider)
            {
                return value.Replace(delimiter, delimiter + delimiter);
            }
            var escaped = value.Replace("\\", "\\\\");
            return string.IsNullOrEmpty(delimiter) ? escaped : escaped.Replace(delimiter, "\\" + delimiter);
        }

        protected virtual void WriteCreateServerManagerCode(StringBuilder builder)
        {
            builder.AppendLine(this.SnippetProvider._indent + this.SnippetProvider._declaration + "serverManager = ServerManager.CreateServerManager" +
                 "(ipAddress, username, password, serverLocation, serverName)" + this.SnippetProvider._suffix);
        }

        public void WriteServerManagementCode(StringBuilder builder)
        {
            var prefix = this.SnippetProvider._indent;
            var suffix = this.SnippetProvider._suffix;
            var declaration = this.SnippetProvider._declaration;
            var s_delim = this.SnippetProvider._stringDelimiter;

            builder.AppendLine(prefix + declaration + "username = " + s_delim + EscapeLiteral(this.ServerProperties._username, s_delim) + s_delim + suffix);
            // The password is written into the generated script as an escaped string literal.
            builder.AppendLine(prefix + declaration + "password = " + s_delim + EscapeLiteral(this.ServerProperties._password, s_delim) + s_delim + suffix);
            // After the backslashes are swapped for forward slashes, the path literal holds no
            // backslash that would need escaping.
            builder.AppendLine(prefix + declaration + "serverLocation = " + s_delim + this.ServerProperties._server_path.Replace('\\', '/') + s_delim + suffix);
            builder.AppendLine(prefix + declaration + "serverName = " + s_delim + this.ServerProperties._server_name + s_delim + suffix);

            // The creation line refers to the four variables declared just above, so it must
            // follow them.
            WriteCreateServerManagerCode(builder);

            builder.AppendLine(prefix + "serverManager.Start()" + suffix);

            // The emitted loop stops as soon as IsRunning is true or the counter reaches 5. That
            // means at most five sleeps of _sleep_ms(200L). The script then goes on either way,
            // because no check follows the loop.
            builder.AppendLine(prefix + declaration + "connectionAttempts = 0" + suffix);
            builder.AppendLine(prefix + "while (" + this.SnippetProvider._not + "serverManager.IsRunning " + this.SnippetProvider._and + " connectionAttempts < 5)" + this.SnippetProvider._openBlock);
            builder.AppendLine(prefix + "\t" + this.SnippetProvider._sleep_ms(200L) + suffix);
            builder.AppendLine(prefix + "\tconnectionAttempts = connectionAttempts + 1" + suffix);
            builder.AppendLine(prefix + this.SnippetProvider._closeBlock);
        }
    }

    /// <summary>
    /// Immutable after construction. All values are kept as strings and emitted without
    /// validation.
    /// </summary>
    public sealed class TcpServerProperties
    {
        public TcpServerProperties(string ip_address, string username, string password,
                                                string server_path, string server_name, string port_number)
        {
            this._ip_address = ip_address;
            this._username = username;
            this._password = password;
            this._server_path = server_path;
            this._server_name = server_name;
            this._port_number = port_number;
        }

        /// <summary>
        /// Read-only after construction and visible only inside the assembly, where the code
        /// providers read them directly.
        /// </summary>
        internal string _ip_address { get; }
        internal string _username { get; }
        internal string _password { get; }
        internal string _server_path { get; }
        internal string _server_name { get; }
        internal string _port_number { get; }
    }
}
