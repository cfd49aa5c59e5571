/*
 * Each time its data context changes, passes it to SymbolBox as the CAD editor; a context that is
 * not a CADEditor clears SymbolBox's editor to null.
 */
using System.Windows.Controls;

namespace BauteilEditor.Controls
{
    /// <summary>
    /// Interaction logic for ToolBoxControl.xaml
    /// </summary>
    public partial class ToolBoxControl : UserControl
    {
        public ToolBoxControl()
        {
            InitializeComponent();
            DataContextChanged += (sender, args) =>
            {
                SymbolBox.CADEditor = DataContext as LorviRen.GUI.CADEditor;
            };
        }
    }
}
