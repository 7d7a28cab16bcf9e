/*
 * Drives the LVDS port of an SDP-H1 through SDPH1Device register reads and writes, and loads
 * sample vectors into its DDR memory for playback. Playback controls (the transmit bit, play
 * length, start address, frame sync mode and port width) map onto FPGARegisterMap entries or fixed
 * addresses. Each public download method starts one background thread and throws while an earlier
 * one is still alive. That thread reshapes the data if needed and calls DownloadAnyVectorType,
 * which holds the controller lock while it configures playback, streams 64 KiB packed buffers with
 * WriteData, and checks the length read back. Results come back through the completion, status and
 * error events.
 */
using System;
using System.Diagnostics;
using System.Threading;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.Interfaces.Enumerations;
using DortaTor.Vector.Common;

namespace DortaTor.IXNEBEX.Hardware.SDPH1
{
  public class Lvds : ILvds, IConverterInterface
  {
    /// <summary>
    /// Granule of the post-download check. The expected readback is the byte count rounded up to a
    /// multiple of 0x10000, which is also the size of every buffer PackDataBytes returns.
    /// </summary>
    private const uint buffer_size = 0x10000;

    public event DownloadDataVectorCompletedEventHandler DownloadDataVectorAsyncCompleted;
    public event DownloadDataVectorStatusUpdateEventHandler DownloadDataVectorStatusUpdate;
    public event DownloadDataVectorErrorEventHandler DownloadDataVectorError;

    private SDPH1Device controller;
    private Thread asyncDownloadThread;
    /// <summary>
    /// True while a thread method runs a download, which makes DownloadAnyVectorType publish
    /// progress. It is reset only after a download call returns without throwing.
    /// </summary>
    private bool isAsync = false;
    private int asyncDownloadedBytes;
    private int asyncTotalBytes;

    int dataWidth = 16;//Default value

    /// <summary>
    /// Chooses how PackDataBytes indexes the array: ColumnFirst reads data[side, i] for a 2×N
    /// array, and RowFirst reads data[i, side] for an N×2 array.
    /// </summary>
    enum eIndexOrdering
    {
      ColumnFirst = 0,
      RowFirst
    }
    #region Implementation of ILvds
    public Lvds(SDPH1Device controller)
    {
      this.controller = controller;
      // The port width is read from the hardware once, here. Later assignments to LVDSPortWidth
      // only change the cached value until a download writes it back with ApplyLvdsPortWidth.
      LVDSPortWidth = ReadLvdsPortWidth();
    }

