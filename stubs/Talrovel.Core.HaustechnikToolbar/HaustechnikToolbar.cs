// Stand-in for the maker's trade toolbar and the trade contexts it lists: choosing a trade
// activates its context. The trades' own user interfaces are not rebuilt.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Talrovel.Common.ViewManagement;
using Talrovel.Core.Calculation.Contracts;
using Talrovel.Core.Calculation.Ui;
using Talrovel.Core.Calculation.Ui.ControlCenter.Context;
using Talrovel.Core.Dpni.Contracts;
using Talrovel.Core.Dpni.Contracts.Ui;
using Talrovel.Core.Dpni.Implementation.Shared;

namespace Talrovel.Core.Calculation.Ui.ControlCenter.Context
{
	/// <summary>
	/// The user interface of one trade in a calculation document.
	/// </summary>
	public abstract class DpniContext
	{
		readonly IDpniClient _client;

		protected DpniContext(string id, Trade trade, IDpniClient client)
		{
			Id = id;
			Trade = new DpniTradeItem(trade);
			_client = client;
		}

		public string Id { get; }

		public IDpniTradeItem Trade { get; }

		public bool IsPickAddActive { get; set; }

		public PerspectiveType PerspectiveToActivate
		{
			set => _client.PerspectiveChanged(value);
		}

		public event EventHandler Activate;

		internal void OnActivate()
		{
			Activate?.Invoke(this, EventArgs.Empty);
		}

		public override string ToString() => Trade.Trade.ToString();
	}

	public class PotableWaterContext : DpniContext
	{
		public PotableWaterContext(ICalculationDocument document, object materialService, RadToolViewManager toolViewManager,
			IDpniClient client, object printService, object reportService)
			: base("pw", Dpni.Contracts.Trade.PotableWater, client) { }
	}

	public class WasteWaterContext : DpniContext
	{
		public WasteWaterContext(ICalculationDocument document, object materialService, RadToolViewManager toolViewManager,
			IDpniClient client, object printService, object reportService)
			: base("ww", Dpni.Contracts.Trade.WasteWater, client) { }
	}

	public class HeatingContext : DpniContext
	{
		public HeatingContext(ICalculationDocument document, object materialService, RadToolViewManager toolViewManager,
			IDpniClient client, object printService, object reportService)
			: base("ht", Dpni.Contracts.Trade.Heating, client) { }
	}
}

namespace Talrovel.Core.HaustechnikToolbar
{
	/// <summary>
	/// Lists the trades; the chosen one is activated. A context chosen in code before the trades
	/// that hold it are set is activated once they are.
	/// </summary>
	public class HaustechnikToolbar : ListBox
	{
		IEnumerable<DpniContext> _trades = Enumerable.Empty<DpniContext>();
		DpniContext _selectedContext;
		DpniContext _contextToActivate;

		public IEnumerable<DpniContext> Trades
		{
			get => _trades;
			set
			{
				_trades = value;
				ItemsSource = value;
				SelectedItem = _selectedContext;
				var context = _contextToActivate;
				_contextToActivate = null;
				context?.OnActivate();
			}
		}

		public DpniContext SelectedContext
		{
			get => _selectedContext;
			set
			{
				if (_selectedContext == value)
				{
					return;
				}
				_selectedContext = value;
				SelectedItem = value;
				if (_trades.Contains(value))
				{
					value.OnActivate();
				}
				else
				{
					_contextToActivate = value;
				}
			}
		}

		protected override void OnSelectionChanged(SelectionChangedEventArgs e)
		{
			base.OnSelectionChanged(e);
			if (SelectedItem is DpniContext context)
			{
				SelectedContext = context;
			}
		}
	}
}
