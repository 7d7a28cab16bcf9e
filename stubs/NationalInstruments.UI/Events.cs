// Stand-in for the event types of Measurement Studio's NationalInstruments.UI that the parts handle.
using System;

namespace NationalInstruments.UI
{
    public class ActionEventArgs : EventArgs
    {
        public ActionEventArgs(Action action)
        {
            Action = action;
        }

        public Action Action { get; private set; }
    }

    public class AfterChangeNumericValueEventArgs : ActionEventArgs
    {
        public AfterChangeNumericValueEventArgs(double oldValue, double newValue, Action action)
            : base(action)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public double OldValue { get; private set; }

        public double NewValue { get; private set; }
    }

    public delegate void AfterChangeNumericValueEventHandler(object sender, AfterChangeNumericValueEventArgs e);

    public class XYPlotDataChangedEventArgs : EventArgs
    {
        public XYPlotDataChangedEventArgs(XYPlot plot)
        {
            Plot = plot;
        }

        public XYPlot Plot { get; private set; }
    }

    public delegate void XYPlotDataChangedEventHandler(object sender, XYPlotDataChangedEventArgs e);
}
