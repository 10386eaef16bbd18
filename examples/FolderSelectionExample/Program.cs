/*
 * Starts a bare WPF application, builds the folder selection window through TreeBuilder's chained
 * setters, shows it as a modal dialog and prints each path the window hands back, one per line.
 */
using System;
using System.Windows;
using LanvaRen;
using LanvaRen.ViewModels.FolderSelection;

namespace FolderSelectionExample
{
    /// <summary>
    /// Plays the host's part: starts a WPF application, opens the folder selection dialog through
    /// TreeBuilder and prints what was chosen.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// WPF windows must be created and shown on a single-threaded apartment thread.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            // Run is never called, because ShowDialog pumps its own messages; with this shutdown
            // mode the application ends only at the explicit Shutdown call below.
            Application app = new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };
            TreeViewWindow window = new TreeBuilder()
                .SetTitle("Select folders")
                .SetDescription("Choose the folders and files to back up.")
                .SetFolderSelectionType(FolderSelectionType.Default)
                .SetValueShowCheckBoxes(true)
                .SetShowFiles(true)
                .Build();
            // ShowDialog returns a nullable bool, so a null result, a false result and a confirmed
            // dialog without SelectedItems all print Cancelled.
            if (window.ShowDialog() == true && window.SelectedItems != null)
            {
                foreach (string path in window.SelectedItems)
                {
                    Console.WriteLine(path);
                }
            }
            else
            {
                Console.WriteLine("Cancelled.");
            }
            app.Shutdown();
        }
    }
}
