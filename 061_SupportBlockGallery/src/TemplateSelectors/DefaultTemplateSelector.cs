/*
 * Chooses a template for each item: a Block whose TemplateKey is in a dictionary loaded once from
 * Templates.xaml gets that entry, and any other item goes to the base selector.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Linq;

using DortaTor.Csa.Evaluation.Devices;

namespace Support.BlockGallery.TemplateSelectors;

public class DefaultTemplateSelector : DataTemplateSelector {
    private static readonly ResourceDictionary BlockStyles;

    static DefaultTemplateSelector() {
        BlockStyles = new ResourceDictionary();
        BlockStyles.Source = new Uri("pack://application:,,,/Support.BlockGallery;Component/ResourceDictionaries/Templates.xaml");
    }

    public override DataTemplate SelectTemplate(object item, DependencyObject container) {
        // An entry under that key that is not a DataTemplate makes the as-cast return null.
        if (item is Block block && BlockStyles.Contains(block.TemplateKey)) {
            return BlockStyles[block.TemplateKey] as DataTemplate;
        }

        return base.SelectTemplate(item, container);
    }
}
