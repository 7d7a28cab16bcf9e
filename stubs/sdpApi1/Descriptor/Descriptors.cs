// Plain stand-in for the descriptor types of the SDP API (sdpApi1.Descriptor): a controller's
// system description (its daughter boards and their EEPROMs) and one SDP board EEPROM
// descriptor. Reading the description needs the board: without one Refresh throws SdpApiErrEx.
// The stand-in's unit carries the one daughter board that the setting SDPAPI1_STANDIN_DAUGHTER
// (environment) names, as "NAME CONNECTOR" (CONNECTOR: an SdpConnector such as FMC1), read as from its
// EEPROM when the description is made or refreshed; without the setting the lists stay empty.
using System;
using System.Collections.Generic;

using sdpApi1.Enum;

namespace sdpApi1.Descriptor
{
    public class SystemDesc
    {
        private readonly List<DaughterBoardDesc> daughterBoards = new List<DaughterBoardDesc>();

        private readonly List<SdpEepromDesc> eepromDescriptors = new List<SdpEepromDesc>();

        private readonly StandInUnit unit;

        public SystemDesc()
        {
        }

        internal SystemDesc(StandInUnit unit)
        {
            this.unit = unit;
            Refresh();
        }

        public IEnumerable<DaughterBoardDesc> DaughterBoards
        {
            get { return daughterBoards; }
        }

        public IEnumerable<SdpEepromDesc> EepromDescriptors
        {
            get { return eepromDescriptors; }
        }

        /// <summary>
        /// Reads the daughter-board EEPROMs again.
        /// </summary>
        public void Refresh()
        {
            if (unit == null)
            {
                throw SdpBase.NotConnected();
            }

            daughterBoards.Clear();
            string[] parts = (Environment.GetEnvironmentVariable("SDPAPI1_STANDIN_DAUGHTER") ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length > 0)
            {
                daughterBoards.Add(new DaughterBoardDesc { Name = parts[0], ConnectorPath = (SdpConnector)System.Enum.Parse(typeof(SdpConnector), parts[1], true) });
            }
        }
    }

    /// <summary>
    /// A daughter board found on one connector, with the contents read from its EEPROM.
    /// </summary>
    public class DaughterBoardDesc
    {
        public string Name { get; protected internal set; }

        public SdpConnector ConnectorPath { get; protected internal set; }

        public object EepromContents { get; protected set; }
    }

    /// <summary>
    /// The identity an SDP daughter board keeps in its EEPROM.
    /// </summary>
    public class SdpEepromDesc
    {
        public int SlaveAddress { get; set; }

        public int FormatRevision { get; set; }

        public int Length { get; set; }

        public string HardwareID { get; private set; }

        public string Name { get; private set; }

        public string Description { get; private set; }

        /// <summary>
        /// Parses the EEPROM bytes after the header. The stand-in knows no field layout, so
        /// HardwareID, Name and Description stay null: callers treat such a board as one with an
        /// unreadable EEPROM.
        /// </summary>
        public void ParseDes(byte[] bytes)
        {
        }
    }
}
