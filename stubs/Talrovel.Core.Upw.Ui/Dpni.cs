// Stand-in for the maker's trade engines (Dpni) and their contracts. No calculation is rebuilt:
// an engine holds the network and parameters it is given and is never calculated.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Talrovel.Api.ComponentParameter;
using Talrovel.Api.Hydraulic;
using Talrovel.Api.Hydraulic.Common;
using Talrovel.Api.Upw;
using Talrovel.Core.Calculation.Ui;
using Talrovel.Core.Dpni.Contracts;
using Talrovel.Core.Dpni.Contracts.Ui;

namespace Talrovel.Core.Dpni.Contracts
{
	/// <summary>
	/// The program that hosts the trade user interfaces.
	/// </summary>
	public interface IDpniClient
	{
		void PerspectiveChanged(PerspectiveType perspectiveType);
	}

	public enum Trade { PotableWater, Heating, WasteWater, WasserAllgemein, Schmutzwasser, Regenwasser }

	public enum ProjectState { NotCalculated, Calculated }

	public enum DpniSelectionMode { Normal, Changed, Fließweg }

	public enum HighlightType { Abgangsarmatur, Fließweg, DarkGreen_Hellpink, GrayOut }

	public enum DpniFeatures { DruckrohrEntwässerung }

	public class ProjectStateChangedEventArgs : EventArgs
	{
		public ProjectState OldState { get; set; }
		public ProjectState NewState { get; set; }
	}

	public interface IDpni
	{
		UpwDocument Network { get; }
		ProjectState ProjectState { get; }
		ObservableCollection<Message> Messages { get; }

		CalculationResult GetCalculationResult();
		void SetNetwork(UpwDocument network, bool recalculate);
		void SetParameter(ParameterList parameterList);
		ComponentData UpdateComponentData(string id, ComponentData data);

		event EventHandler<string> ComponentChanged;
		event EventHandler<ProjectStateChangedEventArgs> ProjectStateChanged;
		event EventHandler<UpwDocument> NetworkChanged;
	}
}

namespace Talrovel.Core.Dpni.Contracts.Ui
{
	public class ComponentsAccentuationEventArgs : EventArgs
	{
		/// <summary>
		/// key: component id value: color as argb
		/// </summary>
		public IReadOnlyDictionary<string, int> ComponentAccentuations { get; set; }
	}

	public interface IDpniSelection
	{
		void SelectComponents(IEnumerable<string> ids, DpniSelectionMode mode, bool extendOldSelection);
	}

	public interface IDpniUi
	{
		event EventHandler<ComponentsAccentuationEventArgs> AccentuateComponents;

		IDpniSelection GetSelectionObject(PerspectiveType perspectiveType);
	}

	public interface IDpniTradeItem
	{
		Trade Trade { get; }
		IDpni Dpni { get; }
		IDpniUi DpniUi { get; }
	}
}

namespace Talrovel.Core.Dpni.Implementation.Shared
{
	public class DpniTradeItem : IDpniTradeItem
	{
		public DpniTradeItem(Trade trade)
		{
			Trade = trade;
		}

		public Trade Trade { get; }
		public IDpni Dpni { get; } = new Dpni();
		public IDpniUi DpniUi { get; } = new DpniUi();
	}

	public class Dpni : IDpni
	{
		ParameterList _parameterList;

		public UpwDocument Network { get; private set; }
		public ProjectState ProjectState => ProjectState.NotCalculated;
		public ObservableCollection<Message> Messages { get; } = new ObservableCollection<Message>();

		/// <summary>
		/// Null: nothing is calculated here.
		/// </summary>
		public CalculationResult GetCalculationResult() => null;

		public void SetNetwork(UpwDocument network, bool recalculate)
		{
			Network = network;
			NetworkChanged?.Invoke(this, network);
		}

		public void SetParameter(ParameterList parameterList)
		{
			_parameterList = parameterList;
		}

		public ComponentData UpdateComponentData(string id, ComponentData data) => data;

#pragma warning disable CS0067
		public event EventHandler<string> ComponentChanged;
		public event EventHandler<ProjectStateChangedEventArgs> ProjectStateChanged;
#pragma warning restore CS0067
		public event EventHandler<UpwDocument> NetworkChanged;
	}

	public class DpniUi : IDpniUi
	{
#pragma warning disable CS0067
		public event EventHandler<ComponentsAccentuationEventArgs> AccentuateComponents;
#pragma warning restore CS0067

		public IDpniSelection GetSelectionObject(PerspectiveType perspectiveType) => new DpniSelection();
	}

	/// <summary>
	/// The stand-in engine has no tables or views that could show a selection.
	/// </summary>
	public class DpniSelection : IDpniSelection
	{
		public void SelectComponents(IEnumerable<string> ids, DpniSelectionMode mode, bool extendOldSelection) { }
	}
}
