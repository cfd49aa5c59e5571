/*
 * Draws a rectangle, optionally with rounded corners, in the unit square (0,0)-(1,1), which Scale
 * stretches to size. XRadius and YRadius are corner radii as fractions of that square, and
 * PolygonMode chooses outline or fill. The outline is emitted once, counter-clockwise from the
 * bottom edge, with a quarter arc after each edge. SetVertices maps two picked corners to
 * Position, Scale and plane rotation the same way Ellipse does.
 */
using LorviRen.Base;
using System;
using System.Runtime.Serialization;

namespace LorviRen.Symbols.TwoD
{
  /// <summary>
  /// Rectangle
  /// </summary>
  [Serializable]
  public class Rectangle : Symbol2D
  {
    double xRadius = 0, yRadius = 0;

    public double XRadius
    {
      get { return xRadius; }
      set
      {
        xRadius = value;
        OnSymbolChange();
      }
    }

    public double YRadius
    {
      get { return yRadius; }
      set
      {
        yRadius = value;
        OnSymbolChange();
      }
    }

    PolygonMode polygonMode = PolygonMode.Lines;

    public PolygonMode PolygonMode
    {
      get { return polygonMode; }
      set
      {
        polygonMode = value;
        OnSymbolChange();
      }
    }


    public Rectangle()
    {
    }
    public Rectangle(SerializationInfo si, StreamingContext sct)
      : base(si, sct)
    {
      xRadius = si.GetDouble("xRadius");
      yRadius = si.GetDouble("yRadius");
      polygonMode = (PolygonMode)si.GetValue("polygonMode", typeof(PolygonMode));
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      base.GetObjectData(info, context);
      info.AddValue("xRadius", xRadius);
      info.AddValue("yRadius", yRadius);
      info.AddValue("polygonMode", polygonMode);
    }


    public override void Draw2DObject(bool withNames, CADDrawing dr)
    {
      switch (polygonMode)
      {
        case PolygonMode.Lines:
          CsGL.OpenGL.OpenGL.glBegin(CsGL.OpenGL.GL.GL_LINE_LOOP);
          break;
        case PolygonMode.Fill:
          CsGL.OpenGL.OpenGL.glBegin(CsGL.OpenGL.GL.GL_POLYGON);
          break;
      }
      // Bottom edge. The last arc ends back on its start point (xRadius, 0), which closes the
      // outline.
      CsGL.OpenGL.OpenGL.glVertex3d(xRadius, 0, 0);
      CsGL.OpenGL.OpenGL.glVertex3d(1 - xRadius, 0, 0);
      // Each arc has nine points 10 degrees apart. For the bottom-right corner, i = 8 gives 170
      // degrees, just past the edge end at 180, and i = 0 gives 90 degrees, landing on (1,
      // yRadius) where the right edge starts. A zero value for either radius skips every arc,
      // leaving sharp corners.
      if (xRadius != 0 && yRadius != 0)
        for (int i = 8; i >= 0; i--)
        {
          double rd = Math.PI / 180 * (10 * i + 90);
          double x = Math.Sin(rd) * xRadius + 1 - xRadius;
          double y = Math.Cos(rd) * yRadius + yRadius;

          CsGL.OpenGL.OpenGL.glVertex3d(x, y, 0);
        }
      CsGL.OpenGL.OpenGL.glVertex3d(1, yRadius, 0);
      CsGL.OpenGL.OpenGL.glVertex3d(1, 1 - yRadius, 0);

      if (xRadius != 0 && yRadius != 0)
        for (int i = 8; i >= 0; i--)
        {
          // The top-right arc runs from 80 down to 0 degrees and ends at (1 - xRadius, 1), the
          // start of the top edge.
          double rd = Math.PI / 180 * (10 * i);
          double x = Math.Sin(rd) * xRadius + 1 - xRadius;
          double y = Math.Cos(rd) * yRadius + 1 - yRadius;

          CsGL.OpenGL.OpenGL.glVertex3d(x, y, 0);
        }
      CsGL.OpenGL.OpenGL.glVertex3d(1 - xRadius, 1, 0);
      CsGL.OpenGL.OpenGL.glVertex3d(xRadius, 1, 0);

      if (xRadius != 0 && yRadius != 0)
        for (int i = 8; i >= 0; i--)
        {
          double rd = Math.PI / 180 * (10 * i - 90);
          double x = Math.Sin(rd) * xRadius + xRadius;
          double y = Math.Cos(rd) * yRadius + 1 - yRadius;

          CsGL.OpenGL.OpenGL.glVertex3d(x, y, 0);
        }
      CsGL.OpenGL.OpenGL.glVertex3d(0, 1 - yRadius, 0);
      CsGL.OpenGL.OpenGL.glVertex3d(0, yRadius, 0);

      if (xRadius != 0 && yRadius != 0)
        for (int i = 8; i >= 0; i--)
        {
          double rd = Math.PI / 180 * (10 * i - 180);
          double x = Math.Sin(rd) * xRadius + xRadius;
          double y = Math.Cos(rd) * yRadius + yRadius;

          CsGL.OpenGL.OpenGL.glVertex3d(x, y, 0);
        }


      CsGL.OpenGL.OpenGL.glEnd();
    }


    public override Range GetRange()
    {
      return new Range(new Vertex(0, 0, 0), new Vertex(1, 1, 0));
    }


    public override int SetVertices(Position[] p)
    {
      this.InitValues();
      if (p.Length > 0) Position = p[0];
      if (p.Length > 1)
      {
        Position d = p[1] - Position;
        // Example of the YZ case: a drag from (0,0,0) to (0,2,5) fails the first two tests, scales
        // by (-5,2,1) and turns 90 degrees about Y.
        if (d.X != 0 && d.Y != 0)
          Scale = new Scale(p[1].X - Position.X, p[1].Y - Position.Y, 1);
        else
          if (d.X != 0 && d.Z != 0)
        {
          Scale = new Scale(d.X, d.Z, 1);
          Rotation = new Rotation(90, 0, 0);
        }
        else
          if (d.Y != 0 && d.Z != 0)
        {
          Scale = new Scale(-d.Z, d.Y, 1);
          Rotation = new Rotation(0, 90, 0);
        }
      }
      // Returns 2 for three or more points, 1 for one or two, 0 for none.
      if (p.Length > 2) return 2;
      else
        if (p.Length > 0) return 1;
        else return 0;
    }

    public override string ToString()
    {
      return string.Format("Rectangle - {0:f3} x {1:f3}", Scale.X, Scale.Y);
    }
  }
}
