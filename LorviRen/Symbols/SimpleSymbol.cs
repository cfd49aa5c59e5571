/*
 * Two BaseSymbol subclasses for point-like annotations: a marker that draws three black axis lines
 * around a small dark red sphere, and a text symbol that stores a string. Each serializes the base
 * data plus its own fields, and each places itself in SetVertices from the first picked position
 * after calling InitValues.
 */
using System;
using CsGL.OpenGL;
using System.Runtime.Serialization;
using LorviRen.Base;

namespace LorviRen.Symbols
{
	[Serializable]
	public class LabelPoint:
		BaseSymbol
	{
		public LabelPoint()
			:base()
		{
		}

		public LabelPoint(SerializationInfo si, StreamingContext sct)
			: base(si, sct)
		{
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData (info, context);
		}

		protected override void InitSymbol()
		{
			base.InitSymbol ();
		}

		/// <summary>
		/// The arm length is 10 divided by the drawing's zoom factor, so the marker keeps its
		/// on-screen size as the zoom changes. At ZoomFactor 4 the axes run from -2.5 to 2.5 and
		/// the sphere radius is 1.25.
		/// </summary>
		public override void DrawObject(bool WithNames, CADDrawing dr)
		{
			double size = 10.0 / dr.ZoomFactor;
			// The color buffer bits do not hold the current color, so the color set below stays
			// current after glPopAttrib; the next symbol sets its own or its layer's color.
			OpenGL.glPushAttrib(OpenGL.GL_COLOR_BUFFER_BIT);
			OpenGL.glColor3d(0,0,0);
			OpenGL.glBegin(OpenGL.GL_LINES);
			OpenGL.glVertex3d(-size, 0, 0);
			OpenGL.glVertex3d( size, 0, 0);
			OpenGL.glVertex3d(0, -size,0);
			OpenGL.glVertex3d(0, size, 0);
			OpenGL.glVertex3d(0, 0, -size);
			OpenGL.glVertex3d(0, 0, size);
			OpenGL.glEnd();

			OpenGL.glColor3d(0.6, 0, 0);
			GLUquadric quad = GLU.gluNewQuadric();
			GLU.gluQuadricNormals(quad, GLU.GLU_SMOOTH);
			GLU.gluSphere(quad, size / 2, 8,8);
			GLU.gluDeleteQuadric(quad);
			OpenGL.glPopAttrib();
		}

		/// <summary>
		/// This is a fixed box of ±0.01 and does not follow the zoom-dependent size drawn above.
		/// </summary>
		public override Range GetRange()
		{
			return new Range(new Vertex(-0.01,-0.01,-0.01), 
			                 new Vertex( 0.01, 0.01, 0.01));
		}
		/// <summary>
		/// Only the first point is used. The method returns 2 as soon as one point is given, while
		/// the other symbols here return 2 only for three or more points.
		/// </summary>
		public override int SetVertices(Position[] p)
		{
			InitValues();
			if (p.Length>0)
				this.Position = p[0];
			if (p.Length>0) return 2;
			return 0;
		}

	}


	[Serializable]
	public class SimpleText:
		BaseSymbol
	{
		string text = "Test";
        /// <summary>
        /// Setting Text notifies through OnSymbolChange. The deserializing constructor writes the
        /// field directly, so nothing is notified there.
        /// </summary>
        public string Text
        {
            get { return text; }
            set { 
                text = value;
				OnSymbolChange();
            }
        }
		public SimpleText()
			:base()
		{
		}

		public SimpleText(SerializationInfo si, StreamingContext sct)
			: base(si, sct)
		{
			// The "text" key must match the one written in GetObjectData.
			text = si.GetString("text");
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData (info, context);
			info.AddValue("text", text);
		}

		public override void DrawObject(bool WithNames, CADDrawing dr)
		{
		}

		public override Range GetRange()
		{
            return new Range(new Vertex(0,0,0), new Vertex(1,1,0));
		}

		/// <summary>
		/// Each time InitValues runs, the text is scaled to one hundredth in every axis.
		/// </summary>
		protected override void InitValues()
		{
			base.InitValues ();
			this.Scale = new Scale(0.01, 0.01, 0.01);
		}

		/// <summary>
		/// The first point sets Position and the second turns Rotation toward it. The method
		/// returns 0 for no points, 1 for one or two points and 2 for three or more.
		/// </summary>
		public override int SetVertices (Position[] p)
		{
			InitValues();
			if (p.Length>0)
				this.Position = p[0];
			if (p.Length>1)
				this.Rotation = Position.RotatedTo(p[1]);
			if (p.Length>2) return 2; else
			if (p.Length>0) return 1;
			return 0;
		}
		public override string ToString ()
		{
			return "Text";
		}
	}
}
