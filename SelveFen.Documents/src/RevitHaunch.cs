/*
 * Extends the swept solid with a start edge and an end edge, each made of an edge kind, a length
 * and an optional profile loop. Read and Write first hand off to RevitSwept and then process the
 * start triple followed by the end triple, so the two methods must keep the same byte order. Move,
 * Rotate and both offsets apply the base transform first. They then apply the same change to
 * whichever end profiles are present, skipping null ones.
 */
using System;
using System.IO;
using DotCAD.Math;
using SelveFen.Geometries;

namespace SelveFen.Documents
{
    /// <summary>
    /// ハンチ.
    /// </summary>
    public class RevitHaunch : RevitSwept
    {
        /// <summary>
        /// 構造体タイプ.
        /// </summary>
        public override StructureTypes StructureType
        {
            get
            {
                // Overrides the base Swept value so a haunch reports its own structure type.
                return StructureTypes.Haunch;
            }
        }
        #region "enum EdgeType"
        /// <summary>
        /// エッジタイプ.
        /// </summary>
        public enum EdgeType : byte
        {
            /// <summary>
            /// なし.
            /// </summary>
            None = 0x00,
            /// <summary>
            /// ハンチ.
            /// </summary>
            Haunch = 0x01,
            /// <summary>
            /// ドロップ. 
            /// </summary>
            Drop = 0x02,
            /// <summary>
            /// X (梁のエッジ名が読めないとき).
            /// X (a beam whose edge name cannot be read).
            /// </summary>
            X = 0x03,
            /// <summary>
            /// Y (柱の始点側).
            /// Y (start side of a column).
            /// </summary>
            Y = 0x04
        }
        #endregion
        #region "始点側のエッジ"
        /// <summary>
        /// 始点側のエッジタイプ.
        /// </summary>
        public EdgeType EdgeTypeS;
        /// <summary>
        /// 始点側のエッジの長さ.
        /// </summary>
        public double LengthOfHaunchS;
        /// <summary>
        /// 始点側のエッジの断面ループ.
        /// </summary>
        public RevitLoop ProfileOfHaunchS;
        #endregion
        #region "終点側のエッジ"
        /// <summary>
        /// 終点側のエッジタイプ.
        /// </summary>
        public EdgeType EdgeTypeE;
        /// <summary>
        /// 終点側のエッジの長さ.
        /// </summary>
        public double LengthOfHaunchE;
        /// <summary>
        /// 終点側のエッジの断面ループ.
        /// </summary>
        public RevitLoop ProfileOfHaunchE;
        #endregion
        /// <summary>
        /// バイナリを読み込む.
        /// </summary>
        /// <param name="reader">バイナリ入力ストリーム.</param>
        public override void Read(BinaryReader reader, uint version)
        {
            // The swept data comes first in the stream, and the start edge and end edge blocks
            // follow it.
            base.Read(reader, version);
            // The byte is cast straight to EdgeType with no range check, so a stored 5 becomes an
            // unnamed enum value rather than an error.
            EdgeTypeS = (EdgeType)reader.ReadByte();
            LengthOfHaunchS = reader.ReadDouble();
            // Each end profile is stored as a one-byte geometry tag followed by the data of that
            // geometry.
            byte geometryTypeP = reader.ReadByte();
            // バージョン 768 未満では幾何学形状タイプを補正する.
            if (version < FileFormat.Version_3 && geometryTypeP > 0)
            {
                // Files older than FileFormat.Version_3 use tags offset by 30 from the current
                // ones, so a stored 2 is read as 32; tag 0 is left alone.
                geometryTypeP += 30;
            }
            // When CreateGeometry returns null, no profile bytes are read and ProfileOfHaunchS
            // keeps its previous value.
            RevitGeometry geometryP = RevitGeometry.CreateGeometry(geometryTypeP);
            if (geometryP != null)
            {
                geometryP.Read(reader, version);
                // The 'as' cast leaves the field null if the tag produced a geometry that is not a
                // RevitLoop, even though that geometry's bytes were consumed.
                ProfileOfHaunchS = geometryP as RevitLoop;
            }
            // The end block repeats the start layout: type byte, length double, then profile tag
            // and data.
            EdgeTypeE = (EdgeType)reader.ReadByte();
            LengthOfHaunchE = reader.ReadDouble();
            byte geometryTypeC = reader.ReadByte();
            // バージョン 768 未満では幾何学形状タイプを補正する.
            if (version < FileFormat.Version_3 && geometryTypeC > 0)
            {
                geometryTypeC += 30;
            }
            RevitGeometry geometryC = RevitGeometry.CreateGeometry(geometryTypeC);
            if (geometryC != null)
            {
                geometryC.Read(reader, version);
                ProfileOfHaunchE = geometryC as RevitLoop;
            }
        }

