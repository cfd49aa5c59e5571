// Stand-in for the maker's platform services: installation, paths, start page, tool view layout
// and the info dialog.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Docking;

namespace Talrovel.Common.Installation
{
	public class Installation
	{
		public string DisplayName { get; set; }
		public string Derivat { get; set; }
	}

	public class InstallationInfo
	{
		public Installation Installation { get; set; }
	}

	/// <summary>
	/// The installed product: here the program that is running.
	/// </summary>
	public class Installations
	{
		static Installations _defaultInstance;

		public string ProductId { get; private set; }

		public static Installations GetDefaultInstance(bool create)
		{
			if (_defaultInstance == null && create)
			{
				_defaultInstance = new Installations { ProductId = Assembly.GetEntryAssembly()?.GetName().Name };
			}
			return _defaultInstance;
		}
	}

	public static class ApplicationFolderPathes
	{
		public static string GetUserConfigurationDirectory(Installations installations)
		{
			return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), installations.ProductId);
		}
	}
}

namespace Talrovel.Common.Internet
{
	public class ConnectionChecker
	{
		public bool IsAvailable(Uri uri)
		{
			try
			{
				var request = WebRequest.Create(uri);
				request.Method = "HEAD";
				request.Timeout = 3000;
				using (request.GetResponse())
				{
					return true;
				}
			}
			catch (WebException)
			{
				return false;
			}
		}
	}

	/// <summary>
	/// The start page shipped beside the program. No online start page is configured here.
	/// </summary>
	public class StartseitenUriProvider
	{
		public StartseitenUriProvider(string productId, string applicationPath)
		{
			OfflineStartseitenLocation = new Uri(Path.Combine(applicationPath, "Startseite", productId + ".html"));
		}

		public Uri OfflineStartseitenLocation { get; }
		public Uri OnlineStartseitenLocation { get; }
	}
}

namespace Talrovel.Common.ViewManagement
{
	/// <summary>
	/// Knows the pane group that a tool view stands in by default.
	/// </summary>
	public interface IToolViewDefaults
	{
		RadPaneGroup GetDefaultPaneGroup(RadPane pane);
	}

	public class RadToolViewManager
	{
		readonly IToolViewDefaults _defaults;

		public RadToolViewManager(RadDocking docking, IToolViewDefaults defaults)
		{
			Docking = docking;
			_defaults = defaults;
		}

		public RadDocking Docking { get; }

		/// <summary>
		/// Moves every tool view back into its default pane group.
		/// </summary>
		public void ResetViewPositions()
		{
			foreach (var pane in Panes(Docking).ToList())
			{
				var group = _defaults.GetDefaultPaneGroup(pane);
				if (group != null && pane.Parent != group)
				{
					((ItemsControl)pane.Parent).Items.Remove(pane);
					group.Items.Add(pane);
				}
			}
		}

		static IEnumerable<RadPane> Panes(DependencyObject parent)
		{
			foreach (var child in LogicalTreeHelper.GetChildren(parent).OfType<DependencyObject>())
			{
				if (child is RadPane pane)
				{
					yield return pane;
				}
				foreach (var inner in Panes(child))
				{
					yield return inner;
				}
			}
		}
	}

	/// <summary>
	/// Panes neither float nor move in the stand-in docking, so there is no layout to keep.
	/// </summary>
	public static class ToolViewPersistence
	{
		public static void LoadViewConfiguration(RadToolViewManager manager, string directory) { }

		public static void SaveViewConfiguration(RadToolViewManager manager, string directory) { }
	}
}

namespace Talrovel.Common.WpfTelerik.Dialogs
{
	/// <summary>
	/// Shows the program's name and version.
	/// </summary>
	public class AppInfoDialog : Window
	{
		public AppInfoDialog()
		{
			var name = Assembly.GetEntryAssembly()?.GetName();
			Title = "Info";
			SizeToContent = SizeToContent.WidthAndHeight;
			Content = new TextBlock { Margin = new Thickness(20), Text = name?.Name + " " + name?.Version };
		}
	}

	public static class TelerikToolWindowUtils
	{
		/// <summary>
		/// Makes a new tool window belong to the main window.
		/// </summary>
		public static void OnToolWindowCreated(ElementCreatedEventArgs e, Window owner)
		{
			if (e.CreatedElement is Window window)
			{
				window.Owner = owner;
			}
		}
	}
}
