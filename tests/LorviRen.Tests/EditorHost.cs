using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using LorviRen.Base;
using LorviRen.GUI;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace LorviRen.Tests
{
	/// <summary>
	/// One form with a CADEditor and a SymbolBox, as a host program sets them up, shown on the
	/// X display; clicks are real X events sent with xdotool.
	/// </summary>
	static class EditorHost
	{
		static Form form;
		public static CADEditor Editor;
		public static SymbolBox Box;

		/// <summary>
		/// The editor on a new drawing, in Select mode.
		/// </summary>
		public static CADDrawing NewDrawing()
		{
			if (form == null)
			{
				Application.ThreadException += (s, e) => { throw e.Exception; };
				form = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(0, 0), Width = 900, Height = 600 };
				Editor = new CADEditor { Dock = DockStyle.Fill };
				Box = new SymbolBox { Dock = DockStyle.Left, Width = 200, CADEditor = Editor };
				form.Controls.Add(Editor);
				form.Controls.Add(Box);
				form.Show();
				Pump(1000);
			}
			CADDrawing drawing = new CADDrawing();
			Editor.Drawing = drawing;
			Editor.Editor.Mode = EditorMode.Select;
			Pump(200);
			return drawing;
		}

		public static void Pump(int milliseconds)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (watch.ElapsedMilliseconds < milliseconds)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
		}

		/// <summary>
		/// The window point of a drawing point on the plane Z = 0 at zoom 100 and no scrolling:
		/// one unit is 100 pixels from the centre, Y up.
		/// </summary>
		public static Point At(double x, double y)
		{
			CADPanel p = Editor.Editor;
			return new Point(p.Width / 2 + (int)Math.Round(x * 100), p.Height / 2 - (int)Math.Round(y * 100));
		}

		/// <summary>
		/// Moves the mouse to a window point of the panel and clicks there.
		/// </summary>
		public static void Click(Point at, int button = 1, bool ctrl = false)
		{
			Point s = Editor.Editor.PointToScreen(at);
			string click = ctrl ? "keydown ctrl click " + button + " keyup ctrl" : "click " + button;
			Xdotool(string.Format("mousemove {0} {1} sleep 0.1 {2}", s.X, s.Y, click));
		}

		public static void Move(Point to)
		{
			Point s = Editor.Editor.PointToScreen(to);
			Xdotool(string.Format("mousemove {0} {1}", s.X, s.Y));
		}

		public static void Drag(Point from, Point to)
		{
			Point a = Editor.Editor.PointToScreen(from), b = Editor.Editor.PointToScreen(to);
			Xdotool(string.Format("mousemove {0} {1} sleep 0.1 mousedown 1 sleep 0.1 mousemove {2} {3} sleep 0.1 mouseup 1", a.X, a.Y, b.X, b.Y));
		}

		static void Xdotool(string arguments)
		{
			Pump(100);
			Process process = Process.Start(new ProcessStartInfo("xdotool", arguments) { UseShellExecute = false });
			while (!process.HasExited)
				Pump(20);
			Pump(400);
		}
	}
}
