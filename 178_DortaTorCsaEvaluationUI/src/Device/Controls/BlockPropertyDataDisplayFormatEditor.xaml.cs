/*
 * Fills a combo box with converter choices and shows or hides option grids as the selection
 * changes. Each choice pairs display text with a converter type's full name, except the first
 * "-none-" entry, which has only display text. Index 0 means no converter. Any higher index shows
 * the decimal-places grid. Only index 4, the Numeric Converter, also shows the prefix and suffix
 * grids.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using DortaTor.Csa.Classes;
using DortaTor.Csa.UI.Converters;
using Telerik.Windows.Controls;

namespace DortaTor.Csa.Evaluation.UI.Device.Controls
{
    /// <summary>
    /// Interaction logic for BlockPropertyDataDisplayFormatEditor.xaml
    /// </summary>
    public partial class BlockPropertyDataDisplayFormatEditor : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BlockPropertyDataDisplayFormatEditor" /> class.
        /// </summary>
        public BlockPropertyDataDisplayFormatEditor()
        {
            this.InitializeComponent();

            // The order of these entries is part of the contract with
            // ConverterComboOnSelectionChanged, which tests positions, not values.
            var items = new List<EnumerationElement<string>>();
            items.Add(new EnumerationElement<string>("-none-"));
            items.Add(new EnumerationElement<string>("Frequency Converter", typeof(FrequencyConverter).FullName));
            items.Add(new EnumerationElement<string>("Bits per Second Converter", typeof(BitsPerSecondConverter).FullName));
            items.Add(new EnumerationElement<string>("Bytes per Second Converter", typeof(BytesPerSecondConverter).FullName));
            // This fifth entry sits at index 4, the only selection that reveals the prefix and
            // suffix grids.
            items.Add(new EnumerationElement<string>("Numeric Converter", typeof(NumericConverter).FullName));
            this.ConverterCombo.ItemsSource = items;
        }

        private void ConverterComboOnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A SelectedIndex of -1 (nothing selected) or 0 ("-none-") both collapse the grid.
            this.DecimalPlacesGrid.Visibility = this.ConverterCombo.SelectedIndex > 0 ? Visibility.Visible : Visibility.Collapsed;
            // Prefix and suffix share one chained assignment, so they always have the same
            // visibility.
            this.PrefixGrid.Visibility = this.SuffixGrid.Visibility = this.ConverterCombo.SelectedIndex == 4 ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
