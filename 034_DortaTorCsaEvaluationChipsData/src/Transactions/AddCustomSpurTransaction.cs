/*
 * Adds a named user-defined spur entry to one of an analysis node's dynamic settings groups, as a
 * scriptable transaction. DoInvoke finds the target IAnalysis from Context itself or, failing
 * that, from a child of Context named by AnalysisName. When neither works, it writes trace lines
 * and throws InvalidOperationException. AddCustomSpur then walks the settings tree to the
 * UserDefinedSpurs collection and builds the spur as a parent setting with six string-valued
 * children. It checks that spur with ValidateSpur and appends it only if validation passes.
 */
using DortaTor.Csa.Evaluation.Chips.Data.Interfaces;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Settings;
using DortaTor.Csa.Transactions;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;

namespace DortaTor.Csa.Evaluation.Chips.Data.Transactions
{
	/// <summary>
	/// A transaction to create a custom spur in FFT, Averaging FFT or Multi Analysis dynamic settings.
	/// </summary>
	[Transaction(IsScriptable = true, ScriptedName = "AddCustomSpur", HelpText = "Add a custom spur to dynamic analysis settings.")]
	public class AddCustomSpurTransaction : Transaction, IContextAware
	{
		/// <summary>
		/// Specifies the settings the custom spur is going to be added to
		/// </summary>
		[TransactionProperties(IsScriptable = true, ScriptOrder = 0, HelpText = "The settings items the spur should be added to. Use 0 for FFT, 1 for AveragingFFT or 2 for MultiFFT.")]
		public SpurSettingsId SettingsId { get; set; }

		/// <summary>
		/// The user friendly name of the custom spur
		/// </summary>
		[TransactionProperties(IsScriptable = true, ScriptOrder = 1, DefaultValue = "CustomSpur", HelpText = "The name of the new custom spur.")]
		public String SpurName { get; set; }

		/// <summary>
		/// The center frequency of the custom spur
		/// </summary>
		[TransactionProperties(IsScriptable = true, ScriptOrder = 2, DefaultValue = "80", HelpText = "The frequency of the new custom spur.")]
		public Decimal SpurFrequency { get; set; }

		/// <summary>
		/// The frequency spread from center
		/// </summary>
		[TransactionProperties(IsScriptable = true, ScriptOrder = 3, DefaultValue = "3", HelpText = "The single side band value of the new custom spur.")]
		public Double SingleSideBand { get; set; }

		/// <summary>
		/// The unit type for the SSB property
		/// </summary>
		[TransactionProperties(IsScriptable = true, ScriptOrder = 4, DefaultValue = "0", HelpText = "The units value of the new custom spur. Use 0 for Bins or 1 for MHz.")]
		public SpurUnits SpurUnits { get; set; }

		/// <summary>
		/// Boolean indicating whether this custom spur is excluded from noise
		/// </summary>
		[TransactionProperties(IsScriptable = true, ScriptOrder = 5, DefaultValue = "false", HelpText = "A boolean indicating whether the spur is to be excluded from noise.")]
		public Boolean IsExcludedFromNoise { get; set; }

		/// <summary>
		/// Boolean indicating whether the custom spur is enabled by default
		/// </summary>
		[TransactionProperties(IsScriptable = true, ScriptOrder = 6, DefaultValue = "false", HelpText = "A boolean indicating whether the spur is enabled by default or not.")]
		public Boolean IsEnabled { get; set; }

		/// <summary>
		/// The Analysis context to perform this transaction upon
		/// </summary>
		public IObjectNode Context { get; set; }

		/// <summary>
		/// The name of the analysis node to look for if the Context supplied is not the analysis node
		/// </summary>
		[TransactionProperties(IsScriptable = true, DefaultValue = "", ScriptOrder = 7, HelpText = "The name of the analysis node to search for if the context selected is not the analysis node.")]
		public String AnalysisName { get; set; } = String.Empty;

		protected override void DoInvoke()
		{
			if (Context == null)
			{
				throw new InvalidOperationException("Context is null, no device or analysis node was found. Could not add dynamic analysis settings!");
			}

			var parentAnalysisNode = Context as IAnalysis;

			if (parentAnalysisNode != null)
			{
				AddCustomSpur(parentAnalysisNode);
				return;
			}

			// Reached only when Context is not itself an analysis node; without AnalysisName there
			// is no way to look one up.
			if (String.IsNullOrEmpty(this.AnalysisName))
			{
				Trace.WriteLine(String.Format("AddCustomSpurTransaction failed: Expected context of type IAnalysisNode! Found context of type {0}.", Context.GetType()));

				Trace.WriteLine("AddCustomSpurTransaction failed: No analysis ID specified, cannot resolve analysis node by name. Dynamic settings cannot be added!");

				throw new InvalidOperationException("AddCustomSpurTransaction failed: Could not add dynamic analysis settings! Analysis node could not be resolved. See AppTrace.log file for more details.");
			}

			IObjectNode namedAnalysisNode;

			// A child that exists but is not an IAnalysis falls through to the same failure path
			// as a missing child.
			if (Context.TryGetChild(AnalysisName, out namedAnalysisNode))
			{
				var namedNode = namedAnalysisNode as IAnalysis;

				if (namedNode != null)
				{
					AddCustomSpur(namedNode);
					return;
				}
			}

			Trace.WriteLine("AddCustomSpurTransaction failed: No analysis node found with analysis ID " + this.AnalysisName + ". If any IAnalysis nodes exist they are listed below.");

			Trace.Write("Available analysis nodes:");

			// Lists the IAnalysis children on one trace line, each followed by ", ", so the caller
			// can see which AnalysisName values would have worked.
			Context.Children.OfType<IAnalysis>().ForEach(c => Trace.Write(c.Name + ", "));

			throw new InvalidOperationException("AddCustomSpurTransaction failed: Custom spur could not be added! See AppTrace.log file for more details.");
		}

