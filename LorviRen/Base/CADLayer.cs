using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using CsGL.OpenGL;
using CsGL.Basecode;

namespace LorviRen.Base
{
	/// <summary>
	/// A CAD- Layer
	/// </summary>
	[Serializable()]
	public class CADLayer : ISerializable, IDeserializationCallback
	{
		#region private members
		/// <summary>
		/// The unic Id of the layer.
		/// </summary>
		private Guid id = Guid.NewGuid();
		/// <summary>
		/// The name of the layer.
		/// </summary>
		private string name = "";
		/// <summary>
		/// Indicates weather the layer is enabled.
		/// </summary>
		private bool enabled = true;
		/// <summary>
		/// Indicates weather the layer is read only.
		/// </summary>
		private bool readOnly = false;
		/// <summary>
		/// The color of the layer.
		/// </summary>
		private Color color = new Color(0.0,0.0,0.0);
		/// <summary>
		/// The linetype of the layer.
		/// </summary>
		private LineStripple lineStripple = LineStripple.Full;
		/// <summary>
		/// The width of the lines.
		/// </summary>
		private float lineWidth = 1.0f;
		#endregion
		

		#region public properters
		/// <summary>
		/// The Id of the layer.
		/// </summary>
		[Browsable(false)]
		public Guid Id
		{
			// Symbols refer to their layer by this id, so it must stay stable across saving and
			// loading.
			get{return this.id;}
		}

		/// <summary>
		/// The name of the layer.
		/// </summary>
		public string Name
		{
			get{return this.name;}
			// Every setter calls OnLayerChange, which also discards the display list.
			set{this.name = value; OnLayerChange();}
		}

		/// <summary>
		/// Indicates weather the layer is visible.
		/// </summary>
		public bool Enabled
		{
			get{return this.enabled;}
			set{this.enabled = value; OnLayerChange();}
		}

		/// <summary>
		/// Indicates weather the layer is read only.
		/// </summary>
		public bool ReadOnly
		{
			get{return this.readOnly;}
			set{this.readOnly = value; OnLayerChange();}
		}

		/// <summary>
		/// The color of the drawn lines of the layer.
		/// </summary>
		public Color Color
		{
			get{return this.color;}
			set{this.color = value; OnLayerChange();}
		}

		/// <summary>
		/// The linestripple of the layer.
		/// </summary>
		[Browsable(false)]
		public LineStripple LineStripple
		{
			get{return this.lineStripple;}
			set{this.lineStripple = value; OnLayerChange();}
		}

		/// <summary>
		/// The width of the lines.
		/// </summary>
		public float LineWidth
		{
			get{return lineWidth;}
			set{this.lineWidth = value; OnLayerChange();}
		}

		/// <summary>
		/// The display list of the layer.
		/// </summary>
		[Browsable(false)]
		public DisplayList DisplayList
		{
			get{return this.displayList;}
			// Setting the display list raises no LayerChange.
			set{this.displayList = value;}
		}
		#endregion
		//======================================================================
		#region Event Definitions
		/// <summary>
		/// The change event for layers.
		/// </summary>
		public event EventHandler LayerChange;

		#endregion
		//======================================================================
		#region nonserialized fields
		/// <summary>
		/// The display list for the layer.
		/// </summary>
		[NonSerialized()]
		private DisplayList displayList = new DisplayList();
		#endregion
		//======================================================================
		#region Constructors
		public CADLayer(string name)
		{
			// The id comes from the field initializer, so every new layer gets a fresh Guid.
			this.name = name;
		}
		#endregion
		//======================================================================
		#region public procedures
		public virtual void OnLayerChange()
		{
			// The display list is destroyed before listeners run, so every handler already sees it
			// gone.
			this.displayList.DestroyList();
			if (LayerChange != null)
				LayerChange(this, new EventArgs());
		}
		#endregion 
		//======================================================================
		#region Serialization
		public CADLayer(SerializationInfo si, StreamingContext sct)
		{
			// All seven keys must be in the stream or loading throws; the stored id replaces the
			// one from the field initializer.
			this.name = si.GetString("name");
			this.enabled = si.GetBoolean("enabled");
			this.id = (Guid)si.GetValue("id", typeof(Guid));
			this.readOnly = si.GetBoolean("readOnly");
			this.color = (Color)si.GetValue("color", typeof(Color));
			this.lineStripple = (LineStripple)si.GetValue("lineStripple", typeof(LineStripple));
			this.lineWidth = si.GetSingle("lineWidth");
		}

		/// <summary>
		/// The display list is not written; OnDeserialization creates a new one.
		/// </summary>
		public void GetObjectData(SerializationInfo info,StreamingContext context)
		{
			info.AddValue("name", this.name);
			info.AddValue("enabled",this.enabled);
			info.AddValue("id",this.id);
			info.AddValue("readOnly", this.readOnly);
			info.AddValue("color", this.color);
			info.AddValue("lineStripple", this.lineStripple);
			info.AddValue("lineWidth", this.lineWidth);
		}

		public void OnDeserialization( Object sender )
		{
			this.displayList = new DisplayList();
		}

		#endregion
		//=====================================================================
		#region rendering support procedures
		public void Apply()
		{
			// Sets only line width and colour in the current GL state; the stipple pattern is not
			// applied here.
			OpenGL.glLineWidth(this.lineWidth);
			this.Color.Apply();
		}
		#endregion
		//======================================================================
		#region overridings
		public override string ToString()
		{
			return this.name;
		}
		#endregion
	}
}
