using System.IO;

namespace Chip.AD9695.FPGAs.ADS8V1
{
    public partial class AD9695FpgaADS8
    {
        /// <summary>
        /// Both methods ignore controllerId and componentId and build the same path for every
        /// board.
        /// </summary>
        public bool TryGetImagePath(string controllerId, string componentId, out string imagePath)
        {
            // NOTE: This is just for the ADS8v1 firmware revision of the AD9695 FPGA. 
            // Each firmware version will require its own FPGA provider partial class 

            // Resolve the hardware image file in the plugin directory.
            imagePath = Path.Combine(PluginDirectory, "FPGAImages", "ad9695_image.ads8v1.gz");

            // The null-or-empty test cannot fail after Path.Combine, so the result rests on
            // File.Exists alone; a missing image gives false but imagePath is still set.
            bool imageExists = !string.IsNullOrEmpty(imagePath) && File.Exists(imagePath);

            return imageExists;
        }

        /// <summary>
        /// Unlike TryGetImagePath, this returns the path without checking that the file exists.
        /// </summary>
        public string GetImagePath(string controllerId, string componentId)
        {
            // Resolve the hardware image file in the plugin directory.
            string imagePath = Path.Combine(PluginDirectory, "FPGAImages", "ad9695_image.ads8v1.gz");

            return imagePath;
        }
    }
}
