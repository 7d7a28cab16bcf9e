using System;
using System.Linq;
using System.Windows;

using DortaTor.Csa;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Chips.Interfaces;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.MemoryMap.Standard;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.SdpSupport;
using DortaTor.Csa.Logging;


namespace Chip.GenericFpga
{
   /// <summary>
   /// Chip with a placeholder register map; it also resolves its firmware image path from the last
   /// dot-separated part of the controller and component identifiers.
   /// </summary>
   public class GenericFpgaChip : StandardMemoryChip, IFpgaImageProvider
   {
         /// <summary>
      /// Initializes a new instance of the <see cref="Chip.GenericFpga.GenericFpgaChip"/> class.
      /// </summary>
      public GenericFpgaChip() : this( 0, 16, 16, 1000 )
      {
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="Chip.GenericFpga.GenericFpgaChip"/> class.
      /// </summary>
      /// <param name="startAddress">Start address.</param>
      /// <param name="addressWidth">Address width.</param>
      /// <param name="registerWidth">Register width.</param>
      /// <param name="regCount">How many register genertae.</param>
      public GenericFpgaChip( int startAddress, int addressWidth, int registerWidth, int regCount )
         : base( new RaldarenSpiRegisterController( addressWidth, registerWidth ), CreateMemoryMap( startAddress, regCount, registerWidth ) )
      {
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="Chip.GenericFpga.GenericFpgaChip"/> class.
      /// </summary>
      /// <param name="controller">Register Controller.</param>
      protected GenericFpgaChip( IRegisterController controller )
         : base( controller )
      {
      }

      /// <summary>
      /// Attempts to get the image path by controller id, and resource id.
      /// </summary>
      /// <returns><c>true</c> if the image was found</returns>
      /// <param name="controllerId">Controller identifier.</param>
      /// <param name="componentId">Component or resource identifier.</param>
      /// <param name="imagePath">Image path.</param>
      public virtual bool TryGetImagePath( string controllerId, string componentId, out string imagePath )
      {
         // Null or empty identifiers fail here, before the try block, so they are not turned into
         // a false return.
         controllerId.AssertNotNullOrEmpty( "controllerId" );
         componentId.AssertNotNullOrEmpty( "componentId" );

         try
         {
            // Split always yields at least one element, so Last() below cannot throw; an
            // identifier without dots is used whole.
            string[] controllerIdArray = controllerId.Split( '.' );
            string[] componentIdArray = componentId.Split( '.' );

            // Only the final segment of each identifier reaches the lookup, e.g. "a.b.Board"
            // passes "Board".
            imagePath = HadFpgaImageManager.LookupImagePath( componentIdArray.Last(), controllerIdArray.Last() );
         }
         catch( Exception e )
         {
            // Any lookup failure is logged and reported as not found instead of propagating.
            TraceLogger.WriteLine( "Exception caught while trying to look up GenericFpgaChipImage: {0}", e );

            imagePath = null;
            return false;
         }

         // A lookup that returns null, empty or whitespace also counts as not found.
         return !string.IsNullOrWhiteSpace( imagePath );
      }

      /// <summary>
      /// Gets the image path by controller id and resource id.
      /// </summary>
      /// <returns>The image file path</returns>
      /// <param name="controllerId">Controller identifier.</param>
      /// <param name="componentId">Component or resource identifier.</param>
      public virtual string GetImagePath( string controllerId, string componentId )
      {
         // Unlike TryGetImagePath, lookup exceptions propagate to the caller here.
         controllerId.AssertNotNullOrEmpty( "controllerId" );
         componentId.AssertNotNullOrEmpty( "componentId" );

         string[] controllerIdArray = controllerId.Split( '.' );
         string[] componentIdArray = componentId.Split( '.' );

         return HadFpgaImageManager.LookupImagePath( componentIdArray.Last(), controllerIdArray.Last() );
      }

      /// <summary>
      /// Creates the memory map.
      /// </summary>
      /// <returns>The memory map.</returns>
      /// <param name="startAddress">Start address.</param>
      /// <param name="regCount">How many register genertae.</param>
      /// <param name="registerWidth">Register width.</param>
      private static IMemoryMap CreateMemoryMap( int startAddress, int regCount, int registerWidth )
      {
         // Every register gets a fresh Guid as its identifier, so two maps built with the same
         // arguments never share register identifiers.
         MemoryMap memMap = new MemoryMap( "Generic Memory Map" );
         RegisterMap unknownRegMap = new RegisterMap( "unknownregisters", "Unknown Registers" );

         // Addresses run from startAddress to startAddress + regCount - 1; a regCount of zero or
         // less gives an empty register map, e.g. the defaults 0 and 1000 give addresses 0 to 999.
         for( int i = 0; i < regCount; i++ )
         {
            Register unknownRegister = new Register(
               Guid.NewGuid().ToString(),
               string.Format( "Register {0}", startAddress + i ),
               registerWidth,
               startAddress + i,
               0 );
            unknownRegMap.AddRegister( unknownRegister );
         }

         memMap.AddRegisterMap( unknownRegMap );

         return memMap;
      }
   }
}