    public int DataWidth
    {
      get
      {
        return this.dataWidth;
      }
      set
      {
        if (value <= 8 || value > 16)
        {
          throw new ArgumentOutOfRangeException("Only values between 9 and 16 included are supported");
        }
        else
        {
          this.dataWidth = value;
        }
      }
    }
    public ulong PlayStartAddress
    {
      get
      {
        return ReadPlayStartAddress();
      }
      set
      {
        // The ulong is truncated to the 32 bits held by the four PBUF_0 byte registers.
        ApplyPlayStartAddress((uint)value);
      }
    }
    /// <summary>
    /// True only when DataClockFrequency is above zero, so an all-ones counter, which is returned
    /// as 0, counts as no clock.
    /// </summary>
    public bool DataClockDetected { get { return DataClockFrequency > 0; } }
    public double DataClockFrequency
    {
      get
      {
        uint clkByte3 = controller.ReadRegister(FPGARegisterMap.FMC_1 | FPGARegisterMap.FMC_LVDS.FCNTR3.Address);
        uint clkByte2 = controller.ReadRegister(FPGARegisterMap.FMC_1 | FPGARegisterMap.FMC_LVDS.FCNTR2.Address);
        uint clkByte1 = controller.ReadRegister(FPGARegisterMap.FMC_1 | FPGARegisterMap.FMC_LVDS.FCNTR1.Address);
        uint clkByte0 = controller.ReadRegister(FPGARegisterMap.FMC_1 | FPGARegisterMap.FMC_LVDS.FCNTR0.Address);
        // Four byte registers form one 32-bit count, with FCNTR3 as the most significant byte.
        // Example: a count of 1250 returns 1250 * 80 = 100000.
        uint clkCount = (clkByte3 << 24) | (clkByte2 << 16) | (clkByte1 << 8) | clkByte0;
        // clock detection not implemented if 0xFFFFFFFF => return 0
        // the clock counter is used in SDP-H1 as 16bit counter (count from 0 to 2499)
        // - counter is incremented with 312.5kHz (USB clock / 256) => each count is 3.2us
        // (total frame time 8ms) / 3.2us = 2500
        return (uint)(clkCount == UInt32.MaxValue ? 0 : (int)clkCount * 80);//measured in kHz
      }
    }
    public FrameSyncMode FrameSyncMode
    {
      get
      {
        uint address = 0x0360;
        uint mask = 0x0003;
        // Only the low two bits of register 0x360 are returned as the mode.
        return (FrameSyncMode)((int)controller.ReadRegister(address) & mask);
      }
      set
      {
        uint address = 0x0360;
        uint data;
        switch (value)
        {
          case FrameSyncMode.Disabled:
          case FrameSyncMode.Frame_Sync:
          case FrameSyncMode.Sample_Sync:
            // The enum value is written as the whole register value, so any bits of 0x360 above
            // the mode are written as zero.
            data = (uint)value;
            break;
          default:
            // Any other mode throws before anything is written.
            throw new NotImplementedException();
        }
        controller.WriteRegister(address, data);
      }
    }

    public LVDSPortWidth LVDSPortWidth { get; set; }

    public double DownloadAsyncProgress { get; private set; }

    /// <summary>
    /// True when no download thread was started or the last one has ended. Each download method
    /// checks it before starting a thread.
    /// </summary>
    private bool IsDownloadNotRunning
    { get { return asyncDownloadThread == null || !asyncDownloadThread.IsAlive; } }

    public void SetPlayLength(ulong length)
    {
      // Number of samples written downstream is the play length divided by 2
      // (in 2 clock cycles, 2 bytes are sent for each single ended LVDS line,
      // one is sent complementary for differential). Then, it needs to be doubled.
      ulong N = length * 2;
      // N is written as N >> 24 to RDMA_BC3 down to N unshifted to RDMA_BC0. Example from the
      // download path: a 2×1000 array in 16-bit mode passes 2000, so N = 4000, which is the number
      // of data bytes sent.
      controller.WriteRegister(FPGARegisterMap.FMC_1 | FPGARegisterMap.FMC_LVDS.RDMA_BC3.Address, (uint)(N >> 24));
      controller.WriteRegister(FPGARegisterMap.FMC_1 | FPGARegisterMap.FMC_LVDS.RDMA_BC2.Address, (uint)(N >> 16));
      controller.WriteRegister(FPGARegisterMap.FMC_1 | FPGARegisterMap.FMC_LVDS.RDMA_BC1.Address, (uint)(N >> 8));
      controller.WriteRegister(FPGARegisterMap.FMC_1 | FPGARegisterMap.FMC_LVDS.RDMA_BC0.Address, (uint)(N >> 0));
    }
    public void StartPlayback()
    {
      // A read-modify-write of CSR_3 sets only the ENB_TX bit; StopPlayback clears the same bit in
      // the same way.
      uint csr = controller.ReadRegister(FPGARegisterMap.FMC_1 | FPGARegisterMap.FMC_LVDS.CSR_3.Address);
      controller.WriteRegister(FPGARegisterMap.FMC_1 | FPGARegisterMap.FMC_LVDS.CSR_3.Address, (csr | FPGARegisterMap.FMC_LVDS.CSR_3.ENB_TX));
    }
    public void StopPlayback()
    {
      uint csr = controller.ReadRegister(FPGARegisterMap.FMC_1 | FPGARegisterMap.FMC_LVDS.CSR_3.Address);
      controller.WriteRegister(FPGARegisterMap.FMC_1 | FPGARegisterMap.FMC_LVDS.CSR_3.Address, csr & ~(uint)FPGARegisterMap.FMC_LVDS.CSR_3.ENB_TX);
    }
    public void DownloadDataVectorAsync<T>(T[,] data)
        where T : struct
    {
      // T must be int or double at run time. Other types pass this check, then fail on the thread,
      // where NotSupportedException is passed to DownloadDataVectorError.
      if (IsDownloadNotRunning)
      {
        asyncDownloadThread = new Thread(this.StartAsyncDownload);
        asyncDownloadThread.Name = "DownloadDataVectorAsyncDouble2D Thread";
        asyncDownloadThread.Start(data);
      }
      else
        throw new InvalidOperationException("An asynchronous operation is already in progress");
    }

