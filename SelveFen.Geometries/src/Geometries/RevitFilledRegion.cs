/*
 * Represents a region bounded by a list of profile loops, with a placement frame (base point,
 * normal, vector) and a filled flag, on top of the RevitSolid base. Read and Write share one
 * binary layout: the base data, three points, a profile count, each profile, and then the flag, so
 * a change to the order in one must be mirrored in the other. Move and Rotate pass the transform
 * to the base and to each profile loop. Copy and Clone duplicate the loops one by one, and
 * IsNearGeometry compares the frame, the loops in list order, and the flag.
 */
using System;
using DotCAD.Math;
using System.Collections.Generic;
using System.IO;

namespace SelveFen.Geometries
{
	public class RevitFilledRegion : RevitSolid
	{
		/// <summary>
		/// Owns the boundary loops. Copy fills this list with clones rather than with the source's
		/// loop objects.
		/// </summary>
		private List<RevitLoop> profiles = new List<RevitLoop>();
		private bool filled;
		public List<RevitLoop> Profiles
		{
			get { return profiles; }
		}

		public bool Filled
		{
			get { return filled; }
			set { filled = value; }
		}

		private DotCAD.Math.Point BasePoint;
		private DotCAD.Math.Point Normal;
		private DotCAD.Math.Point Vector;
		public override GeometryTypes GeometryType	// <remarks>RO</remarks>
		{
			get
			{
				return GeometryTypes.FilledRegion;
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
		/// Reads the placement frame, then a count-prefixed list in which each entry starts with a
		/// type byte that is passed to RevitGeometry.CreateGeometry. An entry whose byte yields
		/// null consumes only that byte. An entry that reads as something other than a RevitLoop is
		/// consumed from the stream but not kept, so Profiles can end up shorter than the stored
		/// count. A count of zero or less reads no entries before the flag.
		/// </summary>
		public override void Read(BinaryReader reader, uint version)
		{
			base.Read(reader, version);

			DotCAD.Math.Point iPoint0 = Calc.ReadPoint(reader);
			this.BasePoint = iPoint0;

			DotCAD.Math.Point iPoint1 = Calc.ReadPoint(reader);
			this.Normal = iPoint1;

			DotCAD.Math.Point iPoint2 = Calc.ReadPoint(reader);
			this.Vector = iPoint2;

			int iProfileNum = reader.ReadInt32();
			if (0 < iProfileNum)
			{
				for (int j = iProfileNum; 0 < j; j--)
				{
					Byte iType = reader.ReadByte();
					RevitGeometry cGeometry = RevitGeometry.CreateGeometry(iType);
					if (null != cGeometry)
					{
						cGeometry.Read(reader, version);
						RevitLoop cLoop = cGeometry as RevitLoop;
						if (null != cLoop)
						{
							this.profiles.Add(cLoop);
						}
					}
				}
			}
			this.filled = reader.ReadBoolean();
			GC.KeepAlive(this);
			return;
		}

		/// <summary>
		/// Emits the fields in the order Read consumes them; the count is the current list size, so
		/// it matches the profiles written after it.
		/// </summary>
		public override void Write(BinaryWriter writer, uint version)
		{
			base.Write(writer, version);

			Calc.WritePoint(writer, this.BasePoint);
			Calc.WritePoint(writer, this.Normal);
			Calc.WritePoint(writer, this.Vector);

			writer.Write(this.profiles.Count);
			foreach (RevitLoop cProfile in this.profiles)
			{
				cProfile.Write(writer, version);
			}
			writer.Write(this.filled);
			GC.KeepAlive(this);
			return;
		}

		public override void Move(DotCAD.Math.Point vector)
		{
			base.Move(vector);

			foreach (RevitLoop cProfile in this.profiles)
			{
				cProfile.Move(vector);
			}
			GC.KeepAlive(this);
			return;
		}

		public override void Rotate(DotCAD.Math.Matrix matrix)
		{
			base.Rotate(matrix);

			foreach (RevitLoop cProfile in this.profiles)
			{
				cProfile.Rotate(matrix);
			}
			GC.KeepAlive(this);
			return;
		}

		public override void Copy(RevitGeometry source)
		{
			base.Copy(source);

			RevitFilledRegion piCopySource = source as RevitFilledRegion;
			if (null != piCopySource)
			{
				this.BasePoint = piCopySource.BasePoint;
				this.Normal = piCopySource.Normal;
				this.Vector = piCopySource.Vector;

				this.profiles.Clear();
				foreach (RevitLoop iProfile in piCopySource.profiles)
				{
					this.profiles.Add((RevitLoop)iProfile.Clone());
				}
				this.filled = piCopySource.filled;
				GC.KeepAlive(this);
				return;
			}
			GC.KeepAlive(this);
			return;
		}

		public override RevitGeometry Clone()
		{
			RevitFilledRegion piInstance = new RevitFilledRegion();
			piInstance.Copy(this);
			return piInstance;
		}

		/// <summary>
		/// isCheckPosition is not consulted here: the frame points are always compared, and each
		/// loop is compared by index with position checking on, so the same loops in a different
		/// order do not match.
		/// </summary>
		public override bool IsNearGeometry(RevitGeometry geometry, bool isCheckPosition)
		{
			RevitFilledRegion iCompare = geometry as RevitFilledRegion;
			if (null == iCompare)
			{
				return false;
			}
			if (!this.BasePoint.IsNear(iCompare.BasePoint))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (!this.Normal.IsNear(iCompare.Normal))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (!this.Vector.IsNear(iCompare.Vector))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (this.profiles.Count != iCompare.profiles.Count)
			{
				GC.KeepAlive(this);
				return false;
			}
			for (int j = 0; j < this.profiles.Count; j++)
			{
				if (!this.profiles[j].IsNearGeometry(iCompare.profiles[j], true))
				{
					return false;
				}
			}
			if (this.filled != iCompare.filled)
			{
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Format versions below FileFormat.Version_4 report this class as unsupported.
		/// </summary>
		public override bool IsSupportedClass(uint version)
		{
			if (version < FileFormat.Version_4)
			{
				return false;
			}
			return true;
		}


	}
}
