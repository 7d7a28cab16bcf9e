/*
 * Describes one evaluation board for XML reading and for lookup: its identity, display text,
 * compatibility, virtual subsystem and usage flags. Name and Description each keep the value read
 * from XML next to a separate hardware-reported value, which lives in explicit
 * IHardwareReportedInfo properties. The public getters choose between the two using
 * PreferReportedInfo. Equality and hashing use ComponentId alone, and Clone returns a shallow
 * copy.
 */
using System;
using System.Xml.Serialization;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Interfaces;

namespace DortaTor.Csa.Evaluation.Boards
{
    [XmlType(TypeName = "BoardInfo", Namespace = "DortaTor/Csa/Evaluation/Boards/BoardRepository.xsd")]
    public class BoardInfo : IComponentInfo, IHardwareReportedInfo, ICloneable, IHardwareInfo
    {
        /// <summary>
        /// Property with naming convention to be used for id in serialized object.
        /// </summary>
        [XmlAttribute(DataType = "ID")]
        public string ComponentId { get; set; }

        [XmlElement(IsNullable = true)]
        public string HardwareId { get; set; }

        [XmlIgnore]
        string IHardwareReportedInfo.Name { get; set; }

        string name;

        [XmlAttribute]
        public string Name
        {
            get
            {
                // Example: with PreferReportedInfo false and name "Unknown Board", that string is
                // returned; if name is blank or whitespace, the reported Name is returned even
                // when it is null.
                if (PreferReportedInfo || string.IsNullOrWhiteSpace(name))
                    return ((IHardwareReportedInfo)this).Name;
                return name; 
            }
            set { name = value; }
        }

        [XmlIgnore]
        string IHardwareReportedInfo.HardwareId { get; set; }

        [XmlIgnore]
        string IHardwareReportedInfo.Description { get; set; }

        string description;

        [XmlElement(IsNullable = true)]
        public string Description
        {
            get
            {
                if (PreferReportedInfo || string.IsNullOrWhiteSpace(description))
                    return ((IHardwareReportedInfo)this).Description;
                return description;
            }
            set { description = value; }
        } 

        [XmlAttribute]
        public string Compatibility { get; set; }

        [XmlAttribute]
        public string VirtualSubsystem { get; set; }

        [XmlAttribute]
        public bool IsVirtualSubsystemDebugOnly { get; set; }

        [XmlAttribute]
        public bool HasModel { get; set; }

        [XmlAttribute]
        public bool PreferReportedInfo { get; set; }

        /// <summary>
        /// Not serialized; BoardLoader.Load builds a board only while this is true.
        /// </summary>
        [XmlIgnore]
        public bool IsInstalled { get; set; }

        // Default to unspecified
        [XmlAttribute]
        public HardwareUsage Usage { get; set; }

        public BoardInfo()
        {
            IsInstalled = false;
            Name = "Unknown Board";
            // An empty Description makes its getter fall back to the reported Description, which
            // is null until something sets it.
            Description = string.Empty;
            ComponentId = "unknown";
            HardwareId = "unknown";
            Usage = HardwareUsage.Unspecified;
            Compatibility = string.Empty;
            VirtualSubsystem = string.Empty;
            IsVirtualSubsystemDebugOnly = false;
            PreferReportedInfo = false;
        }

        /// <summary>
        /// Every read of Empty returns this single instance, built by the default constructor.
        /// </summary>
        static IComponentInfo emptyBoardInfo = new BoardInfo();

        public static IComponentInfo Empty
        {
            get { return emptyBoardInfo; }
        }

        public BoardInfo Clone()
        {
            // Shallow copy: every field, including the reported values, is carried over as it is.
            return (BoardInfo)this.MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public override bool Equals(object obj)
        {
            var boardInfo = obj as BoardInfo;
            if (boardInfo == null)
                return false;
            // Only ComponentId counts, compared ordinally, so two entries with different names but
            // the same id are equal.
            return this.ComponentId.EqualsOrdinal(boardInfo.ComponentId);
        }

        public override int GetHashCode()
        {
            // Hashes only ComponentId, so instances equal by ComponentId hash the same.
            return this.ComponentId.GetHashCode();
        }
    }
}
