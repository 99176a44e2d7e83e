/*
 * Represents a space as a room with the same stored layout. Read and Write only call the base
 * implementations, so a space's binary data matches a room's field for field.
 */
using System.IO;

using DSP = DotCAD.Math;

namespace SelveFen.Documents
{
    /// <summary>区画情報を表します。</summary>
    public class RevitSpace : RevitRoom
    {
        /// <summary>区画情報を読み込みます。</summary>
        /// <param name="reader">読取先ストリーム</param>
        /// <param name="version">データバージョン</param>
        public override void Read(BinaryReader reader, uint version)
        {
            base.Read(reader, version);
        }

        /// <summary>区画情報を保存します。</summary>
        /// <param name="writer">保存先ストリーム</param>
        /// <param name="version">データバージョン</param>
        public override void Write(BinaryWriter writer, uint version)
        {
            base.Write(writer, version);
        }
    }
}
