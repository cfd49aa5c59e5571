// Stand-in for the maker's calculation documents and their connector. No calculation engine is
// rebuilt: a new document is empty, and the document file format (opening, saving) is not
// available here.
using System;
using System.Collections.Generic;
using System.Linq;
using Talrovel.Api.CalHydra;
using Talrovel.Common.ProjectData.Model;
using Talrovel.Core.Calculation.Contracts;
using Talrovel.Core.Calculation.Contracts.EventArgs;
using Talrovel.Core.Dpni.Contracts;
using Talrovel.Core.Upw.CadApi;
using Talrovel.Core.Upw.Ui.Contracts;
using Talrovel.Raumbuch.Infrastructure.Persistence;

namespace Talrovel.Common.ProjectData.Model
{
	public class Liegenschaft
	{
		public string Postleitzahl { get; set; }
		public string Ort { get; set; }
	}

	public class ProjektDeckblatt
	{
		public Liegenschaft Liegenschaft { get; set; }
		public string ProjektBezeichnung { get; set; }
		public string ProjektNummer { get; set; }
	}
}

namespace Talrovel.Core.Calculation.Ui
{
	public enum PerspectiveType { Table, ResultTable, ResultView, NetworkCreationPipework, FlowPath, ReadOnlyPipework, AnalysisGrayOut }
}

namespace Talrovel.Core.Calculation.Contracts
{
	public class PlaneInfo { }

	public class Planes : List<PlaneInfo> { }

	public class UiSettings
	{
		public Trade SelectedTrade { get; set; }
	}

	public class FeatureAllowedEventArgs : System.EventArgs
	{
		public DpniFeatures Feature { get; set; }
		public bool IsAllowed { get; set; }
	}

	/// <summary>
	/// Lets the calculation show the components it refers to.
	/// </summary>
	public interface IComponentSelectionService
	{
		void FocusHandles(IEnumerable<string> handles);
	}

	public interface ICalculationDocument
	{
		UiSettings UiSettings { get; }
		bool IsProjectDataAvailable { get; }
		ProjektDeckblatt ProjektDeckblatt { get; }
		string DocumentFileName { get; set; }
		Planes Planes { get; set; }

		void Save(string fileName);

		event EventHandler StartingAsyncOperation;
		event EventHandler FinishedAsyncOperation;
		event EventHandler DocumentModified;
		event EventHandler ProjectDataChanged;
		event EventHandler<FeatureAllowedEventArgs> FeatureAllowedRequest;
		event EventHandler<IUpwSymbolDefinition> CreateSymbolDefinition;
		event EventHandler<RaumbuchValidationEventArgs> BeforeValidateRaumbuch;
		event EventHandler<RaumbuchAvailableEventArgs> RaumbuchAvailable;
	}
}

namespace Talrovel.Core.Calculation.Contracts.EventArgs
{
	public class RaumbuchValidationEventArgs : System.EventArgs
	{
		public RaumbuchDaten Raumbuch { get; private set; }
		public Raumanforderungen Raumanforderungen { get; private set; }

		public void SetValidationData(RaumbuchDaten raumbuch, Raumanforderungen raumanforderungen)
		{
			Raumbuch = raumbuch;
			Raumanforderungen = raumanforderungen;
		}
	}

	public class RaumbuchAvailableEventArgs : System.EventArgs
	{
		public bool RaumbuchAvailable { get; set; }
	}
}

namespace Talrovel.Core.Calculation.Document.ExtensionMethods
{
	public static class PlanesExtensions
	{
		public static List<PlaneInfo> ToPlaneInfos(this Planes planes)
		{
			return planes.ToList();
		}
	}
}

namespace Talrovel.Core.Calculation.Connector
{
	public class Derivat
	{
		public Derivat(string name)
		{
			Name = name;
		}

		public string Name { get; }
	}

	public class CalculationConnector
	{
		public static CalculationConnector GetInstance(Derivat derivat, IReadOnlyDictionary<Trade, LicenseMode> licenses, Action signalProgress)
		{
			return new CalculationConnector();
		}

		public ICalculationDocument NewCalculationDocument(IComponentSelectionService selectionService,
			Func<UpwRoom, UpwPoint, bool> isPositionInsideUpwRoomHandler)
		{
			return new CalculationDocument();
		}

		public ICalculationDocument OpenCalculationDocument(string fileName, IComponentSelectionService selectionService,
			Func<UpwRoom, UpwPoint, bool> isPositionInsideUpwRoomHandler)
		{
			throw new NotSupportedException("Calculation documents belong to the calculation platform, which is not part of this build.");
		}
	}

	/// <summary>
	/// An empty document without project data.
	/// </summary>
	class CalculationDocument : ICalculationDocument
	{
		public UiSettings UiSettings => null;
		public bool IsProjectDataAvailable => false;
		public ProjektDeckblatt ProjektDeckblatt => null;
		public string DocumentFileName { get; set; }
		public Planes Planes { get; set; } = new Planes();

		public void Save(string fileName)
		{
			throw new NotSupportedException("Calculation documents belong to the calculation platform, which is not part of this build.");
		}

#pragma warning disable CS0067
		public event EventHandler StartingAsyncOperation;
		public event EventHandler FinishedAsyncOperation;
		public event EventHandler DocumentModified;
		public event EventHandler ProjectDataChanged;
		public event EventHandler<FeatureAllowedEventArgs> FeatureAllowedRequest;
		public event EventHandler<IUpwSymbolDefinition> CreateSymbolDefinition;
		public event EventHandler<RaumbuchValidationEventArgs> BeforeValidateRaumbuch;
		public event EventHandler<RaumbuchAvailableEventArgs> RaumbuchAvailable;
#pragma warning restore CS0067
	}
}
