// Written from its callers (GenericFpgaChip): finds the FPGA image of a component for a controller.
using System;
using System.IO;
using System.Linq;

namespace Chip.GenericFpga
{
   /// <summary>
   /// Looks up FPGA images in the FpgaImages folder of this plug-in; an image is named
   /// "&lt;component&gt;_image.&lt;controller&gt;" with any further extension (e.g. ad9208_image.ads8v1.gz).
   /// </summary>
   public static class HadFpgaImageManager
   {
      /// <summary>
      /// Gets the folder that holds the images.
      /// </summary>
      public static string ImageDirectory
      {
         get { return Path.Combine( Path.GetDirectoryName( typeof( HadFpgaImageManager ).Assembly.Location ), "FpgaImages" ); }
      }

      /// <summary>
      /// Gets the path of the image of the component for the controller.
      /// </summary>
      /// <returns>The image path, or null if there is none.</returns>
      /// <param name="componentId">Last part of the component identifier.</param>
      /// <param name="controllerId">Last part of the controller identifier.</param>
      public static string LookupImagePath( string componentId, string controllerId )
      {
         if( !Directory.Exists( ImageDirectory ) )
         {
            return null;
         }

         string name = string.Format( "{0}_image.{1}", componentId, controllerId );
         return Directory.GetFiles( ImageDirectory )
            .Where( f => Path.GetFileName( f ).StartsWith( name, StringComparison.OrdinalIgnoreCase ) )
            .OrderBy( f => f, StringComparer.OrdinalIgnoreCase )
            .FirstOrDefault();
      }
   }
}
