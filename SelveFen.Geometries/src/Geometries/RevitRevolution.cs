/*
 * Describes a solid made by turning profile loops about an axis. It holds a placement frame (base
 * point, normal, vector), an axis given by a point and a direction, a start angle and a sweep
 * angle. Read and Write share a layout of five points, two doubles, and then count-prefixed
 * profiles, each led by a type byte. Move shifts only the position points and the profiles, while
 * Rotate also turns the directions. Copy clones each profile, and IsNearGeometry compares every
 * stored field and the profiles in order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DotCAD.Math;

namespace SelveFen.Geometries
{
	public class RevitRevolution : RevitSolid
	{
		/// <summary>
		/// Copy fills this list with clones, so a copied revolution does not share loop objects
		/// with its source.
		/// </summary>
		private List<RevitLoop> profiles = new List<RevitLoop>();
		public List<RevitLoop> Profiles
		{
			get { return profiles; }
		}

		public DotCAD.Math.Point BasePoint;
		public DotCAD.Math.Point Normal;
		public DotCAD.Math.Point Vector;

		/// <summary>
		/// The unit vector along Normal × Vector, which completes the frame. With Normal (0,0,1)
		/// and Vector (1,0,0), the cross product is (0,1,0).
		/// </summary>
		public DotCAD.Math.Point YVector
		{
			get
			{
				DotCAD.Math.Point _YVector = DotCAD.Math.Point.Cross(Normal, Vector);
				DotCAD.Math.Point piResult = _YVector.UnitVector();
				GC.KeepAlive(this);
				return piResult;
			}
		}

		public DotCAD.Math.Point RotatePoint;
		public DotCAD.Math.Point RotateAxis;
		public double StartAngle;
		public double SweepAngle;

		public override GeometryTypes GeometryType	// <remarks>RO</remarks>
		{
			get
			{
				return GeometryTypes.Revolution;
			}
		}

		public override void Read(BinaryReader reader, uint version)
		{
			base.Read(reader, version);

			DotCAD.Math.Point _BasePoint = Calc.ReadPoint(reader);
			BasePoint = _BasePoint;

			DotCAD.Math.Point _Normal = Calc.ReadPoint(reader);
			Normal = _Normal;

			DotCAD.Math.Point _Vector = Calc.ReadPoint(reader);
			Vector = _Vector;

			DotCAD.Math.Point _RotatePoint = Calc.ReadPoint(reader);
			RotatePoint = _RotatePoint;

			DotCAD.Math.Point _RotateAxis = Calc.ReadPoint(reader);
			RotateAxis = _RotateAxis;

			StartAngle = reader.ReadDouble();
			SweepAngle = reader.ReadDouble();

			// Each profile starts with a type byte for RevitGeometry.CreateGeometry. A null result
			// consumes only that byte, and a geometry that is not a RevitLoop is read from the
			// stream but dropped. A count of zero or less reads no profiles.
			int iCount = reader.ReadInt32();

			if (0 < iCount)
			{
				for (int j = iCount; 0 < j; j--)
				{
					byte iType = reader.ReadByte();
					RevitGeometry piGeometry = RevitGeometry.CreateGeometry(iType);
					if (null != piGeometry)
					{
						piGeometry.Read(reader, version);
						RevitLoop piLoop = piGeometry as RevitLoop;
						if (null != piLoop)
						{
							profiles.Add(piLoop);
						}
					}
				}
			}
			GC.KeepAlive(this);
			return;
		}

		/// <summary>
		/// The write order must mirror Read: five points, StartAngle, SweepAngle, and then the
		/// count and each profile.
		/// </summary>
		public override void Write(BinaryWriter writer, uint version)
		{
			base.Write(writer, version);

			Calc.WritePoint(writer, BasePoint);
			Calc.WritePoint(writer, Normal);
			Calc.WritePoint(writer, Vector);

			Calc.WritePoint(writer, RotatePoint);
			Calc.WritePoint(writer, RotateAxis);

			writer.Write(StartAngle);
			writer.Write(SweepAngle);

			writer.Write(profiles.Count);
			foreach (RevitLoop piLoop in profiles)
			{
				piLoop.Write(writer, version);
			}
			GC.KeepAlive(this);
			return;
		}

		/// <summary>
		/// Only BasePoint and RotatePoint are translated. Normal, Vector and RotateAxis are
		/// directions, which a translation does not change.
		/// </summary>
		public override void Move(DotCAD.Math.Point vector)
		{
			base.Move(vector);

			BasePoint.op_AdditionAssignment(vector);
			RotatePoint.op_AdditionAssignment(vector);

			foreach (RevitLoop piLoop in profiles)
			{
				piLoop.Move(vector);
			}
			GC.KeepAlive(this);
			return;
		}

		/// <summary>
		/// Unlike Move, the direction fields are also multiplied by the matrix, so the frame and
		/// the axis turn together with the points.
		/// </summary>
		public override void Rotate(DotCAD.Math.Matrix matrix)
		{
			base.Rotate(matrix);

			BasePoint.op_MultiplicationAssignment(matrix);
			Normal.op_MultiplicationAssignment(matrix);
			Vector.op_MultiplicationAssignment(matrix);

			RotatePoint.op_MultiplicationAssignment(matrix);
			RotateAxis.op_MultiplicationAssignment(matrix);

			foreach (RevitLoop piLoop in profiles)
			{
				piLoop.Rotate(matrix);
			}
			GC.KeepAlive(this);
			return;
		}

		/// <summary>
		/// A source of another type copies only the base data, leaving the frame, axis, angles and
		/// profiles unchanged.
		/// </summary>
		public override void Copy(RevitGeometry source)
		{
			base.Copy(source);

			RevitRevolution piCopySource = source as RevitRevolution;

			if (null != piCopySource)
			{
				BasePoint = piCopySource.BasePoint;
				Normal = piCopySource.Normal;
				Vector = piCopySource.Vector;

				RotatePoint = piCopySource.RotatePoint;
				RotateAxis = piCopySource.RotateAxis;

				StartAngle = piCopySource.StartAngle;
				SweepAngle = piCopySource.SweepAngle;

				profiles.Clear();
				foreach (RevitLoop piProfile in piCopySource.profiles)
				{
					profiles.Add((RevitLoop)piProfile.Clone());
				}
			}
			GC.KeepAlive(this);
			return;
		}

		public override RevitGeometry Clone()
		{
			RevitRevolution piInstance = new RevitRevolution();
			piInstance.Copy(this);
			return piInstance;
		}

		/// <summary>
		/// isCheckPosition is not used here. Points and directions are compared directly, without
		/// the absolute dot product used by the rectangle and polyface checks, so a reversed normal
		/// or axis does not match. The profiles must match in order, each with position checking,
		/// before the two angles are compared.
		/// </summary>
		public override bool IsNearGeometry(RevitGeometry geometry, bool isCheckPosition)
		{
			RevitRevolution piCompare = geometry as RevitRevolution;
			if (null == piCompare)
			{
				return false;
			}

			if (!BasePoint.IsNear(piCompare.BasePoint))
			{
				GC.KeepAlive(this);
				return false;
			}

			if (!Normal.IsNear(piCompare.Normal))
			{
				GC.KeepAlive(this);
				return false;
			}

			if (!Vector.IsNear(piCompare.Vector))
			{
				GC.KeepAlive(this);
				return false;
			}

			if (!RotatePoint.IsNear(piCompare.RotatePoint))
			{
				GC.KeepAlive(this);
				return false;
			}

			if (!RotateAxis.IsNear(piCompare.RotateAxis))
			{
				GC.KeepAlive(this);
				return false;
			}

			if (profiles.Count != piCompare.profiles.Count)
			{
				GC.KeepAlive(this);
				return false;
			}
			for (int i = 0; i < profiles.Count; i++)
			{
				if (!profiles[i].IsNearGeometry(piCompare.profiles[i], true))
				{
					return false;
				}
			}

			if (!DotCAD.Math.Calc.IsNearValue(StartAngle, piCompare.StartAngle))
			{
				GC.KeepAlive(this);
				return false;
			}

			if (!DotCAD.Math.Calc.IsNearValue(SweepAngle, piCompare.SweepAngle))
			{
				GC.KeepAlive(this);
				return false;
			}

			return true;
		}


	}
}
