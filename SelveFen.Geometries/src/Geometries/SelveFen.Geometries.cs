/*
 * Holds eight view and detail-level visibility flags for a geometry, all shown by default except
 * show-only-when-cut. The flags are stored as eight single-byte booleans in a fixed field order,
 * and Copy clones another instance field by field.
 */
using System.IO;

namespace SelveFen.Geometries
{
	public class RevitGeometryVisibility
	{
		public bool IsShownInPlanRCPCut = true;

		public bool IsShownInFrontBack = true;

		public bool IsShownInLeftRight = true;

		public bool IsShownInTopBottom = true;

		public bool IsShownOnlyWhenCut = false;

		public bool IsShownInCoarse = true;

		public bool IsShownInMedium = true;

		public bool IsShownInFine = true;

		/// <summary>
		/// Reads the eight flags in declaration order and ignores version, so the stream layout
		/// must match Write exactly.
		/// </summary>
		public void Read(BinaryReader reader, uint version)
		{
			IsShownInPlanRCPCut = reader.ReadBoolean();
			IsShownInFrontBack = reader.ReadBoolean();
			IsShownInLeftRight = reader.ReadBoolean();
			IsShownInTopBottom = reader.ReadBoolean();
			IsShownOnlyWhenCut = reader.ReadBoolean();
			IsShownInCoarse = reader.ReadBoolean();
			IsShownInMedium = reader.ReadBoolean();
			IsShownInFine = reader.ReadBoolean();
		}

		/// <summary>
		/// Write keeps the same order as Read; reordering either one shifts every later flag on the
		/// next read.
		/// </summary>
		public void Write(BinaryWriter writer, uint version)
		{
			writer.Write(IsShownInPlanRCPCut);
			writer.Write(IsShownInFrontBack);
			writer.Write(IsShownInLeftRight);
			writer.Write(IsShownInTopBottom);
			writer.Write(IsShownOnlyWhenCut);
			writer.Write(IsShownInCoarse);
			writer.Write(IsShownInMedium);
			writer.Write(IsShownInFine);
		}

		/// <summary>
		/// Overwrites every flag from source, which must not be null.
		/// </summary>
		public void Copy(RevitGeometryVisibility source)
		{
			IsShownInPlanRCPCut = source.IsShownInPlanRCPCut;
			IsShownInFrontBack = source.IsShownInFrontBack;
			IsShownInLeftRight = source.IsShownInLeftRight;
			IsShownInTopBottom = source.IsShownInTopBottom;
			IsShownOnlyWhenCut = source.IsShownOnlyWhenCut;
			IsShownInCoarse = source.IsShownInCoarse;
			IsShownInMedium = source.IsShownInMedium;
			IsShownInFine = source.IsShownInFine;
		}
	}
}
