// Stand-in for SciChart WPF's SciChart.Core assembly: update suspension, mouse arguments of chart modifiers,
// export types and value extensions. Plain code, no drawing engine.
using System;
using System.Windows;

namespace SciChart.Core
{
    /// <summary>Image formats that a chart exports to.</summary>
    public enum ExportType
    {
        Png,
        Jpeg,
        Bmp
    }
}

namespace SciChart.Core.Framework
{
    /// <summary>Handed out by SuspendUpdates; disposing it resumes updates.</summary>
    public interface IUpdateSuspender : IDisposable
    {
    }

    /// <summary>Something whose updates can be suspended.</summary>
    public interface ISuspendable
    {
        IUpdateSuspender SuspendUpdates();
        void ResumeUpdates(IUpdateSuspender suspender);
    }

    /// <summary>Counts suspensions of a target and resumes it when the last one is disposed.</summary>
    public class UpdateSuspender : IUpdateSuspender
    {
        private readonly ISuspendable target;

        public UpdateSuspender(ISuspendable target)
        {
            this.target = target;
        }

        public void Dispose()
        {
            this.target.ResumeUpdates(this);
        }
    }
}

namespace SciChart.Core.Utility.Mouse
{
    /// <summary>Mouse event arguments that chart modifiers receive.</summary>
    public class ModifierMouseArgs : EventArgs
    {
        public ModifierMouseArgs(Point mousePoint)
        {
            this.MousePoint = mousePoint;
        }

        public Point MousePoint { get; }
    }
}

namespace SciChart.Core.Extensions
{
    /// <summary>Value conversions.</summary>
    public static class ComparableExtensions
    {
        public static double ToDouble(this IComparable value)
        {
            return value is DateTime dateTime ? dateTime.Ticks : Convert.ToDouble(value);
        }
    }
}
