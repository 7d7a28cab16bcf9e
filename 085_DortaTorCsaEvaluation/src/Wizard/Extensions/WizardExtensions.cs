/*
 * Turns wizard descriptions, loaded as an untyped items array, into runtime wizards of four kinds:
 * data capture, customizable, results and analysis settings. Each method picks out one info type
 * and builds a wizard from its title, width, navigation order and steps. It attaches a controller
 * when the info names a controller type. Steps and their parameters come from the shared private
 * Materialize. Data capture wizards are also multiplied, one per matching analysis node.
 */
namespace DortaTor.Csa.Evaluation.Wizard.Extensions;

using Loader;

public static class WizardExtensions
{
    #region DataCaptureWizard Materialization Methods

    /// <summary>
    /// Creates one wizard for each matching pair of info item and node, so the result can hold more
    /// or fewer entries than there are info items.
    /// </summary>
    public static List<DataCaptureWizard> Materialize(this WizardCollection wizardList, object[] items, IEnumerable<IWizardDefinedNode> analysisNodes)
    {
        analysisNodes.AssertNotNull(nameof(analysisNodes));

        var wizards = new List<DataCaptureWizard>();

        foreach (var wizardInfo in items.OfType<DataCaptureWizardInfo>())
        {
            // A node matches when its WizardId is empty, or when it equals the node name followed
            // by the info's UniqueId, ignoring case. Example: node Scan1 with UniqueId Cal matches
            // WizardId scan1cal, and the wizard gets the id Scan1Cal.
            foreach (var node in analysisNodes.Where(an =>
                         string.IsNullOrEmpty(an.WizardId) ||
                         an.WizardId.Equals(an.Name + wizardInfo.UniqueId, StringComparison.InvariantCultureIgnoreCase)))
            {
                CreateDataCaptureWizard(wizards, wizardInfo, node);
            }
        }

        return wizards;
    }

    public static List<DataCaptureWizard> Materialize(this WizardCollection wizardList, object[] items)
    {
        // With no nodes the inner loop never runs, so this overload always returns an empty list.
        return Materialize(wizardList, items, Enumerable.Empty<IWizardDefinedNode>());
    }

    #endregion

    #region CustomizableWizard Materialization Methods

    public static List<CustomizableWizard> MaterializeCustomizedWizards(this WizardCollection wizardList, object[] items)
    {
        var wizards = new List<CustomizableWizard>();

        foreach (var o in items)
        {
            // This is an exact type check. Unlike OfType in the data capture and results methods,
            // it skips subclasses of the info type as well as null entries.
            if (o == null || o.GetType() != typeof(CustomizableWizardInfo)) continue;

            var wizardInfo = o as CustomizableWizardInfo;

            // Only Random gives random navigation. Every other value gives sequential navigation.
            bool isRandomSequence = wizardInfo.NavigationSequence == WizardNavigationSequenceInfo.Random;
            // A missing primary or secondary button array produces an empty list rather than null.
            var cWizard = new CustomizableWizard(
                wizardInfo.UniqueId,
                wizardInfo.Title,
                wizardInfo.Width.SafeCast(300),
                isRandomSequence ? WizardNavigationSequence.Random : WizardNavigationSequence.Sequential,
                wizardInfo.Steps.Select(Materialize).ToArray())
            {
                PrimaryWizardButtons = wizardInfo.PrimaryWizardButtons?.Select(buttonInfo => new CustomWizardButton(
                        buttonInfo.Label, buttonInfo.Glyph, true, buttonInfo.ApplyDeferredParametersOverride) {
                        ActionSequenceName = buttonInfo.ActionSequence,
                        AfterClickLabel = buttonInfo.AfterClickLabel
                   })
                   .ToList() ?? [],
                        
                SecondaryWizardButtons = wizardInfo.SecondaryWizardButtons?.Select(buttonInfo => new CustomWizardButton(
                        buttonInfo.Label, buttonInfo.Glyph, true, buttonInfo.ApplyDeferredParametersOverride) {
                        ActionSequenceName = buttonInfo.ActionSequence,
                        AfterClickLabel = buttonInfo.AfterClickLabel
                   })
                   .ToList() ?? [],
            };
            wizards.Add(cWizard);

            // An empty type name leaves Controller unset. A name that resolves is built with its
            // parameterless constructor and cast with as, so a type that is not an
            // IWizardController leaves Controller null. A name that does not resolve falls back to
            // DefaultWizardController.
            if (!string.IsNullOrEmpty(wizardInfo.ControllerTypeName))
            {
                var controllerType = Type.GetType(wizardInfo.ControllerTypeName);
                cWizard.Controller = controllerType != null
                    ? Activator.CreateInstance(controllerType) as IWizardController
                    : new DefaultWizardController();
            }
        }

        return wizards;
    }

    #endregion

    #region ResultsWizard Materialization Methods

