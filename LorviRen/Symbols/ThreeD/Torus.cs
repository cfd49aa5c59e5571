/*
 * Draws a full or partial torus with OpenGL. The tube's cross-section circle is swept for Angle
 * degrees about an axis through (0, radius) in the local XY plane, starting at the origin, and its
 * radius changes linearly from StartRadius at sweep 0 to EndRadius at sweep Angle. DrawObject
 * draws a flat cap at each end with DrawBottom and joins them with drawZylinder strips; all of
 * these read the shared fields. Each property setter raises OnSymbolChange.
 */
using LorviRen.Base;
using System;
using System.Runtime.Serialization;

namespace LorviRen.Symbols.ThreeD
{
  /// <summary>
  /// Torus
  /// </summary>
  [Serializable]
  public class Torus : BaseSymbol
  {
    private const double Segments = 16;
    public int Angle
    {
      get { return angle; }
      set
      {
        angle = value;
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

    public double StartRadius
    {
      get { return startRadius; }
      set
      {
        startRadius = value;
        OnSymbolChange();
      }
    }

    public double EndRadius
    {
      get { return endRadius; }
      set
      {
        endRadius = value;
        OnSymbolChange();
      }
    }


    int angle = 360;
    double radius = 2.0;
    double startRadius = 0.5, endRadius = 0.5;

    public Torus()
    {
    }

    public override string ToString()
    {
      return string.Format("Torus - angle:{0:f3} radius:{1:f3}", angle, radius);
    }
    public Torus(SerializationInfo si, StreamingContext sct)
      : base(si, sct)
    {
      angle = si.GetInt32("angle");
      radius = si.GetDouble("radius");
      startRadius = si.GetDouble("startRadius");
      endRadius = si.GetDouble("endRadius");
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      base.GetObjectData(info, context);
      info.AddValue("angle", angle);
      info.AddValue("radius", radius);
      info.AddValue("startRadius", startRadius);
      info.AddValue("endRadius", endRadius);
    }

    protected override void InitSymbol()
    {
      base.InitSymbol();
      color = new Color(0.6, 0.6, 0.6, 1);
    }

    /// <summary>
    /// Bounding box of the swept ring. X spans ±(radius + thicker tube radius), Y runs from below
    /// the origin to the far side at 2*radius, and Z covers only the tube thickness. Example:
    /// radius 2 with tube radii 0.5 and 0.8 gives (-2.8,-0.8,-0.8) to (2.8,4.8,0.8).
    /// </summary>
    public override Range GetRange()
    {
      double maxRadius = Math.Max(startRadius, endRadius);
      double M = radius + maxRadius;
      return new Range(new Vertex(-M, -maxRadius, -maxRadius), new Vertex(M, 2 * radius + maxRadius, maxRadius));
    }

    public override void DrawObject(bool WithNames, CADDrawing dr)
    {
      DrawBottom(0, radius, startRadius);
      DrawBottom(angle, radius, endRadius);
      // This gives four strips per 22.5 degrees of sweep, but the cast truncates before
      // multiplying. An angle of 20 gives 16/360*20 ≈ 0.89, which truncates to 0, so no tube is
      // drawn and only the two caps appear.
      int steps = (int)(Segments / 360 * angle) * 4;
      for (int i = 0; i < steps; i++)
      {
        // Walks from Angle back to 0 while the tube radius goes from EndRadius to StartRadius, so
        // each tube end meets the cap drawn for it above.
        double wmr1 = angle - i * ((double)angle / steps);
        double wmr2 = angle - (i + 1) * ((double)angle / steps);
        double radius1 = (startRadius - endRadius) / steps * i + endRadius;
        double radius2 = (startRadius - endRadius) / steps * (i + 1) + endRadius;
        drawZylinder(radius1, radius2, wmr1, wmr2);
      }
    }

    void DrawBottom(double wi, double mr, double r)
    {
      wi = wi / 180.0 * Math.PI;
      double x, y, acx, acz;
      // The start cap gets normal (-1,0,0). The general formula gives the sweep's tangent
      // direction, which at sweep 0 would be (+1,0,0) and point into the tube.
      if (wi == 0)
      {
        acz = -1;
        acx = 0;
      }
      else
      {
        acz = Math.Cos(wi);
        acx = Math.Sin(wi);
      }

      CsGL.OpenGL.OpenGL.glBegin(CsGL.OpenGL.GL.GL_POLYGON);
      CsGL.OpenGL.OpenGL.glNormal3d(acz, acx, 0);
      for (int i = 0; i < Segments; i++)
      {
        double u = 2 * Math.PI / Segments * i;
        double zr;
        y = Math.Cos(u) * r;
        x = Math.Sin(u) * r;
        zr = mr - x;
        x = -Math.Cos(wi) * zr + mr;
        CsGL.OpenGL.OpenGL.glVertex3d(Math.Sin(wi) * zr, x, y);
      }
      CsGL.OpenGL.OpenGL.glEnd();
    }

    void drawZylinder(double Radius1, double Radius2, double wmr1, double wmr2)
    {
      double z, z1, z2;

      z1 = 0; z2 = 0;
      double x1, y1, x2, y2;
      double acx, acz;
      double r;
      double tmp;

      CsGL.OpenGL.OpenGL.glBegin(CsGL.OpenGL.GL.GL_QUAD_STRIP);

      // Runs to i == Segments inclusive, so the last vertex pair repeats the first and the strip
      // closes around the tube.
      for (int i = 0; i <= Segments; i++)
      {
        double u, u1;
        u = 2 * Math.PI / Segments * i;
        u1 = 2 * Math.PI / Segments * (i + 1);

        x1 = Math.Cos(u) * Radius1;
        y1 = Math.Sin(u) * Radius1;
        r = radius - y1;
        y1 = -Math.Cos(wmr1 / 360 * 2 * Math.PI) * r + radius;
        z1 = Math.Sin(wmr1 / 360 * 2 * Math.PI) * r;

        x2 = Math.Cos(u) * Radius2;
        y2 = Math.Sin(u) * Radius2;
        r = radius - y2;
        y2 = -Math.Cos(wmr2 / 360 * 2 * Math.PI) * r + radius;
        z2 = Math.Sin(wmr2 / 360 * 2 * Math.PI) * r;

        tmp = (u + u1) / 2;
        acz = (wmr1 + wmr2) / 2 / 180 * Math.PI + Math.PI / 2;

        acx = Math.Sin(tmp);
        z = Math.Cos(tmp);

        r = acx;
        acx = Math.Sin(acz) * r;
        acz = Math.Cos(acz) * r;

        // Coordinates are passed in (z, y, x) order, as in DrawBottom. The sweep offset goes to X
        // and the cross-section's own offset goes to Z.
        CsGL.OpenGL.OpenGL.glNormal3d(acz, acx, z); CsGL.OpenGL.OpenGL.glVertex3d(z1, y1, x1);
        CsGL.OpenGL.OpenGL.glVertex3d(z2, y2, x2);
      }


      CsGL.OpenGL.OpenGL.glEnd();
    }

    protected override void InitValues()
    {
      base.InitValues();
      angle = 360;
      radius = 2;
      startRadius = 0.5; endRadius = 0.5;
    }


    /// <summary>
    /// Point p[0] becomes Position. Point p[1] sets the sweep radius to half its distance from
    /// Position (points 6 apart give radius 3) and turns the symbol toward it, less 90 degrees
    /// about Z. Returns 2 for three or more points, 1 for one or two, 0 for none.
    /// </summary>
    public override int SetVertices(Position[] p)
    {
      this.InitValues();
      if (p.Length > 0) Position = p[0];
      if (p.Length > 1)
      {
        radius = Position.distance(p[1]) / 2.0;
        Rotation r = Position.RotatedTo(p[1]);
        Rotation = new Rotation(r.X, r.Y, r.Z - 90, r.RotationOrder);
      }
      if (p.Length > 2) return 2;
      else
        if (p.Length > 0) return 1;
        else return 0;

    }
  }
}
