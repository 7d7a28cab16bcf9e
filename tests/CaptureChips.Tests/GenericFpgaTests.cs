using System.IO;
using DortaTor.Csa.Evaluation.Chips.Interfaces;
using Xunit;

namespace CaptureChips.Tests
{
    public class GenericFpgaTests
    {
        // The FPGA chip finds the image of a converter for a controller by the last parts of their ids in its
        // FpgaImages folder; without one it reports none.
        [Fact]
        public void ImageOfTheComponentForTheControllerIsFoundInTheImageFolder()
        {
            var fpga = (IFpgaImageProvider)CaptureHost.Load("Chip.GenericFpga", "GenericFpga").Chip;
            var folder = Path.Combine(Chips.Tests.ChipHost.PluginsFolder, "Chip.GenericFpga", "FpgaImages");
            var image = Path.Combine(folder, "ad9208_image.ads8v1.gz");
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(image, new byte[] { 1 });
            try
            {
                Assert.True(fpga.TryGetImagePath("Hardware.SdpSupport.ADS8V1", "Chip.AD9208.AD9208", out var path));
                Assert.Equal(image, path);
                Assert.False(fpga.TryGetImagePath("Hardware.SdpSupport.ADS7V2", "Chip.AD9208.AD9208", out path));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
