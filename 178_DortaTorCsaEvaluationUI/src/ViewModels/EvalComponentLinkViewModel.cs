/*
 * Draws the diagram link between two component nodes, with arrow caps at both ends. It recomputes
 * which sides of the nodes the link attaches to whenever either node's Position changes. It also
 * fixes, at construction, whether the target is hardware compatible, and builds the tooltip that
 * matches. The parameterless constructor leaves the positions and tooltip null and IsValid false.
 */
using System.ComponentModel;

using DortaTor.Csa.Hardware;

using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;

namespace DortaTor.Csa.Evaluation.UI.ViewModels
{
   public class EvalComponentLinkViewModel : LinkViewModelBase<EvalComponentViewModel>
   {
      private string tooltip;
      private string sourcePos;
      private string targetPos;
      private bool isValid;

      public EvalComponentLinkViewModel(EvalComponentViewModel source, EvalComponentViewModel target, EvalConnection connection)
         : base(source, target)
      {
         SourceCapType = Telerik.Windows.Diagrams.Core.CapType.Arrow6Filled;
         TargetCapType = Telerik.Windows.Diagrams.Core.CapType.Arrow6Filled;

         // Weak event subscriptions let the nodes be collected without this link removing its
         // handlers.
         PropertyChangedEventManager.AddHandler(target, this.HandlePositionPropertyChanged, nameof(ItemViewModelBase.Position));
         PropertyChangedEventManager.AddHandler(source, this.HandlePositionPropertyChanged, nameof(ItemViewModelBase.Position));

         // Computes the sides once now, because no position change has been raised yet.
         UpdateConnectorPositions();
         // Compatibility is checked on the target's component only, once. The tooltip names the
         // source connector when compatible, or warns with both node names when not.
         if (target.Component.IsHardwareCompatible())
         {
            isValid = true;
            tooltip = "Connector: " + connection.Source.InstanceName +
                  "\nType: " + connection.Source.Info.Name;
         }
         else
         {
            isValid = false;
            tooltip = string.Format("{0} is not compatible with {1}. Proceed at your own risk!", target.Name, source.Name);
         }
      }

      public EvalComponentLinkViewModel()
      {
      }

      public string SourcePosition
      {
         get
         {
            return sourcePos;
         }
      }

      public string TargetPosition
      {
         get
         {
            return targetPos;
         }
      }

      public string ToolTip
      {
         get
         {
            return tooltip;
         }
      }

      public bool IsValid
      {
         get
         {
            return isValid;
         }
      }

      public override string ToString()
      {
         return string.Empty;
      }

      private void UpdateConnectorPositions()
      {
         // A target with a top connector gets a vertical link; otherwise the link is horizontal.
         // Example: source Y=50 and target Y=200 give source Bottom and target Top. Equal
         // coordinates fall to the else branch.
         if (Target.HasTopConnector)
         {
            if (Source.Position.Y < Target.Position.Y)
            {
               sourcePos = "Bottom";
               targetPos = "Top";
            }
            else
            {
               sourcePos = "Top";
               targetPos = "Bottom";
            }
         }
         else
         {
            if (Source.Position.X < Target.Position.X)
            {
               sourcePos = "Right";
               targetPos = "Left";
            }
            else
            {
               sourcePos = "Left";
               targetPos = "Right";
            }
         }

         this.OnPropertyChanged(nameof(SourcePosition));
         this.OnPropertyChanged(nameof(TargetPosition));
      }

      private void HandlePositionPropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         // Other property notifications are ignored, so only moves recompute the sides.
         if (e.PropertyName == nameof(ItemViewModelBase.Position))
         {
            UpdateConnectorPositions();
         }
      }
   }
}
