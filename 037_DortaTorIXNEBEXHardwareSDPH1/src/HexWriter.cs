/*
 * A write-only Stream that turns each written byte into two uppercase hex digits of ASCII text.
 * Bytes are separated by spaces, and a line ends after every bytesPerRow bytes, counted across
 * Write calls. Reading, seeking and SetLength throw, and text is buffered in a StreamWriter until
 * Flush or Dispose.
 */
using System;
using System.IO;
using System.Text;

namespace DortaTor.IXNEBEX.Hardware.SDPH1
{
  internal class HexWriter: Stream
  {
    public override bool CanWrite { get; } = true;
    public HexWriter(int bytesPerRow, Stream baseStream)
    {
      this.bytesPerRow = bytesPerRow;
      baseTextWriter = new StreamWriter(baseStream, Encoding.ASCII);
    }
    public override bool CanRead { get; }
    public override bool CanSeek { get; }

    /// <summary>
    /// Length and Position come from the wrapped stream, so they count text characters (about three
    /// per byte), not raw bytes. They only include buffered text after a flush.
    /// </summary>
    public override long Length => baseTextWriter.BaseStream.Length;

    public override long Position { get => baseTextWriter.BaseStream.Position; set => throw new NotImplementedException("Can't seek"); }
    private StreamWriter baseTextWriter;
    public override void Flush()
    {
      baseTextWriter.Flush();
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
      throw new NotImplementedException();
    }

    public override long Seek(long offset, SeekOrigin origin)
    {
      throw new NotImplementedException();
    }

    public override void SetLength(long value)
    {
      throw new NotImplementedException();
    }

    private readonly long bytesPerRow;
    private long bytesWrittenAsHex;
    public override void Write(byte[] buffer, int offset, int count)
    {
      // Holds how many bytes of the current row earlier calls already wrote. With 8 per row and 13
      // bytes written before, this is 5.
      long bytesRemainingInRow = bytesWrittenAsHex % bytesPerRow;

      for (long i = 0; i < count; i++)
      {
        // The byte that completes a row ends the line instead of getting a trailing space. With 5
        // already in the row, i = 2 gives (5 + 2 + 1) % 8 = 0, so the third byte of this call ends
        // the line.
        if ((bytesRemainingInRow + i + 1) % bytesPerRow == 0)
            baseTextWriter.WriteLine($"{buffer[i + offset]:X2}");
        else
            baseTextWriter.Write($"{buffer[i + offset]:X2} ");
      }

      bytesWrittenAsHex += count;
    }

    protected override void Dispose(bool disposing)
    {
      try
      {
        // Disposing the StreamWriter also closes the stream it wraps, so disposing a HexWriter
        // closes the underlying file.
        baseTextWriter?.Dispose();//Automatically flushes
      }
      finally
      {
        baseTextWriter = null;
        base.Dispose(disposing);
      }
    }
  }
}