    public static List<ResultsWizard> MaterializeResultsWizards(this WizardCollection wizardList, object[] items,
        ItemsChoiceType[] itemsChoiceType)
    {
        var wizards = new List<ResultsWizard>();

        items.OfType<ResultsWizardInfo>().ForEach(wizardInfo =>
        {
            bool isRandomSequence = wizardInfo.NavigationSequence == WizardNavigationSequenceInfo.Random;
            // AnalysisIndicator is the AnalysisType name for the built-in types and the wizard's
            // UniqueId when the type is Custom.
            var resultsWizard = new ResultsWizard(
                wizardInfo.UniqueId,
                wizardInfo.Title,
                wizardInfo.Width.SafeCast(300),
                isRandomSequence ? WizardNavigationSequence.Random : WizardNavigationSequence.Sequential,
                wizardInfo.Steps.Select(Materialize).ToArray())
            {
                AnalysisIndicator = wizardInfo.AnalysisType != ResultsWizardAnalysisType.Custom
                    ? wizardInfo.AnalysisType.ToString()
                    : wizardInfo.UniqueId
            };
            
            wizards.Add(resultsWizard);

            if (!string.IsNullOrEmpty(wizardInfo.ControllerTypeName))
            {
                var controllerType = Type.GetType(wizardInfo.ControllerTypeName);
                resultsWizard.Controller = controllerType != null
                    ? Activator.CreateInstance(controllerType) as IWizardController
                    : new DefaultWizardController();
            }
        });

        return wizards;
    }

    #endregion

    #region AnalysisSettingsWizard Materialization Methods

    public static List<AnalysisSettingsWizard> MaterializeAnalysisSettingsWizards(this WizardCollection wizardList,
        object[] items, ItemsChoiceType[] itemsChoiceType)
    {
        var wizards = new List<AnalysisSettingsWizard>();

        for (var i = 0; i < items.Length; i++)
        {
            // Uses the same exact-type filter as the customizable wizards, so subclasses and nulls
            // are skipped.
            if (items[i] == null || items[i].GetType() != typeof(AnalysisSettingsWizardInfo)) continue;

            var wizardInfo = items[i] as AnalysisSettingsWizardInfo;

            bool isRandomSequence = wizardInfo.NavigationSequence == WizardNavigationSequenceInfo.Random;
            var analysisSettingsWizard = new AnalysisSettingsWizard(
                wizardInfo.UniqueId,
                wizardInfo.Title,
                wizardInfo.Width.SafeCast(300),
                isRandomSequence ? WizardNavigationSequence.Random : WizardNavigationSequence.Sequential,
                wizardInfo.Steps.Select(Materialize).ToArray());
            wizards.Add(analysisSettingsWizard);

            if (!string.IsNullOrEmpty(wizardInfo.ControllerTypeName))
            {
                var controllerType = Type.GetType(wizardInfo.ControllerTypeName);
                analysisSettingsWizard.Controller = controllerType != null
                    ? Activator.CreateInstance(controllerType) as IWizardController
                    : new DefaultWizardController();
            }
        }

        return wizards;
    }

    #endregion

    #region Utilities

    private static WizardStep Materialize(WizardStepInfo info)
    {
        // PageIndex is text parsed with int.Parse, so a non-numeric value throws FormatException
        // and stops the whole materialization. The override values are passed on in their ToString
        // form.
        var parameters = info.DeviceParameters.Select(p => new WizardStepParameter(
            p.Id,
            int.Parse(p.PageIndex),
            p.IsReadOnly,
            p.IsEnabled,
            p.IsVisibleParameterId,
            p.NameOverride,
            p.WidgetOverride.ToString(),
            p.DecimalPlaces,
            p.UnitsOverride.ToString(),
            p.PrefixOverride.ToString(),
            p.ShowParameterLabel)
        );

        // ToArray runs the lazy Select once, and each parameter is created at this point.
        return new WizardStep(info.Name, info.ExpandedPreference, info.IsVisibleParameterId, parameters.ToArray());
    }

    private static void CreateDataCaptureWizard(List<DataCaptureWizard> wizards, DataCaptureWizardInfo wizardInfo, IWizardDefinedNode node)
    {
        bool isRandomSequence = wizardInfo.NavigationSequence == WizardNavigationSequenceInfo.Random;
        var wizard = new DataCaptureWizard(
            node.Name + wizardInfo.UniqueId,
            wizardInfo.Title,
            wizardInfo.Width.SafeCast(300),
            isRandomSequence ? WizardNavigationSequence.Random : WizardNavigationSequence.Sequential,
            wizardInfo.Steps.Select(Materialize).ToArray()) {

            ShowRunContinuousButton = wizardInfo.ShowRunContinuousButton,
            ShowRunOnceButton = wizardInfo.ShowRunOnceButton,
            RunContinuousDefaultLabel = wizardInfo.RunContinuousDefaultLabel,
            RunOnceDefaultLabel = wizardInfo.RunOnceDefaultLabel
        };
        // The wizard is added before its controller is set. The list holds the same object, so the
        // controller still shows through the list.
        wizards.Add(wizard);

        if (!string.IsNullOrEmpty(wizardInfo.ControllerTypeName))
        {
            var controllerType = Type.GetType(wizardInfo.ControllerTypeName);
            wizard.Controller = controllerType != null
                ? Activator.CreateInstance(controllerType) as IWizardController
                : new DefaultWizardController();

            // Pass the node's name to the wizard controller for proper context in error reporting
            if (wizard.Controller is IHasCustomTag customTag &&
                !string.IsNullOrEmpty(node.WizardId))
            {
                // Nodes that matched only because their WizardId is empty do not set the tag.
                customTag.CustomTag = node.Name;
            }
        }
    }

    #endregion
}
