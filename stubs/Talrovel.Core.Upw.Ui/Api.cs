// Stand-in for the maker's network, result, component and room book services. The file formats
// (.upw, .chp, .calhydraResult, .raumbuch) belong to the platform and are not available here.
using System;
using System.Collections.Generic;
using System.Xml;
using Talrovel.Api.ComponentParameter;
using Talrovel.Api.Hydraulic;
using Talrovel.Api.Hydraulic.Common;
using Talrovel.Api.Upw;
using Talrovel.Core.BauteilLibrary.Repositories;
using Talrovel.Core.Calculation.Contracts;
using Talrovel.Core.Upw.CadApi;
using Talrovel.Core.Upw.CadApi.Extensions;
using Talrovel.Core.Upw.Ui.Contracts;

namespace Talrovel.Api.ComponentParameter
{
	public class ParameterList { }

	public class ComponentData { }
}

namespace Talrovel.Api.Upw
{
	public class UpwComponent
	{
		public string Id { get; set; }
		public ComponentData Data { get; private set; }

		public void SetData(ComponentData data)
		{
			Data = data;
		}
	}

	public class UpwDocument
	{
		public IEnumerable<UpwComponent> Components { get; set; } = new List<UpwComponent>();
	}
}

namespace Talrovel.Api.Upw.Persistence
{
	public static class UpwXmlSerializer
	{
		public static UpwDocument LoadUpw(string fileName)
		{
			throw new NotSupportedException("The .upw format belongs to the platform, which is not part of this build.");
		}
	}

	/// <summary>
	/// A pipe network with its planes and parameters, as a .chp file holds it.
	/// </summary>
	public class CalHydraPipework
	{
		public Planes Planes { get; set; }
		public UpwDocument UpwDocument { get; set; }
		public ParameterList ParameterList { get; set; }

		public static CalHydraPipework FromFile(string fileName)
		{
			throw new NotSupportedException("The .chp format belongs to the platform, which is not part of this build.");
		}
	}
}

namespace Talrovel.Api.Hydraulic.Common
{
	/// <summary>
	/// A message of a calculation.
	/// </summary>
	public class Message { }
}

namespace Talrovel.Api.Hydraulic
{
	public class CalculationResult
	{
		public CalculationResult(IReadOnlyList<Message> messages)
		{
			Messages = messages;
		}

		public IReadOnlyList<Message> Messages { get; }
	}

	public class CalculationResultSerializer
	{
		const string NotAvailable = "The .calhydraResult format belongs to the platform, which is not part of this build.";

		public XmlDocument Serialize(CalculationResult result) => throw new NotSupportedException(NotAvailable);

		public void Serialize(CalculationResult result, string fileName) => throw new NotSupportedException(NotAvailable);

		public void WriteSchemaFile(string fileName) => throw new NotSupportedException(NotAvailable);
	}
}

namespace Talrovel.Core.Hydraulic.ResultConverter
{
	public static class ResultConverter
	{
		public static CalculationResult Convert(Message[] messages)
		{
			return new CalculationResult(messages);
		}
	}
}

namespace Talrovel.Core.Hydraulic.Services.NetzwerkAnalyse
{
	/// <summary>
	/// The network analysis is not rebuilt: a network is kept as it is.
	/// </summary>
	public static class UpwCleaner
	{
		public static UpwDocument Clean(UpwDocument document) => document;
	}
}

namespace Talrovel.Core.BauteilLibrary.Repositories
{
	public class ComponentRepository
	{
		public static ComponentRepository DefaultInstance { get; } = new ComponentRepository();
	}
}

namespace Talrovel.Core.Hydraulic.UI.Common.Views.Services
{
	/// <summary>
	/// The CAD system is not rebuilt, so there are no blocks to define.
	/// </summary>
	public class UpwSymbolDefinitionService
	{
		public UpwSymbolDefinitionService(ComponentRepository repository) { }

		public void DefineBlock(IUpwSymbolDefinition symbolDefinition) { }
	}
}

namespace Talrovel.Raumbuch.Infrastructure.Persistence
{
	public class RaumbuchDaten { }

	public class Raumanforderungen { }

	public class RaumbuchContainer
	{
		public RaumbuchDaten Raumbuch { get; set; }
		public Raumanforderungen Raumanforderungen { get; set; }
	}

	public static class RbPersistor
	{
		public static RaumbuchContainer Load(string fileName)
		{
			throw new NotSupportedException("The .raumbuch format belongs to the platform, which is not part of this build.");
		}
	}
}

namespace Talrovel.Core.Upw.CadApi
{
	public class UpwPoint
	{
		public double X { get; set; }
		public double Y { get; set; }
	}

	public class UpwRoom
	{
		/// <summary>
		/// The corners of the room's drainage area, in order.
		/// </summary>
		public IReadOnlyList<UpwPoint> Outline { get; set; }
	}
}

namespace Talrovel.Core.Upw.CadApi.Extensions
{
	public static class UpwPointExtensions
	{
		/// <summary>
		/// Whether the point lies inside the polygon (even-odd rule).
		/// </summary>
		public static bool IsInside(this UpwPoint point, IReadOnlyList<UpwPoint> polygon)
		{
			var inside = false;
			for (int i = 0, j = polygon.Count - 1; i < polygon.Count; j = i++)
			{
				UpwPoint a = polygon[i], b = polygon[j];
				if ((a.Y > point.Y) != (b.Y > point.Y) && point.X < (b.X - a.X) * (point.Y - a.Y) / (b.Y - a.Y) + a.X)
				{
					inside = !inside;
				}
			}
			return inside;
		}
	}
}

namespace Talrovel.Core.Dpni.Implementation.WasteWater
{
	public static class UpwRoomExtensions
	{
		public static bool IsPositionInsideEntwässerungsfläche(this UpwRoom room, UpwPoint position)
		{
			return position.IsInside(room.Outline);
		}
	}
}
