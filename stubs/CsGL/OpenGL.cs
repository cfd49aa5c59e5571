// Stand-in for the CsGL OpenGL binding: only the members LorviRen calls, each handed on to
// Debian's Mesa (libGL.so.1, libGLU.so.1) by P/Invoke.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using CsGL.Pointers;

namespace CsGL.OpenGL
{
	public delegate void GLUtessBeginProc(uint which);
	public delegate void GLUtessEndProc();
	public delegate void GLUtessVertexProc(IntPtr data);
	public delegate void GLUtessErrorProc(uint errorCode);
	public delegate void GLUtessCombineProc([MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] double[] coords,
		[MarshalAs(UnmanagedType.LPArray, SizeConst = 4)] IntPtr[] vertexData,
		[MarshalAs(UnmanagedType.LPArray, SizeConst = 4)] float[] weight, RPVoid outData);

	/// <summary>
	/// A GLU quadric object; it lives until gluDeleteQuadric.
	/// </summary>
	public class GLUquadric
	{
		internal IntPtr Handle = GL.NativeNewQuadric();
	}

	/// <summary>
	/// A GLU tessellator; it keeps its callbacks alive until gluDeleteTess.
	/// </summary>
	public class GLUtesselator
	{
		internal IntPtr Handle = GL.NativeNewTess();
		internal List<Delegate> Callbacks = new List<Delegate>();
	}

	public class GL
	{
		const string Lib = "libGL.so.1", Glu = "libGLU.so.1";

		public const uint GL_POINTS = 0, GL_LINES = 1, GL_LINE_LOOP = 2, GL_LINE_STRIP = 3, GL_QUAD_STRIP = 8, GL_POLYGON = 9;
		public const uint GL_POLYGON_BIT = 0x8, GL_COLOR_BUFFER_BIT = 0x4000, GL_ALL_ATTRIB_BITS = 0xFFFFF;
		public const uint GL_FRONT_AND_BACK = 0x408, GL_FILL = 0x1B02, GL_LIGHTING = 0xB50, GL_LINE_STIPPLE = 0xB24;
		public const uint GL_VIEWPORT = 0xBA2, GL_COMPILE = 0x1300, GL_COMPILE_AND_EXECUTE = 0x1301;
		public const uint GL_RENDER = 0x1C00, GL_SELECT = 0x1C02, GL_LINE = 0x1B01, GL_DEPTH_BUFFER_BIT = 0x100;
		public const uint GL_MODELVIEW = 0x1700, GL_PROJECTION = 0x1701, GL_MODELVIEW_MATRIX = 0xBA6, GL_PROJECTION_MATRIX = 0xBA7;
		public const uint GL_DEPTH_TEST = 0xB71, GL_LEQUAL = 0x203, GL_PERSPECTIVE_CORRECTION_HINT = 0xC50, GL_NICEST = 0x1102;
		public const uint GL_BLEND = 0xBE2, GL_SRC_ALPHA = 0x302, GL_ONE_MINUS_SRC_ALPHA = 0x303, GL_NORMALIZE = 0xBA1;
		public const uint GL_LIGHT0 = 0x4000, GL_AMBIENT = 0x1200, GL_DIFFUSE = 0x1201, GL_SPECULAR = 0x1202, GL_POSITION = 0x1203;
		public const uint GL_COLOR_MATERIAL = 0xB57, GL_AMBIENT_AND_DIFFUSE = 0x1602;
		public const int GL_FLAT = 0x1D00, GL_SMOOTH = 0x1D01;
		public const byte GL_TRUE = 1;

