/*
 * Supplies the built-in symbol catalogue: a library name, four group names, the symbol names in
 * each group, a factory that builds a new symbol from a full key, and an icon per key. A key joins
 * the library name, the group and the symbol name with colons. A caller combining Name, GroupNames
 * and SymbolsNames therefore gets the strings that CreateSymbol and GetSymbolIcon switch on.
 * Adding a symbol means editing SymbolsNames, CreateSymbol and, for an icon, GetSymbolIcon, since
 * nothing here ties these lists together.
 */
using System.Collections.Specialized;
using LorviRen.Base;
using CsGL.OpenGL;
using System.Drawing;
using System.Drawing.Design;


using LorviRen.Symbols.TwoD;
using LorviRen.Symbols.ThreeD;

namespace LorviRen.Symbols
{
	public class BaseLibrary : ISymbolLibrary
	{

		/// <summary>
		/// Accepts an options string and ignores it; the library has no settings to apply.
		/// </summary>
		public void SetOptions( string options )
			{
			}

		/// <summary>
		/// First part of every key matched in CreateSymbol and GetSymbolIcon, so changing it means
		/// changing all of those case labels.
		/// </summary>
		public string Name
			{
			get
				{
				return "Basis Symbole";
				}
			}

		/// <summary>
		/// Builds a new collection on each call, so callers may alter the result without affecting
		/// later calls.
		/// </summary>
		public System.Collections.Specialized.StringCollection GroupNames()
		{
			
			StringCollection groups = new StringCollection() {"2D", "3D", "Text", "Sonstiges"};
			return groups;
		}

		/// <summary>
		/// The group must equal one of the GroupNames entries exactly, including case. Any other
		/// value, null included, reaches no case and returns an empty collection.
		/// </summary>
		public System.Collections.Specialized.StringCollection SymbolsNames( string Group )
		{
			StringCollection s = new StringCollection();
			switch ( Group )
			{
				case "2D":
					s.Add( "Linie" );
					s.Add( "Bogen" );
					s.Add( "Rechteck" );
					s.Add( "Ellipse" );
					s.Add( "Polygon" );
					s.Add( "Solid" );
					break;
				case "3D":
					s.Add( "Quader" );
					s.Add( "Dreikantprisma" );
					s.Add( "Sechskantprisma" );
					s.Add( "Zylinder" );
					s.Add( "Kegelstumpf" );
					s.Add( "Kugel" );
					s.Add( "Torusbogen" );
					break;
				case "Text":
					s.Add( "TextBox" );
					break;
				case "Sonstiges":
					s.Add( "Connection Point" );
					s.Add( "Hydraulic Connection Point" );
					s.Add( "Symbol Bereich" );
					s.Add( "Beschriftungspunkt" );
					break;
			}
			return s;
		}

		public ISymbol CreateSymbol( string Name )
		{
			// Matches the full key, case-sensitive. Example: Name "Basis Symbole", group "3D" and
			// entry "Kugel" join to "Basis Symbole:3D:Kugel", which yields a new Sphere. Each call
			// returns a fresh instance.
			switch ( Name )
			{
				case "Basis Symbole:2D:Linie":
					return new TwoD.Line();
				case "Basis Symbole:2D:Ellipse":
					return new TwoD.Ellipse();
				case "Basis Symbole:2D:Bogen":
					return new TwoD.Arc();
				case "Basis Symbole:2D:Rechteck":
					return new TwoD.Rectangle();
				case "Basis Symbole:2D:Polygon":
					return new TwoD.Polygon();
				case "Basis Symbole:2D:Solid":
					return new TwoD.Solid();



				case "Basis Symbole:3D:Quader":
					return new ThreeD.Quader();
				case "Basis Symbole:3D:Dreikantprisma":
					return new ThreeD.Triangle();
				case "Basis Symbole:3D:Sechskantprisma":
					return new ThreeD.Hexagon();
				case "Basis Symbole:3D:Zylinder":
					return new ThreeD.Zylinder();
				case "Basis Symbole:3D:Kegelstumpf":
					return new ThreeD.Cone();
				case "Basis Symbole:3D:Kugel":
					return new ThreeD.Sphere();
				case "Basis Symbole:3D:Torusbogen":
					return new ThreeD.Torus();


				case "Basis Symbole:Text:TextBox":
					return new TwoD.TextBox();


				case "Basis Symbole:Sonstiges:Connection Point":
					return new ConnectionPoint();
				case "Basis Symbole:Sonstiges:Hydraulic Connection Point":
					return new HydConnection();
				case "Basis Symbole:Sonstiges:Symbol Bereich":
					return new SymArea();
				case "Basis Symbole:Sonstiges:Beschriftungspunkt":
					return new LabelPoint();

			}
			// Unknown keys return null, and so does a bare symbol name without library and group,
			// so callers must check the result.
			return null;
		}

		/// <summary>
		/// Loads a bitmap embedded as a resource next to this type; the Bitmap(Type, string)
		/// constructor resolves the resource name within the type's namespace.
		/// </summary>
		public Image GetSymbolIcon( string name )
		{
			Image image = null;

			switch ( name )
			{
				 #region 2D
					case "Basis Symbole:2D:Linie":
						image = new Bitmap( GetType(), "Line.bmp" );
						break;
					case "Basis Symbole:2D:Ellipse":
						image = new Bitmap( GetType(), "Ellipse.bmp" );
						break;
					case "Basis Symbole:2D:Bogen":
						image = new Bitmap( GetType(), "Arc.bmp" );
						break;
					case "Basis Symbole:2D:Solid":
						image = new Bitmap( GetType(), "Solid.bmp" );
						break;
					case "Basis Symbole:2D:Rechteck":
						image = new Bitmap( GetType(), "Rectangle.bmp" );
						break;
					case "Basis Symbole:2D:Polygon":
						image = new Bitmap( GetType(), "Polygon.bmp" );
						break;
				#endregion

				#region 3D
					case "Basis Symbole:3D:Quader":
						image = new Bitmap( GetType(), "Quader.bmp" );
						break;
					case "Basis Symbole:3D:Dreikantprisma":
						image = new Bitmap( GetType(), "Triangle.bmp" );
						break;
					case "Basis Symbole:3D:Sechskantprisma":
						image = new Bitmap( GetType(), "Hexagon.bmp" );
						break;
					case "Basis Symbole:3D:Zylinder":
						image = new Bitmap( GetType(), "Cylinder.bmp" );
						break;
					case "Basis Symbole:3D:Kegelstumpf":
						image = new Bitmap( GetType(), "Cone.bmp" );
						break;
					case "Basis Symbole:3D:Kugel":
						image = new Bitmap( GetType(), "Sphere.bmp" );
						break;
					case "Basis Symbole:3D:Torusbogen":
						image = new Bitmap( GetType(), "Torus.bmp" );
						break;
				#endregion

				#region Sonstiges
					case "Basis Symbole:Sonstiges:Connection Point":
						image = new Bitmap( GetType(), "ConnectionPoint.bmp" );
						break;
					// Both connection point kinds share one image.
					case "Basis Symbole:Sonstiges:Hydraulic Connection Point":
						image = new Bitmap( GetType(), "ConnectionPoint.bmp" );
						break;
				#endregion
			}

			// Null for the TextBox, Symbol Bereich and Beschriftungspunkt keys and for any unknown
			// key, since none of them has a case here.
			return image;
		}
	}
}
