/*
 * Keeps the drawing's layers in an ordered list along with the index of the active layer, and
 * merges their change notices into one event. Every way of adding a layer subscribes the
 * collection to that layer's LayerChange, and every way of removing one unsubscribes it, so a
 * change to any held layer raises this collection's LayerChange. After binary deserialization
 * these subscriptions are rebuilt in OnDeserialization, which must run before layer edits are
 * reported.
 */
using System;
using System.Runtime.Serialization;
using System.Collections;

namespace LorviRen.Base
{
	/// <summary>
	/// The collection of CADLayers.
	/// </summary>
	[Serializable]
	public class CADLayers : IList, ISerializable, IDeserializationCallback
	{

		/// <summary>
		/// The layers.
		/// </summary>
		private ArrayList layers = new ArrayList();
		/// <summary>
		/// The active layer.
		/// </summary>
		private int activeLayerIndex = -1;
		/// <summary>
		/// The active layer index.
		/// </summary>
		public int ActiveLayerIndex
		{
			get{return activeLayerIndex;}
			set{activeLayerIndex = value;}
		}

		/// <summary>
		/// The active layer.
		/// </summary>
		public CADLayer ActiveLayer
		{
			get
			{
				// An out-of-range index, including the starting -1, is not returned as is; the
				// getter falls back to the first layer and stores index 0, so reading this
				// property can change ActiveLayerIndex.
				if ((this.activeLayerIndex >= 0) && (this.activeLayerIndex < this.layers.Count))
					return (CADLayer)this.layers[this.activeLayerIndex];
				else
				{
					if (this.layers.Count > 0)
					{
						this.activeLayerIndex = 0;
						return (CADLayer)this.layers[0];
					}
					else
						return null;
				}
			}
			set
			{
				// A layer that is not in the list gives -1, so the next read falls back to layer
				// 0.
				activeLayerIndex = this.layers.IndexOf(value);
			}
		}

		public CADLayers()
		{
		}

		/// <summary>
		/// Constructor for deserializing
		/// </summary>
		/// <param name="si"></param>
		/// <param name="sct"></param>
		public CADLayers(SerializationInfo si, StreamingContext sct)
		{
			// The restored layers have no subscriptions yet; OnDeserialization adds them.
			this.layers = (ArrayList)si.GetValue("layers", typeof(ArrayList));
			this.activeLayerIndex = si.GetInt32("activeLayerIndex");
		}

		/// <summary>
		/// Serializing.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		public void GetObjectData(SerializationInfo info,StreamingContext context)
		{
			info.AddValue("layers", this.layers);
			info.AddValue("activeLayerIndex",this.activeLayerIndex);
		}

		/// <summary>
		/// Deserializing finished.
		/// </summary>
		/// <param name="sender"></param>
		public void OnDeserialization( Object sender )
		{
			foreach(CADLayer Layer in this.layers)
			{
				Layer.LayerChange += new EventHandler(this.EvLayerChange);
			}
		}

		public bool IsReadOnly
		{
			get{return false;}
		}

		public object this[int index]
		{
			get
			{
				return this.layers[index];
			}
			// Removing the handler from the old layer first keeps it from reporting changes after
			// it leaves; a value that is not a CADLayer throws on the cast.
			set
			{
				((CADLayer)this.layers[index]).LayerChange -= new EventHandler(this.EvLayerChange);
				((CADLayer)value).LayerChange += new EventHandler(this.EvLayerChange);
				this.layers[index] = value;
				this.OnLayerChange();
			}
		}

		public void RemoveAt(int index)
		{
			// An index outside the list is ignored without raising any event.
			if ((index >= 0) && (index < this.layers.Count))
			{
				((CADLayer)this.layers[index]).LayerChange -= new EventHandler(this.EvLayerChange);
				this.layers.RemoveAt(index);
				// The active layer keeps its place when a layer before it goes.
				if (index < this.activeLayerIndex)
					this.activeLayerIndex--;
				this.OnLayerChange();
			}
		}

		public void Insert(int index, object value)
		{
			((CADLayer)value).LayerChange += new EventHandler(this.EvLayerChange);
			this.layers.Insert(index, value);
			this.OnLayerChange();

		}

		public void Remove(object value)
		{
			if (value != null)
			{
				((CADLayer)value).LayerChange -= new EventHandler(this.EvLayerChange);
				// The position is taken before removal so the active index can follow its layer;
				// for example, with layers A, B, C and C active at 2, removing A gives index 1,
				// which is still C.
				int index = this.layers.IndexOf(value);
				if (index >= 0 && index < this.activeLayerIndex)
					this.activeLayerIndex--;
				this.layers.Remove(value);
				this.OnLayerChange();
			}
		}

		public bool Contains(object value)
		{
			return this.layers.Contains(value);
		}

		public void Clear()
		{
			foreach(CADLayer Layer in this.layers)
				Layer.LayerChange -= new EventHandler(this.EvLayerChange);
			this.layers.Clear();
			this.OnLayerChange();
		}

		public int IndexOf(object value)
		{
			return this.layers.IndexOf(value);
		}

		public int Add(object value)
		{
			((CADLayer)value).LayerChange += new EventHandler(this.EvLayerChange);
			// Returns the position that ArrayList gives the new layer, which is the old Count.
			int ret = this.layers.Add(value);
			this.OnLayerChange();
			return ret;
		}

		public bool IsFixedSize
		{
			get{return this.layers.IsFixedSize;}
		}

		public bool IsSynchronized
		{
			get{return false;}
		}

		public int Count
		{
			get{return this.layers.Count;}
		}

		public void CopyTo(Array array, int index)
		{
			this.layers.CopyTo(array, index);
		}

		public object SyncRoot
		{
			get{return this.layers.SyncRoot;}
		}

		public IEnumerator GetEnumerator()
		{
			return this.layers.GetEnumerator();
		}

		/// <summary>
		/// Get the layer with the given ID.
		/// </summary>
		public CADLayer this[Guid id]
		{
			get
			{
				foreach(CADLayer Layer in this.layers)
				{
					if (Layer.Id == id)
						return Layer;
				}
				return null;
			}
		}

		/// <summary>
		/// Get the layer with the given Name.
		/// </summary>
		public CADLayer this[string name]
		{
			get
			{
				// The first layer whose name matches exactly, with case counted, wins; null if
				// none matches.
				foreach(CADLayer Layer in this.layers)
				{
					if (Layer.Name == name)
						return Layer;
				}
				return null;
			}
		}


		public event EventHandler LayerChange;
		public void OnLayerChange()
		{
			if (LayerChange != null)
				LayerChange(this, new EventArgs());
		}


		/// <summary>
		/// Any held layer's change is passed on with this collection as sender instead of the
		/// layer.
		/// </summary>
		private void EvLayerChange(object sender, EventArgs e)
		{
			this.OnLayerChange();
		}

		public void DestroyLists()
		{
			// Only frees each layer's OpenGL display list; the layers stay in the collection.
			foreach(CADLayer Layer in layers)
			{
				Layer.DisplayList.DestroyList();
			}
		}
	}
}
