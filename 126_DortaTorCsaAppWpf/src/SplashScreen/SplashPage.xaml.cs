/*
 * A WPF splash window that holds three strings, a status message, an application name and a
 * version, as dependency properties, each reached through a plain property wrapper.
 */
using System;
using System.Windows;

namespace DortaTor.Csa.App.Wpf.SplashScreen
{
    public partial class SplashPage : Window
    {
        /// <summary>
        /// Registered with a null default, so each of the three values reads null until something
        /// sets it.
        /// </summary>
        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register(
            "Message", typeof(string), typeof(SplashPage), new UIPropertyMetadata(null));

        public static readonly DependencyProperty ApplicationNameProperty = DependencyProperty.Register(
            "ApplicationName", typeof(string), typeof(SplashPage), new UIPropertyMetadata(null));

        public static readonly DependencyProperty VersionProperty = DependencyProperty.Register(
            "Version", typeof(string), typeof(SplashPage), new UIPropertyMetadata(null));

        public SplashPage()
        {
            // Loads the window content declared in the paired XAML markup.
            this.InitializeComponent();
        }
        /// <summary>
        /// As a dependency property, this must be read and written on the thread that owns the
        /// window; Splasher does this through the window's dispatcher.
        /// </summary>
        public string Message
        {
            get
            {
                return (string)this.GetValue(SplashPage.MessageProperty);
            }
            set
            {
                this.SetValue(SplashPage.MessageProperty, value);
            }
        }
        public string ApplicationName
        {
            get
            {
                return (string)this.GetValue(SplashPage.ApplicationNameProperty);
            }
            set
            {
                this.SetValue(SplashPage.ApplicationNameProperty, value);
            }
        }
        public string Version
        {
            get
            {
                return (string)this.GetValue(SplashPage.VersionProperty);
            }
            set
            {
                this.SetValue(SplashPage.VersionProperty, value);
            }
        }
    }
}
