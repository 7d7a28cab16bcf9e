/*
 * Wraps a JESD204 transmit core, taken from a controller device, as a bindable model of the
 * board's converter mode, link count, subclass and trigger settings. It also prepares sample data
 * for download. Mode parameters come from a table indexed by CurrentDacModeId. Property setters
 * run under lockObj, write the parameters to the core through SetHwDeviceForMode, and then refresh
 * DeviceStatusSnapShot. Input vectors are kept for display in DataVectorXs and converted into
 * chunker arrays, grouped per link, for DownloadRequest. InitEvalBoard must run before any member
 * that touches the core, because the core is only fetched there.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DortaTor.Vector.Common.DataVectorExtension;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.Vector.Common;
using DortaTor.Vector.Common.VectorChunker;
using System.Threading;

namespace DortaTor.IXNEBEX.EvalBoard.AD9172
{
    public class EvalBoardDeviceModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Display list rebuilt by SetDataVectors: one wrapper per input vector in real mode,
        /// condensed wrappers in complex mode.
        /// </summary>
        public BindingList<DataVectorX> DataVectorXs { get; } = new BindingList<DataVectorX>();

        private EvalBoardDeviceModes evalBoardDeviceModes;
        private IControllerDevice ixnebexDevice;
        private IJESD204Core jesd204Core;
        /// <summary>
        /// Last vectors given to SetDataVectors; the IsComplex and CurrentDacModeId setters feed
        /// them back in so the display follows the new arrangement.
        /// </summary>
        private IDataVector[] dataVectors;
        private int currentDacModeId;

        public event PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Guards every core access. C# lock is reentrant on the same thread, so setters can read
        /// DeviceStatus, which locks again, without deadlocking.
        /// </summary>
        private object lockObj = new object();

        /// <summary>
        /// Threshold for syncJiggle. With the value 2, a resync fires on the fourth consecutive
        /// call to CheckIfJiggleNeeded that sees sync not established (counts 0, 1 and 2 pass, 3
        /// exceeds).
        /// </summary>
        private uint maxSyncJiggle = 2;
        private uint syncJiggle;
        private List<SubclassTriggerOption> subclassTriggerOptions;


        /// <summary>
        /// Only stores references and builds the trigger options; the core is not fetched until
        /// InitEvalBoard.
        /// </summary>
        public EvalBoardDeviceModel(IControllerDevice ixnebexDevice, EvalBoardDeviceModes evalBoardDeviceModes, string evalBoardDisplayName)
        {
            this.ixnebexDevice = ixnebexDevice;
            this.evalBoardDeviceModes = evalBoardDeviceModes;
            EvalBoardDisplayName = evalBoardDisplayName;
            IsAutoPllEnabled = false;

            this.SetupSubclassTriggerOptions();
        }

        public bool IsDualLink
        {
            get { return CurrentDacModeParams.IsDualLink; }
            // When the current mode allows both link types, the flag is written to every such
            // mode, so the choice carries over to mode switches. For a mode fixed to one link
            // type, nothing is stored, and the hardware is reprogrammed with that mode's own
            // setting.
            set {
                lock (lockObj)
                {
                    if (CurrentDacModeParams.DualLinkSelections == SingleDualLink.BOTH)
                    {
                        var modesToChange = from t in evalBoardDeviceModes.GetAllModes() where t.DualLinkSelections == SingleDualLink.BOTH select t;
                        foreach (var m in modesToChange)
                        {
                            m.IsDualLink = value;
                        }
                    }
                    // Parsed as (FramerCount > 1) == value. For example, 2 framers with value true
                    // means the core already matches, so the hardware is left untouched and no
                    // snapshot is taken.
                    if (jesd204Core.Tx.FramerCount > 1 == value) { return; }

                    this.SetHwDeviceForMode(CurrentDacModeParams);
                    DeviceStatusSnapShot = DeviceStatus;
                } 
            }
        }

        public bool IsComplex {
            get { return CurrentDacModeParams.IsComplex; }
            // Stores the flag on the current mode, reprograms the core, and then re-applies the
            // kept vectors so the display switches between condensed and per-vector form.
            set {
                lock (lockObj)
                {
                    CurrentDacModeParams.IsComplex = value;
                    this.SetHwDeviceForMode(CurrentDacModeParams);
                    DeviceStatusSnapShot = DeviceStatus;
                    this.SetDataVectors(dataVectors, CurrentDacModeParams.IsComplex);
                }
            }
        }

        public int Subclass {
            get
            {
                return (int)this.jesd204Core.Tx.Subclass;
            }
            set
            {
                lock (lockObj)
                {
                    // The int is cast straight to SubclassMode, so callers must pass a value
                    // defined by that enum's numbering.
                    this.jesd204Core.Tx.Subclass = (SubclassMode)value;
                    DeviceStatusSnapShot = DeviceStatus;
                }
            }
        }
        public TriggerOutMode TriggerOutMode {
            get {
                return this.jesd204Core.Tx.TriggerOutMode;
            }
            set {
                lock (lockObj) {
                    this.jesd204Core.Tx.TriggerOutMode = value;
                    DeviceStatusSnapShot = DeviceStatus;
                }
            }
        }

        public TriggerInMode TriggerInMode {
            get {
                return this.jesd204Core.Tx.TriggerInMode;
            }
            set {
                lock (lockObj) {
                    this.jesd204Core.Tx.TriggerInMode = value;
                    DeviceStatusSnapShot = DeviceStatus;
                }
            }
        }

        public TriggerInPolarity TriggerInPolarity {
            get {
                return this.jesd204Core.Tx.TriggerInPolarity;
            }
            set {
                lock (lockObj) {
                    this.jesd204Core.Tx.TriggerInPolarity = value;
                    DeviceStatusSnapShot = DeviceStatus;
                }
            }
        }

        public TriggerInStatus TriggerInStatus {
            get {
                return this.jesd204Core.Tx.TriggerInStatus;
            }
        }

        public bool TriggerInIsTriggered {
            get {
                return this.jesd204Core.Tx.TriggerInIsTriggered;
            }
        }


        public bool IsDac0Enabled => true;

        /// <summary>
        /// DAC 1 counts as enabled only when the mode's CalcNumDacs, given its link, complex and M
        /// settings, yields more than one converter.
        /// </summary>
        public bool IsDac1Enabled => CurrentDacModeParams.CalcNumDacs(CurrentDacModeParams.IsDualLink, CurrentDacModeParams.IsComplex, CurrentDacModeParams.M) > 1 ;

        public int CurrentDacModeId {
            get {
                return this.currentDacModeId;
            }
            // The id is stored first so that CurrentDacModeParams already resolves to the new mode
            // when the core is reprogrammed and the vectors are re-applied.
            set {
                lock (lockObj)
                {
                    this.currentDacModeId = value;
                    this.SetHwDeviceForMode(CurrentDacModeParams);
                    DeviceStatusSnapShot = DeviceStatus;
                    this.SetDataVectors(dataVectors, CurrentDacModeParams.IsComplex);
                }
            }
        }

        public EvalBoardJesd204ModeParams CurrentDacModeParams {
            // Every mode-dependent property reads through this lookup, so it always reflects the
            // table entry for the current id.
            get { return this.evalBoardDeviceModes.ModeMap[this.CurrentDacModeId]; }
        }

        public string CurrentDacModeParamsDescription => CurrentDacModeParams.Description;

        public int CurrentNumActiveChansPerLink {
            get
            {
                return CurrentDacModeParams.IsComplex ? CurrentDacModeParams.M / 2 : 1;
            }
        }

        public string SyncStatus {
            get {
                lock (lockObj)
                {
                    return jesd204Core.Tx.GetStatus();
                }
            }
        }

        public string SerialLineRateText
        {
            get
            {
                lock (lockObj)
                {
                    // Converts bits per second to Gbps with two decimals, for example 12.5e9
                    // becomes "12.50 Gbps"; the N2 format follows the current culture's
                    // separators.
                    var lineRateGHz = jesd204Core.Tx.LineRate / 1e9;
                    return lineRateGHz.ToString("N2") + " Gbps";
                }
            }
        }

        public SyncState SyncState0 {
            get
            {
                lock (lockObj)
                {
                    return jesd204Core.Tx.Framers[0].SyncState;
                }
            }
        }
        public SyncState SyncState1 {
            get
            {
                lock (lockObj)
                {
                    // A single-framer configuration has no second link to report, so Unknown is
                    // returned.
                    if (jesd204Core.Tx.FramerCount > 1) return jesd204Core.Tx.Framers[1].SyncState;
                }
                return SyncState.Unknown;
            }
        }
        public DeviceStatusViewModel DeviceStatus {
            // Builds a new view model from live core reads on every access; DeviceStatusSnapShot
            // keeps the last one for callers that must not query the hardware.
            get {
                lock (lockObj)
                {
                    var devStatus = new DeviceStatusViewModel
                    {
                        CurrentDacParmas = this.GetAllModesAvail(),
                        CurrentDacModeId = this.currentDacModeId,
                        NumActiveChansPerLink = this.CurrentNumActiveChansPerLink,
                        IsDac0Enabled = this.IsDac0Enabled,
                        IsDac1Enabled = this.IsDac1Enabled,
                        IsDualLink = CurrentDacModeParams.IsDualLink,
                        IsDualLinkSelectable = (CurrentDacModeParams.DualLinkSelections == SingleDualLink.BOTH),
                        IsComplexRealSelectable = CurrentDacModeParams.CalcComplexRealVM(CurrentDacModeParams.IsDualLink, CurrentDacModeParams.IsComplex).Enable,
                        IsComplex = (CurrentDacModeParams.CalcComplexRealVM(CurrentDacModeParams.IsDualLink, CurrentDacModeParams.IsComplex).RCSelect == ComplexReal.COMPLEX),
                        JESD204Params = GetJESD204ParamStatus(0),
                        Subclass = Subclass,
                        TriggerOutMode = TriggerOutMode,
                        TriggerInMode = TriggerInMode,
                        TriggerInStatus = TriggerInStatus,
                        TriggerInPolarity = TriggerInPolarity,
                        TriggerInIsTriggered = TriggerInIsTriggered
                    };
                    // Enforces that the mode's dual-link flag and the core's framer count agree; a
                    // mismatch aborts the status read with an exception.
                    if (devStatus.IsDualLink != jesd204Core.Tx.FramerCount > 1) throw new Exception("dual link status mismatch!");
                    devStatus.SyncState0 = SyncState0;
                    // The second sync line is read only in dual-link mode; otherwise it is
                    // reported as Unknown.
                    devStatus.SyncState1 = (devStatus.IsDualLink) ? SyncState1 : SyncState.Unknown;
                    return devStatus;
                }
            }
        }

        /// <summary>
        /// Null until the first setter or download refreshes it; InitEvalBoard fills it through its
        /// CurrentDacModeId assignment.
        /// </summary>
        public DeviceStatusViewModel DeviceStatusSnapShot { get; private set; }


        public bool IsAutoPllEnabled { get; set; }
        public string EvalBoardDisplayName { get; private set; }

        internal SubclassTriggerOption SubclassTrigger
        {
            get
            {
                int currentMode = this.Subclass;
                TriggerInMode currentTrigInMode = this.TriggerInMode;
                TriggerInPolarity currentTrigInPolarity = this.TriggerInPolarity;
                // Matches on subclass, trigger-in mode and polarity together. The subclass
                // comparison uses the numeric values of two different enums, so it matches only
                // where their numbering agrees.
                var result = subclassTriggerOptions.FirstOrDefault(t => ((int)t.Mode == currentMode) && (t.TrigMode == currentTrigInMode) && (t.TrigPolarity == currentTrigInPolarity));
                // With no match, the first option (Subclass 0, continuous) is reported, so the
                // getter never returns null.
                return (result == null) ? subclassTriggerOptions.First() : result;
            }
            set
            {
                lock (lockObj)
                {
                    // All three core fields are written inside one lock, and only then is the
                    // snapshot taken, so the snapshot sees the complete combination.
                    this.jesd204Core.Tx.Subclass = (SubclassMode)value.Mode;
                    this.jesd204Core.Tx.TriggerInMode = value.TrigMode;
                    this.jesd204Core.Tx.TriggerInPolarity = value.TrigPolarity;
                    DeviceStatusSnapShot = DeviceStatus;
                }
            }
        }
        internal IEnumerable<SubclassTriggerOption> SubclassTriggerOptions => subclassTriggerOptions.AsReadOnly();




        public void InitEvalBoard()
        {
            // The core must be fetched before the CurrentDacModeId assignment below, because that
            // setter programs it.
            jesd204Core = ixnebexDevice.ConverterInterface as IJESD204Core;
            if (jesd204Core == null) { throw new NotSupportedException("JESD Converter Interface is not supported by the controller board"); }
            
            CurrentDacModeId = 0;

            // Assigns lane numbers 0 to 7 in order and inverts polarity on lanes 4 to 7 only; the
            // core must expose at least eight lanes.
            jesd204Core.Tx.Lanes[0].LaneNumber = 0;
            jesd204Core.Tx.Lanes[1].LaneNumber = 1;
            jesd204Core.Tx.Lanes[2].LaneNumber = 2;
            jesd204Core.Tx.Lanes[3].LaneNumber = 3;
            jesd204Core.Tx.Lanes[4].LaneNumber = 4;
            jesd204Core.Tx.Lanes[5].LaneNumber = 5;
            jesd204Core.Tx.Lanes[6].LaneNumber = 6;
            jesd204Core.Tx.Lanes[7].LaneNumber = 7;
            jesd204Core.Tx.Lanes[0].IsInverted = false;
            jesd204Core.Tx.Lanes[1].IsInverted = false;
            jesd204Core.Tx.Lanes[2].IsInverted = false;
            jesd204Core.Tx.Lanes[3].IsInverted = false;
            jesd204Core.Tx.Lanes[4].IsInverted = true;
            jesd204Core.Tx.Lanes[5].IsInverted = true;
            jesd204Core.Tx.Lanes[6].IsInverted = true;
            jesd204Core.Tx.Lanes[7].IsInverted = true;

            // These setters each refresh the snapshot, so after init it reflects subclass 0,
            // periodic trigger-out and low trigger-in polarity.
            Subclass = 0;
            TriggerOutMode = TriggerOutMode.Periodic;
            TriggerInPolarity = TriggerInPolarity.Low;

            jesd204Core.Tx.EnableSysRefSourcing = false;
            // Routes SYNC0, SYNC1 and SYSREF to port indexes 1, 2 and 0 on the core.
            jesd204Core.Tx.SetSignalLAPort("SYNC0", 1);
            jesd204Core.Tx.SetSignalLAPort("SYNC1", 2);
            jesd204Core.Tx.SetSignalLAPort("SYSREF", 0);
        }

        /// <summary>
        /// Returns the longest Count() among the vectors, or 0 for an empty array.
        /// </summary>
        public int GetMaxVectorLength(IDataVector[] dataVectors)
        {
            var max = 0;
            foreach (var dataVector in dataVectors)
            {
                var length = dataVector.Count();
                if (length > max) max = length;
            }
            return max;
        }

        public bool DataVectorListNeedsRefresh(IDataVector[] newDataVectors)
        {
            // Returns true for every input, so callers refresh on each call.
            return true;
        }

        public void SetDataVectors(IDataVector[] dataVectors, bool isComplex)
        {
            this.dataVectors = dataVectors;

            if (isComplex)
            {
                SetDataVectorsComplexMode(dataVectors);
            }
            else
            {
                SetDataVectorsRealMode(dataVectors);
            }

            // ResetBindings raises one list-reset notification, so bound views redraw once instead
            // of once per Clear and Add.
            DataVectorXs.ResetBindings();
        }

        public void PlayRequest()
        {
            lock (lockObj)
            {
                jesd204Core.StartPlayback();
            }
        }

        public void StopRequest()
        {
            lock (lockObj)
            {
                jesd204Core.StopPlayback();
            }
        }

        /// <summary>
        /// Leaves the transmitter enabled whatever its prior state, unlike CheckIfJiggleNeeded,
        /// which restores it.
        /// </summary>
        public void SyncRequest() {
            lock (lockObj) {
                jesd204Core.Tx.SyncClocks(true);
                jesd204Core.Tx.Enable = false;
                jesd204Core.Tx.Enable = true;
            }
        }

        /// <summary>
        /// Expects the list from GetDataToDownloadInChunks: two arrays in dual-link mode, one per
        /// framer, and at least one otherwise. The numeric arguments are passed to the core
        /// unchanged.
        /// </summary>
        public void DownloadRequest(List<IVectorChunker[]> list, BackgroundWorker worker)
        {
            lock (lockObj)
            {
                try {

                    if (IsDualLink)
                    {
                        jesd204Core.Tx.DownloadVector(list[0], list[1], worker, 33, (double)32f / (double)48f, 0);
                    }
                    else
                    {
                        jesd204Core.Tx.DownloadVector(list[0], worker, 33, (double)32f / (double)48f, 0);
                    }
                }

                catch
                {
                    throw;
                }
                finally
                {
                    DeviceStatusSnapShot = DeviceStatus;
                }
            }
        }

        public List<IVectorChunker[]> GetDataToDownloadInChunks(IDataVector[] vectorsDac0, IDataVector[] vectorsDac1)
        {
            var list = new List<IVectorChunker[]>();
            if (CurrentDacModeParams.IsComplex)
            {
                var numDataPoints = CurrentDacModeParams.M / 2;
                var dataArray = CreateDataArrayComplexChunker(vectorsDac0.ToList().Take(numDataPoints).ToArray());
                list.Add(dataArray);

                if (IsDac1Enabled)
                {
                    var dataArray2 = CreateDataArrayComplexChunker(vectorsDac1.ToList().Take(numDataPoints).ToArray());
                    list.Add(dataArray2);
                }
            }
            else
            {
                // Real mode uses only the first vector of each DAC array. vectorsDac1 is not
                // touched unless DAC 1 is enabled.
                var dataVectors = CreateDataArrayRealChunker(vectorsDac0[0]);
                if (IsDac1Enabled)
                {
                    var dataVectors2 = CreateDataArrayRealChunker(vectorsDac1[0]);
                    // Dual link gives each DAC its own array, so DownloadRequest can pass them as
                    // separate links. Single link packs both chunkers into one array.
                    if (IsDualLink)
                    {
                        list.Add(new IVectorChunker[] { dataVectors });
                        list.Add(new IVectorChunker[] { dataVectors2 });
                    }
                    
                    else list.Add(new IVectorChunker[] { dataVectors, dataVectors2 });
                }
                else
                {
                    list.Add(new IVectorChunker[] { dataVectors});                    
                }                
            }
            return list;
        }

        /// <summary>
        /// Not locked as a whole; each SyncState read takes the lock on its own. Does nothing
        /// unless IsAutoPllEnabled is set.
        /// </summary>
        public void CheckIfJiggleNeeded() {
            if (IsAutoPllEnabled) {
                if (IsDualLink && SyncState0 == SyncState.High && SyncState1 == SyncState.High ||
                    !IsDualLink && SyncState0 == SyncState.High) {
                    // Setting the counter far above the threshold makes the first low reading
                    // after a good period trigger a resync at once, since 1002 > 2.
                    syncJiggle = maxSyncJiggle + 1000;
                } else {
                    // Post-increment compares the old value before counting up: 0, 1 and 2 pass,
                    // and 3 triggers the resync and resets the count.
                    if (syncJiggle++ > maxSyncJiggle) {
                        // Saves the enable state, disables the transmitter around
                        // SyncClocks(true), restores the state, waits 100 ms, and then calls
                        // SyncClocks(false).
                        bool enabled = jesd204Core.Tx.Enable;
                        jesd204Core.Tx.Enable = false;
                        jesd204Core.Tx.SyncClocks(true);
                        jesd204Core.Tx.Enable = enabled;
                        syncJiggle = 0;
                        Thread.Sleep(100);
                        jesd204Core.Tx.SyncClocks(false);
                    }
                }
            }
        }

        #region STATIC CONVERSION METHODS
        internal static ushort[][] CreateDataArrayComplex(IDataVector[] dataVectorXs)
        {
            var dataArray = new ushort[dataVectorXs.Length * 2][];
            int dacIndex = 0;
            foreach (var dv in dataVectorXs)
            {
                if (dv is NullVector)
                {
                    dataArray[dacIndex] = new ushort[0];
                    dacIndex++;
                    dataArray[dacIndex] = new ushort[0];
                    dacIndex++;
                    continue;
                }

                var dvx = (DataVectorX)dv;
                if (dvx.IsDataFromFile())
                {
                    var data = dvx.DataVectors[0].Data;
                    var halfLength = data.Length / 2;
                    dataArray[dacIndex] = new ushort[halfLength];
                    for (int i = 0; i < halfLength; i++)
                    {
                        dataArray[dacIndex][i] = (ushort)(data[i]);
                    }
                    dacIndex++;
                    dataArray[dacIndex] = new ushort[halfLength];
                    for (int i = 0; i < halfLength; i++)
                    {
                        dataArray[dacIndex][i] = (ushort)(data[(halfLength) + i]);
                    }
                    dacIndex++;
                    continue;
                }

                var d0 = dvx.DataVectors[0].Data;
                dataArray[dacIndex] = new ushort[d0.Length];
                for (int i = 0; i < d0.Length; i++)
                {
                    // Math.Round defaults to round-half-to-even, so 2.5 becomes 2 and 3.5 becomes
                    // 4 before the cast.
                    dataArray[dacIndex][i] = (ushort)(Math.Round(d0[i]));
                }
                dacIndex++;
                if (dvx.IsComplex)
                {
                    var d1 = dvx.DataVectors[1].Data;
                    dataArray[dacIndex] = new ushort[d1.Length];
                    for (int i = 0; i < d1.Length; i++)
                    {
                        dataArray[dacIndex][i] = (ushort)(Math.Round(d1[i]));
                    }
                }
                else
                {
                    dataArray[dacIndex] = dataArray[dacIndex - 1];
                }
                dacIndex++;
            }
            return dataArray;
        }

        /// <summary>
        /// Uses only the first data component. A null vector gives an empty array, and values are
        /// rounded the same way as in CreateDataArrayComplex.
        /// </summary>
        internal static ushort[] CreateDataArrayReal(IDataVector dv)
        {
            ushort[] dataArray;

            if (dv is NullVector)
            {
                dataArray = new ushort[0];
            }
            else
            {
                var data = ((DataVectorX)dv).DataVectors[0].Data;
                dataArray = new ushort[data.Length];
                for (int i = 0; i < data.Length; i++)
                {
                    dataArray[i] = (ushort)(Math.Round(data[i]));
                }
            }
            return dataArray;
        }

        /// <summary>
        /// Chunker form of CreateDataArrayComplex with the same two-slots-per-input layout. Null
        /// vectors get DataChunker(0d, 1) placeholders that carry the vector's resolution.
        /// </summary>
        internal static IVectorChunker[] CreateDataArrayComplexChunker(IDataVector[] dataVectorXs)
        {
            var dataArray = new IVectorChunker[dataVectorXs.Length * 2];
            int dacIndex = 0;
            foreach (var dv in dataVectorXs)
            {
                if (dv is NullVector)
                {
                    dataArray[dacIndex] = new DataChunker(0d, 1)
                    {
                        SampleResolution = dv.Resolution
                    };
                    dacIndex++;
                    dataArray[dacIndex] = new DataChunker(0d, 1)
                    {
                        SampleResolution = dv.Resolution
                    };
                    dacIndex++;
                    continue;
                }

                var dvx = (DataVectorX)dv;
                if (dvx.IsDataFromFile())
                {
                    // Two chunkers read the same file; the second starts at halfLength, mirroring
                    // the I/Q split in CreateDataArrayComplex.
                    var halfLength = dv.Count() / 2;
                    dataArray[dacIndex] = new FileChunker(dvx.FilePath, 0, halfLength)
                    {
                        SampleResolution = dvx.Resolution
                    };
                    dacIndex++;
                    dataArray[dacIndex] = new FileChunker(dvx.FilePath, halfLength, halfLength)
                    {
                        SampleResolution = dvx.Resolution
                    };
                    dacIndex++;
                    continue;
                }

                dataArray[dacIndex] = new DataChunker(dvx.DataVectors[0].Data)
                {
                    SampleResolution = dvx.DataVectors[0].Resolution
                };
                dacIndex++;
                if (dvx.IsComplex)
                {
                    dataArray[dacIndex] = new DataChunker(dvx.DataVectors[1].Data)
                    {
                        SampleResolution = dvx.DataVectors[1].Resolution
                    };
                }
                else
                {
                    // Unlike the array version, a real vector's Q slot gets a separate chunker
                    // over the same data rather than a shared object.
                    dataArray[dacIndex] = new DataChunker(dvx.DataVectors[0].Data)
                    {
                        SampleResolution = dvx.DataVectors[0].Resolution
                    };
                }
                dacIndex++;
            }
            return dataArray;
        }

        internal static IVectorChunker CreateDataArrayRealChunker(IDataVector dv)
        {
            IVectorChunker dataVector;

            if (dv is NullVector)
            {
                // A null vector yields a DataChunker(0d, 1) with SampleResolution left unset,
                // unlike the complex placeholders.
                dataVector = new DataChunker(0d, 1);
            }
            else
            {
                var dvx = (DataVectorX)dv;
                if (dvx.IsDataFromFile())
                {
                    // File-backed vectors are read through a chunker over the whole file rather
                    // than loaded from DataVectors.
                    dataVector = new FileChunker(dvx.FilePath)
                    {
                        SampleResolution = dvx.Resolution
                    };
                }
                else
                {
                    dataVector = new DataChunker(dvx.DataVectors[0].Data)
                    {
                        SampleResolution = dvx.Resolution
                    };
                }
            }
            return dataVector;
        }
        #endregion

        #region HW SPECIFIC METHODS
        private void SetHwDeviceForMode(EvalBoardJesd204ModeParams evalBoardJesd204ModeParams)
        {
            // Writes the frame parameters from the passed mode, while FramerCount below reads
            // CurrentDacModeParams; every caller passes CurrentDacModeParams, so both come from
            // the same mode.
            jesd204Core.Tx.M = evalBoardJesd204ModeParams.M;
            jesd204Core.Tx.L = evalBoardJesd204ModeParams.L;
            jesd204Core.Tx.S = evalBoardJesd204ModeParams.S;
            jesd204Core.Tx.F = evalBoardJesd204ModeParams.F;
            jesd204Core.Tx.K = evalBoardJesd204ModeParams.K;
            jesd204Core.Tx.HD = evalBoardJesd204ModeParams.HD;
            jesd204Core.Tx.N = evalBoardJesd204ModeParams.N;
            jesd204Core.Tx.Np = evalBoardJesd204ModeParams.Np;


            // The enable state read before the framer-count change is written back afterward, so a
            // running transmitter stays enabled.
            var enabled = jesd204Core.Tx.Enable;
            jesd204Core.Tx.FramerCount = CurrentDacModeParams.IsDualLink ? 2 : 1;
            jesd204Core.Tx.Enable = enabled;
        }
                
        #endregion

        #region "Helper Methods"

        private string GetJESD204ParamStatus(int link)
        {
            lock (lockObj) { 
                // The left operand is already a string, so each + appends digits instead of
                // adding. M=4, L=8, S=1, F=1 gives "MLSF:4811", with no separators between values.
                return "MLSF:" + jesd204Core.Tx.M + jesd204Core.Tx.L + jesd204Core.Tx.S +
                    jesd204Core.Tx.F + "  K:" + jesd204Core.Tx.K + "  N:" +
                    jesd204Core.Tx.N + "  Np:" + jesd204Core.Tx.Np +  "  HD:" + (jesd204Core.Tx.HD ? "T" : "F")
                    + "  Scram:" + (jesd204Core.Tx.Scrambling ? "T" : "F")+
                    "  " + jesd204Core.Tx.Subclass + "  " + (jesd204Core.Tx.EnableSysRefSourcing ? "SRS" : ""); }
        }

        private List<EvalBoardJesd204ModeParams> GetAllModesAvail()
        {
            return evalBoardDeviceModes.GetAllModes();
        }

        /// <summary>
        /// The condenser decides how the input vectors are merged into wrappers, so the display
        /// count may differ from the input count.
        /// </summary>
        private void SetDataVectorsComplexMode(IDataVector[] dataVectors)
        {
            DataVectorXs.Clear();
            var condenser = new DataVectorCondenser();
            var list = condenser.Condense(dataVectors);
            foreach (var dvx in list)
            {
                DataVectorXs.Add(dvx);
            }
        }

        private void SetDataVectorsRealMode(IDataVector[] dataVectors)
        {
            DataVectorXs.Clear();
            foreach (var dv in dataVectors)
            {
                DataVectorXs.Add(new DataVectorX(dv));
            }
        }

        private void SetupSubclassTriggerOptions()
        {
            // The two continuous options are always present and leave TrigPolarity at its default.
            // SubclassTrigger falls back to the first of them when nothing matches.
            subclassTriggerOptions = new List<SubclassTriggerOption>
            {
                new SubclassTriggerOption { Mode = SubclassOption.Subclass0, TrigMode = TriggerInMode.Continuous, Description = "Subclass 0" },
                new SubclassTriggerOption { Mode = SubclassOption.Subclass1, TrigMode = TriggerInMode.Continuous, Description = "Subclass 1" },
            };

            // One-shot, high-polarity options are offered only when the controller's friendly name
            // equals this exact string.
            if (ixnebexDevice.FriendlyName == "ADS7-V2")
            {
                subclassTriggerOptions.Add(
                    new SubclassTriggerOption { Mode = SubclassOption.Subclass0, TrigMode = TriggerInMode.OneShot, TrigPolarity = TriggerInPolarity.High, Description = "Subclass 0 (Trg-Hi)" });
                subclassTriggerOptions.Add(
                    new SubclassTriggerOption { Mode = SubclassOption.Subclass1, TrigMode = TriggerInMode.OneShot, TrigPolarity = TriggerInPolarity.High, Description = "Subclass 1 (Trg-Hi)" });
            }
        }

        #endregion
    }
}
