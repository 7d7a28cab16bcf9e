/*
 * Describes a chip component by id, name and description, filled either through the three-argument
 * constructor or by the XML serializer through the parameterless constructor and public setters;
 * the component always reports itself as installed.
 */
using System;
using System.Xml.Serialization;

namespace DortaTor.Csa.Evaluation.Chips.Standard
{
	[XmlType(Namespace = "DortaTor/Csa/Evaluation/Chips/Standard/StandardMemoryChip.xsd")]
    public class StandardChipInfo : IComponentInfo
    {
        /// <summary>
        /// Fields start as empty strings, so a default-constructed instance returns empty text
        /// rather than null until a value is set.
        /// </summary>
        private string componentId = String.Empty;
        private string name = String.Empty;
        private string description = string.Empty;

        /// <summary>
        /// Values are stored as given, with no checks, so a null argument is kept as null.
        /// </summary>
        public StandardChipInfo( string componentId, string name, string description)
        {
            this.componentId = componentId;
            this.name = name;
            this.description = description;
        }

        /// <summary>
        /// Default constructor for XML Serialization.
        /// </summary>
        public StandardChipInfo()
		{

		}

		/// <inheritdoc/>
        [XmlAttribute(DataType="ID")]
		public string ComponentId
        {
			get 
			{
				return this.componentId;
			}
			set
			{
				this.componentId = value;
			}
        }

		/// <inheritdoc/>
		public string Name
        {
			get 
			{
				return this.name;
			}
			set
			{
				this.name = value;
			}
        }


		/// <inheritdoc/>
		public string Description
        {
			get 
			{
				return this.description;
			}
			set
			{
				this.description = value;
			}
        }

        /// <inheritdoc/>
		public bool IsInstalled
        {
            get
            {
                // Always true; nothing here checks any hardware.
                return true;
            }
        }
	}
}
