/*
 * Presents a HydConnection to a property grid, with each property forwarding to the parent symbol
 * under its Category; Name and Layer come from UserData. Position and UseParentColor go through
 * BaseSymbol setters that raise SymbolChange. The hydraulic properties cast the parent and set its
 * fields directly.
 */
using System;
using System.ComponentModel;
using LorviRen.Base;

namespace LorviRen.Symbols
{
	/// <summary>
	/// Userdata for all symbols in the DrawingExplorer
	/// </summary>
	[Serializable]
	public class HydConnectionData : UserData
	{
		/// <summary>
		/// Edits made in the grid go straight to this symbol.
		/// </summary>
		public HydConnectionData( BaseSymbol parent ) : base( parent ) {}
		public HydConnectionData( System.Runtime.Serialization.SerializationInfo si, System.Runtime.Serialization.StreamingContext sct ) : base( si,sct ) {}

		#region properties
				[Category("Anordnung")]
				public Position Position
					{
					get
						{
						return parent.Position;
						}
					set
						{
						parent.Position = value;
						}
					}

				[Category("Layer")]
				public bool UseParentColor
					{
					get
						{
						return parent.UseParentColor;
						}
					set
						{
						parent.UseParentColor = value;
						}
					}

				[Category("Hydraulik")]
				public string LayerTypes
					{
					get
						{
						// The cast throws InvalidCastException when the parent is any other
						// BaseSymbol, so this class must only wrap a HydConnection.
						return ((HydConnection) (object)parent).LayerTypes;
						}
					set
						{
						((HydConnection) (object)parent).LayerTypes = value;
						}
					}

				[Category("Hydraulik")]
				public string Type
					{
					get
						{
						return ((HydConnection) (object)parent).Type;
						}
					set
						{
						((HydConnection) (object)parent).Type = value;
						}
					}

				[Category("Hydraulik")]
				public double GeoCorrection
					{
					get
						{
						return ((HydConnection) (object)parent).GeoCorrection;
						}
					set
						{
						((HydConnection) (object)parent).GeoCorrection = value;
						}
					}

				/// <summary>
				/// Setting this only stores the flag on the symbol and raises no change event.
				/// </summary>
				[Category("Darstellung")]
				public bool Visible
					{
					get
						{
						return ((HydConnection) (object)parent).Visible;
						}
					set
						{
						((HydConnection) (object)parent).Visible = value;
						}
					}

				[Category("Sonstiges")]
				public string Id
					{
					get
						{
						return ((HydConnection) (object)parent).Id;
						}
					set
						{
						((HydConnection) (object)parent).Id = value;
						}
					}
		#endregion
	}
}
