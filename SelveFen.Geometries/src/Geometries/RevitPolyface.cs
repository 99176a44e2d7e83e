/*
 * Represents a planar loop as a DotCAD Polyface: an origin point, a normal and an in-plane vector
 * define a local frame, and the outline is a list of 2D vertices in that frame. CenterPoint,
 * Normal and Vector read straight from the Polyface, while Width and Height come from the spread
 * of the 2D vertices. Read and Write share one layout: three points, then a count and the
 * vertices. Move, Rotate, Tessellate and Copy delegate to the Polyface.
 */
using System;
using System.IO;
using DotCAD.Math;

namespace SelveFen.Geometries
{
	public class RevitPolyface : RevitLoop
	{

		private Polyface shape = new Polyface();

		public Polyface Shape
		{
			get { return shape; }
		}

		public override DotCAD.Math.Point CenterPoint	// <remarks>RO</remarks>
		{
			get
			{
				return shape.Point;
			}
		}

		public override DotCAD.Math.Point Normal	// <remarks>RO</remarks>
		{
			get
			{
				return shape.Normal;
			}
		}

		public override DotCAD.Math.Point Vector	// <remarks>RO</remarks>
		{
			get
			{
				return shape.Vector;
			}
		}

		public override GeometryTypes GeometryType	// <remarks>RO</remarks>
		{
			get
			{
				return GeometryTypes.Polyface;
			}
		}

		/// <summary>
		/// Width is the X span between Vertexs.Maximum() and Vertexs.Minimum(). If those return
		/// per-axis extremes, the vertices (0,0),(4,1),(2,3) give a Width of 4 and a Height of 3.
		/// </summary>
		public override double Width
		{
			get
			{
				DotCAD.Math.Point2D vMax = this.shape.Vertexs.Maximum();
				DotCAD.Math.Point2D vMin = this.shape.Vertexs.Minimum();
				GC.KeepAlive(this);
				return vMax.X - vMin.X;
			}
		}

		public override double Height
		{
			get
			{
				DotCAD.Math.Point2D vMax = this.shape.Vertexs.Maximum();
				DotCAD.Math.Point2D vMin = this.shape.Vertexs.Minimum();
				GC.KeepAlive(this);
				return vMax.Y - vMin.Y;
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

			DotCAD.Math.Point otPoint = Calc.ReadPoint(reader);
			shape.Point = otPoint;

			DotCAD.Math.Point otNormal = Calc.ReadPoint(reader);
			shape.Normal = otNormal;

			DotCAD.Math.Point otVector = Calc.ReadPoint(reader);
			shape.Vector = otVector;

			// A count of zero or less adds no vertices.
			int iVertexCount = reader.ReadInt32();

			if (0 < iVertexCount)
			{
				for (int i = iVertexCount; 0 < i; i--)
				{
					DotCAD.Math.Point2D vertex2D = Calc.ReadPoint2D(reader);
					shape.Vertexs.Add(vertex2D);
				}
			}
			GC.KeepAlive(this);
			return;
		}

		public override void Write(BinaryWriter writer, uint version)
		{
			base.Write(writer, version);

			Calc.WritePoint(writer, shape.Point);
			Calc.WritePoint(writer, shape.Normal);
			Calc.WritePoint(writer, shape.Vector);

			writer.Write(shape.Vertexs.Count);

			foreach (DotCAD.Math.Point2D piVertex2D in shape.Vertexs)
			{
				Calc.WritePoint2D(writer, piVertex2D);
			}
			GC.KeepAlive(this);
			return;
		}

		public override void Move(DotCAD.Math.Point vector)
		{
			shape.Move(vector);

			GC.KeepAlive(this);
			return;
		}

		public override void Rotate(DotCAD.Math.Matrix matrix)
		{
			shape.Rotate(matrix);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Two polyfaces match when the base check passes, their origins are near (checked only
		/// with isCheckPosition), their normals and vectors are parallel in either direction, and
		/// their 2D vertex lists are near.
		/// </summary>
		public override bool IsNearGeometry(RevitGeometry source, bool isCheckPosition)
		{
			if (!base.IsNearGeometry(source, isCheckPosition))
			{
				return false;
			}

			RevitPolyface piSource = (RevitPolyface)source;

			if (isCheckPosition)
			{
				DotCAD.Math.Polyface piSourcePolyface = piSource.shape;

				if (!shape.Point.IsNear(piSourcePolyface.Point))
				{
					GC.KeepAlive(this);
					return false;
				}
			}

			DotCAD.Math.Polyface piSourcePolyface2 = piSource.shape;

			// The Abs turns a dot product of -1, from a flipped normal, into 1, so a polyface
			// facing the other way still passes.
			if (!DotCAD.Math.Calc.IsNearValue(Math.Abs(DotCAD.Math.Point.Dot(shape.Normal, piSourcePolyface2.Normal)), 1.0))
			{
				GC.KeepAlive(this);
				return false;
			}

			DotCAD.Math.Polyface piSourcePolyface3 = piSource.shape;

			if (!DotCAD.Math.Calc.IsNearValue(Math.Abs(DotCAD.Math.Point.Dot(shape.Vector, piSourcePolyface3.Vector)), 1.0))
			{
				GC.KeepAlive(this);
				return false;
			}

			DotCAD.Math.Polyface piSourcePolyface4 = piSource.shape;

			// The vertices are compared as plain 2D coordinates, without being mapped through
			// either frame.
			if (!shape.Vertexs.IsNear(piSourcePolyface4.Vertexs))
			{
				GC.KeepAlive(this);
				return false;
			}

			return true;
		}

		public override DotCAD.Math.PointArray Tessellate()
		{
			DotCAD.Math.PointArray piPoints = shape.GetPoints();
			GC.KeepAlive(this);
			return piPoints;
		}

		public override void Copy(RevitGeometry source)
		{
			base.Copy(source);

			if (!typeof(RevitPolyface).IsInstanceOfType(source))
			{
				GC.KeepAlive(this);
				return;
			}
			RevitPolyface piSource = (RevitPolyface)source;
			// Copies into the existing Polyface instead of replacing the reference, so this object
			// keeps its own Polyface instance.
			this.shape.Copy(piSource.shape);
			GC.KeepAlive(this);
			return;
		}

		public override RevitGeometry Clone()
		{
			RevitPolyface piInstance = new RevitPolyface();
			piInstance.Copy(this);
			return piInstance;
		}
	}
}
