/*
 * Keeps an open sequence of 3D points as a RevitGeometry, with list-style editing, a clamping
 * indexer, and binary read and write of a count followed by the points. Move and Rotate apply the
 * transform to the whole PointArray. IsNearGeometry compares shapes by shifting the source's
 * points so that its first point lands on this polyline's first point. Copy and Clone give the new
 * object its own cloned PointArray.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using DotCAD.Math;

namespace SelveFen.Geometries
{
	public class RevitPolyLine : RevitGeometry
	{
		private DotCAD.Math.PointArray points;

		public RevitPolyLine()
		{
			points = new DotCAD.Math.PointArray();
		}

		public int Count
		{
			get
			{
				int ii = points.Count;
				GC.KeepAlive(this);
				return ii;
			}
		}

		/// <summary>
		/// Out-of-range indexes are clamped instead of throwing. With three points, index -2
		/// returns the first point and index 7 returns the third. With no points the indexer
		/// returns Point.Empty.
		/// </summary>
		[IndexerName("Point")]
		public DotCAD.Math.Point this[int index]
		{
			get
			{
				if (0 == points.Count)
				{
					DotCAD.Math.Point empty = DotCAD.Math.Point.Empty;
					GC.KeepAlive(this);
					return empty;
				}
				if (index < 0)
				{
					DotCAD.Math.Point p = points[0];
					GC.KeepAlive(this);
					return p;
				}
				if (index >= points.Count)
				{
					DotCAD.Math.Point p2 = points[points.Count - 1];
					GC.KeepAlive(this);
					return p2;
				}
				DotCAD.Math.Point p3 = points[index];
				GC.KeepAlive(this);
				return p3;
			}
		}

		public DotCAD.Math.PointArray Points
		{
			get
			{
				return points;
			}
		}

		public override GeometryTypes GeometryType	// <remarks>RO</remarks>
		{
			get
			{
				return GeometryTypes.PolyLine;
			}
		}

		public override uint MaterialColor
		{
			get
			{
				return 0;
			}
		}

		public void Add(DotCAD.Math.Point point)
		{
			points.Add(point);
			GC.KeepAlive(this);
			return;
		}

		public void Insert(int index, DotCAD.Math.Point point)
		{
			points.Insert(index, point);
			GC.KeepAlive(this);
			return;
		}

		public void RemoveAt(int index)
		{
			points.RemoveAt(index);
			GC.KeepAlive(this);
			return;
		}

		public void Clear()
		{
			points.Clear();
			GC.KeepAlive(this);
			return;
		}

		/// <summary>
		/// Reads the count and then that many points; a count of zero or less adds no points.
		/// </summary>
		public override void Read(BinaryReader reader, uint version)
		{
			base.Read(reader, version);

			int iCount = reader.ReadInt32();

			if (0 < iCount)
			{
				for (int i = iCount; 0 < i; i--)
				{
					DotCAD.Math.Point piPoint = Calc.ReadPoint(reader);
					points.Add(piPoint);
				}
			}
			GC.KeepAlive(this);
			return;
		}

		/// <summary>
		/// The type byte comes before the base data. A reader that reads one byte, passes it to
		/// RevitGeometry.CreateGeometry and then calls Read on the result, as the profile loops in
		/// RevitFilledRegion and RevitRevolution do, can therefore rebuild this object.
		/// </summary>
		public override void Write(BinaryWriter writer, uint version)
		{
			writer.Write((byte)GeometryType);
			base.Write(writer, version);

			writer.Write(points.Count);


			for (int i = 0; i < points.Count; i++)
			{
				DotCAD.Math.Point piPoint = points[i];

				Calc.WritePoint(writer, piPoint);
			}
			GC.KeepAlive(this);
			return;
		}

		public override void Move(DotCAD.Math.Point vector)
		{
			points.Move(vector);

			GC.KeepAlive(this);
			return;
		}

		public override void Rotate(DotCAD.Math.Matrix matrix)
		{
			points.Rotate(matrix);

			GC.KeepAlive(this);
			return;
		}

		/// <summary>
		/// Point counts must be equal, and the points are then compared one by one after the first
		/// points are aligned. With self (0,0,0),(1,0,0) and source (5,5,0),(6,5,0), the offset is
		/// (-5,-5,0) and the shifted copy equals self, so the two match. When isCheckPosition is
		/// set they do not match, because the first points differ.
		/// </summary>
		public override bool IsNearGeometry(RevitGeometry source, bool isCheckPosition)
		{
			RevitPolyLine cSource = (RevitPolyLine)source;

			int iSelfCount = points.Count;
			GC.KeepAlive(this);
			if (cSource.points.Count != iSelfCount)
			{
				GC.KeepAlive(this);
				return false;
			}

			// The comparison moves a clone, so the source's own points are left unchanged.
			DotCAD.Math.PointArray pointArray = cSource.points.Clone();

			if (isCheckPosition)
			{
				//  位置で確認

				DotCAD.Math.Point cSourcePoint1 = cSource[0];
				DotCAD.Math.Point cSelfPoint1 = this[0];

				if (!cSelfPoint1.IsNear(cSourcePoint1))
				{
					GC.KeepAlive(this);
					return false;
				}
			}

			DotCAD.Math.Point cSourcePoint2 = cSource[0];

			DotCAD.Math.Point cOffset = this[0] - cSourcePoint2;

			pointArray.Move(cOffset);

			if (!points.IsNear(pointArray))
			{
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}

		public override bool IsSupportedClass(uint version)
		{
			if (version < FileFormat.Version_4)
			{
				return false;
			}
			return true;
		}

		public override void Copy(RevitGeometry source)
		{
			base.Copy(source);

			if (!typeof(RevitPolyLine).IsInstanceOfType(source))
			{
				GC.KeepAlive(this);
				return;
			}
			RevitPolyLine piSource = (RevitPolyLine)source;
			// Cloning the array keeps later edits to either polyline from reaching the other.
			points = piSource.points.Clone();
			GC.KeepAlive(this);
			return;
		}

		public override RevitGeometry Clone()
		{
			RevitPolyLine piInstance = new RevitPolyLine();
			piInstance.Copy(this);
			return piInstance;
		}

	}
}
