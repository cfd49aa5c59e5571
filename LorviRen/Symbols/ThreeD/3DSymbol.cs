/*
 * Solid primitives built on BaseSymbol: box, wedge, hexagonal bar, cylinder, cone and sphere. Each
 * keeps its dimensions in fields and writes them to SerializationInfo under keys that its
 * serialization constructor reads back. Each also sets a grey color in InitSymbol, reports a
 * bounding box in local coordinates through GetRange, and draws in those same local coordinates
 * with OpenGL or GLU. SetVertices first calls InitValues and then builds the solid from picked
 * points. The first point becomes Position, and where a second point is handled, its distance sets
 * the size or length and RotatedTo sets Rotation.
 */
using System;
using CsGL.OpenGL;
using System.Runtime.Serialization;
using LorviRen.Base;

namespace LorviRen.Symbols.ThreeD
{
	[Serializable]
	public class Quader:
		BaseSymbol
	{
		/// <summary>
		/// These are edge lengths along X, Y and Z. The box spans from the local origin to this
		/// corner.
		/// </summary>
		Vertex size = new Vertex(1, 1, 1);

		public Quader()
			:base()
		{
		}

		public Quader(SerializationInfo si, StreamingContext sct)
			: base(si, sct)
		{
			size = (Vertex)si.GetValue("size", typeof(Vertex));
		}

		/// <summary>
		/// The keys written here are the ones the serialization constructor reads, so the two must
		/// change together.
		/// </summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData (info, context);
			info.AddValue("size", size);
		}

        public Vertex Size
        {
            get { return size; }
            set { 
                size = value;
				OnSymbolChange();
            }
        }


		/// <summary>
		/// The grey is set here, after the base initialisation, so that it replaces whatever color
		/// the base assigns.
		/// </summary>
		protected override void InitSymbol()
		{
			base.InitSymbol();
			color = new Color(0.6, 0.6, 0.6, 1.0);
		}
		public override Range GetRange()
		{
			return new Range(new Vertex(0,0,0),
			                 new Vertex(size.X,size.Y,size.Z));
		}
		/// <summary>
		/// Six faces of the box from (0,0,0) to size are drawn, each with a constant normal
		/// pointing out of the box: bottom and top in Z, then the faces in Y, then the faces in X.
		/// </summary>
		public override void DrawObject(bool WithNames, CADDrawing dr)
		{
			OpenGL.glNormal3d(0,0,-1);
			OpenGL.glBegin(OpenGL.GL_POLYGON);
			OpenGL.glVertex3d(0,0,0);
			OpenGL.glVertex3d(0,size.Y,0);
			OpenGL.glVertex3d(size.X,size.Y,0);
			OpenGL.glVertex3d(size.X,0,0);
			OpenGL.glEnd();

			OpenGL.glNormal3d(0,0,1);
			OpenGL.glBegin(OpenGL.GL_POLYGON);
			OpenGL.glVertex3d(0,0,size.Z);
			OpenGL.glVertex3d(size.X,0,size.Z);
			OpenGL.glVertex3d(size.X,size.Y,size.Z);
			OpenGL.glVertex3d(0,size.Y,size.Z);
			OpenGL.glEnd();

			OpenGL.glNormal3d(0,1,0);
			OpenGL.glBegin(OpenGL.GL_POLYGON);
			OpenGL.glVertex3d(0,size.Y,0);
			OpenGL.glVertex3d(0,size.Y,size.Z);
			OpenGL.glVertex3d(size.X,size.Y,size.Z);
			OpenGL.glVertex3d(size.X,size.Y,0);
			OpenGL.glEnd();

			OpenGL.glNormal3d(0,-1,0);
			OpenGL.glBegin(OpenGL.GL_POLYGON);
			OpenGL.glVertex3d(0,0,0);
			OpenGL.glVertex3d(size.X,0,0);
			OpenGL.glVertex3d(size.X,0,size.Z);
			OpenGL.glVertex3d(0,0,size.Z);
			OpenGL.glEnd();

			OpenGL.glNormal3d(1,0,0);
			OpenGL.glBegin(OpenGL.GL_POLYGON);
			OpenGL.glVertex3d(size.X,0,0);
			OpenGL.glVertex3d(size.X,size.Y,0);
			OpenGL.glVertex3d(size.X,size.Y,size.Z);
			OpenGL.glVertex3d(size.X,0,size.Z);
			OpenGL.glEnd();

			OpenGL.glNormal3d(-1,0,0);
			OpenGL.glBegin(OpenGL.GL_POLYGON);
			OpenGL.glVertex3d(0,0,0);
			OpenGL.glVertex3d(0,0,size.Z);
			OpenGL.glVertex3d(0,size.Y,size.Z);
			OpenGL.glVertex3d(0,size.Y,0);
			OpenGL.glEnd();
		}

