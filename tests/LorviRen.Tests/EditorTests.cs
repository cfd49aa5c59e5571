/*
 * UI tests that drive the shared EditorHost form with real X mouse events sent through xdotool.
 * They cover click selection, mapping screen points onto the drawing plane, insert mode from the
 * symbol box, picking lines, label points and polygons, copy and paste with list change events,
 * and zoom, pan and zero point. Points come from At, which assumes zoom 100 and no scrolling. That
 * is why each test begins with NewDrawing, which sets up a fresh drawing in Select mode.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LorviRen.Base;
using LorviRen.GUI;
using LorviRen.Symbols;
using LorviRen.Symbols.TwoD;
using Xunit;
using static LorviRen.Tests.EditorHost;

namespace LorviRen.Tests
{
	public class EditorTests
	{
		/// <summary>
		/// Adds straight to the item list, bypassing the editor, so the lines exist before any
		/// click is made.
		/// </summary>
		static Line AddLine(CADDrawing drawing, double x1, double y1, double x2, double y2)
		{
			Line line = new Line();
			line.SetVertices(new[] { new Position(x1, y1, 0), new Position(x2, y2, 0) });
			drawing.Items.Add(line);
			return line;
		}

		/// <summary>
		/// Selecting the tree node whose Tag is the three-part name is what switches the editor
		/// into insert mode; if no node matches, nothing is selected.
		/// </summary>
		static void Insert(string symbol)
		{
			foreach (TreeNode library in ((TreeView)Box.Controls[0]).Nodes)
				foreach (TreeNode group in library.Nodes)
					foreach (TreeNode node in group.Nodes)
						if ((string)node.Tag == symbol)
							((TreeView)Box.Controls[0]).SelectedNode = node;
		}

		[Fact]
		public void ClickSelectsTheSymbolUnderItAndCtrlAddsToTheSelection()
		{
			CADDrawing drawing = NewDrawing();
			Line a = AddLine(drawing, -2, 1, 2, 1), b = AddLine(drawing, -2, -1, 2, -1);
			// The two lines run at y = 1 and y = −1. A click on one selects it, and a plain click
			// on the other replaces the selection.
			Click(At(0, 1));
			Assert.True(a.Selected);
			Click(At(1, -1));
			Assert.False(a.Selected);
			Assert.True(b.Selected);
			Click(At(0, 1), ctrl: true);
			Assert.Equal(2, drawing.Items.SelectedCount);
			// (0, 0) lies one unit from both lines, so a click there hits nothing and clears the
			// selection.
			Click(At(0, 0));
			Assert.Equal(0, drawing.Items.SelectedCount);
		}

		[Fact]
		public void ScreenPointsLandOnTheDrawingPlane()
		{
			CADDrawing drawing = NewDrawing();
			// Grid lock is off so the mapped point is not snapped. Drawing first sets the matrices
			// that ScreenToWorld reads.
			drawing.GridLock = false;
			Editor.Editor.MakeCurrent();
			Editor.Editor.glDraw();
			Position p = drawing.ScreenToWorld(At(1.5, -0.3).X, At(1.5, -0.3).Y, 0, false, true);
			// One pixel is 0.01 unit at zoom 100, so pixel rounding allows one decimal.
			Assert.Equal(1.5, p.X, 1);
			Assert.Equal(-0.3, p.Y, 1);
			Assert.Equal(0, p.Z, 6);
			// A point far outside the window maps to null.
			Assert.Null(drawing.ScreenToWorld(-10000, 0, 0, false, true));
		}

		[Fact]
		public void SymbolBoxPutsTheEditorIntoInsertModeWithTheChosenSymbol()
		{
			NewDrawing();
			Insert("Basis Symbole:3D:Kugel");
			Assert.Equal(EditorMode.Insert, Editor.Editor.Mode);
			Assert.IsType<LorviRen.Symbols.ThreeD.Sphere>(Editor.Editor.EditSym);
		}

		[Fact]
		public void TwoPicksInsertAGridLockedLineAndTheNextStartsAtItsEnd()
		{
			CADDrawing drawing = NewDrawing();
			Insert("Basis Symbole:2D:Linie");
			// Picks are grid-locked: (−1.1, 0.1) becomes (−1, 0). The first pick only starts the
			// line and adds nothing yet.
			Click(At(-1.1, 0.1));
			Assert.Empty(drawing.Items);
			Move(At(1.9, 0.1));
			// While moving, the status bar shows the pending length: from (−1, 0) to the locked
			// (2, 0) is 3.
			Assert.Equal(string.Format("Line - Length: {0:0.000}", 3.0), Editor.Controls.OfType<StatusBar>().Single().Panels[3].Text);
			Click(At(1.9, 1.1));
			// (1.9, 1.1) locks to (2, 1) and ends the first line; that end starts the next line,
			// which ends at (2, −1).
			Click(At(2, -1));
			Assert.Equal(2, drawing.Items.Count);
			Line first = (Line)drawing.Items[0], second = (Line)drawing.Items[1];
			Assert.Equal(new Vertex(-1, 0, 0), first.Position);
			Assert.Equal(new Vertex(2, 1, 0), first.Position1);
			Assert.Equal(first.Position1, second.Position);
			Assert.Equal(new Vertex(2, -1, 0), second.Position1);
			// A right click ends the chain, so a following single pick adds no line.
			Click(At(0, 0), button: 3);
			Click(At(1, 1));
			Assert.Equal(2, drawing.Items.Count);
		}

		[Fact]
		public void OnePickInsertsALabelPointThatHitFindsAtTheDefaultZoom()
		{
			CADDrawing drawing = NewDrawing();
			Insert("Basis Symbole:Sonstiges:Beschriftungspunkt");
			Click(At(1, 1));
			LabelPoint point = Assert.IsType<LabelPoint>(drawing.Items[0]);
			Assert.Equal(new Vertex(1, 1, 0), point.Position);
			Editor.Editor.Mode = EditorMode.Select;
			// 0.05 unit is 5 pixels at zoom 100, which is close enough for the hit test to select
			// the point.
			Click(At(1.05, 1));
			Assert.True(point.Selected);
		}

		[Fact]
		public void RightClickCompletesAPolygon()
		{
			CADDrawing drawing = NewDrawing();
			Insert("Basis Symbole:2D:Polygon");
			Click(At(0, 0));
			Click(At(2, 0));
			// Two points and a right click give no polygon; three points and a right click give
			// one, placed at its first point.
			Click(At(0, 0), button: 3);
			Assert.Empty(drawing.Items);
			Click(At(0, 0));
			Click(At(2, 0));
			Click(At(2, 2));
			Click(At(0, 0), button: 3);
			Polygon polygon = Assert.IsType<Polygon>(drawing.Items[0]);
			Assert.Equal(new Vertex(0, 0, 0), polygon.Position);
			Assert.Equal(new Vertex(2, 2, 0), polygon.GetRange().Point2);
		}

		[Fact]
		public void PasteAddsMovedCopiesThatTheListFollowsOnce()
		{
			CADDrawing drawing = NewDrawing();
			Line line = AddLine(drawing, 1, 1, 2, 1);
			line.Selected = true;
			drawing.Copy();
			// The pasted copy is shifted by (1, 1, 0): the original stays at (1, 1) and the copy
			// lands at (2, 2).
			drawing.Paste();
			Line copy = (Line)drawing.Items[1];
			Assert.Equal(new Vertex(1, 1, 0), line.Position);
			Assert.Equal(new Vertex(2, 2, 0), copy.Position);
			int changes = 0;
			drawing.SymbolsChange += (s, e) => changes++;
			copy.Name = "Kopie";
			// A change to the pasted copy raises SymbolsChange exactly once.
			Assert.Equal(1, changes);

			// A symbol put in the place of another is followed instead of it.
			Line other = new Line();
			drawing.Items[1] = other;
			Assert.Same(drawing.Items, other.SymbolList);
			changes = 0;
			copy.Name = "weg";
			Assert.Equal(0, changes);
			other.Name = "neu";
			Assert.Equal(1, changes);
		}

		[Fact]
		public void ZoomPanAndZeroPointMoveTheView()
		{
			CADDrawing drawing = NewDrawing();
			Line line = AddLine(drawing, 1, 1, 2, 1);
			Editor.Editor.Mode = EditorMode.ZoomInOut;
			// A left click in zoom mode takes the zoom from 100 to 200 and scrolls toward the
			// clicked point; a right click goes back to 100.
			Click(At(1, 1));
			Assert.Equal(200, drawing.ZoomFactor);
			Assert.Equal(0.5, drawing.ScrollPos.X, 1);
			Click(At(0, 0), button: 3);
			Assert.Equal(100, drawing.ZoomFactor);

			Editor.Editor.Mode = EditorMode.Pan;
			ScrollPos before = drawing.ScrollPos;
			// A pan drag by (+1, −1) units moves the scroll position by −1 in X and +1 in Y.
			Drag(At(0, 0), At(1, -1));
			Assert.Equal(before.X - 1, drawing.ScrollPos.X, 1);
			Assert.Equal(before.Y + 1, drawing.ScrollPos.Y, 1);

			drawing.ScrollPos = new ScrollPos(0, 0, 0);
			Editor.Editor.Mode = EditorMode.SetZeroPoint;
			// Setting the zero point at (1, 1) shifts the items by (−1, −1): the line from (1, 1)
			// to (2, 1) becomes (0, 0) to (1, 0).
			Click(At(1, 1));
			Assert.Equal(new Vertex(0, 0, 0), line.Position);
			Assert.Equal(new Vertex(1, 0, 0), line.Position1);

			// Zoomed out to 3, a drag and a zoom out at the left edge would scroll past the range
			// of the editor's scroll bars: the view stops at the drawing's edge.
			Editor.Editor.Mode = EditorMode.ZoomInOut;
			for (int i = 0; i < 5; i++)
				Click(At(0, 0), button: 3);
			// Five right clicks from 100 reach 3, consistent with halving and dropping fractions:
			// 50, 25, 12, 6, 3.
			Assert.Equal(3, drawing.ZoomFactor);
			Point centre = At(0, 0);
			Editor.Editor.Mode = EditorMode.Pan;
			// The drag covers 580 by 500 pixels, which at zoom 3 would scroll past the drawing's
			// edge; the scroll position is expected to stop at (100, 100, 0).
			Drag(new Point(centre.X + 290, centre.Y - 250), new Point(centre.X - 290, centre.Y + 250));
			Assert.Equal(new Vertex(100, 100, 0), drawing.ScrollPos);
			Editor.Editor.Mode = EditorMode.ZoomInOut;
			// Zooming out from 3 gives 1, and the click near the left edge leaves the scroll
			// position at the edge.
			Click(new Point(5, centre.Y + 30), button: 3);
			Assert.Equal(1, drawing.ZoomFactor);
			Assert.Equal(new Vertex(100, 100, 0), drawing.ScrollPos);
		}
	}
}
