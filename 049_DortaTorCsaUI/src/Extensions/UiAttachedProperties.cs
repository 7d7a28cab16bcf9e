/*
 * Attached WPF properties that wrap an element in a busy-indicator overlay and switch its style
 * for error display. Setting IsBusy or BusyContent looks for a wrapper that is the element's
 * logical parent. Failing that, it asks the attached factory for a new wrapper, puts it in the
 * element's place under its parent, and makes the element the wrapper's content. An element that
 * is not yet loaded and has no wrapper postpones that work to its Loaded event when it turns busy.
 * IsError picks one of two named styles from application resources and sets or clears the tooltip
 * to match.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DortaTor.Csa.Enumerations;
using DortaTor.Csa.UI.Interfaces;

namespace DortaTor.Csa.UI.Extensions
{
    /// <summary>
    /// Serves only as the owner type for the registrations; every member is static and acts on the
    /// target element passed in.
    /// </summary>
    public class UiAttachedProperties : UIElement
    {
        #region attached properties

        /// <summary>
        /// Used to build a wrapper the first time one is needed, so it must be set on the element
        /// before IsBusy or BusyContent change while the element has a visual parent; creation
        /// calls it without a check.
        /// </summary>
        public static readonly DependencyProperty BusyIndicatorFactoryProperty =
            DependencyProperty.RegisterAttached("BusyIndicatorFactory",
                                                typeof(IBusyIndicatorFactory),
                                                typeof(UiAttachedProperties),
                                                new FrameworkPropertyMetadata(default(IBusyIndicatorFactory),
                                                                              FrameworkPropertyMetadataOptions
                                                                                  .AffectsRender |
                                                                              FrameworkPropertyMetadataOptions
                                                                                  .BindsTwoWayByDefault));

        /// <summary>
        /// Read only when a wrapper is created, so changing it later does not alter an existing
        /// wrapper.
        /// </summary>
        public static readonly DependencyProperty BusyIndicatorTypeProperty =
            DependencyProperty.RegisterAttached("BusyIndicatorType",
                                                typeof(BusyIndicatorType),
                                                typeof(UiAttachedProperties),
                                                new FrameworkPropertyMetadata(default(BusyIndicatorType),
                                                                              FrameworkPropertyMetadataOptions
                                                                                  .AffectsRender |
                                                                              FrameworkPropertyMetadataOptions
                                                                                  .BindsTwoWayByDefault));

        /// <summary>
        /// Text shown by the wrapper; its callback forwards new text, and IsBusy changes read it
        /// again.
        /// </summary>
        public static readonly DependencyProperty BusyContentProperty =
            DependencyProperty.RegisterAttached("BusyContent",
                                                typeof(string),
                                                typeof(UiAttachedProperties),
                                                new FrameworkPropertyMetadata(string.Empty,
                                                                              FrameworkPropertyMetadataOptions
                                                                                  .AffectsRender,
                                                                              BusyContentChanged));

        /// <summary>
        /// Holds a resource key, not a Style; the key is looked up in application resources once,
        /// when a wrapper is created.
        /// </summary>
        public static readonly DependencyProperty OverlayStyleProperty =
            DependencyProperty.RegisterAttached("OverlayStyle",
                                                typeof(string),
                                                typeof(UiAttachedProperties),
                                                new FrameworkPropertyMetadata("BusyIndicatorStyle",
                                                                              FrameworkPropertyMetadataOptions
                                                                                  .AffectsRender));

        /// <summary>
        /// Only stored and read through its accessors here; no callback passes it to the wrapper.
        /// </summary>
        public static readonly DependencyProperty IsIndeterminateProperty =
            DependencyProperty.RegisterAttached("IsIndeterminate",
                                                typeof(bool),
                                                typeof(UiAttachedProperties),
                                                new FrameworkPropertyMetadata(true,
                                                                              FrameworkPropertyMetadataOptions
                                                                                  .AffectsRender));

        /// <summary>
        /// Its callback creates or updates the wrapper, or waits for Loaded if the element has no
        /// wrapper and is not loaded.
        /// </summary>
        public static readonly DependencyProperty IsBusyProperty =
            DependencyProperty.RegisterAttached("IsBusy",
                                                typeof(bool),
                                                typeof(UiAttachedProperties),
                                                new FrameworkPropertyMetadata(false,
                                                                              FrameworkPropertyMetadataOptions
                                                                                  .AffectsRender |
                                                                              FrameworkPropertyMetadataOptions
                                                                                  .BindsTwoWayByDefault,
                                                                              IsBusyChanged));

        /// <summary>
        /// Drives IsErrorChanged, which swaps the element's style between the ErrorStyle and
        /// DefaultStyle keys.
        /// </summary>
        public static readonly DependencyProperty IsErrorProperty =
            DependencyProperty.RegisterAttached("IsError",
                                                typeof(bool),
                                                typeof(UiAttachedProperties),
                                                new FrameworkPropertyMetadata(false,
                                                                              FrameworkPropertyMetadataOptions
                                                                                  .AffectsRender,
                                                                              IsErrorChanged));

        /// <summary>
        /// Resource key of the style applied while IsError is true.
        /// </summary>
        public static readonly DependencyProperty ErrorStyleProperty =
            DependencyProperty.RegisterAttached("ErrorStyle", typeof(string), typeof(UiAttachedProperties),
                                                new FrameworkPropertyMetadata("ErrorStyle",
                                                                              FrameworkPropertyMetadataOptions
                                                                                  .AffectsRender));

        /// <summary>
        /// Resource key of the style restored when IsError becomes false.
        /// </summary>
        public static readonly DependencyProperty DefaultStyleProperty =
            DependencyProperty.RegisterAttached("DefaultStyle", typeof(string), typeof(UiAttachedProperties),
                                                new FrameworkPropertyMetadata("DefaultStyle",
                                                                              FrameworkPropertyMetadataOptions
                                                                                  .AffectsRender));

        /// <summary>
        /// Tooltip text set while IsError is true; unless it is set, the literal text ErrorTooltip
        /// is shown.
        /// </summary>
        public static readonly DependencyProperty ErrorTooltipProperty =
            DependencyProperty.RegisterAttached("ErrorTooltip", typeof(string), typeof(UiAttachedProperties),
                                                new FrameworkPropertyMetadata("ErrorTooltip",
                                                                              FrameworkPropertyMetadataOptions
                                                                                  .AffectsRender));

        #endregion attached properties

        #region methods

        #region IsBusy

        public static bool GetIsBusy(UIElement target)
        {
            return (bool) target.GetValue(IsBusyProperty);
        }

        public static void SetIsBusy(UIElement target, bool value)
        {
            target.SetValue(IsBusyProperty, value);
        }

        #endregion IsBusy

        #region IsIndeterminate

        public static bool GetIsIndeterminate(UIElement target)
        {
            return (bool) target.GetValue(IsIndeterminateProperty);
        }

        public static void SetIsIndeterminate(UIElement target, bool value)
        {
            target.SetValue(IsIndeterminateProperty, value);
        }

        #endregion IsIndeterminate

        #region BusyContent

        public static string GetBusyContent(UIElement target)
        {
            return target.GetValue(BusyContentProperty).ToString();
        }

        public static void SetBusyContent(UIElement target, string value)
        {
            target.SetValue(BusyContentProperty, value);
        }

        private static void BusyContentChanged(DependencyObject dependencyObject,
                                               DependencyPropertyChangedEventArgs
                                                   propertyChangedEventArgs)
        {
            // Null text set through SetBusyContent is passed on as null.
            var busyContent = propertyChangedEventArgs.NewValue?.ToString();
            IBusyIndicator busyIndicator;
            // Acquiring may create and insert a wrapper, so the first BusyContent change on an
            // element with a parent wraps it even while it is not busy. With no visual parent the
            // text is only stored, and IsBusyChanged or ApplyBusyOnLoaded picks it up later.
            if(TryAcquireBusyIndicator((UIElement) dependencyObject, out busyIndicator))
            {
                busyIndicator.BusyContent = busyContent;
            }
        }

        private static void IsBusyChanged(DependencyObject dependencyObject,
                                          DependencyPropertyChangedEventArgs
                                              propertyChangedEventArgs)
        {
            var isBusy = (bool) propertyChangedEventArgs.NewValue;
            var target = (UIElement) dependencyObject;
            IBusyIndicator busyIndicator;
            // A true or a false value creates a wrapper if the element has a visual parent and has
            // no wrapper yet; content is copied from the attached property before the busy flag is
            // set.
            if(TryAcquireBusyIndicator((UIElement) dependencyObject, out busyIndicator))
            {
                busyIndicator.BusyContent = GetBusyContent(target);
                busyIndicator.IsBusy = isBusy;
            }
            else if(isBusy && target is FrameworkElement frameworkElement && !frameworkElement.IsLoaded)
            {
                // Removing before adding keeps a single subscription when IsBusy is set true
                // several times before the element loads.
                frameworkElement.Loaded -= ApplyBusyOnLoaded;
                frameworkElement.Loaded += ApplyBusyOnLoaded;
            }
        }

        /// <summary>
        /// Applies the values current at load time, not those from when it was subscribed. If
        /// IsBusy went true and then false before loading, a wrapper is still inserted but left not
        /// busy.
        /// </summary>
        private static void ApplyBusyOnLoaded(object sender, RoutedEventArgs e)
        {
            var element = (FrameworkElement) sender;
            // Unsubscribing first stops a later unload and reload of the element from running this
            // again.
            element.Loaded -= ApplyBusyOnLoaded;
            IBusyIndicator busyIndicator;
            if(TryAcquireBusyIndicator(element, out busyIndicator))
            {
                busyIndicator.BusyContent = GetBusyContent(element);
                busyIndicator.IsBusy = GetIsBusy(element);
            }
        }

        /// <summary>
        /// Returns false with no wrapper when the element has no visual parent yet, or when its
        /// immediate visual parent is itself an IBusyIndicator. Otherwise it reuses the wrapper
        /// found by TryGetBusyIndicator, or builds and inserts a new one, and returns true.
        /// </summary>
        private static bool TryAcquireBusyIndicator(UIElement element, out IBusyIndicator busyIndicator)
        {
            var parent = VisualTreeHelper.GetParent(element);
            if(parent == null || parent is IBusyIndicator)
            {
                busyIndicator = null;
                return false;
            }

            if(!TryGetBusyIndicator(element, out busyIndicator))
            {
                // The type stored on the element at this moment selects the kind of wrapper made.
                busyIndicator = GetBusyIndicatorFactory(element)
                    .CreateBusyIndicator(GetBusyIndicatorType(element));
                // TryFindResource searches application resources by the OverlayStyle key; a
                // missing key or a resource that is not a Style leaves OverlayStyle null.
                busyIndicator.OverlayStyle = Application.Current.TryFindResource(GetOverlayStyle(element)) as Style;
                // The wrapper takes the element's place in the parent: a ContentPresenter or
                // ContentControl parent gets it as its Content, which drops the element from that
                // parent.
                if(parent is ContentPresenter contentPresenter)
                {
                    contentPresenter.Content = busyIndicator;
                }
                else if(parent is ContentControl contentControl)
                {
                    contentControl.Content = busyIndicator;
                }
                else if(parent is Panel panel)
                {
                    // Keeps the element's position: with children [A, B, C] and B wrapped, IndexOf
                    // gives 1, B is removed and the wrapper is inserted at 1, giving [A, wrapper,
                    // C]. The cast requires the wrapper to be a UIElement.
                    var index = panel.Children.IndexOf(element);
                    panel.Children.Remove(element);
                    panel.Children.Insert(index, (UIElement) busyIndicator);
                }
                else
                {
                    // Any other parent, such as a Border, is rejected before the element is moved,
                    // so the tree stays unchanged.
                    throw new ArgumentException(
                        $"The parent type {parent.GetType()} is not currently supported for the busy wrapper attached property.");
                }

                // The element becomes the wrapper's content once it is detached from its parent
                // above by replacing the parent's content or child.
                busyIndicator.Content = element;
            }

            return true;
        }

        /// <summary>
        /// Takes the IBusyIndicator ancestor returned by VisualParent and keeps it only when it is
        /// also the element's logical parent, so a wrapper around some other ancestor is not taken
        /// as this element's own.
        /// </summary>
        private static bool TryGetBusyIndicator(UIElement element, out IBusyIndicator busyIndicator)
        {
            busyIndicator = element.VisualParent<IBusyIndicator>();
            // The logical parent matches once the wrapper's Content holds this element; if both
            // sides are null, the result stays null and false is returned.
            if(!ReferenceEquals(LogicalTreeHelper.GetParent(element), busyIndicator))
            {
                busyIndicator = null;
            }
            return busyIndicator != null;
        }

        #endregion BusyContent

        #region BusyIndicatorFactory

        public static IBusyIndicatorFactory GetBusyIndicatorFactory(UIElement target)
        {
            return (IBusyIndicatorFactory) target.GetValue(BusyIndicatorFactoryProperty);
        }

        public static void SetBusyIndicatorFactory(UIElement target, IBusyIndicatorFactory value)
        {
            target.SetValue(BusyIndicatorFactoryProperty, value);
        }

        #endregion BusyIndicatorFactory

        #region BusyIndicatorType

        public static BusyIndicatorType GetBusyIndicatorType(UIElement target)
        {
            return (BusyIndicatorType) target.GetValue(BusyIndicatorTypeProperty);
        }

        public static void SetBusyIndicatorType(UIElement target, BusyIndicatorType value)
        {
            target.SetValue(BusyIndicatorTypeProperty, value);
        }

        #endregion BusyIndicatorType

        #region OverlayStyle

        public static string GetOverlayStyle(UIElement target)
        {
            return target.GetValue(OverlayStyleProperty).ToString();
        }

        public static void SetOverlayStyle(UIElement target, string value)
        {
            target.SetValue(OverlayStyleProperty, value);
        }

        #endregion

        #region DefaultStyle

        public static string GetDefaultStyle(UIElement target)
        {
            return target.GetValue(DefaultStyleProperty).ToString();
        }

        public static void SetDefaultStyle(UIElement target, string value)
        {
            target.SetValue(DefaultStyleProperty, value);
        }

        #endregion

        #region ErrorStyle

        public static string GetErrorStyle(UIElement target)
        {
            return target.GetValue(ErrorStyleProperty).ToString();
        }

        public static void SetErrorStyle(UIElement target, string value)
        {
            target.SetValue(ErrorStyleProperty, value);
        }

        #endregion

        #region IsError

        public static bool GetIsError(UIElement target)
        {
            return (bool) target.GetValue(IsErrorProperty);
        }

        public static void SetIsError(UIElement target, bool value)
        {
            target.SetValue(IsErrorProperty, value);
        }

        #endregion

        #region ErrorToolTip

        public static void SetErrorTooltip(UIElement target, string value)
        {
            target.SetValue(ErrorTooltipProperty, value);
        }

        public static string GetErrorTooltip(UIElement target)
        {
            return target.GetValue(ErrorTooltipProperty).ToString();
        }

        #endregion

        /// <summary>
        /// Casts the target to FrameworkElement, so IsError works only on FrameworkElement targets.
        /// For example, true looks up the ErrorStyle key (default "ErrorStyle") and false looks up
        /// the DefaultStyle key.
        /// </summary>
        private static void IsErrorChanged(DependencyObject dependencyObject,
                                                     DependencyPropertyChangedEventArgs
                                                         propertyChangedEventArgs)
        {
            var isError = (bool) propertyChangedEventArgs.NewValue;
            var element = (FrameworkElement)dependencyObject;
            var styleName = isError ? GetErrorStyle(element) : GetDefaultStyle(element);

            // A key not found in application resources sets Style to null, and any style set
            // directly on the element before is replaced.
            element.Style = Application.Current.TryFindResource(styleName) as Style;
            // The tooltip is set while the error shows and cleared when it goes.
            if(isError)
            {
                element.ToolTip = GetErrorTooltip(element);
            }
            else
            {
                // ClearValue removes the local tooltip rather than setting it to null, so a
                // tooltip from a style or binding can apply again.
                element.ClearValue(FrameworkElement.ToolTipProperty);
            }
        }

        #endregion methods
    }
}
