/*
 * Contract exposing the Type used as the editor for properties.
 */
using System;

namespace DortaTor.Csa.Evaluation.UI.Device.Models
{
    public interface IPropertyEditorProvider
    {
        Type PropertiesEditorType { get; }
    }
}
