using System;
using System.Collections;
using System.Windows.Forms;
using CsGL.OpenGL;
using CsGL.Basecode;
using LorviRen.Base;

using LorviRen.Symbols;
using LorviRen.Symbols.ThreeD;
using LorviRen.Symbols.TwoD;

namespace LorviRen.GUI
{
	public enum EditorMode : int {Select, Insert, ZoomInOut, Pan, SetZeroPoint}

	/// <summary>
	/// Shows a CADDrawing with OpenGL and edits it with the mouse as Mode says.
	/// </summary>
	public class CADPanel : OpenGLControl
	{
		private CADDrawing drawing;
		private EditorMode mode = EditorMode.Select;
		private ISymbol editSym;
		private Position mousePos3D;
		private ArrayList picks = new ArrayList();
		private System.Drawing.Point panFrom;
		private ScrollPos panScroll;

		public event EventHandler OnDrawingInvalidate;

		public CADDrawing Drawing
		{
			get { return this.drawing; }
			set
			{
				if (this.drawing != null)
					this.drawing.Invalidate -= new EventHandler(this.DrawingInvalidate);
				this.drawing = value;
				this.mousePos3D = null;
				if (this.drawing != null)
				{
					this.drawing.Invalidate += new EventHandler(this.DrawingInvalidate);
					if (this.IsHandleCreated)
					{
						this.MakeCurrent();
						this.drawing.InitContext();
					}
				}
				this.DrawingInvalidate(this, EventArgs.Empty);
			}
		}

		public EditorMode Mode
		{
			get { return this.mode; }
			set
			{
				this.mode = value;
				this.picks.Clear();
				this.Invalidate();
			}
		}

		/// <summary>
		/// The symbol that Insert mode places; the picks made so far start over.
		/// </summary>
		public ISymbol EditSym
		{
			get { return this.editSym; }
			set
			{
				this.editSym = value;
				this.picks.Clear();
				this.Invalidate();
			}
		}

		/// <summary>
		/// The grid and object locked point of the drawing plane under the mouse, or null off the
		/// drawing's range.
		/// </summary>
		public Position MousePos3D
		{
			get { return this.mousePos3D; }
		}

		private void DrawingInvalidate(object sender, EventArgs e)
		{
			if (this.OnDrawingInvalidate != null)
				this.OnDrawingInvalidate(this, e);
			this.Invalidate();
		}

		protected override void InitGLContext()
		{
			if (this.drawing != null)
				this.drawing.InitContext();
		}

		public override void glDraw()
		{
			OpenGL.glViewport(0, 0, this.Width, this.Height);
			if (this.drawing == null)
			{
				OpenGL.glClear(OpenGL.GL_COLOR_BUFFER_BIT | OpenGL.GL_DEPTH_BUFFER_BIT);
				return;
			}
			this.drawing.ReInitContext();
			this.drawing.Draw(false, this.drawing);
			if (this.Preview())
				this.editSym.Draw(false, this.drawing, null);
			if (this.mousePos3D != null)
				this.drawing.DrawMousePos(this.mousePos3D);
		}

		/// <summary>
		/// In Insert mode after the first pick, sets the symbol to the picks and the mouse point.
		/// </summary>
		private bool Preview()
		{
			if (this.mode != EditorMode.Insert || this.editSym == null || this.picks.Count == 0 || this.mousePos3D == null)
				return false;
			this.editSym.SetVertices(this.Picks(this.mousePos3D, 1));
			return true;
		}

		/// <summary>
		/// The scroll position kept within the drawing's range, in which the editor's scroll bars
		/// show it; the vertical bar shows -Y in the planes X and Z.
		/// </summary>
		private ScrollPos InRange(ScrollPos s)
		{
			Range r = this.drawing.Range;
			double y = this.drawing.DrawPlane == DrawingPlane.Y ? s.Y : -Within(-s.Y, r.Point1.Y, r.Point2.Y);
			return new ScrollPos(Within(s.X, r.Point1.X, r.Point2.X), y, Within(s.Z, r.Point1.Z, r.Point2.Z));
		}

		private static double Within(double value, double min, double max)
		{
			return Math.Max(min, Math.Min(max, value));
		}

		/// <summary>
		/// The point of the drawing plane at a window point, after a draw has set the matrices.
		/// </summary>
		private Position WorldAt(int x, int y, bool lockVertex)
		{
			this.MakeCurrent();
			this.glDraw();
			return this.drawing.ScreenToWorld(x, y, 0, lockVertex, true);
		}

