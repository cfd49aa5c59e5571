using System;
using System.Collections;
using System.Windows.Forms;
using CsGL.OpenGL;
using CsGL.Basecode;
using LorviRen.Base;

namespace LorviRen.Symbols
{
	/// <summary>
	/// Drawing modelements.
	/// </summary>
	public interface ISymbol
	{
		// Name of the Symbol for indentification
		string Name
		{
			get;
			set;
		}
		// LayerID
		Guid LayerID
		{
			// SymbolList overwrites this with the active layer's id whenever the list has a parent
			// drawing.
			get;
			set;
		}
		// Indicator for selectiom.
		bool Selected
		{
			get;
			set;
		}

		// Drawing the symbol
		void Draw(bool WithNames, CADDrawing dr, CADLayer layer);
		// Drawing the selection
		void DrawSelection(bool WithNames, CADDrawing dr, CADLayer layer);
		// moving the symbol
	    void Move(Vertex V);
		// setting the vertices of the symbol 
		int SetVertices(Position[] p);

		bool IsStripType
		{
			get;
		}

		object UserData
		{
			get;
		}

		Range GetParentRange();

		object Clone();
		

		// symbol location stuff

		/// <summary>
		/// Get/set the symbol position
		/// </summary>
		Position Position
		{
			get;
			set;
		}

		/// <summary>
		/// Get/set the symbol rotation
		/// </summary>
		Rotation Rotation
		{
			get;
			set;
		}

		/// <summary>
		/// Back link set by SymbolList.Add, AddSymbols and OnDeserialization; Insert leaves it
		/// unchanged.
		/// </summary>
		SymbolList SymbolList 
		{
			get;
			set;
		}

		void GetConnectionPoints(ArrayList ConnectionPoints, Matrix m);
		

		/// <summary>
		/// SymbolList subscribes to both events and passes them on only while it has a parent
		/// drawing.
		/// </summary>
		event EventHandler SymbolChange;
		event EventHandler SelectionChange;
		void TryMirrorHorizontally();
		void TryMirrorVertically();

	}
}
