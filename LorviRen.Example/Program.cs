using System;
using System.Windows.Forms;
using LorviRen.Base;
using LorviRen.GUI;

namespace LorviRen.Example
{
	/// <summary>
	/// A form with a CADEditor on a new drawing and a SymbolBox that feeds it.
	/// </summary>
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Form form = new Form { Text = "LorviRen", Width = 900, Height = 600 };
			CADEditor editor = new CADEditor { Dock = DockStyle.Fill };
			editor.Drawing = new CADDrawing();
			SymbolBox box = new SymbolBox { Dock = DockStyle.Left, Width = 200, CADEditor = editor };
			form.Controls.Add(editor);
			form.Controls.Add(box);
			Application.Run(form);
		}
	}
}
