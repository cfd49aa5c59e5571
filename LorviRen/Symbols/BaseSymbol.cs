using System;
using LorviRen.Base;
using CsGL.OpenGL;
using System.Drawing.Design;
using System.ComponentModel;
using System.Runtime.Serialization;

using System.Collections;

namespace LorviRen.Symbols
{
	/// <summary>
	///  Base class for all symbols
	/// </summary>
  [Serializable]
	  public class BaseSymbol : ISymbol, ISerializable
		{
			#region events
					/// <summary>
					/// Raised by the setters of name, layer, color, transform and selection.
					/// Composite symbols raise it again for their children.
					/// </summary>
					public event EventHandler SymbolChange;
					protected void OnSymbolChange()
					{
						if ( SymbolChange != null )
							SymbolChange( this, new EventArgs() );
					}

					public event EventHandler SelectionChange;
					protected void OnSelectionChange()
					{
						if ( SelectionChange != null )
							SelectionChange( this, new EventArgs() );
					}
				#endregion

			#region variables
				/// <summary>
				///  Name of the symbol ( should be unique within a layer )
				/// </summary>
				string name = "";

				/// <summary>
				/// Selection is not written by GetObjectData, so cloned or loaded symbols start
				/// unselected.
				/// </summary>
				[NonSerialized]
				protected bool selected;
				protected bool isStripType;

				/// <summary>
				/// User data will be shown in Drawing Explorer
				/// </summary>
				protected UserData userData;

				/// <summary>
				///  Colro of the symbol
				/// </summary>
				protected Color color = new Color( 1, 1, 1, 1 );

				/// <summary>
				///  If true, ParentColor will be used
				/// </summary>
				bool useParentColor = true;

				/// <summary>
				///  ID of the layer where the symbol belongs to
				/// </summary>
				private Guid layerID;

				/// <summary>
				///  Position of the symbol
				/// </summary>
				private Position position = new Position( 0, 0, 0 );

				/// <summary>
				///  Rotation of the symbol
				/// </summary>
				private Rotation rotation = new Rotation( 0, 0, 0 );

				/// <summary>
				///  Scale of the symbol
				/// </summary>
				private Scale scale = new Scale( 1, 1, 1 );

				/// <summary>
				///  If true, this symbol will be used as a connection point
				/// </summary>
				protected bool connectionPoint;
				/// <summary>
				/// Not serialized. It is null after Clone or load until the owning list sets it.
				/// Until then the LayerID setter skips its layer lookup and Selected only accepts
				/// false.
				/// </summary>
				private SymbolList symbolList;

			#endregion

			#region properties
					/// <summary>
					///  Name of the symbol ( should be unique within a layer )
					/// </summary>
					public string Name
						{
						get
							{
							return name;
							}
						set
							{
							name = value;
							OnSymbolChange();
							}
						}

					/// <summary>
					///  ID of the layer where the symbol belongs to
					/// </summary>
					public Guid LayerID
						{
						get
							{
							return layerID;
							}
						set
							{
							if ( layerID != value )
								{
								// This has to run before layerID is overwritten, because it looks
								// up the layer being left and discards that layer's display list.
								if (
										symbolList != null &&
										symbolList.ParentDrawing != null &&
										symbolList.ParentDrawing.Layers[layerID] != null
									)
									{
									symbolList.ParentDrawing.Layers[layerID].DisplayList.DestroyList();
									}
								layerID = value;
								OnSymbolChange();
								}
							}
						}

					/// <summary>
					///  Colro of the symbol
					/// </summary>
					public Color Color
						{
						get
							{
							return color;
							}
						set
							{
							// Assigning a different color switches off UseParentColor. Assigning
							// the same color leaves both unchanged.
							if ( color != value )
								{
								color = value;
								useParentColor = false;
								OnSymbolChange();
								}
							}
						}

					/// <summary>
					///  If true, ParentColor will be used
					/// </summary>
					public bool UseParentColor
						{
						get
							{
							return useParentColor;
							}
						set
							{
							useParentColor = value;
							OnSymbolChange();
							}
						}

