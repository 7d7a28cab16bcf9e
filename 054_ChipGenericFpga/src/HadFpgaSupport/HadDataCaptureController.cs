using System;
using System.IO;
using System.Threading;
using System.Linq;
using System.Numerics;
using System.Diagnostics;

using DortaTor.Csa;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Chips.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.Capture;
using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;

namespace Chip.GenericFpga.HadFpgaSupport
{
   /// <summary>
   /// Data capture controller that reads captured samples through the FPGA read fifo.
   /// </summary>
   public class HadDataCaptureController : DataCaptureControllerBase
   {
      /// <summary>
      /// The largest number of bytes a single (non streaming) capture may read.
      /// </summary>
      private static readonly int MaxRunCaptureBytes = (int)Math.Pow( 2, 23 );

      /// <summary>
      /// Both fields are set by DoApplyCaptureSettings and read by the run methods, so capture
      /// settings must be applied before any run.
      /// </summary>
      private long bytesToCapture;
      private int captureTimeEstimateMs;

      /// <summary>
      /// Initializes a new instance of the <see cref="HadFpgaSupport.HadDataCaptureController"/> class.
      /// </summary>
      /// <param name="parent">Data capture device.</param>
      /// <param name="rawStreamProcessor">Raw stream processor.</param>
      public HadDataCaptureController( IDataCaptureDevice parent, IByteProcessor rawStreamProcessor )
         : base( parent, rawStreamProcessor )
      {
         // Streaming is enabled before the null check, so it is set even on an instance whose
         // constructor then throws.
         this.CanStream = true;

         if( parent == null )
         {
            throw new ArgumentException( "The Data capture Device must implement IObjectNode", "parent" );
         }
      }

      /// <summary>
      /// Gets or sets a value indicating whether the fifo is bidirectional.
      /// </summary>
      public bool IsBidirectional
      {
         get;
         set;
      }

      /// <summary>
      /// Gets or sets the optional override for the memory read mode.
      /// </summary>
      public bool? IsMemoryReadOverride
      {
         get;
         set;
      }

      /// <summary>
      /// Configures the channels, runs the FPGA capture sequence and estimates the capture size and time.
      /// </summary>
      protected override void DoApplyCaptureSettings()
      {
         this.DoConfigureChannels();

         DeviceSequenceTransaction captureSequence;
         // The prepare capture sequence is optional; it runs only if the FPGA chip defines it,
         // after the channels are configured.
         if( this.GetFpgaChip().Sequences.TryGetSequence( DeviceSequenceId.PrepareCapture, out captureSequence ) )
         {
            TransactionManager.ExecuteTransaction( captureSequence );
            captureSequence.TryThrow();
         }

         // The byte count is computed after both sequences, so it reflects the configuration they
         // applied.
         this.bytesToCapture = this.Parent.ChannelConfiguration.ChannelSequence.HSCalcTotalSampleBytes();

         try
         {
            // Min throws InvalidOperationException when no enabled channel has a positive rate,
            // which the catch below handles.
            decimal minSampleFrequencyHz = this.Parent.ChannelConfiguration.ChannelSequence
               .Where( ch => ch.ActiveCaptureSettings.IsEnabled && ch.ActiveCaptureSettings.SampleFrequencyHz > decimal.Zero )
               .Min( ch => ch.ActiveCaptureSettings.SampleFrequencyHz );

            // Time in ms is 1000 * samples / slowest rate, rounded up: 1024 samples at 48000 Hz
            // gives ceil(21.33) = 22 ms.
            this.captureTimeEstimateMs = (int)Math.Ceiling( (decimal)( 1000 * this.Parent.GlobalCaptureSettings.SampleCount ) / minSampleFrequencyHz );
         }
         catch( InvalidOperationException )
         {
            TraceLogger.WriteLine( "{0}: Could not estimate capture time, defaulting to 1sec.", nameof( HadDataCaptureController ) );
            this.captureTimeEstimateMs = 1000;
         }
      }

      /// <summary>
      /// Runs a capture and returns the captured bytes.
      /// </summary>
      /// <param name="token">Cancellation token.</param>
      /// <returns>The captured bytes.</returns>
      protected override byte[] DoRunCapture( CancellationToken token )
      {
         // A single read is limited to 2^23 bytes, so the cast to int below cannot overflow.
         this.bytesToCapture.AssertInRange( 0L, MaxRunCaptureBytes, "readByteLength" );

         return this.WaitForHandler( token ).ReadBytes( 0, (int)this.bytesToCapture, this.Parent.GlobalCaptureSettings.Timeout );
      }

