namespace DortaTor.Csa.Evaluation.Wizard.Extensions;

using System.Linq;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;

/// <summary>
/// Provides extension methods for working with wizard collections.
/// </summary>
public static class WizardCollectionExtensions
{
    /// <summary>
    /// Retrieves the wizard view model with the specified ID from the collection
    /// of wizards.
    /// </summary>
    /// <param name="wizardCollection">Collection of wizards to search within.</param>
    /// <param name="id">Identifier of the wizard view model to retrieve.</param>
    /// <returns>Wizard view model that matches the given ID, or null if not found.</returns>
    public static WizardViewModel? GetWizardViewModel(this WizardCollection wizardCollection, string id)
    {
        // The id match ignores case, so "Setup" and "setup" find the same wizard; the first match
        // wins if ids repeat. GetWizardViewModel is called on a possibly null wizard, so its
        // handling of null decides the result when nothing matches.
        return wizardCollection.FirstOrDefault(wiz => wiz.Id.EqualsOrdinal(id, true)).GetWizardViewModel();
    }

    /// <summary>
    /// Retrieves the wizard with the specified ID from the collection of wizards.
    /// </summary>
    /// <param name="wizardCollection">The collection of wizards to search within.</param>
    /// <param name="id">The unique identifier of the wizard to retrieve.</param>
    /// <returns>The wizard matching the provided ID, or null if no matching wizard is found.</returns>
    public static Wizard? GetWizard(this WizardCollection wizardCollection, string id)
    {
        // Returns null on an empty collection or when no id matches; when several wizards share an
        // id in any casing, the earliest one is returned.
        return wizardCollection.FirstOrDefault(wiz => wiz.Id.EqualsOrdinal(id, true));
    }

    /// <summary>
    /// Retrieves the wizard controller with the specified ID from the collection of wizards.
    /// </summary>
    /// <param name="wizardCollection">The collection of wizards to search within.</param>
    /// <param name="id">The unique identifier of the wizard whose controller is to be retrieved.</param>
    /// <returns>The wizard controller matching the provided ID, or null if no matching wizard is found.</returns>
    public static IWizardController? GetWizardController(this WizardCollection wizardCollection, string id)
    {
        // The null-conditional makes a missing wizard yield null rather than throwing; a found
        // wizard with a null controller also yields null.
        return wizardCollection.FirstOrDefault(wiz => wiz.Id.EqualsOrdinal(id, true))?.Controller;
    }
}
