using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using CsGL.OpenGL;

namespace LorviRen.Base
{
	/// <summary>
	/// A point or direction in drawing units. Only Normalize changes its values.
	/// </summary>
	[Serializable()]
	[TypeConverter(typeof(VertexConverter))]
	public class Vertex
	{
		private double x, y, z;

		public double X { get { return this.x; } }
		public double Y { get { return this.y; } }
		public double Z { get { return this.z; } }

		public Vertex(double x, double y, double z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public Vertex(Vertex V) : this(V.X, V.Y, V.Z)
		{
		}

		/// <summary>
		/// Euclidean distance between the two points.
		/// </summary>
		public double distance(Vertex V)
		{
			double dx = this.x - V.X, dy = this.y - V.Y, dz = this.z - V.Z;
			return Math.Sqrt(dx * dx + dy * dy + dz * dz);
		}

		/// <summary>
		/// Scales this vertex to length 1; the zero vector stays as it is.
		/// </summary>
		public void Normalize()
		{
			double l = this.distance(new Vertex(0, 0, 0));
			if (l > 0)
			{
				this.x /= l;
				this.y /= l;
				this.z /= l;
			}
		}

		/// <summary>
		/// Emits the vertex between glBegin and glEnd.
		/// </summary>
		public void Apply()
		{
			OpenGL.glVertex3d(this.x, this.y, this.z);
		}

		public static Vertex operator+(Vertex v1, Vertex v2)
		{
			return new Vertex(v1.X + v2.X, v1.Y + v2.Y, v1.Z + v2.Z);
		}

		public override bool Equals(object obj)
		{
			Vertex v = obj as Vertex;
			return v != null && v.X == this.x && v.Y == this.y && v.Z == this.z;
		}

		public override int GetHashCode()
		{
			return this.x.GetHashCode() ^ (this.y.GetHashCode() * 397) ^ (this.z.GetHashCode() * 7919);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.CurrentCulture, "{0}; {1}; {2}", this.x, this.y, this.z);
		}
	}

	/// <summary>
	/// The location of a symbol; Apply moves the current OpenGL matrix there.
	/// </summary>
	[Serializable()]
	[TypeConverter(typeof(PositionConverter))]
	public class Position : Vertex
	{
		public Position(double x, double y, double z) : base(x, y, z)
		{
		}

		public Position(Vertex V) : base(V)
		{
		}

		/// <summary>
		/// Distance from the origin.
		/// </summary>
		public double Length
		{
			get { return this.distance(new Vertex(0, 0, 0)); }
		}

		/// <summary>
		/// The rotation that turns the local +X axis from this point towards P.
		/// </summary>
		public Rotation RotatedTo(Position P)
		{
			return new Rotation(P - this, new Vertex(0, 0, 0));
		}

		public new void Apply()
		{
			OpenGL.glTranslated(this.X, this.Y, this.Z);
		}

		public static Position operator+(Position p, Vertex v)
		{
			return new Position(p.X + v.X, p.Y + v.Y, p.Z + v.Z);
		}

		public static Position operator-(Position p, Vertex v)
		{
			return new Position(p.X - v.X, p.Y - v.Y, p.Z - v.Z);
		}
	}

	/// <summary>
	/// Shows a vertex as "x; y; z" in the property editor, with X, Y and Z expandable.
	/// </summary>
	public class VertexConverter : ExpandableObjectConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			string s = value as string;
			if (s == null)
				return base.ConvertFrom(context, culture, value);
			double[] v = Parts(s, 3, culture);
			return new Vertex(v[0], v[1], v[2]);
		}

		/// <summary>
		/// The numbers of a text such as "1; 2; 3", in the culture or else the current one.
		/// </summary>
		internal static double[] Parts(string s, int count, CultureInfo culture)
		{
			string[] parts = s.Split(';');
			if (parts.Length != count)
				throw new FormatException("Expected " + count + " numbers separated by ;");
			return Array.ConvertAll(parts, p => double.Parse(p, culture ?? CultureInfo.CurrentCulture));
		}

		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			return new Vertex((double)propertyValues["X"], (double)propertyValues["Y"], (double)propertyValues["Z"]);
		}
	}

	/// <summary>
	/// Converter for positions in the property editor.
	/// </summary>
	public class PositionConverter : VertexConverter
	{
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			return new Position((Vertex)base.ConvertFrom(context, culture, value));
		}

		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			return new Position((Vertex)base.CreateInstance(context, propertyValues));
		}
	}
}
