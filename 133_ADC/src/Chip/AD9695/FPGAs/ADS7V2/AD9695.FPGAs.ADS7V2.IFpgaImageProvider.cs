using System.IO;

namespace Chip.AD9695.FPGAs.ADS7V2
{
    public partial class AD9695Fpga
    {
        /// <summary>
        /// The controller and component ids are ignored, so every caller gets the ADS7v2 image
        /// path.
        /// </summary>
        public bool TryGetImagePath(string controllerId, string componentId, out string imagePath)
        {
            // NOTE: This is just for the ADS7v2 firmware revision of the AD9695 FPGA. 
            // Each firmware version will require its own FPGA provider partial class 

            // Resolve the hardware image file in the plugin directory.
            imagePath = Path.Combine(PluginDirectory, "FPGAImages", "ad9695_image.ads7v2.gz");

            // The result depends only on File.Exists, and imagePath is set even when the image is
            // missing.
            bool imageExists = !string.IsNullOrEmpty(imagePath) && File.Exists(imagePath);

            return imageExists;
        }

        /// <summary>
        /// This returns the same path as TryGetImagePath without checking that the file exists.
        /// </summary>
        public string GetImagePath(string controllerId, string componentId)
        {
            // NOTE: This is just for the ADS7v2 firmware revision of the AD9695 FPGA. 
            // Each firmware version will require its own FPGA provider partial class 

            // Resolve the hardware image file in the plugin directory.
            return Path.Combine(PluginDirectory, "FPGAImages", "ad9695_image.ads7v2.gz");
        }
    }
}
