/*
 * Runs the splash window on its own STA thread with its own dispatcher loop, apart from the thread
 * that calls in. ShowSplash must run first: it starts that thread and blocks until the window has
 * loaded. The Receive methods and SetSplashVisible then pass updates to that thread, and
 * CloseSplash closes the window, stops its dispatcher and waits for the thread. The state lives in
 * two static fields that track one splash at a time.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace DortaTor.Csa.App.Wpf.SplashScreen
{
    public static class Splasher
    {
        /// <summary>
        /// Set on the splash thread and cleared by CloseSplash; while it is null the other methods
        /// do nothing.
        /// </summary>
        private static SplashPage splashWindow;
        private static Thread splashThread;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ShowSplash()
        {
            // Signalled by the Loaded handler, so ShowSplash returns only once the window has
            // loaded.
            ManualResetEvent splashVisible = new ManualResetEvent(false);
            // Declared as null first so the delegate can refer to itself and unsubscribe after the
            // first Loaded event.
            RoutedEventHandler loadedHandler = null;
            loadedHandler = delegate (object s, RoutedEventArgs e)
            {
                splashWindow.Loaded -= loadedHandler;
                splashVisible.Set();
            };
            Thread thread = new Thread(delegate ()
            {
                splashWindow = new SplashPage();
                splashWindow.Loaded += loadedHandler;
                splashWindow.Show();
                // Runs the message loop that keeps the window alive; it returns only after
                // InvokeShutdown in CloseSplash.
                Dispatcher.Run();
            });
            // WPF windows need a single-threaded apartment; a background thread does not keep the
            // process open.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Name = "Splasher";
            thread.IsBackground = true;
            splashThread = thread;
            thread.Start();
            splashVisible.WaitOne();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CloseSplash()
        {
            if (splashWindow == null)
            {
                return;
            }
            // Shutting down the dispatcher ends Dispatcher.Run, which lets the splash thread
            // finish.
            InvokeOnDispatcher(delegate ()
            {
                splashWindow.Close();
                splashWindow.Dispatcher.InvokeShutdown();
            });
            if (splashThread != null)
            {
                // Waits up to 5000 ms for the thread to exit, then drops the reference either way.
                splashThread.Join(5000);
                splashThread = null;
            }
            splashWindow = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReceiveMessage(string message)
        {
            if (splashWindow == null)
            {
                return;
            }
            Action<string> r = delegate (string msg) { splashWindow.Message = msg; };

            // Invoke blocks until the splash thread has set the value, since only the owning
            // thread may set it.
            splashWindow.Dispatcher.Invoke(r, message);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReceiveApplicationName(string message)
        {
            if (splashWindow == null)
            {
                return;
            }
            Action<string> r = delegate (string msg) { splashWindow.ApplicationName = msg; };

            splashWindow.Dispatcher.Invoke(r, message);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReceiveVersion(string message)
        {
            if (splashWindow == null)
            {
                return;
            }
            Action<string> r = delegate (string msg) { splashWindow.Version = msg; };

            splashWindow.Dispatcher.Invoke(r, message);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetSplashVisible(bool visible)
        {
            InvokeOnDispatcher(delegate ()
            {
                if (visible)
                {
                    splashWindow.Show();
                }
                else
                {
                    splashWindow.Hide();
                }
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InvokeOnDispatcher(Action callback)
        {
            // Reads the field once so the null check and the dispatcher call use the same window.
            SplashPage page = splashWindow;
            if (page == null || callback == null)
            {
                return;
            }
            // On the splash thread the callback runs directly; from any other thread Invoke waits
            // until the splash thread has run it.
            if (page.Dispatcher.CheckAccess())
            {
                callback();
            }
            else
            {
                page.Dispatcher.Invoke(callback);
            }
        }
    }
}
