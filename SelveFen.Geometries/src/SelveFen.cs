/*
 * Holds numeric file-format version constants for geometry files and family files.
 */
namespace SelveFen
{
	public class FileFormat
	{
		public const int Version_1 = 1;

		public const int Version_2 = 2;

		/// <summary>
		/// From this value on, each value equals major times 256 plus minor, so Version_3_2 is
		/// 3*256+2 = 770; Version_1 and Version_2 do not follow this scheme.
		/// </summary>
		public const int Version_2_1 = 513;

		public const int Version_3 = 768;

		public const int Version_3_1 = 769;

		public const int Version_3_2 = 770;

		public const int Version_4 = 1024;

		public const int Version_4_1 = 1025;

		public const int Version_4_2 = 1026;

		public const int Version_4_3 = 1027;

		public const int Version_4_4 = 1028;

		public const int Version_4_5 = 1029;

		public const int Version_4_6 = 1030;
	}
	public class FamilyFileFormat
	{
		public const int Version_1 = 256;
	}
}
