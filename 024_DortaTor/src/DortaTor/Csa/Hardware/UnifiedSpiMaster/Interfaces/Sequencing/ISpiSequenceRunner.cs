/*
 * Runs a frame sequence on hardware. A run starts from a byte array or a stream, its write data
 * can be updated while it runs, and it can be stopped. WaitForIdle waits with a timeout and a
 * cancellation token. Read data is fetched per sequence into a buffer, into a stream, or as a new
 * stream.
 */
using System.IO;
using System.Threading;

namespace DortaTor.Csa.Hardware.UnifiedSpiMaster.Interfaces.Sequencing
{
	public interface ISpiSequenceRunner
	{
		bool IsIdle { get; }

		void RunSequenceAsync(ISpiFrameSequence sequence, byte[] writeBuffer);
		void RunSequenceAsync(ISpiFrameSequence sequence, Stream writeSource);
		void StopSequence();
		bool WaitForIdle(int milliTimeout, CancellationToken token);
		
		void UpdateSequenceData(byte[] writeBuffer);
		void UpdateSequenceData(Stream writeSource);
		
		void GetReadData(ISpiFrameSequence sequence, byte[] readBuffer);
		void GetReadData(ISpiFrameSequence sequence, Stream readTarget);

		Stream GetReadStream(ISpiFrameSequence sequence);
		void RefreshStatus();

    }
}
