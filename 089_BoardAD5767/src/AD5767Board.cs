/*
 * Board plugin that adds an integer "Component Selector" parameter, shown as a combo box with two
 * named choices, when chip overrides are applied, and presets its value from the board's name.
 */
using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.PluginSupport;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;

namespace Board.AD5767 
{
    public class AD5767Board : BoardBase
    {
        private BindingSupport bindingSupport;
        private VirtualParameterSupport parameterSupport;

        public AD5767Board(IChipFactory chipFactory)
            :base(chipFactory)
        {
            // Binding and parameter support helpers are fetched once per board instance from the
            // plugin support layer.
            this.bindingSupport = PluginSupport.GetBindingSupport(this);
            this.parameterSupport = PluginSupport.GetParameterSupport(this);
        }

        protected override void ApplyChipOverrides()
        {
            this.CreateComponentVisibilityBinders();
        }

        /// <summary>
        /// Creates the component selector parameter and sets it according to the board name.
        /// </summary>
        private void CreateComponentVisibilityBinders()
        {
            // The parameter defaults to 0, and its validator limits it to the listed values 0 and
            // 1.
            VirtualParameter<int> componentSelector = new VirtualParameter<int>("Component Selector", "component_selector", 0, ComponentSelectorValidator, Widgets.ComboBox);
            this.InternalParameters.Add(componentSelector);

            // For example, "EVAL-AD5767ARDZ" sets 1; any name not listed keeps the default 0.
            switch (this.Info.Name)
            {
                case "AD5767 Board": componentSelector.Data = 0; break;
                case "EVAL-AD5767ARDZ": componentSelector.Data = 1; break;
            }
        }

        /// <summary>
        /// Static, so it is built before any board constructor runs; each element pairs a display
        /// name with its stored value.
        /// </summary>
        private static IValidator<int> ComponentSelectorValidator = new VirtualEnumerationValidator<int>(new[]
        {
            new EnumerationElement<int>("AD5767", 0),
            new EnumerationElement<int>("AD5767ARDZ", 1),
        });
    }
}
