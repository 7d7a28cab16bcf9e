/*
 * Opens the memory map view model over a chip whose only register map has no registers. It checks
 * that the view model starts with a maximum data width of zero and no column visibility entries.
 * The test writes the module to a unique temporary file and builds the map from it. A finally
 * block deletes the file, so it is removed even when an assertion fails.
 */
using System;
using System.IO;
using DortaTor.Csa.Evaluation.MemoryMap.Yoda;
using DortaTor.Csa.Evaluation.UI.MemoryMap.ViewModels;
using DortaTor.Csa.Events;
using DortaTor.Csa.Transactions;
using Xunit;
using DortaTor.Csa.Tests;

namespace DortaTor.Csa.Evaluation.UI.Tests
{
    public class MemoryMapViewModelTests
    {
        // A chip whose only register map holds no registers.
        private const string ModuleXml = @"<?xml version=""1.0""?>
<Module>
  <Properties><Name>TESTCHIP</Name></Properties>
  <MemoryMap>
    <BitFields />
    <RegisterMaps>
      <RegisterMap><Name>Main</Name><UID>rm-main</UID><SWName>main</SWName><Address>0x0</Address><Registers /></RegisterMap>
    </RegisterMaps>
  </MemoryMap>
</Module>";

        [Fact]
        public void AMemoryMapWithoutRegistersOpensWithoutColumnSettings()
        {
            // The manager is discarded; it is created only for what its construction sets up
            // before the map is built.
            new TransactionManager(new TransactionBroker(new TypeFactory(), null, new TransactionPropertyParser()), new NoPolling());
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(file, ModuleXml);
            try
            {
                var map = new YodaMemoryMapFactory().CreateMemoryMap("Chip.Test", file, null);
                // The using block disposes the view model before the finally block deletes the
                // file.
                using (var viewModel = new MemoryMapViewModel(new ChipMemoryMap(map, new Devices.VirtualDevice()), new EventMediator()))
                {
                    Assert.Equal(0, viewModel.MaxDataWidth);
                    Assert.Empty(viewModel.ColumnVisibility);
                }
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
