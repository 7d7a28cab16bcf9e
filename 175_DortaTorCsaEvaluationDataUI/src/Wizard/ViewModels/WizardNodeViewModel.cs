/*
 * Builds the view model for a wizard node by resolving each of the node's wizard entries against
 * the wizards of the first IDevice ancestor. The constructor needs that device, copies the node's
 * sizing values unchanged, then turns every entry into a wizard view model wrapped with its grid
 * placement. The resulting list is owned here, and Dispose disposes each element before clearing
 * it.
 */
namespace DortaTor.Csa.Evaluation.Data.UI.Wizard.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Csa.Dialogs;

    using Evaluation.Chips.CustomNodes;
    using Evaluation.Chips.CustomNodes.ViewModels;
    using Evaluation.Devices.Interfaces;
    using Evaluation.Wizard;
    using Evaluation.Wizard.ViewModels;

    using Logging;

    using Objects;

    // Summary:
    // ViewModel for a Wizard node
    public class WizardNodeViewModel : ViewModelBase
    {
        /// <summary>
        /// Both services are only stored so they can be passed into each wizard view model that is
        /// created.
        /// </summary>
        private readonly IFileDialogService fileDialogService;
        private readonly IMessageBoxService messageBoxService;

        public WizardNodeViewModel(WizardNode wizardNode, IMessageBoxService messageBoxService, IFileDialogService fileDialogService)
        {
            // Entries name wizards by id, and ids are only looked up on this device, so without a
            // device ancestor construction stops with NotSupportedException.
            var parent = wizardNode.FirstParentOfType<IDevice>();
            if (parent == null)
            {
                throw new NotSupportedException("The wizard node parent does not exist!");
            }
            
            this.messageBoxService = messageBoxService;
            this.fileDialogService = fileDialogService;

            // Row and column counts are strings and are copied without parsing or validation.
            this.UseManualSizing = wizardNode.UseManualSizing;
            this.NumberOfRows = wizardNode.NumberOfRows;
            this.NumberOfColumns = wizardNode.NumberOfColumns;

            this.WizardList = this.InitializeWizardNodeItems(parent, wizardNode);
        }

        public string NumberOfColumns { get; }

        public string NumberOfRows { get; }

        public bool UseManualSizing { get; }

        public List<WizardNodeElementViewModel> WizardList { get; }

        // Summary:
        // disposes the Wizard node view model
        protected override void Dispose(bool disposing)
        {
            // Elements are disposed before the list is cleared, so no element is dropped without
            // being disposed.
            if (disposing)
            {
                this.WizardList.ForEach(wiz => wiz.Dispose());
                this.WizardList.Clear();
            }

            base.Dispose(disposing);
        }

        private List<WizardNodeElementViewModel> InitializeWizardNodeItems(IDevice parent, WizardNode wizardNode)
        {
            // ToList builds the list once, so Dispose works on the same instances the view shows.
            return wizardNode.WizardList.Select(wiz =>
                                                {
                                                    // Only the first device wizard whose Id matches the
                                                    // entry's WizardId through EqualsOrdinal is used;
                                                    // later matches are ignored.
                                                    var wizard = parent.Wizards.FirstOrDefault(w => wiz.WizardId.EqualsOrdinal(w.Id, true));
                                                    // These types only produce a trace message; the
                                                    // entry is still turned into a view model below.
                                                    if (wizard is DataCaptureWizard || wizard is AnalysisSettingsWizard || wizard is ResultsWizard)
                                                    {
                                                        TraceLogger.WriteLine(
                                                            $"Wizard type {wizard.GetType()} is not supported by wizard nodes, use a standard Wizard or Customizable Wizard instead!");
                                                    }

                                                    var customizableWizard = wizard as CustomizableWizard;
                                                    // Only a CustomizableWizard also gets the file
                                                    // dialog service. Both kinds get the device mediator
                                                    // and the negated IsDeferred flag, so a deferred
                                                    // entry passes false.
                                                    var wizardInstance = customizableWizard != null
                                                              ? new CustomizableWizardViewModel(
                                                                    parent,
                                                                    customizableWizard,
                                                                    messageBoxService,
                                                                    fileDialogService,
                                                                    parent.GetMediator(),
                                                                    !wiz.IsDeferred)
                                                              : new WizardViewModel(
                                                                    parent,
                                                                    wizard,
                                                                    messageBoxService,
                                                                    parent.GetMediator(),
                                                                    !wiz.IsDeferred);
                                                    // Per-entry display settings are applied after
                                                    // construction and override the wizard view model's
                                                    // own values.
                                                    wizardInstance.ShowWizardExpander = wiz.ShowWizardExpander;
                                                    wizardInstance.Width = wiz.Width;

                                                    // Row, column, spans and the deferred flag come
                                                    // straight from the entry and are not checked
                                                    // against NumberOfRows or NumberOfColumns.
                                                    return new WizardNodeElementViewModel(
                                                        wizardInstance,
                                                        wiz.Row,
                                                        wiz.Column,
                                                        wiz.RowSpan,
                                                        wiz.ColumnSpan,
                                                        wiz.IsDeferred);
                                                }).ToList();
        }
    }
}
