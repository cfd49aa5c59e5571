/*
 * Adds hydraulic attributes to a connection point: layer types, a type string, a geometric
 * correction value, an identifier and a visibility flag. All are kept in private fields and
 * carried through the ISerializable constructor and GetObjectData. Drawing, range and vertex
 * handling come unchanged from ConnectionPoint.
 */
using System;
using CsGL.OpenGL;
using LorviRen.Base;

namespace LorviRen.Symbols
{
	[Serializable]
	public class HydConnection : ConnectionPoint
		{
			#region variables
				/// <summary>
				/// The defaults "ALL" and "NEUTRAL" apply to new instances; the deserializing
				/// constructor overwrites them with the stored values.
				/// </summary>
				private string layerTypes = "ALL";

				private string type = "NEUTRAL";

				private double geoCorrection;

				private string _id;

				private bool visible;

			#endregion

			#region contructor
				/// <summary>
				/// Runs the base constructor chain, whose InitSymbol override marks the symbol as a
				/// connection point and names it after the type.
				/// </summary>
				public HydConnection()
					{
					}
			#endregion

			#region properties

			public string LayerTypes
				{
				get
					{
					return layerTypes;
					}
				// These setters only store the value. Unlike BaseSymbol's Name or Position, they
				// raise no SymbolChange.
				set
					{
					layerTypes = value;
					}
				}
				
			public string Type
				{
				get
					{
					return type;
					}
				set
					{
					type = value;
					}
				}
				
			public double GeoCorrection
				{
				get
					{
					return geoCorrection;
					}
				set
					{
					geoCorrection = value;
					}
				}
				
			public string Id
				{
				get
					{
					return _id;
					}
				set
					{
					_id = value;
					}
				}
				
			public bool Visible
				{
				get
					{
					return visible;
					}
				set
					{
					visible = value;
					}
				}
				
			#endregion

			#region deserialize
				/// <summary>
				/// Reads the five keys written by GetObjectData. The key names must match exactly,
				/// and a stream lacking one makes the SerializationInfo getter throw.
				/// </summary>
				public HydConnection( System.Runtime.Serialization.SerializationInfo si,System.Runtime.Serialization.StreamingContext sct ) : base ( si, sct )
					{
					Id = si.GetString( "Id" );
					layerTypes = si.GetString( "LayerTypes" );
					Type = si.GetString( "Type" );
					geoCorrection = si.GetDouble( "GeoCorrection" );
					visible = si.GetBoolean( "Visible" );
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
					info.AddValue( "Id", Id );
					info.AddValue( "LayerTypes", layerTypes );
					info.AddValue( "Type", Type );
					info.AddValue( "GeoCorrection", geoCorrection );
					info.AddValue( "Visible", visible );
					}
				#endregion
		}
}