		/// <summary>
		/// The picks so far followed by count copies of p.
		/// </summary>
		private Position[] Picks(Position p, int count)
		{
			ArrayList all = new ArrayList(this.picks);
			for (int i = 0; i < count; i++)
				all.Add(p);
			return (Position[])all.ToArray(typeof(Position));
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (this.drawing != null && this.IsHandleCreated)
			{
				if (this.mode == EditorMode.Pan && e.Button == MouseButtons.Left)
				{
					Position from = this.WorldAt(this.panFrom.X, this.panFrom.Y, false);
					Position to = this.drawing.ScreenToWorld(e.X, e.Y, 0, false, true);
					// Whole grid steps from where the drag began, as the editor's scroll bars count.
					if (from != null && to != null)
						this.drawing.ScrollPos = this.InRange(this.panScroll - new ScrollPos(this.drawing.Grid.LockVertex(to - from)));
				}
				this.mousePos3D = this.WorldAt(e.X, e.Y, true);
				this.Preview();
			}
			base.OnMouseMove(e);
			this.Invalidate();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (this.drawing == null || !this.IsHandleCreated)
				return;
			bool left = e.Button == MouseButtons.Left;
			switch (this.mode)
			{
				case EditorMode.Select:
					if (left)
					{
						this.WorldAt(e.X, e.Y, false);
						this.drawing.Hit(e.X, e.Y, (Control.ModifierKeys & Keys.Control) != 0, true, 4, 4, false);
					}
					break;
				case EditorMode.Insert:
					if (this.editSym == null)
						break;
					Position p = this.WorldAt(e.X, e.Y, true);
					if (left && p != null)
					{
						this.picks.Add(p);
						if (this.editSym.SetVertices(this.Picks(p, 1)) == 2)
							this.InsertEditSym();
					}
					else if (!left)
					{
						// Only a symbol that takes any number of points is complete at 1.
						if (this.picks.Count > 0 && this.editSym.SetVertices(this.Picks((Position)this.picks[this.picks.Count - 1], 8)) == 1
							&& this.editSym.SetVertices(this.Picks(null, 0)) == 1)
							this.InsertEditSym();
						this.picks.Clear();
					}
					break;
				case EditorMode.ZoomInOut:
					Position c = this.WorldAt(e.X, e.Y, true);
					int zoom = this.drawing.ZoomFactor;
					this.drawing.ZoomFactor = left ? zoom * 2 : zoom / 2;
					if (c != null)
					{
						// The clicked point keeps its place on the screen, as far as the range allows.
						double k = (double)zoom / this.drawing.ZoomFactor;
						ScrollPos s = this.drawing.ScrollPos;
						this.drawing.ScrollPos = this.InRange(new ScrollPos(c.X - (c.X - s.X) * k, c.Y - (c.Y - s.Y) * k, c.Z - (c.Z - s.Z) * k));
					}
					break;
				case EditorMode.Pan:
					this.panFrom = e.Location;
					this.panScroll = this.drawing.ScrollPos;
					break;
				case EditorMode.SetZeroPoint:
					Position zero = this.WorldAt(e.X, e.Y, true);
					if (left && zero != null)
						this.drawing.Items.Move(new Vertex(-zero.X, -zero.Y, -zero.Z));
					break;
			}
			this.Invalidate();
		}

		/// <summary>
		/// Adds the symbol as the picks set it; insertion goes on with a copy, a strip type from
		/// the last pick.
		/// </summary>
		private void InsertEditSym()
		{
			Position last = (Position)this.picks[this.picks.Count - 1];
			this.editSym.SetVertices(this.Picks(null, 0));
			ISymbol next = (ISymbol)this.editSym.Clone();
			this.drawing.Items.Add(this.editSym);
			this.editSym = next;
			this.picks.Clear();
			if (next.IsStripType)
				this.picks.Add(last);
		}
	}

	/// <summary>
	/// The shadeingmodel Smooth|Flat.
	/// </summary>
	public enum ShadeModel : int 
	{
		/// <summary>
		/// Smooth shading model
		/// </summary>
		Smooth = OpenGL.GL_SMOOTH,
		/// <summary>
		/// Flat shading model
		/// </summary>
		Flat = OpenGL.GL_FLAT
	}
}
