namespace DortaTor.Csa.UI.Interfaces
{
    using System;
    using System.Windows;

    /// <summary>
    /// A content control that overlays its content with a busy indication.
    /// </summary>
    public interface IBusyIndicator
    {
        object Content { get; set; }

        object BusyContent { get; set; }

        DataTemplate BusyContentTemplate { get; set; }

        bool IsBusy { get; set; }

        bool IsBusyIndicationVisible { get; }

        bool IsIndeterminate { get; set; }

        TimeSpan DisplayAfter { get; set; }

        Style OverlayStyle { get; set; }

        Style ProgressBarStyle { get; set; }

        double ProgressValue { get; set; }
    }
}
