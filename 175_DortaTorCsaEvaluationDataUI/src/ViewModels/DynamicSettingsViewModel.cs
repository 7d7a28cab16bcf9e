/*
 * Opens a settings dialog for those analyzers of an analysis node that carry custom band or range
 * attenuation settings. GetDynamicSettingIds yields the ids of those analyzers. GetProvider turns
 * each id into settings providers for the dialog: an attenuation-range collection when that
 * setting exists, otherwise a range provider and a spur provider. When the dialog saves, each id's
 * settings are saved through the node's settings sub-device. Channel names for the range providers
 * come from the node's active data series sources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation.Analyzers;
using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Evaluation.Chips.Data.ContainerFramework;
using DortaTor.Csa.Evaluation.Chips.Data.Interfaces;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Data.UI.Wizard.ViewModels;
using DortaTor.Csa.Evaluation.UI.Settings.Views;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Settings;

namespace DortaTor.Csa.Evaluation.Data.UI.ViewModels
{
	/// <summary>
	///     View model class for dynamic analysis settings.
	/// </summary>
	public class DynamicSettingsViewModel : ViewModelBase
	{
		/// <summary>
		/// The node whose AnalyzerIds and settings sub-devices drive every method here.
		/// </summary>
		private readonly IAnalysisNode analysis;
		/// <summary>
		/// Height and width passed to the FluentSettingsView dialog.
		/// </summary>
		private static readonly double dynamicSettingsHeight = 720;
		private static readonly double dynamicSettingsWidth = 900;

        /// <summary>
        /// Initializes a new instance of the <see cref="DynamicSettingsViewModel"/> class.
        /// </summary>
        /// <param name="analysis">The analysis.</param>
        public DynamicSettingsViewModel(IAnalysisNode analysis)
		{
			this.analysis = analysis;
        }

        /// <summary>
        /// Called when [dynamic settings clicked].
        /// </summary>
        public void DynamicSettingsClicked()
		{
			// The as-cast yields null when the sub-device lacks this interface. Every id is then
			// skipped and the dialog opens with no providers.
			var settingsSubDevice = analysis.SettingsSubDevice as IAnalysisSettingsSubDevice;
			// ids is a lazy iterator, so the save action and SelectMany each enumerate it again.
			var ids = GetDynamicSettingIds(settingsSubDevice);

			Action saveAction = () =>
			{
				ids.ForEach(id => settingsSubDevice?.GetSettings(id).SaveSettings());
			};

			var fluentSettingsView = 
				new FluentSettingsView(
					new AnalysisSettingsViewModel(
						ids.SelectMany(GetProvider),
						saveAction),
					dynamicSettingsHeight,
					dynamicSettingsWidth);
			// Modal; the save action runs from within the dialog, not after this call.
			fluentSettingsView.ShowDialog();
		}

        /// <summary>
        /// Gets the dynamic setting ids.
        /// </summary>
        public IEnumerable<string> GetDynamicSettingIds()
        {
            return GetDynamicSettingIds(analysis.SettingsSubDevice as IAnalysisSettingsSubDevice);
        }

		/// <summary>
		/// Gets the provider.
		/// </summary>
		/// <param name="id">The identifier.</param>
		/// <returns></returns>
		public IEnumerable<ISettingsProvider> GetProvider(string id)
		{
			var returnValues = new List<ISettingsProvider>();
			try
			{
				// Uses the first settings sub-device among the node's children rather than
				// SettingsSubDevice.
				var settings = analysis.Children.OfType<IAnalysisSettingsSubDevice>().FirstOrDefault();
				IEnumerable<string> channelNames = null;
				var ids = settings?.GetSettings(id);
				settings?.Parent.RunIfType<DataAnalysisNode>(dataAnalysisNode =>
				{
					// Keeps the part after the last dot, e.g. "Dev.Channel1" becomes "Channel1".
					// It stays null when the parent is not a DataAnalysisNode, and the null is
					// replaced with an empty list below.
					channelNames = dataAnalysisNode?.ActiveData != null ? dataAnalysisNode.ActiveData?.SeriesSources?.Select(source => source?.Split('.')?.Last()) : Enumerable.Empty<string>();
				});
				var attenuation = ids?.Items.GetSetting("UseRangeAttenuationSettings");
				if (attenuation != null)
				{
					returnValues.Add(new UserDefinedAttenuationRangeCollection
						(attenuation, $"{id} Attenuation Ranges", channelNames ?? Enumerable.Empty<string>()));
				}
				else
				{
					returnValues.Add(new UserDefinedRanges
						(ids?.Items.GetSetting("UseRangeSelectionSettings"), $"{id} Ranges", channelNames ?? Enumerable.Empty<string>()));
					returnValues.Add(new UserDefinedSpurs(ids?.Items.GetSetting("UseCustomBandCalculation")?.Items.GetSetting("UserDefinedSpurs"), $"{id} Spurs"));
				}

				return returnValues;
			}
			catch (Exception e)
			{
				// Any failure is logged and the providers built so far are returned, possibly
				// none.
				TraceLogger.WriteLine($"Exception occurred while generating settings providers {e.Message}");
				return returnValues;
			}
		}

        /// <summary>
        /// Gets the dynamic setting ids.
        /// </summary>
        /// <param name="settingsSubDevice">The <see cref="IAnalysisSettingsSubDevice"/>.</param>
        private IEnumerable<string> GetDynamicSettingIds(
			IAnalysisSettingsSubDevice settingsSubDevice)
		{
			foreach (string id in analysis.AnalyzerIds)
			{
				var settings =
					settingsSubDevice?.GetSettings(id);
				var customBand = settings?.Items.GetSetting("UseCustomBandCalculation");
				var rangeAttenuation = settings?.Items.GetSetting("UseRangeAttenuationSettings");
				// Keeps only ids whose settings contain at least one of the two dynamic settings.
				if (customBand is null && rangeAttenuation is null)
					continue;

				yield return id;
			}
		}
	}
}
