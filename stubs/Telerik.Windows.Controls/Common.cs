// Stands in for Telerik UI for WPF: commands, view-model base, visual tree walks, palette and routed
// event arguments that the views use.
namespace Telerik.Windows
{
    using System.Windows;

    /// <summary>Routed event arguments of the controls' own routed events.</summary>
    public class RadRoutedEventArgs : RoutedEventArgs
    {
        public RadRoutedEventArgs()
        {
        }

        public RadRoutedEventArgs(RoutedEvent routedEvent)
            : base(routedEvent)
        {
        }

        public RadRoutedEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
        }
    }
}

namespace Telerik.Windows.Controls
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;

    /// <summary>A command that runs a delegate, optionally guarded by a predicate.</summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action<object> execute;
        private readonly Predicate<object> canExecute;

        public DelegateCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        public DelegateCommand(Action<object> execute, Predicate<object> canExecute)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
        }

        /// <summary>Raised when WPF asks commands to check again whether they can run.</summary>
        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public bool CanExecute(object parameter)
        {
            return this.canExecute == null || this.canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            this.execute(parameter);
        }
    }

    /// <summary>Base of view models: property change notification and disposal.</summary>
    public abstract class ViewModelBase : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            this.PropertyChanged?.Invoke(this, args);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>Walks up the visual (then logical) tree.</summary>
    public static class ParentOfTypeExtensions
    {
        public static T ParentOfType<T>(this UIElement element)
            where T : DependencyObject
        {
            return element?.GetParents().OfType<T>().FirstOrDefault();
        }

        public static IEnumerable<DependencyObject> GetParents(this DependencyObject element)
        {
            var parent = GetParent(element);
            while (parent != null)
            {
                yield return parent;
                parent = GetParent(parent);
            }
        }

        private static DependencyObject GetParent(DependencyObject element)
        {
            if (element is Visual || element is System.Windows.Media.Media3D.Visual3D)
            {
                var parent = VisualTreeHelper.GetParent(element);
                if (parent != null)
                {
                    return parent;
                }
            }

            return LogicalTreeHelper.GetParent(element);
        }
    }

    /// <summary>Walks down the visual tree, breadth first.</summary>
    public static class ChildrenOfTypeExtensions
    {
        public static IEnumerable<T> ChildrenOfType<T>(this DependencyObject element)
        {
            return element.GetChildrenRecursive().OfType<T>();
        }

        public static T FindChildByType<T>(this DependencyObject element)
            where T : DependencyObject
        {
            return element.ChildrenOfType<T>().FirstOrDefault();
        }

        private static IEnumerable<DependencyObject> GetChildrenRecursive(this DependencyObject element)
        {
            if (element == null)
            {
                yield break;
            }

            var queue = new Queue<DependencyObject>();
            queue.Enqueue(element);
            while (queue.Count > 0)
            {
                var current = queue.Dequeue();
                foreach (var child in GetChildren(current))
                {
                    yield return child;
                    queue.Enqueue(child);
                }
            }
        }

        private static IEnumerable<DependencyObject> GetChildren(DependencyObject element)
        {
            if (element is Visual || element is System.Windows.Media.Media3D.Visual3D)
            {
                int count = VisualTreeHelper.GetChildrenCount(element);
                for (int i = 0; i < count; i++)
                {
                    yield return VisualTreeHelper.GetChild(element, i);
                }
            }
        }
    }

    /// <summary>The colours of the Fluent theme.</summary>
    public sealed class FluentPalette
    {
        private FluentPalette()
        {
        }

        public static FluentPalette Palette { get; } = new FluentPalette();

        public Color MainColor { get; set; } = Color.FromRgb(0xFF, 0xFF, 0xFF);

        public Color MarkerColor { get; set; } = Color.FromRgb(0x00, 0x00, 0x00);

        public Color IconColor { get; set; } = Color.FromArgb(0xCC, 0x00, 0x00, 0x00);

        public Color MouseOverColor { get; set; } = Color.FromArgb(0x19, 0x00, 0x00, 0x00);

        public Color PressedColor { get; set; } = Color.FromArgb(0x33, 0x00, 0x00, 0x00);

        public double FontSize { get; set; } = 14;
    }

    /// <summary>Tool tip settings attached to any element.</summary>
    public static class RadToolTipService
    {
        /// <summary>
        /// In this stub these attached properties are only stored and no callback reads them, so
        /// nothing pops up; Telerik's RadToolTipService shows the ToolTipContent when the mouse
        /// rests on the element.
        /// </summary>
        public static readonly DependencyProperty InitialShowDelayProperty = DependencyProperty.RegisterAttached(
            "InitialShowDelay", typeof(int), typeof(RadToolTipService), new PropertyMetadata(400));

        public static readonly DependencyProperty ToolTipContentProperty = DependencyProperty.RegisterAttached(
            "ToolTipContent", typeof(object), typeof(RadToolTipService), new PropertyMetadata(null));

        public static int GetInitialShowDelay(DependencyObject element) => (int)element.GetValue(InitialShowDelayProperty);

        public static void SetInitialShowDelay(DependencyObject element, int value) => element.SetValue(InitialShowDelayProperty, value);

        public static object GetToolTipContent(DependencyObject element) => element.GetValue(ToolTipContentProperty);

        public static void SetToolTipContent(DependencyObject element, object value) => element.SetValue(ToolTipContentProperty, value);
    }
}
