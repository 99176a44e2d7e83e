/*
 * Wraps a straight segment, held in a DotCAD Line, as a RevitCurve, exposing its endpoints,
 * direction and length, and serialises the two endpoints after the base data. Move, Rotate,
 * Project and Tessellate delegate to the Line, and Copy and Clone take the Line from another
 * RevitLine.
 */
using System;
using System.IO;
using DotCAD.Math;

namespace SelveFen.Geometries
{
	public class RevitLine : RevitCurve
	{
		public DotCAD.Math.Line Shape;

		public override GeometryTypes GeometryType	// <remarks>RO</remarks>
		{
			get
			{
				return GeometryTypes.Line;
			}
		}

		public override DotCAD.Math.Point PointS
		{
			get
			{
				return Shape.S;
			}
		}

		public override DotCAD.Math.Point PointE
		{
			get
			{
				return Shape.E;
			}
		}

		/// <summary>
		/// The start and end tangents are the same unit vector from S toward E, since a straight
		/// segment does not change direction.
		/// </summary>
		public override DotCAD.Math.Point VectorS
		{
			get
			{
				DotCAD.Math.Point v = Shape.E - Shape.S;
				DotCAD.Math.Point r = v.UnitVector();
				GC.KeepAlive(this);
				return r;
			}
		}

		public override DotCAD.Math.Point VectorE
		{
			get
			{
				DotCAD.Math.Point v = Shape.E - Shape.S;
				DotCAD.Math.Point r = v.UnitVector();
				GC.KeepAlive(this);
				return r;
			}
		}

		public override double Length
		{
			get
			{
				double r = Shape.Length();
				GC.KeepAlive(this);
				return r;
			}
			// Setting the length keeps S fixed and moves E to S plus Shape.Vector scaled by the
			// value. With S at (0,0,0), Vector (1,0,0) and a value of 5, E becomes (5,0,0).
			set
			{
				DotCAD.Math.Point v = Shape.Vector * value;
				DotCAD.Math.Point s = Shape.S + v;
				Shape.E = s;
				GC.KeepAlive(this);
			}
		}

		public override uint MaterialColor
		{
			get
			{
				return 0;
			}
		}

		public override void Read(BinaryReader reader, uint version)
		{
			base.Read(reader, version);

			DotCAD.Math.Point s = Calc.ReadPoint(reader);
			Shape.S = s;

			DotCAD.Math.Point e = Calc.ReadPoint(reader);
			Shape.E = e;

			GC.KeepAlive(this);
			return;
		}

		public override void Write(BinaryWriter writer, uint version)
		{
			base.Write(writer, version);

			Calc.WritePoint(writer, Shape.S);
			Calc.WritePoint(writer, Shape.E);

			GC.KeepAlive(this);
			return;
		}

		public override void Move(DotCAD.Math.Point vector)
		{
			Shape.Move(vector);

			GC.KeepAlive(this);
			return;
		}

		public override void Rotate(DotCAD.Math.Matrix matrix)
		{
			Shape.Rotate(matrix);

			GC.KeepAlive(this);
			return;
		}

		/// <summary>
		/// Two lines match when the base check passes, their midpoints are near (checked only when
		/// isCheckPosition is set), and the dot product of their Shape.Vector values is near 1.0. A
		/// reversed line gives a dot product of the opposite sign and is rejected, unlike the
		/// rectangle and polyface checks, which compare absolute values.
		/// </summary>
		public override bool IsNearGeometry(RevitGeometry source, bool isCheckPosition)
		{
			if (!base.IsNearGeometry(source, isCheckPosition))
			{
				return false;
			}

			RevitLine piSource = (RevitLine)source;

			if (isCheckPosition)
			{
				//  位置で確認

				DotCAD.Math.Point middleSource = piSource.Shape.Middle;
				DotCAD.Math.Point middleSelf = this.Shape.Middle;

				if (!middleSelf.IsNear(middleSource))
				{
					GC.KeepAlive(this);
					return false;
				}
			}

			// 向きで確認
			DotCAD.Math.Point piSourceVector = piSource.Shape.Vector;

			if (!DotCAD.Math.Calc.IsNearValue(DotCAD.Math.Point.Dot(Shape.Vector, piSourceVector), 1.0))
			{
				GC.KeepAlive(this);
				return false;
			}

			return true;
		}

		public override DotCAD.Math.Point Project(DotCAD.Math.Point point)
		{
			DotCAD.Math.Point piAnswer = Shape.Project(point);
			GC.KeepAlive(this);
			return piAnswer;
		}

		/// <summary>
		/// Two points, start then end, are enough to trace a straight segment.
		/// </summary>
		public override DotCAD.Math.PointArray Tessellate()
		{
			DotCAD.Math.PointArray piPoints = new DotCAD.Math.PointArray();
			piPoints.Add(Shape.S);
			piPoints.Add(Shape.E);
			GC.KeepAlive(this);
			return piPoints;
		}

		/// <summary>
		/// For a source of another type only the base data is copied, and Shape keeps its current
		/// value.
		/// </summary>
		public override void Copy(RevitGeometry source)
		{
			base.Copy(source);

			if (!typeof(RevitLine).IsInstanceOfType(source))
			{
				GC.KeepAlive(this);
				return;
			}

			Shape = ((RevitLine)source).Shape;
		}

		public override RevitGeometry Clone()
		{
			RevitLine piInstance = new RevitLine();
			piInstance.Copy(this);
			return piInstance;
		}
	}
}
