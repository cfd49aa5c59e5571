// Stand-in for the maker's component library: the model as the component editor reads and
// writes it, data holders only.
using System.Collections.ObjectModel;
using System.Windows.Media.Media3D;

namespace Dendrit.Core.BauteilLibrary
{
	public enum VertTextAlign { Top, Middle, Bottom, Baseline }
	public enum HorzTextAlign { Left, Middle, Right }
}

namespace Dendrit.Core.BauteilLibrary.Persistence
{
	public enum componentKind { }
}

namespace Dendrit.Core.BauteilLibrary.Model
{
	public enum ConnectionType { Input, Output, Bidirectional }

	public class Component
	{
		public ObservableCollection<Graphic> Graphics { get; } = new ObservableCollection<Graphic>();
	}

	public class Graphic
	{
		public ObservableCollection<Elements.Element> Elements { get; } = new ObservableCollection<Elements.Element>();
	}
}

namespace Dendrit.Core.BauteilLibrary.Model.Elements
{
	public abstract class Element { }

	public abstract class PlacedElement : Element
	{
		protected PlacedElement(Point3D insertionPoint) { InsertionPoint = insertionPoint; }
		public Point3D InsertionPoint { get; }
	}

	public abstract class SizedElement : PlacedElement
	{
		protected SizedElement(Point3D insertionPoint, double width, double height, double rx, double ry, double rz) : base(insertionPoint)
		{
			Width = width; Height = height; Rx = rx; Ry = ry; Rz = rz;
		}
		public double Width { get; }
		public double Height { get; }
		public double Rx { get; }
		public double Ry { get; }
		public double Rz { get; }
	}

	public class Line : PlacedElement
	{
		public Line(Point3D insertionPoint, Point3D endPoint) : base(insertionPoint) { EndPoint = endPoint; }
		public Point3D EndPoint { get; }
	}

	public class Arc : PlacedElement
	{
		public Arc(Point3D insertionPoint, double radius, double startAngle, double endAngle) : base(insertionPoint)
		{
			Radius = radius; StartAngle = startAngle; EndAngle = endAngle;
		}
		public double Radius { get; }
		public double StartAngle { get; }
		public double EndAngle { get; }
	}

	public class Circle : SizedElement
	{
		public Circle(Point3D insertionPoint, double width, double height, double rx, double ry, double rz)
			: base(insertionPoint, width, height, rx, ry, rz) { }
	}

	public class Rectangle : SizedElement
	{
		public Rectangle(Point3D insertionPoint, double width, double height, double rx, double ry, double rz, double radiusX, double radiusY)
			: base(insertionPoint, width, height, rx, ry, rz)
		{
			RadiusX = radiusX; RadiusY = radiusY;
		}
		public double RadiusX { get; }
		public double RadiusY { get; }
	}

	public class TextBox : SizedElement
	{
		public TextBox(string id, Point3D insertionPoint, double width, double height, double rx, double ry, double rz, string text,
			VertTextAlign vertTextAlign, HorzTextAlign horzTextAlign) : base(insertionPoint, width, height, rx, ry, rz)
		{
			Id = id; Text = text; VertTextAlign = vertTextAlign; HorzTextAlign = horzTextAlign;
		}
		public string Id { get; }
		public string Text { get; }
		public VertTextAlign VertTextAlign { get; }
		public HorzTextAlign HorzTextAlign { get; }
	}

	public class Connection : PlacedElement
	{
		public Connection(string id, Point3D insertionPoint, string layers, ConnectionType type, bool visible, double geodeticHeight) : base(insertionPoint)
		{
			Id = id; Layers = (layers ?? "").Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries); Type = type; Visible = visible; GeodeticHeight = geodeticHeight;
		}
		public string Id { get; }
		public string[] Layers { get; }
		public ConnectionType Type { get; }
		public bool Visible { get; }
		public double GeodeticHeight { get; }
	}

	public class Solid : Element
	{
		public Solid(Point3D[] vertices) { Vertices = vertices; }
		public Point3D[] Vertices { get; }
	}

	public class LabelPoint : PlacedElement
	{
		public LabelPoint(Point3D insertionPoint) : base(insertionPoint) { }
	}
}
