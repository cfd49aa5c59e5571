/*
 * Loads the XAML layout, then fills CbComponentKind with every value of the componentKind enum, so
 * the list always matches the enum's members.
 */
using System.Windows.Controls;
using Dendrit.Core.BauteilLibrary.Persistence;

namespace BauteilEditor.Controls
{
    /// <summary>
    /// Interaction logic for BauteilDatenControl.xaml
    /// </summary>
    public partial class BauteilDatenControl : UserControl
    {
        public BauteilDatenControl()
        {
            InitializeComponent();
            CbComponentKind.ItemsSource = System.Enum.GetValues(typeof(componentKind));
        }
    }
}