		private void AddCustomSpur(IAnalysis analysisNode)
		{
			try
			{
				// A sub-device that is not an IAnalysisSettingsSubDevice yields null from 'as' and
				// is caught by the null check below. One that is a sub-device but not a manager
				// makes the cast throw instead, which the catch block wraps.
				var analysisSettingsManager = (IAnalysisSettingsManager)(analysisNode.SettingsSubDevice as IAnalysisSettingsSubDevice);

				if (analysisSettingsManager == null)
				{
					throw new InvalidOperationException("AddCustomSpurTransaction failed: No settings device could be resolved from the supplied analysis node!");
				}

				String settingsId = SettingsId.ToString();

				// The SettingsId enum name is the key of the settings group, and custom spurs live
				// two levels below it, under UseCustomBandCalculation then UserDefinedSpurs.
				var userDefinedSpurs = analysisSettingsManager.GetSettings(settingsId).Items.GetSetting("UseCustomBandCalculation").Items.GetSetting("UserDefinedSpurs");

				// The parent is named with a "_Parent" suffix, e.g. "CustomSpur_Parent", which is
				// the first form EnableCustomSpurTransaction and RemoveCustomSpurTransaction
				// search for.
				var newSpur = new ConfigurationSetting(SpurName + "_Parent");
				newSpur.AddItem(new ConfigurationSetting("Name", SpurName));
				// Invariant culture keeps the stored text independent of the machine's locale,
				// e.g. 80.5 is always stored as "80.5".
				newSpur.AddItem(new ConfigurationSetting("Frequency (MHz)", SpurFrequency.ToString(CultureInfo.InvariantCulture)));
				newSpur.AddItem(new ConfigurationSetting("SingleSideBand", SingleSideBand.ToString()));
				newSpur.AddItem(new ConfigurationSetting("Units", this.SpurUnits.ToString()));
				newSpur.AddItem(new ConfigurationSetting("IsExcludedFromNoise", this.IsExcludedFromNoise.ToString()));
				newSpur.AddItem(new ConfigurationSetting("IsEnabled", IsEnabled.ToString()));

				// Validation runs before the spur is added, so a rejected spur never reaches the
				// collection and the duplicate check cannot match the new spur itself.
				ValidateSpur(newSpur, userDefinedSpurs);

				userDefinedSpurs.AddItem(newSpur);
			}
			catch (Exception ex)
			{
				Trace.WriteLine(string.Format("AddCustomSpurTransaction failed: Exception occurred while adding dynamic spur to {0} settings. See below for exception details:", SettingsId));
				// ValidateSpur's argument exceptions, and the exception thrown above for a missing
				// settings manager, all leave as InvalidOperationException with the inner message
				// appended.
				throw new InvalidOperationException(string.Format("Error occurred while adding custom spur to {0} settings! - ", SettingsId) + ex.Message, ex);
			}
		}

		private void ValidateSpur(ConfigurationSetting newSpur, ConfigurationSetting parentConfigurationSetting)
		{
			if (String.IsNullOrEmpty(this.SpurName))
			{
				throw new ArgumentNullException(nameof(SpurName), "Custom spur name cannot be null.");
			}

			// Names are compared ordinally, so case matters. A new spur clashes with an existing
			// one through either its "Name" child or its node name, e.g. a new spur named
			// "A_Parent" clashes with an existing parent node "A_Parent".
			if (parentConfigurationSetting.Items.Any(spur => this.SpurName.EqualsOrdinal(spur.Items.GetSetting("Name").Value) || this.SpurName.EqualsOrdinal(spur.Name)))
			{
				throw new ArgumentException("There is already spur named {0}.".FormatCurrent(this.SpurName));
			}

			int unit;
			// A named enum value fails to parse and leaves unit at 0, which passes. A value
			// without a name formats as its number, e.g. "5", and is rejected if SsbUnit has five
			// or fewer names.
			int.TryParse(newSpur.Items.GetSetting("Units").Value, out unit);
			if (unit >= Enum.GetNames(typeof(Analysis.Enumerations.SsbUnit)).Length)
			{
				throw new ArgumentException("{0} is not a valid value for Custom Spur Units.".FormatCurrent(unit));
			}

			int intValue;
			// For Bins, the single side band must parse as an integer, e.g. 3 passes but 2.5 is
			// rejected.
			if (newSpur.Items.GetSetting("Units").Value.EqualsOrdinal(nameof(Analysis.Enumerations.SsbUnit.Bins)))
			{
				var isIntSsb = int.TryParse(newSpur.Items.GetSetting("SingleSideBand").Value, out intValue);
				if (!isIntSsb)
				{
					throw new ArgumentException("Single Side Band must be an integer value when units are Bins.");
				}
			}
		}
	}
}