					/// <summary>
					/// Whether the symbol is selected or not.
					/// </summary>		
					public virtual bool Selected 
						{
							get{return selected;}
							set
							{
								if ( value != selected )
								{
									// Selecting needs a symbol list inside a drawing that holds
									// this symbol's layer, writable and enabled. Deselecting is
									// always allowed.
									if (
										( symbolList != null &&
											symbolList.ParentDrawing != null &&
											symbolList.ParentDrawing.Layers[layerID] != null &&
											( !symbolList.ParentDrawing.Layers[layerID].ReadOnly  &&
												symbolList.ParentDrawing.Layers[layerID].Enabled ) )
											|| ( value == false )
										)
									{
										selected = value;
										OnSymbolChange();
									}
								}
							}
						}

					public bool IsStripType
						{
						get
							{
							return isStripType;
							}
						}
						
					/// <summary>
					/// UserData at runtime
					/// </summary>
					public virtual object UserData
						{
						get
							{
							return userData;
							}
						}
						
					/// <summary>
					///  Position of the symbol
					/// </summary>
					public Position Position
						{
						get
							{
							return position;
							}
						set
							{
							position = value;
							OnSymbolChange();
							}
						}

					/// <summary>
					///  Rotation of the symbol
					/// </summary>
					public Rotation Rotation
						{
						get
							{
							return rotation;
							}
						set
							{
							rotation = value;
							OnSymbolChange();
							}
						}

					/// <summary>
					///  Scale of the symbol
					/// </summary>
					public Scale Scale
						{
						get
							{
							return scale;
							}
						set
							{
							scale = value;
							OnSymbolChange();
							}
						}

					/// <summary>
					///  If true, this symbol will be used as a connection point
					/// </summary>
					public bool ConnectionPoint
						{
						get
							{
							return connectionPoint;
							}
						set
							{
							connectionPoint = value;
							}
						}

					public SymbolList SymbolList
						{
						get
							{
							return symbolList;
							}
						set
							{
							symbolList = value;
							}
						}
				#endregion

			#region mirror
				/// <summary>
				///  Mirrors the symbol horizontally, if the symbol supports it
				/// </summary>
				public void TryMirrorHorizontally()
					{
					TryMirrorHorizontallyInternal();
					OnSymbolChange();
					}

				public virtual void TryMirrorHorizontallyInternal()
					{
					}

				/// <summary>
				///  Mirrors the symbol vertically, if the symbol supports it
				/// </summary>
				public void TryMirrorVertically()
					{
					TryMirrorVerticallyInternal();
					OnSymbolChange();
					}

				public virtual void TryMirrorVerticallyInternal()
					{
					}
			#endregion

		#region deserialize
			/// <summary>
			/// Deserialization constructor. Keys must match GetObjectData exactly. InitSymbol is
			/// not called, so every value comes from the stream.
			/// </summary>
			public BaseSymbol( System.Runtime.Serialization.SerializationInfo si, System.Runtime.Serialization.StreamingContext sct )
				{
				name = si.GetString( "name" );
				color = ( Color ) si.GetValue( "color", typeof( Color ) );
				connectionPoint = si.GetBoolean( "connectionPoint" );
				isStripType = si.GetBoolean( "isStripType" );

				layerID = ( Guid ) si.GetValue( "layerID", typeof( Guid ) );
				position = ( Position ) si.GetValue( "position", typeof( Position ) );
				rotation = ( Rotation ) si.GetValue( "rotation", typeof( Rotation ) );
				scale = ( Scale ) si.GetValue( "scale", typeof( Scale ) );
				useParentColor = si.GetBoolean( "useParentColor" );

				userData = (UserData) si.GetValue( "userData", typeof( UserData ) );
				}
			///<summary>
			/// serializes the symbol
			///</summary>
			public virtual void GetObjectData(SerializationInfo info,StreamingContext context)
				{
				info.AddValue( "name", name );
				info.AddValue( "color", color );
				info.AddValue( "connectionPoint", connectionPoint );
				info.AddValue( "isStripType", isStripType );

				info.AddValue( "layerID", layerID );
				info.AddValue( "position", position );
				info.AddValue( "rotation", rotation );
				info.AddValue( "scale", scale );
				info.AddValue( "useParentColor", useParentColor );
				info.AddValue( "userData", userData );
				}

