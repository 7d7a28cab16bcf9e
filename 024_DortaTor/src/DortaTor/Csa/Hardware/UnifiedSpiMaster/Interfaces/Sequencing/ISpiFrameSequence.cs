/*
 * A disposable byte image of SPI frames, built with a configuration and a frame formatter. The
 * base interface exposes the total byte count, clearing, a stream, and copying into an array at an
 * offset. The generic form adds AddFrames, which returns T for chaining.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DortaTor.Csa.Hardware.UnifiedSpiMaster.Interfaces.Sequencing
{
	public interface ISpiFrameSequence: IDisposable
	{
		ISpiSequenceConfiguration Configuration { get; }
		ISpiFrameFormatter FrameFormatter { get; }
		long ByteCount { get; }
		void Clear();
		Stream GetStream();
		void CopyTo(byte[] target, long offset);
	}

	public interface ISpiFrameSequence<T> : ISpiFrameSequence
		where T: ISpiFrameSequence<T>
	{
		T AddFrames(IEnumerable<ISpiFrame> spiFrames, long count);
	}
}
