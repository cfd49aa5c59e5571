using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using CsGL.OpenGL;

namespace LorviRen.Base
{
	/// <summary>
	/// Angles in degrees about X, Y and Z, applied in the letter order of RotationOrder: the first
	/// letter acts on points first, as in Matrix.Rotate.
	/// </summary>
	[Serializable()]
	[TypeConverter(typeof(RotationConverter))]
	public class Rotation
	{
		private double x, y, z;
		private RotationOrder rotationOrder;

		public double X { get { return this.x; } }
		public double Y { get { return this.y; } }
		public double Z { get { return this.z; } }
		public RotationOrder RotationOrder { get { return this.rotationOrder; } }

		public Rotation(double x, double y, double z) : this(x, y, z, RotationOrder.XYZ)
		{
		}

		public Rotation(double x, double y, double z, RotationOrder rotationOrder)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.rotationOrder = rotationOrder;
		}

		/// <summary>
		/// The rotation (order XYZ) that turns the local X axis along a and the local Y axis
		/// towards b. Lengths do not matter; a b of zero length or along a leaves the turn about
		/// the X axis at 0.
		/// </summary>
		public Rotation(Vertex a, Vertex b)
		{
			Vertex ex = new Vertex(a);
			ex.Normalize();
			double h = Math.Sqrt(ex.X * ex.X + ex.Y * ex.Y);
			double beta = Math.Atan2(-ex.Z, h);
			double gamma = h < 1e-9 ? 0 : Math.Atan2(ex.Y, ex.X);
			double alpha = 0;
			double d = b.X * ex.X + b.Y * ex.Y + b.Z * ex.Z;
			Vertex ey = new Vertex(b.X - d * ex.X, b.Y - d * ex.Y, b.Z - d * ex.Z);
			if (ey.distance(new Vertex(0, 0, 0)) > 1e-9)
			{
				ey.Normalize();
				if (h < 1e-9)
					alpha = Math.Atan2(ey.X * Math.Sin(beta), ey.Y);
				else
					alpha = Math.Atan2(ey.Z, ex.X * ey.Y - ex.Y * ey.X);
			}
			this.x = alpha * 180 / Math.PI;
			this.y = beta * 180 / Math.PI;
			this.z = gamma * 180 / Math.PI;
			this.rotationOrder = RotationOrder.XYZ;
		}

		/// <summary>
		/// OpenGL post-multiplies, so the axis that acts first is turned last.
		/// </summary>
		public void Apply()
		{
			string order = this.rotationOrder.ToString();
			for (int i = 2; i >= 0; i--)
			{
				switch (order[i])
				{
					case 'X': OpenGL.glRotated(this.x, 1, 0, 0); break;
					case 'Y': OpenGL.glRotated(this.y, 0, 1, 0); break;
					case 'Z': OpenGL.glRotated(this.z, 0, 0, 1); break;
				}
			}
		}

		public override string ToString()
		{
			return string.Format("{0}; {1}; {2} ({3})", this.x, this.y, this.z, this.rotationOrder);
		}
	}

	/// <summary>
	/// Scale factors along X, Y and Z.
	/// </summary>
	[Serializable()]
	[TypeConverter(typeof(ScaleConverter))]
	public class Scale
	{
		private double x, y, z;

		public double X { get { return this.x; } }
		public double Y { get { return this.y; } }
		public double Z { get { return this.z; } }

		public Scale(double x, double y, double z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public void Apply()
		{
			OpenGL.glScaled(this.x, this.y, this.z);
		}

		public override string ToString()
		{
			return string.Format("{0}; {1}; {2}", this.x, this.y, this.z);
		}
	}

	/// <summary>
	/// Shows a rotation as "x; y; z (order)" in the property editor, with its parts expandable;
	/// a text without an order turns in the order XYZ.
	/// </summary>
	public class RotationConverter : VertexConverter
	{
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			string[] text = ((string)value).Split('(');
			Vertex v = (Vertex)base.ConvertFrom(context, culture, text[0]);
			RotationOrder order = text.Length > 1 ? (RotationOrder)Enum.Parse(typeof(RotationOrder), text[1].TrimEnd(')', ' ')) : RotationOrder.XYZ;
			return new Rotation(v.X, v.Y, v.Z, order);
		}

		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			return new Rotation((double)propertyValues["X"], (double)propertyValues["Y"], (double)propertyValues["Z"],
				(RotationOrder)propertyValues["RotationOrder"]);
		}
	}

	/// <summary>
	/// Shows scale factors as "x; y; z" in the property editor, with X, Y and Z expandable.
	/// </summary>
	public class ScaleConverter : VertexConverter
	{
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			Vertex v = (Vertex)base.ConvertFrom(context, culture, value);
			return new Scale(v.X, v.Y, v.Z);
		}

		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			Vertex v = (Vertex)base.CreateInstance(context, propertyValues);
			return new Scale(v.X, v.Y, v.Z);
		}
	}

	/// <summary>
	/// An axis aligned box from Point1 (the minimum corner) to Point2 (the maximum corner).
	/// </summary>
	[Serializable()]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class Range
	{
		private Vertex point1, point2;

		public Vertex Point1 { get { return this.point1; } set { this.point1 = value; } }
		public Vertex Point2 { get { return this.point2; } set { this.point2 = value; } }

		public Range(Vertex point1, Vertex point2)
		{
			this.point1 = point1;
			this.point2 = point2;
		}

		/// <summary>
		/// Draws the twelve edges of the box in the given color.
		/// </summary>
		public void DrawRange(Color color)
		{
			Vertex p = this.point1, q = this.point2;
			color.Apply();
			OpenGL.glBegin(OpenGL.GL_LINES);
			for (int i = 0; i < 4; i++)
			{
				double a = (i & 1) == 0 ? p.X : q.X, b = (i & 2) == 0 ? p.Y : q.Y;
				OpenGL.glVertex3d(a, b, p.Z); OpenGL.glVertex3d(a, b, q.Z);
				a = (i & 1) == 0 ? p.Y : q.Y; b = (i & 2) == 0 ? p.Z : q.Z;
				OpenGL.glVertex3d(p.X, a, b); OpenGL.glVertex3d(q.X, a, b);
				a = (i & 1) == 0 ? p.X : q.X; b = (i & 2) == 0 ? p.Z : q.Z;
				OpenGL.glVertex3d(a, p.Y, b); OpenGL.glVertex3d(a, q.Y, b);
			}
			OpenGL.glEnd();
		}
	}
}
