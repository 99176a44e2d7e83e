/*
 * Represents a rectangular loop as a DotCAD Rectangle given by a center, a normal, a width
 * direction, a width and a height. The loop properties read directly from that Rectangle. Read and
 * Write exchange the same five values, in the same order, after the base data. IsNearGeometry
 * accepts reversed normal or width directions, and Tessellate takes the edge points from the
 * Rectangle.
 */
using System;
using System.IO;
using DotCAD.Math;

namespace SelveFen.Geometries
{
	public class RevitRectangle : RevitLoop
	{
		public DotCAD.Math.Rectangle Shape;

		public override DotCAD.Math.Point CenterPoint	// <remarks>RO</remarks>
		{
			get
			{
				return Shape.Center;
			}
		}

		public override DotCAD.Math.Point Normal	// <remarks>RO</remarks>
		{
			get
			{
				return Shape.Normal;
			}
		}

		public override DotCAD.Math.Point Vector	// <remarks>RO</remarks>
		{
			get
			{
				return Shape.Vector;
			}
		}

		public override GeometryTypes GeometryType	// <remarks>RO</remarks>
		{
			get
			{
				return GeometryTypes.Rectangle;
			}
		}

		public override double Width	// <remarks>RO</remarks>
		{
			get
			{
				return Shape.Width;
			}
		}

		public override double Height	// <remarks>RO</remarks>
		{
			get
			{
				return Shape.Height;
			}
		}

		public override uint MaterialColor
		{
			get
			{
				return 0;
			}
		}

		/// <summary>
		/// The fields must stay in this order, three points and then two doubles, to match Write.
		/// </summary>
		public override void Read(BinaryReader reader, uint version)
		{
			base.Read(reader, version);

			DotCAD.Math.Point vc = Calc.ReadPoint(reader);			//'中心点
			Shape.Center = vc;

			DotCAD.Math.Point vn = Calc.ReadPoint(reader);			//'法線ベクトル
			Shape.Normal = vn;

			DotCAD.Math.Point vv = Calc.ReadPoint(reader);			//'幅ベクトル
			Shape.Vector = vv;

			Shape.Width = reader.ReadDouble();						//'幅
			Shape.Height = reader.ReadDouble();						//'高さ

			GC.KeepAlive(this);
			return;
		}

		public override void Write(BinaryWriter writer, uint version)
		{
			base.Write(writer, version);

			Calc.WritePoint(writer, Shape.Center);
			Calc.WritePoint(writer, Shape.Normal);
			Calc.WritePoint(writer, Shape.Vector);

			writer.Write(Shape.Width);
			writer.Write(Shape.Height);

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
		/// The center is compared only when isCheckPosition is set. The absolute dot product means
		/// a normal of (0,0,1) against (0,0,-1) gives 1 and still matches, and the width vectors
		/// are treated the same way. Width and height are then compared as plain values.
		/// </summary>
		public override bool IsNearGeometry(RevitGeometry source, bool isCheckPosition)
		{
			if (!base.IsNearGeometry(source, isCheckPosition))
			{
				return false;
			}

			RevitRectangle piSource = (RevitRectangle)source;

			if (isCheckPosition && !Shape.Center.IsNear(piSource.Shape.Center))
			{
				GC.KeepAlive(this);
				return false;
			}

			if (!DotCAD.Math.Calc.IsNearValue(System.Math.Abs(DotCAD.Math.Point.Dot(Shape.Normal, piSource.Shape.Normal)), 1.0))
			{
				GC.KeepAlive(this);
				return false;
			}

			if (!DotCAD.Math.Calc.IsNearValue(System.Math.Abs(DotCAD.Math.Point.Dot(Shape.Vector, piSource.Shape.Vector)), 1.0))
			{
				GC.KeepAlive(this);
				return false;
			}

			if (!DotCAD.Math.Calc.IsNearValue(Shape.Width, piSource.Shape.Width))
			{
				GC.KeepAlive(this);
				return false;
			}

			if (!DotCAD.Math.Calc.IsNearValue(Shape.Height, piSource.Shape.Height))
			{
				GC.KeepAlive(this);
				return false;
			}

			return true;
		}

		public override DotCAD.Math.PointArray Tessellate()
		{
			DotCAD.Math.PointArray piPoints = Shape.GetEdgePointArray();
			GC.KeepAlive(this);
			return piPoints;
		}

		public override void Copy(RevitGeometry source)
		{
			base.Copy(source);

			if (!typeof(RevitRectangle).IsInstanceOfType(source))
			{
				GC.KeepAlive(this);
				return;
			}

			// For a source of another type, Shape is not changed and only the base data is copied.
			Shape = ((RevitRectangle)source).Shape;
		}

		public override RevitGeometry Clone()
		{
			RevitRectangle piInstance = new RevitRectangle();
			piInstance.Copy(this);
			return piInstance;
		}
	}
}
