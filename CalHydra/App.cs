using System;
using System.Windows;

namespace CalHydra
{
    /// <summary>
    /// Opens the main window.
    /// </summary>
    public static class App
    {
        [STAThread]
        public static void Main()
        {
            new Application().Run(new MainWindow());
        }
    }
}
