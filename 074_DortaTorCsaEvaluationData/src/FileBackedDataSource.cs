/*
 * Buffers incoming raw sample bytes as queued stubs and returns them as read-only sample data when
 * pulled. The bytes arrive as pushed byte arrays or are read from a demuxer, and each stub is held
 * in memory or written to a file. Each push builds metadata, compares the cache size with
 * CacheByteSize to choose memory or disk, and registers the stub in a per-tag list and in an
 * arrival-ordered history list. Pulls read the first stub of the chosen list, consuming whole
 * stubs or a prefix of one, and a spent stub is replaced by its chained successor or dropped.
 * Subclasses supply metadata, byte/sample conversion, decoding, and file naming and release.
 */
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Evaluation.Data.Exceptions;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Numerics;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DortaTor.Csa.Evaluation.Data
{
    public abstract class FileBackedDataSource : DataSourceBase<ISampleData>, IByteProcessor, IDataTarget<byte[]>, IDataTarget, IDataTarget<IDemuxer>
    {
        /// <summary>
        /// Heads of stub chains for every tag, in arrival order; they are the same objects held in
        /// sampleDataStubs, so Add/RemoveSampleDataStub update both lists together.
        /// </summary>
        private readonly List<RawSampleDataStub>                            historicalSampleDataStubs;
        /// <summary>
        /// Chain heads grouped by MetaInformation.Tag; a tag's list exists once any stub with that
        /// tag has been added.
        /// </summary>
        private readonly Dictionary<string, List<RawSampleDataStub>>        sampleDataStubs;
        private          long                                               maxFileByteSize;

        private bool isStreaming;

        protected FileBackedDataSource()
        {
            sampleDataStubs            = new Dictionary<string, List<RawSampleDataStub>>();
            historicalSampleDataStubs  = new List<RawSampleDataStub>();
        }

        /// <summary>
        /// With the default Int32.MaxValue, pushes stay in memory until the cached total plus the
        /// new bytes reaches that value.
        /// </summary>
        public virtual Int32 CacheByteSize { get { return Int32.MaxValue; } }

        public long MaxFileByteSize
        {
            get { return maxFileByteSize; }
            set
            {
                ExceptionHelpers.AssertParameterGreaterThanOrEqualTo(value, 0L, "value");

                maxFileByteSize = value;
            }
        }

        public override IEnumerable<String> SourceFilters
        {
            // The leading empty string stands for the unfiltered view over every chain in history
            // order, which the count and pull methods treat as no filter; it is followed by each
            // known tag, copied to a list.
            get { return Enumerable.Repeat(string.Empty, 1).Concat(sampleDataStubs.AsLocked(LockObject).Select(p => p.Key)).ToList(); }
        }

        public virtual Boolean IsStreaming
        {
            get { lock (LockObject) { return isStreaming; } }
            set { lock (LockObject) { isStreaming = value; } }
        }

        protected virtual Int32 CurrentQueueSize
        {
            get
            {
                lock (LockObject)
                {
                    // Counts chain heads only, not stubs chained behind them or bytes.
                    return historicalSampleDataStubs.Count;
                }
            }
        }
        public event EventHandler<DataChangeEventArgs> DataProcessChange;

        public void Push(byte[] data)
        {
            ProcessData(data);
        }

        /// <summary>
        /// The object is cast directly, so anything other than a byte array throws an
        /// InvalidCastException.
        /// </summary>
        void IDataTarget.ProcessData(object data)
        {
            data.AssertNotNull("data");

            ProcessData((byte[])data);
        }

        public virtual void ProcessData(byte[] data)
        {
            data.AssertNotNull("data");
            ((long)data.Length).AssertGreaterThanOrEqualTo(0L, "data.LongLength");

            // Runs before the lock is taken, so overrides execute without holding LockObject.
            OnPushDataRequest();

            lock (LockObject)
            {

                AssertCanProcess(typeof(byte[]), data.Length);

                var metaData = GenerateMetaInfo();

                // The test is strictly less-than: with CacheByteSize 1000, 600 cached bytes and a
                // 400-byte push, 1000 is not below 1000, so the data goes to a file.
                if ((CalcCacheSize() + data.Length) < CacheByteSize)
                {
                    DoStoreRawToCache(metaData, data);
                }
                else
                {
                    DoStoreRawToFile(metaData, data);
                }

                SignalDataAvailable();
            }

            // Raised after the lock is released.
            OnDataChanged();
        }

        public virtual void ProcessData(IDemuxer data)
        {
            data.AssertNotNull("data");
            data.ByteCount.AssertGreaterThanOrEqualTo(0L, "data.ByteCount");

            OnPushDataRequest();

            lock (LockObject)
            {

                AssertCanProcess(data.GetType(), data.ByteCount);

                var metaData = GenerateMetaInfo();

                // On the cache path the whole demuxer output is copied into a buffer, while the
                // file path streams it straight into the file.
                if ((CalcCacheSize() + data.ByteCount) < CacheByteSize)
                {
                    var buffer = GetBuffer(data.ByteCount);
                    // The stub's TotalBytes is taken from this buffer's length, so the buffer from
                    // GetBuffer must be exactly ByteCount long.
                    data.GetData(buffer);
                    DoStoreRawToCache(metaData, buffer);
                }
                else
                {
                    DoStoreRawToFile(metaData, data);
                }

                SignalDataAvailable();
            }

            OnDataChanged();
        }

        public override Int64 GetTotalDataItemCount(String sourceFilter)
        {
            lock (LockObject)
            {
                if (!historicalSampleDataStubs.Any())
                { return 0; }

                if (string.IsNullOrEmpty(sourceFilter))
                {
                    // Sums the remaining samples across every chain, including stubs linked
                    // through Next.
                    return historicalSampleDataStubs.Sum(stub => CalculateStubTotalSampleCount(stub));
                }

                var stubs = new List<RawSampleDataStub>(0);
                // TryGetValue overwrites the preallocated list; an unknown tag yields 0.
                if (sampleDataStubs.TryGetValue(sourceFilter, out stubs))
                {
                    return stubs?
                            .Sum(stub => CalculateStubTotalSampleCount(stub)) ??
                           0;
                }

                return 0;
            }
        }

        public override Int64 GetContinuousDataItemCount(String sourceFilter)
        {
            lock (LockObject)
            {
                if (!historicalSampleDataStubs.Any())
                { return 0; }

                if (string.IsNullOrEmpty(sourceFilter))
                {
                    // Only the first chain in history counts: chains with 100 and 50 remaining
                    // samples give 100.
                    return historicalSampleDataStubs
                            .Select(stub => CalculateStubTotalSampleCount(stub))
                            .First();
                }

                var stubs = new List<RawSampleDataStub>(0);
                if (sampleDataStubs.TryGetValue(sourceFilter, out stubs))
                {
                    return stubs?
                            .Select(stub => CalculateStubTotalSampleCount(stub))
                            .FirstOrDefault() ??
                           0;
                }

                return 0;
            }
        }

        /// <summary>
        /// No-op hook called under the lock before anything is stored; an override can throw to
        /// reject the push.
        /// </summary>
        protected virtual void AssertCanProcess(Type type, Int64 itemCount)
        { }

        protected virtual byte[] GetBuffer(long byteCount)
        {
            // Used for demuxer data bound for the cache; buffers come back through ReleaseBuffer
            // when their stub is removed or dropped.
            return ArrayExtensions.AllocateLargeArray<byte>(byteCount);
        }

        protected virtual void ReleaseBuffer(byte[] buffer)
        { }

        protected virtual void OnPushDataRequest()
        {
        }

        protected override void DoClearData()
        {
            // Each removal either swaps the head for its Next or deletes it, so the loop works
            // through whole chains, releasing every stub's file or buffer until the history is
            // empty.
            while (historicalSampleDataStubs.Any())
            {
                var stub = historicalSampleDataStubs.FirstOrDefault();

                if (stub != null)
                {
                    RemoveSampleDataStub(stub);
                }
            }
        }

        protected override ISampleData DoPullData(int count, string filter)
        {
            ISampleData dataPulled = null;
            List<RawSampleDataStub> rawSampleDataStubs = null;

            lock (LockObject)
            {
                // An empty filter pulls from the history list; an unknown tag gives an empty list
                // and so the exception below.
                if (!string.IsNullOrEmpty(filter))
                {
                    if (!sampleDataStubs.TryGetValue(filter, out rawSampleDataStubs))
                    {
                        rawSampleDataStubs = new List<RawSampleDataStub>(0);
                    }
                }
                else
                {
                    rawSampleDataStubs = historicalSampleDataStubs;
                }

                RawSampleDataStub currentStub = rawSampleDataStubs.FirstOrDefault();

                if (currentStub == null)
                { throw new Exception<DataSourceExceptionArgs>(new DataSourceExceptionArgs(), "No data is available to pull!"); }

                var sampleCount = CalculateStubTotalSampleCount(currentStub);

                count = SampleData.GetSafeSampleCount(count, sampleCount);

                if (count == 0)
                {
                    // A zero count still returns a decoded empty result, and the head is removed
                    // only when it has no bytes left.
                    dataPulled = DoProcessRawBytes(currentStub.MetaInformation, new byte[0]).Item1;
                    if (currentStub.RemainingBytes == 0)
                    {   // Is currentStub empty, needs to be removed
                        RemoveSampleDataStub(currentStub);
                    }
                }

                while ((currentStub != null) && (count > 0))
                {
                    // Recomputed per stub from its remaining bytes; complex data is halved because
                    // each complex sample spans two raw values.
                    sampleCount = DoCalculateSampleCount((int)currentStub.RemainingBytes, currentStub.MetaInformation);
                    sampleCount = currentStub.MetaInformation.IsComplex ? sampleCount / 2 : sampleCount;

                    Tuple<ISampleData, Boolean> pulled;

                    // Whole-stub case: all remaining bytes are decoded, and the loop moves to Next
                    // before removal because RemoveSampleDataStub clears Next.
                    if (count >= sampleCount)
                    {
                        using (var rawStream = currentStub.GetReadStream())
                        { pulled = DoProcessRawBytes(currentStub.MetaInformation, rawStream, (Int32)currentStub.RemainingBytes); }

                        var consumedStub = currentStub;
                        currentStub = currentStub.Next;

                        RemoveSampleDataStub(consumedStub);

                    }
                    else
                    {
                        // Partial case: the bytes for count samples are doubled for complex data.
                        // The stub stays at the head and ConsumedBytes advances, so the next read
                        // stream starts after these bytes.
                        var attemptedBytes = DoCalculateByteCount(count, currentStub.MetaInformation);
                        attemptedBytes = currentStub.MetaInformation.IsComplex ? attemptedBytes * 2 : attemptedBytes;

                        using (var rawStream = currentStub.GetReadStream())
                        {
                            pulled = DoProcessRawBytes((IDataMetaInformation)currentStub.MetaInformation.Clone(), rawStream,
                                                          attemptedBytes);
                        }
                        currentStub.ConsumedBytes += attemptedBytes;
                    }

                    // Decremented by the count actually decoded, so the loop carries on into the
                    // next chained stub while samples are still wanted.
                    count -= pulled.Item1.SampleCount;

                    if (dataPulled != null)
                    {
                        dataPulled.AppendToSelf(pulled.Item1);
                    }
                    else
                    {
                        dataPulled = pulled.Item1;
                    }
                }
            }

            // The result is frozen and wrapped read-only, with complex data wrapped through its
            // IComplexSampleData view.
            dataPulled.RunIfType<SampleData>(sd => sd.IsMutable = false);

            if (dataPulled.IsComplex)
            {
                return new ReadOnlyComplexSampleData(dataPulled as IComplexSampleData);
            }
            else
            {
                return new ReadOnlySampleData(dataPulled);
            }
        }

        private void DoStoreRawToCache(IDataMetaInformation metaInfo, byte[] rawData)
        {
            var queuedData = new RawSampleDataStub(rawData, metaInfo);

            AddSampleDataStub(queuedData);
        }
        private void DoStoreRawToFile(IDataMetaInformation metaInfo, byte[] rawData)
        {
            // The subclass chooses the path, given the expected size before anything is written.
            var path = GenerateFileName(rawData.LongLength);

            // Disk Storage of data
            using (var fs = File.OpenWrite(path))
            { fs.Write(rawData, 0, rawData.Length); }

            var queuedData = new RawSampleDataStub(path, rawData.LongLength, metaInfo);
            AddSampleDataStub(queuedData);
        }
        private void DoStoreRawToFile(IDataMetaInformation metaInfo, IDemuxer demuxer)
        {
            var path = GenerateFileName(demuxer.ByteCount);

            // Disk Storage of data
            using (var fs = File.OpenWrite(path))
            { demuxer.GetData(fs); }

            var queuedData = new RawSampleDataStub(path, demuxer.ByteCount, metaInfo);
            AddSampleDataStub(queuedData);
        }

        private void AddSampleDataStub(RawSampleDataStub stub)
        {
            List<RawSampleDataStub> stubList;
            // The first stub seen for a tag creates that tag's list.
            if (!sampleDataStubs.TryGetValue(stub.MetaInformation.Tag, out stubList))
            {
                stubList = new List<RawSampleDataStub>();
                sampleDataStubs[stub.MetaInformation.Tag] = stubList;
            }

            // In streaming mode a new stub with a tag that already exists joins the end of that
            // tag's last chain instead of becoming a new entry. A zero-byte stub is dropped, and
            // its buffer or file is released.
            if (IsStreaming)
            {
                var current = stubList.LastOrDefault();

                if (current != null)
                {
                    if (stub.TotalBytes != 0)
                    {
                        // Last() walks to the end of the tag's last chain. The appended stub is
                        // not added to the history list, and it is counted and pulled only through
                        // the chain.
                        current.Last().Next = stub;
                    }
                    else if (!stub.IsCached)
                    { ReleaseFile(stub.FilePath, stub.TotalBytes); }
                    else
                    { ReleaseBuffer(stub.RawData); }
                    return;
                }
            }

            // Outside streaming mode, or for a tag's first stub, the stub becomes a new head in
            // both lists.
            stubList.Add(stub);
            historicalSampleDataStubs.Add(stub);
        }
        private void RemoveSampleDataStub(RawSampleDataStub stub)
        {
            List<RawSampleDataStub> stubList;

            // If a successor exists it takes the stub's place in both lists, keeping the arrival
            // order; otherwise the stub is removed outright.
            var next = stub.Next;

            if (next != null)
            {   // Replace
                if (sampleDataStubs.TryGetValue(stub.MetaInformation.Tag, out stubList))
                {
                    var index = stubList.IndexOf(stub);
                    if (index >= 0) { stubList[index] = next; }
                }

                var histIndex = historicalSampleDataStubs.IndexOf(stub);
                if (histIndex >= 0) { historicalSampleDataStubs[histIndex] = next; }

                // Unlinks the removed stub from its former chain.
                stub.Next = null;
            }
            else
            {   // Remove
                if (sampleDataStubs.TryGetValue(stub.MetaInformation.Tag, out stubList))
                { stubList.Remove(stub); }
                historicalSampleDataStubs.Remove(stub);
            }

            // The removed stub's storage is released in both branches: the file with its
            // TotalBytes, or the buffer.
            if (!stub.IsCached)
            { ReleaseFile(stub.FilePath, stub.TotalBytes); }
            else
            { ReleaseBuffer(stub.RawData); }
        }

        private Int64 CalculateStubTotalSampleCount(RawSampleDataStub stub)
        {
            if (stub.MetaInformation.IsComplex)
            {
                // Enumerates the stub and all its successors; each stub is halved with integer
                // truncation, so 7 raw values give 3 samples.
                return stub.Sum(s => DoCalculateSampleCount((int)s.RemainingBytes, s.MetaInformation) / 2L);
            }
            else
            {
                return stub.Sum(s => (long)DoCalculateSampleCount((int)s.RemainingBytes, s.MetaInformation));
            }
        }
        private long CalcCacheSize()
        {
            // Counts the TotalBytes of every cached stub in every chain, including bytes already
            // consumed.
            return sampleDataStubs.Values.SelectMany(l => l).SelectMany(s => s).Where(s => s.IsCached).Sum(s => s.TotalBytes);
        }

        public abstract IDataMetaInformation GenerateMetaInfo();
        /// <summary>
        /// These convert between RemainingBytes and sample counts; for complex data this class
        /// halves or doubles around them.
        /// </summary>
        protected abstract Int32 DoCalculateSampleCount(Int32 rawByteCount, IDataMetaInformation metaInfo);
        protected abstract Int32 DoCalculateByteCount(Int32 sampleCount, IDataMetaInformation metaInfo);
        protected abstract Tuple<ISampleData, Boolean> DoProcessRawBytes(IDataMetaInformation metaInfo, byte[] rawData);
        protected abstract Tuple<ISampleData, Boolean> DoProcessRawBytes(IDataMetaInformation metaInfo, Stream rawDataStream, Int32 byteCount);

        protected abstract String GenerateFileName(Int64 expectedBytes);
        /// <summary>
        /// Called with the stub's path and TotalBytes when a file-backed stub is removed or
        /// dropped.
        /// </summary>
        protected abstract void ReleaseFile(string path, long actualSize);

    }

    /// <summary>
    /// One block of raw bytes, held in memory or in a file, with a read cursor (ConsumedBytes) and
    /// a link to a following stub; enumerating it yields itself and then each successor.
    /// </summary>
    internal class RawSampleDataStub
        : IEnumerable<RawSampleDataStub>
    {
        public RawSampleDataStub(String path, Int64 totalBytes, IDataMetaInformation info)
        {
            IsCached = false;
            FilePath = path;
            TotalBytes = totalBytes;
            MetaInformation = info;
        }
        public RawSampleDataStub(Byte[] rawData, IDataMetaInformation info)
        {
            IsCached = true;
            RawData = rawData;
            TotalBytes = rawData.LongLength;
            MetaInformation = info;
        }

        public String FilePath              { get; private set; }
        public Boolean IsCached             { get; private set; }
        public Int64 TotalBytes             { get; private set; }
        internal Byte[] RawData             { get; set; }
        public Int64 RemainingBytes         { get { return TotalBytes - ConsumedBytes; } }

        public Int64 ConsumedBytes                      { get; set; }
        public IDataMetaInformation MetaInformation     { get; set; }
        public RawSampleDataStub Next                   { get; set; }

        public Stream GetReadStream()
        {
            if (IsCached)
            { return new MemoryStream(RawData, (Int32)ConsumedBytes, (Int32)RemainingBytes, false); }

            var fileStream = File.OpenRead(FilePath);
            // The file stream is positioned at the cursor, and the caller must dispose it.
            fileStream.Seek(ConsumedBytes, SeekOrigin.Begin);
            return fileStream;
        }
        public Stream GetWriteStream(Boolean append)
        {
            if (IsCached)
            {
                if (append)
                {
                    throw new InvalidOperationException("Cannot append to a cached RawSampleDataStub, convert to a file stream!");
                }
                // The writable stream covers the whole fixed-size array and cannot grow, which is
                // why append is refused above.
                return new MemoryStream(RawData, true);
            }

            var fileStream = File.OpenWrite(FilePath);

            if (append)
            { fileStream.Seek(0, SeekOrigin.End); }

            return fileStream;
        }

        public IEnumerator<RawSampleDataStub> GetEnumerator()
        {
            return AsEnumerable().GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return AsEnumerable().GetEnumerator();
        }

        private IEnumerable<RawSampleDataStub> AsEnumerable()
        {
            var current = this;
            // A do-while, so the stub itself is always yielded even with no successor.
            do
            {
                yield return current;

                current = current.Next;

            } while (current != null);
        }
    }
}
