using System;
using CsGL.OpenGL;
using LorviRen.Base;

namespace LorviRen.Symbols
{
	/// <summary>
	/// Marker symbol whose position is reported as a connection point.
	/// </summary>
	[Serializable]
	public class ConnectionPoint : BaseSymbol
		{
			#region constructor
				public ConnectionPoint()
					{
					}

				/// <summary>
				/// The flag is set only on fresh construction. Loaded instances take it from the
				/// stream.
				/// </summary>
				protected override void InitSymbol()
					{
					base.InitSymbol();
					connectionPoint = true;
					}

				#region deserialize
				public ConnectionPoint( System.Runtime.Serialization.SerializationInfo si,System.Runtime.Serialization.StreamingContext sct ) : base ( si, sct )
					{
					}
	
				///<summary>
				/// This method adds all values which are needed to describe the symbol and calls the BaseSymbol.GetObjectData.
				///</summary>
				///<param name="info">
				/// A <see cref="System.Runtime.Serialization.SerializationInfo"></see>
				/// </param>
				///<param name="context">
				/// A <see cref="System.Runtime.Serialization.StreamingContext"></see>
				/// </param>
				public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
					{
					base.GetObjectData( info, context );
					}
					#endregion
				#endregion

			#region draw stuff
				/// <summary>
				///  Actually draws the object at current coordinates
				/// </summary>
				public override void DrawObject( bool WithNames, CADDrawing dr )
					{
					// The marker keeps a constant on-screen size. At ZoomFactor 2 the axes reach 5
					// units each way and the sphere radius is 2.5.
					double size = 10.0 / dr.ZoomFactor;

					OpenGL.glPushAttrib( OpenGL.GL_COLOR_BUFFER_BIT );
					OpenGL.glColor3d( 0.0, 0.0, 0.0 );
					OpenGL.glBegin( OpenGL.GL_LINES );
						OpenGL.glVertex3d( -size,0,0 );
						OpenGL.glVertex3d( size,0,0 );
						OpenGL.glVertex3d( 0,-size,0 );
						OpenGL.glVertex3d( 0,size,0 );
						OpenGL.glVertex3d( 0,0,-size );
						OpenGL.glVertex3d( 0,0,size );
					OpenGL.glEnd();

					OpenGL.glColor3d( 0.6, 0.6, 0.0 );
					GLUquadric quad = CsGL.OpenGL.GLU.gluNewQuadric();
					CsGL.OpenGL.GLU.gluQuadricNormals(quad, CsGL.OpenGL.GLU.GLU_SMOOTH);
					CsGL.OpenGL.GLU.gluSphere( quad, size/2, 8, 8 );
					CsGL.OpenGL.GLU.gluDeleteQuadric( quad );
					OpenGL.glPopAttrib();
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
					// A near-zero extent, since the drawn size depends on zoom.
					return new Range( new Vertex( -0.01, -0.01, -0.01 ), new Vertex( 0.01, 0.01, 0.01 ) );
					}
				#endregion

			#region SetVertices
				/// <summary>
				/// Only the position is used. Any non-empty input returns 2, and an empty one
				/// returns 0.
				/// </summary>
				public override int SetVertices( Position [] p )
					{
					InitValues();
					if ( p.Length > 0 )
						Position = p[0];
					if ( p.Length >= 1 )
						return 2;
					return 0;
					}
				#endregion
		}
}
