// Stand-in for Telerik's WPF controls: each one is the plain WPF control it extends.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Telerik.Windows.Controls.Docking;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]

namespace Telerik.Windows.Controls
{
	public class RadTabControl : TabControl { }
	public class RadComboBox : ComboBox { }
	public class RadListBox : ListBox { }
	public class RadMenu : Menu { }
	public class RadMenuItem : MenuItem { }
	public class RadToolBarTray : ToolBarTray { }
	public class RadToolBar : ToolBar { }

	/// <summary>
	/// Docks its split containers at their initial positions and fills the rest with the
	/// document host. Panes do not float here, so no tool window is ever created.
	/// </summary>
	public class RadDocking : DockPanel
	{
		FrameworkElement _documentHost;

		public FrameworkElement DocumentHost
		{
			get => _documentHost;
			set
			{
				Children.Remove(_documentHost);
				_documentHost = value;
				Children.Add(value);
			}
		}

#pragma warning disable CS0067
		public event EventHandler<ElementCreatedEventArgs> ToolWindowCreated;
#pragma warning restore CS0067
	}

	public class RadSplitContainer : StackPanel
	{
		public DockState InitialPosition
		{
			get => (DockState)DockPanel.GetDock(this);
			set => DockPanel.SetDock(this, (Dock)value);
		}
	}

	public class RadPaneGroup : TabControl { }

	public class RadPane : TabItem
	{
		public bool CanUserClose { get; set; } = true;
		public bool CanFloat { get; set; } = true;
	}
}

namespace Telerik.Windows.Controls.Docking
{
	/// <summary>
	/// Where a split container is docked; the values match <see cref="Dock"/>.
	/// </summary>
	public enum DockState { DockedLeft = Dock.Left, DockedTop = Dock.Top, DockedRight = Dock.Right, DockedBottom = Dock.Bottom }

	public class ElementCreatedEventArgs : EventArgs
	{
		public DependencyObject CreatedElement { get; set; }
	}
}
