using System;
using System.Linq;
using System.Windows;
using LanvaRen.Views.Windows.NetworkPathBox;

namespace LanvaRen.ViewModels.Window_Services
{
    public static class WindowService
    {
        /// <summary>
        /// Generic method to show a MapDriveAuthWindow with the given parameters.
        /// </summary>
        /// <param name="windowType">Specify the parent window type.</param>
        public static bool ShowMapDriveAuthenticationWindow(string sDestDriveLetterNew, string strUNCPath, WindowType windowType)
        {
            try
            {
                MapDriveAuthWindow mapDriveAuthenticationWindow = new MapDriveAuthWindow(sDestDriveLetterNew, strUNCPath, false);
                Window? parent = null;

                // With no matching parent, the dialog is shown without an owner.
                parent = GetWindow(windowType);

                if (parent != null)
                {
                    mapDriveAuthenticationWindow.Owner = parent;
                }

                mapDriveAuthenticationWindow.ShowDialog();

                if (!mapDriveAuthenticationWindow.status)
                {
                    // Authentication failed
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Find the correct parent window in the current environment.
        /// </summary>
        private static Window? GetWindow(WindowType windowType)
        {
            try
            {
                // Only Shell looks for a parent, matched by the window's ToString text;
                // WindowType.Null always yields no owner.
                if (windowType != WindowType.Null)
                {
                    foreach (Window window in Application.Current.Windows)
                    {
                        if (windowType.Equals(WindowType.Shell) && window.ToString().Equals("BriveDor.Shell"))
                        {
                            return window;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Closes all open windows except the application's main window.
        /// </summary>
        public static void CloseAllOpenDialogWindows()
        {
            try
            {
                Application? app = Application.Current;
                if (app == null)
                    return;

                // Windows must be closed on the UI thread; calls from other threads are marshalled
                // there synchronously.
                if (app.Dispatcher.CheckAccess())
                {
                    CloseNonMainWindows();
                }
                else
                {
                    app.Dispatcher.Invoke(CloseNonMainWindows);
                }
            }
            catch (Exception)
            {
            }
        }

        private static void CloseNonMainWindows()
        {
            Application? app = Application.Current;
            if (app == null)
                return;

            Window? mainWindow = app.MainWindow;
            // Takes a snapshot because closing a window changes app.Windows during enumeration.
            foreach (Window window in app.Windows.OfType<Window>().ToList())
            {
                // A window already closed along with its owner earlier in this loop is no longer
                // listed; closing it again would throw and leave the windows after it open.
                if (!ReferenceEquals(window, mainWindow) && app.Windows.OfType<Window>().Contains(window))
                {
                    window.Close();
                }
            }
        }

        public enum WindowType
        {
            Shell,
            Null
        }

    }
}
