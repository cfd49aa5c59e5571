/*
 * Hosts a CADPanel as the drawing surface, with a horizontal bar below it, a vertical bar on the
 * right and a five-panel status bar, and keeps all of them in step with the panel's CADDrawing.
 * When the drawing signals a change, DrawingInvalidate sets the bar ranges and positions from the
 * drawing's Range, Grid and ScrollPos. When the user moves a bar, its handler converts the bar
 * value back into ScrollPos. The ScrollProcess flag is shared by these handlers so that neither
 * direction feeds back into the other.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using CsGL.OpenGL;
using LorviRen.Base;

namespace LorviRen.GUI
{
	public class CADEditor : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.StatusBar statusBar;
		private System.Windows.Forms.HScrollBar hScrollBar;
		private System.Windows.Forms.VScrollBar vScrollBar;
		private System.Windows.Forms.StatusBarPanel statusBarPanelX;
		private System.Windows.Forms.StatusBarPanel statusBarPanelY;
		private System.Windows.Forms.StatusBarPanel statusBarPanelZ;
		private System.Windows.Forms.Panel MainPanel;
		private System.Windows.Forms.Panel LeftScrollPanel;
		private System.Windows.Forms.Panel SpacePanel;

		public CADPanel Editor;

		private System.Windows.Forms.StatusBarPanel statusBarPanelObject;
		private System.Windows.Forms.StatusBarPanel statusBarName;
		/// <summary>
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// True while one handler is changing bar values or ScrollPos. The other handlers check it
		/// and skip their sync, so a bar change made by DrawingInvalidate is not written back as a
		/// user scroll.
		/// </summary>
		private bool ScrollProcess;

		public CADDrawing Drawing
		{
			get => Editor.Drawing;
			set 
			{
				// A null drawing is ignored, and the previous drawing stays assigned.
				if (value == null)
					return;

				Editor.Drawing = value;
				
				Invalidate();
			}
		}

		public CADEditor()
		{
			InitializeComponent();
		}

		protected override void OnEnabledChanged(EventArgs e)
		{
			// The OpenGL panel is hidden while the control is disabled and shown again when it is
			// re-enabled.
			Editor.Visible = Enabled;
			base.OnEnabledChanged(e);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			statusBar = new System.Windows.Forms.StatusBar();
			statusBarPanelX = new System.Windows.Forms.StatusBarPanel();
			statusBarPanelY = new System.Windows.Forms.StatusBarPanel();
			statusBarPanelZ = new System.Windows.Forms.StatusBarPanel();
			statusBarPanelObject = new System.Windows.Forms.StatusBarPanel();
			MainPanel = new System.Windows.Forms.Panel();
			Editor = new LorviRen.GUI.CADPanel();
			hScrollBar = new System.Windows.Forms.HScrollBar();
			LeftScrollPanel = new System.Windows.Forms.Panel();
			vScrollBar = new System.Windows.Forms.VScrollBar();
			SpacePanel = new System.Windows.Forms.Panel();
			statusBarName = new System.Windows.Forms.StatusBarPanel();
			((System.ComponentModel.ISupportInitialize)(statusBarPanelX)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(statusBarPanelY)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(statusBarPanelZ)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(statusBarPanelObject)).BeginInit();
			MainPanel.SuspendLayout();
			LeftScrollPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(statusBarName)).BeginInit();
			this.SuspendLayout();
			// 
			// statusBar
			// 
			statusBar.Location = new System.Drawing.Point(0, 418);
			statusBar.Name = "statusBar";
			statusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
																					 statusBarPanelX,
																					 statusBarPanelY,
																					 statusBarPanelZ,
																					 statusBarPanelObject,
																					 statusBarName});
			statusBar.ShowPanels = true;
			statusBar.Size = new System.Drawing.Size(640, 22);
			statusBar.SizingGrip = false;
			statusBar.TabIndex = 6;
			// 
			// statusBarPanelX
			// 
			statusBarPanelX.Text = "X: 0";
			statusBarPanelX.Width = 60;
			// 
			// statusBarPanelY
			// 
			statusBarPanelY.Text = "Y: 0";
			statusBarPanelY.Width = 60;
			// 
			// statusBarPanelZ
			// 
			statusBarPanelZ.Text = "Z: 0";
			statusBarPanelZ.Width = 60;
			// 
			// statusBarPanelObject
			// 
			statusBarPanelObject.Width = 300;
			// 
			// MainPanel
			// 
			MainPanel.Controls.Add(this.Editor);
			MainPanel.Controls.Add(hScrollBar);
			MainPanel.Controls.Add(LeftScrollPanel);
			MainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			MainPanel.Location = new System.Drawing.Point(0, 0);
			MainPanel.Name = "MainPanel";
			MainPanel.Size = new System.Drawing.Size(640, 418);
			MainPanel.TabIndex = 7;
			// 
			// Editor
			// 
			Editor.Cursor = System.Windows.Forms.Cursors.Arrow;
			Editor.Dock = System.Windows.Forms.DockStyle.Fill;
			Editor.Drawing = null;
			Editor.Location = new System.Drawing.Point(0, 0);
			Editor.Mode = LorviRen.GUI.EditorMode.Select;
			Editor.Name = "Editor";
			Editor.Size = new System.Drawing.Size(624, 402);
			Editor.TabIndex = 8;
			Editor.Text = "cadPanel1";
			Editor.OnDrawingInvalidate += new System.EventHandler(this.DrawingInvalidate);
			this.Editor.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Editor_MouseMove);
			// 
			// hScrollBar
			// 
			hScrollBar.Dock = System.Windows.Forms.DockStyle.Bottom;
			hScrollBar.Location = new System.Drawing.Point(0, 402);
			hScrollBar.Minimum = -100;
			hScrollBar.Name = "hScrollBar";
			hScrollBar.Size = new System.Drawing.Size(624, 16);
			hScrollBar.TabIndex = 7;
			hScrollBar.ValueChanged += new System.EventHandler(this.hScrollBar_ValueChanged);
			// 
			// LeftScrollPanel
			// 
			LeftScrollPanel.Controls.Add(vScrollBar);
			LeftScrollPanel.Controls.Add(SpacePanel);
			LeftScrollPanel.Dock = System.Windows.Forms.DockStyle.Right;
			LeftScrollPanel.Location = new System.Drawing.Point(624, 0);
			LeftScrollPanel.Name = "LeftScrollPanel";
			LeftScrollPanel.Size = new System.Drawing.Size(16, 418);
			LeftScrollPanel.TabIndex = 6;
			// 
			// vScrollBar
			// 
			vScrollBar.Dock = System.Windows.Forms.DockStyle.Fill;
			vScrollBar.Location = new System.Drawing.Point(0, 0);
			vScrollBar.Minimum = -100;
			vScrollBar.Name = "vScrollBar";
			vScrollBar.Size = new System.Drawing.Size(16, 402);
			vScrollBar.TabIndex = 2;
			vScrollBar.ValueChanged += new System.EventHandler(this.vScrollBar_ValueChanged);
			// 
			// SpacePanel
			// 
			SpacePanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			SpacePanel.Location = new System.Drawing.Point(0, 402);
			SpacePanel.Name = "SpacePanel";
			SpacePanel.Size = new System.Drawing.Size(16, 16);
			SpacePanel.TabIndex = 0;
			// 
			// statusBarName
			// 
			statusBarName.Width = 200;
			// 
			// CADEditor
			// 
			this.Controls.Add(MainPanel);
			this.Controls.Add(statusBar);
			this.Name = "CADEditor";
			this.Size = new System.Drawing.Size(640, 440);
			((System.ComponentModel.ISupportInitialize)(statusBarPanelX)).EndInit();
			((System.ComponentModel.ISupportInitialize)(statusBarPanelY)).EndInit();
			((System.ComponentModel.ISupportInitialize)(statusBarPanelZ)).EndInit();
			((System.ComponentModel.ISupportInitialize)(statusBarPanelObject)).EndInit();
			MainPanel.ResumeLayout(false);
			LeftScrollPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(statusBarName)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Runs when the panel raises OnDrawingInvalidate. With no drawing, or while a scroll
		/// handler holds ScrollProcess, it only repaints the panel. Otherwise it also resets both
		/// bars and the status bar.
		/// </summary>
		private void DrawingInvalidate(object sender, EventArgs e)
		{
			if (Editor.Drawing != null && !ScrollProcess)
			{
				Range r = Editor.Drawing.Range;
				double sx, sy, sz;
				sx = Editor.Drawing.Grid.X;
				sy = Editor.Drawing.Grid.Y;
				sz = Editor.Drawing.Grid.Z;

				// Bar units are grid steps, truncated toward zero. For example, Y from 0 to 10
				// with grid 0.5 gives a maximum of 20. Grid components must be nonzero. Each Value
				// must fall within the new Minimum to Maximum range, or the setter throws. The bars
				// only show the position here, so their handlers leave ScrollPos as it is.
				ScrollProcess = true;
				// The X plane maps the bars to Y and Z, the Y plane to Z and X, and the Z plane to
				// Y and X. Y is negated, so a ScrollPos.Y of -2 with grid 0.5 puts the vertical
				// bar at 4.
				switch (Editor.Drawing.DrawPlane)
				{
					case DrawingPlane.X:
						vScrollBar.Maximum = (int) (r.Point2.Y/sy);
						vScrollBar.Minimum = (int) (r.Point1.Y/sy);
						vScrollBar.Value = (int) (-Editor.Drawing.ScrollPos.Y/sy);
						hScrollBar.Maximum = (int) (r.Point2.Z/sz);
						hScrollBar.Minimum = (int) (r.Point1.Z/sz);
						hScrollBar.Value = (int) (Editor.Drawing.ScrollPos.Z/sz);
						break;
					case DrawingPlane.Y:
						vScrollBar.Maximum = (int) (r.Point2.Z/sz);
						vScrollBar.Minimum = (int) (r.Point1.Z/sz);
						vScrollBar.Value = (int) (Editor.Drawing.ScrollPos.Z/sz);
						hScrollBar.Maximum = (int) (r.Point2.X/sx);
						hScrollBar.Minimum = (int) (r.Point1.X/sx);
						hScrollBar.Value = (int) (Editor.Drawing.ScrollPos.X/sx);
						break;
					case DrawingPlane.Z:
						vScrollBar.Maximum = (int) (r.Point2.Y/sy);
						vScrollBar.Minimum = (int) (r.Point1.Y/sy);
						vScrollBar.Value = (int) (-Editor.Drawing.ScrollPos.Y/sy);
						hScrollBar.Maximum = (int) (r.Point2.X/sx);
						hScrollBar.Minimum = (int) (r.Point1.X/sx);
						hScrollBar.Value = (int) (Editor.Drawing.ScrollPos.X/sx);
						break;
				}
				ScrollProcess = false;

				RefreshStatusBar();
			}
			Editor.Invalidate();
		}

		/// <summary>
		/// Inverse of DrawingInvalidate: the bar value is multiplied by the grid step. On the Z
		/// plane with grid Y 0.5, a value of 4 gives ScrollPos.Y -2. Only the axis the bar stands
		/// for changes, and the other two components are copied from the current ScrollPos.
		/// </summary>
		private void vScrollBar_ValueChanged(object sender, EventArgs e)
		{
			if (Editor.Drawing != null && !ScrollProcess)
			{
				ScrollProcess = true;
				ScrollPos p = Editor.Drawing.ScrollPos;
				double sy, sz;
				sy = Editor.Drawing.Grid.Y;
				sz = Editor.Drawing.Grid.Z;

				switch (Editor.Drawing.DrawPlane)
				{
					case DrawingPlane.X:
						Editor.Drawing.ScrollPos = new ScrollPos(p.X, -vScrollBar.Value*sy, p.Z);
						break;
					case DrawingPlane.Y:
						Editor.Drawing.ScrollPos = new ScrollPos(p.X, p.Y, vScrollBar.Value*sz);
						break;
					case DrawingPlane.Z:
						Editor.Drawing.ScrollPos = new ScrollPos(p.X, -vScrollBar.Value*sy, p.Z);
						break;
				}

				ScrollProcess = false;
				Editor.Invalidate();
			}
		}

		/// <summary>
		/// On the Y or Z plane, a value of 8 with grid X 0.25 sets ScrollPos.X to 2.0. On the X
		/// plane the value is scaled by grid Z into ScrollPos.Z. Y is never touched here, so no
		/// sign flip is needed.
		/// </summary>
		private void hScrollBar_ValueChanged(object sender, EventArgs e)
		{
			if (Editor.Drawing != null && !ScrollProcess)
			{
				ScrollProcess = true;
				ScrollPos p = Editor.Drawing.ScrollPos;
				double sx, sz;
				sx = Editor.Drawing.Grid.X;
				sz = Editor.Drawing.Grid.Z;

				switch (Editor.Drawing.DrawPlane)
				{
					case DrawingPlane.X:
						Editor.Drawing.ScrollPos = new ScrollPos(p.X, p.Y, hScrollBar.Value*sz);
						break;
					case DrawingPlane.Y:
						Editor.Drawing.ScrollPos = new ScrollPos(hScrollBar.Value*sx, p.Y, p.Z);
						break;
					case DrawingPlane.Z:
						Editor.Drawing.ScrollPos = new ScrollPos(hScrollBar.Value*sx, p.Y, p.Z);
						break;
				}


				ScrollProcess = false;
				Editor.Invalidate();
			}
		}

		private void Editor_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			RefreshStatusBar();
		}

		/// <summary>
		/// Coordinates show three decimals, so 1.23456 reads "X: 1.235", or a dash when there is no
		/// 3D mouse position. In Insert mode the name panel keeps its previous text. Nothing
		/// changes while no drawing is assigned.
		/// </summary>
		protected void RefreshStatusBar()
		{
			if (Editor.Drawing != null)
			{
				if (Editor.MousePos3D != null)
				{
					statusBarPanelX.Text = string.Format("X: {0:0.000}", Editor.MousePos3D.X);
					statusBarPanelY.Text = string.Format("Y: {0:0.000}", Editor.MousePos3D.Y);
					statusBarPanelZ.Text = string.Format("Z: {0:0.000}", Editor.MousePos3D.Z);
				}
				else
				{
					statusBarPanelX.Text = "X: -";
					statusBarPanelY.Text = "Y: -";
					statusBarPanelZ.Text = "Z: -";
				}
				if (Editor.Mode == EditorMode.Insert)
					statusBarPanelObject.Text = Editor.EditSym.ToString();
				else if (Editor.Drawing.Items.SelectedCount == 0)
				{
					statusBarPanelObject.Text = "";
					statusBarName.Text = "";
				}
				else if (Editor.Drawing.Items.SelectedCount == 1)
				{
					statusBarPanelObject.Text = Editor.Drawing.Items.Selected.ToString();
					statusBarName.Text = Editor.Drawing.Items.Selected.Name;
				}
				else
				{
					statusBarPanelObject.Text = string.Format("Selected Count: {0}", Editor.Drawing.Items.SelectedCount);
					statusBarName.Text = "";
				}
			}
		}
	}
}
