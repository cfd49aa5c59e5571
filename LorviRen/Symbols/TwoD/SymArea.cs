/*
 * Draws a dashed green rectangle as a unit square in local coordinates, sized by the Scale that
 * SetVertices derives from two opposite corners. The plane is chosen from which components of the
 * corner-to-corner vector are nonzero, and a Rotation is added for the XZ and YZ cases.
 */
using System;
using System.Runtime.Serialization;
using CsGL.OpenGL;
using LorviRen.Base;

namespace LorviRen.Symbols.TwoD
{
	[Serializable]
	public class SymArea : Symbol2D
	{
		public SymArea()
		{
			this.Color = new LorviRen.Base.Color(System.Drawing.Color.Green);
		}

		public SymArea(SerializationInfo si, StreamingContext sct)
			: base(si, sct)
		{
			this.Color = new LorviRen.Base.Color(System.Drawing.Color.Green);
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
		}

		public override void Draw2DObject(bool withNames, CADDrawing dr)
		{
			OpenGL.glEnable(OpenGL.GL_LINE_STIPPLE);
			OpenGL.glLineStipple(6, 0xaaaa);
			OpenGL.glBegin(OpenGL.GL_LINE_LOOP);
			OpenGL.glVertex3d(0.0f, 0.0f, 0.0f);
			OpenGL.glVertex3d(1.0f, 0.0f, 0.0f);
			OpenGL.glVertex3d(1.0f, 1.0f, 0.0f);
			OpenGL.glVertex3d(0.0f, 1.0f, 0.0f);
			OpenGL.glVertex3d(0.0f, 0.0f, 0.0f);
			OpenGL.glEnd();
			OpenGL.glDisable(OpenGL.GL_LINE_STIPPLE);
		}

		public override Range GetRange()
		{
			return new Range(new Vertex(0, 0, 0), new Vertex(1, 1, 0));
		}

		public override int SetVertices(Position[] p)
		{
			InitValues();
			if (p.Length >= 1)
				Position = p[0];

			if (p.Length >= 2)
			{
				Position vector = p[1] - Position;

				// Corners (1,1,0) and (4,3,0) give a Scale of (3, 2, 1). When X and Y are both
				// nonzero, the XY case wins even if Z is nonzero too. A vector with only one
				// nonzero component matches no case and keeps the scale that InitValues set.
				if (vector.X != 0 && vector.Y != 0)
				{
					Scale = new Scale(p[1].X - Position.X, p[1].Y - Position.Y, 1.0);
				}
				else if (vector.X != 0 && vector.Z != 0)
				{
					Scale = new Scale(vector.X, vector.Z, 1.0);
					Rotation = new Rotation(90.0, 0, 0);
				}
				else if (vector.Y != 0 && vector.Z != 0)
				{
					Scale = new Scale(-vector.Z, vector.Y, 1.0);
					Rotation = new Rotation(0, 90.0, 0);
				}
			}

			// Three or more points return 2, one or two return 1, and none returns 0.
			if (p.Length > 2)
				return 2;
			if (p.Length > 0)
				return 1;

			return 0;
		}

		public override string ToString()
		{
			return string.Format("SymArea - {0:f3} x {1:f3}", Scale.X, Scale.Y);
		}
	}
}
