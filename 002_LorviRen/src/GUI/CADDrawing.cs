using System.Windows.Forms;
using CsGL.OpenGL;
using CsGL.Basecode;
using LorviRen.Base;

using LorviRen.Symbols;
using LorviRen.Symbols.ThreeD;
using LorviRen.Symbols.TwoD;

namespace LorviRen.GUI
{
	public enum EditorMode : int {Select, Insert, ZoomInOut, Pan, SetZeroPoint}

	/// <summary>
	/// The shadeingmodel Smooth|Flat.
	/// </summary>
	public enum ShadeModel : int 
	{
		/// <summary>
		/// Smooth shading model
		/// </summary>
		Smooth = OpenGL.GL_SMOOTH,
		/// <summary>
		/// Flat shading model
		/// </summary>
		Flat = OpenGL.GL_FLAT
	}
}
