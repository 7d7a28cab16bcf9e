/*
 * Adapts the Telerik RadBusyIndicator to the IBusyIndicator interface, so code that holds only
 * that interface can drive the control. Each interface member is implemented explicitly and reads
 * or writes the base control's property of the same name. No state is kept here, so setting a
 * value through the interface has the same effect as setting it on the control directly.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using DortaTor.Csa.UI.Interfaces;
using Telerik.Windows.Controls;

namespace DortaTor.Csa.Evaluation.UI.Controls.Busy
{
    public class AceFluentBusyIndicator : RadBusyIndicator, IBusyIndicator
    {
        #region IBusyIndicator

        object IBusyIndicator.BusyContent
        {
            get { return this.BusyContent; }
            set { this.BusyContent = value; }
        }

        bool IBusyIndicator.IsBusy
        {
            get { return this.IsBusy; }
            set { this.IsBusy = value; }
        }

        Style IBusyIndicator.OverlayStyle
        {
            get { return this.OverlayStyle; }
            set { this.OverlayStyle = value; }
        }

        TimeSpan IBusyIndicator.DisplayAfter
        {
            get { return this.DisplayAfter; }
            set { this.DisplayAfter = value; }
        }

        DataTemplate IBusyIndicator.BusyContentTemplate
        {
            get { return this.BusyContentTemplate; }
            set { this.BusyContentTemplate = value; }
        }

        bool IBusyIndicator.IsIndeterminate
        {
            get { return this.IsIndeterminate; }
            set { this.IsIndeterminate = value; }
        }

        /// <summary>
        /// Only a getter is forwarded because the interface gives no way to set this value.
        /// </summary>
        bool IBusyIndicator.IsBusyIndicationVisible
        {
            get { return this.IsBusyIndicationVisible; }
        }

        Style IBusyIndicator.ProgressBarStyle
        {
            get { return this.ProgressBarStyle; }
            set { this.ProgressBarStyle = value; }
        }

        double IBusyIndicator.ProgressValue
        {
            get { return this.ProgressValue; }
            set { this.ProgressValue = value; }
        }

        #endregion
    }
}
