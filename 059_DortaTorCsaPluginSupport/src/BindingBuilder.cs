/*
 * Hands out binding step objects for one device: each CreateBinding or CreateMultiDeviceBinding
 * call returns a fresh BindingBuilderSteps over the stored device, typed as a different first-step
 * interface.
 */
using DortaTor.Csa.Evaluation.Devices.Parameters.Converters;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.PluginSupport.Builders;
using DortaTor.Csa.PluginSupport.Builders.Bindings.Interfaces;

namespace DortaTor.Csa.PluginSupport
{
    public class BindingBuilder
    {


        private IBuildableDevice device;

        /// <summary>
        /// Internal, so instances come from inside the assembly, for example from
        /// BindingSupport.GetBindingBuilder.
        /// </summary>
        internal BindingBuilder (IBuildableDevice device)
        {
            this.device = device;
        }

        public ISetSourceParameterStep CreateBinding ()
        {
            return new BindingBuilderSteps (device);
        }

        public ISetSourceDeviceStep CreateMultiDeviceBinding()
        {
            return new BindingBuilderSteps(device);
        }


    }
}
