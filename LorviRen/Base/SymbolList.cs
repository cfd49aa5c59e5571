using System;
using System.Collections;
using System.Runtime.Serialization;
using System.ComponentModel;
using CsGL.OpenGL;
using CsGL.Basecode;

using LorviRen.Symbols;
using LorviRen.Base;

namespace LorviRen.Base
{
	/// <summary>
	/// Representing a list of symbols.
	/// </summary>
	[Serializable()]
	public class SymbolList:IList, ISerializable, 
		                       IDeserializationCallback
	{
		// the parentdrawing object 
		[NonSerialized()]
		private CADDrawing parentDrawing;
		/// <summary>
		/// The parent drawing object.
		/// </summary>
		public CADDrawing ParentDrawing
		{
			get{return parentDrawing;}
			set{parentDrawing = value;}
		}

		/// <summary>
		/// The array of symbols.
		/// </summary>
		private ArrayList Symbols = new ArrayList();

		/// <summary>
		/// Without a parent drawing every symbol is accepted and its LayerID is left as it is.
		/// </summary>
		public SymbolList ()
		{
		}

		public SymbolList (CADDrawing Parent)
		{
			this.parentDrawing = Parent;
		}

		/// <summary>
		/// Constructor for deserializing
		/// </summary>
		/// <param name="si"></param>
		/// <param name="sct"></param>
		public SymbolList(SerializationInfo si, StreamingContext sct)
		{
			// The parent drawing is not stored and stays null until ParentDrawing is set, so no
			// events are forwarded until then.
			this.Symbols = (ArrayList)si.GetValue("Symbols", typeof(ArrayList));
		}

		/// <summary>
		/// Serializing this list.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		public virtual void GetObjectData(SerializationInfo info,StreamingContext context)
		{
			info.AddValue("Symbols",this.Symbols);
		}

		/// <summary>
		/// Desiralizing finished
		/// </summary>
		/// <param name="sender"></param>
		public void OnDeserialization( Object sender )
		{
			// in the list are links to the list.
			foreach(ISymbol Symbol in this.Symbols)
			{
				// Each symbol needs its back link and both handlers again after loading; running
				// this twice subscribes each handler twice.
				Symbol.SymbolList = this;
				Symbol.SymbolChange += new EventHandler(this.EvSymbolChange);
				Symbol.SelectionChange += new EventHandler(this.EvSelectionChange);
			}
		}

		/// <summary>
		/// Event handler for SymbolChange Event
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public virtual void EvSymbolChange(object sender, EventArgs e)
		{
			// Symbol events are passed on only while the list belongs to a drawing; a detached
			// list drops them.
			if (this.parentDrawing != null)
				this.OnSymbolChange(sender, e);
		}

		/// <summary>
		/// Event handler for SelectionChange EVent
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public virtual void EvSelectionChange(object sender, EventArgs e)
		{
			if (this.parentDrawing != null)
				this.OnSelectionChange(sender, e);
		}


		/// <summary>
		/// The Event for symbol changes.
		/// </summary>
		public event EventHandler SymbolChange;

		/// <summary>
		/// 'Raising' Event for SymbolChange
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected void OnSymbolChange(object sender, EventArgs e)
		{
			if (this.SymbolChange != null)
				this.SymbolChange(sender, e);
		}

		/// <summary>
		/// The Event for selection changes.
		/// </summary>
		public event EventHandler SelectionChange;

		/// <summary>
		/// 'Raising' event for SelectionChange
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected void OnSelectionChange(object sender, EventArgs e)
		{
			if (this.SelectionChange != null)
				this.SelectionChange(sender, e);
		}

		public bool IsFixedSize
		{
			get {return false;}
		}

		public bool IsReadOnly
		{
			get {return false;}
		}

		public bool IsSynchronized
		{
			get
			{
				return this.Symbols.IsSynchronized;
			}
		}

		public object this[int index]
		{
			get
			{
				if (index < this.Count)
					return this.Symbols[index];
				else
					return null;
			}
			set
			{
				// The new symbol is taken as in Add, and the old one is let go.
				if (index < this.Count)
				{
					this.Detach(this.Symbols[index]);
					this.Attach(value);
					this.Symbols[index] = value;
				}
				// The change event fires even when the index is at or past Count and nothing was
				// stored.
				this.OnSymbolChange(value, System.EventArgs.Empty);
			}
		}

		public bool  Contains(object value)
		{
			return this.Symbols.Contains(value);
		}

		public void  Remove(object value)
		{
			this.Detach(value);
			this.Symbols.Remove(value);
			this.OnSymbolChange(value,System.EventArgs.Empty);
		}

		public void  Insert(int index, object value)
		{
			// A symbol is taken only when there is no parent drawing or the active layer is
			// writable; otherwise nothing is stored and no event fires. With a parent drawing, at
			// least one layer must exist or ActiveLayer is null.
			if (this.parentDrawing != null && this.parentDrawing.Layers.ActiveLayer.ReadOnly == false ||
				this.parentDrawing == null)
			{
				this.Attach(value);
				this.Symbols.Insert(index, value);
				this.OnSymbolChange(value,System.EventArgs.Empty);
			}
		}

		public void  RemoveAt(int index)
		{
			// The symbol is fetched before removal so the event can carry it as sender.
			ISymbol S = (ISymbol)this.Symbols[index];
			this.Detach(S);
			this.Symbols.RemoveAt(index);
			this.OnSymbolChange(S, System.EventArgs.Empty);
		}

		/// <summary>
		/// Returns -1 when the active layer is read-only; the symbol is then not subscribed and not
		/// linked to this list.
		/// </summary>
		public int  Add(object value)
		{
			if (this.parentDrawing != null && this.parentDrawing.Layers.ActiveLayer.ReadOnly == false ||
				this.parentDrawing == null)
			{
				this.Attach(value);
				int ret = this.Symbols.Add(value);
				this.OnSymbolChange(value, System.EventArgs.Empty);
				return ret;
			}
			return -1;
		}

		public void  Clear()
		{
			foreach (ISymbol S in this.Symbols)
				this.Detach(S);
			this.Symbols.Clear();
			// A null sender stands for a change to the whole list.
			this.OnSymbolChange(null,System.EventArgs.Empty);
		}

		/// <summary>
		/// Links a symbol that this list takes, subscribes to it and, with a parent drawing, puts it
		/// on the active layer.
		/// </summary>
		private void Attach(object value)
		{
			((ISymbol)value).SymbolList = this;
			((ISymbol)value).SymbolChange += 
				new EventHandler(this.EvSymbolChange);
			((ISymbol)value).SelectionChange +=
				new EventHandler(this.EvSelectionChange);
			if (this.parentDrawing != null)
				((ISymbol)value).LayerID = this.parentDrawing.Layers.ActiveLayer.Id;
		}

		/// <summary>
		/// Takes this list's handlers off a symbol that leaves it.
		/// </summary>
		private void Detach(object value)
		{
			if (value is ISymbol)
			{
				((ISymbol)value).SymbolChange -= new EventHandler(this.EvSymbolChange);
				((ISymbol)value).SelectionChange -= new EventHandler(this.EvSelectionChange);
			}
		}

		public int IndexOf(object value)
		{
			return this.Symbols.IndexOf(value);
		}

		public int Count
		{
			get
			{
				return this.Symbols.Count;
			}
		}

		public object SyncRoot
		{
			get{return this.Symbols.SyncRoot;}
		}

		public void  CopyTo(Array value, int index)
		{
			this.Symbols.CopyTo(value, index);
		}

		public IEnumerator GetEnumerator()
		{
			return this.Symbols.GetEnumerator();
		}

		/// <summary>
		/// Get a symbol from the list.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public ISymbol GetSymbol(int index)
		{
			// Only indices at or past Count give null.
			if (index < this.Count)
				return (ISymbol)this.Symbols[index];
			else
				return null;
		}

		/// <summary>
		/// Add a list of symbols to this list.
		/// </summary>
		/// <param name="Symbols"></param>
		public void AddSymbols(ArrayList Symbols)
		{
			foreach(ISymbol S in Symbols)
			{
				// Add links and subscribes each symbol that it takes. Every symbol in the batch goes
				// onto the active layer, so parentDrawing must be set. Symbols refused by a read-only
				// layer are skipped without notice.
				S.LayerID = this.parentDrawing.Layers.ActiveLayer.Id;
				this.Add(S);
			}
			// Add already raised one event per symbol; this extra one with a null sender covers
			// the whole batch.
			this.OnSymbolChange(null, EventArgs.Empty);
		}

		/// <summary>
		/// Clearing the selection flags in all symbols.
		/// </summary>
		public void ClearSelection()
		{
			// No list event is raised here; any SelectionChange comes from the symbols.
			foreach(ISymbol S in this.Symbols)
				S.Selected = false;
		}

		/// <summary>
		/// Deleting all selected symbols
		/// </summary>
		public void DeleteSelected()
		{
			// i advances only when nothing was removed, because RemoveAt shifts the next symbol
			// into slot i.
			int i = 0;
			while (i < this.Count)
			{
				if (((ISymbol)this.Symbols[i]).Selected == true)
					this.RemoveAt(i);
				else
					i++;
			}
			// Fires with a null sender even when nothing was selected.
			this.OnSymbolChange(null, EventArgs.Empty);
		}

		/// <summary>
		/// Select all symbols.
		/// </summary>
		public void SelectAll()
		{
			foreach(ISymbol S in this.Symbols)
			{
				S.Selected = true;
			}
		}

		/// <summary>
		/// Move all selected symbols arround the vector.
		/// </summary>
		/// <param name="V"></param>
		public void MoveSelected(Vertex V)
		{
			// Move must not add or remove list items during the loop, or the ArrayList enumerator
			// throws.
			foreach(ISymbol S in this.Symbols)
			{
				if (S.Selected ==true)
					S.Move(V);
			}
		}

		/// <summary>
		/// Move all Symbols arround the vector.
		/// </summary>
		/// <param name="V"></param>
		public void Move(Vertex V)
		{
			foreach (ISymbol S in Symbols)
				S.Move(V);
		}

		/// <summary>
		/// Get the first selected symbol
		/// </summary>
		public ISymbol  Selected
		{
			get
			{
				foreach(ISymbol S in Symbols)
					if (S.Selected == true)
						return S;
				return null;
			}
		}

		/// <summary>
		/// Get a list of all selected symbols
		/// </summary>
		public ArrayList SelectedItems
		{
			get
			{
				ArrayList ret = new ArrayList();
				foreach(ISymbol S in Symbols)
					if (S.Selected==true)
						ret.Add(S);
				return ret;
			}
		}

		/// <summary>
		/// Get the count of selected symbols.
		/// </summary>
		public int SelectedCount
		{
			get
			{
				int ret=0;
				foreach(ISymbol T in this.Symbols)
				{
					if (T.Selected==true)
						ret ++;
				}
				return ret;
			}
		}


		/// <summary>
		/// Draw all Symbols.
		/// </summary>
		public void Draw(CADDrawing dr, CADLayer layer)
		{
			this.Draw (false, dr, layer);
		}

		/// <summary>
		/// Draw all Symbols with name if WithNames ==true
		/// </summary>
		/// <param name="WithNames">Draw with names for picking.</param>
		public void Draw(bool WithNames, CADDrawing dr, CADLayer layer)
		{
			// The pick name is the list index, so a hit name maps back through GetSymbol only
			// while the list is unchanged since this draw.
			for (uint i = 0; i < this.Count; i++)
			{
				if (WithNames == true)
					OpenGL.glPushName(i);
				((ISymbol)Symbols[(int)i]).Draw(WithNames, dr, layer);
				if (WithNames ==true)
					OpenGL.glPopName();
			}
		}

		/// <summary>
		/// Draw the selected symbols (Handles and Selection marks).
		/// </summary>
		/// <param name="WithNames"></param>
		public void DrawSelection(bool WithNames, CADDrawing dr, CADLayer layer)
		{
			// Pick names here are list indices, as in Draw.
			for (int i = 0; i < this.Count; i++)
			{
				if (WithNames == true)
					OpenGL.glPushName((uint)i);
				((ISymbol)Symbols[i]).DrawSelection(WithNames, dr, layer);
				if (WithNames ==true)
					OpenGL.glPopName();
			}
		}

		/// <summary>
		/// The connection points from all symbols pluss the transformation 
		/// matrix.
		/// </summary>
		/// <param name="ConnectionPoints"></param>
		/// <param name="m"></param>
		public void GetConnectionPoints(ArrayList ConnectionPoints, Matrix m)
		{
			// Points are appended to the caller's list, which is not cleared first.
			foreach(ISymbol S in Symbols)
			{
				S.GetConnectionPoints(ConnectionPoints, m);
			}
		}
	}
}
