/*
 * Turns a HelpResponse into console help text and hands the same object to a RemotingResponse.
 * ToText lays out fixed sections between 72-dash rules, wraps each prose block through BoxString,
 * and ends with a sample RUN line from CreateSampleCommand. ToText writes the description it
 * shows, including any context-based banner, back into the shared help object, so a JoinResponse
 * made after it carries that text too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DortaTor.Csa.Remoting.Loader;
namespace DortaTor.Csa.Remoting
{
    /// <summary>
    /// Represents an help response...
    /// </summary>
    public class HelpResponseItem : IResponseItem
    {
        private readonly HelpResponse help;

        private readonly Type transactionType;

        /// <summary>
        /// Sample values by argument type name, used only when a non-String argument has no
        /// default; any other type name finds no entry and yields an empty quoted value.
        /// </summary>
        private readonly Dictionary<string, string> typeDefaults = new Dictionary<string, string> {{"Int32","255"}, {"Boolean", "true"}};
        /// <summary>
        /// Initializes a new instance of a <see cref="HelpResponseItem"/>.
        /// </summary>
        /// <param name="help">The help response to initialize with.</param>
        /// <param name="transactionType">The type of the transaction the help describes.</param>
        public HelpResponseItem(HelpResponse help, Type transactionType)
        {
            this.help = help;
            this.transactionType = transactionType;
        }

        /// <summary>
        /// Builds the readable help text of this response item.
        /// </summary>
        /// <returns>The help text.</returns>
        public string ToText()
        {
            var sb = new StringBuilder(string.Empty);
            sb.AppendLine(new string('-', 72));

            sb.AppendLine("Help for " + help.Command);
            sb.AppendLine(new string('-', 72));
            sb.AppendLine("Component:");
            sb.AppendLine(BoxString(help.Component, 4, 68));
            sb.AppendLine("Description:");

            // Transactions assignable to ContextTransaction get a banner line ahead of the
            // description; all others get an empty prefix.
            var contextBased = typeof(DortaTor.Csa.Transactions.ContextTransaction).IsAssignableFrom(transactionType)
                ? " ***Transaction Type : Context Based *** " +
                  "\r\n"
                : string.Empty;
            // A missing description is filled in on the shared help object itself, so the steps
            // below and a later JoinResponse see a value.
            if (help.Description == null)
            {
                help.Description = new HelpResponseDescription();
                help.Description.Value = " No description available ";
            }

            var desc = help.Description.Value;
            help.Description.Value = contextBased != null ? contextBased + desc : desc;
            sb.AppendLine(BoxString(help.Description.Value, 4, 68));
            if (help.UpdatesSoftwareValue || help.UpdatesDeviceValue || help.UpdatesHardware)
            {
                var s = "Operation Updates:\r\n";
                s += help.UpdatesSoftwareValue ? "    > Updates ACE software value\r\n" : string.Empty;
                s += help.UpdatesDeviceValue ? "    > Updates ACE device value\r\n" : string.Empty;
                s += help.UpdatesHardware ? "    > Updates part\r\n" : string.Empty;
                sb.AppendLine(s);
            }
            if (help.Arguments.Any())
            {
                sb.AppendLine("Arguments:");
                foreach (var arg in help.Arguments)
                {
                    sb.AppendFormat("    {0} ({1}):\r\n", arg.Name, arg.Type);
                    sb.AppendLine(BoxString(arg.Description.Value, 8, 62));
                }
            }

            sb.AppendLine("Command Format:");
            var str = "Command parameters should be entered in comma-separated fashion, with each value placed in quotes (even numerical values). The example command below demonstrates the format, however, note that since this is generated from default and dummy values, some values in fields may be blank or inaccurate.";
            sb.AppendLine(BoxString(str, 4, 68));
            sb.AppendLine(CreateSampleCommand());

            return sb.ToString();
        }
        
        /// <summary>
        /// Joins this response item with a overall response base.
        /// </summary>
        /// <param name="response">The response base.</param>
        public void JoinResponse(RemotingResponse response)
        {
            // Passes the help object as ToText left it, so a call after ToText includes the
            // default description and any banner it stored.
            response.Help = help;
        }

        /// <summary>
        /// Wraps text into lines indented by left spaces, breaking at the last space, tab or line
        /// feed found searching back from position width+1; a run with no such break is cut at
        /// width. Example with width 8: "hello world foo" breaks at index 5, giving "hello", then
        /// "world foo" (9 characters) fits whole. Null or whitespace-only input returns an empty
        /// string.
        /// </summary>
        private static string BoxString(string value, int left, int width)
        {
            var leftStr = new string(' ', left);
            var chars =" \n\t".ToCharArray();
            
           
            var sb = new StringBuilder(string.Empty);
            while (!string.IsNullOrWhiteSpace(value))
            {
                // Leading break characters are dropped, so each line starts with text and the
                // search below never returns index 0.
                while (value.IndexOfAny(chars) == 0)
                {
                    value = value.Remove(0, 1);
                }

                // The appended space lets text shorter than the limit end at its own length, e.g.
                // "abc" with width 68 gives index 3.
                int index = (value+" ").LastIndexOfAny(chars, Math.Min(value.Length, width+1));
                index = Math.Min(value.Length, index > 0 ? index : width);
                if (index > 0)
                {
                    sb.AppendLine(leftStr + value.Substring(0, index));
                    value = value.Remove(0, index);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns an empty string when there are no arguments; otherwise RUN, the command and one
        /// quoted value per argument, comma-separated, e.g. RUN Cmd "255", "true" for an Int32 and
        /// a Boolean without defaults.
        /// </summary>
        private string CreateSampleCommand()
        {
          
            var options = new StringBuilder(string.Empty);
            if (help.Arguments.Any())
            {
                options.AppendFormat("    RUN {0} ", help.Command);
                var list = new List<string>();
                foreach (var arg in help.Arguments)
                {
                    // String arguments keep their default even when it is empty.
                    if (!arg.Type.Equals("String")  && string.IsNullOrEmpty(arg.DefaultValue.Value))
                    {
                        list.Add("\"" + typeDefaults.FirstOrDefault(x => x.Key == arg.Type).Value + "\"");
                    }
                    else
                    {
                        list.Add("\"" + arg.DefaultValue.Value + "\"");
                    }
                }

                var value2 = string.Join(", ", list);
                options.Append(value2);
            }

            return options.ToString();
        }
    }
}
