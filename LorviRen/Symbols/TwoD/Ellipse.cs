/*
 * Draws an ellipse, arc or pie slice inside the unit square (0,0)-(1,1), which Scale stretches to
 * size. Angle1 and Angle2 choose the arc in degrees, and PolygonMode chooses outline or fill.
 * SetVertices turns two picked corners into Position, Scale and a plane rotation.
 */
using LorviRen.Base;
using System;
using System.Runtime.Serialization;

namespace LorviRen.Symbols.TwoD
{
  /// <summary>
  /// Ellipse
  /// </summary>
  [Serializable]
  public class Ellipse : Symbol2D
  {
    PolygonMode polygonMode = PolygonMode.Lines;
    int angle1 = 0, angle2 = 360;

    public PolygonMode PolygonMode
    {
      get { return polygonMode; }
      set
      {
        polygonMode = value;
        OnSymbolChange();
      }
    }

    public int Angle1
    {
      get { return angle1; }
      set
      {
        angle1 = value;
        OnSymbolChange();
      }
    }

    public int Angle2
    {
      get { return angle2; }
      set
      {
        angle2 = value;
        OnSymbolChange();
      }
    }

    public Ellipse()
    {
    }
    public Ellipse(SerializationInfo si, StreamingContext sct)
      : base(si, sct)
    {
      polygonMode = (PolygonMode)si.GetValue("polygonMode", typeof(PolygonMode));
      angle1 = si.GetInt32("angle1");
      angle2 = si.GetInt32("angle2");
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      base.GetObjectData(info, context);
      info.AddValue("polygonMode", polygonMode);
      info.AddValue("angle1", angle1);
      info.AddValue("angle2", angle2);
    }

    public override void Draw2DObject(bool withNames, CADDrawing dr)
    {
      switch (polygonMode)
      {
        case PolygonMode.Lines:
          CsGL.OpenGL.OpenGL.glBegin(CsGL.OpenGL.GL.GL_LINE_STRIP);
          break;
        case PolygonMode.Fill:
          CsGL.OpenGL.OpenGL.glBegin(CsGL.OpenGL.GL.GL_POLYGON);
          break;
      }
      // A filled partial arc starts at the centre so the fill forms a pie slice. When both angles
      // match modulo 360, the full ellipse needs no centre point.
      if ((angle1 % 360) != (angle2 % 360))
        if (polygonMode == PolygonMode.Fill)
          CsGL.OpenGL.OpenGL.glVertex3d(0.5, 0.5, 0);
      // Always emits 37 evenly spaced points. Angles run clockwise from the top because X uses
      // sine and Y uses cosine: 0 gives (0.5,1) and 90 gives (1,0.5).
      double step = (angle2 - angle1) / 36.0;
      for (double i = 0; i <= 36; i++)
      {
        double b2 = Math.PI / 180 * (i * step + angle1);
        double x = Math.Sin(b2) * 0.5 + 0.5;
        double y = Math.Cos(b2) * 0.5 + 0.5;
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
        // The first axis pair with both offsets nonzero selects the drawing plane, and XZ or YZ
        // drags rotate the unit square into that plane. Example: (1,1,0) to (4,3,0) gives Scale
        // (3,2,1). An offset along only one axis keeps the Scale set by InitValues.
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
      if (p.Length > 2) return 2;
      else
        if (p.Length > 0) return 1;
        else return 0;
    }

    public override string ToString()
    {
      return string.Format("Ellipse - {0:f3} x {1:f3}", Scale.X, Scale.Y);
    }
  }
}
