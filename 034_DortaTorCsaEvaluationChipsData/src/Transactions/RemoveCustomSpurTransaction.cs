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
	/// A transaction to remove a custom spur from FFT, Averaging FFT or Multi Analysis dynamic settings.
	/// </summary>
	[Transaction(IsScriptable = true, ScriptedName = "RemoveCustomSpur", HelpText = "Remove a custom spur from dynamic analysis settings.")]
	public class RemoveCustomSpurTransaction : Transaction, IContextAware
	{
		/// <summary>
		/// Specifies the settings the custom spur is going to be removed from
		/// </summary>
		[TransactionProperties(IsScriptable = true, ScriptOrder = 0, HelpText = "The settings items the spur should be removed from. Use 0 for FFT, 1 for AveragingFFT or 2 for MultiFFT.")]
		public SpurSettingsId SettingsId { get; set; }

		/// <summary>
		/// The user friendly name of the custom spur
		/// </summary>
		[TransactionProperties(IsScriptable = true, ScriptOrder = 1, DefaultValue = "CustomSpur", HelpText = "The name of the custom spur.")]
		public String SpurName { get; set; }

		/// <summary>
		/// The Analysis context to perform this transaction upon
		/// </summary>
		public IObjectNode Context { get; set; }

		/// <summary>
		/// The name of the analysis node to look for if the Context supplied is not the analysis node
		/// </summary>
		[TransactionProperties(IsScriptable = true, DefaultValue = "", ScriptOrder = 2, HelpText = "The name of the analysis node to search for if the context selected is not the analysis node.")]
		public String AnalysisName { get; set; } = String.Empty;

		/// <summary>
		/// Uses the same node resolution as the enable transaction: Context as IAnalysis first,
		/// else a direct child named AnalysisName.
		/// </summary>
		protected override void DoInvoke()
		{
			if (Context == null)
			{
				throw new InvalidOperationException("Context is null, no device or analysis node was found. Could not remove dynamic setting!");
			}

			// When Context is an analysis node, AnalysisName plays no part.
			var parentAnalysisNode = Context as IAnalysis;

			if (parentAnalysisNode != null)
			{
				RemoveCustomSpur(parentAnalysisNode);
				return;
			}

			// An empty AnalysisName leaves no way to search children, so the transaction fails
			// here.
			if (String.IsNullOrEmpty(this.AnalysisName))
			{
				Trace.WriteLine(String.Format("RemoveCustomSpurTransaction failed: Expected context of type IAnalysisNode! Found context of type {0}.", Context.GetType()));

				Trace.WriteLine("RemoveCustomSpurTransaction failed: No analysis ID specified, cannot resolve analysis node by name. Dynamic settings cannot be removed!");

				throw new InvalidOperationException("RemoveCustomSpurTransaction failed: Could not remove dynamic analysis settings! Analysis node could not be resolved. See AppTrace.log file for more details.");
			}

			IObjectNode namedAnalysisNode;

			// A child found by name but not an IAnalysis is handled like a missing child.
			if (Context.TryGetChild(AnalysisName, out namedAnalysisNode))
			{
				var namedNode = namedAnalysisNode as IAnalysis;

				if (namedNode != null)
				{
					RemoveCustomSpur(namedNode);
					return;
				}
			}

			Trace.WriteLine("RemoveCustomSpurTransaction failed: No analysis node found with analysis ID " + this.AnalysisName + ". If any IAnalysis nodes exist they are listed below.");

			Trace.Write("Available analysis nodes:");

			// Lists candidate IAnalysis children in the trace log to help pick a valid
			// AnalysisName.
			Context.Children.OfType<IAnalysis>().ForEach(c => Trace.Write(c.Name + ", "));

			throw new InvalidOperationException("RemoveCustomSpurTransaction failed: Custom spur could not be removed! See AppTrace.log file for more details.");
		}

		private void RemoveCustomSpur(IAnalysis analysisNode)
		{
			try
			{
				// A null result from the "as" passes through the cast and is caught by the check
				// below.
				var analysisSettingsManager = (IAnalysisSettingsManager)(analysisNode.SettingsSubDevice as IAnalysisSettingsSubDevice);

				if (analysisSettingsManager == null)
				{
					throw new InvalidOperationException("RemoveCustomSpurTransaction failed: No settings device could be resolved from the supplied analysis node!");
				}

				// The enum member name selects the settings, so renaming a member changes the
				// lookup.
				String settingsId = SettingsId.ToString();

				var userDefinedSpurs = analysisSettingsManager.GetSettings(settingsId).Items.GetSetting("UseCustomBandCalculation").Items.GetSetting("UserDefinedSpurs");

				// first spur named SpurName, could be big spurs - named $SpurName_Parent, so try those first
				var spur = userDefinedSpurs.Items.FirstOrDefault(setting => setting.Name.EqualsOrdinal(SpurName + "_Parent")) ??
							userDefinedSpurs.Items.FirstOrDefault(setting => setting.Items.GetSetting("Name").Value.EqualsOrdinal(SpurName ?? ""));

				// If spur could not be found, abort without removing anything.
				if (spur == null)
				{
					// Removing a spur that does not exist is not an error; nothing changes and the
					// call returns normally.
					Trace.WriteLine("Custom spur named $" + SpurName + " not found in dynamic settings collection, no item removed by call to RemoveCustomSpurTransaction.");
					return;
				}

				// Only the first match is removed; other spurs with the same name stay.
				userDefinedSpurs.RemoveItem(spur);
			}
			catch (Exception ex)
			{
				// Any failure, including a missing settings path, becomes an
				// InvalidOperationException that keeps the original exception.
				Trace.WriteLine(string.Format("RemoveCustomSpurTransaction failed: Exception occurred while removing dynamic spur from {0} settings. See below for exception details:", SettingsId));
				throw new InvalidOperationException(string.Format("Error occurred while removing custom spur from {0} settings!", SettingsId), ex);
			}
		}
	}
}
