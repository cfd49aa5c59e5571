/*
 * Property-grid view of a plain symbol. It forwards colour, position, rotation, scale and the
 * parent-colour flag to the wrapped BaseSymbol, adding these to the Name and Layer inherited from
 * UserData.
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
	public class SymbolUserData : UserData
	{
		public SymbolUserData( BaseSymbol parent ) : base( parent ) {}
		public SymbolUserData( System.Runtime.Serialization.SerializationInfo si, System.Runtime.Serialization.StreamingContext sct ) : base( si,sct ) {}

		#region properties
				[Category("Layout")]
				public Color Color
					{
					get
						{
						return parent.Color;
						}
					// Setting a colour that differs from the current one also clears
					// UseParentColor on the symbol, so the grid then shows that flag as false. An
					// equal colour changes nothing.
					set
						{
						parent.Color = value;
						}
					}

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

				[Category("Anordnung")]
				public Rotation Rotation
					{
					get
						{
						return parent.Rotation;
						}
					set
						{
						parent.Rotation = value;
						}
					}

				[Category("Anordnung")]
				public Scale Scale
					{
					get
						{
						return parent.Scale;
						}
					set
						{
						parent.Scale = value;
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
		#endregion
	}
}
