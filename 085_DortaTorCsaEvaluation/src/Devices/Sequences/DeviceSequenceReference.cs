using System;
using System.Xml.Serialization;

namespace DortaTor.Csa.Evaluation.Devices.Sequences
{
    /// <summary>
    /// A &lt;Sequence&gt; element of a chip or board XML: the standard role of the sequence and the transaction
    /// (extension id) that does it, e.g. &lt;Sequence Id="Reset" Name="Chip.AD9528.SpiSoftReset" /&gt;.
    /// </summary>
    [Serializable]
    public class DeviceSequenceReference
    {
        [XmlAttribute("Id")]
        public DeviceSequenceId Id { get; set; } = DeviceSequenceId.Custom;

        [XmlAttribute("Name")]
        public string Name { get; set; }
    }
}
