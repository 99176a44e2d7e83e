/*
 * Extends the swept member with a profile loop, an edge kind and a length at each end, suffixed S
 * for start and E for end. Each operation runs the swept member's version first and then applies
 * the same stream step or transform to the end data. The byte layout is therefore the swept
 * fields, then the start block, then the end block.
 */
using System.IO;
using System.Windows.Forms;
using DotCAD.Math;

namespace SelveFen
{
	public class RevitHaunch : RevitSwept
	{
		/// <summary>
		/// Stored as one byte. A byte read from a stream is cast without a check, so a value other
		/// than 0, 1 or 2 is kept as an unnamed enum value.
		/// </summary>
		public enum EdgeType : byte { None = 0x00, Haunch = 0x01, Drop = 0x02 }
		public EdgeType EdgeTypeS;
		public double LengthOfHaunchS;
		public RevitLoop ProfileOfHaunchS;
		public EdgeType EdgeTypeE;
		public double LengthOfHaunchE;
		public RevitLoop ProfileOfHaunchE;

		public RevitHaunch() : base() {}
		
		public override StructureTypes StructureType { get { return StructureTypes.Haunch;} }
		
		public override void Read(BinaryReader reader, uint version)
		{
			base.Read(reader, version);
			EdgeTypeS = (EdgeType)reader.ReadByte();
			LengthOfHaunchS = reader.ReadDouble();
			byte loopType = reader.ReadByte();
			RevitPrimitive loopObj = RevitPrimitive.CreatePrimitive(loopType);
			// When CreatePrimitive returns null, nothing more is read for this loop and the field
			// keeps its earlier value. A primitive that is not a RevitLoop is still read, but the
			// cast leaves the field null.
			if (loopObj != null) {
				loopObj.Read(reader, version);
				ProfileOfHaunchS = loopObj as RevitLoop;
			}
			EdgeTypeE = (EdgeType)reader.ReadByte();
			LengthOfHaunchE = reader.ReadDouble();
			loopType = reader.ReadByte();
			loopObj = RevitPrimitive.CreatePrimitive(loopType);
			if (loopObj != null) {
				loopObj.Read(reader, version);
				ProfileOfHaunchE = loopObj as RevitLoop;
			}
		}

		public override void Write(BinaryWriter writer, uint version)
		{
			base.Write(writer, version);
			writer.Write((byte)EdgeTypeS);
			writer.Write(LengthOfHaunchS);
			// A missing loop is written as a single zero byte, in the place where Read expects the
			// loop's type byte.
			if (ProfileOfHaunchS != null) ProfileOfHaunchS.Write(writer, version);
			else writer.Write((byte)(0));
			writer.Write((byte)EdgeTypeE);
			writer.Write(LengthOfHaunchE);
			if (ProfileOfHaunchE != null) ProfileOfHaunchE.Write(writer, version);
			else writer.Write((byte)(0));
		}

		public override void Move(Point vector)
		{
			base.Move(vector);
			if (ProfileOfHaunchS != null) { ProfileOfHaunchS.Move(vector); }
			if (ProfileOfHaunchE != null) { ProfileOfHaunchE.Move(vector); }
		}
		
		public override void Rotate(Matrix matrix)
		{
			base.Rotate(matrix);
			if (ProfileOfHaunchS != null) { ProfileOfHaunchS.Rotate(matrix); }
			if (ProfileOfHaunchE != null) { ProfileOfHaunchE.Rotate(matrix); }
		}
		
		public override void OffsetHorizontal(double range, bool moveProfile)
		{
			base.OffsetHorizontal(range, moveProfile);
			if (moveProfile) { 
				if (ProfileOfHaunchS != null) {
					// Shifted by the main profile's direction, the same shift the base applies to
					// Profile, so the end loops stay aligned with it. When moveProfile is false
					// they stay put along with Profile.
					Point vectProf = Profile.Vector * range; 
					ProfileOfHaunchS.Move(vectProf);
				}
				if (ProfileOfHaunchE != null) { 
					Point vectProf = Profile.Vector * range;
					ProfileOfHaunchE.Move(vectProf); }
			}
		}
		
		public override void OffsetVertical(double range, bool moveProfile)
		{
			base.OffsetVertical(range, moveProfile);
			if (moveProfile) {
				if (ProfileOfHaunchS != null) {
					Point vectProf = Profile.YVector * range; 
					ProfileOfHaunchS.Move(vectProf);
				}
				if (ProfileOfHaunchE != null) {
					Point vectProf = Profile.YVector * range; 
					ProfileOfHaunchE.Move(vectProf);
				}
			}
		}
	}
	
}
