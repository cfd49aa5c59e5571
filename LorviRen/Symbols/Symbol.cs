using System;
using CsGL.OpenGL;
using LorviRen.Base;
using System.Collections;
using System.Drawing.Design;
using System.Runtime.Serialization;
using System.Windows.Forms;
using LorviRen.Symbols;

namespace LorviRen.Symbols
{
	/// <summary>
	///  A Symbol contains an array of other symbols
	/// </summary>
  [Serializable]
	  public class Symbol : BaseSymbol, IDeserializationCallback, ISerializable
		{
			/// <summary>
			///  includes the child symbols of this symbol
			/// </summary>
			public SymbolList Items = new SymbolList();

			#region constructor
				/// <summary>
				/// Child list events are raised again as this symbol's own, so a change deep inside
				/// a nested symbol reaches the outer listeners.
				/// </summary>
				public Symbol()
				{
					Items.SymbolChange += new EventHandler( EvSymbolChange );
					Items.SelectionChange += new EventHandler( EvSelectionChange );
				}
			#endregion

			#region deserialize
				public Symbol( System.Runtime.Serialization.SerializationInfo si, System.Runtime.Serialization.StreamingContext sct ) : base( si,sct )
					{
					// Replaces the list made by the field initializer. Handlers are attached in
					// OnDeserialization, once the graph is complete.
					Items = (SymbolList) si.GetValue( "Items", typeof(SymbolList) );
					}

			///<summary>
			/// serializes the design. Do not forget to call base.GetObjectData before !
			///</summary>
			public override void GetObjectData(SerializationInfo info,StreamingContext context)
				{
				base.GetObjectData( info, context );
				info.AddValue( "Items", Items );
				}

			///<summary>
			/// Here we add the eventHandlers which have been defered by the serialization
			///</summary>
			///<param name="sender">
			/// A <see cref="System.Object"></see>
			/// </param>
			public void OnDeserialization(object sender)
				{
				Items.SymbolChange += new EventHandler( EvSymbolChange );
				Items.SelectionChange += new EventHandler( EvSelectionChange );
				}

				///<summary>
				/// will be called if child symbollist has changed
				///</summary>
				///<param name="sender">
				/// A <see cref="System.Object"></see>
				/// </param>
				///<param name="e">
				/// A <see cref="System.EventArgs"></see>
				/// </param>
				private void EvSymbolChange(object sender,EventArgs e)
					{
					OnSymbolChange();
					}

				///<summary>
				/// will be called if child symbollists selection has changed
				///</summary>
				///<param name="sender">
				/// A <see cref="System.Object"></see>
				/// </param>
				///<param name="e">
				/// A <see cref="System.EventArgs"></see>
				/// </param>
				private void EvSelectionChange(object sender,EventArgs e)
					{
					OnSelectionChange();
					}

				#endregion			

			#region draw
				/// <summary>
				///  Actually draws the object at current coordinates
				/// </summary>
				public override void DrawObject( bool WithNames, CADDrawing dr )
				{
					// Children are filtered by this symbol's layer and drawn inside the matrix
					// this symbol already applied.
					Items.Draw( WithNames,dr,dr.Layers[LayerID] );
				}
			#endregion

			#region ranges
				/// <summary>
				/// Returns the range of the symbol;
				/// </summary>
				///<returns>
				///</returns>
					public override Range GetRange()
					{
					// With no children the result has min 1000 above max -1000. With children the
					// start values span the whole scale, so children beyond ±1000 count too.
					double minX = 1000;
					double maxX = -1000;

					double minY = 1000;
					double maxY = -1000;

					double minZ = 1000;
					double maxZ = -1000;

					if ( Items.Count > 0 )
						{
						minX = minY = minZ = double.MaxValue;
						maxX = maxY = maxZ = double.MinValue;
						}

					foreach ( ISymbol s in Items )
						{
						Range r = s.GetParentRange();

						if ( r.Point1.X < minX )
							minX = r.Point1.X;
						if ( r.Point2.X > maxX )
							maxX = r.Point2.X;
						if ( r.Point1.Y < minY )
							minY = r.Point1.Y;
						if ( r.Point2.Y > maxY )
							maxY = r.Point2.Y;
						if ( r.Point1.Z < minZ )
							minZ = r.Point1.Z;
						if ( r.Point2.Z > maxZ )
							maxZ = r.Point2.Z;
						}
					return new Range( new Vertex( minX, minY, minZ ), new Vertex( maxX, maxY, maxZ ) );
					}
				#endregion

			#region ConnectionPoints
			/// <summary>
			/// Adds this symbol's own point first. Children get a copy of m extended by this
			/// symbol's transform, so the caller's m is left unchanged.
			/// </summary>
			public override void GetConnectionPoints( ArrayList ConnectionPoints, Matrix m )
				{
				base.GetConnectionPoints( ConnectionPoints, m );
				Matrix temp = new Matrix( m );
				temp.Scale( Scale );
				temp.Rotate( Rotation );
				temp.Translate( Position );
				Items.GetConnectionPoints( ConnectionPoints, temp );
				}
			#endregion
		}
}
