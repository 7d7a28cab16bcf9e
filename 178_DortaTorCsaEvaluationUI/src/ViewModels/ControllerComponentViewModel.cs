using System;
using System.Windows.Input;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.UI.Transactions;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.UI.ViewModels
{
  /// <summary>
  /// Provides extended component viewmodel functionality for "ControllerBoard" components.
  /// </summary>
  public class ControllerComponentViewModel : EvalComponentViewModel
  {
    #region Public Constructors
    /// <summary>
    /// Create an instance of this viewmodel class, which provides special handling for controller boards.
    /// </summary>
    /// <param name="component">The component (model) being wrapped by this viewmodel.</param>
    /// <param name="broker">The transaction broker use to perform common transactions.</param>
    public ControllerComponentViewModel(IEvalComponent component, ITransactionBroker broker) : base(component)
    {
      // These subscriptions keep AttachmentState, OperationState and the tooltip current. Dispose
      // removes them again.
      ControllerComponent.Controller.AttachmentStateChanged += Controller_AttachmentStateChanged;
      ControllerComponent.Controller.Status.OperationStateChanged += Controller_OperationStateChanged;
      this.acquirerViewModel = new ControllerAcquirerViewModel(ControllerComponent.Acquirer, broker);
      this.acquireFirstControllerTransaction = broker.Create<AcquireFirstControllerTransaction>();
      // The transaction acts on this controller component, so the command picks a board for this
      // component only.
      this.acquireFirstControllerTransaction.Context = this.ControllerComponent;
      // The tooltip is built once here because the handlers only rebuild it when the state changes
      // later.
      this.UpdateUsbToolTip();
    }
    #endregion

    #region Private Fields
    private AcquireFirstControllerTransaction acquireFirstControllerTransaction;
    private ControllerAcquirerViewModel acquirerViewModel;
    private String usbToolTip = String.Empty;
    #endregion

    #region Public Properties
    /// <summary>
    /// Gets the ICommand member of the AcquireFirstControllerCommand, which is used to set AcquirerViewModel.SelectedController
    /// to the first ControllerBoard child of the Application component
    /// </summary>
    public ICommand AcquireFirstControllerCommand  => this.acquireFirstControllerTransaction.Command;
      

    /// <summary>
    /// The AcquirerViewModel child of the Application ControllerBoard
    /// </summary>
    public ControllerAcquirerViewModel AcquirerViewModel => acquirerViewModel;

    /// <summary>
    /// Identifies the specified component as being a ControllerBoard component
    /// </summary>
    public override Boolean IsControllerComponent => true;

    /// <summary>
    /// Forwards the AttachmentState of the aggregated controller
    /// </summary>
    public ControllerAttachmentState AttachmentState => this.ControllerComponent.Controller.AttachmentState;

    /// <summary>
    /// Forwards the OperationState of the aggregated controller
    /// </summary>
    public ControllerOperationState OperationState => this.ControllerComponent.Controller.Status.OperationState;

    /// <summary>
    /// Provides access to the computed tooltip for this component
    /// </summary>
    public String UsbToolTip 
    { 
      get => usbToolTip; 
      
      // The setter is private; the tooltip changes only through UpdateUsbToolTip.
      private set 
      { 
        usbToolTip = value;
        this.OnPropertyChanged(nameof(UsbToolTip));
      } 
    }
    #endregion

    #region Private Properties
    /// <summary>
    /// The wrapped component must implement IControllerComponent. Otherwise this is null, and the
    /// constructor throws on its first use.
    /// </summary>
    private IControllerComponent ControllerComponent => this.Component as IControllerComponent;
    #endregion

    #region Protected Methods
    /// <summary>
    /// Called by the Dispose method to cleanup managed or unmanaged resources. In this class
    /// the base class Dispose(Boolean) method is called prior to cleanup written for this class.
    /// </summary>
    /// <param name="disposing">
    ///   If true the method has been called directly or indirectly by a public Dispose method
    ///   and both unmanaged and managed resources can be disposed; otherwise, if false the method 
    ///   has been called from the runtime finalizaer, and only unmanaged resources can be disposed.
    /// </param>
    protected override void Dispose(Boolean disposing)
    {
      try
      {
        if (disposing)
        {
          // Unsubscribing here ends the controller's references to this viewmodel, so a closed
          // view stops receiving state changes and can be collected. This must match the two
          // subscriptions made in the constructor.
          this.ControllerComponent.Controller.AttachmentStateChanged -= Controller_AttachmentStateChanged;
          this.ControllerComponent.Controller.Status.OperationStateChanged -= Controller_OperationStateChanged;
          if (this.acquirerViewModel != null)
          {
            this.acquirerViewModel.Dispose();
          }
        }
      }
      finally
      {
        // These run in the finally block, so the references are released and the base class is
        // disposed even if unsubscribing or disposing the acquirer throws.
        this.acquireFirstControllerTransaction = null;
        this.acquirerViewModel = null;
        base.Dispose(disposing);
      }
    }
    #endregion

    #region Private Methods

    private void UpdateUsbToolTip()
    {
      this.usbToolTip = String.Empty;

      String message = $"Controller Board: {this.ControllerComponent.Controller.AttachmentState.ToString()}";

      // Operation state and message are shown only for an attached board. For any other state the
      // tooltip has just the attachment line, e.g. "Controller Board: Detached" when the state
      // name is Detached.
      if (this.ControllerComponent.Controller.AttachmentState == ControllerAttachmentState.Attached)
      {
        message += $"\nOperation State: {this.ControllerComponent.Controller.Status.OperationState.ToString()}\nMessage: {this.ControllerComponent.Controller.Status.OperationMessage}";
      }

      // This goes through the setter so that bound views get a change notification for UsbToolTip.
      this.UsbToolTip = message;
    }
    #endregion

    #region Event Handlers
    /// <summary>
    /// Handles the AttachmentStateChanged event on the aggregated controller by forwarding 
    /// the notification to the view being databound
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Controller_AttachmentStateChanged(Object sender, AttachmentEventArgs e)
    {
      // Just forward the notification
      this.OnPropertyChanged(nameof(this.AttachmentState));

      // The tooltip includes the attachment state, so it must be rebuilt whenever that state
      // changes.
      this.UpdateUsbToolTip();
    }

    /// <summary>
    /// Handles the OperationStateChanged event on the aggregated controller by forwarding 
    /// the notification to the view being databound
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Controller_OperationStateChanged(Object sender, OperationEventArgs e)
    {
      // Just forward the notification
      this.OnPropertyChanged(nameof(this.OperationState));

      // The operation state and message are part of the tooltip, so it is rebuilt here too. The
      // rebuilt text shows them only while the board is attached.
      this.UpdateUsbToolTip();
    }
    #endregion
  }
}
