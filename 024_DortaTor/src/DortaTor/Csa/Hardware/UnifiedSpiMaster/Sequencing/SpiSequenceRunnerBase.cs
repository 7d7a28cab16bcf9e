using System.IO;
using System.Diagnostics;
using System.Threading;
using DortaTor.Csa.Hardware.UnifiedSpiMaster.Interfaces.Sequencing;

namespace DortaTor.Csa.Hardware.UnifiedSpiMaster.Sequencing
{
    /// <summary>
    /// Base class providing implementations of the <see cref="ISpiSequenceRunner" />.
    /// </summary>
    public abstract class SpiSequenceRunnerBase : ISpiSequenceRunner
    {
        /// <summary>
        /// Instantiates the SpiSequenceRunner base class.
        /// </summary>
        /// <param name="registerIo">The register buffer access implemented by the CSA Hardware to use when executing a sequence.</param>
        /// <param name="memoryIo">The memory buffer access implemented by the CSA Hardware to use when executing a sequence.</param>
        protected SpiSequenceRunnerBase(IFpgaRegisterIo registerIo, IFpgaMemoryIo memoryIo)
        {
            // Both checks run before assignment, so a null argument leaves nothing set.
            registerIo.AssertNotNull(nameof(registerIo));
            memoryIo.AssertNotNull(nameof(memoryIo));

            this.RegisterIo = registerIo;
            this.MemoryIo = memoryIo;
        }

        /// <summary>
        /// Gets a value indicating whether the SPI engine is idle.
        /// </summary>
        public virtual bool IsIdle { get; protected set; }

        /// <summary>
        /// Gets the register access from the CSA Hardware implementation to use when executing a sequence.
        /// </summary>
        protected IFpgaRegisterIo RegisterIo { get; }

        /// <summary>
        /// Gets the memory io access from the CSA Hardware implementation to use when executing a sequence.
        /// </summary>
        protected IFpgaMemoryIo MemoryIo { get; }

        /// <summary>
        /// Runs the provided sequence on the SPI engine, using the provided write buffer as write source data.
        /// </summary>
        /// <param name="sequence">The sequence to execute.</param>
        /// <param name="writeBuffer">The write data to use during execution of the sequence.</param>
        public virtual void RunSequenceAsync(ISpiFrameSequence sequence, byte[] writeBuffer)
        {
            sequence.AssertNotNull(nameof(sequence));
            writeBuffer.AssertNotNull(nameof(writeBuffer));

            // The buffer is wrapped without a copy, so changes to the array while the run uses the
            // stream are seen by the runner. The stream is not disposed here, so its lifetime is
            // left to the derived runner.
            this.RunSequenceAsync(sequence, new MemoryStream(writeBuffer));
        }

        /// <summary>
        /// Runs the provided sequence on the SPI engine, using the provied write source stream as write source data.
        /// </summary>
        /// <param name="sequence">The sequence to execute.</param>
        /// <param name="writeSource">The write data to use during execution of the sequence.</param>
        public abstract void RunSequenceAsync(ISpiFrameSequence sequence, Stream writeSource);

        /// <summary>
        /// Attempts to stop the SPI engine, if it is running.
        /// </summary>
        public abstract void StopSequence();

        /// <summary>
        /// Updates the write buffer data in use by the currently running sequence, if any. Does nothing if the SPI engine is idle.
        /// </summary>
        /// <param name="writeBuffer">The buffer to use a write source during execution of the frame sequence.</param>
        public virtual void UpdateSequenceData(byte[] writeBuffer)
        {
            writeBuffer.AssertNotNull(nameof(writeBuffer));

            // Same wrapping as in RunSequenceAsync: no copy, and disposal is left to the derived
            // implementation.
            this.UpdateSequenceData(new MemoryStream(writeBuffer));
        }

        /// <summary>
        /// Updates the write buffer data in use by the currently running sequence, if any. Does nothing if the SPI engine is idle.
        /// </summary>
        /// <param name="writeSource">The stream to use a write source during execution of the frame sequence.</param>
        public abstract void UpdateSequenceData(Stream writeSource);

        /// <summary>
        /// Obtains the read data from the target sequence.
        /// </summary>
        /// <param name="sequence">The frame sequence to obtain the read data from.</param>
        /// <param name="readBuffer">The buffer to hold the results of the sequence.</param>
        public abstract void GetReadData(ISpiFrameSequence sequence, byte[] readBuffer);

        /// <summary>
        /// Obtains the read data from the target sequence.
        /// </summary>
        /// <param name="sequence">The frame sequence to obtain the read data from.</param>
        /// <param name="readTarget">The stream to hold the results of the sequence.</param>
        public abstract void GetReadData(ISpiFrameSequence sequence, Stream readTarget);
        
        /// <summary>
        /// Obtains the read data from the target sequence.
        /// </summary>
        /// <param name="sequence">The frame sequence to obtain the read data from.</param>
        /// <returns>A stream containing the read data from the specified spi frame sequence.</returns>
        public abstract Stream GetReadStream(ISpiFrameSequence sequence);

        /// <summary>
        /// Refreshes the status of the SPI engine in this object instance.
        /// </summary>
        public abstract void RefreshStatus();

        /// <summary>
        /// Waits for the spi frame sequence engine to hit an idle status, or optionally until the provided period has elapsed.
        /// </summary>
        /// <param name="milliTimeout">The amount of time to wait for the SPI engine to hit an idle status.</param>
        /// <param name="token">The cancellation token for the requested action.</param>
        /// <returns><c>true</c> if the SPI engine is idle, <c>false</c> if it has not become idle within the provided timeout period.</returns>
        public bool WaitForIdle(int milliTimeout, CancellationToken token)
        {
            // A negative timeout waits with no time limit; zero still performs at least one status
            // check because the loop tests the time only at the end.
            var watch = Stopwatch.StartNew();
            do
            {
                // Status is refreshed before each check so IsIdle reflects the hardware, not a
                // cached value.
                this.RefreshStatus();
                if (this.IsIdle)
                {
                    return true;
                }

                // Sleeps up to 10 ms between polls, but wakes at once when the token is cancelled,
                // so cancellation is noticed without waiting for the full interval.
                token.WaitHandle.WaitOne(10);
                // Throws OperationCanceledException instead of returning false, so callers can
                // tell cancellation apart from a timeout.
                token.ThrowIfCancellationRequested();
            }
            while (milliTimeout < 0 || watch.ElapsedMilliseconds <= milliTimeout);

            // Reached only after the time has passed; with a 10 ms poll, the actual wait can be up
            // to about one poll interval longer than milliTimeout.
            return false;
        }
    }
}
