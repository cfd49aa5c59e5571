/*
 * Represents a text box symbol with a text, an ID and vertical and horizontal alignment, shown as
 * a unit square with both diagonals. SetVertices places and sizes it from two picked corners.
 * These four fields are serialized under their own keys after the base data.
 */
using System;
using System.Runtime.Serialization;
using CsGL.OpenGL;
using LorviRen.Base;

namespace LorviRen.Symbols.TwoD
{
	[Serializable]
	public class TextBox : Symbol2D
	{
		private string text = "Textbox";
		private string id = "Textbox";
		private VertTextAlign vertTextAlign = VertTextAlign.bottom;
		private HorzTextAlign horzTextAlign;

		public string Text
		{
			get { return text; }
			set
			{
				text = value;
			}
		}

		public string ID
		{
			get { return id; }
			set
			{
				id = value;
			}
		}

		public VertTextAlign VertTextAlign
		{
			get { return vertTextAlign; }
			set { vertTextAlign = value; }
		}

		public HorzTextAlign HorzTextAlign
		{
			get { return horzTextAlign; }
			set { horzTextAlign = value; }
		}

		public TextBox()
		{
		}


		public TextBox(SerializationInfo si, StreamingContext sct)
			: base(si, sct)
		{
			text =  si.GetString("text");
			id = si.GetString("id");
			// All four keys must be present in the stream, because GetString and GetValue throw
			// when a key is missing.
			vertTextAlign = (VertTextAlign)si.GetValue("vertTextAlign", typeof(VertTextAlign));
			horzTextAlign = (HorzTextAlign)si.GetValue("horzTextAlign", typeof(HorzTextAlign));
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("text", text);
			info.AddValue("id", id);
			info.AddValue("vertTextAlign", vertTextAlign);
			info.AddValue("horzTextAlign", horzTextAlign);
		}

		public override void Draw2DObject(bool withNames, CADDrawing dr)
		{
			// Draws the outline of the unit square first, then its two diagonals.
			OpenGL.glBegin(OpenGL.GL_LINE_LOOP);
			OpenGL.glVertex3d(0, 0, 0);
			OpenGL.glVertex3d(1, 0, 0);
			OpenGL.glVertex3d(1, 1, 0);
			OpenGL.glVertex3d(0, 1, 0);
			OpenGL.glVertex3d(0, 0, 0);
			OpenGL.glEnd();

			OpenGL.glBegin(OpenGL.GL_LINES);
			OpenGL.glVertex3d(0, 0, 0);
			OpenGL.glVertex3d(1, 1, 0);
			OpenGL.glVertex3d(0, 1, 0);
			OpenGL.glVertex3d(1, 0, 0);
			OpenGL.glEnd();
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

				// Corners (0,0,0) and (0,2,3) fall in the YZ case, giving a Scale of (-3, 2, 1)
				// and a 90 rotation on the second axis. When X and Y are both nonzero, the XY case
				// wins. A vector along a single axis leaves the InitValues scale unchanged.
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
			return string.Format("Textbox - {0:f3} x {1:f3}", Scale.X, Scale.Y);
		}
	}
}
