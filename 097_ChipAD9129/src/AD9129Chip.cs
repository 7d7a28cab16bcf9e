/*
 * Defines a chip model whose register access goes through an SPI extended register controller, and
 * adds a decimal "FullScaleCurrent" virtual parameter kept in step with the memory-map parameter
 * "Full_scale_current". A two-way converter turns the raw register count into a current and back.
 * The base parameters must be set up before the binding, so that the memory-map parameter can be
 * found.
 */
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Parameters.Converters;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Validation;
using System;
using System.Linq;

namespace Chip.AD9129
{
    public sealed class AD9129Chip : StandardMemoryChip
    {
        public AD9129Chip()
            : base(new RaldarenSpiExtendedRegisterController(8,
                                                        8,
                                                        false,
                                                        false,
                                                        64))
        { }

        protected override void InitializeParameters()
        {
            // This must run first, because createAnalogGainParameter looks up a parameter that the
            // base class creates here.
            base.InitializeParameters();
            createAnalogGainParameter();
        }

        private const string fsCurrentParameterId = "FullScaleCurrent";

        /// <summary>
        /// The allowed range is 9.4 to 34.17, and the default sits at the maximum.
        /// </summary>
        private readonly VirtualParameter<decimal> fsCurrentParameter = new VirtualParameter<decimal>(
            fsCurrentParameterId,
            fsCurrentParameterId,
            defaultData: 34.17M,
            validator: new VirtualRangeValidator<decimal>(min: 9.4M, max: 34.17M));

        private void createAnalogGainParameter()
        {
            // Finds the memory-map register field by its unique id.
            var memoryFsParameter = Parameters.FirstOrDefault(x => x.UniqueId == "Full_scale_current");

            InternalParameters.Add(fsCurrentParameter);

            InternalParameterBindings.CreateBinding(
                fsCurrentParameter,
                memoryFsParameter,
                new ActionConverter(
                  ((provider, consumer) =>
                  {
                      var memoryValue = provider.GetFirst<double>();
                      // Maps the raw register value linearly onto 9.4 to 34.17 mA. Example: 1023
                      // gives 24.21875 * 1.023 + 9.4 = 34.1758, shown as 34.17 after rounding to
                      // two places and holding at the 34.17 maximum.
                      var gainControlValue = 24.21875 * (memoryValue / 1000 ) + 9.4;

                      consumer.SetFirst(Math.Min(Math.Round(gainControlValue, 2), 34.17));
                  }),
                  ((provider, consumer) =>
                  {
                      var gainControlValue = provider.GetFirst<double>();
                      // Inverts the forward mapping and rounds to a whole count. Example: 34.17
                      // gives (34.17 - 9.4) / 24.21875 * 1000 = 1022.77, which rounds to 1023,
                      // while 9.4 gives 0.
                      var memoryValue = Math.Round((gainControlValue - 9.4) / 24.21875 * 1000, 0, MidpointRounding.AwayFromZero);

                      consumer.SetFirst(memoryValue);
                  })));
        }
    }
}