      /// <summary>
      /// Runs a capture and writes the captured bytes to the target stream.
      /// </summary>
      /// <param name="target">Target stream.</param>
      /// <param name="token">Cancellation token.</param>
      protected override void DoRunStreamingCapture( Stream target, CancellationToken token )
      {
         // A streaming read takes the full long byte count and is not held to the single-read
         // limit.
         this.WaitForHandler( token ).ReadTo( 0, this.bytesToCapture, target );
      }

      /// <summary>
      /// Creates the FPGA read fifo.
      /// </summary>
      /// <param name="fpgaChip">FPGA chip.</param>
      /// <returns>The FPGA read fifo.</returns>
      protected virtual HadFpgaReadFifo CreateFpgaFifo( IObjectNode fpgaChip )
      {
         return new HadFpgaReadFifo( fpgaChip, this.IsBidirectional, this.IsMemoryReadOverride, new FifoAddress() );
      }

      /// <summary>
      /// Runs the configure channels sequence of the capture device.
      /// </summary>
      protected virtual void DoConfigureChannels()
      {
         DeviceSequenceTransaction configureChannels;
         if( !Parent.Sequences.TryGetSequence( DeviceSequenceId.ConfigureChannels, out configureChannels ) )
         {
            throw new Exception<ResolveExceptionArgs>( new ResolveExceptionArgs(), "Could not resolve the configure channels sequence!" );
         }

         configureChannels.IsSilent = true;
         TransactionManager.ExecuteTransaction( configureChannels );
         configureChannels.TryThrow();
      }

      /// <summary>
      /// Gets the FPGA chip attached to the capture device's controller.
      /// </summary>
      /// <returns>The FPGA chip.</returns>
      protected virtual ChipBase GetFpgaChip()
      {
         IControllerComponent fpgaController = this.Parent
            ?.ResolveControllerComponents( null )
            ?.Select( p => p.Key )
            ?.FirstOrDefault( c => c.Controller.ProtocolHandlerManager.IsHandlerSupported( "CsaFpgaWriteRead", null ) );

         ChipBase fpgaChip = fpgaController
            ?.GetSubNodesOfType<IFpgaImageProvider>()
            ?.OfType<ChipBase>()
            ?.FirstOrDefault();

         if( fpgaChip == null )
         {
            throw new InvalidOperationException( "Could not resolve an FPGA chip for the supplied capture device" );
         }

         return fpgaChip;
      }

      /// <summary>
      /// Starts the capture and waits until the fifo is ready to be read, restarting it on link errors.
      /// </summary>
      /// <param name="token">Cancellation token.</param>
      /// <returns>The fifo ready for reading.</returns>
      private HadFpgaReadFifo WaitForHandler( CancellationToken token )
      {
         // Cancellation is checked before the capture starts, so a cancelled token never starts
         // one.
         token.ThrowIfCancellationRequested();

         ChipBase fpgaChip = this.GetFpgaChip();
         HadFpgaReadFifo fifo = this.CreateFpgaFifo( this.GetFpgaChip() );
         // Filling starts first, then the thread waits the estimated capture time before polling;
         // cancellation cuts the wait short and is checked right after.
         fifo.StartFillBytes( this.bytesToCapture );

         token.WaitHandle.WaitOne( this.captureTimeEstimateMs );
         token.ThrowIfCancellationRequested();

         int timeout = this.Parent.GlobalCaptureSettings.Timeout;
         Stopwatch pollTimer = Stopwatch.StartNew();

         int pollCount = 0;
         int attempt = 1;
         while( !fifo.IsReadyForRead )
         {
            // JESD204B errors are only examined after 100 polls of 10 ms (about one second); an
            // error restarts the fill and resets the counter and the timer. There is no retry
            // limit; an attempt whose link shows no error ends at the capture timeout.
            if( pollCount >= 100 && fifo.HasJesd204BError )
            {
               TraceLogger.WriteLine( string.Format( "{0} reported JESD204B errors. Retry Capture Attempt {1}. Check link signal integrity.", fpgaChip?.Name, attempt ) );
               fifo.StartFillBytes( this.bytesToCapture );
               pollCount = 0;
               attempt++;
               pollTimer.Restart();
            }

            token.ThrowIfCancellationRequested();
            if( pollCount >= 100 && timeout >= 0 && pollTimer.ElapsedMilliseconds > timeout )
            {
               throw new TimeoutException( "The FPGA read fifo did not become ready within the capture timeout." );
            }

            Thread.Sleep( 10 );
            pollCount++;
         }

         return fifo;
      }
   }
}
