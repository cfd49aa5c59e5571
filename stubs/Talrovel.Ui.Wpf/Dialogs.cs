// Stand-in for the maker's WPF platform: the base window and the property editor.
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Forms.Integration;

namespace Talrovel.Ui.Wpf.Dialogs
{
	/// <summary>
	/// The base window of the programs: a WPF window that announces its property changes.
	/// </summary>
	public class TalrovelWindow : Window, INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}

namespace Talrovel.Ui.Wpf.Controls
{
	public delegate void PropertyValueChangedHandler(object sender);

	/// <summary>
	/// Edits the properties of the selected objects in a Windows Forms property grid.
	/// </summary>
	public class PropertiesControl : WindowsFormsHost
	{
		public static readonly DependencyProperty SelectedObjectsProperty = DependencyProperty.Register(nameof(SelectedObjects),
			typeof(IEnumerable), typeof(PropertiesControl), new PropertyMetadata((d, e) => ((PropertiesControl)d).Grid.SelectedObjects =
				((IEnumerable)e.NewValue)?.Cast<object>().ToArray() ?? new object[0]));

		readonly System.Windows.Forms.PropertyGrid Grid = new System.Windows.Forms.PropertyGrid();

		public PropertiesControl()
		{
			Child = Grid;
			Grid.PropertyValueChanged += (s, e) => PropertyValueChanged?.Invoke(this);
		}

		public IEnumerable SelectedObjects
		{
			get => (IEnumerable)GetValue(SelectedObjectsProperty);
			set => SetValue(SelectedObjectsProperty, value);
		}

		public event PropertyValueChangedHandler PropertyValueChanged;
	}
}
