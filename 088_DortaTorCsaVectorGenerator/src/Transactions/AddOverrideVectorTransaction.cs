using System.Text.RegularExpressions;
using DortaTor.Csa.Evaluation.Extensions;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.VectorGenerator.Interfaces;

namespace DortaTor.Csa.VectorGenerator.Transactions
{
    /// <summary>
    /// Transaction to add a vector with overriden parameters to the vector generator.
    /// </summary>
    [Transaction(IsScriptable = true,
       ScriptedName = "AddOverrideVector",
       UpdatesHardware = false,
       UpdatesDevice = false,
       UpdatesSoftware = false,
       HelpText = "Add a vector with overridden parameters")]
    public class AddOverrideVectorTransaction : Transaction
    {
        /// <summary>
        /// The regex to parse the list of parameters to override.
        /// </summary>
        private static readonly Regex VectorParameterOverrideRegex = new Regex("(?<={)[^}]*(?=})");

        private readonly IVectorGeneratorManager manager;

        /// <summary>
        /// Initializes a new instance of the AddOverrideVectorTransaction class.
        /// </summary>
        /// <param name="manager">Transaction manager.</param>
        public AddOverrideVectorTransaction(IVectorGeneratorManager manager)
        {
            ExceptionHelpers.AssertParameterNotNull(manager, nameof(manager));

            this.manager = manager;
        }

        /// <summary>
        /// Gets or sets the extension ID of the vector to add.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 0, HelpText = "The extension ID of the vector to add.")]
        public string VectorExtensionId { get; set; }

        /// <summary>
        /// Gets or sets the name of the vector.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 1, DefaultValue = "", HelpText = "The name of the generated vector.")]
        public string VectorName { get; set; }

        /// <summary>
        /// Gets or sets the list of parameter to override on this vector.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 2, DefaultValue = "", HelpText = "The list of parameters to be overridden for the generated vector. These parameters will not be editable at runtime. Expected format '{ParameterName1, ParamValue1}{ParameterName2, ParamValue2}...{ParameterNameN, ParamValueN}'")]
        public string VectorOverrideParameters { get; set; }

        /// <inheritdoc />
        protected override void DoInvoke()
        {
            // Needs an open generator with a repository before anything is parsed.
            if ((manager.VectorGenerator == null) || (manager.VectorGenerator.Repository == null))
            {
                throw new System.InvalidOperationException("No Vector Generator session is opened");
            }

            StringKeyDictionary<string> overridenParameters = new StringKeyDictionary<string>();
            // Takes the text between each pair of braces. "{Freq, 10}{Amp,2}" gives "Freq, 10" and
            // "Amp,2". The empty default gives no matches, so no per-call overrides are collected.
            System.Text.RegularExpressions.MatchCollection matches = VectorParameterOverrideRegex.Matches(VectorOverrideParameters);
            for (int i = 0; i < matches.Count; i++)
            {
                // Names and values are trimmed, so "Freq, 10" stores "10". Text after a second comma is
                // dropped. An entry with no comma is rejected.
                var pair = System.Text.RegularExpressions.Regex.Split(matches[i].Value, ",");
                if (pair.Length < 2)
                {
                    throw new System.ArgumentException("Each override entry must be in the form {ParameterName, ParamValue}", nameof(VectorOverrideParameters));
                }

                overridenParameters.Add(pair[0].Trim(), pair[1].Trim());
            }

            // A blank VectorName keeps the generated name.
            manager.VectorGenerator.LoadOverridenVectorBuilder(this.VectorExtensionId, this.VectorName, overridenParameters);
        }
    }
}
