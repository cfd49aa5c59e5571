/*
 * Serves as the base for flat symbols: DrawObject wraps Draw2DObject, which subclasses override,
 * and the default draws nothing.
 */
using System;
using System.Runtime.Serialization;
using CsGL.OpenGL;
using LorviRen.Base;

namespace LorviRen.Symbols.TwoD
{
	[Serializable]
	public class Symbol2D : BaseSymbol
	{
		public Symbol2D()
		{
		}


		public Symbol2D(SerializationInfo si, StreamingContext sct)
			: base(si, sct)
		{
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
		}

		public override void DrawObject(bool WithNames, CADDrawing dr)
		{
			// A selected symbol is drawn dashed, red and three wide. Afterwards only the stipple
			// is switched off again.
			if (selected)
			{
				OpenGL.glEnable(OpenGL.GL_LINE_STIPPLE);
				OpenGL.glLineStipple(6, 0xaaaa);
				new Base.Color(System.Drawing.Color.Red).Apply();
				OpenGL.glLineWidth(3);
			}
			Draw2DObject(WithNames, dr);
			if (selected)
				OpenGL.glDisable(OpenGL.GL_LINE_STIPPLE);
		}

		public virtual void Draw2DObject(bool withNames, CADDrawing dr)
		{
		}

		public override void DrawSelection(bool WithNames, CADDrawing dr, CADLayer layer)
		{
		}
	}
}
