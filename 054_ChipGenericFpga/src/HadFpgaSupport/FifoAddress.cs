namespace Chip.GenericFpga.HadFpgaSupport
{
   /// <summary>
   /// Address space for the fifo.
   /// </summary>
   public class FifoAddress
   {
      /// <summary>
      /// The default address offset.
      /// </summary>
      public const uint DefaultAddressOffset = 0x0100;

      /// <summary>
      /// The default resets.
      /// </summary>
      public const uint DefaultResets = 64;

      /// <summary>
      /// The default control capture2.
      /// </summary>
      public const uint DefaultCtrlCapture2 = 66;

      /// <summary>
      /// The default bidirectional resets.
      /// </summary>
      public const uint DefaultBidirectionalResets = 2119;

      /// <summary>
      /// The default capture size exponent.
      /// </summary>
      public const uint DefaultCaptureSizeExponent = 65;

      /// <summary>
      /// The default status.
      /// </summary>
      public const uint DefaultStatus = 74;

      /// <summary>
      /// The default JESD value
      /// </summary>
      public const uint Jesd204BStatus = 78;

      /// <summary>
      /// Initializes a new instance of the <see cref="HadFpgaSupport.FifoAddress"/> class.
      /// </summary>
      public FifoAddress() : this( FifoAddress.DefaultAddressOffset )
      {
      }

      /// <summary>
      /// Gets or sets the resets.
      /// </summary>
      /// <value>The resets.</value>
      public uint Resets
      {
         get;
         set;
      } = DefaultResets;

      /// <summary>
      /// Gets the control capture.
      /// </summary>
      /// <value>The control capture.</value>
      public uint CtrlCapture
      {
         // Resets and CtrlCapture are the same address, so moving Resets also moves CtrlCapture.
         get { return this.Resets; }
      }

      /// <summary>
      /// Gets or sets the control capture2.
      /// </summary>
      /// <value>The control capture2.</value>
      public uint CtrlCapture2
      {
         get;
         set;
      } = DefaultCtrlCapture2;

      /// <summary>
      /// Gets or sets the bidirectional resets.
      /// </summary>
      /// <value>The bidirectional resets.</value>
      public uint BidirectionalResets
      {
         get;
         set;
      } = DefaultBidirectionalResets;

      /// <summary>
      /// Gets or sets the capture size exponent.
      /// </summary>
      /// <value>The capture size exponent.</value>
      public uint CaptureSizeExponent
      {
         get;
         set;
      } = DefaultCaptureSizeExponent;

      /// <summary>
      /// Gets or sets the status.
      /// </summary>
      /// <value>The status.</value>
      public uint Status
      {
         get;
         set;
      } = DefaultStatus;

      /// <summary>
      /// Gets or sets the jesd status.
      /// </summary>
      /// <value>The jesd status.</value>
      public uint JesdStatus
      {
         get;
         set;
      } = Jesd204BStatus;

      /// <summary>
      /// Gets or sets the flags.
      /// </summary>
      /// <value>The flags.</value>
      public RegisterBits Flags
      {
         get;
         set;
      } = new RegisterBits();

      /// <summary>
      /// Initializes a new instance of the <see cref="HadFpgaSupport.FifoAddress"/> class.
      /// </summary>
      /// <param name="addressOffset">Address offset.</param>
      public FifoAddress( uint addressOffset )
      {
         // The property initializers have already stored the default addresses by the time this
         // runs, and AddressOffset is still zero, so the defaults are treated as relative and
         // shifted by the given offset.
         this.ApplyAddressOffset( addressOffset );
      }

      /// <summary>
      /// Gets the address offset.
      /// </summary>
      /// <value>The address offset.</value>
      public uint AddressOffset
      {
         get;
         private set;
      }

      /// <summary>
      /// Applies the address offset.
      /// </summary>
      /// <param name="value">Value.</param>
      protected virtual void ApplyAddressOffset( uint value )
      {
         // Each address keeps its distance from the offset: new = newOffset + old - oldOffset.
         // With the default 0x0100 offset, Resets goes from 64 to 320 and Status from 74 to 330.
         uint originalAddressOffset = this.AddressOffset;
         // The offset must be stored before the shifts below, because they read AddressOffset.
         this.AddressOffset = value;

         // followup actions depend on the offset having been set

         this.Resets = this.AddressOffset + this.Resets - originalAddressOffset;
         this.CtrlCapture2 = this.AddressOffset + this.CtrlCapture2 - originalAddressOffset;
         this.BidirectionalResets = this.AddressOffset + this.BidirectionalResets - originalAddressOffset;
         this.CaptureSizeExponent = this.AddressOffset + this.CaptureSizeExponent - originalAddressOffset;
         this.Status = this.AddressOffset + this.Status - originalAddressOffset;
         this.JesdStatus = this.AddressOffset + this.JesdStatus - originalAddressOffset;
      }

      /// <summary>
      /// Bit masks used with the fifo registers.
      /// </summary>
      public class RegisterBits
      {
         /// <summary>
         /// Gets or sets the read indicator.
         /// </summary>
         /// <value>The read indicator.</value>
         public uint ReadIndicator
         {
            // Several masks share bit 3, and CgsErrorValue and IlasErrorValue are single bits, so
            // they are distinguished by the register they are tested against, not by their value.
            get;
            set;
         } = 1 << 15;

         /// <summary>
         /// Gets or sets the minimum exponent value.
         /// </summary>
         /// <value>The minimum exponent value.</value>
         public uint MinExpValue
         {
            get;
            set;
         } = 1 << 3;

         /// <summary>
         /// Gets or sets the start data capture.
         /// </summary>
         /// <value>The start data capture.</value>
         public uint StartDataCaptureValue
         {
            get;
            set;
         } = 1 << 1;

         /// <summary>
         /// Gets or sets the read ready flag value.
         /// </summary>
         /// <value>The read ready flag value.</value>
         public uint ReadReadyFlagValue
         {
            get;
            set;
         } = 1 << 3;

         /// <summary>
         /// Gets or sets the mask value for checking whether the DDR CSA16 FPGA's CGS reported an error.
         /// </summary>
         /// <value>The CGS error value.</value>
         public uint CgsErrorValue
         {
            get;
            set;
         } = 1 << 3;

         /// <summary>
         /// Gets or sets the mask value for checking whether the DDR CSA16 FPGA's ILAS reported an error.
         /// </summary>
         /// <value>The ILAS error value.</value>
         public uint IlasErrorValue
         {
            get;
            set;
         } = 1 << 4;

         /// <summary>
         /// Gets or sets the memory read flag value.
         /// </summary>
         /// <value>The memory read flag value.</value>
         public uint MemoryReadValue
         {
            get;
            set;
         } = 1 << 2;
      }
   }
}
