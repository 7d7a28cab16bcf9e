using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using DortaTor.Csa.Numerics;

namespace DortaTor.Csa.Transactions
{
    public abstract class TransactionPropertyParserBase
    {
        /// <summary>
        /// Splits on commas that are not inside parentheses or braces and that are followed by an
        /// even number of quote characters, so "(1,2,3)" and a quoted "a,b" stay whole.
        /// </summary>
        private static readonly Regex PropertyValueSplitter = new Regex(@",(?![^()]*\))(?![^{}]*})(?=(?:[^""]|""[^""]*"")*$)");
        /// <summary>
        /// Captures a leading word as the name and the text after "=" as the value, dropping one
        /// pair of surrounding quotes; a part with no "=" does not match.
        /// </summary>
        private static readonly Regex NameSplitter = new Regex(@"^(?>\s*)(\w*)(?>\s*=\s*""?)(.*(?=""\s*$)|.*)(?>""?\s*$)");
        /// <summary>
        /// Captures the text with one optional pair of surrounding quotes and outer whitespace
        /// removed.
        /// </summary>
        private static readonly Regex TrimQuotes = new Regex(@"^(?>\s*""?)(.*(?=""\s*$)|.*)(?>""?\s*$)");
        /// <summary>
        /// Greedy capture from the first "(" to the last ")", so nested parentheses stay inside the
        /// captured list.
        /// </summary>
        private static readonly Regex EnclosingBrackets = new Regex(@"[^\(]*\((.*)\)");
        /// <summary>
        /// Shared by all parser instances; every read and add happens under a lock on this
        /// dictionary.
        /// </summary>
        private static readonly Dictionary<Type, TransactionScriptingInfo> ScriptingInfo = new Dictionary<Type, TransactionScriptingInfo>();

        protected abstract object ParseStringValue(string value, bool scriptHex, Type type);

        [Obsolete("The parameter allowVerilog is now obsolete. Use method signature without this parameter for new development.", true)]
        protected abstract object ParseStringValue(string value, bool scriptHex, bool allowVerilog, Type type);

        /// <summary>
        /// Returns the cached scripting info for a transaction type, building it once on first
        /// request; proxy types map to the same entry as their real type.
        /// </summary>
        public TransactionScriptingInfo GetScriptablePropertyInfo(Type transactionType)
        {
            transactionType.AssertNotNull(nameof(transactionType));

            // Stripped before the cache lookup so a proxy and its real type do not get separate
            // entries.
            transactionType = transactionType.StripProxyTypes();

            if (!typeof(Transaction).IsAssignableFrom(transactionType))
            {
                throw new InvalidDataException("TransactionScriptingInfo is valid only for transactions");
            }

            lock (ScriptingInfo)
            {
                if (!ScriptingInfo.TryGetValue(transactionType, out var info))
                {
                    info = new TransactionScriptingInfo(transactionType);
                    ScriptingInfo.Add(transactionType, info);
                }

                return info;
            }
        }

