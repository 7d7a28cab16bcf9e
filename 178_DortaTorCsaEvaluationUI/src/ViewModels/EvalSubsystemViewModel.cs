/*
 * Diagram container for one evaluation subsystem, holding one node view model per component. Nodes
 * are created for the existing components at construction. After that, they follow the subsystem's
 * ComponentAdded and ComponentRemoved events until handlers are removed by deletion, Release or
 * Dispose. The delete command asks for confirmation, detaches from the subsystem, runs the delete
 * transaction bound to the subsystem, and clears the nodes.
 */
using System;
using System.Linq;
using System.Windows.Input;

using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.UI.Dialogs;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Logging;

using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;

namespace DortaTor.Csa.Evaluation.UI.ViewModels
{
   public class EvalSubsystemViewModel : ContainerNodeViewModelBase<EvalComponentViewModel>
   {
      private ITransactionBroker broker;
      private DeleteSubsystemTransaction deleteSubsystemTransaction;
      private EvalSubsystem subsystem;
      private DelegateCommand deleteSubsystemCommand;
      public EvalSubsystemViewModel(EvalSubsystem subsystem, ITransactionBroker broker)
      {
         this.broker = broker;
         // The delete transaction is created once and bound to this subsystem as its context.
         deleteSubsystemTransaction = this.broker.Create<DeleteSubsystemTransaction>();
         deleteSubsystemTransaction.Context = subsystem;
         this.subsystem = subsystem;
         AddHandlers();
         InitializeNodes();
      }

      public ICommand DeleteSubsystemCommand
      {
         get
         {
            if (deleteSubsystemCommand == null)
            {
               deleteSubsystemCommand = new DelegateCommand(
                  o =>
                  {
                     WpfMessageBoxService serv = new WpfMessageBoxService();
                     MessageBoxParameters parameters = new MessageBoxParameters("Are you sure you want to remove subsystem?", "Confirmation",
                         MessageBoxButton.YesNo, MessageBoxImage.Question);
                     if (serv.ShowMessageBox(parameters) == MessageBoxResult.Yes)
                     {
                        // Handlers are removed first so that component events raised during
                        // deletion no longer change the node list. The clear below then empties it
                        // in one step.
                        RemoveHandlers();
                        this.deleteSubsystemTransaction.Command.Execute(null);
                        try
                        {
                           base.InternalItems.Clear();
                        }
                        catch (InvalidCastException ex)
                        {
                           TraceLogger.WriteLine("Exception Suppress this is a bug in Telerik: " + ex.Message);
                        }
                     }
                  });
            }

            return deleteSubsystemCommand;
         }
      }

      public string Name
      {
         get
         {
            return subsystem.Name;
         }
      }

      public EvalSubsystem Subsystem
      {
         get
         {
            return subsystem;
         }
      }

      /// <summary>
      /// Detaches from the subsystem's events without disposing, so the node list stops tracking
      /// changes.
      /// </summary>
      public void Release()
      {
         RemoveHandlers();
      }

      protected override void Dispose(bool disposing)
      {
         if (disposing)
         {
            RemoveHandlers();
            subsystem = null;
            deleteSubsystemCommand = null;
            broker = null;
         }

         base.Dispose(disposing);
      }

      private void AddHandlers()
      {
         subsystem.ComponentAdded += this.ComponentAdded;
         subsystem.ComponentRemoved += this.ComponentRemoved;
      }

      private void ComponentAdded(object sender, EvalComponentEventArgs e)
      {
         AddComponent(e.Component);
      }

      private void ComponentRemoved(object sender, EvalComponentEventArgs e)
      {
         RemoveComponent(e.Component);
      }

      private void InitializeNodes()
      {
         foreach (IEvalComponent component in subsystem.Components)
         {
            AddComponent(component);
         }
      }

      private void AddComponent(IEvalComponent component)
      {
         EvalComponentViewModel model;
         // Controller components get a specialised node that also receives the broker.
         if (component is IControllerComponent)
         {
            model = new ControllerComponentViewModel(component, this.broker);
         }
         else
         {
            model = new EvalComponentViewModel(component);
         }

         // The first two nodes connect sideways and every later one connects from the top.
         // Example: adding a third component sees Count 2 and sets HasTopConnector true.
         model.HasTopConnector = base.InternalItems.Count >= 2;
         base.InternalItems.Add(model);
      }

      private void RemoveComponent(IEvalComponent component)
      {
         // Nodes are matched by component reference; an unknown component is ignored.
         var componentModel = InternalItems.FirstOrDefault(model => model.Component == component);
         if (componentModel != null)
         {
            base.InternalItems.Remove(componentModel);
         }
      }

      private void RemoveHandlers()
      {
         // The null guard lets this run after Dispose has cleared subsystem, so Release, delete
         // and Dispose can each call it.
         if (subsystem != null)
         {
            subsystem.ComponentAdded -= this.ComponentAdded;
            subsystem.ComponentRemoved -= this.ComponentRemoved;
         }
      }
   }
}
