/*
 * Models a member made by sweeping a profile loop along a curve, with a setback distance and a cut
 * normal at each end. The stream layout is the profile, the sweep curve, both setbacks and both
 * normals. Write keeps that order so Read can consume it.
 */
using System.IO;
using System.Windows.Forms;
using DotCAD.Math;

namespace SelveFen
{
	public class RevitSwept : RevitStructure
	{
		public RevitLoop Profile;
		public RevitCurve SweepCurve;
		public double StartSetBack;
		public double EndSetBack;
		public Point StartSetNormal;
		public Point EndSetNormal;
		
		public RevitSwept() : base() { }
		
		public override StructureTypes StructureType { get { return StructureTypes.Swept; } }

		public override void Read(BinaryReader reader, uint version)
		{
			byte loopType = reader.ReadByte();
			RevitPrimitive loopObj = RevitPrimitive.CreatePrimitive(loopType);
			if (loopObj != null) {
				loopObj.Read(reader, version);
				Profile = loopObj as RevitLoop;
			}
			byte sweepCurveType = reader.ReadByte();
			RevitPrimitive sweepCurveObj = RevitPrimitive.CreatePrimitive(sweepCurveType);
			if (sweepCurveObj != null) {
				sweepCurveObj.Read(reader, version);
				SweepCurve = sweepCurveObj as RevitCurve;
			}
			StartSetBack = reader.ReadDouble();
			EndSetBack = reader.ReadDouble();
			StartSetNormal = RevitPrimitive.ReadPoint(reader);
			EndSetNormal = RevitPrimitive.ReadPoint(reader);
		}

		public override void Write(BinaryWriter writer, uint version)
		{
			if (Profile != null) Profile.Write(writer, version);
			else writer.Write((byte)(0));
			if (SweepCurve != null) SweepCurve.Write(writer, version);
			else writer.Write((byte)(0));
			writer.Write(StartSetBack);
			writer.Write(EndSetBack);
			RevitPrimitive.WritePoint(writer, StartSetNormal);
			RevitPrimitive.WritePoint(writer, EndSetNormal);
		}

		/// <summary>
		/// The end normals are directions, so a translation leaves them unchanged, while Rotate
		/// turns them with the geometry.
		/// </summary>
		public override void Move(Point vector)
		{
			Profile.Move(vector);
			SweepCurve.Move(vector);
		}
		
		public override void Rotate(Matrix matrix)
		{
			Profile.Rotate(matrix);
			SweepCurve.Rotate(matrix);
			StartSetNormal *= matrix;
			EndSetNormal *= matrix;
		}
		
		public override void OffsetHorizontal(double range, bool moveProfile)
		{
			// An arc sweep is offset by changing its radius, with the sign set by the Z direction
			// of its normal. For example, radius 10 with normal Z of 1 and range 0.5 becomes 9.5.
			// Other curves are moved along the profile's Vector.
			if (typeof(RevitArc).IsInstanceOfType(SweepCurve)) {
				RevitArc profileArc = (RevitArc)SweepCurve;
				if (profileArc.Shape.Normal.Z > 0) { profileArc.Shape.Radius -= range; } else { profileArc.Shape.Radius += range; }
			} else { Point vectSweep = Profile.Vector * range; SweepCurve.Move(vectSweep); }
			if (moveProfile) {
				Point vectProf = Profile.Vector * range; Profile.Move(vectProf);
			}
		}
		
		/// <summary>
		/// Moves along the profile's YVector; the profile follows only when moveProfile is true.
		/// </summary>
		public override void OffsetVertical(double range, bool moveProfile)
		{
			Point vectSweep = Profile.YVector * range;
			SweepCurve.Move(vectSweep);
			if (moveProfile) { Point vectProf = Profile.YVector * range; Profile.Move(vectProf); }
		}
	}
	
}
