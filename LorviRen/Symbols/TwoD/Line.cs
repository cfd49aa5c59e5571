/*
 * A straight segment stored as a start Position plus an X, Y and Z offset. Position1 converts that
 * offset to and from the absolute end point. Drawing, range and length all work on the offset in
 * local coordinates.
 */
using LorviRen.Base;
using System;
using System.Runtime.Serialization;

namespace LorviRen.Symbols.TwoD
{
  /// <summary>
  /// Line - a Strip
  /// </summary>
  [Serializable]
  public class Line : Symbol2D
  {
    double x_width = 0, y_width = 0, z_width = 0;

    public Line()
    {
    }

    public Position Position1
    {
      get { return new Position(Position.X + x_width, Position.Y + y_width, Position.Z + z_width); }
      // Stores the end point relative to the current Position, so Position must be set first.
      // Moving Position afterwards moves the end point with it.
      set
      {
        x_width = value.X - Position.X;
        y_width = value.Y - Position.Y;
        z_width = value.Z - Position.Z;

      }
    }
    public Line(SerializationInfo si, StreamingContext sct)
      : base(si, sct)
    {
      x_width = si.GetDouble("X_Width");
      y_width = si.GetDouble("Y_Width");
      z_width = si.GetDouble("Z_Width");
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      base.GetObjectData(info, context);
      info.AddValue("X_Width", x_width);
      info.AddValue("Y_Width", y_width);
      info.AddValue("Z_Width", z_width);
    }

    public double X_Witdh
    {
      get { return x_width; }
      set { x_width = value; }
    }
    public double Y_Witdh
    {
      get { return y_width; }
      set { y_width = value; }
    }
    public double Z_Witdh
    {
      get { return z_width; }
      set { z_width = value; }
    }

    protected override void InitSymbol()
    {
      base.InitSymbol();
      isStripType = true;
    }

    public override void Draw2DObject(bool withNames, CADDrawing dr)
    {
      if (!object.ReferenceEquals(Position, Position1))
      {
        CsGL.OpenGL.OpenGL.glBegin(CsGL.OpenGL.GL.GL_LINES);
        CsGL.OpenGL.OpenGL.glVertex3d(0, 0, 0);
        CsGL.OpenGL.OpenGL.glVertex3d(X_Witdh, Y_Witdh, Z_Witdh);
        CsGL.OpenGL.OpenGL.glEnd();
      }
    }


    public override LorviRen.Base.Range GetRange()
    {
      return new Range(new Vertex(0, 0, 0), new Vertex(X_Witdh, Y_Witdh, Z_Witdh));
    }

    protected override void InitValues()
    {
      base.InitValues();
      Scale = new Scale(1, 1, 1);
    }

    public override int SetVertices(Position[] p)
    {
      this.InitValues();
      if (p.Length > 0)
      {
        Position = p[0];
        // Zeroes the offset, so a single picked point gives a zero-length line until a second
        // point arrives.
        Position1 = p[0];
      }
      if (p.Length > 1)
      {
        Position1 = p[1];
      }
      // Returns 2 for three or more points, 1 for one or two, 0 for none.
      if (p.Length > 2) return 2;
      else
        if (p.Length > 0) return 1;
      else return 0;

    }
    public override string ToString()
    {

      // Length of the offset vector; widths (3,4,0) give "Line - Length: 5.000".
      double t = Math.Sqrt(X_Witdh * X_Witdh + Y_Witdh * Y_Witdh + Z_Witdh * Z_Witdh);
      return string.Format("Line - Length: {0:f3}", t);
    }
  }
}
