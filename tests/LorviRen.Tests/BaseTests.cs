/*
 * Tests of the drawing core: matrices against OpenGL, object and grid locking, symbol ranges,
 * rotations built from directions, the VDI 3805 reader, the base symbol library, drawing files,
 * property-grid editing and read-only layers. Tests that call OpenGL first go through EditorHost,
 * whose shown form owns the context that MakeCurrent selects. Because the assembly runs tests one
 * at a time, that single form can serve all of them.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using CsGL.OpenGL;
using LorviRen.Base;
using LorviRen.Symbols;
using LorviRen.Symbols.ThreeD;
using LorviRen.Symbols.TwoD;
using Xunit;

namespace LorviRen.Tests
{
	public class BaseTests
	{
		[Fact]
		public void ConnectionPointsLandWhereTheSymbolIsDrawn()
		{
			EditorHost.NewDrawing();
			EditorHost.Editor.Editor.MakeCurrent();
			Vertex v = new Vertex(1, 2, 3);
			// Every rotation order is tried, so Rotation.Apply and Matrix.Rotate must agree for
			// each of them, not just for the default.
			foreach (RotationOrder order in Enum.GetValues(typeof(RotationOrder)))
			{
				Position p = new Position(4, -5, 6);
				Rotation r = new Rotation(30, -50, 70, order);
				Scale s = new Scale(2, 3, 0.5);
				// Starts from an identity matrix; Apply then multiplies in position, rotation and
				// scale, so a vertex is scaled first and moved last.
				OpenGL.glMatrixMode(5888u);
				OpenGL.glLoadIdentity();
				p.Apply();
				r.Apply();
				s.Apply();
				double[] gl = new double[16];
				GL.glGetDoublev(2982u, gl);
				// The Matrix calls run in the reverse order to the Apply calls, and the test
				// expects both to give the same vertex.
				Matrix m = new Matrix();
				m.Scale(s);
				m.Rotate(r);
				m.Translate(p);
				Vertex expected = m.TransformVertex(v);
				// The read-back array is column-major: row i of the product is gl[i]·x + gl[4+i]·y
				// + gl[8+i]·z + gl[12+i]. Results are compared to three decimals.
				Assert.Equal(expected.X, gl[0] * v.X + gl[4] * v.Y + gl[8] * v.Z + gl[12], 3);
				Assert.Equal(expected.Y, gl[1] * v.X + gl[5] * v.Y + gl[9] * v.Z + gl[13], 3);
				Assert.Equal(expected.Z, gl[2] * v.X + gl[6] * v.Y + gl[10] * v.Z + gl[14], 3);
			}
		}

		[Fact]
		public void ObjectLockSnapsToAConnectionPointOfAnInsertedSymbol()
		{
			// A drawing without an editor is enough here, because locking only uses the item list
			// and the grid.
			CADDrawing drawing = new CADDrawing();
			Symbol symbol = new Symbol();
			symbol.Position = new Position(1, 0, 0);
			symbol.Rotation = new Rotation(0, 0, 90);
			ConnectionPoint point = new ConnectionPoint();
			point.Position = new Position(0.3, 0, 0);
			symbol.Items.Add(point);
			drawing.Items.Add(symbol);
			// The symbol sits at (1, 0, 0) and is turned 90° about Z, so its point (0.3, 0, 0)
			// lands at (1, 0.3, 0); the pick (1.1, 0.2, 0) snaps onto it.
			Vertex locked = drawing.LockVertex(new Vertex(1.1, 0.2, 0));
			Assert.Equal(1, locked.X, 6);
			Assert.Equal(0.3, locked.Y, 6);
			// With object lock off, the grid takes over: at its 0.5 step, 1.1 rounds to 1 and 0.2
			// rounds to 0.
			drawing.ObjectLock = false;
			Assert.Equal(new Vertex(1, 0, 0), drawing.LockVertex(new Vertex(1.1, 0.2, 0)));
		}

		[Fact]
		public void CompositeSymbolRangeHoldsChildrenFarFromTheOrigin()
		{
			Symbol symbol = new Symbol();
			Line line = new Line();
			line.SetVertices(new[] { new Position(1500, -2000, 0), new Position(1600, -1900, 0) });
			symbol.Items.Add(line);
			// The range must be exactly the line's corners; a range that also took in the symbol's
			// origin would stretch to (0, 0, 0).
			Range range = symbol.GetRange();
			Assert.Equal(new Vertex(1500, -2000, 0), range.Point1);
			Assert.Equal(new Vertex(1600, -1900, 0), range.Point2);
		}

		[Fact]
		public void RotationFromTwoDirectionsTurnsXAndYOntoThem()
		{
			// The first direction is where X turns to and the second is where Y turns to; their
			// lengths (2 and 5) do not matter.
			Rotation r = new Rotation(new Vertex(0, 0, 2), new Vertex(5, 0, 0));
			Matrix m = new Matrix();
			m.Rotate(r);
			Vertex x = m.TransformVertex(new Vertex(1, 0, 0)), y = m.TransformVertex(new Vertex(0, 1, 0));
			Assert.Equal(1, x.Z, 6);
			Assert.Equal(1, y.X, 6);
			// The step from (1, 1, 0) to (1, 3, 2) is (0, 2, 2), of length √8, so X turned onto it
			// maps (√8, 0, 0) to (0, 2, 2).
			r = new Position(1, 1, 0).RotatedTo(new Position(1, 3, 2));
			m = new Matrix();
			m.Rotate(r);
			x = m.TransformVertex(new Vertex(Math.Sqrt(8), 0, 0));
			Assert.Equal(0, x.X, 6);
			Assert.Equal(2, x.Y, 6);
			Assert.Equal(2, x.Z, 6);
		}

		[Fact]
		public void VdiReaderTakesInstallationSpaceOfItsVersionScaledToMetres()
		{
			string file = Path.GetTempFileName();
			// Six ';'-separated records. The test expects only the first three to become items, in
			// file order; the other three records give none.
			File.WriteAllLines(file, new[]
			{
				"970.02;1;G;QUAD;1000;2000;3000;1;0;0;0;1;0;500;600;700",
				"970.02;1;G;ZYLI;0;0;1500;0;0;1;1;0;0;2500;100",
				"970.02;1;X;KEGL;0;0;0;1;0;0;0;1;0;300;50;20",
				"970.02;1;X;QUAD;0;0;0;1;0;0;0;1;0;1;1;1",
				"970.01;1;G;QUAD;0;0;0;1;0;0;0;1;0;1;1;1",
				"970.02;1;G;KUGL;0;0;0;1;0;0;0;1;0",
			});
			Symbol symbol = (Symbol)VDI3805Reader.ReadFile(file);
			File.Delete(file);
			Assert.Equal(3, symbol.Items.Count);
			Quader q = (Quader)symbol.Items[0];
			// Millimetres become metres: 1000; 2000; 3000 gives (1, 2, 3) and 500; 600; 700 gives
			// the size (0.5, 0.6, 0.7).
			Assert.Equal(new Vertex(1, 2, 3), q.Position);
			Assert.Equal(new Vertex(0.5, 0.6, 0.7), q.Size);
			Zylinder z = (Zylinder)symbol.Items[1];
			Assert.Equal(2.5, z.Length);
			Assert.Equal(0.1, z.Radius);
			// The cylinder's axis (0, 0, 1) is expected to come out as −90° about Y, with its
			// length 2500 and radius 100 scaled to 2.5 and 0.1.
			Assert.Equal(-90, z.Rotation.Y, 6);
			Cone c = (Cone)symbol.Items[2];
			Assert.Equal(new[] { 0.3, 0.05, 0.02 }, new[] { c.Length, c.Radius1, c.Radius2 });
		}

		[Fact]
		public void SymbolProviderCreatesBaseSymbolsByThreePartNames()
		{
			SymbolProvider provider = new SymbolProvider();
			provider.RegisterBaseLibrary();
			// Names are "library:group:symbol" and match case-sensitively; a two-part name or an
			// unknown library gives null rather than throwing.
			Assert.IsType<Line>(provider.CreateSymbol("Basis Symbole:2D:Linie"));
			Assert.IsType<Torus>(provider.CreateSymbol("Basis Symbole:3D:Torusbogen"));
			Assert.Null(provider.CreateSymbol("Basis Symbole:2D:linie"));
			Assert.Null(provider.CreateSymbol("Basis Symbole:Linie"));
			Assert.Null(provider.CreateSymbol("Andere:2D:Linie"));
			Assert.Null(provider.GetLibrary("basis symbole"));
			ISymbolLibrary library = provider.GetLibrary("Basis Symbole");
			// Every name the library lists must also be creatable through its full three-part
			// name.
			foreach (string group in library.GroupNames())
				foreach (string name in library.SymbolsNames(group))
					Assert.NotNull(library.CreateSymbol("Basis Symbole:" + group + ":" + name));
			Assert.Equal(16, library.GetSymbolIcon("Basis Symbole:3D:Kugel").Width);
			// A symbol can be listed without an icon; the text box returns null here.
			Assert.Null(library.GetSymbolIcon("Basis Symbole:Text:TextBox"));
		}

		[Fact]
		public void DrawingSurvivesSaveAndLoadAndItsItemsInsertAsOneSymbol()
		{
			CADDrawing drawing = EditorHost.NewDrawing();
			Line line = new Line();
			line.SetVertices(new[] { new Position(1, 1, 0), new Position(3, 1, 0) });
			line.Color = new Color(0, 1, 0);
			drawing.Items.Add(line);
			TextBox box = new TextBox { VertTextAlign = VertTextAlign.center, HorzTextAlign = HorzTextAlign.right };
			drawing.Items.Add(box);
			ConnectionPoint point = new ConnectionPoint();
			point.Position = new Position(2.2, 0.3, 0);
			drawing.Items.Add(point);
			drawing.ZoomFactor = 200;
			drawing.BackColor = new Color(0.1, 0.2, 0.3, 1);
			// The file name matters: InsertFromFile names the inserted symbol after it, without
			// the extension.
			string file = Path.Combine(Path.GetTempPath(), "Pumpe.cad");
			drawing.SaveToFile(file);
			CADDrawing loaded = CADDrawing.LoadFromFile(file);
			Assert.Equal(200, loaded.ZoomFactor);
			Assert.Equal(new Color(0.1, 0.2, 0.3, 1), loaded.BackColor);
			Line back = (Line)loaded.Items[0];
			Assert.Equal(new Vertex(3, 1, 0), back.Position1);
			Assert.Equal(new Color(0, 1, 0), back.Color);
			// After loading, each item's list must point back to the loaded drawing, not to the
			// one that was saved.
			Assert.Same(loaded, back.SymbolList.ParentDrawing);
			TextBox boxBack = (TextBox)loaded.Items[1];
			Assert.Equal(VertTextAlign.center, boxBack.VertTextAlign);
			Assert.Equal(HorzTextAlign.right, boxBack.HorzTextAlign);
			Assert.Equal(new Vertex(2.2, 0.3, 0), loaded.LockVertex(new Vertex(2.2, 0.35, 0)));
			// A valid serialized object of the wrong type must make LoadFromFile throw
			// SerializationException.
			using (FileStream stream = File.Create(file))
				new BinaryFormatter().Serialize(stream, new Hashtable());
			Assert.Throws<SerializationException>(() => CADDrawing.LoadFromFile(file));

			// Drawing first builds the layer's display list, so the test below can see that
			// loading items invalidates it.
			EditorHost.Editor.Editor.MakeCurrent();
			EditorHost.Editor.Editor.glDraw();
			drawing.SaveItemsToFile(file);
			drawing.Items.RemoveAt(0);
			EditorHost.Editor.Editor.glDraw();
			drawing.LoadItemsFromFile(file);
			Assert.False(drawing.Layers.ActiveLayer.DisplayList.IsValid());
			// Items from a file are inserted wrapped in one Symbol, and the items keep their own
			// positions.
			Symbol inserted = (Symbol)CADDrawing.InsertFromFile(file);
			File.Delete(file);
			Assert.Equal("Pumpe", inserted.Name);
			Assert.Equal(new Vertex(1, 1, 0), ((Line)inserted.Items[0]).Position);
			// The file is gone by now, so InsertFromFile returns null.
			Assert.Null(CADDrawing.InsertFromFile(file));
		}

		/// <summary>
		/// Edits a property as the property grid does: as a whole in its text, then one part, from
		/// which a new value is built with the other parts.
		/// </summary>
		static void Edit(object owner, string property, string text, string part, object value)
		{
			// The converter parses invariant text such as "1; 2; 3", as the grid does for the
			// whole value.
			PropertyDescriptor parent = TypeDescriptor.GetProperties(owner)[property];
			parent.SetValue(owner, parent.Converter.ConvertFromInvariantString(text));
			object current = parent.GetValue(owner);
			// Rebuilding from parts needs CreateInstance; the grid uses it when one sub-property
			// of an expandable value is edited.
			Assert.True(parent.Converter.GetCreateInstanceSupported(null));
			Hashtable values = new Hashtable();
			// Each part keeps its current value except the edited one, which takes the given
			// value.
			foreach (PropertyDescriptor p in parent.Converter.GetProperties(current))
				values[p.Name] = p.Name == part ? value : p.GetValue(current);
			parent.SetValue(owner, parent.Converter.CreateInstance(null, values));
		}

		[Fact]
		public void PropertyGridEditsPositionRotationScaleAndColorOfASymbol()
		{
			Line line = new Line();
			int changes = 0;
			line.SymbolChange += (s, e) => changes++;
			// "1; 2; 3" with Y set to 5 gives (1, 5, 3), and the rebuilt value must still be a
			// Position.
			Edit(line, "Position", "1; 2; 3", "Y", 5.0);
			Assert.Equal(new Vertex(1, 5, 3), Assert.IsType<Position>(line.Position));
			Edit(line, "Rotation", "10; 20; 30 (ZYX)", "Z", 90.0);
			Assert.Equal("10; 20; 90 (ZYX)", line.Rotation.ToString());
			Edit(line, "Scale", "2; 1; 1", "Z", 3.0);
			Assert.Equal(new[] { 2.0, 1, 3 }, new[] { line.Scale.X, line.Scale.Y, line.Scale.Z });
			Edit(line, "Color", "1; 0.5; 1; 1", "A", 0.5);
			Assert.Equal(new Color(1, 0.5, 1, 0.5), line.Color);
			// Each Edit sets the property twice, so four edits give 8 changes: one SymbolChange
			// per set.
			Assert.Equal(8, changes);
		}

		[Fact]
		public void GridLockRoundsHalvesAwayFromZero()
		{
			CADGrid grid = new CADGrid();
			// The default step is 0.5 and halves round away from zero: 0.74/0.5 = 1.48 gives 0.5,
			// 0.75/0.5 = 1.5 gives 1.0, and −1.5 steps gives −1.0.
			Assert.Equal(new Vertex(0.5, 1.0, -1.0), grid.LockVertex(new Vertex(0.74, 0.75, -0.75)));
			grid.X = 0.2;
			// With step 0.2, −0.29 is −1.45 steps and rounds to −1, giving −0.2; nine decimals
			// allow for 0.2 not being exact in binary.
			Assert.Equal(-0.2, grid.LockVertex(new Vertex(-0.29, 0, 0)).X, 9);
		}

		[Fact]
		public void ReadOnlyLayerRefusesSelection()
		{
			CADDrawing drawing = new CADDrawing();
			Line line = new Line();
			drawing.Items.Add(line);
			line.Selected = true;
			Assert.True(line.Selected);
			drawing.Layers.ActiveLayer.ReadOnly = true;
			// On a read-only layer, deselecting still works but selecting again is refused.
			line.Selected = false;
			line.Selected = true;
			Assert.False(line.Selected);
			// A line that belongs to no drawing cannot be selected.
			Assert.False(new Line { Selected = true }.Selected);
			drawing.Layers.ActiveLayer.ReadOnly = false;
			drawing.Layers.Add(new CADLayer("1"));
			line.Selected = true;
			// Removing the layer at index 0 clears the selection, and the line cannot be selected
			// after that.
			drawing.Layers.RemoveAt(0);
			Assert.False(line.Selected);
			line.Selected = true;
			Assert.False(line.Selected);
		}
	}
}