		/// <summary>
		/// Size is assigned through the property, so OnSymbolChange fires during the reset.
		/// </summary>
		protected override void InitValues()
		{
			base.InitValues ();
			this.Size = new Vertex(1,1,1);
		}

		/// <summary>
		/// The second point yields a cube whose edge equals its distance from the first point. For
		/// p0 (0,0,0) and p1 (3,4,0), l is 5 and Size becomes 5 x 5 x 5.
		/// </summary>
		public override int SetVertices (Position[] p)
		{
			InitValues();
			if (p.Length>0)
				this.Position = p[0];
			if (p.Length>1)
			{
				double l = p[1].distance(this.Position);
				this.Size = new Vertex(l, l, l);
				this.Rotation = Position.RotatedTo(p[1]);
			}
			if (p.Length>2) return 2; else
			if (p.Length>0) return 1;
			return 0;
		}
		public override string ToString()
		{
			return string.Format("Quader - {0:f2} x {1:f2} x {2:f2}", size.X, size.Y, size.Z);
		}
	}

	[Serializable]
	public class Triangle:
		BaseSymbol
	{
		Vertex size = new Vertex(1, 1, 1);

        public Vertex Size
        {
            get { return size; }
            set { 
                size = value;
				OnSymbolChange();
            }
        }


		public Triangle() : base()
		{
		}

		public override string ToString ()
		{
			return string.Format("Triangle - {0:f3} x {1:f3} x {2:f3}", Size.X, Size.Y, Size.Z);
		}
		
		public Triangle(SerializationInfo si, StreamingContext sct)
			: base(si, sct)
		{
			size = (Vertex)si.GetValue("size", typeof(Vertex));
		}
		
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData (info, context);
			info.AddValue("size", size);
		}
		
		protected override void InitSymbol()
		{
			base.InitSymbol();
			color = new Color(0.6, 0.6, 0.6, 1.0);
		}
		public override Range GetRange()
		{
			return new Range(new Vertex(0,0,0),
			                 new Vertex(size.X,size.Y,size.Z));
		}
		/// <summary>
		/// A wedge: a rectangular base at z=0 and a sloped face that runs from the edge at y=0,
		/// z=size.Z down to the edge at y=size.Y, z=0, closed by two triangular ends.
		/// </summary>
		public override void DrawObject(bool WithNames, CADDrawing dr)
		{
			OpenGL.glNormal3d(0,0,-1);
			OpenGL.glBegin(OpenGL.GL_POLYGON);
			OpenGL.glVertex3d(0,0,0);
			OpenGL.glVertex3d(0,size.Y,0);
			OpenGL.glVertex3d(size.X,size.Y,0);
			OpenGL.glVertex3d(size.X,0,0);
			OpenGL.glEnd();

			// (0, Z, Y) is perpendicular to the slope direction (0, Y, -Z), because Z·Y - Y·Z = 0.
			// For size 1,1,1 the normal is (0, 0.707, 0.707).
			Vertex v = new Vertex(0,size.Z, size.Y);
			v.Normalize();
			OpenGL.glNormal3d(v.X,v.Y,v.Z);
			OpenGL.glBegin(OpenGL.GL_POLYGON);
			OpenGL.glVertex3d(0,0,size.Z);
			OpenGL.glVertex3d(size.X,0,size.Z);
			OpenGL.glVertex3d(size.X,size.Y,0);
			OpenGL.glVertex3d(0,size.Y,0);
			OpenGL.glEnd();
			
			OpenGL.glNormal3d(0,-1,0);
			OpenGL.glBegin(OpenGL.GL_POLYGON);
			OpenGL.glVertex3d(0,0,0);
			OpenGL.glVertex3d(size.X,0,0);
			OpenGL.glVertex3d(size.X,0,size.Z);
			OpenGL.glVertex3d(0,0,size.Z);
			OpenGL.glEnd();

			// The triangular ends at x=size.X and x=0 take three vertices each, with the same
			// points as the sloped face's edges.
			OpenGL.glNormal3d(1,0,0);
			OpenGL.glBegin(OpenGL.GL_POLYGON);
			OpenGL.glVertex3d(size.X,0,0);
			OpenGL.glVertex3d(size.X,size.Y,0);
			OpenGL.glVertex3d(size.X,0,size.Z);
			OpenGL.glEnd();

			OpenGL.glNormal3d(-1,0,0);
			OpenGL.glBegin(OpenGL.GL_POLYGON);
			OpenGL.glVertex3d(0,0,0);
			OpenGL.glVertex3d(0,0,size.Z);
			OpenGL.glVertex3d(0,size.Y,0);
			OpenGL.glEnd();
		}
		
		protected override void InitValues()
		{
			base.InitValues ();
			this.Size = new Vertex(1,1,1);
		}
		
		public override int SetVertices (Position[] p)
		{
			InitValues();
			if (p.Length>0)
				this.Position = p[0];
			if (p.Length>1)
			{
				double l = p[1].distance(this.Position);
				this.Size = new Vertex(l, l, l);
				this.Rotation = Position.RotatedTo(p[1]);
			}
			if (p.Length>2) return 2; else
			if (p.Length>0) return 1;
			return 0;
		}
	}

	[Serializable]
	public class Hexagon:
		BaseSymbol
	{
		/// <summary>
		/// length runs along local X. wrenchSize is the distance across two flats of the profile,
		/// because the flat edges sit at z = ±0.5·wrenchSize.
		/// </summary>
		double length = 1;
		double wrenchSize = 1;

		public double Length
		{
			get { return length; }
			set
			{
				length = value;
				OnSymbolChange();
			}
		}

		public double WrenchSize
		{
			get { return wrenchSize; }
			set
			{
				wrenchSize = value;
				OnSymbolChange();
			}
		}

		public Hexagon()
			: base()
		{
		}

		public override string ToString ()
		{
			return string.Format("Hexagon - l:{0:f3} Wrenchsize:{1:f3}", length, wrenchSize);
		}
		
		public Hexagon(SerializationInfo si, StreamingContext sct)
			: base(si, sct)
		{
            length = si.GetDouble("length");
            wrenchSize = si.GetDouble("wrenchSize");
		}
		
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData (info, context);
			info.AddValue("length", length);
			info.AddValue("wrenchSize", wrenchSize);
		}
		
		protected override void InitSymbol()
		{
			base.InitSymbol();
			color = new Color(0.6, 0.6, 0.6, 1.0);
		}
		public override Range GetRange()
		{
			// Y reaches the outermost profile corners at ±0.588·wrenchSize, and Z the flats at
			// ±0.5·wrenchSize, matching the vertices in DrawObject.
			return new Range(new Vertex(0, -wrenchSize * 0.588, -wrenchSize * 0.5), new Vertex(length, wrenchSize * 0.588, wrenchSize * 0.5));
		}
		public override void DrawObject(bool WithNames, CADDrawing dr)
		{
			// This is the six-corner profile in the YZ plane at x=0. The end caps reuse these Y
			// and Z values at x=0 and x=length.
			Vertex[] v = new Vertex[] {
				new Vertex(0, -wrenchSize * 0.588, 0),
				new Vertex(0, -wrenchSize * 0.294, wrenchSize * 0.5),
				new Vertex(0,  wrenchSize * 0.294, wrenchSize * 0.5),
				new Vertex(0,  wrenchSize * 0.588, 0),
				new Vertex(0,  wrenchSize * 0.294, -wrenchSize * 0.5),
				new Vertex(0, -wrenchSize * 0.294, -wrenchSize * 0.5)};;

			OpenGL.glNormal3d(-1,0,0);
			OpenGL.glBegin(OpenGL.GL_POLYGON);
			foreach (Vertex x in v)
			OpenGL.glVertex3d(0,x.Y,x.Z);
			OpenGL.glEnd();

			OpenGL.glNormal3d(1,0,0);
			OpenGL.glBegin(OpenGL.GL_POLYGON);
			foreach (Vertex x in v)
			OpenGL.glVertex3d(length,x.Y,x.Z);
			OpenGL.glEnd();

			// Each side face joins corner i to the next corner k. The modulo wraps the last corner
			// back to the first, so all six sides are closed.
			for (int i=0; i<v.Length; i++)
			{
				int k = (i + 1) % v.Length;
				// The edge direction (dy, dz) is turned 90° to (-dz, dy). For the top edge
				// v[1]→v[2], dy = 0.588·w and dz = 0, which gives (0,0,1) after normalising,
				// pointing outward along +Z.
				Vertex norm = new Vertex (0, -(v[k].Z - v[i].Z), v[k].Y  -v[i].Y);
				norm.Normalize();
				OpenGL.glNormal3d(norm.X, norm.Y, norm.Z);
				OpenGL.glBegin(OpenGL.GL_POLYGON);
				OpenGL.glVertex3d(0,v[i].Y,v[i].Z);
				OpenGL.glVertex3d(length,v[i].Y,v[i].Z);
				OpenGL.glVertex3d(length,v[k].Y,v[k].Z);
				OpenGL.glVertex3d(0,v[k].Y,v[k].Z);
				OpenGL.glEnd();
			}
		}
		
		/// <summary>
		/// The fields are set directly, not through the properties, so unlike in Quader no
		/// OnSymbolChange fires here.
		/// </summary>
		protected override void InitValues()
		{
			base.InitValues ();
			this.length = 1.0;
			this.wrenchSize = 1.0;
		}
		
		public override int SetVertices (Position[] p)
		{
			InitValues();
			if (p.Length>0)
				this.Position = p[0];
			if (p.Length>1)
			{
				// The second point sets only the bar's length. The wrench size stays at the 1.0
				// that InitValues gives it.
				this.length = Position.distance(p[1]);
				this.Rotation = Position.RotatedTo(p[1]);
			}
			if (p.Length>2) return 2; else
			if (p.Length>0) return 1;
			return 0;
		}
	}

	/// <summary>
	/// Description of Zylinder.
	/// </summary>
	[Serializable]
	public class Zylinder:
		BaseSymbol
	{
		double length = 1;
		double radius = 0.5;

		public double Length
		{
			get { return length; }
			set
			{
				length = value;
				OnSymbolChange();
			}
		}

		public double Radius
		{
			get { return radius; }
			set
			{
				radius = value;
				OnSymbolChange();
			}
		}
		public Zylinder()
			:base()
		{
		}

		public override string ToString ()
		{
			return string.Format("Zylinder - l:{0:f3} r:{1:f3}", length, radius);
		}
		
		public Zylinder(SerializationInfo si, StreamingContext sct)
			: base(si, sct)
		{
            length = si.GetDouble("length");
            radius = si.GetDouble("radius");
		}
		
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData (info, context);
			info.AddValue("length", length);
			info.AddValue("radius", radius);
		}
		
		protected override void InitSymbol()
		{
			base.InitSymbol();
			color = new Color(0.6, 0.6, 0.6, 1.0);
		}
		
        public override Range GetRange()
        {
            return new Range(new Vertex(0, -radius, -radius), new Vertex(length, radius, radius));
        }

		/// <summary>
		/// The GLU cylinder lies along its local Z axis. The rotation of 90° about Y turns that
		/// axis onto +X, so the shape fills the box that GetRange reports.
		/// </summary>
		public override void DrawObject(bool WithNames, CADDrawing dr)
		{
			GLUquadric o = GLU.gluNewQuadric();
            OpenGL.glRotated(90, 0, 1, 0);
			GLU.gluCylinder(o, radius, radius, length, 36, 1);
			// The far cap is drawn inside a push and pop, so the translation by length does not
			// shift the near cap drawn next.
			OpenGL.glPushMatrix();
			OpenGL.glTranslated(0,0,length);
			GLU.gluDisk(o, 0, radius, 36, 1);
			OpenGL.glPopMatrix();
            // A further turn of 180° makes the near cap at the origin face -X, away from the
            // cylinder. These rotations remain applied to the current matrix after the method
            // returns.
            OpenGL.glRotated(180, 0, 1, 0);
			GLU.gluDisk(o, 0, radius, 36, 1);
			GLU.gluDeleteQuadric(o);
		}
		protected override void InitValues()
		{
			base.InitValues ();
			this.length = 1.0;
			this.radius = 0.5;
		}
		
		public override int SetVertices (Position[] p)
		{
			InitValues();
			if (p.Length>0)
				this.Position = p[0];
			if (p.Length>1)
			{
				this.length = p[1].distance(this.Position);
				this.Rotation = Position.RotatedTo(p[1]);
			}
			if (p.Length>2) return 2; else
			if (p.Length>0) return 1;
			return 0;
		}
	}

	/// <summary>
	/// Description of Cone.
	/// </summary>
	[Serializable]
	public class Cone:
		BaseSymbol
	{
		/// <summary>
		/// radius1 is the radius at x=0 and radius2 the radius at x=length. A value of 0 closes
		/// that end to a point.
		/// </summary>
		double length = 1;
		double radius1 = 0.1;
		double radius2 = 0;

		public Cone() : base()
		{
		}
        public double Length
        {
            get { return length; }
            set { 
				length = value;
				OnSymbolChange();
            }
        }
        public double Radius1
        {
            get { return radius1; }
            set { 
				radius1 = value;
				OnSymbolChange();
            }
        }
        public double Radius2
        {
            get { return radius2; }
            set { 
				radius2 = value;
				OnSymbolChange();
            }
        }

		public Cone(SerializationInfo si, StreamingContext sct)
			: base(si, sct)
		{
            length = si.GetDouble("length");
            radius1 = si.GetDouble("radius1");
            radius2 = si.GetDouble("radius2");
		}
		
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData (info, context);
			info.AddValue("length", length);
			info.AddValue("radius1", radius1);
			info.AddValue("radius2", radius2);
		}

		public override string ToString ()
		{
			return string.Format("Cone - l:{0:f3} r1:{1:f3} r2:{2:f3}", length, radius1, radius2);
		}

		protected override void InitSymbol()
		{
			base.InitSymbol();
			color = new Color(0.6, 0.6, 0.6, 1.0);
		}
		
        public override Range GetRange()
        {
            // The box uses the larger radius. For radius1 0.5 and radius2 0, Y and Z span ±0.5.
            double o = Math.Max(radius1, radius2);
            return new Range(new Vertex(0, -o, -o), new Vertex(length, o, o));
        }

		public override void DrawObject(bool WithNames, CADDrawing dr)
		{
			GLUquadric o = GLU.gluNewQuadric();
            OpenGL.glRotated(90, 0, 1, 0);
			// This uses the same rotation and cap order as Zylinder, except that the far cap uses
			// radius2 and the near cap uses radius1.
			GLU.gluCylinder(o, radius1, radius2, length, 36, 1);
			OpenGL.glPushMatrix();
			OpenGL.glTranslated(0,0,length);
			GLU.gluDisk(o, 0, radius2, 36, 1);
			OpenGL.glPopMatrix();
            OpenGL.glRotated(180, 0, 1, 0);
			GLU.gluDisk(o, 0, radius1, 36, 1);
			GLU.gluDeleteQuadric(o);
		}
		/// <summary>
		/// These values replace the field initialisers whenever SetVertices runs, so radius1
		/// becomes 0.5 rather than 0.1.
		/// </summary>
		protected override void InitValues()
		{
			base.InitValues ();
			this.length = 1.0;
			this.radius1 = 0.5;
			this.radius2 = 0;
		}
		
		public override int SetVertices (Position[] p)
		{
			InitValues();
			if (p.Length>0)
				this.Position = p[0];
			if (p.Length>1)
			{
				this.length = p[1].distance(this.Position);
				this.Rotation = Position.RotatedTo(p[1]);
			}
			if (p.Length>2) return 2; else
			if (p.Length>0) return 1;
			return 0;
		}
	}

	[Serializable]
	public class Sphere:
		BaseSymbol
	{
		public Sphere()
			:base()
		{
		}

		public override string ToString ()
		{
			return string.Format("Sphere - {0:f3} x {1:f3} x {2:f3}", this.Scale.X, this.Scale.Y, this.Scale.Z);
		}

		public Sphere(SerializationInfo si, StreamingContext sct)
			: base(si, sct)
		{
		}
		
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData (info, context);
		}
		
		protected override void InitSymbol()
		{
			base.InitSymbol();
			color = new Color(0.6, 0.6, 0.6, 1.0);
		}
		
		/// <summary>
		/// The sphere is modelled with diameter 1 about the origin, and its actual size comes only
		/// from Scale.
		/// </summary>
		public override Range GetRange()
		{
			return new Range(new Vertex(-0.5, -0.5, -0.5), new Vertex(0.5, 0.5, 0.5));
		}
		
		public override void DrawObject(bool WithNames, CADDrawing dr)
		{
			GLUquadric o = GLU.gluNewQuadric();
			// GLU draws the sphere with 36 slices and 18 stacks, and the quadric is released right
			// after.
			GLU.gluSphere(o, 0.5, 36, 18);
			GLU.gluDeleteQuadric(o);
		}

		public override int SetVertices (Position[] p)
		{
			InitValues();
			if (p.Length>0)
				this.Position = p[0];
			if (p.Length>1)
			{
				// The scale is set to twice the picked distance, so the scaled radius of 0.5·l
				// equals that distance. A distance of 3 gives Scale 6 and radius 3.
				double l = p[1].distance(this.Position) * 2;
				this.Scale = new Scale(l, l, l);
			}
			if (p.Length>2) return 2; else
			if (p.Length>0) return 1;
			return 0;
		}
	}
}