		[DllImport(Lib)] public static extern void glBegin(uint mode);
		[DllImport(Lib)] public static extern void glEnd();
		[DllImport(Lib)] public static extern void glVertex3d(double x, double y, double z);
		[DllImport(Lib)] public static extern void glNormal3d(double x, double y, double z);
		[DllImport(Lib)] public static extern void glColor3d(double r, double g, double b);
		[DllImport(Lib)] public static extern void glColor4d(double r, double g, double b, double a);
		[DllImport(Lib)] public static extern void glClearColor(float r, float g, float b, float a);
		[DllImport(Lib)] public static extern void glClear(uint mask);
		[DllImport(Lib)] public static extern void glClearDepth(double depth);
		[DllImport(Lib)] public static extern void glEnable(uint cap);
		[DllImport(Lib)] public static extern void glDisable(uint cap);
		[DllImport(Lib)] public static extern void glBlendFunc(uint sfactor, uint dfactor);
		[DllImport(Lib)] public static extern void glDepthFunc(uint func);
		[DllImport(Lib)] public static extern void glDepthRange(double near, double far);
		[DllImport(Lib)] public static extern void glHint(uint target, uint mode);
		[DllImport(Lib)] public static extern void glShadeModel(uint mode);
		[DllImport(Lib)] public static extern void glPolygonMode(uint face, uint mode);
		[DllImport(Lib)] public static extern void glColorMaterial(uint face, uint mode);
		[DllImport(Lib)] public static extern void glLightfv(uint light, uint pname, float[] parameters);
		[DllImport(Lib)] public static extern void glLineWidth(float width);
		[DllImport(Lib)] public static extern void glLineStipple(int factor, ushort pattern);
		[DllImport(Lib)] public static extern void glPushAttrib(uint mask);
		[DllImport(Lib)] public static extern void glPopAttrib();
		[DllImport(Lib)] public static extern void glMatrixMode(uint mode);
		[DllImport(Lib)] public static extern void glLoadIdentity();
		[DllImport(Lib)] public static extern void glPushMatrix();
		[DllImport(Lib)] public static extern void glPopMatrix();
		[DllImport(Lib)] public static extern void glTranslated(double x, double y, double z);
		[DllImport(Lib)] public static extern void glRotated(double angle, double x, double y, double z);
		[DllImport(Lib)] public static extern void glScaled(double x, double y, double z);
		[DllImport(Lib)] public static extern void glOrtho(double left, double right, double bottom, double top, double near, double far);
		[DllImport(Lib)] public static extern void glFrustum(double left, double right, double bottom, double top, double near, double far);
		[DllImport(Lib)] public static extern void glViewport(int x, int y, int width, int height);
		[DllImport(Lib)] public static extern void glGetIntegerv(uint pname, int[] data);
		[DllImport(Lib)] public static extern void glGetDoublev(uint pname, double[] data);
		[DllImport(Lib)] public static extern void glFlush();
		[DllImport(Lib)] public static extern uint glGenLists(int range);
		[DllImport(Lib)] public static extern void glDeleteLists(uint list, int range);
		[DllImport(Lib)] public static extern byte glIsList(uint list);
		[DllImport(Lib)] public static extern void glNewList(uint list, uint mode);
		[DllImport(Lib)] public static extern void glEndList();
		[DllImport(Lib, EntryPoint = "glCallList")] static extern void NativeCallList(uint list);
		[DllImport(Lib)] public static extern void glInitNames();
		[DllImport(Lib)] public static extern void glPushName(uint name);
		[DllImport(Lib)] public static extern void glPopName();
		[DllImport(Lib, EntryPoint = "glRenderMode")] static extern int NativeRenderMode(uint mode);
		[DllImport(Lib, EntryPoint = "glSelectBuffer")] static extern void NativeSelectBuffer(int size, IntPtr buffer);

		static GCHandle selectBuffer;
		static bool selecting;

		/// <summary>
		/// Mesa 22.3 crashes when a display list holding a GLU sphere is called in GL_SELECT mode.
		/// LorviRen calls lists there only for the world axes, which carry no name and so give no
		/// usable hit: in GL_SELECT the call is left out.
		/// </summary>
		public static void glCallList(uint list)
		{
			// Unlike CsGL, which passes each glCallList on to OpenGL, this stub draws nothing
			// while the last mode set through glRenderMode is GL_SELECT.
			if (!selecting)
				NativeCallList(list);
		}

		/// <summary>
		/// OpenGL writes hits into the buffer until glRenderMode leaves GL_SELECT, so the array
		/// stays pinned until then.
		/// </summary>
		public static void glSelectBuffer(int size, uint[] buffer)
		{
			if (selectBuffer.IsAllocated)
				selectBuffer.Free();
			selectBuffer = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			NativeSelectBuffer(size, selectBuffer.AddrOfPinnedObject());
		}

		public static int glRenderMode(uint mode)
		{
			int result = NativeRenderMode(mode);
			selecting = mode == GL_SELECT;
			if (mode != GL_SELECT && selectBuffer.IsAllocated)
				selectBuffer.Free();
			return result;
		}

		public const uint GLU_SMOOTH = 100000;
		public const uint GLU_TESS_BEGIN = 100100, GLU_TESS_VERTEX = 100101, GLU_TESS_END = 100102,
			GLU_TESS_ERROR = 100103, GLU_TESS_COMBINE = 100105;