        /// <summary>
        /// Returns null when the type is not scriptable, otherwise the ordered properties as
        /// positional text, named text or an XML element.
        /// </summary>
        public string GetScriptableProperties(Transaction transaction, Transaction.ScriptOutputFormat format = Transaction.ScriptOutputFormat.NamedProperties)
        {
            transaction.AssertNotNull(nameof(transaction));

            var tsinfo = GetScriptablePropertyInfo(transaction.GetType());

            //The Transaction isn't scriptable, or there aren't any scriptable properties so return null
            if (tsinfo.TransactionAttributes == null || !tsinfo.TransactionAttributes.IsScriptable)
            {
                return null;
            }

            //Want output that looks like "value1, value2, value3...", or in the case of named properties,
            //"property1Name = value1, property2Name = value2...", and to output properties in order.
            //Therefore, need to order the property lists by the ScriptOrder attribute as they are output,
            //and we will use the property name to break ties.
            //NOTE: The set of KeyValuePair<PropertyInfo, TransactionPropertiesAttribute> is not certain when the ScriptOrder
            //is equal between properties. This is not a problem, because scriptable properties cannot have duplicate ScriptOrder unless
            //they are subtypes that are overriden within the transaction class hierarchy.
            var orderedPropertyList = tsinfo.PropertyAttributes.OrderBy(x => x.Value.ScriptOrder).ThenBy(x => x.Key.Name);

            if (format != Transaction.ScriptOutputFormat.Xml)
            {
                var sb = new StringBuilder();
                var isFirst = true;
                foreach (var parm in orderedPropertyList)
                {
                    var propertyName = parm.Key.Name;
                    string propertyValue = "invalid";

                    object ovalue = null;
                    // A getter that throws gives "invalid" in text formats, but in XML the
                    // property is left out entirely.
                    if (ExceptionExtensions.TryExecute(() => parm.Key.GetValue(transaction, null), out ovalue))
                    {
                        // Strings are quoted here so commas inside them survive
                        // PropertyValueSplitter when the text is read back.
                        propertyValue = ConvertToString(ovalue, parm.Key, parm.Value, true);
                    }

                    // The separator goes before every item except the first, so no trailing comma
                    // is left.
                    if (!isFirst)
                    {
                        sb.Append(", ");
                    }

                    isFirst = false;

                    if (format == Transaction.ScriptOutputFormat.PositionalProperties)
                    {
                        sb.Append(propertyValue);
                    }
                    else if (format == Transaction.ScriptOutputFormat.NamedProperties)
                    {
                        sb.AppendFormat("{0} = {1}", propertyName, propertyValue);
                    }
                }

                return sb.ToString();
            }
            else
            {
                var props = new XElement("properties");
                foreach (var parm in orderedPropertyList)
                {
                    object ovalue = null;
                    if (ExceptionExtensions.TryExecute(() => parm.Key.GetValue(transaction, null), out ovalue))
                    {
                        var propertyName = parm.Key.Name;
                        // Values are not quoted in XML because the attribute already delimits
                        // them.
                        var propertyValue = ConvertToString(ovalue, parm.Key, parm.Value);

                        var p = new XElement("property");
                        p.SetAttributeValue("name", propertyName);
                        p.SetAttributeValue("value", propertyValue);

                        props.Add(p);
                    }
                }

                return props.ToString();
            }
        }