	  public void DownloadDataVectorAsync(IDataVector vectorI, IDataVector vectorQ)
	  {
      // Vectors longer than 5242880 elements take the chunked path, which copies them piece by
      // piece on the worker thread. Shorter ones are copied into one 2×N array here, on the
      // calling thread.
      if (vectorI.Count() > 5242880 || vectorQ.Count() > 5242880)
      {
        if (IsDownloadNotRunning)
        {
          asyncDownloadThread = new Thread(this.StartAsyncChunkDownload);
          asyncDownloadThread.Name = $"{nameof(this.DownloadDataVectorAsync)} Thread";
          asyncDownloadThread.Start(new object[] { vectorI, vectorQ });
        }
        else
          throw new InvalidOperationException("An asynchronous operation is already in progress");
      }
      else
      {
        double[,] data = CopyToMultiArray(vectorI.Data, vectorQ.Data);

        if (IsDownloadNotRunning)
        {
          asyncDownloadThread = new Thread(this.StartAsyncDownload);
          asyncDownloadThread.Name = $"{nameof(this.DownloadDataVectorAsync)} Thread";
          asyncDownloadThread.Start(data);
        }
        else
          throw new InvalidOperationException("An asynchronous operation is already in progress");
      }
	  }

      /// <summary>
      /// Asynchronouses the download of an interleaved vector onto the SDP hardware.
      /// NOTE: The input data must be interleaved in the array like I0, Q0, I1, Q1, ....
      /// </summary>
      /// <typeparam name="T"></typeparam>
      /// <param name="data">The data.</param>
      /// <exception cref="System.InvalidOperationException">An asynchronous operation is already in progress</exception>
	  public void DownloadInterleavedVectorAsync<T>(T[] data) where T : struct
	  {
      // Only double[] is handled. Any other T fails on the worker thread with
      // NotSupportedException, passed to DownloadDataVectorError.
      if (IsDownloadNotRunning)
      {
        asyncDownloadThread = new Thread(this.StartInterleavedAsyncDownload);
        asyncDownloadThread.Name = "DownloadInterleavedVectorAsyncDouble1D Thread";
        asyncDownloadThread.Start(data);
      }
      else
        throw new InvalidOperationException("An asynchronous operation is already in progress");

	  }

    #endregion

    #region Private

    void StartAsyncDownload(object data)
    {
      try
      {
        isAsync = true;
        // sampleCount is twice the longer dimension, so a 2×N or N×2 array gives 2N, the
        // two-channel count that DownloadAnyVectorType expects.
        if (data is int[,])
          DownloadAnyVectorType((int[,])data, 2 * Math.Max(((int[,])data).GetLength(0), ((int[,])data).GetLength(1)));
        else if (data is double[,])
          DownloadAnyVectorType((double[,])data, 2 * Math.Max(((double[,])data).GetLength(0), ((double[,])data).GetLength(1)));
        else
          throw new NotSupportedException("This data format is not supported");
        data = null;
        GC.Collect();
        GC.WaitForPendingFinalizers();
        // Completion is raised only if the download returned without throwing. Any exception goes
        // to DownloadDataVectorError instead of escaping the thread.
        DownloadDataVectorAsyncCompleted?.Invoke();
        isAsync = false;
      }
      catch (Exception ex)
      {
        DownloadDataVectorError?.Invoke(ex);
      }
    }

