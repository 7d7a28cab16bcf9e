/*
 * Writes an eval system as bracketed section headers and lines to a text file. The system name
 * comes first, then each child eval, then each eval component walked depth-first. A device
 * component contributes "name = value" lines for its parameters, and a memory map contributes one
 * CSV-style block per register map. A component that is both a device and a memory map gets both
 * kinds of output.
 */
using System;
using System.IO;
using System.Linq;

using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.MemoryMap.Paged;
using DortaTor.Csa.Extensions;
using DortaTor.Csa.IOSupport;
using DortaTor.Csa.Objects;

namespace DortaTor.Csa.Evaluation.Control
{
    internal class EvalSystemStateDump
    {
        private EvalSystem evalSystem;

        public EvalSystemStateDump(EvalSystem evalSystem)
        {
            ExceptionHelpers.AssertParameterNotNull(evalSystem, nameof(evalSystem));
            this.evalSystem = evalSystem;
        }

        public void Dump(string filePath)
        {
            // Disposing the writer and then the stream flushes the buffered text before the file
            // is closed.
            using (var stream = new FileStreamProvider().CreateStream(filePath, FileStreamParameters.DefaultWrite))
            {
                using (var sw = new StreamWriter(stream))
                {
                    sw.WriteLine($"[{this.evalSystem.Name}]");
                    foreach (var eval in this.evalSystem.Children)
                    {
                        sw.WriteLine(string.Empty);
                        sw.WriteLine($"[{eval.Name}]");

                        foreach (var c in eval.Components)
                        {
                            this.DumpComponent(sw, c);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gives the number of hex digits for a value of the given width, one digit per four units
        /// rounded up. For example, width 10 gives ceil(2.5) = 3 and width 16 gives 4; a width of 0
        /// falls back to 4 digits.
        /// </summary>
        private static int GetFormatterWidthForHexString(int width)
        {
            if (width == 0)
            {
                return 4;
            }

            return (int)Math.Ceiling((double)Convert.ChangeType(width, typeof(double)) / 4);
        }

        private void DumpComponent(StreamWriter sw, IObjectNode component)
        {
            sw.WriteLine(string.Empty);
            sw.WriteLine($"[{component.Name}]");

            // The two type checks are independent, so a node implementing both IDevice and
            // IMemoryMap gets both its parameters and its registers written.
            component.RunIfType<IDevice>(d => { this.DumpDevice(sw, d); });
            component.RunIfType<IMemoryMap>(m => { this.DumpMemoryMap(sw, m); });

            // The recursion writes a component's own header and data before those of its children,
            // giving depth-first, pre-order output.
            component.Children.ForEach(c => { this.DumpComponent(sw, c); });
        }

        private void DumpDevice(StreamWriter sw, IDevice device)
        {
            foreach (var param in device.Parameters)
            {
                sw.WriteLine($"{param.Name} = {param.Data.ToString()}");
            }
        }

        private void DumpMemoryMap(StreamWriter sw, IMemoryMap memoryMap)
        {
            memoryMap.RegisterMaps.ForEach(regMap =>
            {
                sw.WriteLine($"[{regMap.Name}]");
                sw.WriteLine("register address, data, name, page group, page number");
                var registers = regMap.Registers;
                // The header and column line are already written, so a map with null Registers
                // still appears, just with no rows.
                if (registers == null)
                {
                    return;
                }

                // Rows are written in ascending address order, whatever order the map holds them
                // in.
                registers.OrderBy(reg => reg.Address).ForEach(reg =>
                {
                    var width = GetFormatterWidthForHexString(regMap.AddressWidth);
                    if (reg is IPagedRegister pagedReg)
                    {
                        var address = $"0x{reg.Address.GetHexString(width)}";
                        var count = pagedReg.PageGroup.PageCount;
                        var groupName = pagedReg.PageGroup.PageGroupName;
                        // A paged register gives one row per page, from 0 to PageCount - 1, each
                        // read at the Hardware data level. A PageCount of 0 writes no rows for
                        // that register.
                        for (int page = 0; page < count; page++)
                        {
                            var pageWidth = GetFormatterWidthForHexString(reg.Width);
                            var data = $"0x{pagedReg.GetData(page, DeviceDataLevel.Hardware).GetHexString(pageWidth)}";
                            var line = $"{address},{data},{pagedReg.Name},{groupName},{page}";
                            sw.WriteLine(line);
                        }
                    }
                    else
                    {
                        // A plain register writes only address, data and name, so its row fills
                        // three of the five header columns.
                        var innerWidth = GetFormatterWidthForHexString(reg.Width);
                        var addr = "0x" + reg.Address.GetHexString(width);
                        var dataString = "0x" + reg.Data.GetHexString(innerWidth);
                        var line = $"{addr},{dataString},{reg.Name}";
                        sw.WriteLine(line);
                    }
                });
            });
        }
    }
}
