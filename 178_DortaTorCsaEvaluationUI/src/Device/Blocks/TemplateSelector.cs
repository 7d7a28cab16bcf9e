/*
 * Chooses the WPF data template for a block or block shape by looking up the block's TemplateKey
 * in a dictionary shared by all instances. The dictionary is loaded on first use from the merged
 * application resource whose source ends in BlockStyles.xaml. When no matching template is found,
 * the base selector's result is returned.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.UI.Device.Models;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
    public class TemplateSelector : DataTemplateSelector
    {
        public TemplateSelector() : base()
        {
        }

        /// <summary>
        /// blocks styles
        /// </summary>
        private static readonly ResourceDictionary BlockStyles = new ResourceDictionary();

        /// <inheritdoc />
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if(BlockStyles.Source == null)
            {
                // Runs only while the shared dictionary has no source, so normally on the first
                // call.
                BlockStyles.Source = Application.Current.Resources.MergedDictionaries.FirstOrDefault(dictionary => dictionary.Source.OriginalString.EndsWithOrdinal("BlockStyles.xaml", true)).Source;
            }
            var blockShape = item as BlockShape;
            // A BlockShape is unwrapped to its Block; any other item is tried as a Block directly.
            var diagramBlock = blockShape != null ? blockShape.Block : item as Block;
            if (diagramBlock != null)
            {
                if (BlockStyles.Contains(diagramBlock.TemplateKey))
                {
                    var t = BlockStyles[diagramBlock.TemplateKey] as DataTemplate;
                    // An entry under the key that is not a DataTemplate falls through to the base
                    // selector.
                    if (t != null)
                    {
                        return t;
                    }
                }
            }
            return base.SelectTemplate(item, container);
        }
    }
}