    void StartAsyncChunkDownload(object parameters)
    {
      IDataVector vectorI = (IDataVector)((object[])parameters)[0];
      IDataVector vectorQ = (IDataVector)((object[])parameters)[1];

      // The play length and progress use the longer vector's length. Each pass asks DataChunk for
      // chunkCount elements per channel, starting at chunkStart.
      int count = Math.Max(vectorI.Count(), vectorQ.Count());
      int chunkCount = 10485760;

      for (int chunkStart = 0; chunkStart < count; chunkStart += chunkCount)
      {
        double[,] data = CopyToMultiArray(vectorI.DataChunk(chunkStart, chunkCount), vectorQ.DataChunk(chunkStart, chunkCount));

        try
        {
          isAsync = true;
          // Each chunk runs the full setup in DownloadAnyVectorType. totalLength = count sets the
          // play length for the whole vector, and chunkStart and count make progress run across
          // all chunks.
          DownloadAnyVectorType(data, 2 * Math.Max(data.GetLength(0), data.GetLength(1)), (ulong)count, chunkStart, count);
          isAsync = false;
        }
        catch (Exception ex)
        {
          DownloadDataVectorError?.Invoke(ex);
          // A failed chunk is reported and the loop moves on to the next one; completion is still
          // raised after the last chunk.
          continue;
        }
        finally
        {
          // Forcibly clear the data array so that the memory can be collected
          data = null;
          GC.Collect();
        }
      }
      DownloadDataVectorAsyncCompleted?.Invoke();
    }

    void StartInterleavedAsyncDownload(object data)
    {
      try
      {
        isAsync = true;
        if (data is double[])
        {
          // Mod the incoming array to make it something we can work with for this vector,
          // transform into sub vectors of 2
          int rawArrayLength = ((double[])data).Length;
          // Elements with even indexes go to row 0 and odd ones to row 1; for an odd length the
          // last row-1 slot stays 0. Example: 6 values give a 2×3 array holding elements 0, 2 and
          // 4 in row 0.
          int vectLength = (int)Math.Ceiling(rawArrayLength / (double)2);

          double[,] modifiedData = new double[2, vectLength];
          int dataCounter = 0;
          for (int i = 0; i < vectLength; i++)
          {
            for (int j = 0; j < 2; j++)
            {
              if (dataCounter < rawArrayLength)
                modifiedData[j, i] = ((double[])data)[dataCounter++];
            }
          }

          // The raw length is passed as the sample count; for an even length L this equals 2 *
          // vectLength, as in the 2D path.
          DownloadAnyVectorType(modifiedData, rawArrayLength);
        }
        else
        {
          throw new NotSupportedException("This data format is not supported");
        }


        data = null;
        GC.Collect();
        GC.WaitForPendingFinalizers();
        DownloadDataVectorAsyncCompleted?.Invoke();
        isAsync = false;
      }
      catch (Exception ex)
      {
        DownloadDataVectorError?.Invoke(ex);
      }
    }

