/*
 * Holds a swept solid: a profile loop carried along a path curve, with a setback distance and a
 * setback direction at each end. Read and Write share one fixed order: profile tag and data, curve
 * tag and data, the two setbacks, then the two normals. Any change to that order must be made in
 * both methods. Move and Rotate transform the profile and the curve, and Rotate also turns the
 * normals. The offsets shift the path along the profile's Vector or YVector, except that a
 * horizontal offset of an arc changes its radius instead.
 */
using System;
using System.IO;
using DotCAD.Math;
using SelveFen.Geometries;

namespace SelveFen.Documents
{
    /// <summary>
    /// 掃引体.
    /// </summary>
    public class RevitSwept : RevitStructure
    {
        /// <summary>
        /// 断面ループ.
        /// </summary>
        public RevitLoop Profile;

        /// <summary>
        /// 掃引パス.
        /// </summary>
        public RevitCurve SweepCurve;

        /// <summary>
        /// 始点側のセットバック.
        /// </summary>
        public double StartSetBack;

        /// <summary>
        /// 終点側のセットバック.
        /// </summary>
        public double EndSetBack;

        /// <summary>
        /// 始点側のセットバック方向.
        /// </summary>
        public Point StartSetNormal;

        /// <summary>
        /// 終点側のセットバック方向.
        /// </summary>
        public Point EndSetNormal;

        /// <summary>
        /// 構造体タイプ.
        /// </summary>
        public override StructureTypes StructureType
        {
            get
            {
                // RevitHaunch overrides this value with its own type.
                return Documents.StructureTypes.Swept;
            }
        }

        /// <summary>
        /// バイナリを読み込む.
        /// </summary>
        /// <param name="reader">バイナリ入力ストリーム.</param>
        public override void Read(BinaryReader reader, uint version)
        {
            // The profile tag gets the pre-Version_3 offset of 30 when it is non-zero, so a stored
            // 5 is read as 35.
            byte geometryTypeP = reader.ReadByte();
            // バージョン 768 未満では幾何学形状タイプを補正する.
            if (version < FileFormat.Version_3 && geometryTypeP > 0)
            {
                geometryTypeP += 30;
            }
            // When no geometry is created, no profile data is read and Profile keeps its previous
            // value.
            RevitGeometry geometryP = RevitGeometry.CreateGeometry(geometryTypeP);
            if (geometryP != null)
            {
                geometryP.Read(reader, version);
                // A geometry that is not a RevitLoop leaves Profile null after its bytes have been
                // read.
                Profile = geometryP as RevitLoop;
            }
            // The curve tag, unlike the profile tag, gets no legacy offset and is used exactly as
            // stored in every version.
            byte geometryTypeC = reader.ReadByte();
            RevitGeometry geometryC = RevitGeometry.CreateGeometry(geometryTypeC);
            // When CreateGeometry returns null, no curve bytes are consumed, so the next bytes are
            // read as StartSetBack.
            if (geometryC != null)
            {
                geometryC.Read(reader, version);
                SweepCurve = geometryC as RevitCurve;
            }
            // The setbacks are plain doubles, start side first, matching the order in Write.
            StartSetBack = reader.ReadDouble();
            EndSetBack = reader.ReadDouble();
            // Calc.ReadPoint must consume exactly what Calc.WritePoint emits in Write, or every
            // later field shifts.
            Point vectorS = Calc.ReadPoint(reader);
            StartSetNormal = vectorS;
            Point vectorE = Calc.ReadPoint(reader);
            EndSetNormal = vectorE;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// バイナリを書き込む.
        /// </summary>
        /// <param name="writer">バイナリ出力ストリーム.</param>
        public override void Write(BinaryWriter writer, uint version)
        {
            // 断面ループ.
            var geometryP = Profile;
            // A null profile is written as a single 0 byte, so Read still finds a tag at this
            // position.
            if (geometryP != null)
            {
                geometryP.Write(writer, version);
            }
            else
            {
                writer.Write((byte)0);
            }
            // 掃引パス
            var geometryC = SweepCurve;
            // A null curve is likewise written as a single 0 tag byte.
            if (geometryC != null)
            {
                geometryC.Write(writer, version);
            }
            else
            {
                writer.Write((byte)0);
            }
            // 始点側セットバック.
            writer.Write(StartSetBack);
            // 終点側セットバック.
            writer.Write(EndSetBack);
            // 始点側セットバック方向.
            Calc.WritePoint(writer, StartSetNormal);
            // 終点側セットバック方向.
            Calc.WritePoint(writer, EndSetNormal);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ベクトルで、幾何学形状を移動する.
        /// </summary>
        /// <param name="vector">移動ベクトル.</param>
        public override void Move(Point vector)
        {
            ((RevitGeometry)Profile).Move(vector);
            ((RevitGeometry)SweepCurve).Move(vector);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// マトリックスで、幾何学形状を回転する.
        /// </summary>
        /// <param name="matrix">回転マトリックス.</param>
        public override void Rotate(Matrix matrix)
        {
            ((RevitGeometry)Profile).Rotate(matrix);
            ((RevitGeometry)SweepCurve).Rotate(matrix);
            // The normals are only multiplied by the matrix; as directions they are left unchanged
            // by Move.
            StartSetNormal *= matrix;
            EndSetNormal *= matrix;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 断面形状の制御線をオフセットする.
        /// </summary>
        /// <param name="range">距離.</param>
        /// <param name="moveProfile">断面形状の制御線を同時に動かすかどうかを指定.</param>
        public override void OffsetHorizontal(double range, bool moveProfile)
        {
            // An arc path is offset by changing its radius instead of translating it, so its
            // centre stays fixed.
            if (typeof(RevitArc).IsInstanceOfType(SweepCurve))
            {
                RevitArc sweepCurve = (RevitArc)SweepCurve;
                // The sign of the arc normal's Z picks the direction: with Z > 0, a range of 10
                // shrinks radius 100 to 90; otherwise, including Z exactly 0, it grows to 110.
                if (0 < sweepCurve.Shape.Normal.Z)
                {
                    sweepCurve.Shape.Radius -= range;
                }
                else
                {
                    sweepCurve.Shape.Radius += range;
                }
            }
            else
            {
                // Any other curve is translated by Profile.Vector times range, so Profile must be
                // set.
                Point vector = Profile.Vector * range;
                ((RevitGeometry)SweepCurve).Move(vector);
            }
            // By default the path moves while the profile stays in place; the profile follows by
            // the same vector only on request.
            if (moveProfile)
            {
                Point vector = Profile.Vector * range;
                ((RevitGeometry)Profile).Move(vector);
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
            // Vertical offsets translate every kind of curve along Profile.YVector, arcs included.
            Point vector = Profile.YVector * range;
            ((RevitGeometry)SweepCurve).Move(vector);
            if (moveProfile)
            {
                Point vector2 = Profile.YVector * range;
                ((RevitGeometry)Profile).Move(vector2);
            }
            GC.KeepAlive(this);
        }
    }
}
