/*
 * Resets the software copy of a device's values to their defaults, working on whatever node was
 * assigned as Context. If that node is a device, its bit-field parameters are reset first and then
 * every other parameter. If it is a memory-mapped device, each non-paged register takes its
 * default data, and each paged register gets every page's default written by page index. A node
 * that is both gets both passes in that order.
 */
using System;
using System.Linq;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.MemoryMap.Paged;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.Chips.Standard
{
    [Transaction(IsScriptable = true, ScriptedName = "SetToSoftwareDefaults", UpdatesHardware = false, UpdatesDevice = false, UpdatesSoftware = true,
        HelpText = "Sets software value of all registers to the default value")]
    public class SetToSoftwareDefaultsTransaction : Transaction, IContextAware
    {
        /// <summary>
        /// Must be assigned before invoking; if null or neither interface matches, DoInvoke changes
        /// nothing.
        /// </summary>
        private IObjectNode context;

        public IObjectNode Context
        {
            get { return context; }
            set { context = value; }
        }

        protected override void DoInvoke()
        {
            var deviceMap = Context as IMemoryMapDevice;
            var device = Context as IDevice;
            if (device != null)
            {
                foreach (var parameter in device.Parameters.OfType<IBitField>())
                {
                    parameter.SetToDefault();
                }
                // Excluding bit fields here means each parameter is reset exactly once across the
                // two loops.
                foreach (var parameter in device.Parameters.Where(p => !typeof(IBitField).IsAssignableFrom(p.GetType())))
                {
                    parameter.SetToDefault();
                }
            }
            if (deviceMap != null)
            {
                // Registers are split by type so that paged ones, which hold one value per page,
                // skip the single-value Data assignment.
                var registers = deviceMap.MemoryMap.RegisterMaps.SelectMany(map => map.Registers).Where(reg => !typeof(IPagedRegister).IsAssignableFrom(reg.GetType()));
                var pagedRegisters = deviceMap.MemoryMap.RegisterMaps.SelectMany(map => map.Registers).OfType<IPagedRegister>();

                foreach (var currentRegister in registers)
                {
                    currentRegister.Data = currentRegister.GetData(DeviceDataLevel.Default);
                }

                foreach (var pagedRegister in pagedRegisters)
                {
                    foreach (var registerPage in pagedRegister.PageGroup.Pages)
                    {
                        // Writes each page's default into that page; the loop neither selects
                        // the page first nor touches hardware.
                        pagedRegister.SetData(registerPage.Index, pagedRegister.GetData(registerPage.Index, DeviceDataLevel.Default));
                    }
                }
            }
        }
    }
}
