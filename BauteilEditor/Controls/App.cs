using System;
using System.Windows;
using Dendrit.Core.BauteilLibrary.Model;

namespace BauteilEditor.Controls
{
    /// <summary>
    /// Opens the main window on a component with one empty graphic.
    /// </summary>
    public static class App
    {
        [STAThread]
        public static void Main()
        {
            var component = new Component();
            component.Graphics.Add(new Graphic());
            new Application().Run(new MainWindow { DataContext = component });
        }
    }
}
