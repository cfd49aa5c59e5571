/*
 * Enumerations for text alignment and polygon mode used by the two-dimensional symbols.
 */
using System;
using CsGL.OpenGL;
using CsGL.Basecode;
using LorviRen.Base;
using LorviRen.Symbols;


namespace LorviRen.Symbols.TwoD
{
	/// <summary>
	/// Textalign.
	/// </summary>
	public enum TextAlign : int {left, center, right};

	public enum VertTextAlign : int {top, center, bottom, baseLine};

	/// <summary>
	/// HorzTextAlign has the same three members as TextAlign.
	/// </summary>
	public enum HorzTextAlign : int {left, center, right};

	/// <summary>
	/// PolygonMode
	/// </summary>
	[Serializable()]
	public enum PolygonMode : int {Lines, Fill};

}
