using DortaTor.Csa.Evaluation.Chips.Data.Interfaces;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Settings;
using DortaTor.Csa.Transactions;
using System;
using System.Diagnostics;
using System.Linq;

namespace DortaTor.Csa.Evaluation.Chips.Data.Transactions
{
	/// <summary>
	/// A transaction to enable or disable an existing spur in FFT, Averaging FFT or Multi Analysis dynamic settings.
	/// </summary>
	[Transaction(IsScriptable = true, ScriptedName = "EnableCustomSpur", HelpText = "Enable or disable a custom spur that already exists in dynamic analysis settings.")]
	public class EnableCustomSpurTransaction : Transaction, IContextAware
	{
		/// <summary>
		/// Specifies the custom spur that is going to be modified
		/// </summary>
		[TransactionProperties(IsScriptable = true, ScriptOrder = 0, HelpText = "The settings items that contain the spur. Use 0 for FFT, 1 for AveragingFFT or 2 for MultiFFT.")]
		public SpurSettingsId SettingsId { get; set; }

		/// <summary>
		/// The user friendly name of the custom spur
		/// </summary>
		[TransactionProperties(IsScriptable = true, ScriptOrder = 1, DefaultValue = "CustomSpur", HelpText = "The name of the custom spur to enable/disable.")]
		public String SpurName { get; set; }

		/// <summary>
		/// Boolean indicating whether the custom spur is enabled by default
		/// </summary>
		[TransactionProperties(IsScriptable = true, ScriptOrder = 2, DefaultValue = "false", HelpText = "A boolean indicating whether the spur is enabled by default or not.")]
		public Boolean IsEnabled { get; set; }

		/// <summary>
		/// The Analysis context to perform this transaction upon
		/// </summary>
		public IObjectNode Context { get; set; }

		/// <summary>
		/// The name of the analysis node to look for if the Context supplied is not the analysis node
		/// </summary>
		[TransactionProperties(IsScriptable = true, DefaultValue = "", ScriptOrder = 3, HelpText = "The name of the analysis node to search for if the context selected is not the analysis node.")]
		public String AnalysisName { get; set; } = String.Empty;

		/// <summary>
		/// Resolves the analysis node from Context, first directly and then as a named child, and
		/// throws InvalidOperationException when neither yields an IAnalysis.
		/// </summary>
		protected override void DoInvoke()
		{
			if (Context == null)
			{
				throw new InvalidOperationException("Context is null, no device or analysis node was found. Could not edit dynamic analysis settings!");
			}

			// A Context that is itself an analysis node wins, and AnalysisName is then ignored.
			var parentAnalysisNode = Context as IAnalysis;

			if (parentAnalysisNode != null)
			{
				EnableCustomSpur(parentAnalysisNode);
				return;
			}

			// Without AnalysisName there is no second way to find the node, so the call fails here
			// instead of searching children.
			if (String.IsNullOrEmpty(this.AnalysisName))
			{
				Trace.WriteLine(String.Format("EnableCustomSpurTransaction failed: Expected context of type IAnalysisNode! Found context of type {0}.", Context.GetType()));

				Trace.WriteLine("EnableCustomSpurTransaction failed: No analysis ID specified, cannot resolve analysis node by name. Dynamic settings cannot be modified!");

				throw new InvalidOperationException("EnableCustomSpurTransaction failed: Could not modify dynamic analysis settings! Analysis node could not be resolved. See AppTrace.log file for more details.");
			}

			IObjectNode namedAnalysisNode;

			// Only a direct child of Context is looked up; a child with that name that is not an
			// IAnalysis falls through to the failure below.
			if (Context.TryGetChild(AnalysisName, out namedAnalysisNode))
			{
				var namedNode = namedAnalysisNode as IAnalysis;

				if (namedNode != null)
				{
					EnableCustomSpur(namedNode);
					return;
				}
			}

			Trace.WriteLine("EnableCustomSpurTransaction failed: No analysis node found with analysis ID " + this.AnalysisName + ". If any IAnalysis nodes exist they are listed below.");

			Trace.Write("Available analysis nodes:");

			// The node names are written with Trace.Write on one line, each followed by ", ", so
			// the list ends with a trailing separator.
			Context.Children.OfType<IAnalysis>().ForEach(c => Trace.Write(c.Name + ", "));

			throw new InvalidOperationException("EnableCustomSpurTransaction failed: Custom spur could not be modified! See AppTrace.log file for more details.");
		}

		private void EnableCustomSpur(IAnalysis analysisNode)
		{
			try
			{
				// A settings sub-device that is not an IAnalysisSettingsSubDevice gives null from
				// the "as", so the cast passes and the null check below reports it.
				var analysisSettingsManager = (IAnalysisSettingsManager)(analysisNode.SettingsSubDevice as IAnalysisSettingsSubDevice);

				if (analysisSettingsManager == null)
				{
					throw new InvalidOperationException("EnableCustomSpurTransaction failed: No settings device could be resolved from the supplied analysis node!");
				}

				// The enum name, not its number, is the key into the settings manager, so renaming
				// a SpurSettingsId member changes which settings are found.
				String settingsId = SettingsId.ToString();

				// Spurs live under UseCustomBandCalculation, then UserDefinedSpurs; the same path
				// is used when a spur is added and removed.
				var userDefinedSpurs = analysisSettingsManager.GetSettings(settingsId).Items.GetSetting("UseCustomBandCalculation").Items.GetSetting("UserDefinedSpurs");

				// first spur named SpurName, could be big spurs - named $SpurName_Parent, so try those first
				var spur = userDefinedSpurs.Items.FirstOrDefault(setting => setting.Name.EqualsOrdinal(SpurName + "_Parent")) ??
							userDefinedSpurs.Items.FirstOrDefault(setting => setting.Items.GetSetting("Name").Value.EqualsOrdinal(SpurName ?? ""));

				// If spur could not be found, abort without modifying anything.
				if (spur == null)
				{
					// A missing spur is logged and returns normally, so the script goes on and the
					// caller sees no error.
					Trace.WriteLine("Custom spur named $" + SpurName + " not found in dynamic settings collection, no item modified by call to EnableCustomSpurTransaction.");
					return;
				}

				// The flag is stored as Boolean.ToString() text, "True" or "False", the same form
				// the add transaction writes.
				spur.Items.GetSetting("IsEnabled").Value = this.IsEnabled.ToString();
			}
			catch (Exception ex)
			{
				// Every failure, including the missing settings device, is logged and rewrapped,
				// so callers only ever see InvalidOperationException with the cause as
				// InnerException.
				Trace.WriteLine(string.Format("EnableCustomSpurTransaction failed: Exception occurred while modifying dynamic spur named {0} from {1} settings. See below for exception details:", SpurName, SettingsId));
				throw new InvalidOperationException(string.Format("Error occurred while modifying custom spur in {0} settings!", SettingsId), ex);
			}
		}
	}
}
