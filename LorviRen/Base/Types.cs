using System;

namespace LorviRen.Base
{
	/// <summary>
	/// Enumeration for line strittpling.
	/// </summary>
	public enum LineStripple:int
	{
		/// <summary>
		/// Each value is a 16-bit OpenGL line-stipple pattern; 0xffff sets every bit and gives a
		/// solid line.
		/// </summary>
		Full=0xffff, Dotted = 0xaaaa, DashDot=0xf18f
	}

	/// <summary>
	/// Enumeration for the rotation order.
	/// </summary>
	[Serializable()]
	public enum RotationOrder:int
	{
		XYZ,XZY,YXZ,YZX,ZXY,ZYX
	}

	/// <summary>
	/// The plane to draw the grid with the grid in 3D mode.
	/// </summary>
	public enum DrawingPlane : int {X,Y,Z};

	public enum DrawingMode : int {vertical, horizontal, projection_3D, ortho_3D};

}
