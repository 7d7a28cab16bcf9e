/*
 * Extends a standard memory-mapped chip whose register traffic goes through its own
 * AdrfSpiRegisterController. During parameter initialization it adds two virtual boolean flags,
 * each bound to a pair of memory-map enable parameters. A flag becomes true only when both
 * parameters of its pair are enabled at once. The bindings are refreshed at the end of
 * initialization, so the flags show the current state without waiting for a parameter change.
 */
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Chips.Custom;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Parameters.Converters;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Numerics;
using System.Numerics;

namespace Chip.ADRF6780
{
    /// <summary>
    /// Class ADRF6780Chip represents a Chip.
    /// </summary>
    public sealed class ADRF6780Chip : StandardMemoryChip
    {
        /// <summary>
        /// Id for the parameter.
        /// </summary>
        private const string InvalidLOPathId = "InvalidLOPath";

        /// <summary>
        /// Id for the parameter.
        /// </summary>
        private const string InvalidIFPathId = "InvalidIFPath";

        #region Construction and Setup
        /// <summary>
        /// Each chip instance gets its own new register controller.
        /// </summary>
        public ADRF6780Chip() : base(new AdrfSpiRegisterController())
        {
        }

        protected override void InitializeParameters()
        {
            base.InitializeParameters();

            // Add the virtual parameters that flag invalid path configurations.
            CreateChipParameters();

            // Wire up the remaining properties and methods that may be used by the chip.
            setupParameterChange();

            // Once the parameter bindings are prepared, attempt to "refresh" the bindings immediately.
            base.InternalParameterBindings.RefreshBindings();
        }

        #endregion

        #region Create Parameters

        private void CreateChipParameters()
        {
            // Both flags start false and only change when their binding is evaluated.
            var InvalidLOPathParameter = new VirtualParameter<bool>("Invalid LO Path", InvalidLOPathId, false);
            var InvalidIFPathParameter = new VirtualParameter<bool>("Invalid IF Path", InvalidIFPathId, false);

            // These lookups are by exact memory-map parameter name, so each name has to match an
            // entry in the map.
            var IF_Mode_Enable_Parameter = MemoryMap.Parameters["IF_Mode_Enable"];
            var IQ_Mode_Enable_Parameter = MemoryMap.Parameters["IQ_Mode_Enable"];
            var LO_PPF_Enable_Parameter = MemoryMap.Parameters["LO_PPF_Enable"];
            var LO_X2_Enable_Parameter = MemoryMap.Parameters["LO_X2_Enable"];

            // Whenever either provider changes, the converter recomputes the flag. For example,
            // PPF true with X2 true gives true, and PPF true with X2 false gives false.
            InternalParameterBindings.CreateBinding(InvalidLOPathParameter, new[]
            {
                LO_PPF_Enable_Parameter,
                LO_X2_Enable_Parameter,
            }, new ActionConverter((provider, consumer) =>
            {
                bool a_Enable = provider.GetData<bool>(LO_PPF_Enable_Parameter.UniqueId);
                bool b_Enable = provider.GetData<bool>(LO_X2_Enable_Parameter.UniqueId);

                if (a_Enable && b_Enable)
                {
                    consumer.SetData(InvalidLOPathParameter.UniqueId, true);
                }
                else
                {
                    consumer.SetData(InvalidLOPathParameter.UniqueId, false);
                }
            }));

            // Same rule for the IF path: enabling IF mode and IQ mode together marks the IF path
            // invalid.
            InternalParameterBindings.CreateBinding(InvalidIFPathParameter, new[]
            {
                IF_Mode_Enable_Parameter,
                IQ_Mode_Enable_Parameter,
            }, new ActionConverter((provider, consumer) =>
            {
                bool a_Enable = provider.GetData<bool>(IF_Mode_Enable_Parameter.UniqueId);
                bool b_Enable = provider.GetData<bool>(IQ_Mode_Enable_Parameter.UniqueId);

                if (a_Enable && b_Enable)
                {
                    consumer.SetData(InvalidIFPathParameter.UniqueId, true);
                }
                else
                {
                    consumer.SetData(InvalidIFPathParameter.UniqueId, false);
                }
            }));

            InternalParameters.Add(InvalidLOPathParameter);
            InternalParameters.Add(InvalidIFPathParameter);
        }

        #endregion

        /// <summary>
        /// This method is called before the bindings are refreshed, so any binding added here is
        /// covered by that refresh.
        /// </summary>
        private void setupParameterChange()
        {
        }
    }
}
