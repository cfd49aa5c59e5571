/*
 * Represents a circular arc with a centre (Position), a Radius and start and end angles in
 * radians, drawn counterclockwise around the local origin. SetVertices builds it from picked
 * points in the order centre, start point, end point. Until an end is set the arc is a full turn,
 * and a radius line to the start point is drawn as well. The angle setters wrap values into 0 to
 * 2π, and the mirror methods rebuild both angles through those setters.
 */
using System;
using System.Runtime.Serialization;
using CsGL.OpenGL;
using LorviRen.Base;

namespace LorviRen.Symbols.TwoD
{
	[Serializable]
	public class Arc : Symbol2D
	{
		public double Radius
		{
			get => _radius;
			set
			{
				_radius = value;
				OnSymbolChange();
			}
		}

		public double StartAngle
		{
			get => _startAngle;
			set
			{
				_startAngle = NormalizeDegrees(value);
				OnSymbolChange();
			}
		}

		public double EndAngle
		{
			get => _endAngle ?? 2 * Math.PI;
			set
			{
				_endAngle = NormalizeDegrees(value);
				OnSymbolChange();
			}
		}

		/// <summary>
		/// Adds or subtracts 2π until the value lies between 0 and 2π. For example, -π/2 becomes
		/// 3π/2, while exactly 2π is kept.
		/// </summary>
		private static double NormalizeDegrees(double value)
		{
			while (value > 2 * Math.PI)
				value -= 2 * Math.PI;
			while (value < 0)
				value += 2 * Math.PI;

			return value;
		}

		private double _radius = 1.0;
		private double _startAngle;
		private double? _endAngle;

		public Arc()
		{
		}


		public Arc(SerializationInfo si, StreamingContext sct)
			: base(si, sct)
		{
			var x = si.GetDouble("X_Center");
			var y = si.GetDouble("Y_Center");
			var z = si.GetDouble("Z_Center");

			Position = new Position(x, y, z);

			_startAngle = si.GetDouble("startAngle");
			_endAngle = si.GetDouble("endAngle");

			_radius = si.GetDouble("radius");
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);

			info.AddValue("X_Center", Position.X);
			info.AddValue("Y_Center", Position.Y);
			info.AddValue("Z_Center", Position.Z);

			info.AddValue("startAngle", _startAngle);
			// Writes EndAngle rather than the field, so an unset end is stored as 2π. A
			// deserialized arc therefore always has _endAngle set and draws no radius line.
			info.AddValue("endAngle", EndAngle);

			info.AddValue("radius", _radius);
		}

		public override void Draw2DObject(bool withNames, CADDrawing dr)
		{
			if (!_endAngle.HasValue)
			{
				OpenGL.glBegin(OpenGL.GL_LINE_STRIP);
				DrawPosition(new Position(0, 0, 0));
				DrawPosition(StartPoint - Position);
				OpenGL.glEnd();
			}

			DrawCircle();
		}

		public Position StartPoint => Position + new Position(Math.Cos(_startAngle) * Radius, Math.Sin(_startAngle) * Radius, 0);
		

		private void DrawCircle()
		{
			OpenGL.glBegin(OpenGL.GL_LINE_STRIP);
			// Uses 36 segments per whole unit of radius, with a minimum of 36. A radius of 2.5
			// truncates to 2, giving 72 segments and 73 vertices.
			var points = Math.Max(36, (int)Radius * 36);

			var endAngle = EndAngle;
			// Moves the end past the start so the sweep runs counterclockwise. A start of 3π/2 and
			// an end of π/2 sweep from 3π/2 to 5π/2, which is half a turn.
			while (endAngle < _startAngle)
				endAngle += 2 * Math.PI;

			var totalAngle = endAngle - _startAngle;

			for (var i = 0; i <= points; i++)
			{
				var angle = _startAngle + totalAngle * i / points;
				OpenGL.glVertex3d(Radius * Math.Cos(angle), Radius * Math.Sin(angle), 0);
			}

			OpenGL.glEnd();
		}

		/// <summary>
		/// Gives the direction from Position to point. Near-vertical vectors give ±π/2, or 0 when Y
		/// is also 0. Otherwise, atan(Y/X) is shifted by π when X ≤ 0, so (-1, 1) gives 3π/4 and
		/// (1, -1) gives -π/4.
		/// </summary>
		private double GetAngle(Position point)
		{
			if (Position == null || point == null)
				return 0;

			var vector = point - Position;

			return Math.Abs(vector.X) < 0.001 
				? Math.PI / 2 * Math.Sign(vector.Y)
				: Math.Atan(vector.Y / vector.X) + (vector.X <= 0 ? Math.PI : 0);
		}

		private void DrawPosition(Position p)
		{
			if (p == null)
				return;
			OpenGL.glVertex3d(p.X, p.Y, p.Z);
		}

		public override Range GetRange()
		{
			return new Range(new LorviRen.Base.Vertex(0, 0, 0), new LorviRen.Base.Vertex(1, 1, 0));
		}

		public override int SetVertices(Position[] p)
		{
			InitValues();
			if (p.Length >= 1)
				Position = p[0];

			if (p.Length >= 2)
			{
				// Assigned to the field directly, so the angle is not wrapped into 0 to 2π.
				_startAngle = GetAngle(p[1]);
				Radius = (p[1] - Position).Length;
			}

			if (p.Length >= 3)
			{
				_endAngle = GetAngle(p[2]);
			}

			// Four or more points return 2, one to three return 1, and none returns 0.
			if (p.Length > 3)
				return 2;
			if (p.Length > 0)
				return 1;

			return 0;
		}

		public override void TryMirrorHorizontallyInternal()
		{
			// The end is saved before it is overwritten. A start of 0 and an end of π/2 become a
			// start of π/2 and an end of π.
			var oldEndAngle = EndAngle;
			EndAngle = Math.PI - StartAngle;
			StartAngle = Math.PI - oldEndAngle;
		}

		public override void TryMirrorVerticallyInternal()
		{
			// A start of 0 and an end of π/2 become an end of 0 and a start of 3π/2 after
			// wrapping.
			var oldEndAngle = EndAngle;
			EndAngle = -StartAngle;
			StartAngle = -oldEndAngle;
		}

		public override string ToString()
		{
			return string.Format("Arc - {0:f3} x {1:f3}", Scale.X, Scale.Y);
		}
	}
}
