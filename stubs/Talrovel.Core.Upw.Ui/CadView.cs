// Stand-in for the maker's CAD view of a pipe network. The CAD system is not rebuilt: the view is
// empty, so there is nothing to pick, select or focus, and it takes the highlighted components
// without drawing them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Talrovel.Core.CadCtrl;
using Talrovel.Core.Upw.Ui.Contracts;

namespace Talrovel.Core.CadCtrl
{
	public enum ZoomMode { Extents }

	public class CadSelectionChangedEventArgs : EventArgs
	{
		public IEnumerable<string> SelectedHandles { get; set; }
	}
}

namespace Talrovel.Core.Upw.Ui.Contracts
{
	/// <summary>
	/// A symbol that the CAD view asks to have defined as a block.
	/// </summary>
	public interface IUpwSymbolDefinition { }
}

namespace Talrovel.Core.Upw.Ui.CadView
{
	public class UpwCadView : Control
	{
#pragma warning disable CS0067
		public event EventHandler<IUpwSymbolDefinition> CreateSymbolDefinition;
		public event EventHandler<CadSelectionChangedEventArgs> SelectionChanged;
#pragma warning restore CS0067

		public static readonly DependencyProperty HighlightedComponentsProperty = DependencyProperty.Register(
			nameof(HighlightedComponents), typeof(IReadOnlyDictionary<string, int>), typeof(UpwCadView));

		public bool AllowCadSelection { get; set; }

		/// <summary>
		/// Component id to colour as ARGB.
		/// </summary>
		public IReadOnlyDictionary<string, int> HighlightedComponents
		{
			get => (IReadOnlyDictionary<string, int>)GetValue(HighlightedComponentsProperty);
			set => SetValue(HighlightedComponentsProperty, value);
		}

		public IEnumerable<string> GetUserWindowSelection(string firstCornerMessage, string secondCornerMessage)
		{
			return Enumerable.Empty<string>();
		}

		public string GetUserPickboxSelection(string message)
		{
			return null;
		}

		public void FocusHandles() { }
	}
}
