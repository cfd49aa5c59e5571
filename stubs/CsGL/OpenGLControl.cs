// Stand-in for the CsGL OpenGL window control: a Windows Forms control with its own GLX
// context on Mono's X11 window (Debian's Mesa draws into it).
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace CsGL.Basecode
{
	public class OpenGLControl : UserControl
	{
		[DllImport("libGL.so.1")] static extern IntPtr glXChooseVisual(IntPtr display, int screen, int[] attribs);
		[DllImport("libGL.so.1")] static extern IntPtr glXCreateContext(IntPtr display, IntPtr visualInfo, IntPtr shareList, bool direct);
		[DllImport("libGL.so.1")] static extern bool glXMakeCurrent(IntPtr display, IntPtr drawable, IntPtr context);
		[DllImport("libGL.so.1")] static extern void glXSwapBuffers(IntPtr display, IntPtr drawable);
		[DllImport("libGL.so.1")] static extern void glXDestroyContext(IntPtr display, IntPtr context);
		[DllImport("libX11.so.6")] static extern IntPtr XCreateColormap(IntPtr display, IntPtr window, IntPtr visual, int alloc);

		// GLX_RGBA, GLX_DOUBLEBUFFER, 8 bits red, green and blue, a 24 bit depth buffer.
		static readonly int[] Attributes = { 4, 5, 8, 8, 9, 8, 10, 8, 12, 24, 0 };
		static readonly Type X11 = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUIX11");

		IntPtr display, visualInfo, context;

		public OpenGLControl()
		{
			SetStyle(ControlStyles.Opaque | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.DoubleBuffer | ControlStyles.OptimizedDoubleBuffer, false);
		}

		static object X11Field(string name)
		{
			return X11.GetField(name, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		}

		static void SetX11Field(string name, IntPtr value)
		{
			X11.GetField(name, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);
		}

		/// <summary>
		/// The window is created with the GL visual, so the context can draw into it.
		/// </summary>
		protected override void CreateHandle()
		{
			display = (IntPtr)X11Field("DisplayHandle");
			visualInfo = glXChooseVisual(display, (int)X11Field("ScreenNo"), Attributes);
			if (visualInfo == IntPtr.Zero)
				throw new InvalidOperationException("No GLX visual with RGBA, double buffer and depth buffer");
			IntPtr visual = Marshal.ReadIntPtr(visualInfo);
			SetX11Field("CustomVisual", visual);
			SetX11Field("CustomColormap", XCreateColormap(display, (IntPtr)X11Field("RootWindow"), visual, 0));
			try
			{
				base.CreateHandle();
			}
			finally
			{
				SetX11Field("CustomVisual", IntPtr.Zero);
				SetX11Field("CustomColormap", IntPtr.Zero);
			}
			context = glXCreateContext(display, visualInfo, IntPtr.Zero, true);
			MakeCurrent();
			InitGLContext();
		}

		protected override void OnHandleDestroyed(EventArgs e)
		{
			if (context != IntPtr.Zero)
			{
				glXMakeCurrent(display, IntPtr.Zero, IntPtr.Zero);
				glXDestroyContext(display, context);
				context = IntPtr.Zero;
			}
			base.OnHandleDestroyed(e);
		}

		/// <summary>
		/// Makes this control's context the current one for the GL calls that follow.
		/// </summary>
		public void MakeCurrent()
		{
			if (context != IntPtr.Zero)
				glXMakeCurrent(display, Handle, context);
		}

		/// <summary>
		/// Called once for each new context, with the context current.
		/// </summary>
		protected virtual void InitGLContext()
		{
		}

		/// <summary>
		/// Draws the scene, with the context current; the buffers are swapped afterwards.
		/// </summary>
		public virtual void glDraw()
		{
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (context == IntPtr.Zero)
				return;
			MakeCurrent();
			glDraw();
			glXSwapBuffers(display, Handle);
		}
	}
}
