using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using DortaTor.Csa.UI.Management;
using System;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using Application = System.Windows.Application;
using Telerik.Windows.Diagrams.Core;
using ValidationExtensions = DortaTor.Csa.ValidationExtensions;

namespace DortaTor.Csa.App.Wpf.ManagePlugins.Views
{
    /// <summary>
    ///  This View handles notifications that pop up on the screen when there are plugin events to notify
    ///  the user about, such as "Plugin updates are available".
    /// </summary>
    public partial class PluginUpdateNotificationView : IToolView
    {
        public const string ViewName = "Plugin Update Availability Monitor";
        public const string ViewIdentifier = "tool.pluginupdatemonitor";

        private readonly ViewModels.PluginUpdateNotificationViewModel viewmodel;

        /// <summary>
        /// One storyboard reused for every popup; Begin restarts it from the start.
        /// </summary>
        private readonly Storyboard animateTooltip = new Storyboard();

        public PluginUpdateNotificationView()
        {            
            InitializeComponent();

            //Note: the tooltip didn't show at the left, right, or botoom of the image, and would also drift around the
            //      screen and sometimes considerably away from the thing it was alerting the user about.
            //      Setting the PlacementTarget and Placement fixed this right up, and now the tooltips work as expected.
            AvailableUpdatesTooltip.PlacementTarget = AvailableUpdatesImage;
            AvailableUpdatesTooltip.Placement = PlacementMode.Bottom;

            //Note:  work around what appears to be a problem with the WPF implementation of tooltips
            //       see:  http://stackoverflow.com/questions/3386694/how-to-animate-a-tooltip-opacity
            animateTooltip.Children.Add(new DoubleAnimation { 
                    From = 0, To = 1, BeginTime = TimeSpan.FromSeconds(0), Duration = TimeSpan.FromSeconds(1)
                });
            animateTooltip.Children.Add(new DoubleAnimation { 
                    From = 1, To = 1, BeginTime = TimeSpan.FromSeconds(1), Duration = TimeSpan.FromSeconds(3)
                });
            animateTooltip.Children.Add(new DoubleAnimation { 
                    From = 1, To = 0, BeginTime = TimeSpan.FromSeconds(4), Duration = TimeSpan.FromSeconds(1)
                });
            // Every child targets the tooltip's Opacity, since the storyboard is started from code
            // rather than from a trigger.
            animateTooltip.Children.ForEach(c => { Storyboard.SetTarget(c, AvailableUpdatesTooltip);
                                                   Storyboard.SetTargetProperty(c, new PropertyPath(OpacityProperty));});
            // The fade leaves the tooltip invisible but still open; closing it here lets the next
            // notification open it again.
            animateTooltip.Completed += (sender, args) => { AvailableUpdatesTooltip.IsOpen = false; };
        }

        /// <summary>
        /// Needs a viewmodel; the parameterless constructor alone sets up the animation but never
        /// subscribes.
        /// </summary>
        public PluginUpdateNotificationView(ViewModels.PluginUpdateNotificationViewModel viewmodel)
            : this()
        {
            viewmodel.AssertNotNull("viewmodel");

            DataContext = this.viewmodel = viewmodel;
            this.viewmodel.PropertyChanged += ViewmodelOnPropertyChanged;
        }

        public string Header
        { 
            get { return ViewName; }
        }

        public string ViewId
        {
            get { return ViewIdentifier; }
        }

        public void Open()
        {
			// Notification bar doesn't need to do anything on Open
        }

        /// <summary>
        /// Must be called, or the viewmodel keeps this view alive through the handler.
        /// </summary>
        public void Close()
        {
            // we NEED to do this to avoid memory leaks due to subscriptions to these events
            viewmodel.PropertyChanged -= ViewmodelOnPropertyChanged;
        }

        private void ViewmodelOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Only AreNotifications triggers the popup; Status changes update the bound text
            // without reopening it.
            if (args.PropertyName != viewmodel.PropertyName(() => viewmodel.AreNotifications))
            {
                return;
            }

            // Opens only when notifications just became present and no popup is running, so a
            // change during the 5 s animation does not restart it.
            if (viewmodel.AreNotifications && !AvailableUpdatesTooltip.IsOpen)
            {
                AvailableUpdatesTooltip.IsOpen = true;

                animateTooltip.Begin();
            }
        }
    }
}
