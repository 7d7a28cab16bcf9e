/*
 * Describes a block that shows a text label, either plain or markup, with its font size, weight
 * and alignment, the choices offered for weight and alignment, and XML methods to save and restore
 * these label settings.
 */
using DortaTor.Csa.Evaluation.Enumerations;
using System.Collections.Generic;
using System.Windows;
using System.Xml.Linq;

namespace DortaTor.Csa.Evaluation.Devices.Interfaces
{
    public interface ILabelBlock
    {
        string Label { get; set; }
        BlockProperty<string> LabelTextProperty { get; }
        bool IsMarkup { get; set; }
        float LabelFontSize { get; set; }
        FontWeightsEnum LabelFontWeight { get; set; }
        IEnumerable<FontWeightsEnum> LabelFontWeights { get; }
        TextAlignment LabelTextAlignment { get; set; }
        IEnumerable<TextAlignment> LabelTextAlignments { get; }
        void SerializeLabelInfo(XElement info);
        void DeserializeLabelInfo(XElement info);
        
    }
}
