/*
 * Builds a tree once, in the constructor: an Editor node with four editor modes tagged by
 * EditorMode, then for each registered library a node per group holding its symbols, each tagged
 * with a "library:group:symbol" string. Selecting a node either sets the editor's mode or hands it
 * a symbol created from that string and switches to Insert.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LorviRen.Base;

namespace LorviRen.GUI
{
	/// <summary>
	/// The symbol palette of a CADEditor: the editor modes, then the symbols of the registered
	/// libraries by group. Choosing a symbol puts the editor into Insert mode with a new symbol.
	/// </summary>
	public class SymbolBox : UserControl
	{
		private SymbolProvider provider = new SymbolProvider();
		private TreeView tree = new TreeView();
		private CADEditor cadEditor;

		/// <summary>
		/// The editor the choices go to; null allowed.
		/// </summary>
		public CADEditor CADEditor
		{
			get { return this.cadEditor; }
			set { this.cadEditor = value; }
		}

		public SymbolBox()
		{
			this.provider.RegisterBaseLibrary();
			this.tree.Dock = DockStyle.Fill;
			this.tree.HideSelection = false;
			this.tree.ImageList = new ImageList();
			// Image 0 is a blank bitmap, the index that nodes without an icon use, so they show an
			// empty picture.
			this.tree.ImageList.Images.Add(new Bitmap(16, 16));
			TreeNode modes = this.tree.Nodes.Add("Editor");
			foreach (EditorMode mode in new EditorMode[] { EditorMode.Select, EditorMode.ZoomInOut, EditorMode.Pan, EditorMode.SetZeroPoint })
				modes.Nodes.Add(new TreeNode(mode.ToString()) { Tag = mode });
			foreach (ISymbolLibrary library in this.provider.Librarys)
			{
				TreeNode libraryNode = this.tree.Nodes.Add(library.Name);
				foreach (string group in library.GroupNames())
				{
					TreeNode groupNode = libraryNode.Nodes.Add(group);
					foreach (string symbol in library.SymbolsNames(group))
					{
						// For symbol S in group G of library L, the tag is "L:G:S", the key given
						// both to GetSymbolIcon and, on selection, to CreateSymbol.
						string name = library.Name + ":" + group + ":" + symbol;
						TreeNode node = new TreeNode(symbol) { Tag = name };
						Image icon = library.GetSymbolIcon(name);
						if (icon != null)
						{
							this.tree.ImageList.Images.Add(icon);
							// The icon just added is the last image, so its index is Count - 1.
							node.ImageIndex = node.SelectedImageIndex = this.tree.ImageList.Images.Count - 1;
						}
						groupNode.Nodes.Add(node);
					}
				}
			}
			this.tree.ExpandAll();
			this.tree.AfterSelect += new TreeViewEventHandler(this.TreeAfterSelect);
			this.Controls.Add(this.tree);
		}

		private void TreeAfterSelect(object sender, TreeViewEventArgs e)
		{
			// Library and group nodes carry no tag, and without an editor there is nothing to
			// steer.
			if (this.cadEditor == null || e.Node.Tag == null)
				return;
			if (e.Node.Tag is EditorMode)
			{
				this.cadEditor.Editor.Mode = (EditorMode)e.Node.Tag;
				return;
			}
			// Any tag that is not an EditorMode is a symbol key string.
			this.cadEditor.Editor.EditSym = this.provider.CreateSymbol((string)e.Node.Tag);
			this.cadEditor.Editor.Mode = EditorMode.Insert;
		}
	}
}
