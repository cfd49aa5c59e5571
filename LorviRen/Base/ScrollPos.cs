/*
 * ScrollPos is a Vertex that keeps its own type through arithmetic and through editing in the
 * property grid.
 */
using System;
using System.Collections;
using System.ComponentModel;
using CsGL.OpenGL;
using CsGL.Basecode;


namespace LorviRen.Base
{
	/// <summary>
	/// The screen relative position
	/// </summary>
	[Serializable()]
	[TypeConverter(typeof(ScrollPosConverter))]
	public class ScrollPos : Vertex
	{
		public ScrollPos(double x, double y, double z):
			base(x,y,z)
		{
		}

		public ScrollPos(Vertex V):base(V)
		{
		}

		/// <summary>
		/// Adds component by component and returns a new ScrollPos, so sums stay ScrollPos and the
		/// operands are left as they were.
		/// </summary>
		public static ScrollPos operator+(ScrollPos sp1, ScrollPos sp2)
		{
			return new ScrollPos(sp1.X + sp2.X, sp1.Y + sp2.Y, sp1.Z + sp2.Z);
		}

		public static ScrollPos operator-(ScrollPos sp1, ScrollPos sp2)
		{
			return new ScrollPos(sp1.X - sp2.X, sp1.Y - sp2.Y, sp1.Z - sp2.Z);
		}
	}

	/// <summary>
	/// Converter for scrollpositions in the property editor.
	/// </summary>
	public class ScrollPosConverter: VertexConverter
	{
		/// <summary>
		/// Wraps the Vertex that the base converter makes into a ScrollPos, so the edited property
		/// keeps its ScrollPos type.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, 
			System.Globalization.CultureInfo culture, object value)
		{
			return new ScrollPos((Vertex)base.ConvertFrom(context,culture, value));
		}

		public override object CreateInstance(ITypeDescriptorContext context, 
			System.Collections.IDictionary propertyValues)
		{
			return new ScrollPos((Vertex)base.CreateInstance(context,propertyValues));
		}

	}
}
