/*
 * Represents one available vector type as a list entry whose command adds that vector through a
 * transaction. The command is enabled only while the component has a non-empty id. Running it
 * clears this item's earlier validation errors, executes the transaction with that id, and on
 * failure writes a trace line and records a validation error under the vector's name. Each item
 * creates one transaction object and reuses it for every add.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Events;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Controls;
using DortaTor.Csa.UI.Services;
using DortaTor.Csa.Validation;
using DortaTor.Csa.VectorGenerator.Transactions;

namespace DortaTor.Csa.VectorGenerator.UI.ViewModels
{
    public class VectorItemViewModel : ViewModelBase, IEventMediatorProvider
    {
        private IComponentInfo vectorInfo;

        private AddVectorTransaction addVectorTransaction;

        private Command addVectorCommand;

        private bool isVisible = true;

        public VectorItemViewModel(IComponentInfo vectorInfo, EventMediator mediator)
        {
            ExceptionHelpers.AssertParameterNotNull(vectorInfo, nameof(vectorInfo));
            ExceptionHelpers.AssertParameterNotNull(mediator, nameof(mediator));

            this.vectorInfo = vectorInfo;
            this.Mediator = mediator;

            this.addVectorTransaction = TransactionManager.TransactionBroker.Create<AddVectorTransaction>();
            // The can-execute check reads the id each time it is asked, so an entry without an id
            // stays disabled.
            this.addVectorCommand = new Command(o => !string.IsNullOrEmpty(this.vectorInfo.ComponentId), o => this.DoAddVector());
        }

        public ICommand AddVectorCommand
        {
            get
            {
                return this.addVectorCommand;
            }
        }

        public EventMediator Mediator { get; private set; }

        /// <summary>
        /// Both texts fall back to an empty string, which also covers the state after Dispose has
        /// cleared the info.
        /// </summary>
        public string VectorTypeName => this.vectorInfo?.Name ?? string.Empty;

        public string VectorTypeDescription => this.vectorInfo?.Description ?? string.Empty;

        public bool IsVisible
        {
            get
            {
                return this.isVisible;
            }
            set
            {
                if (this.isVisible != value)
                {
                    this.isVisible = value;
                    this.OnPropertyChanged(nameof(this.IsVisible));
                }
            }
        }

        /// <summary>
        /// The command and transaction are set to null here, so the item must not run an add after
        /// disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.Mediator = null;

                this.vectorInfo = null;
                this.addVectorTransaction = null;
                this.addVectorCommand = null;
            }

            base.Dispose(disposing);
        }

        private void DoAddVector()
        {
            using (new WaitCursor())
            {
                // Errors from a previous attempt are cleared first, so a successful retry leaves
                // no stale message.
                this.Validation.ClearErrors(this);

                // The id is written before each run because the same transaction instance serves
                // every add from this entry.
                this.addVectorTransaction.VectorExtensionId = this.vectorInfo.ComponentId;
                addVectorTransaction.Command.Execute(null);

                if (this.addVectorTransaction.HasException)
                {
                    Trace.WriteLine("Error adding vector " + this.vectorInfo.Name + Environment.NewLine + this.addVectorTransaction.ErrorCause?.ToString());
                    this.Validation.AddError(new ValidationMessage("VectorGenerator", this, this.vectorInfo.Name, ValidationMessageType.All, ValidationMessageCode.Unspecified, "Error adding vector " + this.vectorInfo.Name + ": " + this.addVectorTransaction.ErrorCause.Message));
                }
            }
        }
    }
}
