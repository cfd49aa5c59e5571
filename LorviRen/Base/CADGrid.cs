using System;
using System.ComponentModel;
using CsGL.OpenGL;
using CsGL.Basecode;



namespace LorviRen.Base
{
	/// <summary>
	/// The adjusting grid.
	/// </summary>
	[Serializable()]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class CADGrid
	{
		/// <summary>
		/// Default X-Size of the grid.
		/// </summary>
		private double x = 0.5;
		/// <summary>
		/// Default X-Size of the grid.
		/// </summary>
		public double X
		{
			get{return this.x;}
			set{this.x = value;}
		}

		/// <summary>
		/// Default Y-Size of the grid.
		/// </summary>
		private double y = 0.5;
		/// <summary>
		/// Default Y-Size of the grid.
		/// </summary>
		public double Y
		{
			get{return this.y;}
			set{this.y = value;}
		}

		/// <summary>
		/// Default Z-Size of the grid.
		/// </summary>
		private double z = 0.5;
		/// <summary>
		/// Default Z-Size of the grid.
		/// </summary>
		public double Z
		{
			get{return this.z;}
			set{this.z = value;}
		}

		/// <summary>
		/// Indicates weather the grid is enabled.
		/// </summary>
		private bool enabled = true;
		/// <summary>
		/// Indicates weather the grid is enabled.
		/// </summary>
		public bool Enabled
		{
			get{return this.enabled;}
			set{this.enabled = value;}
		}

		/// <summary>
		/// The color of the grid.
		/// </summary>
		private Color gridColor = new Color(0.5,0.5,0.5);

		/// <summary>
		/// The color of the grid.
		/// </summary>
		public Color GridColor
		{
			get{return this.gridColor;}
			set{this.gridColor = value;}
		}

		/// <summary>
		/// Draw the grid.
		/// </summary>
		public void Draw (CADDrawing dr)
		{
			if (this.Enabled == true)
			{
				this.DrawGrid(dr);
			}
		}

		/// <summary>
		/// Draw the grid
		/// </summary>
		/// <param name="dr"></param>
		protected virtual void DrawGrid(CADDrawing dr)
		{
			double From_X = 0, 
				   To_X = 0, 
				   From_Y = 0, 
				   To_Y = 0,
				   From_Z = 0, 
				   To_Z = 0;

			int[] lRect = new int[4];
			OpenGL.glGetIntegerv(OpenGL.GL_VIEWPORT, lRect);
			// the drawing rectangle
			double width = (lRect[2] - lRect[0]) / dr.ZoomFactor;
			double height =  (lRect[3] - lRect[1]) / dr.ZoomFactor;
			// if the lines are less than 10 pixels appart do not draw the grid
			if ((lRect[2] - lRect[0]) / (width/this.X) < 10 ||
				(lRect[3] - lRect[1]) / (height/this.Y) < 10) 
				return;

			Vertex scroll = dr.LockVertex(dr.ScrollPos);
			//calculate the gridposition
			From_X = (int)((-width + scroll.X) / this.x) * this.x;
			To_X   = (int)(( width + scroll.X) / this.x) * this.x;
			
			From_Y = (int)((-height + scroll.Y) / this.y) * this.y;
			To_Y   = (int)(( height + scroll.Y) / this.y) * this.y;

			From_Z = (int)((-width + scroll.Z) / this.z) * this.z;
			To_Z   = (int)(( width + scroll.Z) / this.z) * this.z;

			// in special drawingplane draw the grid only into this space to draw
			// the grid for modifying the symbol.

			DrawingPlane dp = dr.DrawPlane;
			// On a drawing plane one axis collapses to the plane's offset, so only a single sheet
			// of points is emitted.
			switch (dp)
			{
				case DrawingPlane.X:
					From_X = dr.DrawPlaneOrientation;
					To_X = dr.DrawPlaneOrientation;
					break;
				case DrawingPlane.Y:
					From_Y = dr.DrawPlaneOrientation;
					To_Y = dr.DrawPlaneOrientation;
					break;
				case DrawingPlane.Z:
					From_Z = dr.DrawPlaneOrientation;
					To_Z = dr.DrawPlaneOrientation;
					break;
			}
			// push the attributes
			OpenGL.glPushAttrib(OpenGL.GL_ALL_ATTRIB_BITS);
			// disable lightmapping
			OpenGL.glDisable(OpenGL.GL_LIGHTING);
			// assign the grid color
			this.gridColor.Apply();

			OpenGL.glBegin(OpenGL.GL_POINTS);
			// Without a drawing plane this emits a full three-dimensional block of points, the
			// product of the point counts on all three axes.
			for (double i = From_X; i <= To_X; i += this.x)
			{
				for (double j = From_Y; j <= To_Y; j += this.y)
				{
					for (double k = From_Z; k <= To_Z; k += this.z)
					{
						OpenGL.glVertex3d(i, j, k);
					}
				}
			}
			OpenGL.glEnd();
			OpenGL.glPopAttrib();
		}

		/// <summary>
		/// Lock the vertex at the grid.
		/// </summary>
		/// <param name="V">The vertex to lock.</param>
		/// <returns>The locked vertex.</returns>
		public Vertex LockVertex(Vertex V)
		{
			// Adding half a step away from zero and truncating rounds to the nearest grid
			// multiple, with halves going outward: step 0.5 turns 0.74 into 0.5, 0.75 into 1.0 and
			// -0.75 into -1.0.
			double xhelp = this.x / 2;
			double yhelp = this.y / 2;
			double zhelp = this.z / 2;

			if (V.X < 0)
				xhelp = -xhelp;
			if (V.Y < 0)
				yhelp = -yhelp;
			if (V.Z < 0)
				zhelp = -zhelp;
			int xrem = (int)((V.X + xhelp) / this.x);
			int yrem = (int)((V.Y + yhelp) / this.y);
			int zrem = (int)((V.Z + zhelp) / this.z);
			return new Vertex(xrem * this.x, yrem * this.y, zrem * this.z);
		}
	}
}
