/*
 * Models an extruded solid made of a base point, a frame given by Normal and Vector, an extrusion
 * length and an ordered list of profile loops. Read and Write serialize the frame and length after
 * the base fields, then a profile count and the profiles themselves. On read, each profile is
 * created from a leading type byte through RevitGeometry.CreateGeometry and kept only if it is a
 * RevitLoop. Move and Rotate apply to both the frame and every profile, so the two stay aligned.
 * Copy deep-clones the profiles, and IsNearGeometry compares the frame, the profiles in list order
 * and the length.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SelveFen;
using DotCAD.Math;

namespace SelveFen.Geometries
{
    public class RevitExtrusion : RevitSolid
    {
        // Members
        public Point BasePoint;
        public Point Normal;
        public Point Vector;
        public double Length;
        /// <summary>
        /// The list is created with the instance and exposed directly through Profiles, so callers
        /// add and remove loops on this same list.
        /// </summary>
        private List<RevitLoop> profiles = new List<RevitLoop>();

        // Properties
        public List<RevitLoop> Profiles
        {
            get
            {
                return profiles;
            }
        }
        public Point YVector
        {
            get
            {
                // Completes the frame as Normal crossed with Vector, normalized: a Normal of
                // (0,0,1) and a Vector of (1,0,0) give (0,1,0).
                Point d = Point.Cross(Normal, Vector);
                Point vector = d.UnitVector();
                return vector;
            }
        }
        public override GeometryTypes GeometryType
        {
            get
            {
                return GeometryTypes.Extrusion;
            }
        }

        // Methods
        public override void Read(BinaryReader reader, uint version)
        {
            base.Read(reader, version);
            BasePoint = Calc.ReadPoint(reader);
            Normal = Calc.ReadPoint(reader);
            Vector = Calc.ReadPoint(reader);
            Length = reader.ReadDouble();
            var count = reader.ReadInt32();
            // A count of zero or less reads no profiles.
            if (0 < count)
            {
                for (var i = 0; i < count; ++i)
                {
                    // Each profile in the stream starts with a type byte that selects the concrete
                    // geometry class.
                    byte type = reader.ReadByte();
                    RevitGeometry geom = RevitGeometry.CreateGeometry(type);
                    if (geom != null)
                    {
                        geom.Read(reader, version);
                        // A geometry that is not a RevitLoop is still read from the stream, but it
                        // is then discarded.
                        RevitLoop loop = geom as RevitLoop;
                        if (loop != null)
                        {
                            // Profiles are appended, so any loops already in the list stay in
                            // front of the ones just read.
                            profiles.Add(loop);
                        }
                    }
                }
            }
        }
        public override void Write(BinaryWriter writer, uint version)
        {
            base.Write(writer, version);
            Calc.WritePoint(writer, BasePoint);
            Calc.WritePoint(writer, Normal);
            Calc.WritePoint(writer, Vector);
            writer.Write(Length);
            // The written count covers every profile in the list.
            writer.Write((int)profiles.Count);
            foreach (var profile in profiles)
            {
                profile.Write(writer, version);
            }
        }
        public override void Move(Point vector)
        {
            base.Move(vector);
            // Normal and Vector are directions, so a translation leaves them unchanged; only the
            // base point and the profiles move.
            BasePoint += vector;
            foreach (RevitLoop loop in profiles)
            {
                loop.Move(vector);
            }
        }
        public override void Rotate(Matrix matrix)
        {
            base.Rotate(matrix);
            // The base point and both direction vectors are transformed by the same matrix, and
            // then each profile is too.
            BasePoint *= matrix;
            Normal *= matrix;
            Vector *= matrix;
            foreach (RevitLoop loop in profiles)
            {
                loop.Rotate(matrix);
            }
        }

        public override void Copy(RevitGeometry source)
        {
            base.Copy(source);
            RevitExtrusion extrusion = source as RevitExtrusion;
            if (extrusion != null)
            {
                BasePoint = extrusion.BasePoint;
                Normal = extrusion.Normal;
                Vector = extrusion.Vector;
                Length = extrusion.Length;
                // The list is cleared first so that copying replaces the profiles rather than
                // adding to them.
                profiles.Clear();
                foreach (RevitLoop loop in extrusion.profiles)
                {
                    // Each loop is cloned, so the copy shares no profile objects with the source.
                    profiles.Add((RevitLoop)loop.Clone());
                }
            }
        }
        public override RevitGeometry Clone()
        {
            RevitExtrusion geom = new RevitExtrusion();
            geom.Copy(this);
            return geom;
        }
        public override bool IsNearGeometry(RevitGeometry geometry, bool isCheckPosition)
        {
            // This override does not call the base comparison; a target of another type or null
            // returns false.
            RevitExtrusion target = geometry as RevitExtrusion;
            if (target == null)
            {
                return false;
            }
            // Position is always compared here, whatever isCheckPosition says.
            if (BasePoint.IsNear(target.BasePoint) == false)
            {
                return false;
            }
            // IsNear is used on the directions, so a reversed Normal or Vector fails.
            if (Normal.IsNear(target.Normal) == false)
            {
                return false;
            }
            if (Vector.IsNear(target.Vector) == false)
            {
                return false;
            }
            List<RevitLoop> targetProfiles = target.profiles;
            if (profiles.Count != targetProfiles.Count)
            {
                return false;
            }
            // Profiles are compared pairwise by index with position checking on, so the same loops
            // in a different order do not match.
            for (var ii = 0; ii < profiles.Count; ++ii)
            {
                if (profiles[ii].IsNearGeometry(target.profiles[ii], true) == false)
                {
                    return false;
                }
            }
            if (DotCAD.Math.Calc.IsNearValue(Length, target.Length) == false)
            {
                return false;
            }
            return true;
        }
    }
}
