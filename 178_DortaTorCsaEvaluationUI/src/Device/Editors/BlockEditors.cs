/*
 * Builds block editors in code rather than XAML. The abstract base lays out a scrolling vertical
 * panel whose bindings name no source, so they resolve against whatever data context the editor
 * receives: an optional DisplayName box, then one row per item of its Properties collection. A
 * constructor flag picks the design-time layout (name box plus a parameter binding selector per
 * property) or the run-time one (property name over an editable value). The two intermediate bases
 * fix that flag, and every sealed class below only inherits one of them, giving each block its own
 * editor type with the shared layout.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DortaTor.Csa.Evaluation.UI.Device.Controls;

namespace DortaTor.Csa.Evaluation.UI.Device.Editors
{
    /// <summary>
    /// The plain form every block editor shares: the name of the block (or shape) it edits, then each
    /// of the block's properties: at design time with the device parameter it is bound to, at run time
    /// with its value.
    /// </summary>
    public abstract class BlockEditorBase : UserControl
    {
        /// <summary>
        /// The flag is read only here, so an editor's layout is fixed for its lifetime; for
        /// example, true drops the name row and gives each property a label and a value box.
        /// </summary>
        protected BlockEditorBase(bool isRuntimeEditor)
        {
            var panel = new StackPanel { Orientation = Orientation.Vertical, Margin = new Thickness(4) };
            // Only the design-time editor lets the block be renamed; the run-time form starts
            // straight at the properties.
            if (!isRuntimeEditor)
            {
                panel.Children.Add(new TextBlock { Text = "Name" });
                var name = new TextBox();
                // The new name is written to DisplayName when the box loses focus, not on each
                // keystroke, so a half-typed name is never applied.
                name.SetBinding(TextBox.TextProperty, new Binding("DisplayName") { UpdateSourceTrigger = UpdateSourceTrigger.LostFocus });
                panel.Children.Add(name);
            }

            var properties = new ItemsControl();
            // A data context without a Properties member shows an empty list; WPF reports the
            // failed binding in its trace output instead of throwing.
            properties.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Properties"));
            // FrameworkElementFactory builds the template's visual tree, which WPF stamps out once
            // for each property item, with that item as the data context of its copy.
            properties.ItemTemplate = new DataTemplate { VisualTree = isRuntimeEditor ? ValueEditor() : BindingSelector() };
            panel.Children.Add(properties);
            // Auto shows the vertical scroll bar only when the rows are taller than the space the
            // editor gets.
            this.Content = new ScrollViewer { Content = panel, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        }

        /// <summary>
        /// Each design-time row is a DeviceParameterBindingSelector labelled with the property's
        /// Name; everything else about the row comes from that control.
        /// </summary>
        private static FrameworkElementFactory BindingSelector()
        {
            var selector = new FrameworkElementFactory(typeof(DeviceParameterBindingSelector));
            selector.SetBinding(DeviceParameterBindingSelector.LabelProperty, new Binding("Name"));
            return selector;
        }

        /// <summary>
        /// A StackPanel is vertical by default, so each run-time row shows the property's Name
        /// above a text box for its Data.
        /// </summary>
        private static FrameworkElementFactory ValueEditor()
        {
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            var label = new FrameworkElementFactory(typeof(TextBlock));
            label.SetBinding(TextBlock.TextProperty, new Binding("Name"));
            var value = new FrameworkElementFactory(typeof(TextBox));
            // TwoWay with LostFocus writes the typed text back to Data only when focus leaves the
            // box; if WPF cannot convert the text to Data's type, the source keeps its old value.
            value.SetBinding(TextBox.TextProperty, new Binding("Data") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.LostFocus });
            panel.AppendChild(label);
            panel.AppendChild(value);
            return panel;
        }
    }

    /// <summary>
    /// A block's editor at design time.
    /// </summary>
    public class BlockPropertiesEditorBase : BlockEditorBase
    {
        /// <summary>
        /// Passing false selects the design-time layout for every class derived from this one.
        /// </summary>
        public BlockPropertiesEditorBase()
            : base(false)
        {
        }
    }

    /// <summary>
    /// The editor that opens when a block is clicked at run time.
    /// </summary>
    public class BlockRuntimeEditorBase : BlockEditorBase
    {
        /// <summary>
        /// Passing true selects the run-time layout, with values edited in place and no name box.
        /// </summary>
        public BlockRuntimeEditorBase()
            : base(true)
        {
        }
    }

    /// <summary>
    /// Like every sealed editor in this namespace it adds nothing to its base; its only effect is
    /// to give a block a distinct editor type that shares the design-time layout.
    /// </summary>
    public sealed class BatteryBlockPropertiesEditor : BlockPropertiesEditorBase
    {
    }

    public sealed class BufferPropertiesEditor : BlockPropertiesEditorBase
    {
    }

    public sealed class ChargePumpPropertiesEditor : BlockPropertiesEditorBase
    {
    }

    public sealed class ChipSelectorBlockV2PropertiesEditor : BlockPropertiesEditorBase
    {
    }

    public sealed class ColorBoundLEDPropertiesEditor : BlockPropertiesEditorBase
    {
    }

    public sealed class ComplexToRealConverterPropertiesEditor : BlockPropertiesEditorBase
    {
    }

    public sealed class CustomBlockV2PropertyEditor : BlockPropertiesEditorBase
    {
    }

    public sealed class CustomBlockV3PropertyEditor : BlockPropertiesEditorBase
    {
    }

    public sealed class DACPropertiesEditor : BlockPropertiesEditorBase
    {
    }

    public sealed class DecimationPropertiesEditor : BlockPropertiesEditorBase
    {
    }

    public sealed class DeviceDiagramNetConnectionPropertiesEditor : BlockPropertiesEditorBase
    {
    }

    public sealed class DigitalConnectorShapePropertiesEditor : BlockPropertiesEditorBase
    {
    }

    public sealed class DividerPropertiesEditor : BlockPropertiesEditorBase
    {
    }

    public sealed class FilterBlockPropertiesEditor : BlockPropertiesEditorBase
    {
    }

    public sealed class GainPropertiesEditor : BlockPropertiesEditorBase
    {
    }

    public sealed class GaugeBlockPropertiesEditor : BlockPropertiesEditorBase
    {
    }

    public sealed class GenericPropertiesEditor : BlockPropertiesEditorBase
    {
    }

    public sealed class GenericWithLabelPropertiesEditor : BlockPropertiesEditorBase
    {
    }

    public sealed class GroupSelectorPropertiesEditor : BlockPropertiesEditorBase
    {
    }

    public sealed class HBDecimationPropertiesEditor : BlockPropertiesEditorBase
    {
    }

    public sealed class InputBlockPropertiesEditor : BlockPropertiesEditorBase
    {
    }

    public sealed class InputBufferPropertiesEditor : BlockPropertiesEditorBase
    {
    }

    public sealed class InputOutputConnectorPropertiesEditor : BlockPropertiesEditorBase
    {
    }

    public sealed class InterpolationPropertiesEditor : BlockPropertiesEditorBase
    {
    }

    public sealed class JESDPropertiesEditor : BlockPropertiesEditorBase
    {
    }

    public sealed class LabelShapePropertiesEditor : BlockPropertiesEditorBase
    {
    }

    public sealed class LockDetectPropertiesEditor : BlockPropertiesEditorBase
    {
    }

    public sealed class MixerPropertiesEditor : BlockPropertiesEditorBase
    {
    }


    public sealed class MultiplierPropertiesEditor : BlockPropertiesEditorBase
    {
    }

    public sealed class NavigationBlockPropertiesEditor : BlockPropertiesEditorBase
    {
    }

    public sealed class NcoBlockPropertiesEditor : BlockPropertiesEditorBase
    {
    }

    public sealed class NetConnectionPropertiesEditor : BlockPropertiesEditorBase
    {
    }

    public sealed class NetConnectorPropertiesEditor : BlockPropertiesEditorBase
    {
    }

    public sealed class OffsetPropertiesEditor : BlockPropertiesEditorBase
    {
    }

    public sealed class OutputBlockPropertiesEditor : BlockPropertiesEditorBase
    {
    }

    public sealed class PGABlockPropertiesEditor : BlockPropertiesEditorBase
    {
    }

    public sealed class PassthroughPropertiesEditor : BlockPropertiesEditorBase
    {
    }

    public sealed class PfdPropertiesEditor : BlockPropertiesEditorBase
    {
    }

    public sealed class RetimingFlipFlopPropertiesEditor : BlockPropertiesEditorBase
    {
    }

    public sealed class RunSequencePropertiesEditor : BlockPropertiesEditorBase
    {
    }

    public sealed class SPDTSwitchBlockPropertiesEditor : BlockPropertiesEditorBase
    {
    }

    public sealed class SPSTSwitchBlockPropertiesEditor : BlockPropertiesEditorBase
    {
    }

    public sealed class SwitchBlockPropertiesEditor : BlockPropertiesEditorBase
    {
    }

    public sealed class SysrefGeneratorPropertiesEditor : BlockPropertiesEditorBase
    {
    }

    public sealed class TableBlockPropertiesEditor : BlockPropertiesEditorBase
    {
    }

    public sealed class TableBlockV2PropertiesEditor : BlockPropertiesEditorBase
    {
    }

    public sealed class TableBlockV3PropertiesEditor : BlockPropertiesEditorBase
    {
    }

    public sealed class TwoInTwoOutBufferPropertiesEditor : BlockPropertiesEditorBase
    {
    }

    public sealed class UnSwitchBlockPropertiesEditor : BlockPropertiesEditorBase
    {
    }

    public sealed class UnboundTableBlockPropertiesEditor : BlockPropertiesEditorBase
    {
    }

    public sealed class VariableClockSourcePropertiesEditor : BlockPropertiesEditorBase
    {
    }

    public sealed class VariableResistorPropertiesEditor : BlockPropertiesEditorBase
    {
    }

    public sealed class VisibilityGroupSelectorPropertiesEditor : BlockPropertiesEditorBase
    {
    }

    /// <summary>
    /// This and the four sealed editors after it derive from the run-time base, so they show value
    /// boxes rather than parameter selectors.
    /// </summary>
    public sealed class ChargePumpRuntimeEditor : BlockRuntimeEditorBase
    {
    }

    public sealed class FilterBlockRuntimeEditor : BlockRuntimeEditorBase
    {
    }

    public sealed class GaugeBlockRuntimeEditor : BlockRuntimeEditorBase
    {
    }

    public sealed class NcoBlockRuntimeEditor : BlockRuntimeEditorBase
    {
    }

    public sealed class SysrefGeneratorRuntimeEditor : BlockRuntimeEditorBase
    {
    }
}

namespace DortaTor.Csa.Evaluation.UI.Device.Editors.DataConverters
{
    /// <summary>
    /// It sits in the DataConverters namespace, so code naming it needs that namespace, yet its
    /// layout is the same design-time form as the editors above.
    /// </summary>
    public sealed class MultipleInputsPropertiesEditor : BlockPropertiesEditorBase
    {
    }
}
