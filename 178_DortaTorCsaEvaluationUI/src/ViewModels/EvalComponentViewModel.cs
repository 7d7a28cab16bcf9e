/*
 * Diagram node wrapping one evaluation component. It exposes the component's name, description
 * tooltip and hardware usage. At construction it decides whether the node can be navigated to.
 * HasTopConnector is set by the owning subsystem view model and read by links to choose vertical
 * attachment.
 */
using System.Windows;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.UI.ViewModels;
using DortaTor.Csa.Transactions;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;

namespace DortaTor.Csa.Evaluation.UI.ViewModels
{
   public class EvalComponentViewModel : NodeViewModelBase
   {
      private IEvalComponent component;
      private bool hasTopConnector;
      private bool isNavigable;

      public EvalComponentViewModel(IEvalComponent component)
      {
         this.component = component;
         // Navigable by default. Hardware marked EvaluationOnly is not navigable. Otherwise, a
         // component that provides a navigation control takes that control's IsViewAllowed. The
         // second check runs only while the first left it navigable.
         isNavigable = true;
         this.component.Info.RunIfType<IHardwareInfo>(hwInfo =>
         {
            isNavigable = hwInfo.Usage != HardwareUsage.EvaluationOnly;
         });

         if (isNavigable)
         {
            this.component.RunIfType<Csa.UI.INavigationControlProvider>(nav =>
            {
               isNavigable = nav.NavigationControl.IsViewAllowed;
            });
         }
      }

      public IEvalComponent Component
      {
         get
         {
            return component;
         }
      }

      public HardwareUsage Usage
      {
         get
         {
            // Assumes Info implements IHardwareInfo; otherwise the `as` cast yields null and the
            // read throws.
            return (Component.Info as IHardwareInfo).Usage;
         }
      }

      public string Name
      {
         get
         {
            return component.Name;
         }
      }

      public string BoardTooltip
      {
         get
         {
            return component.Info.Name + ": " + component.Info.Description;
         }
      }

      public virtual bool IsControllerComponent { get { return false; } }

      public virtual bool IsNavigable { get { return isNavigable; } }

      public bool HasTopConnector
      {
         get
         {
            return hasTopConnector;
         }

         set
         {
            hasTopConnector = value;
         }
      }

      protected override void Dispose(bool disposing)
      {
         if (disposing)
         {
            // After disposal, the members that read component throw.
            component = null;
         }

         base.Dispose(disposing);
      }
   }
}
