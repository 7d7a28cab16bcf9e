/*
 * Models a write-only chip driven through an SPI register controller. Its memory map exposes a
 * "DataBits" byte, and the chip adds a slider-backed decimal voltage parameter kept in step with
 * it. InitializeParameters builds that parameter, binds it to DataBits through a two-way
 * converter, then refreshes the bindings.
 */
using System;

using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Devices.Parameters.Converters;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Validation;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.UI;

namespace Board.ADMV1013
{
    public sealed class AD5601Chip : WriteOnlyMemoryChip
    {
        #region Constants

        const string Vctrl_VoltageID = "VCTRL_Voltage";

        #endregion

        public AD5601Chip()
            : base(new RaldarenSpiRegisterController(true, 0, 16))
        {
        }
        protected override void InitializeParameters()
        {
            base.InitializeParameters();
            CreateChipParameters();

            setupParameterChange();
            // Called after CreateChipParameters has created the binding, so the refresh includes
            // it.
            InternalParameterBindings.RefreshBindings();
        }

        void CreateChipParameters()
        {
            // The upper limit 3287.109375 equals 255 × 12.890625, the voltage reached when
            // DataBits is at its byte maximum; the default is 1800.
            var VCtrlVoltageParameter = new VirtualParameter<decimal>(Vctrl_VoltageID, Vctrl_VoltageID, 1800m,
                new VirtualRangeValidator<decimal>(0m, 3287.109375m),Widgets.Slider);

            var DBParameter = MemoryMap.Parameters["DataBits"];

            InternalParameterBindings.CreateBinding(DBParameter, VCtrlVoltageParameter,
                new ActionConverter(
                (provider, consumer) =>
                {
                    // Multiplies by the reciprocal of 12.890625 and rounds half to even, e.g. 1800
                    // → 139.64 → 140.
                    var DBBits = (byte)Math.Round(0.0775757575757575757575757576m * provider.GetData<decimal>(VCtrlVoltageParameter.UniqueId),MidpointRounding.ToEven);
                    consumer.SetData(DBParameter.UniqueId, DBBits);
                },
                (provider, consumer) =>
                {
                    // Reverse direction: 140 × 12.890625 gives 1804.6875, so the voltage moves in
                    // steps of 12.890625.
                    var Vcontrol = 12.890625m * provider.GetData<byte>(DBParameter.UniqueId);
                    consumer.SetData(VCtrlVoltageParameter.UniqueId, Vcontrol);
                }));

            
            InternalParameters.Add(VCtrlVoltageParameter);
        }
        void setupParameterChange()
        {

        }

       

    }

}
