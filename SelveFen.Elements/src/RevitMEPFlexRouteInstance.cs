/*
 * Keeps a route's path as a point list stored after the base element's data in the binary stream,
 * and moves or rotates it with the element. Read and Write use the same order: base data, then the
 * count, then the points. Read appends to the list without clearing it.
 */
using System.IO;

using DotCAD.Math;
using SelveFen.Documents;

namespace SelveFen.Elements
{
	/// <summary>
	/// RevitMEPFlexRouteInstanceクラス。
	/// </summary>
	public abstract class RevitMEPFlexRouteInstance : RevitMEPRouteInstance
	{
		protected PointArray points;

		public RevitMEPFlexRouteInstance()
		{
			this.points = new PointArray();
		}

		public PointArray Points
		{
			get { return points; }
		}

		/// <summary>
		/// Point count comes first as a 32-bit integer; a count of zero or less reads no points.
		/// </summary>
		public override void Read(BinaryReader reader, uint version)
		{
			base.Read(reader, version);
			int cnt = reader.ReadInt32();
			if (0 < cnt)
			{
				// The loop runs cnt times. For cnt 3, the pre-decrement yields 2, 1 and 0, so it
				// stops after the third point.
				do
				{
					Point point = Calc.ReadPoint(reader);
					this.points.Add(point);
				} while (0 < --cnt);
			}
		}

		public override void Write(BinaryWriter writer, uint version)
		{
			base.Write(writer, version);
			writer.Write(this.points.Count);
			foreach (Point point in this.points)
			{
				Calc.WritePoint(writer, point);
			}
		}

		public override void Move(Point vector)
		{
			base.Move(vector);
			this.points.Move(vector);
		}

		public override void Rotate(Matrix matrix)
		{
			base.Rotate(matrix);
			this.points.Rotate(matrix);
		}
	}
}
