/*
 * Declares the WCF contract, under the XML namespace "Jesd204Core", through which a client
 * configures and drives JESD204 transceiver cores, plus the serializable types it carries. Most
 * operations take a Jesd204XcvrType, so each call names which transceiver kind it targets. Clock
 * sync, data download, Rx sync sourcing, capture, auto PLL select and register access take no such
 * argument. Settings can be changed one field at a time through the Set/Get pairs, or all at once
 * through JESD204Params. Lanes and framers travel as small DataContract structs.
 */
using DortaTor.IXNEBEX.Interfaces;
using System;
using System.IO;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace IXNEBEXDownloader
{
    /// <summary>
    /// The Namespace value becomes the contract's XML namespace, and client proxies must use the
    /// same string or their messages will not match these operations.
    /// </summary>
    [ServiceContract(Namespace = "Jesd204Core")]
    public interface IJesd204CoreService
    {
        [OperationContract]
        void SetFramerCount(Jesd204XcvrType xcvrType, int numFramers);

        [OperationContract]
        int GetFramerCount(Jesd204XcvrType xcvrType);

        /// <summary>
        /// Returns framer structs in an array, so a caller can read sync state and enable flag for
        /// several framers in one round trip.
        /// </summary>
        [OperationContract]
        JESD204CoreFramer[] GetFramers(Jesd204XcvrType xcvrType);

        [OperationContract]
        void SetLaneCount(Jesd204XcvrType xcvrType, int numLanes);

        [OperationContract]
        int GetLaneCount(Jesd204XcvrType xcvrType);

        /// <summary>
        /// Lane settings can be read as a whole through GetLanes, or one at a time by laneNum
        /// through GetJESD204Lane.
        /// </summary>
        [OperationContract]
        JESD204CoreLane[] GetLanes(Jesd204XcvrType xcvrType);

        /// <summary>
        /// The lane struct is serialized into the request, so changing the caller's copy afterwards
        /// has no effect unless it is sent again.
        /// </summary>
        [OperationContract]
        void SetJESD204Lane(Jesd204XcvrType xcvrType, int laneNum, JESD204CoreLane l);

        [OperationContract]
        JESD204CoreLane GetJESD204Lane(Jesd204XcvrType xcvrType, int laneNum);

        [OperationContract]
        void Reset(Jesd204XcvrType xcvrType);

        [OperationContract]
        void SetDDRMemory(Jesd204XcvrType xcvrType, DDRMemorySelect memSelect);

        [OperationContract]
        DDRMemorySelect GetDDRMemory(Jesd204XcvrType xcvrType);

        [OperationContract]
        void SetSignalLAPort(Jesd204XcvrType xcvrType, string signalName, int pinLocation);

        [OperationContract]
        int GetSignalLAPort(Jesd204XcvrType xcvrType, string signalName);

        [OperationContract]
        void SetEnableSysRefSourcing(Jesd204XcvrType xcvrType, bool enable);

        [OperationContract]
        bool SyncClocks(bool force);

        [OperationContract]
        string GetStatus(Jesd204XcvrType xcvrType);

        [OperationContract]
        void SetEnable(Jesd204XcvrType xcvrType, bool enable);

        [OperationContract]
        bool GetEnable(Jesd204XcvrType xcvrType);

        [OperationContract]
        double GetLineRate(Jesd204XcvrType xcvrType);

        [OperationContract]
        JESD204Revision GetJESD204Revision(Jesd204XcvrType xcvrType);

        /// <summary>
        /// Each single-value Set/Get pair below touches one field that JESD204Params also carries,
        /// so a value can be changed alone or as part of SetJESD204Params.
        /// </summary>
        [OperationContract]
        void SetL(Jesd204XcvrType xcvrType, int val);

        [OperationContract]
        int GetL(Jesd204XcvrType xcvrType);

        [OperationContract]
        void SetF(Jesd204XcvrType xcvrType, int val);

        [OperationContract]
        int GetF(Jesd204XcvrType xcvrType);

        [OperationContract]
        void SetK(Jesd204XcvrType xcvrType, int val);

        [OperationContract]
        int GetK(Jesd204XcvrType xcvrType);

        [OperationContract]
        void SetN(Jesd204XcvrType xcvrType, int val);

        [OperationContract]
        int GetN(Jesd204XcvrType xcvrType);

        [OperationContract]
        void SetNp(Jesd204XcvrType xcvrType, int val);

        [OperationContract]
        int GetNp(Jesd204XcvrType xcvrType);

        [OperationContract]
        void SetM(Jesd204XcvrType xcvrType, int val);

        [OperationContract]
        int GetM(Jesd204XcvrType xcvrType);
        
        [OperationContract]
        void SetS(Jesd204XcvrType xcvrType, int val);

        [OperationContract]
        int GetS(Jesd204XcvrType xcvrType);

        [OperationContract]
        void SetHD(Jesd204XcvrType xcvrType, bool val);

        [OperationContract]
        bool GetHD(Jesd204XcvrType xcvrType);

        [OperationContract]
        void SetScrambling(Jesd204XcvrType xcvrType, bool val);

        [OperationContract]
        bool GetScrambling(Jesd204XcvrType xcvrType);

        [OperationContract]
        void SetCF(Jesd204XcvrType xcvrType, int val);

        [OperationContract]
        int GetCF(Jesd204XcvrType xcvrType);

        [OperationContract]
        void SetCS(Jesd204XcvrType xcvrType, int val);

        [OperationContract]
        int GetCS(Jesd204XcvrType xcvrType);

        /// <summary>
        /// Moves every field at once in one round trip instead of one per field. DId, BId and
        /// MFrames have no single-value setter in this contract, so they can only be sent this way.
        /// </summary>
        [OperationContract]
        JESD204Params GetJESD204Params(Jesd204XcvrType xcvrType);

        [OperationContract]
        void SetJESD204Params(Jesd204XcvrType xcvrType, JESD204Params p);

        /// <summary>
        /// This takes the SubclassMode enum, while JESD204Params.SubClass is a plain int.
        /// </summary>
        [OperationContract]
        void SetSubclass(Jesd204XcvrType xcvrType, SubclassMode subclass);

        [OperationContract]
        SubclassMode GetSubclass(Jesd204XcvrType xcvrType);
        /// <summary>
        /// A jagged array, so inner arrays may differ in length. The whole array goes into one
        /// message, so its size is limited by the binding's maximum message size.
        /// </summary>
        [OperationContract]
        void DownloadData(ushort[][] data);

        [OperationContract]
        bool GetEnableSysRefSourcing(Jesd204XcvrType xcvrType);

        [OperationContract]
        void SetEnableSyncSourcingRx(bool enable);

        [OperationContract]
        bool GetEnableSyncSourcingRx();

        [OperationContract]
        void SetupCapture(uint address, uint numSamples);

        [OperationContract]
        void StartCapture(CaptureMode captureMode);

        [OperationContract]
        void StopCapture();

        [OperationContract]
        CaptureState GetCaptureStatus();

        /// <summary>
        /// A Stream return must be the only body content of its reply in WCF. Delivering it
        /// unbuffered needs a binding configured for streamed transfer.
        /// </summary>
        [OperationContract]
        Stream CaptureStream(uint address, uint numSamples, uint msTimeout);

        [OperationContract]
        void SetAutoPllSelect(bool enable);

        [OperationContract]
        bool GetAutoPllSelect();

        [OperationContract]
        void ConfigureClocks(Jesd204XcvrType xcvrType, Jesd204PllType pllType, int refClockNum);

        [OperationContract]
        void ResetClocks();

        [OperationContract]
        SyncState GetSyncState(Jesd204XcvrType xcvrType, int framerNum);

        /// <summary>
        /// Raw 32-bit register access by address, outside the typed operations above. DumpRegs runs
        /// on the service side, so fileSpec is resolved on the machine hosting the service, not the
        /// client's.
        /// </summary>
        [OperationContract]
        uint ReadRegister(uint address);

        [OperationContract]
        void WriteRegister(uint address, uint val);

        [OperationContract]
        void DumpRegs(String fileSpec, uint baseAddr);
    }

    /// <summary>
    /// Only members marked DataMember are serialized. A property added without the attribute would
    /// arrive at its default value on the other side.
    /// </summary>
    [DataContract]
    public class JESD204Params
    {
        [DataMember]
        public int SubClass { get; set; }

        [DataMember]
        public int MFrames { get; set; }

        [DataMember]
        public int L { get; set; }

        [DataMember]
        public int F { get; set; }

        [DataMember]
        public int K { get; set; }

        [DataMember]
        public bool Scrambling { get; set; }

        [DataMember]
        public int N { get; set; }

        [DataMember]
        public int Np { get; set; }

        [DataMember]
        public int DId { get; set; }

        [DataMember]
        public int BId { get; set; }

        [DataMember]
        public int M { get; set; }

        [DataMember]
        public int CS { get; set; }

        [DataMember]
        public int S { get; set; }

        [DataMember]
        public bool HD { get; set; }

        [DataMember]
        public int CF { get; set; }
    }

    /// <summary>
    /// Public fields are serialized here, which the DataContract serializer accepts as well as
    /// properties. As a struct, a default instance has LogicalLane 0 and InvertPolarity false.
    /// </summary>
    [DataContract]
    public struct JESD204CoreLane
    {
        [DataMember]
        public int LogicalLane;

        [DataMember]
        public bool InvertPolarity;
    }

    /// <summary>
    /// Carries sync state together with the enable flag, so one snapshot holds both per framer.
    /// </summary>
    [DataContract]
    public struct JESD204CoreFramer
    {
        [DataMember]
        public SyncState SyncState { get; set; }

        [DataMember]
        public bool IsEnabled { get; set; }
    }
}
