/*
 * XmlSerializer deserializes the BoardRepository root element in this namespace into this object.
 * It fills ConnectorInfoCollection and Boards, and maps each Boards item by its element name to
 * BoardLoader, ControllerBoardLoader or UnknownBoard. SetupComponents then gives the connector
 * collection to each deserialized board.
 */
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace DortaTor.Csa.Evaluation.Boards
{
    /// <summary>
    ///  Root element of the board XML file
    /// </summary>
    [XmlRoot(ElementName = "BoardRepository", Namespace = "DortaTor/Csa/Evaluation/Boards/BoardRepository.xsd", IsNullable = false)]
    public class BoardRepositorySerializable
    {
        private ConnectorInfo[] connectorInfoCollectionField;

        private BoardLoader[] boardsField;

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create the root object.
        /// </summary>
        public BoardRepositorySerializable()
        {
        }

        /// <summary>
        /// Gets or sets connector collection.
        /// </summary>
        [XmlArrayItem("ConnectorInfo", IsNullable = false)]
        public ConnectorInfo[] ConnectorInfoCollection
        {
            get
            {
                return this.connectorInfoCollectionField;
            }

            set
            {
                this.connectorInfoCollectionField = value;
            }
        }

        /// <summary>
        ///  Gets or sets list of boards
        /// </summary>
        [XmlArray]
        [XmlArrayItem("Board", typeof(BoardLoader))]
        [XmlArrayItem("ControllerBoard", typeof(ControllerBoardLoader))]
        [XmlArrayItem("BoardExtension", typeof(UnknownBoard))]
        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "Reflects XML structure.")]
        public BoardLoader[] Boards
        {
            get
            {
                return this.boardsField;
            }

            set
            {
                this.boardsField = value;
            }
        }

        /// <summary>
        /// Expects Boards to be filled, as after deserialization. Every board receives the same
        /// connector array.
        /// </summary>
        internal void SetupComponents()
        {
            foreach (var b in this.boardsField)
            {
                b.SetupConnectorInfo(this.ConnectorInfoCollection);
            }
        }
    }
}