		[DllImport(Glu, EntryPoint = "gluNewQuadric")] internal static extern IntPtr NativeNewQuadric();
		[DllImport(Glu, EntryPoint = "gluDeleteQuadric")] static extern void NativeDeleteQuadric(IntPtr quad);
		[DllImport(Glu, EntryPoint = "gluQuadricNormals")] static extern void NativeQuadricNormals(IntPtr quad, uint normal);
		[DllImport(Glu, EntryPoint = "gluCylinder")] static extern void NativeCylinder(IntPtr quad, double baseRadius, double topRadius, double height, int slices, int stacks);
		[DllImport(Glu, EntryPoint = "gluDisk")] static extern void NativeDisk(IntPtr quad, double inner, double outer, int slices, int loops);
		[DllImport(Glu, EntryPoint = "gluSphere")] static extern void NativeSphere(IntPtr quad, double radius, int slices, int stacks);
		[DllImport(Glu, EntryPoint = "gluNewTess")] internal static extern IntPtr NativeNewTess();
		[DllImport(Glu, EntryPoint = "gluDeleteTess")] static extern void NativeDeleteTess(IntPtr tess);
		[DllImport(Glu, EntryPoint = "gluTessCallback")] static extern void NativeTessCallback(IntPtr tess, uint which, IntPtr callback);
		[DllImport(Glu, EntryPoint = "gluTessBeginPolygon")] static extern void NativeTessBeginPolygon(IntPtr tess, IntPtr data);
		[DllImport(Glu, EntryPoint = "gluTessBeginContour")] static extern void NativeTessBeginContour(IntPtr tess);
		[DllImport(Glu, EntryPoint = "gluTessVertex")] static extern void NativeTessVertex(IntPtr tess, IntPtr location, IntPtr data);
		[DllImport(Glu, EntryPoint = "gluTessEndContour")] static extern void NativeTessEndContour(IntPtr tess);
		[DllImport(Glu, EntryPoint = "gluTessEndPolygon")] static extern void NativeTessEndPolygon(IntPtr tess);
		[DllImport(Glu, EntryPoint = "gluErrorString")] static extern IntPtr NativeErrorString(uint error);
		[DllImport(Glu)] public static extern void gluPickMatrix(double x, double y, double width, double height, int[] viewport);
		[DllImport(Glu)] public static extern int gluUnProject(double winX, double winY, double winZ, double[] model, double[] proj, int[] view,
			out double objX, out double objY, out double objZ);

		public static GLUquadric gluNewQuadric() { return new GLUquadric(); }
		public static void gluDeleteQuadric(GLUquadric quad) { NativeDeleteQuadric(quad.Handle); }
		public static void gluQuadricNormals(GLUquadric quad, uint normal) { NativeQuadricNormals(quad.Handle, normal); }
		public static void gluCylinder(GLUquadric quad, double baseRadius, double topRadius, double height, int slices, int stacks) { NativeCylinder(quad.Handle, baseRadius, topRadius, height, slices, stacks); }
		public static void gluDisk(GLUquadric quad, double inner, double outer, int slices, int loops) { NativeDisk(quad.Handle, inner, outer, slices, loops); }
		public static void gluSphere(GLUquadric quad, double radius, int slices, int stacks) { NativeSphere(quad.Handle, radius, slices, stacks); }
		public static string gluErrorString(uint error) { return Marshal.PtrToStringAnsi(NativeErrorString(error)); }

		public static GLUtesselator gluNewTess() { return new GLUtesselator(); }
		public static void gluDeleteTess(GLUtesselator tess) { NativeDeleteTess(tess.Handle); tess.Callbacks.Clear(); }
		public static void gluTessBeginPolygon(GLUtesselator tess, IntPtr data) { NativeTessBeginPolygon(tess.Handle, data); }
		public static void gluTessBeginContour(GLUtesselator tess) { NativeTessBeginContour(tess.Handle); }
		public static void gluTessVertex(GLUtesselator tess, IntPtr location, IntPtr data) { NativeTessVertex(tess.Handle, location, data); }
		public static void gluTessEndContour(GLUtesselator tess) { NativeTessEndContour(tess.Handle); }
		public static void gluTessEndPolygon(GLUtesselator tess) { NativeTessEndPolygon(tess.Handle); }
		public static void gluTessCallback(GLUtesselator tess, uint which, GLUtessBeginProc callback) { TessCallback(tess, which, callback); }
		public static void gluTessCallback(GLUtesselator tess, uint which, GLUtessEndProc callback) { TessCallback(tess, which, callback); }
		public static void gluTessCallback(GLUtesselator tess, uint which, GLUtessVertexProc callback) { TessCallback(tess, which, callback); }
		public static void gluTessCallback(GLUtesselator tess, uint which, GLUtessErrorProc callback) { TessCallback(tess, which, callback); }
		public static void gluTessCallback(GLUtesselator tess, uint which, GLUtessCombineProc callback) { TessCallback(tess, which, callback); }

		static void TessCallback(GLUtesselator tess, uint which, Delegate callback)
		{
			tess.Callbacks.Add(callback);
			NativeTessCallback(tess.Handle, which, Marshal.GetFunctionPointerForDelegate(callback));
		}
	}

	public class OpenGL : GL
	{
	}

	public class GLU : GL
	{
	}
}
