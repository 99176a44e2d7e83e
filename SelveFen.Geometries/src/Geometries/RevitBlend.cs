using System;
using System.IO;
using DotCAD.Math;

namespace SelveFen.Geometries
{
    /// <summary>
    /// Solid that goes from a lower profile loop to an upper one; Normal points from the lower
    /// profile to the upper.
    /// </summary>
    public class RevitBlend : RevitSolid
    {
        public Point Normal;
        public RevitLoop ProfileOfLower;
        public RevitLoop ProfileOfUpper;

        public override GeometryTypes GeometryType
        {
            get { return GeometryTypes.Blend; }
        }

        /// <summary>
        /// Layout after the solid data: Normal, then each profile with its type byte, or a zero
        /// byte when it is missing.
        /// </summary>
        public override void Read(BinaryReader reader, uint version)
        {
            base.Read(reader, version);
            Normal = Calc.ReadPoint(reader);
            ProfileOfLower = ReadLoop(reader, version);
            ProfileOfUpper = ReadLoop(reader, version);
        }

        public override void Write(BinaryWriter writer, uint version)
        {
            base.Write(writer, version);
            Calc.WritePoint(writer, Normal);
            WriteOptional(writer, version, ProfileOfLower);
            WriteOptional(writer, version, ProfileOfUpper);
        }

        /// <summary>
        /// Reads a type byte and the loop it names; null for a zero byte or a geometry that is not
        /// a loop.
        /// </summary>
        internal static RevitLoop ReadLoop(BinaryReader reader, uint version)
        {
            RevitGeometry geometry = RevitGeometry.CreateGeometry(reader.ReadByte());
            if (geometry == null)
            {
                return null;
            }
            geometry.Read(reader, version);
            return geometry as RevitLoop;
        }

        internal static void WriteOptional(BinaryWriter writer, uint version, RevitGeometry loop)
        {
            if (loop != null)
            {
                loop.Write(writer, version);
            }
            else
            {
                writer.Write((byte)0);
            }
        }

        public override void Move(Point vector)
        {
            base.Move(vector);
            if (ProfileOfLower != null) ProfileOfLower.Move(vector);
            if (ProfileOfUpper != null) ProfileOfUpper.Move(vector);
        }

        public override void Rotate(Matrix matrix)
        {
            base.Rotate(matrix);
            Normal *= matrix;
            if (ProfileOfLower != null) ProfileOfLower.Rotate(matrix);
            if (ProfileOfUpper != null) ProfileOfUpper.Rotate(matrix);
        }

        /// <summary>
        /// Profiles are cloned, so the copy never shares them with the source.
        /// </summary>
        public override void Copy(RevitGeometry source)
        {
            base.Copy(source);
            RevitBlend blend = source as RevitBlend;
            if (blend != null)
            {
                Normal = blend.Normal;
                ProfileOfLower = (blend.ProfileOfLower != null) ? (RevitLoop)blend.ProfileOfLower.Clone() : null;
                ProfileOfUpper = (blend.ProfileOfUpper != null) ? (RevitLoop)blend.ProfileOfUpper.Clone() : null;
            }
        }

        public override RevitGeometry Clone()
        {
            RevitBlend geometry = new RevitBlend();
            geometry.Copy(this);
            return geometry;
        }

        public override bool IsNearGeometry(RevitGeometry geometry, bool isCheckPosition)
        {
            if (!base.IsNearGeometry(geometry, isCheckPosition))
            {
                return false;
            }
            RevitBlend blend = (RevitBlend)geometry;
            return Normal.IsNear(blend.Normal)
                && IsNearOptional(ProfileOfLower, blend.ProfileOfLower, isCheckPosition)
                && IsNearOptional(ProfileOfUpper, blend.ProfileOfUpper, isCheckPosition);
        }

        /// <summary>
        /// Two missing parts are near; a missing and a present one are not.
        /// </summary>
        internal static bool IsNearOptional(RevitGeometry loop, RevitGeometry target, bool isCheckPosition)
        {
            if (loop == null || target == null)
            {
                return loop == target;
            }
            return loop.IsNearGeometry(target, isCheckPosition);
        }
    }
}
