/*
 * Draws a filled shape whose first corner is Position, with the other corners kept in Vertices
 * relative to it. Draw2DObject fills the shape and then outlines the same corners. Serialization
 * writes Position and the vertex list under their own keys alongside the base data. SetVertices
 * builds the offsets from picked points, and the mirror methods flip them about the local origin.
 */
using LorviRen.Base;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace LorviRen.Symbols.TwoD
{
  /// <summary>
  /// Solid
  /// </summary>
  [Serializable]
  public class Solid : Symbol2D
  {
    #region Свойства

    private const string PositionKey = "Position";
    
    private const string VerticesKey = "Vertices";

    /// <summary>
    /// Corner offsets from Position; DrawPolygon draws the implicit origin corner first.
    /// </summary>
    public IList<Vertex> Vertices { get; set; } = new List<Vertex>();

    #endregion

    #region Конструкторы

    public Solid()
    {
    }

    public Solid(SerializationInfo si, StreamingContext sct)
      : base(si, sct)
    {
      this.Position = (Position)si.GetValue(PositionKey, typeof(Position));
      // The list is stored as an ArrayList and rebuilt into a List<Vertex>. An element that is not
      // a Vertex makes the cast throw.
      var v = (ArrayList)si.GetValue(VerticesKey, typeof(ArrayList));

      this.Vertices = new List<Vertex>();
      foreach (var vertex in v)
      {
        this.Vertices.Add((Vertex)vertex);
      }
    }

    #endregion
    #region Методы

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      base.GetObjectData(info, context);

      info.AddValue(PositionKey, this.Position);

      var v = new ArrayList();

      foreach (var vertex in this.Vertices)
      {
        v.Add(vertex);
      }

      info.AddValue(VerticesKey, v);
    }

    private void tessBegin(uint which)
    {
      CsGL.OpenGL.OpenGL.glBegin(which);
    }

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
      // Saving GL_POLYGON_BIT lets glPopAttrib undo the forced fill mode, so it does not carry
      // over into later drawing.
      CsGL.OpenGL.OpenGL.glPushAttrib(CsGL.OpenGL.GL.GL_POLYGON_BIT);
      CsGL.OpenGL.OpenGL.glPolygonMode(CsGL.OpenGL.GL.GL_FRONT_AND_BACK, CsGL.OpenGL.GL.GL_FILL);
      // GL_POLYGON is drawn without tessellation, and OpenGL defines its fill only for convex
      // outlines.
      this.DrawPolygon(CsGL.OpenGL.GL.GL_POLYGON);
      CsGL.OpenGL.OpenGL.glPopAttrib();
      this.DrawPolygon(CsGL.OpenGL.GL.GL_LINE_LOOP);
    }

    private void DrawPolygon(uint mode)
    {
      CsGL.OpenGL.OpenGL.glBegin(mode);
      CsGL.OpenGL.OpenGL.glVertex3d(0, 0, 0);

      foreach (Vertex v in this.Vertices)
        v.Apply();

      CsGL.OpenGL.OpenGL.glEnd();
    }

    public override LorviRen.Base.Range GetRange()
    {
      double minX = 1000;
      double maxX = -1000;
      double minY = 1000;
      double maxY = -1000;
      double minZ = 1000;
      double maxZ = -1000;

      foreach (Vertex v in this.Vertices)
      {
        if (minX > v.X) minX = v.X;
        if (minY > v.Y) minY = v.Y;
        if (minZ > v.Z) minZ = v.Z;
        if (maxX < v.X) maxX = v.X;
        if (maxY < v.Y) maxY = v.Y;
        if (maxZ < v.Z) maxZ = v.Z;
      }

      // Clamping to zero keeps the origin corner inside the range, so an empty list gives a
      // zero-size range at the origin.
      if (minX > 0) minX = 0;
      if (minY > 0) minY = 0;
      if (minZ > 0) minZ = 0;
      if (maxX < 0) maxX = 0;
      if (maxY < 0) maxY = 0;
      if (maxZ < 0) maxZ = 0;

      return new LorviRen.Base.Range(new LorviRen.Base.Vertex(minX, minY, minZ), new LorviRen.Base.Vertex(maxX, maxY, maxZ));
    }
    protected override void InitValues()
    {
      base.InitValues();
      this.Vertices.Clear();
    }

    public override int SetVertices(Position[] p)
    {
      this.InitValues();    

      if (p.Length > 0)
      {
        this.Position = p[0];
      }

      if (p.Length > 1)
      {
        for (int i = 1; i < p.Length; i++)
        {
          // Stores offsets from Position; for example, Position (1,1,0) and point (3,2,0) store
          // (2,1,0). The method returns 1 at three or more points, else 0.
          this.Vertices.Add(new Vertex(p[i] - this.Position));
        }
      }
      if (p.Length > 2)
      {
        return 1;
      }
      else
      {
        return 0;
      }
    }

    public override string ToString()
    {
      return "Solid";
    }

    /// <summary>
    /// Negates each offset's X, mirroring the shape about the local Y axis through Position.
    /// Position and the origin corner stay in place.
    /// </summary>
    public override void TryMirrorHorizontallyInternal()
    {
      for (int i = 0; i < this.Vertices.Count; i ++)
      {
        Vertex vertex = this.Vertices[i];
        this.Vertices[i] = new Vertex(-vertex.X, vertex.Y, vertex.Z);
      }
    }

    public override void TryMirrorVerticallyInternal()
    {
      for (int i = 0; i < this.Vertices.Count; i++)
      {
        Vertex vertex = this.Vertices[i];
        this.Vertices[i] = new Vertex(vertex.X, -vertex.Y, vertex.Z);
      }
    }
    #endregion
  }
}
