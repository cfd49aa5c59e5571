// Stand-in for Telerik's WPF controls: each one is the plain WPF control it extends.
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]

namespace Telerik.Windows.Controls
{
	public class RadTabControl : TabControl { }
	public class RadComboBox : ComboBox { }
	public class RadListBox : ListBox { }
}