			///<summary>
			/// Clones the BaseSymbol.
			///</summary>
			///<returns>Cloned BaseSymbol as Object</returns>
			public object Clone()
				{
				// Deep copy by a BinaryFormatter round trip. The copy has no event subscribers, is
				// unselected and has no SymbolList. Its userData is copied in the same graph, so
				// it points back at the copy.
				System.IO.MemoryStream streamMem = new System.IO.MemoryStream();
				System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
				binaryFormatter.Serialize(streamMem, this);
				streamMem.Seek(0, System.IO.SeekOrigin.Begin);
				return binaryFormatter.Deserialize(streamMem);
				}

			#endregion

			///<summary>
			/// Returns the type name of the symbol
			///</summary>
			///<returns>
			///</returns>
			public override string ToString()
				{
				return this.GetType().Name;
				}

			/// <summary>
			/// Gets the surrounding Range of the axis aligned symbol
			/// </summary>
			///<returns>
			///</returns>
			public virtual Range GetParentRange()
				{
				// create an axix aligned parallelepiped and transform all the vertices
				Range r = GetRange();
				// Transforms the eight corners of the local range by scale, rotation and position,
				// then takes the min and max per axis. Example: the default ±0.5 cube with scale
				// (2,1,1) at position (10,0,0) gives X 9..11 and Y -0.5..0.5.
				Vertex[] V = new Vertex[]
							{ 
								new Vertex( r.Point1.X, r.Point1.Y, r.Point1.Z ),
								new Vertex( r.Point2.X, r.Point1.Y, r.Point1.Z ),
								new Vertex( r.Point2.X, r.Point2.Y, r.Point1.Z ),
								new Vertex( r.Point1.X, r.Point2.Y, r.Point1.Z ),
								new Vertex( r.Point1.X, r.Point1.Y, r.Point2.Z ),
								new Vertex( r.Point2.X, r.Point1.Y, r.Point2.Z ),
								new Vertex( r.Point2.X, r.Point2.Y, r.Point2.Z ),
								new Vertex( r.Point1.X, r.Point2.Y, r.Point2.Z )
							};

				Matrix m = new Matrix();
				m.Scale( Scale );
				m.RotateReverseOrder( Rotation );
				m.Translate( Position );

				for ( int i = 0;i < V.Length;i++ )
					V[i] = m.TransformVertex( V[i] );

				double[] X =
						{ 
							V[0].X, V[1].X, V[2].X, V[3].X,
							V[4].X, V[5].X, V[6].X, V[7].X
						};

				double[] Y =
						{ 
							V[0].Y, V[1].Y, V[2].Y, V[3].Y,
							V[4].Y, V[5].Y, V[6].Y, V[7].Y
						};

				double[] Z =
						{ 
							V[0].Z, V[1].Z, V[2].Z, V[3].Z,
							V[4].Z, V[5].Z, V[6].Z, V[7].Z
						};

				r.Point1 = new Vertex( Utils.Min( X ), Utils.Min( Y ), Utils.Min( Z ) );
				r.Point2 = new Vertex( Utils.Max( X ), Utils.Max( Y ), Utils.Max( Z ) );

				return r;
				}

			public void ToParentVertex( Vertex V )
				{
				Matrix m = new Matrix();
				m.Scale( Scale );
				m.Rotate( Rotation );
				m.Translate( Position );
				m.TransformVertex( V );
				}

			#region constructor
				public BaseSymbol()
					{
					InitSymbol();
					}

				public BaseSymbol( Guid layerID )
					{
					this.layerID = layerID;
					InitSymbol();
					}

				/// <summary>
				/// Called from the base constructors, so an override runs before the derived
				/// constructor body.
				/// </summary>
				protected virtual void InitSymbol()
					{
					name = this.GetType().Name;
					InitValues();
					}

