/*
 * Lets a block carry its own WPF DataTemplateSelector for choosing templates.
 */
using System.Windows.Controls;

namespace DortaTor.Csa.Evaluation.Devices.Interfaces
{
    public interface ICustomTemplateBlock
    {
        DataTemplateSelector TemplateSelector { get; set; }
    }
}
