/*
 * Turns a frame into bytes: CalcByteCount gives its size, ToBytes fills an array at an offset and
 * reports the count, and WriteTo writes to a stream.
 */
using System.IO;

namespace DortaTor.Csa.Hardware.UnifiedSpiMaster.Interfaces.Sequencing
{
	public interface ISpiFrameFormatter
	{
		int CalcByteCount(ISpiFrame frame);

		void ToBytes(ISpiFrame frame, byte[] target, long offset, out int byteCount);

		void WriteTo(ISpiFrame frame, Stream target);
	}
}
