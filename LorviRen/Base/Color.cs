using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using CsGL.OpenGL;

namespace LorviRen.Base
{
	/// <summary>
	/// An OpenGL color, each part from 0 to 1. Two colors with the same parts are equal.
	/// </summary>
	[Serializable()]
	[TypeConverter(typeof(ColorConverter))]
	public class Color
	{
		private double r, g, b, a;

		public double R { get { return this.r; } }
		public double G { get { return this.g; } }
		public double B { get { return this.b; } }
		public double A { get { return this.a; } }

		public Color(double r, double g, double b) : this(r, g, b, 1)
		{
		}

		public Color(double r, double g, double b, double a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public Color(System.Drawing.Color c) : this(c.R / 255.0, c.G / 255.0, c.B / 255.0, c.A / 255.0)
		{
		}

		/// <summary>
		/// Sets the current drawing color, alpha included.
		/// </summary>
		public void Apply()
		{
			OpenGL.glColor4d(this.r, this.g, this.b, this.a);
		}

		/// <summary>
		/// Sets the color that glClear fills the color buffer with.
		/// </summary>
		public void ApplyToBackground()
		{
			OpenGL.glClearColor((float)this.r, (float)this.g, (float)this.b, (float)this.a);
		}

		public override bool Equals(object obj)
		{
			Color c = obj as Color;
			return !ReferenceEquals(c, null) && c.r == this.r && c.g == this.g && c.b == this.b && c.a == this.a;
		}

		public override int GetHashCode()
		{
			return this.r.GetHashCode() ^ (this.g.GetHashCode() * 397) ^ (this.b.GetHashCode() * 7919) ^ this.a.GetHashCode();
		}

		public static bool operator==(Color c1, Color c2)
		{
			return ReferenceEquals(c1, null) ? ReferenceEquals(c2, null) : c1.Equals(c2);
		}

		public static bool operator!=(Color c1, Color c2)
		{
			return !(c1 == c2);
		}

		public override string ToString()
		{
			return string.Format("{0}; {1}; {2}; {3}", this.r, this.g, this.b, this.a);
		}
	}

	/// <summary>
	/// Shows a color as "r; g; b; a" in the property editor, with its parts expandable.
	/// </summary>
	public class ColorConverter : ExpandableObjectConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			double[] c = VertexConverter.Parts((string)value, 4, culture);
			return new Color(c[0], c[1], c[2], c[3]);
		}

		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			return new Color((double)propertyValues["R"], (double)propertyValues["G"], (double)propertyValues["B"], (double)propertyValues["A"]);
		}
	}
}