    bool DownloadAnyVectorType<T>(T[,] data, int sampleCount, ulong totalLength = 0, int progressDone = 0, int progressTotal = 0)
        where T : struct
    {
      // nbBytes is the number of positions i that PackDataBytes walks, N for a sampleCount of 2N.
      // In 8-bit mode only one side is packed per position and sampleCount is halved.
      int nbBytes = sampleCount / 2;
      int nbSides = 2;
      try
      {
        if (LVDSPortWidth == LVDSPortWidth.Bit8)
        {
          nbSides = 1;
          sampleCount /= 2;
        }

        lock (controller)
        {
          // Playback is stopped and the start address reset before loading. ApplyPlayStartAddress
          // takes the same controller lock, which the thread already holding it can re-enter.
          StopPlayback();
          // Setup AD for playback
          ApplyPlayStartAddress(0x00000000);
          // In 16-bit mode both branches give four bytes per position: 2000 samples pass 2000,
          // which SetPlayLength doubles to 4000. In 8-bit mode the halved count gives two bytes
          // per position.
          SetPlayLength(totalLength == 0 ? (ulong)sampleCount : totalLength * 2);
          ApplyLvdsPortWidth();
          // Hold buffer pointer at zero
          controller.WriteRegister(FPGARegisterMap.DDR_1 | FPGARegisterMap.DDR.CSR_1.Address, 0x00000001);
          Thread.Sleep(100);
          asyncTotalBytes = nbBytes;
          // Send the data
          int i = 0;
          while (i < nbBytes)
          {
            // Each call packs up to 65536 bytes and moves i past the positions it consumed. The
            // buffer is always full size, so a partial last block is sent padded with zeros.
            controller.WriteData(PackDataBytes(data, nbBytes, nbSides, ref i));
            if (isAsync)
            {
              asyncDownloadedBytes = i;
              // The divisor is the larger of progressTotal and nbBytes. Unchunked, progressTotal
              // is 0, so 500 of 1000 positions gives 50; chunked, chunkStart is added to the
              // position count.
              DownloadAsyncProgress = Math.Min(100, ((progressDone + asyncDownloadedBytes) / (double)Math.Max(progressTotal, asyncTotalBytes)) * 100);
              // Raised off this thread: the controller lock is held here, and a panel that invokes onto its UI
              // thread while that thread waits for the lock (e.g. to set PlayStartAddress) would never return.
              int percent = (int)DownloadAsyncProgress;
              ThreadPool.QueueUserWorkItem(_ => DownloadDataVectorStatusUpdate?.Invoke(percent));
            }
          }
          Thread.Sleep(100);

          // Check that we downloaded the correct length into RAM and update UI if necessary
          uint actualLength = ReadPlayStartAddress();
          // The expected readback is the byte count sampleCount * 2 rounded up to 0x10000,
          // matching the zero-padded buffers. Example: 4000 bytes give 0x10000.
          uint theoreticalLength = (uint)(Math.Ceiling(((double)(sampleCount * 2) / buffer_size)) * buffer_size);
          if (actualLength != theoreticalLength)
          {
            var ex = new InvalidOperationException("Vector was not downloaded correctly. Received byte count did not match sent byte count. " +
                                                    $"(Expected length=0x{theoreticalLength:X}, PBUF_0=0x{actualLength:X})");

            // With a subscriber, a mismatch is only reported and the method still returns true.
            // Without one it throws, and the calling thread method's catch receives it.
            if (DownloadDataVectorError != null)
            {
              DownloadDataVectorError(ex);
              return true;
            }
            else
              throw ex;
          }
        }
      }
      finally
      {
        // Forcibly clear the data array so that the memory can be collected
        data = null;
        GC.Collect();
      }
      return true;
    }

    LVDSPortWidth ReadLvdsPortWidth()
    {
      uint data = controller.ReadRegister(0x0388);
      uint LVDS_PORT_WIDTH = 0x4;
      // If bit 2 (0x4) of register 0x388 is set the port is 16-bit, otherwise 8-bit;
      // ApplyLvdsPortWidth writes the same bit back.
      if ((data & LVDS_PORT_WIDTH) != 0)
        return LVDSPortWidth.Bit16;
      return LVDSPortWidth.Bit8;
    }

    void ApplyLvdsPortWidth()
    {
      // port width is identical for both FMCs
      uint data = LVDSPortWidth == LVDSPortWidth.Bit8 ? 0x0000 : (uint)0x0004;
      controller.WriteRegister(0x0388, data);
    }

