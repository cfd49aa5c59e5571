// Stand-in for the maker's WPF platform: the base window with its scaling and the property editor.
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Forms.Integration;
using System.Windows.Media;
using Talrovel.Ui.Wpf.Services;

namespace Talrovel.Ui.Wpf.Dialogs
{
	/// <summary>
	/// The base window of the programs: a WPF window that announces its property changes.
	/// </summary>
	public class TalrovelWindow : Window, INotifyPropertyChanged
	{
		public TalrovelWindow()
		{
			WindowScaling = new WindowScaling(this);
		}

		public WindowScaling WindowScaling { get; }

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}

	/// <summary>
	/// Scales a window's content by the current scaling value.
	/// </summary>
	public class WindowScaling
	{
		readonly Window _window;

		public WindowScaling(Window window)
		{
			_window = window;
		}

		/// <summary>
		/// Applies a scale factor to a window's content; by default as a layout transform.
		/// </summary>
		public static Action<double, Window, FrameworkElement> ApplyScaleFactorCallback { get; set; } =
			(scaleFactor, rootWindow, mainChild) => mainChild.LayoutTransform = new ScaleTransform(scaleFactor, scaleFactor);

		public void ApplyCurrentScaling()
		{
			if (_window.Content is FrameworkElement mainChild)
			{
				ApplyScaleFactorCallback(ScalingValue.DefaultInstance.Get(), _window, mainChild);
			}
		}
	}
}

namespace Talrovel.Ui.Wpf.Services
{
	public class ScalingChangedEventArgs : EventArgs { }

	/// <summary>
	/// The scale factor that all windows of the program share.
	/// </summary>
	public class ScalingValue
	{
		double _scaling = 1.0;

		public static ScalingValue DefaultInstance { get; } = new ScalingValue();

		/// <summary>
		/// The factors offered to the user, in ascending order.
		/// </summary>
		public double[] AvailableScalingFactors { get; set; } = { 0.5, 0.67, 0.75, 1.0, 1.25, 1.5, 1.75, 2.0 };

		public event EventHandler<ScalingChangedEventArgs> ScalingChanged;

		public double Get() => _scaling;

		public void Set(double scaling)
		{
			_scaling = scaling;
			ScalingChanged?.Invoke(this, new ScalingChangedEventArgs());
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
