/*
 * Base for the objects a property grid edits in place of a symbol: it holds the symbol and
 * forwards Name and Layer to it. The layer is stored as a Guid. LayerIDConverter shows it as the
 * layer's name and parses a typed name back, while LayerIDTypeEditor offers a drop-down list of
 * the drawing's layers through PropListBox. Both reach the layers through
 * Parent.SymbolList.ParentDrawing, so the symbol must sit in a symbol list that belongs to a
 * drawing.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.Serialization;
using System.Windows.Forms.Design;
using _Drawing = System.Drawing;
using _Windows = System.Windows.Forms;
using LorviRen.Base;

namespace LorviRen.Symbols
{
  [Serializable]
  public class UserData : ISerializable
    {
	    protected BaseSymbol parent;

	    [Browsable( false )]
	    public BaseSymbol Parent
		    {
		    get
			    {
			    return parent;
			    }
		    }
			
	    public UserData( BaseSymbol parent )
		    {
		    this.parent = parent;
		    }

	    #region properties
		    [Category("Objekt")]
		    public String Name
			    {
			    get
				    {
				    return parent.Name;
				    }
			    set
				    {
				    parent.Name = value;
				    }
			    }

		    [Category("Layer")]
		    [Editor(typeof(LayerIDTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		    [TypeConverter(typeof(LayerIDConverter))]
		    public Guid Layer
			    {
			    get
				    {
				    return parent.LayerID;
				    }
			    set
				    {
				    // Goes through BaseSymbol.LayerID, which on a real change destroys the old
				    // layer's display list and raises SymbolChange.
				    parent.LayerID = value;
				    }
			    }

		#endregion

    #region deserialize
	    public UserData( SerializationInfo si, StreamingContext sct )
		    {
		    // Restores only the parent reference written by GetObjectData.
		    parent = (BaseSymbol) si.GetValue( "parent", typeof(BaseSymbol) );
		    }

	    public virtual void GetObjectData(SerializationInfo info,StreamingContext context)
		    {
		    info.AddValue( "parent", parent );
		    }
	    #endregion
    }

		#region layerIDEditor
		public class LayerIDTypeEditor : UITypeEditor
			{
			public override object EditValue( ITypeDescriptorContext context, IServiceProvider provider, object value )
				{
				// The service shows the list box as the grid's drop-down.
				IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)
					provider.GetService(typeof(IWindowsFormsEditorService));

				if ( context.Instance is UserData )
					{
					LorviRen.Base.CADLayers Layers = ((UserData)context.Instance).Parent.SymbolList.ParentDrawing.Layers;

					PropListBox lbLayers = new PropListBox(edSvc);
					lbLayers.BorderStyle = System.Windows.Forms.BorderStyle.None;

					foreach ( Base.CADLayer layer in Layers )
						lbLayers.Items.Add( layer.Name );

					// One text row per layer, capped at 8: 3 layers give 3 rows, 12 layers give 8.
					lbLayers.Height = lbLayers.Font.Height * Math.Min( Layers.Count, 8 );

					// Blocks until the drop-down closes, which PropListBox triggers on a click.
					edSvc.DropDownControl(lbLayers); 

					// The chosen row picks the layer by its position in Layers, relying on the
					// same order that filled the list. With no selection the old Guid is returned
					// unchanged.
					if ( lbLayers.SelectedIndex >= 0)
						value = ((Base.CADLayer)Layers[lbLayers.SelectedIndex]).Id;
					}
				// Instances other than UserData get their value back untouched.
				return value;
				}

			public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
				{
				return System.Drawing.Design.UITypeEditorEditStyle.DropDown;
				}
			}

			// This simple example listbox lets the user navigate the list and select an item using the mouse or arrow keys. 
			public class PropListBox : _Windows.ListBox
				{
				private IWindowsFormsEditorService edSvc;
				// Constructor - caches the WindowsFormsEditorService instance (edSvc). 

				public PropListBox( IWindowsFormsEditorService edSvc ) { this.edSvc = edSvc; } 

				/// <summary>
				/// Closing the drop-down on click returns control to EditValue, which then reads
				/// SelectedIndex.
				/// </summary>
				protected override void OnClick(EventArgs e)
					{
					base.OnClick (e);
					edSvc.CloseDropDown();
					}
				} 

			public class LayerIDConverter : TypeConverter
				{
				public override bool CanConvertTo( ITypeDescriptorContext context, Type destinationType )
					{
					if ( destinationType == typeof(string) ) 
						{ 
						return true;
						} 
					return base.CanConvertTo (context, destinationType);
					}

				public override bool CanConvertFrom( ITypeDescriptorContext context, Type sourceType ) 
					{ 
					if ( sourceType == typeof(string) ) 
						{ 
						return true; 
						} 
					return base.CanConvertFrom (context, sourceType);
					} 

				public override object ConvertTo( ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType ) 
					{
					// Looks the layer up by Guid and shows its name in the grid.
					if ( destinationType == typeof(string) && context.Instance is UserData )
						return ((UserData)context.Instance).Parent.SymbolList.ParentDrawing.Layers[(Guid)value].Name;
					return base.ConvertTo (context, culture, value, destinationType);
					}

				public override object ConvertFrom( ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
					{
					// Finds the layer by name and stores its Guid. Conversions outside a UserData
					// fall back to the base TypeConverter.
					if ( value is String && context.Instance is UserData )
						return ((UserData)context.Instance).Parent.SymbolList.ParentDrawing.Layers[(string)value].Id;
					return base.ConvertFrom (context, culture, value);
					}
				} 
		#endregion
	}