        /// <summary>
        /// Accepts XML, named or positional text; unknown names are ignored and a non-scriptable
        /// type is left unchanged.
        /// </summary>
        public void SetScriptablePropertyValues(Transaction transaction, string props)
        {
            transaction.AssertNotNull(nameof(transaction));

            var tsinfo = GetScriptablePropertyInfo(transaction.GetType());

            //No scriptable attribute or not scriptable, do nothing.
            if (tsinfo.TransactionAttributes == null || !tsinfo.TransactionAttributes.IsScriptable)
            {
                return;
            }

            // XML is detected only by exact leading and trailing tags, so surrounding whitespace
            // sends the text to the comma parser instead.
            if (props.StartsWith("<properties>", StringComparison.OrdinalIgnoreCase)
                && props.EndsWith("</properties>", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    XElement element = XElement.Parse(props);
                    foreach (var e in element.Elements())
                    {
                        var name = e.AttributeValue("name", string.Empty);
                        if (!string.IsNullOrEmpty(name))
                        {
                            var value = e.AttributeValue("value", string.Empty);
                            SetScriptablePropertyValue(tsinfo, transaction, name, value);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any XML parse or property-set failure is rewrapped with the component name.
                    throw new InvalidDataException("XML properties are not valid for transaction " + this.ComponentName(), ex);
                }
            }
            else
            {
                string[] values = PropertyValueSplitter.Split(props); //this will not split a value like (1,2,3)
                List<Match> matchResults = values.Select(p => NameSplitter.Match(p)).ToList();
                // Named mode needs every part to match; one unnamed part switches the whole string
                // to positional mode.
                if (matchResults.All(m => m.Success))
                {
                    //Need to split any named groups like (Default_Property = 1, PropertyName = 2)
                    foreach (Match match in matchResults)
                    {
                        var name = match.Groups[1].Value;
                        var value = match.Groups[2].Value;
                        SetScriptablePropertyValue(tsinfo, transaction, name, value);
                    }
                }
                else
                {
                    //Order the properties by their script order and then by alphabetical name
                    //Need the list to be indexable, and I only care about the key anyway
                    var propsorted = tsinfo.PropertyAttributes.OrderBy(i => i.Value.ScriptOrder).ThenBy(i => i.Key.Name).ToList();

                    //Split each value on the probably-delimiter, but don't split when comma is in parentheses
                    //Don't want to have to deal with escaped commas inside parens
                    //Don't worry about accidentally parsing named values since they're dealt with above;
                    //the failed regex here means we can assume it's not a named value set

                    for (int j = 0; j < Math.Min(values.Length, propsorted.Count); j++)
                    {
                        SetScriptablePropertyValue(tsinfo, transaction, propsorted[j].Key.Name, TrimQuotes.Match(values[j]).Groups[1].Value);
                    }
                }
            }
        }

        /// <summary>
        /// Applies DefaultValue to each scriptable property that has one; properties without a
        /// default keep their current value.
        /// </summary>
        public void SetScriptableDefaults(Transaction transaction)
        {
            transaction.AssertNotNull(nameof(transaction));

            var tsinfo = GetScriptablePropertyInfo(transaction.GetType());

            if (tsinfo.TransactionAttributes == null || !tsinfo.TransactionAttributes.IsScriptable)
            {
                return;
            }

            foreach (var p in tsinfo.PropertyAttributes.Where(p => p.Value.IsScriptable && p.Value.DefaultValue != null))
            {
                //the parser handles the conversion from string to propertyinfo
                SetScriptablePropertyValue(transaction, p.Key, p.Value, p.Value.DefaultValue);
            }
        }

        #region Non-Public and Private Members

        /// <summary>
        /// Null gives an empty string; arrays become "(a,b,c)", and integral values become "0x" hex
        /// when ScriptBase16 is set.
        /// </summary>
        protected virtual string ConvertToString(object ovalue, PropertyInfo info, TransactionPropertiesAttribute attr, bool quoteStrings = false)
        {
            var propertyValue = String.Empty;

            if (ovalue == null)
            {
                return propertyValue;
            }

            var evalue = ovalue as System.Collections.IEnumerable;
            if (info.PropertyType.IsArray && evalue != null)
            {
                Type elementType = info.PropertyType.GetElementType();
                string format = attr.ScriptBase16 && elementType.IsIntegralValueType() ? "0x{0:X}" : "{0}";
                if (quoteStrings && elementType == typeof(string))
                {
                    format = "\"" + format + "\"";
                }

                var sb = new StringBuilder();
                sb.Append("(");
                foreach (var item in evalue)
                {
                    // The length check skips the comma before the first item, since the builder
                    // then holds only "(".
                    if (sb.Length > 1)
                    {
                        sb.Append(",");
                    }

                    sb.AppendFormat(format, item);
                }

                sb.Append(")");
                propertyValue = sb.ToString();
            }
            else
            {
                string format = attr.ScriptBase16 && info.PropertyType.IsIntegralValueType() ? "0x{0:X}" : "{0}";
                if (quoteStrings && info.PropertyType == typeof(string))
                {
                    format = "\"" + format + "\"";
                }

                propertyValue = string.Format(format, ovalue);
            }

            return propertyValue;
        }

        private void SetScriptablePropertyValue(TransactionScriptingInfo tsinfo, Transaction transaction, string propertyName, string value)
        {
            // Null or empty names are left untrimmed and then match no property.
            propertyName = !string.IsNullOrEmpty(propertyName) ? propertyName.Trim() : propertyName;

            //name not found on this transaction type, just continue to the next property
            var info = tsinfo.PropertyAttributes.FirstOrDefault(i => i.Key.Name == propertyName);
            if (info.Key == null)
            {
                return;
            }

            // String values keep their whitespace; all other types are trimmed before parsing.
            value = !string.IsNullOrEmpty(value) && info.Key.PropertyType != typeof(string) ? value.Trim() : value;
            SetScriptablePropertyValue(transaction, info.Key, info.Value, value);
        }

        private void SetScriptablePropertyValue(Transaction transaction, PropertyInfo info, TransactionPropertiesAttribute attributes, string value)
        {
            // update 9-29-2017 - UI does not allow NULL to be set by the user
            // However, ScriptEditApp can send empty values for this. We'll reinterpret the empty value
            // as if the user had sent the keyword NULL. Per guidance, everything else will throw error when
            // sent a non-valid value.
            if (string.IsNullOrEmpty(value) && info.PropertyType != typeof(string))
            {
                value = null;
            }
            if (value == null)
            {
                // set null and exit invocation
                info.SetValue(transaction, null, null);
                return;
            }

            if (info.PropertyType.IsArray)
            {
                Match match = EnclosingBrackets.Match(value);
                if (!match.Success)
                {
                    throw new ArgumentException(info.Name + " value must be expressed as a list of values " + value);
                }

                string list = match.Groups[1].Value;
                // "()" or "( )" sets the array to null instead of an empty array.
                if (string.IsNullOrWhiteSpace(list))
                {
                    // set null and exit invocation
                    info.SetValue(transaction, null, null);
                    return;
                }

                Type elementType = info.PropertyType.GetElementType();
                // handle when no values are supplied and a type is value type (i.e. an array with 3 empty parens)
                // HAW-4434: RAW_DATA does come in here
                object defaultEntry = elementType.IsValueType ? Activator.CreateInstance(elementType) : null;
                Func<string, object> parser = sv => (elementType != typeof(string) && string.IsNullOrEmpty(sv)) ? defaultEntry : this.ParseStringValue(sv, attributes.ScriptBase16, elementType);
                Array arrayValue = list.ParseCsvArrayV2(elementType, false, false, parser);

                info.SetValue(transaction, arrayValue, null);
            }
            else if (info.PropertyType.IsEnum)
            {
                // Enum text is parsed case-sensitively and throws when no member matches.
                info.SetValue(transaction, Enum.Parse(info.PropertyType, value), null);
            }
            else
            {
                var convertedValue = this.ParseStringValue(value, attributes.ScriptBase16, info.PropertyType);
                info.SetValue(transaction, convertedValue, null);
            }
        }

        #endregion Non-Public and Private Members
    }

    public sealed class TransactionPropertyParserV1 : TransactionPropertyParserBase
    {
        /// <summary>
        /// With ScriptBase16 on an integral type, bare digits are read as hex, so "10" gives 16; a
        /// "0x" or Verilog prefix is kept as written.
        /// </summary>
        protected override object ParseStringValue(string value, bool scriptHex, Type type)
        {
            value = value == null ? string.Empty : value.Trim();

            if (!scriptHex || !type.IsIntegralValueType())
            {
                return Convert.ChangeType(value, type);
            }

            // Only the first two characters are compared against the "0x" and Verilog prefixes; a
            // one-character value is compared whole.
            var prefix = value.Length > 1 ? value.Substring(0, 2) : value;
            if (!prefix.EqualsOrdinal("0x", true) && !VerilogSpecifiers.Specifiers.Any(f=>f.Prefix.EqualsOrdinal(prefix, true)))
            {
                value = "0x" + value;
            }

            return value.ParseNumber(type);
        }

        [Obsolete("The parameter allowVerilog is now obsolete. Use method signature without this parameter for new development.", true)]
        protected override object ParseStringValue(string value, bool scriptHex, bool allowVerilog, Type type)
        {
            value = value == null ? string.Empty : value.Trim();

            if ((!scriptHex && !allowVerilog) || !type.IsIntegralValueType())
            {
                return Convert.ChangeType(value, type);
            }

            var prefix = value.Length > 1 ? value.Substring(0, 2) : value;
            if (!prefix.EqualsOrdinal("0x", true) && !VerilogSpecifiers.Specifiers.Any(f => f.Prefix.EqualsOrdinal(prefix, true)))
            {
                value = "0x" + value;
            }

            return Convert.ChangeType(value.ParseNumber(allowVerilog, type), type);
        }
    }
}