				/// <summary>
				/// Goes through the property setters, so SymbolChange is raised. SetVertices calls
				/// this to reset the transform before applying points.
				/// </summary>
				protected virtual void InitValues()
					{
					Position = new Position( 0, 0, 0 );
					Rotation = new Rotation( 0, 0, 0 );
					Scale = new Scale( 1, 1, 1 );
					}
				#endregion

			#region draw
				/// <summary>
				///  Draws the symbol in the layer, if the layer is equal to the layer with LayerID or layer is null or 
				///  the root layer ( layer == null ) is not found,
				/// </summary>
				public virtual void Draw( bool WithNames, CADDrawing dr, CADLayer layer )
				{
					// Draws when the layer passed in is this symbol's layer, when no layer is
					// passed, or when the symbol's layer is missing from the drawing.
					CADLayer drawLayer = dr.Layers[ layerID ];


					if ( ( layer == drawLayer ) || ( layer == null ) || ( drawLayer == null ) )
					{
						if ( layer != null )
							layer.Apply();

						// Push/pop keeps this symbol's transform from leaking into later symbols.
						// OpenGL post-multiplies, so vertices are scaled first, then rotated, then
						// translated.
						OpenGL.glPushMatrix();

						Position.Apply();
						Rotation.Apply();
						Scale.Apply();

						// When the parent color is in use, the current GL color set by the layer
						// or parent stays in effect.
						if ( !useParentColor && color != null )
							color.Apply();

						DrawObject( WithNames, dr );

						OpenGL.glPopMatrix();
					}
				}

				public virtual void DrawSelection( bool WithNames, CADDrawing dr, CADLayer layer )
					{
					CADLayer drawLayer = dr.Layers[ layerID ];

					// The selection box is drawn only in the pass for the symbol's own layer. A
					// null layer draws nothing.
					if ( ( layer == drawLayer ) && ( Selected ) )
						{
						OpenGL.glPushMatrix();

						if ( Position != null )
							OpenGL.glTranslated( Position.X, Position.Y, Position.Z );

						if ( Rotation != null )
							Rotation.Apply();

						if ( Scale != null )
							Scale.Apply();

						// Lighting is off so the box shows in the plain selection color. It is
						// re-enabled unconditionally afterwards.
						OpenGL.glDisable( OpenGL.GL_LIGHTING );
						GetRange().DrawRange( dr.SelectedColor );
						OpenGL.glEnable( OpenGL.GL_LIGHTING );

						OpenGL.glPopMatrix();
						}
					}

				/// <summary>
				///  Actually draws the object at current coordinates
				/// </summary>
				public virtual void DrawObject( bool WithNames, CADDrawing dr )
				{
				}
			#endregion

			/// <summary>
			/// Returns the range of the symbol;
			/// </summary>
			///<returns>
			///</returns>
			public virtual Range GetRange()
				{
				// Default extent is a unit cube centred on the origin. Subclasses override it with
				// their real size.
				return new Range( new Vertex( -0.5, -0.5, -0.5 ), new Vertex( 0.5, 0.5, 0.5 ) );
				}

			#region transform
				public void Move( Vertex V )
					{
					Position += V;
					}
			#endregion

			#region ConnectionPoints
				/// <summary>
				/// m is the accumulated transform of the enclosing symbols. The point is added only
				/// when the connectionPoint flag is set.
				/// </summary>
				public virtual void GetConnectionPoints( ArrayList ConnectionPoints, Matrix m )
					{
					if ( connectionPoint )
						ConnectionPoints.Add( m.TransformVertex( Position ) );
					}
			#endregion

			#region SetVertices
				/// <summary>
				/// Resets the transform. The first point sets the position and the second turns the
				/// rotation towards it. Returns 0 for no points, 1 for one or two, and 2 for three
				/// or more.
				/// </summary>
				public virtual int SetVertices( Position [] p )
					{
					InitValues();
					if ( p.Length > 0 ) 
						Position = p[0];
					if ( p.Length > 1 )
						Rotation = Position.RotatedTo( p[1] );
					if ( p.Length > 2 )
						return 2;
					if ( p.Length >= 1 )
						return 1;
					return 0;
					}
				#endregion
		}
}