        /// <summary>
        /// バイナリを書き込む.
        /// </summary>
        /// <param name="writer">バイナリ出力ストリーム.</param>
        public override void Write(BinaryWriter writer, uint version)
        {
            // Writing follows the same order as Read: swept data, then the start edge, then the
            // end edge.
            base.Write(writer, version);
            writer.Write((byte)EdgeTypeS);
            writer.Write(LengthOfHaunchS);
            var geometryP = ProfileOfHaunchS;
            if (geometryP != null)
            {
                geometryP.Write(writer, version);
            }
            else
            {
                // A missing profile is written as the single tag byte 0, so Read still finds a tag
                // at this position and applies no legacy offset to it.
                writer.Write((byte)0);
            }
            writer.Write((byte)EdgeTypeE);
            writer.Write(LengthOfHaunchE);
            var geometryC = ProfileOfHaunchE;
            if (geometryC != null)
            {
                geometryC.Write(writer, version);
            }
            else
            {
                writer.Write((byte)0);
            }
            // GC.KeepAlive(this) only keeps the instance reachable until this point and writes
            // nothing.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ベクトルで、幾何学形状を移動する.
        /// </summary>
        /// <param name="vector">移動ベクトル.</param>
        public override void Move(Point vector)
        {
            // The base Move shifts only Profile and SweepCurve, so the end profiles are moved here
            // or they would be left at the old position.
            base.Move(vector);
            if (ProfileOfHaunchS != null) ((RevitGeometry)ProfileOfHaunchS).Move(vector);
            if (ProfileOfHaunchE != null) ((RevitGeometry)ProfileOfHaunchE).Move(vector);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// マトリックスで、幾何学形状を回転する.
        /// </summary>
        /// <param name="matrix">回転マトリックス.</param>
        public override void Rotate(Matrix matrix)
        {
            // The base Rotate turns Profile, SweepCurve and both setback normals, and the end
            // profiles get the same matrix here.
            base.Rotate(matrix);
            if (ProfileOfHaunchS != null) ((RevitGeometry)ProfileOfHaunchS).Rotate(matrix);
            if (ProfileOfHaunchE != null) ((RevitGeometry)ProfileOfHaunchE).Rotate(matrix);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 断面形状の制御線をオフセットする.
        /// </summary>
        /// <param name="range">距離.</param>
        /// <param name="moveProfile">断面形状の制御線を同時に動かすかどうかを指定.</param>
        public override void OffsetHorizontal(double range, bool moveProfile)
        {
            // The base call offsets the sweep path and, on request, the main Profile; the end
            // profiles follow only when moveProfile is true.
            base.OffsetHorizontal(range, moveProfile);
            if (moveProfile)
            {
                if (ProfileOfHaunchS != null)
                {
                    // The shift is the main Profile's Vector scaled by range, so Profile must be
                    // set; with Vector (1,0,0) and range 50 the loop moves by (50,0,0).
                    Point vector = Profile.Vector * range;
                    ((RevitGeometry)ProfileOfHaunchS).Move(vector);
                }
                if (ProfileOfHaunchE != null)
                {
                    Point vector = Profile.Vector * range;
                    ((RevitGeometry)ProfileOfHaunchE).Move(vector);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 断面形状の制御線をオフセットする.
        /// </summary>
        /// <param name="range">距離.</param>
        /// <param name="moveProfile">断面形状の制御線を同時に動かすかどうかを指定.</param>
        public override void OffsetVertical(double range, bool moveProfile)
        {
            // The vertical case mirrors the horizontal one but uses Profile.YVector for the
            // direction.
            base.OffsetVertical(range, moveProfile);
            if (moveProfile)
            {
                if (ProfileOfHaunchS != null)
                {
                    Point vector = Profile.YVector * range;
                    ((RevitGeometry)ProfileOfHaunchS).Move(vector);
                }
                if (ProfileOfHaunchE != null)
                {
                    Point vector = Profile.YVector * range;
                    ((RevitGeometry)ProfileOfHaunchE).Move(vector);
                }
            }
            GC.KeepAlive(this);
        }
    }
}
