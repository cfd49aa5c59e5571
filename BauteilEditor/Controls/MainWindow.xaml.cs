/*
 * Hosts the editor control; every property-value change reported to
 * PropertiesControl_PropertyValueChanged makes the editor rewrite the selected graphic from its
 * current drawing.
 */
using BauteilEditor.Controls;
using Talrovel.Ui.Wpf.Dialogs;

namespace BauteilEditor.Controls
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : TalrovelWindow
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void PropertiesControl_PropertyValueChanged(object sender)
        {
            EditorControl.UpdateGraphic();
        }
    }
}
