using System;
using System.Linq;

using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.Extensions;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Remoting.Loader;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.Remoting
{
    /// <summary>
    /// Holds information about a transaction, and creates related help objects.
    /// </summary>
    public class TransactionInfo
    {
        /// <summary>
        /// Instantiates using the TransactionType for this object.
        /// This Constructor uses the Type's FullName for ScriptedName, although
        /// this object's IsScriptable will be set if type has a <see cref="TransactionAttribute"/>.
        /// </summary>
        public TransactionInfo(Type type)
        {
            // Null or non-Transaction types are rejected here, so every other member can assume
            // TransactionType derives from Transaction.
            if ((type == null) || !typeof(Transaction).IsAssignableFrom(type))
            {
                throw new ArgumentException("Type must be a transaction.");
            }

            this.TransactionType = type;
            // Inherited attributes are included, and only the first TransactionAttribute found is
            // used.
            this.TranAttribute = type.GetCustomAttributes(true).OfType<TransactionAttribute>().FirstOrDefault();
            this.ObsoleteAttribute = type.GetCustomAttributes(true).OfType<ObsoleteAttribute>().FirstOrDefault();
            this.ComponentName = type.ComponentName();

            // With no TransactionAttribute the type is not scriptable, and ScriptedName falls back
            // to the component name.
            this.IsScriptable = this.TranAttribute != null && this.TranAttribute.IsScriptable;
            this.ScriptedName = this.IsScriptable ? this.TranAttribute.ScriptedName : type.ComponentName();
        }
        
        /// <summary>
        /// Instantiates using DeviceSequenceId for fallback ScriptedName if type's <see cref="TransactionAttribute"/> is null.
        /// </summary>
        public TransactionInfo(Type type, DeviceSequenceId sequenceId, String scriptedNameFallback)
            : this(type)
        {
            // This applies only when the type itself has no TransactionAttribute; otherwise the
            // values from the base constructor stand.
            if (this.TranAttribute == null)
            {
                // If the sequence lookup fails, the caller's fallback becomes the scripted name
                // instead of the attribute's name.
                bool fallback = !DeviceSequenceAttributeInfo.TryGetInfo(sequenceId, out var sequenceTransactionAttribute);
                this.TranAttribute = sequenceTransactionAttribute;
                this.IsScriptable = this.TranAttribute.IsScriptable;
                this.ScriptedName = fallback ? scriptedNameFallback : this.TranAttribute.ScriptedName;
            }
        }

        /// <summary>
        /// Gets <see cref="Type"/> of the transaction tied to this class, as passed into constructor.
        /// </summary>
        public Type TransactionType { get; private set; }

        /// <summary>
        /// Gets whether transaction is scriptable based on it's scritable attribute.
        /// </summary>
        public Boolean IsScriptable { get; private set; }

        /// <summary>
        /// Gets scriptable name of transaction.  This is the pubically exposed name and should not change.
        /// </summary>
        public String ScriptedName { get; private set; }

        /// <summary>
        /// Gets component name, which is the name of the transaction.
        /// Used for ScriptedName when type's <see cref="TransactionAttribute"/> is null.
        /// </summary>
        public String ComponentName { get; private set; }

        /// <summary>
        /// Gets <see cref="type"/>'s <see cref="TransactionAttribute"/>.
        /// </summary>
        public TransactionAttribute TranAttribute { get; private set; }

        /// <summary>
        /// Gets <see cref="type"/>'s <see cref="ObsoleteAttribute"/>.
        /// </summary>
        public ObsoleteAttribute ObsoleteAttribute { get; }

        /// <summary>
        /// Gets HelpResponse object.
        /// </summary>
        public HelpResponseItem GetHelp()
        {
            // Help is built once and cached. Later calls return the same HelpResponseItem.
            if (this.helpResponse == null)
            {
                var response = new HelpResponse
                {
                    Command = this.ScriptedName,
                    Component = this.ComponentName
                };

                // Without a TransactionAttribute the response gets no description, update flags or
                // arguments.
                if (this.TranAttribute != null)
                {
                    var tAttrib = this.TranAttribute;
                    response.UpdatesSoftwareValue = tAttrib.UpdatesSoftware;
                    response.UpdatesDeviceValue = tAttrib.UpdatesDevice;
                    response.UpdatesHardware = tAttrib.UpdatesHardware;

                    response.Description = new HelpResponseDescription()
                    {
                        Value = this.ObsoleteAttribute != null
                            ? string.Format("OBSOLETE: {0}.{1}{2}", this.ObsoleteAttribute.Message, Environment.NewLine, tAttrib.HelpText)
                            : tAttrib.HelpText
                    };

                    // Properties without a TransactionPropertiesAttribute are stored with a null
                    // value and filtered out below.
                    var props = new System.Collections.Generic.Dictionary<System.Reflection.PropertyInfo, TransactionPropertiesAttribute>();
                    this.TransactionType.GetProperties().ForEach(p =>
                        props.Add(p, p.GetCustomAttributes(true).OfType<TransactionPropertiesAttribute>().FirstOrDefault()));

                    var args = new System.Collections.Generic.List<CommandArgument>();
                    // Only scriptable properties are listed, ordered by ScriptOrder. OrderBy is
                    // stable, so equal orders keep their enumeration order.
                    foreach (var prop in props.Where(p => p.Value != null && p.Value.IsScriptable).OrderBy(p => p.Value.ScriptOrder))
                    {
                        // For example, a Hex property that allows Verilog shows "Hex or Verilog
                        // format", and a plain Int32 property shows "Int32".
                        var type = prop.Value.ScriptBase16 ? "Hex" : prop.Key.PropertyType.Name;
                        type += prop.Value.AllowVerilogFormat ? " or Verilog format" : string.Empty;
                        args.Add(new CommandArgument
                        {
                            Name = prop.Key.Name,
                            Type = type,
                            Description = new CommandArgumentDescription
                            {
                                Value = prop.Value.HelpText
                            },
                            DefaultValue = new CommandArgumentDefaultValue
                            {
                                Value = prop.Value.DefaultValue
                            }
                        });
                    }

                    response.Arguments = args.ToArray();
                }

                // Arguments is never null, even when no TransactionAttribute exists.
                response.Arguments = response.Arguments ?? new CommandArgument[0];

                this.helpResponse = new HelpResponseItem(response, this.TransactionType);
            }

            return this.helpResponse;
        }

        private HelpResponseItem helpResponse;
    }
}