    /// <summary>
    /// After a download this value is also compared with the expected byte count.
    /// </summary>
    uint ReadPlayStartAddress()
    {
      // returns the 32 bit PBUF_0 address configured in the SDP-H1 controller
      return (controller.ReadRegister(FPGARegisterMap.DDR_1 | FPGARegisterMap.DDR.PBUF_0_3.Address) << 24) |
              (controller.ReadRegister(FPGARegisterMap.DDR_1 | FPGARegisterMap.DDR.PBUF_0_2.Address) << 16) |
              (controller.ReadRegister(FPGARegisterMap.DDR_1 | FPGARegisterMap.DDR.PBUF_0_1.Address)) << 8 |
              (controller.ReadRegister(FPGARegisterMap.DDR_1 | FPGARegisterMap.DDR.PBUF_0_0.Address));
    }
    void ApplyPlayStartAddress(uint value)
    {
      lock (controller)
      {
        // Written most significant byte first, the same order in which ReadPlayStartAddress
        // reassembles it.
        controller.WriteRegister(FPGARegisterMap.DDR_1 | FPGARegisterMap.DDR.PBUF_0_3.Address, value >> 24);
        controller.WriteRegister(FPGARegisterMap.DDR_1 | FPGARegisterMap.DDR.PBUF_0_2.Address, value >> 16);
        controller.WriteRegister(FPGARegisterMap.DDR_1 | FPGARegisterMap.DDR.PBUF_0_1.Address, value >> 8);
        controller.WriteRegister(FPGARegisterMap.DDR_1 | FPGARegisterMap.DDR.PBUF_0_0.Address, value >> 0);
      }
    }
    #endregion

    static byte[] PackDataBytes<T>(T[,] data, int length, int nbSides, ref int i)
        where T : struct
    {
      // An array with more rows than columns (N×2) is read as data[i, side]; otherwise (2×N, or
      // square) it is read as data[side, i].
      eIndexOrdering indexOrdering = eIndexOrdering.ColumnFirst;
      if (data.GetLength(0) > data.GetLength(1))
        indexOrdering = eIndexOrdering.RowFirst;
      const int wrBufSize = 65536;
      byte[] writeBuffer = new byte[wrBufSize];
      uint j = 0;
      // Each position adds 2 bytes per side, so with one or two sides the 65536-byte buffer fills
      // exactly without overrunning. i carries over to the next call through ref.
      while (i < length && j < wrBufSize)
      {
        for (int side = 0; side < nbSides; side++)
        {
          if (i >= length) break;
          // Convert.ToInt32 rounds a double to the nearest integer with ties to even, and the
          // ushort cast keeps the low 16 bits, so -1 becomes 0xFFFF. Bytes go out low byte first,
          // e.g. 1000 (0x03E8) as E8 03.
          ushort val = 0;
          if (indexOrdering == eIndexOrdering.ColumnFirst)
            val = (ushort)Convert.ToInt32(data[side, i]);
          else
            val = (ushort)Convert.ToInt32(data[i, side]);
          writeBuffer[j++] = (byte)(val & 0xFF);
          writeBuffer[j++] = (byte)((val & 0xFF00) >> 8);
        }
        i++;
      }
      return writeBuffer;
    }

    /// <summary>
    /// Builds a 2×N array, where N is the length of the longer input; the shorter channel is padded
    /// with zeros.
    /// </summary>
    private static double[,] CopyToMultiArray(double[] inPhaseData, double[] quadratureData)
    {
      int length = Math.Max(inPhaseData.Length, quadratureData.Length);
      double[,] data = new double[2, length];
      for (int i = 0; i < inPhaseData.Length; i++)
        data[0, i] = inPhaseData[i];
      for (int i = 0; i < quadratureData.Length; i++)
        data[1, i] = quadratureData[i];

      return data;
    }
  }
}
