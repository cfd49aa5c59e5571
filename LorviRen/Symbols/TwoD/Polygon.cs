/*
 * Draws a closed polygon whose first corner is Position; the other corners are kept in V relative
 * to it, so the origin acts as an implicit vertex in drawing and in the bounding box. Outline mode
 * emits a GL line loop directly. Fill mode feeds the corners through a GLU tessellator whose
 * begin, vertex and end callbacks forward straight to GL, so concave outlines fill as well.
 * SetVertices converts picked points into this relative form.
 */
using LorviRen.Base;
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace LorviRen.Symbols.TwoD
{
  /// <summary>
  /// Polygon
  /// </summary>
  [Serializable]
  public class Polygon : Symbol2D
  {
    /// <summary>
    /// Corner offsets from Position, stored as Vertex objects; the origin corner itself is not
    /// stored.
    /// </summary>
    ArrayList V = new ArrayList();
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


    public Polygon()
    {
    }

    public Polygon(SerializationInfo si, StreamingContext sct)
      : base(si, sct)
    {
      polygonMode = (PolygonMode)si.GetValue("polygonMode", typeof(PolygonMode));
      V = (ArrayList)si.GetValue("V", typeof(ArrayList));
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      base.GetObjectData(info, context);
      info.AddValue("polygonMode", polygonMode);
      info.AddValue("V", V);
    }


    private void tessBegin(uint which)
    {
      CsGL.OpenGL.OpenGL.glBegin(which);
    }

    /// <summary>
    /// Receives the vertex-data pointer given to gluTessVertex, which here is the same three-double
    /// buffer as the coordinates, and copies the three values out.
    /// </summary>
    private void tessVertex(IntPtr p)
    {
      double[] data = new double[3];
      Marshal.Copy(p, data, 0, 3);
      CsGL.OpenGL.OpenGL.glVertex3d(data[0], data[1], data[2]);
    }

    private void tessEnd()
    {
      CsGL.OpenGL.OpenGL.glEnd();
    }

    private void tessError(uint ErrorCode)
    {
      throw new Exception(CsGL.OpenGL.GL.gluErrorString(ErrorCode));
    }

    private void tessCombine(double[] coords, IntPtr[] vertex_data, float[] weight, CsGL.Pointers.RPVoid Data)
    {
    }


    public override void Draw2DObject(bool withNames, CADDrawing dr)
    {
      switch (polygonMode)
      {
        case PolygonMode.Lines:
          CsGL.OpenGL.OpenGL.glBegin(CsGL.OpenGL.GL.GL_LINE_LOOP);
          CsGL.OpenGL.OpenGL.glVertex3d(0, 0, 0);
          foreach (Vertex v in V)
            v.Apply();
          CsGL.OpenGL.OpenGL.glEnd();
          break;
        case PolygonMode.Fill:
          // here are how to set the callback functions
          CsGL.OpenGL.GLUtesselator tesselator = CsGL.OpenGL.GLU.gluNewTess();

          CsGL.OpenGL.GLU.gluTessCallback(tesselator, CsGL.OpenGL.GLU.GLU_TESS_BEGIN, new CsGL.OpenGL.GLUtessBeginProc(tessBegin));
          CsGL.OpenGL.GLU.gluTessCallback(tesselator, CsGL.OpenGL.GLU.GLU_TESS_END, new CsGL.OpenGL.GLUtessEndProc(tessEnd));
          CsGL.OpenGL.GLU.gluTessCallback(tesselator, CsGL.OpenGL.GLU.GLU_TESS_VERTEX, new CsGL.OpenGL.GLUtessVertexProc(tessVertex));
          CsGL.OpenGL.GLU.gluTessCallback(tesselator, CsGL.OpenGL.GLU.GLU_TESS_ERROR, new CsGL.OpenGL.GLUtessErrorProc(tessError));
          CsGL.OpenGL.GLU.gluTessCallback(tesselator, CsGL.OpenGL.GLU.GLU_TESS_COMBINE, new CsGL.OpenGL.GLUtessCombineProc(tessCombine));

          // The error callback throws, for example on crossing edges; the tesselator is deleted
          // all the same.
          try
          {
            CsGL.OpenGL.GL.gluTessBeginPolygon(tesselator, new IntPtr(CsGL.OpenGL.GL.GL_POLYGON));
            CsGL.OpenGL.GLU.gluTessBeginContour(tesselator);

            // Each corner gets its own buffer because GLU keeps the pointers and can pass them to
            // the vertex callback as late as gluTessEndPolygon.
            CsGL.Pointers.PDouble p1 = new CsGL.Pointers.PDouble(3);
            p1[0] = 0;
            p1[1] = 0;
            p1[2] = 0;
            CsGL.OpenGL.GL.gluTessVertex(tesselator, (IntPtr)(CsGL.Pointers.PVoid)p1, (IntPtr)(CsGL.Pointers.PVoid)p1);


            for (int j = 0; j < V.Count; j++)
            {
              Vertex t = (Vertex)V[j];

              CsGL.Pointers.PDouble p = new CsGL.Pointers.PDouble(3);
              p[0] = t.X;
              p[1] = t.Y;
              p[2] = t.Z;
              CsGL.OpenGL.GL.gluTessVertex(tesselator, (IntPtr)(CsGL.Pointers.PVoid)p, (IntPtr)(CsGL.Pointers.PVoid)p);
            }

            CsGL.OpenGL.GLU.gluTessEndContour(tesselator);
            CsGL.OpenGL.GLU.gluTessEndPolygon(tesselator);
          }
          finally
          {
            CsGL.OpenGL.GLU.gluDeleteTess(tesselator);
          }
          break;
      }
    }


    public override Range GetRange()
    {
      // The ±1000 start values never survive. The clamps below pull both ends of each axis to
      // include the origin corner. An empty V yields a zero-size range at the origin, and V =
      // {(2,-1,0)} yields (0,-1,0) to (2,0,0).
      double minX = 1000, maxX = -1000, minY = 1000, maxY = -1000, minZ = 1000, maxZ = -1000;

      foreach (Vertex v in V)
      {
        if (minX > v.X) minX = v.X;
        if (minY > v.Y) minY = v.Y;
        if (minZ > v.Z) minZ = v.Z;
        if (maxX < v.X) maxX = v.X;
        if (maxY < v.Y) maxY = v.Y;
        if (maxZ < v.Z) maxZ = v.Z;
      }
      if (minX > 0) minX = 0; if (minY > 0) minY = 0; if (minZ > 0) minZ = 0;
      if (maxX < 0) maxX = 0; if (maxY < 0) maxY = 0; if (maxZ < 0) maxZ = 0;

      return new Range(new Vertex(minX, minY, minZ), new Vertex(maxX, maxY, maxZ));
    }

    protected override void InitValues()
    {
      base.InitValues();
      V.Clear();
    }

    /// <summary>
    /// Point p[0] becomes Position, and each later point is stored as its offset from it. Returns 1
    /// once there are at least three points and 0 otherwise.
    /// </summary>
    public override int SetVertices(Position[] p)
    {
      this.InitValues();
      if (p.Length > 0) Position = p[0];
      if (p.Length > 1)
      {
        for (int i = 1; i < p.Length; i++)
        {
          Vertex v = new Vertex((Vertex)p[i]);
          v += new Vertex(-Position.X, -Position.Y, -Position.Z);
          V.Add(v);
        }
      }
      if (p.Length > 2) return 1;
      else
        return 0;

    }

    public override string ToString()
    {
      return "Polygon";
    }
  }
}
