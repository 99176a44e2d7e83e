using System;
using System.IO;
using DotCAD.Math;

namespace SelveFen.Geometries
{
    /// <summary>
    /// Solid that goes from a lower profile to an upper one along a single path curve;
    /// BasePoint, Normal and Vector give the profiles' plane.
    /// </summary>
    public class RevitSweptBlend : RevitSolid
    {
        public Point BasePoint;
        public Point Normal;
        public Point Vector;
        public RevitCurve SweepPath;
        public RevitLoop ProfileOfLower;
        public RevitLoop ProfileOfUpper;

        public override GeometryTypes GeometryType
        {
            get { return GeometryTypes.SweptBlend; }
        }

        /// <summary>
        /// Layout after the solid data: the frame, the path, the lower and the upper profile, each
        /// with its type byte, or a zero byte when it is missing.
        /// </summary>
        public override void Read(BinaryReader reader, uint version)
        {
            base.Read(reader, version);
            BasePoint = Calc.ReadPoint(reader);
            Normal = Calc.ReadPoint(reader);
            Vector = Calc.ReadPoint(reader);
            SweepPath = ReadCurve(reader, version);
            ProfileOfLower = RevitBlend.ReadLoop(reader, version);
            ProfileOfUpper = RevitBlend.ReadLoop(reader, version);
        }

        public override void Write(BinaryWriter writer, uint version)
        {
            base.Write(writer, version);
            Calc.WritePoint(writer, BasePoint);
            Calc.WritePoint(writer, Normal);
            Calc.WritePoint(writer, Vector);
            RevitBlend.WriteOptional(writer, version, SweepPath);
            RevitBlend.WriteOptional(writer, version, ProfileOfLower);
            RevitBlend.WriteOptional(writer, version, ProfileOfUpper);
        }

        /// <summary>
        /// Reads a type byte and the curve it names; null for a zero byte or a geometry that is
        /// not a curve.
        /// </summary>
        internal static RevitCurve ReadCurve(BinaryReader reader, uint version)
        {
            RevitGeometry geometry = RevitGeometry.CreateGeometry(reader.ReadByte());
            if (geometry == null)
            {
                return null;
            }
            geometry.Read(reader, version);
            return geometry as RevitCurve;
        }

        public override void Move(Point vector)
        {
            base.Move(vector);
            BasePoint += vector;
            if (SweepPath != null) SweepPath.Move(vector);
            if (ProfileOfLower != null) ProfileOfLower.Move(vector);
            if (ProfileOfUpper != null) ProfileOfUpper.Move(vector);
        }

        public override void Rotate(Matrix matrix)
        {
            base.Rotate(matrix);
            BasePoint *= matrix;
            Normal *= matrix;
            Vector *= matrix;
            if (SweepPath != null) SweepPath.Rotate(matrix);
            if (ProfileOfLower != null) ProfileOfLower.Rotate(matrix);
            if (ProfileOfUpper != null) ProfileOfUpper.Rotate(matrix);
        }

        /// <summary>
        /// Path and profiles are cloned, so the copy never shares them with the source.
        /// </summary>
        public override void Copy(RevitGeometry source)
        {
            base.Copy(source);
            RevitSweptBlend sweptBlend = source as RevitSweptBlend;
            if (sweptBlend != null)
            {
                BasePoint = sweptBlend.BasePoint;
                Normal = sweptBlend.Normal;
                Vector = sweptBlend.Vector;
                SweepPath = (sweptBlend.SweepPath != null) ? (RevitCurve)sweptBlend.SweepPath.Clone() : null;
                ProfileOfLower = (sweptBlend.ProfileOfLower != null) ? (RevitLoop)sweptBlend.ProfileOfLower.Clone() : null;
                ProfileOfUpper = (sweptBlend.ProfileOfUpper != null) ? (RevitLoop)sweptBlend.ProfileOfUpper.Clone() : null;
            }
        }

        public override RevitGeometry Clone()
        {
            RevitSweptBlend geometry = new RevitSweptBlend();
            geometry.Copy(this);
            return geometry;
        }

        public override bool IsNearGeometry(RevitGeometry geometry, bool isCheckPosition)
        {
            if (!base.IsNearGeometry(geometry, isCheckPosition))
            {
                return false;
            }
            RevitSweptBlend sweptBlend = (RevitSweptBlend)geometry;
            if (isCheckPosition && !BasePoint.IsNear(sweptBlend.BasePoint))
            {
                return false;
            }
            return Normal.IsNear(sweptBlend.Normal) && Vector.IsNear(sweptBlend.Vector)
                && RevitBlend.IsNearOptional(SweepPath, sweptBlend.SweepPath, isCheckPosition)
                && RevitBlend.IsNearOptional(ProfileOfLower, sweptBlend.ProfileOfLower, isCheckPosition)
                && RevitBlend.IsNearOptional(ProfileOfUpper, sweptBlend.ProfileOfUpper, isCheckPosition);
        }
    }
}
