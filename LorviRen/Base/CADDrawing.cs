/*
 * Holds a 3D drawing (its symbols, layers and view settings), renders it with OpenGL, turns mouse
 * positions into world points, picks symbols under the cursor and saves or loads the drawing or
 * its items with BinaryFormatter. View setters funnel into OnDrawingChange, which marks the
 * drawing modified and raises DrawingChange and then Invalidate. Symbol, selection and layer
 * events from the owned lists come back through the Ev handlers. Those handlers drop the affected
 * OpenGL display lists so the next Draw recompiles them. InitContext has to run once on a current
 * GL context and ReInitContext after the viewport changes. ScreenToWorld reads the matrices and
 * viewport that the last Draw left behind, so it belongs after drawing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections;
using CsGL.OpenGL;
using LorviRen.Symbols;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;

namespace LorviRen.Base
{
	/// <summary>
	/// Persisted through GetObjectData and the SerializationInfo constructor, so only the keys
	/// named there survive a save; dlWorld, connectionPoints and all event subscriptions are
	/// rebuilt after loading.
	/// </summary>
	[Serializable]
	public class CADDrawing : System.ComponentModel.Component, System.Runtime.Serialization.ISerializable, System.Runtime.Serialization.IDeserializationCallback
	{
		/// <summary>
		/// Every symbol of the drawing. The parameterless constructor, OnDeserialization and
		/// LoadItemsFromStream each set ParentDrawing and hook SymbolChange and SelectionChange;
		/// any new code that replaces this list must do the same.
		/// </summary>
		private SymbolList items = new SymbolList();

		/// <summary>
		/// Assigning Layers only swaps the collection; LayerChange stays hooked to the collection
		/// that the constructor or OnDeserialization wired up.
		/// </summary>
		private CADLayers layers = new CADLayers();

		[Browsable(false)]
		public SymbolList Items
		{
			get
			{
				return this.items;
			}
		}
		[Browsable(false)]
		public CADLayers Layers
		{
			get
			{
				return this.layers;
			}
			set
			{
				this.layers = value;
			}
		}

		/// <summary>
		/// Default colours read by CreateWorld, DrawZeroPoint and DrawMousePos; each setter below
		/// raises OnDrawingChange so hosts repaint.
		/// </summary>
		private Color backColor = new Color(1,1,1, 1);
		private Color selectedColor = new Color(0.5,0,0, 1);
		private Color zeroPointColor = new Color(0.6,0,0, 1);
		private Color mouseCursorColor = new Color(0,0,0, 0.3);
		private Color drawPlaneColor = new Color(0.4,0.4,0.4, 0.2);

		/// <summary>
		/// Used as the clear colour at the start of every CreateWorld.
		/// </summary>
		[Category("Layout")]
		public Color BackColor
		{
			get
			{
				return this.backColor;
			}
			set
			{
				this.backColor = value;
				this.OnDrawingChange();
			}
		}

		[Category("Layout")]
		public Color SelectedColor
		{
			get
			{
				return this.selectedColor;
			}
			set
			{
				this.selectedColor = value;
				this.OnDrawingChange();
			}
		}

		/// <summary>
		/// Colour of the cross and square that DrawZeroPoint puts at the origin of the draw plane.
		/// </summary>
		[Category("Layout")]
		public Color ZeroPointColor
		{
			get
			{
				return this.zeroPointColor;
			}
			set
			{
				this.zeroPointColor = value;
				this.OnDrawingChange();
			}
		}

		/// <summary>
		/// Colour of the guide lines DrawMousePos draws through the cursor.
		/// </summary>
		[Category("Layout")]
		public Color MouseCursorColor
		{
			get
			{
				return this.mouseCursorColor;
			}
			set
			{
				this.mouseCursorColor = value;
				this.OnDrawingChange();
			}
		}

		[Category("Layout")]
		public Color DrawPlaneColor
		{
			get
			{
				return this.drawPlaneColor;
			}
			set
			{
				// Only the first three components of value are kept; the fourth is always stored
				// as 0.4, whatever the caller passes.
				if (this.drawPlaneColor != value)
				{
					this.drawPlaneColor = new Color(value.R, value.G, value.B, 0.4);
					this.OnDrawingChange();
				}
			}
		}

		/// <summary>
		/// View rotation that CreateWorld and DrawWorld apply in the two 3D modes; the Goto methods
		/// set it to fixed presets.
		/// </summary>
		private Rotation rotation = new Rotation(0, 0, 0);

		[Browsable(false)]
		public Rotation Rotation
		{
			get
			{
				return this.rotation;
			}
			set
			{
				this.rotation = value;
				this.OnDrawingChange();
			}
		}

		/// <summary>
		/// Set by every OnDrawingChange. The setter below raises only Invalidate, so assigning
		/// false after a save does not mark the drawing modified again.
		/// </summary>
		private bool modified = false;

		[Browsable(false)]
		public bool Modified
		{
			get
			{
				return this.modified;
			}
			set
			{
				this.modified = value;
				this.OnInvalidate();
			}
		}
		
		/// <summary>
		/// Zoom in percent. CreateWorld scales by zoomFactor / 100, so 200 gives a scale of 2.0
		/// and, in the orthographic modes, 200 pixels per world unit.
		/// </summary>
		private int zoomFactor = 100;

		[Browsable(false)]
		public int ZoomFactor
		{
			get
			{
				return this.zoomFactor;
			}
			set
			{
				// Zero, negative and unchanged values are ignored. A real change drops every
				// layer's compiled list and reloads the projection before raising the change
				// event.
				if (value > 0 && value != this.zoomFactor)
				{
					this.zoomFactor = value;
					this.layers.DestroyLists();
					this.ReInitContext();
					this.OnDrawingChange();
				}
			}
		}

		/// <summary>
		/// World point that CreateWorld shifts to the origin before scaling, so scrolling is
		/// measured in world units rather than pixels.
		/// </summary>
		private ScrollPos scrollPos = new ScrollPos(0, 0, 0);

		[Browsable(false)]
		public ScrollPos ScrollPos
		{
			get
			{
				return this.scrollPos;
			}
			set
			{
				// Compared with Equals so that assigning an equal position does not rebuild the
				// projection.
				if (!value.Equals(this.scrollPos))
				{
					this.scrollPos = value;
					this.ReInitContext();
					this.OnDrawingChange();
				}
			}
		}

		/// <summary>
		/// Distance CreateWorld moves the scene along Z. With the default of -20, the +20 in
		/// DrawWorld puts the indicator back at z = 0. The setter raises no event, so a new value
		/// shows only on the next repaint.
		/// </summary>
		private double cameraOffset = -20;

		[Browsable(false)]
		public double CameraOffset
		{
			get
			{
				return this.cameraOffset;
			}
			set
			{
				this.cameraOffset = value;
			}
		}

		/// <summary>
		/// When true, Draw switches polygons to outline mode and symbols appear as wireframes.
		/// </summary>
		private bool gridMode = false;

		[Browsable(false)]
		public bool GridMode
		{
			get
			{
				return this.gridMode;
			}
			set
			{
				this.gridMode = value;
				this.OnDrawingChange();
			}
		}

		/// <summary>
		/// Drawn last by Draw and used by LockVertex for snapping; MoveDrawPlane steps the plane by
		/// its X, Y or Z spacing.
		/// </summary>
		private CADGrid grid = new CADGrid();

		[Category("Behavior")]
		public CADGrid Grid
		{
			get
			{
				return this.grid;
			}
			set
			{
				this.grid = value;
			}
		}

		/// <summary>
		/// Controls the cross that DrawZeroPoint puts at the origin of the draw plane each frame.
		/// </summary>
		private bool showZeroPoint = true;

		[Category("Layout")]
		public bool ShowZeroPoint
		{
			get
			{
				return this.showZeroPoint;
			}
			set
			{
				this.showZeroPoint = value;
				this.OnDrawingChange();
			}
		}

		/// <summary>
		/// Controls the axis indicator that DrawWorld puts in the lower left corner.
		/// </summary>
		private bool showWorld = true;

		[Category("Layout")]
		public bool ShowWorld
		{
			get
			{
				return this.showWorld;
			}
			set
			{
				this.showWorld = value;
				this.OnDrawingChange();
			}
		}

		/// <summary>
		/// Bounds of the drawable space. ScreenToWorld rejects points outside it, DrawMousePos
		/// spans its lines and plane across it, and SetPerspective uses its Z values as near and
		/// far planes. Point1 is taken as the lower corner on every axis.
		/// </summary>
		private Range range = new Range( new Vertex(-100, -100, -100), new Vertex(100, 100, 100) );

		[Category("Behavior")]
		public Range Range
		{
			get
			{
				return this.range;
			}
			set
			{
				this.range = value;
			}
		}

		/// <summary>
		/// Chooses glFrustum (projection_3D) or glOrtho in SetPerspective, and which rotation
		/// CreateWorld and DrawWorld apply.
		/// </summary>
		private DrawingMode mode = DrawingMode.ortho_3D;

		[Category("Behavior")]
		public DrawingMode Mode
		{
			get
			{
				return this.mode;
			}
			set
			{
				if (this.mode != value)
				{
					this.mode = value;
					// Vertical and horizontal modes fix the plane to Z or Y at offset 0. The
					// fields are written directly because the DrawPlane and DrawPlaneOrientation
					// setters refuse changes outside the 3D modes. The world list is dropped
					// because its grid square depends on the plane, and the projection is reloaded
					// because the mode picks frustum or ortho.
					switch (this.mode)
					{
						case DrawingMode.vertical:
							this.drawPlaneOrientation = 0;
							this.drawPlane = DrawingPlane.Z;
							break;
						case DrawingMode.horizontal:
							this.drawPlaneOrientation = 0;
							this.drawPlane = DrawingPlane.Y;
							break;
					}
					this.dlWorld.DestroyList();
					this.ReInitContext();
					this.OnDrawingChange();
				}
			}
		}

		/// <summary>
		/// Read by LockVertex: when true, points snap to the grid first.
		/// </summary>
		private bool gridLock = true;

		[Category("Behavior")]
		public bool GridLock
		{
			get
			{
				return this.gridLock;
			}
			set
			{
				this.gridLock = value;
				this.OnDrawingChange();
			}
		}

		/// <summary>
		/// Read by LockVertex: when true, a nearer connection point of the symbols replaces the
		/// snapped point.
		/// </summary>
		private bool objectLock = true;

		[Category("Behavior")]
		public bool ObjectLock
		{
			get
			{
				return this.objectLock;
			}
			set
			{
				this.objectLock = value;
				this.OnDrawingChange();
			}
		}

		/// <summary>
		/// Read at the start of every Draw to switch GL_LIGHTING on or off.
		/// </summary>
		private bool lighting = true;

		[Category("Behavior")]
		public bool Lighting
		{
			get
			{
				return this.lighting;
			}
			set
			{
				this.lighting = value;
				this.OnDrawingChange();
			}
		}

		/// <summary>
		/// Axis the draw plane is perpendicular to; DrawZeroPoint, DrawMousePos, ScreenToWorld,
		/// Paste and the plane methods all work within that plane.
		/// </summary>
		private DrawingPlane drawPlane = DrawingPlane.Z;

		[Browsable(false)]
		public DrawingPlane DrawPlane
		{
			get
			{
				return this.drawPlane;
			}
			set
			{
				// Ignored in the vertical and horizontal modes, where the Mode setter fixes the
				// plane. The world list is dropped because it holds a grid square drawn in this
				// plane.
				if (this.mode == DrawingMode.ortho_3D || this.mode == DrawingMode.projection_3D)
				{
					this.drawPlane = value;
					this.dlWorld.DestroyList();
					this.OnDrawingChange();
				}
			}
		}

		/// <summary>
		/// Compiled geometry of the axis indicator; any change to what it contains must call
		/// DestroyList so that DrawWorld compiles it again.
		/// </summary>
		private DisplayList dlWorld = new DisplayList();

		/// <summary>
		/// Offset of the draw plane along its own axis; with DrawPlane Z and a value of 5, the
		/// plane is z = 5.
		/// </summary>
		private double drawPlaneOrientation = 0;

		[Browsable(false)]
		public double DrawPlaneOrientation
		{
			get
			{
				return this.drawPlaneOrientation;
			}
			set
			{
				// Ignored outside the 3D modes, just like DrawPlane, so SwitchDrawPlane and
				// MoveDrawPlane change nothing there.
				if (this.mode == DrawingMode.ortho_3D || this.mode == DrawingMode.projection_3D)
				{
					this.drawPlaneOrientation = value;
					this.OnDrawingChange();
				}
			}
		}

		/// <summary>
		/// Vertex snap targets for LockVertex, refilled from the symbols after every symbol change
		/// and after loading.
		/// </summary>
		private ArrayList connectionPoints = new ArrayList();

		/// <summary>
		/// Field initializers still run first, and then each key that GetObjectData wrote
		/// overwrites its field, so a key renamed in one method must be renamed in the other. A
		/// stream lacking a key throws SerializationException. Events are hooked later, in
		/// OnDeserialization, once the whole graph exists.
		/// </summary>
		public CADDrawing (System.Runtime.Serialization.SerializationInfo si, System.Runtime.Serialization.StreamingContext sct)
		{
			this.backColor = (Color)si.GetValue("backColor", typeof(Color));
			this.cameraOffset = si.GetDouble("cameraOffset");
			this.drawPlane = (DrawingPlane)si.GetValue("drawPlane", typeof(DrawingPlane));
			this.drawPlaneColor = (Color)si.GetValue("drawPlaneColor", typeof(Color));
			this.drawPlaneOrientation = si.GetDouble("drawPlaneOrientation");
			this.grid = (CADGrid)si.GetValue("grid", typeof(CADGrid));
			this.gridLock = si.GetBoolean("gridLock");
			this.gridMode = si.GetBoolean("gridMode");
			this.items = (SymbolList)si.GetValue("items", typeof(SymbolList));
			this.layers = (CADLayers)si.GetValue("layers", typeof(CADLayers));
			this.lighting = si.GetBoolean("lighting");
			this.mode = (DrawingMode)si.GetValue("mode", typeof(DrawingMode));
			this.mouseCursorColor = (Color)si.GetValue("mouseCursorColor", typeof(Color));
			this.objectLock = si.GetBoolean("objectLock");
			this.range = (Range)si.GetValue("range", typeof(Range));
			this.rotation = (Rotation)si.GetValue("rotation", typeof(Rotation));
			this.scrollPos = (ScrollPos)si.GetValue("scrollPos", typeof(ScrollPos));
			this.selectedColor = (Color)si.GetValue("selectedColor", typeof(Color));
			this.showZeroPoint = si.GetBoolean("showZeroPoint");
			this.showWorld = si.GetBoolean("showWorld");
			this.zeroPointColor = (Color)si.GetValue("zeroPointColor", typeof(Color));
			this.zoomFactor = si.GetInt32("zoomFactor");
		}

		/// <summary>
		/// Stores every persistent field under a fixed key; connectionPoints and dlWorld are left
		/// out and rebuilt after loading.
		/// </summary>
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("backColor", this.backColor);
			info.AddValue("cameraOffset", this.cameraOffset);
			info.AddValue("drawPlane", this.drawPlane);
			info.AddValue("drawPlaneColor", this.drawPlaneColor);
			info.AddValue("drawPlaneOrientation", this.drawPlaneOrientation);
			info.AddValue("grid", this.grid);
			info.AddValue("gridLock", this.gridLock);
			info.AddValue("gridMode", this.gridMode);
			info.AddValue("items", this.items);
			info.AddValue("layers", this.layers);
			info.AddValue("lighting", this.lighting);
			info.AddValue("mode", this.mode);
			info.AddValue("mouseCursorColor", this.mouseCursorColor);
			info.AddValue("objectLock", this.objectLock);
			info.AddValue("range", this.range);
			info.AddValue("rotation", this.rotation);
			info.AddValue("scrollPos", this.scrollPos);
			info.AddValue("selectedColor", this.selectedColor);
			info.AddValue("showZeroPoint", this.showZeroPoint);
			info.AddValue("showWorld", this.showWorld);
			info.AddValue("zeroPointColor", this.zeroPointColor);
			info.AddValue("zoomFactor", this.zoomFactor);
		}

		/// <summary>
		/// Runs after the formatter has finished the whole graph, so items and layers are complete
		/// here. It repeats the wiring of the parameterless constructor, except the default layer,
		/// since the layers come from the stream. Then it rebuilds snap points and the projection
		/// for the current context.
		/// </summary>
		public void OnDeserialization(object sender)
		{
			this.items.ParentDrawing = this;
			this.items.SymbolChange += new System.EventHandler(this.EvSymbolsChange);
			this.items.SelectionChange += new System.EventHandler(this.EvSelectionChange);
			this.layers.LayerChange += new System.EventHandler(this.EvLayerChange);
			this.CreateConnectionPoints();
			this.ReInitContext();
		}

		public event System.EventHandler DrawingChange;

		public event System.EventHandler Invalidate;

		public event System.EventHandler SymbolsChange;

		public event System.EventHandler SelectionChange;

		public event System.EventHandler LayerChange;

		/// <summary>
		/// Asks hosts to repaint without marking the drawing modified.
		/// </summary>
		public virtual void OnInvalidate()
		{
			if (this.Invalidate != null)
			{
				this.Invalidate(this, new System.EventArgs());
			}
		}

		/// <summary>
		/// Writes the field rather than the Modified property, so Invalidate is raised once, after
		/// DrawingChange.
		/// </summary>
		public virtual void OnDrawingChange()
		{
			this.modified = true;
			if (this.DrawingChange != null)
			{
				this.DrawingChange(this, new System.EventArgs());
			}
			this.OnInvalidate();
		}

		/// <summary>
		/// Connection points are rebuilt before SymbolsChange is raised, so handlers and LockVertex
		/// already see the new snap targets.
		/// </summary>
		public void OnSymbolsChange()
		{
			this.CreateConnectionPoints();
			if (this.SymbolsChange != null)
			{
				this.SymbolsChange(this, new System.EventArgs());
			}
			this.OnDrawingChange();
		}

		/// <summary>
		/// A selection change is not an edit: DrawingChange is not raised and Modified keeps its
		/// value.
		/// </summary>
		public void OnSelectionChange()
		{
			if (this.SelectionChange != null)
			{
				this.SelectionChange(this, new System.EventArgs());
			}
			this.OnInvalidate();
		}

		/// <summary>
		/// The selection is cleared before LayerChange is raised, so handlers see an empty
		/// selection.
		/// </summary>
		public void OnLayerChange()
		{
			this.items.ClearSelection();
			if (this.LayerChange != null)
			{
				this.LayerChange(this, new System.EventArgs());
			}
			this.OnInvalidate();
		}

		private void EvSymbolsChange(object sender, System.EventArgs e)
		{
			// A change from a single BaseSymbol whose layer exists drops only that layer's
			// compiled list. Any other sender, or an unknown LayerID, drops all of them; the next
			// Draw recompiles what was dropped.
			if (sender is BaseSymbol && this.layers[((BaseSymbol)sender).LayerID] != null)
			{
				this.layers[((BaseSymbol)sender).LayerID].DisplayList.DestroyList();
			}
			else
			{
				this.layers.DestroyLists();
			}
			this.OnSymbolsChange();
		}

		private void EvSelectionChange(object sender, System.EventArgs e)
		{
			this.OnSelectionChange();
			this.OnInvalidate();
		}

		private void EvLayerChange(object sender, System.EventArgs e)
		{
			this.OnLayerChange();
		}

		/// <summary>
		/// Wires the symbol list and creates layer "0", so a new drawing starts with one layer.
		/// </summary>
		public CADDrawing ()
		{
			this.items.ParentDrawing = this;
			this.items.SymbolChange += new System.EventHandler(this.EvSymbolsChange);
			this.items.SelectionChange += new System.EventHandler(this.EvSelectionChange);
			this.layers.LayerChange += new System.EventHandler(this.EvLayerChange);
			this.layers.Add(new CADLayer("0"));
		}

		/// <summary>
		/// Empties the list and lets the symbols fill it, passing a new Matrix as the starting
		/// transform.
		/// </summary>
		private void CreateConnectionPoints()
		{
			this.connectionPoints.Clear();
			this.Items.GetConnectionPoints(this.connectionPoints, new Matrix());
		}

		/// <summary>
		/// Starts every frame by clearing colour and depth and building the modelview. OpenGL
		/// applies the last call first, so a vertex is moved by -scrollPos, scaled, rotated for the
		/// mode and then offset by cameraOffset. Example: zoom 200 and scroll X of 3 put world x =
		/// 4 at 2 units right of centre before rotation.
		/// </summary>
		private void CreateWorld()
		{
			this.backColor.ApplyToBackground();
			OpenGL.glClear(OpenGL.GL_COLOR_BUFFER_BIT | OpenGL.GL_DEPTH_BUFFER_BIT);
			OpenGL.glMatrixMode(OpenGL.GL_MODELVIEW);
			OpenGL.glLoadIdentity();
			OpenGL.glTranslated(0, 0, this.cameraOffset);
			double scale = this.zoomFactor / 100.0;
			// The indicator is drawn before the mode rotation and scaling, so zooming and
			// scrolling leave its size and place unchanged.
			if (this.showWorld)
			{
				this.DrawWorld();
			}
			// Horizontal mode tips the scene 90 degrees about X; vertical mode adds no rotation.
			switch (this.Mode)
			{
				case DrawingMode.horizontal:
					{
						OpenGL.glRotated(90.0, 1, 0, 0);
						break;
					}
				case DrawingMode.projection_3D:
				case DrawingMode.ortho_3D:
					{
						this.rotation.Apply();
						break;
					}
			}
			OpenGL.glScaled(scale, scale, scale);
			OpenGL.glTranslated(-this.scrollPos.X, -this.scrollPos.Y, -this.scrollPos.Z);
		}

		/// <summary>
		/// With WithNames true (picking from GLHit), symbols draw directly so the names that Hit
		/// maps to Items indexes are produced. Otherwise each enabled layer replays its cached
		/// list, or records it while drawing. Selection is drawn outside the lists every frame,
		/// which is why selection events drop no list. dr goes to the symbols unchanged.
		/// </summary>
		public void Draw(bool WithNames, CADDrawing dr)
		{
			if (!this.lighting)
			{
				OpenGL.glDisable(OpenGL.GL_LIGHTING);
			}
			else
			{
				OpenGL.glEnable(OpenGL.GL_LIGHTING);
			}
			OpenGL.glLineWidth(1f);
			this.CreateWorld();
			if (this.showZeroPoint)
			{
				this.DrawZeroPoint();
			}
			// The push and pop keep anything the symbols leave on the modelview stack away from
			// the grid, which is drawn with the CreateWorld transform.
			OpenGL.glPushMatrix();
			if (this.gridMode)
			{
				OpenGL.glPolygonMode(OpenGL.GL_FRONT_AND_BACK, OpenGL.GL_LINE);
			}
			else
			{
				OpenGL.glPolygonMode(OpenGL.GL_FRONT_AND_BACK, OpenGL.GL_FILL);
			}
			foreach (CADLayer layer in this.layers)
			{
				if (layer.Enabled)
				{
					if (WithNames)
					{
						this.Items.Draw(WithNames, dr, layer);
					}
					else
					{
						if (layer.DisplayList.IsValid())
						{
							layer.DisplayList.Call();
						}
						else
						{
							layer.DisplayList.CreateList();
							// CompileAndExecute draws while recording, so the first frame after a
							// change needs no second pass.
							layer.DisplayList.CompileAndExecute();
							this.Items.Draw(WithNames, dr, layer);
							layer.DisplayList.EndCompile();
						}
					}
					// Reset before each layer's selection so its line width does not depend on
					// what the symbols set.
					OpenGL.glLineWidth(1f);
					this.Items.DrawSelection(WithNames, dr, layer);
				}
			}
			OpenGL.glPopMatrix();
			this.grid.Draw(this);
		}

		private void DrawZeroPoint()
		{
			// The size is divided by the zoom scale so the marker keeps its screen size. Zoom 100
			// gives arms of 0.2 and a square of half-width 0.05; zoom 200 gives 0.1 and 0.025.
			double size = 0.2 / (this.zoomFactor / 100.0);
			this.zeroPointColor.Apply();
			OpenGL.glBegin(OpenGL.GL_LINES);
			// Both lines lie in the draw plane at its offset, one along each of the other two
			// axes.
			switch (this.drawPlane)
			{
				case DrawingPlane.X:
					OpenGL.glVertex3d(this.drawPlaneOrientation, -size, 0);
					OpenGL.glVertex3d(this.drawPlaneOrientation, size, 0);
					OpenGL.glVertex3d(this.drawPlaneOrientation, 0, -size);
					OpenGL.glVertex3d(this.drawPlaneOrientation, 0, size);
					break;
				case DrawingPlane.Y:
					OpenGL.glVertex3d(-size, this.drawPlaneOrientation, 0);
					OpenGL.glVertex3d( size, this.drawPlaneOrientation, 0);
					OpenGL.glVertex3d(0, this.drawPlaneOrientation, -size);
					OpenGL.glVertex3d(0, this.drawPlaneOrientation,  size);
					break;
				case DrawingPlane.Z:
					OpenGL.glVertex3d(-size,   0, this.drawPlaneOrientation);
					OpenGL.glVertex3d( size,   0, this.drawPlaneOrientation);
					OpenGL.glVertex3d(   0, -size, this.drawPlaneOrientation);
					OpenGL.glVertex3d(   0,  size, this.drawPlaneOrientation);
					break;
			}
			OpenGL.glEnd();

			OpenGL.glBegin(OpenGL.GL_LINE_LOOP);
			size /= 4.0;
			switch (this.drawPlane)
			{
				case DrawingPlane.X:
					OpenGL.glVertex3d(this.drawPlaneOrientation, size, size);
					OpenGL.glVertex3d(this.drawPlaneOrientation, -size, size);
					OpenGL.glVertex3d(this.drawPlaneOrientation, -size, -size);
					OpenGL.glVertex3d(this.drawPlaneOrientation, size, -size);
					break;
				case DrawingPlane.Y:
					OpenGL.glVertex3d(size, this.drawPlaneOrientation, size);
					OpenGL.glVertex3d(-size, this.drawPlaneOrientation, size);
					OpenGL.glVertex3d(-size, this.drawPlaneOrientation, -size);
					OpenGL.glVertex3d(size, this.drawPlaneOrientation, -size);
					break;
				case DrawingPlane.Z:
					OpenGL.glVertex3d(size, size, this.drawPlaneOrientation);
					OpenGL.glVertex3d(-size, size, this.drawPlaneOrientation);
					OpenGL.glVertex3d(-size, -size, this.drawPlaneOrientation);
					OpenGL.glVertex3d(size, -size, this.drawPlaneOrientation);
					break;
			}
			OpenGL.glEnd();
		}

		/// <summary>
		/// Draws the axis indicator: a yellow sphere, three grey 0.5-unit rods, a blue cone on X, a
		/// green one on Y, a red one on Z, and a grid square in the draw plane. The geometry is
		/// compiled once into dlWorld. Placement and mode rotation stay outside the list, so only a
		/// plane change has to rebuild it.
		/// </summary>
		private void DrawWorld()
		{
			int[] vp = new int[4];
			GL.glGetIntegerv(OpenGL.GL_VIEWPORT, vp);

			// Places the indicator 0.7 units in from the lower left corner, in the
			// 100-pixels-per-unit scale of SetPerspective. Example: an 800 by 600 viewport spans
			// -4..4 and -3..3, which gives x = -3.3 and y = -2.3.
			double x = -(vp[2] - vp[0])/100.0/2.0 + 0.5 + 0.2;
			double y = -(vp[3] - vp[1])/100.0/2.0 + 0.5 + 0.2;

			OpenGL.glPushMatrix();
			// The +20 cancels the default cameraOffset of -20 that CreateWorld applied.
			OpenGL.glTranslated(x, y, 20.0);
			switch (this.Mode)
			{
				case DrawingMode.horizontal:
				{
					OpenGL.glRotated(90.0, 1, 0, 0);
					break;
				}
				case DrawingMode.projection_3D:
				case DrawingMode.ortho_3D:
				{
					this.rotation.Apply();
					break;
				}
			}
			if (this.dlWorld.IsValid())
			{
				this.dlWorld.Call();
			}
			else
			{
				this.dlWorld.CreateList();
				this.dlWorld.CompileAndExecute();
				// The rods run from 0 to 0.5, so a shift of -0.25 on each axis centres the figure
				// on the placement point.
				OpenGL.glTranslated(-0.25, -0.25, -0.25);
				GLUquadric quadric = GLU.gluNewQuadric();
				GLU.gluQuadricNormals(quadric, GLU.GLU_SMOOTH);

				OpenGL.glColor3d(1, 1, 0);
				// gluCylinder builds along +Z; the two rotations below turn the second rod onto X
				// and the third onto Y.
				GLU.gluSphere(quadric, 0.04, 18, 9);
				OpenGL.glPushMatrix();
				OpenGL.glColor3d(0.5, 0.5, 0.5);
				GLU.gluCylinder(quadric, 0.02, 0.02, 0.5, 18, 3);
				OpenGL.glRotated(90, 0, 1, 0);
				GLU.gluCylinder(quadric, 0.02, 0.02, 0.5, 18, 3);
				OpenGL.glRotated(270, 1, 0, 0);
				GLU.gluCylinder(quadric, 0.02, 0.02, 0.5, 18, 3);
				OpenGL.glPopMatrix();
				OpenGL.glColor3d(1, 0, 0);
				OpenGL.glPushMatrix();
				OpenGL.glTranslated(0, 0, 0.5);
				// A cylinder with top radius 0 is a cone; the disk closes its base.
				GLU.gluCylinder(quadric, 0.04, 0, 0.1, 18, 3);
				GLU.gluDisk(quadric, 0, 0.04, 18, 1);
				OpenGL.glPopMatrix();
				OpenGL.glColor3d(0, 1, 0);
				OpenGL.glPushMatrix();
				OpenGL.glTranslated(0, 0.5, 0);
				OpenGL.glRotated(270, 1, 0, 0);
				GLU.gluCylinder(quadric, 0.04, 0, 0.1, 18, 3);
				GLU.gluDisk(quadric, 0, 0.04, 18, 1);
				OpenGL.glPopMatrix();
				OpenGL.glColor3d(0, 0, 1);
				OpenGL.glPushMatrix();
				OpenGL.glTranslated(0.5, 0, 0);
				OpenGL.glRotated(90, 0, 1, 0);
				GLU.gluCylinder(quadric, 0.04, 0, 0.1, 18, 3);
				GLU.gluDisk(quadric, 0, 0.04, 18, 1);
				OpenGL.glPopMatrix();
				// The quadric can be freed before EndCompile because the list keeps the generated
				// geometry, not the quadric.
				GLU.gluDeleteQuadric(quadric);
				OpenGL.glPushMatrix();
				// The square is built in the XY plane and turned to match the draw plane; Z needs
				// no turn.
				switch (this.drawPlane)
				{
					case DrawingPlane.X:
						OpenGL.glRotated(270, 0, 1, 0);
						break;
					case DrawingPlane.Y:
						OpenGL.glRotated(90, 1, 0, 0);
						break;
				}
				OpenGL.glColor3d(0.3, 0.3, 0.3);
				OpenGL.glBegin(OpenGL.GL_LINES);
				// Grid lines at steps of 0.1 from 0 to 0.5, first in one direction and then in the
				// other.
				for (double i = 0; i <= 0.5; i += 0.1)
				{
					OpenGL.glVertex3d(i, 0, 0);
					OpenGL.glVertex3d(i, 0.5, 0);
				}
				for (double i = 0; i <= 0.5; i += 0.1)
				{
					OpenGL.glVertex3d(0, i, 0);
					OpenGL.glVertex3d(0.5, i, 0);
				}
				OpenGL.glEnd();
				OpenGL.glPopMatrix();

				this.dlWorld.EndCompile();
			}
			OpenGL.glPopMatrix();
		}

		/// <summary>
		/// Draws lines through V across Range along both axes that lie in the draw plane, then
		/// fills the draw plane inside Range with drawPlaneColor. Lighting and depth testing are
		/// off for the lines, so symbols never hide them. glPopAttrib restores both before the
		/// plane is drawn, so the plane is depth-tested.
		/// </summary>
		public void DrawMousePos(Position V)
		{
			OpenGL.glPushAttrib(OpenGL.GL_ALL_ATTRIB_BITS);
			OpenGL.glDisable(OpenGL.GL_LIGHTING);
			OpenGL.glDisable(OpenGL.GL_DEPTH_TEST);
			this.mouseCursorColor.Apply();
			OpenGL.glBegin(OpenGL.GL_LINES);
			if (this.drawPlane != DrawingPlane.Z)
			{
				OpenGL.glVertex3d(V.X, V.Y, this.range.Point1.Z);
				OpenGL.glVertex3d(V.X, V.Y, this.range.Point2.Z);
			}
			if (this.drawPlane != DrawingPlane.Y)
			{
				OpenGL.glVertex3d(V.X, this.range.Point1.Y, V.Z);
				OpenGL.glVertex3d(V.X, this.range.Point2.Y, V.Z);
			}
			if (this.drawPlane != DrawingPlane.X)
			{
				OpenGL.glVertex3d(this.range.Point1.X, V.Y, V.Z);
				OpenGL.glVertex3d(this.range.Point2.X, V.Y, V.Z);
			}
			OpenGL.glEnd();
			OpenGL.glPopAttrib();
			this.drawPlaneColor.Apply();
			OpenGL.glBegin(OpenGL.GL_POLYGON);
			switch (this.drawPlane)
			{
				case DrawingPlane.X:
					OpenGL.glVertex3d(this.drawPlaneOrientation, this.range.Point1.Y, this.range.Point1.Z);
					OpenGL.glVertex3d(this.drawPlaneOrientation, this.range.Point2.Y, this.range.Point1.Z);
					OpenGL.glVertex3d(this.drawPlaneOrientation, this.range.Point2.Y, this.range.Point2.Z);
					OpenGL.glVertex3d(this.drawPlaneOrientation, this.range.Point1.Y, this.range.Point2.Z);
					break;
				case DrawingPlane.Y:
					OpenGL.glVertex3d(this.range.Point1.X, this.drawPlaneOrientation, this.range.Point1.Z);
					OpenGL.glVertex3d(this.range.Point2.X, this.drawPlaneOrientation, this.range.Point1.Z);
					OpenGL.glVertex3d(this.range.Point2.X, this.drawPlaneOrientation, this.range.Point2.Z);
					OpenGL.glVertex3d(this.range.Point1.X, this.drawPlaneOrientation, this.range.Point2.Z);
					break;
				case DrawingPlane.Z:
					OpenGL.glVertex3d(this.range.Point1.X, this.range.Point1.Y, this.drawPlaneOrientation);
					OpenGL.glVertex3d(this.range.Point2.X, this.range.Point1.Y, this.drawPlaneOrientation);
					OpenGL.glVertex3d(this.range.Point2.X, this.range.Point2.Y, this.drawPlaneOrientation);
					OpenGL.glVertex3d(this.range.Point1.X, this.range.Point2.Y, this.drawPlaneOrientation);
					break;
			}
			OpenGL.glEnd();
		}

		/// <summary>
		/// Reloads the projection for the current viewport, mode and Range, and resets the
		/// modelview. OpenGL keeps the projection between frames, so this is needed after any of
		/// those change.
		/// </summary>
		public void ReInitContext()
		{
			OpenGL.glMatrixMode(OpenGL.GL_PROJECTION);
			OpenGL.glLoadIdentity();
			this.SetPerspective();
			OpenGL.glMatrixMode(OpenGL.GL_MODELVIEW);
			OpenGL.glLoadIdentity();
		}

		/// <summary>
		/// Multiplies onto the current projection, which lets GLHit put a pick matrix in front of
		/// it. A viewport with zero width or height leaves the projection unchanged. One world unit
		/// spans 100 pixels: an 800 by 600 viewport gives -4..4 by -3..3.
		/// </summary>
		private void SetPerspective()
		{
			int[] vp = new int[4];
			GL.glGetIntegerv(OpenGL.GL_VIEWPORT, vp);
			int width = vp[2] - vp[0];
			int height = vp[3] - vp[1];
			if (width == 0 || height == 0)
			{
				return;
			}
			double wH = width / 100.0;
			double wV = height / 100.0;
			switch (this.Mode)
			{
				case DrawingMode.projection_3D:
					// The near plane sits at 1 and its extent is divided by 20, so at distance 20,
					// the default camera offset, the view matches the orthographic one. With 800
					// pixels, -0.2..0.2 at the near plane becomes -4..4 at depth 20.
					OpenGL.glFrustum(-wH / 2.0/20.0, wH / 2.0/20.0, -wV / 2.0/20.0, wV / 2.0/20.0, 1, 1000);
					// OpenGL clamps glDepthRange values to 0..1, so the default Range of -100..100
					// yields the full depth range.
					OpenGL.glDepthRange(this.range.Point1.Z, this.range.Point2.Z);
					break;
				case DrawingMode.ortho_3D:
					// Near and far come from Range Z, so with the default Range, geometry beyond
					// 100 units in front of or behind the eye is clipped.
					OpenGL.glOrtho(-wH / 2.0, wH / 2.0, -wV / 2.0, wV / 2.0, this.range.Point1.Z, this.range.Point2.Z);
					OpenGL.glDepthRange(this.range.Point1.Z, this.range.Point2.Z);
					break;
				case DrawingMode.vertical:
					OpenGL.glOrtho(-wH / 2.0, wH / 2.0, -wV / 2.0, wV / 2.0, this.range.Point1.Z, this.range.Point2.Z);
					OpenGL.glDepthRange(this.range.Point1.Z, this.range.Point2.Z);
					break;
				case DrawingMode.horizontal:
					OpenGL.glOrtho(-wH / 2.0, wH / 2.0, -wV / 2.0, wV / 2.0, this.range.Point1.Z, this.range.Point2.Z);
					OpenGL.glDepthRange(this.range.Point1.Z, this.range.Point2.Z);
					break;
			}
		}

		/// <summary>
		/// Returns the named hit nearest the viewer, or null, and can also update the selection.
		/// Without multiselect, a click on an already selected symbol keeps the selection;
		/// otherwise all hits or the nearest one replace it. With multiselect, all hits are added
		/// or the nearest is toggled. SelectionChange fires whenever changeSelection is true.
		/// </summary>
		public ISymbol Hit(int x, int y, bool multiselect, bool changeSelection, int Xsensitive, int Ysensitive, bool SelectAllHits)
		{
			SymbolHit[] hits = this.GLHit(x, y, Xsensitive, Ysensitive);
			ISymbol symbol = null;
			// Hit depths from GLHit lie in about 0..2, so 1000 admits the first named hit.
			double nearestZ = 1000.0;
			for (int i = 0; i < hits.Length; i++)
			{
				if (hits[i].Z1 < nearestZ && hits[i].Names.Length != 0)
				{
					nearestZ = hits[i].Z1;
					if (hits[i].Names.Length != 0)
					{
						// The first name on a hit's stack is the symbol's index in Items.
						symbol = (ISymbol)this.Items[(int)hits[i].Names[0]];
					}
				}
			}
			if (changeSelection)
			{
				if (!multiselect)
				{
					if (symbol == null || !symbol.Selected)
					{
						this.Items.ClearSelection();
						if (SelectAllHits)
						{
							for (int j = 0; j < hits.Length; j++)
							{
								if (hits[j].Names.Length != 0)
								{
									((ISymbol)this.Items[(int)hits[j].Names[0]]).Selected = true;
								}
							}
						}
						else
						{
							if (symbol != null)
							{
								symbol.Selected = true;
							}
						}
					}
				}
				else
				{
					if (SelectAllHits)
					{
						for (int j = 0; j < hits.Length; j++)
						{
							if (hits[j].Names.Length != 0)
							{
								((ISymbol)this.Items[(int)hits[j].Names[0]]).Selected = true;
							}
						}
					}
					else
					{
						if (symbol != null)
						{
							symbol.Selected = !symbol.Selected;
						}
					}
				}
				this.OnSelectionChange();
			}
			return symbol;
		}

		/// <summary>
		/// Redraws the scene in GL_SELECT through a pick box of Xsensitive by Ysensitive pixels
		/// around (x, y), then parses the buffer into hit records. The projection is pushed and
		/// popped around the pick, so the normal projection is kept.
		/// </summary>
		private SymbolHit[] GLHit(int x, int y, int Xsensitive, int Ysensitive)
		{
			// Room for 65536 values, shared by all hit records of one pick.
			uint[] buffer = new uint[65536];
			int[] vp = new int[4];
			GL.glGetIntegerv(OpenGL.GL_VIEWPORT, vp);
			GL.glSelectBuffer(buffer.Length, buffer);
			OpenGL.glRenderMode(OpenGL.GL_SELECT);
			OpenGL.glInitNames();
			OpenGL.glMatrixMode(OpenGL.GL_PROJECTION);
			OpenGL.glPushMatrix();
			OpenGL.glLoadIdentity();
			// y is flipped because window rows count down from the top while OpenGL counts up.
			GL.gluPickMatrix(x, vp[3] - y, Xsensitive, Ysensitive, vp);
			// The pick matrix is loaded first and SetPerspective multiplies onto it, narrowing the
			// normal view to the pick box.
			this.SetPerspective();
			this.Draw(true, this);
			OpenGL.glMatrixMode(OpenGL.GL_PROJECTION);
			OpenGL.glPopMatrix();
			OpenGL.glFlush();
			// Returning to GL_RENDER yields the number of hit records written.
			int hitCount = OpenGL.glRenderMode(OpenGL.GL_RENDER);
			SymbolHit[] hits = new SymbolHit[hitCount];
			int index = -1;
			// Each record holds a name count, the minimum depth, the maximum depth and then the
			// names. Depths are unsigned 32-bit values divided by int.MaxValue, so they run from 0
			// to about 2. Example: the record 1, 0x80000000, 0x90000000, 5 gives Z1 of about 1.0
			// and Names {5}.
			for (int i = 0; i < hitCount; i++)
			{
				SymbolHit symbolHit = new SymbolHit();
				index++;
				uint nameCount = buffer[index];
				index++;
				symbolHit.Z1 = buffer[index] / 2147483647.0;
				index++;
				symbolHit.Z2 = buffer[index] / 2147483647.0;
				uint[] names = new uint[nameCount];
				for (int j = 0; j < nameCount; j++)
				{
					index++;
					names[j] = buffer[index];
				}
				symbolHit.Names = names;
				hits[i] = symbolHit;
			}
			return hits;
		}

		/// <summary>
		/// One-time setup for a new context: depth testing, alpha blending, a single light, and
		/// colour tracking, so the glColor calls of the symbols set both ambient and diffuse
		/// material.
		/// </summary>
		public void InitContext()
		{
			OpenGL.glShadeModel(OpenGL.GL_SMOOTH);
			OpenGL.glClearDepth(1.0);
			OpenGL.glEnable(OpenGL.GL_DEPTH_TEST);
			OpenGL.glDepthFunc(OpenGL.GL_LEQUAL);
			OpenGL.glHint(OpenGL.GL_PERSPECTIVE_CORRECTION_HINT, OpenGL.GL_NICEST);
			OpenGL.glEnable(OpenGL.GL_BLEND);
			OpenGL.glBlendFunc(OpenGL.GL_SRC_ALPHA, OpenGL.GL_ONE_MINUS_SRC_ALPHA);
			OpenGL.glPolygonMode(OpenGL.GL_FRONT_AND_BACK, OpenGL.GL_FILL);
			// Needed because CreateWorld scales the modelview by the zoom, which would otherwise
			// change normal lengths and so the lighting.
			OpenGL.glEnable(OpenGL.GL_NORMALIZE);
			float[] ambient = new float[]
			{
				0.5f,
				0.5f,
				0.5f,
				1f
			};
			float[] diffuse = new float[]
			{
				1f,
				1f,
				1f,
				1f
			};
			float[] specular = new float[]
			{
				0.2f,
				0.3f,
				0.8f,
				1f
			};
			// A fourth value of 1 makes LIGHT0 a point light at (10, 10, 10) rather than a
			// direction.
			float[] position = new float[]
			{
				10f,
				10f,
				10f,
				1f
			};
			GL.glLightfv(OpenGL.GL_LIGHT0, OpenGL.GL_AMBIENT, ambient);
			GL.glLightfv(OpenGL.GL_LIGHT0, OpenGL.GL_DIFFUSE, diffuse);
			GL.glLightfv(OpenGL.GL_LIGHT0, OpenGL.GL_SPECULAR, specular);
			GL.glLightfv(OpenGL.GL_LIGHT0, OpenGL.GL_POSITION, position);
			OpenGL.glEnable(OpenGL.GL_LIGHT0);
			OpenGL.glEnable(OpenGL.GL_COLOR_MATERIAL);
			OpenGL.glColorMaterial(OpenGL.GL_FRONT_AND_BACK, OpenGL.GL_AMBIENT_AND_DIFFUSE);
		}

		/// <summary>
		/// Unprojects the pixel at two depths to get a ray, using the matrices the last Draw left.
		/// z is in Range units: the window depth is 0.5 + z / (Point2.Z - Point1.Z), so with the
		/// default Range z = 0 maps to 0.5 and z + 10 to 0.55. Returns null when the final point
		/// lies outside Range.
		/// </summary>
		public Position ScreenToWorld(int x, int y, double z, bool lockVertex, bool lockToPlane)
		{
			int[] viewport = new int[4];
			double[] modelview = new double[16];
			double[] projection = new double[16];
			GL.glGetIntegerv(OpenGL.GL_VIEWPORT, viewport);
			GL.glGetDoublev(OpenGL.GL_MODELVIEW_MATRIX, modelview);
			GL.glGetDoublev(OpenGL.GL_PROJECTION_MATRIX, projection);
			// The extra -1 turns a top-down row into OpenGL's bottom-up index: row 0 of a
			// 600-pixel viewport becomes 599.
			int winY = viewport[3] - y - 1;
			double depthScale = 1.0 / (this.range.Point2.Z - this.range.Point1.Z);
			double worldX;
			double worldY;
			double worldZ;
			GL.gluUnProject(x, winY, 0.5 + z * depthScale, modelview, projection, viewport, out worldX, out worldY, out worldZ);
			Position position = new Position(worldX, worldY, worldZ);
			GL.gluUnProject(x, winY, 0.5 + (z + 10.0) * depthScale, modelview, projection, viewport, out worldX, out worldY, out worldZ);
			Position deeperPosition = new Position(worldX, worldY, worldZ);
			// Intersects the ray with the draw plane; factor is how many ray steps lie between the
			// first point and the plane. Example: plane Z at 0, first point z = 3 and deeper point
			// z = 1 give dz = 2, factor 1.5 and a result at z = 0.
			if (lockToPlane)
			{
				double dz = position.Z - deeperPosition.Z;
				double dy = position.Y - deeperPosition.Y;
				double dx = position.X - deeperPosition.X;
				double factor = 0.0;
				bool crossesPlane = true;
				switch (this.drawPlane)
				{
					case DrawingPlane.X:
						if (dx != 0.0)
						{
							factor = (position.X - this.DrawPlaneOrientation)/dx;
						}
						else
						{
							crossesPlane = false;
						}
						break;
					case DrawingPlane.Y:
						if (dy != 0.0)
						{
							factor = (position.Y - this.DrawPlaneOrientation) / dy;
						}
						else
						{
							crossesPlane = false;
						}
						break;
					case DrawingPlane.Z:
						if (dz != 0.0)
						{
							factor = (position.Z - this.DrawPlaneOrientation) / dz;
						}
						else
						{
							crossesPlane = false;
						}
						break;
				}
				// A ray parallel to the plane never meets it, and the origin is used instead.
				if (crossesPlane)
				{
					position = new Position(position.X - dx*factor, position.Y - dy*factor, position.Z - dz*factor);
				}
				else
				{
					position = new Position(0, 0, 0);
				}
			}
			// Snapping comes after the plane intersection, so a connection point off the plane can
			// move the result off the plane.
			if (lockVertex)
			{
				position = new Position(this.LockVertex(position));
			}
			if (!this.IsValidVertex(position))
			{
				return null;
			}
			return position;
		}

		/// <summary>
		/// Bounds are inclusive and assume Point1 holds the minimum on each axis.
		/// </summary>
		public bool IsValidVertex(Position V)
		{
			return V.X >= this.range.Point1.X && V.X <= this.range.Point2.X && V.Y >= this.range.Point1.Y && V.Y <= this.range.Point2.Y && V.Z >= this.range.Point1.Z && V.Z <= this.range.Point2.Z;
		}

		/// <summary>
		/// With both locks on, a connection point wins only if it is closer to V than the grid
		/// point. Example: V at x = 1.04 snaps to a grid point at 1.00 (0.04 away), but a
		/// connection point at 1.03 (0.01 away) replaces it. A connection point is returned as the
		/// instance stored in connectionPoints, so callers must not change it.
		/// </summary>
		public Vertex LockVertex(Vertex V)
		{
			Vertex vertex;
			if (this.gridLock)
			{
				vertex = this.grid.LockVertex(V);
			}
			else
			{
				vertex = new Vertex(V);
			}
			if (this.objectLock)
			{
				double distance = V.distance(vertex);
				foreach (Vertex point in this.connectionPoints)
				{
					double pointDistance = V.distance(point);
					if (pointDistance < distance)
					{
						vertex = point;
						distance = pointDistance;
					}
				}
			}
			return vertex;
		}

		public void SaveToFile(string FileName)
		{
			// FileMode.Create overwrites any existing file.
			using (FileStream fileStream = new FileStream(FileName, FileMode.Create, FileAccess.Write, FileShare.None))
			{
				this.SaveToStream(fileStream);
			}
		}

		/// <summary>
		/// Serializes through GetObjectData, so every symbol, layer and view setting goes into the
		/// stream.
		/// </summary>
		public void SaveToStream(Stream S)
		{
			BinaryFormatter binaryFormatter = new BinaryFormatter();
			binaryFormatter.Serialize(S, this);
		}

		public static CADDrawing LoadFromFile(string FileName)
		{
			using (FileStream fileStream = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				return CADDrawing.LoadFromStream(fileStream);
			}
		}

		/// <summary>
		/// DrawingBinder refuses any type outside its allowed set. OnDeserialization then wires
		/// events and rebuilds the projection for whatever GL context is current.
		/// </summary>
		public static CADDrawing LoadFromStream(Stream S)
		{
			BinaryFormatter binaryFormatter = new BinaryFormatter();
			binaryFormatter.Binder = new DrawingBinder();
			return (CADDrawing)binaryFormatter.Deserialize(S);
		}

		public void SaveItemsToFile(string FileName)
		{
			using (FileStream fileStream = new FileStream(FileName, FileMode.Create, FileAccess.Write, FileShare.None))
			{
				this.SaveItemsToStream(fileStream);
			}
		}

		/// <summary>
		/// Writes only the symbol list, the form that LoadItemsFromStream and InsertFromStream
		/// read.
		/// </summary>
		public void SaveItemsToStream(Stream S)
		{
			BinaryFormatter binaryFormatter = new BinaryFormatter();
			binaryFormatter.Serialize(S, this.Items);
		}

		public void LoadItemsFromFile(string FileName)
		{
			using (FileStream fileStream = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				this.LoadItemsFromStream(fileStream);
			}
		}

		/// <summary>
		/// Replaces all symbols with the stream's list and moves each one onto the active layer. It
		/// then drops every compiled layer list and raises the symbol change, so snap points and
		/// hosts update.
		/// </summary>
		public void LoadItemsFromStream(Stream S)
		{
			BinaryFormatter binaryFormatter = new BinaryFormatter();
			binaryFormatter.Binder = new DrawingBinder();
			this.items = (SymbolList)binaryFormatter.Deserialize(S);
			this.items.ParentDrawing = this;
			this.items.SymbolChange += new System.EventHandler(this.EvSymbolsChange);
			this.items.SelectionChange += new System.EventHandler(this.EvSelectionChange);
			foreach (ISymbol symbol in this.items)
			{
				symbol.LayerID = this.layers.ActiveLayer.Id;
			}
			this.layers.DestroyLists();
			this.OnSymbolsChange();
		}

		/// <summary>
		/// Returns null for a missing file. Otherwise the items become one Symbol named after the
		/// file without its extension, so part.sym gives part. The symbol is not added to any
		/// drawing.
		/// </summary>
		public static ISymbol InsertFromFile(string FileName)
		{
			FileInfo fileInfo = new FileInfo(FileName);
			if (fileInfo.Exists)
			{
				ISymbol result;
				using (FileStream fileStream = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					result = CADDrawing.InsertFromStream(fileStream);
				}
				result.Name = fileInfo.Name.Substring(0, fileInfo.Name.Length - fileInfo.Extension.Length);
				return result;
			}
			return null;
		}

		/// <summary>
		/// Wraps a saved item list in a new Symbol; the caller decides where to add it.
		/// </summary>
		public static ISymbol InsertFromStream(Stream S)
		{
			BinaryFormatter binaryFormatter = new BinaryFormatter();
			binaryFormatter.Binder = new DrawingBinder();
			Symbol symbol = new Symbol();
			symbol.Items = (SymbolList)binaryFormatter.Deserialize(S);
			return symbol;
		}

		/// <summary>
		/// Puts the selected symbols on the clipboard under a format named after ArrayList's full
		/// type name, the same name Paste looks for. Nothing happens when nothing is selected.
		/// </summary>
		public void Copy()
		{
			if (this.Items.SelectedCount > 0)
			{
				DataObject dataObject = new DataObject();
				dataObject.SetData(DataFormats.GetFormat(typeof(ArrayList).FullName).Name, true, this.Items.SelectedItems);
				Clipboard.SetDataObject(dataObject);
			}
		}

		/// <summary>
		/// Clones each clipboard symbol, passes the snapped offset to its Move, clears the current
		/// selection and adds the clones.
		/// </summary>
		public void Paste()
		{
			IDataObject dataObject = Clipboard.GetDataObject();
			if (dataObject.GetDataPresent(DataFormats.GetFormat(typeof(ArrayList).FullName).Name))
			{
				ArrayList arrayList = (ArrayList)dataObject.GetData(DataFormats.GetFormat(typeof(ArrayList).FullName).Name);
				if (arrayList != null)
				{
					// The offset is 100 / zoom so it looks the same on screen: 1 unit at zoom 100,
					// 0.25 at zoom 400. It lies in the two axes of the draw plane and is then
					// snapped by LockVertex.
					double offset = 100.0/zoomFactor;
					Vertex vertex = new Vertex(0,0,0);
					switch (drawPlane)
					{
						case DrawingPlane.X:
							vertex = new Vertex(0, offset, offset);
							break;
						case DrawingPlane.Y:
							vertex = new Vertex(offset, 0, offset);
							break;
						case DrawingPlane.Z:
							vertex = new Vertex(offset, offset, 0);
							break;
					}
					vertex = LockVertex(vertex);
					// Each paste adds copies, so the copied symbols stay where they are.
					ArrayList copies = new ArrayList();
					foreach (ISymbol item in arrayList)
					{
						ISymbol copy = (ISymbol)item.Clone();
						copy.Move(vertex);
						copies.Add(copy);
					}
					Items.ClearSelection();
					Items.AddSymbols(copies);
				}
			}
		}

		public void Cut()
		{
			// Copying first puts the symbols on the clipboard before DeleteSelected removes them.
			this.Copy();
			this.Items.DeleteSelected();
		}

		/// <summary>
		/// Turns to the next plane and sets its offset from V, so the new plane passes through V.
		/// Both steps go through the property setters and change nothing outside the 3D modes.
		/// </summary>
		public void SwitchDrawPlane(Position V)
		{
			this.SwitchDrawPlane();
			switch (this.DrawPlane)
			{
				case DrawingPlane.X:
					this.DrawPlaneOrientation = V.X;
					break;
				case DrawingPlane.Y:
					this.DrawPlaneOrientation = V.Y;
					break;
				case DrawingPlane.Z:
					this.DrawPlaneOrientation = V.Z;
					break;
			}
		}

		public void SwitchDrawPlane()
		{
			// Cycles Z to Y, Y to X and X to Z.
			switch (this.drawPlane)
			{
				case DrawingPlane.X:
					this.DrawPlane = DrawingPlane.Z;
					break;
				case DrawingPlane.Y:
					this.DrawPlane = DrawingPlane.X;
					break;
				case DrawingPlane.Z:
					this.DrawPlane = DrawingPlane.Y;
					break;
			}
		}

		/// <summary>
		/// Moves the plane x grid spacings along its axis; a Z spacing of 0.5 and x = -2 shift it
		/// by -1.0.
		/// </summary>
		public void MoveDrawPlane(int x)
		{
			switch (this.drawPlane)
			{
				case DrawingPlane.X:
					this.DrawPlaneOrientation += x*grid.X;
					break;
				case DrawingPlane.Y:
					this.DrawPlaneOrientation += x*grid.Y;
					break;
				case DrawingPlane.Z:
					this.DrawPlaneOrientation += x*grid.Z;
					break;
			}
		}

		/// <summary>
		/// Each preset sets a fixed Rotation and the plane paired with it: Z for front, rear and
		/// isometry, X for left and right, Y for top and bottom. The plane change applies only in
		/// the 3D modes, so the world list is dropped here in every mode.
		/// </summary>
		public void GotoFront()
		{
			this.Rotation = new Rotation(0, 0, 0);
			this.DrawPlane = DrawingPlane.Z;
			this.dlWorld.DestroyList();
		}

		public void GotoRear()
		{
			this.Rotation = new Rotation(0, 180, 0);
			this.DrawPlane = DrawingPlane.Z;
			this.dlWorld.DestroyList();
		}

		public void GotoLeft()
		{
			this.Rotation = new Rotation(0, 90, 0);
			this.DrawPlane = DrawingPlane.X;
			this.dlWorld.DestroyList();
		}

		public void GotoRight()
		{
			this.Rotation = new Rotation(0, -90, 0);
			this.DrawPlane = DrawingPlane.X;
			this.dlWorld.DestroyList();
		}
		public void GotoTop()
		{
			this.Rotation = new Rotation(90, 0, 0);
			this.DrawPlane = DrawingPlane.Y;
			this.dlWorld.DestroyList();
		}
		public void GotoBottom()
		{
			this.Rotation = new Rotation(-90, 0, 0);
			this.DrawPlane = DrawingPlane.Y;
			this.dlWorld.DestroyList();
		}
		public void GotoIsometry()
		{
			this.Rotation = new Rotation(40, -40, 0);
			this.DrawPlane = DrawingPlane.Z;
			this.dlWorld.DestroyList();
		}

		/// <summary>
		/// Lets a file hold only the types that a drawing is made of: this library's, the symbols
		/// and user data of linked symbol libraries, ArrayList and Guid.
		/// </summary>
		private sealed class DrawingBinder : SerializationBinder
		{
			public override Type BindToType(string assemblyName, string typeName)
			{
				// throwOnError is true, so a name that cannot be resolved throws. A resolved type
				// outside the list ends the load with SerializationException before any object of
				// that type is created.
				Type type = Type.GetType(typeName + ", " + assemblyName, true);
				if (type.Assembly == typeof(CADDrawing).Assembly || typeof(ISymbol).IsAssignableFrom(type) ||
					typeof(UserData).IsAssignableFrom(type) || type == typeof(ArrayList) || type == typeof(Guid))
				{
					return type;
				}
				throw new SerializationException("A drawing holds no " + typeName + ".");
			}
		}
	}
}
