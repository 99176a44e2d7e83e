/*
 * Stores a swept solid as a frame (base point, normal, vector) plus lists of profile loops and
 * path curves. It supports binary Read and Write, translation, rotation, deep copying and
 * tolerance comparison. Each operation first handles the RevitSolid part, then the frame, then the
 * profiles and paths in stored order. Read and Write must keep the same field order for saved data
 * to round-trip.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DotCAD.Math;

namespace SelveFen.Geometries
{
    /// <summary>
    /// Solid made by carrying profile loops along a path of connected curves; BasePoint, Normal
    /// and Vector give the profiles' plane.
    /// </summary>
    public class RevitSweep : RevitSolid
    {
        public Point BasePoint;
        public Point Normal;
        public Point Vector;
        /// <summary>
        /// Never null: created here and replaced only by the cloned lists in Copy; the properties
        /// hand out these live lists.
        /// </summary>
        private List<RevitLoop> profiles = new List<RevitLoop>();
        private List<RevitCurve> sweepPaths = new List<RevitCurve>();

        public List<RevitLoop> Profiles
        {
            get { return profiles; }
        }

        public List<RevitCurve> SweepPaths
        {
            get { return sweepPaths; }
        }

        public override GeometryTypes GeometryType
        {
            get { return GeometryTypes.Sweep; }
        }

        /// <summary>
        /// Layout after the solid data: the frame, Int32 profile count and profiles, then Int32
        /// path count and curves, each with its type byte. Items of the wrong kind are read and
        /// dropped.
        /// </summary>
        public override void Read(BinaryReader reader, uint version)
        {
            // The base data comes first, matching Write.
            base.Read(reader, version);
            BasePoint = Calc.ReadPoint(reader);
            Normal = Calc.ReadPoint(reader);
            Vector = Calc.ReadPoint(reader);
            // Cleared so that reading into a reused object does not append to its old items.
            profiles.Clear();
            // Counts down from the stored count, so zero or a negative count reads nothing.
            // Example: three stored profiles with one dropped leave two, and a later Write stores
            // 2.
            for (int count = reader.ReadInt32(); 0 < count; --count)
            {
                RevitLoop loop = RevitBlend.ReadLoop(reader, version);
                if (loop != null)
                {
                    profiles.Add(loop);
                }
            }
            sweepPaths.Clear();
            for (int count = reader.ReadInt32(); 0 < count; --count)
            {
                RevitCurve curve = RevitSweptBlend.ReadCurve(reader, version);
                if (curve != null)
                {
                    sweepPaths.Add(curve);
                }
            }
        }

        public override void Write(BinaryWriter writer, uint version)
        {
            base.Write(writer, version);
            Calc.WritePoint(writer, BasePoint);
            Calc.WritePoint(writer, Normal);
            Calc.WritePoint(writer, Vector);
            // Counts are written as Int32 before their items, the layout Read expects.
            writer.Write(profiles.Count);
            foreach (RevitLoop loop in profiles)
            {
                loop.Write(writer, version);
            }
            writer.Write(sweepPaths.Count);
            foreach (RevitCurve curve in sweepPaths)
            {
                curve.Write(writer, version);
            }
        }

        public override void Move(Point vector)
        {
            base.Move(vector);
            // Only the base point shifts; Normal and Vector are directions and a translation
            // leaves them unchanged.
            BasePoint += vector;
            profiles.ForEach(loop => loop.Move(vector));
            sweepPaths.ForEach(curve => curve.Move(vector));
        }

        public override void Rotate(Matrix matrix)
        {
            base.Rotate(matrix);
            // All three frame values turn with the matrix, so the profile plane stays aligned with
            // the rotated loops.
            BasePoint *= matrix;
            Normal *= matrix;
            Vector *= matrix;
            profiles.ForEach(loop => loop.Rotate(matrix));
            sweepPaths.ForEach(curve => curve.Rotate(matrix));
        }

        /// <summary>
        /// Profiles and paths are cloned, so the copy never shares them with the source.
        /// </summary>
        public override void Copy(RevitGeometry source)
        {
            base.Copy(source);
            RevitSweep sweep = source as RevitSweep;
            if (sweep != null)
            {
                BasePoint = sweep.BasePoint;
                Normal = sweep.Normal;
                Vector = sweep.Vector;
                profiles = sweep.profiles.ConvertAll(loop => (RevitLoop)loop.Clone());
                sweepPaths = sweep.sweepPaths.ConvertAll(curve => (RevitCurve)curve.Clone());
            }
        }

        public override RevitGeometry Clone()
        {
            RevitSweep geometry = new RevitSweep();
            geometry.Copy(this);
            return geometry;
        }

        /// <summary>
        /// Profiles and paths must match pairwise in stored order.
        /// </summary>
        public override bool IsNearGeometry(RevitGeometry geometry, bool isCheckPosition)
        {
            if (!base.IsNearGeometry(geometry, isCheckPosition))
            {
                return false;
            }
            RevitSweep sweep = (RevitSweep)geometry;
            // BasePoint is compared only when positions matter; Normal and Vector always are, and
            // the flag is passed on to each profile and path.
            if (isCheckPosition && !BasePoint.IsNear(sweep.BasePoint))
            {
                return false;
            }
            if (!Normal.IsNear(sweep.Normal) || !Vector.IsNear(sweep.Vector))
            {
                return false;
            }
            // Unequal counts fail before the pairwise loops, which also keeps their indexing in
            // range.
            if (profiles.Count != sweep.profiles.Count || sweepPaths.Count != sweep.sweepPaths.Count)
            {
                return false;
            }
            for (int i = 0; i < profiles.Count; i++)
            {
                if (!profiles[i].IsNearGeometry(sweep.profiles[i], isCheckPosition))
                {
                    return false;
                }
            }
            for (int i = 0; i < sweepPaths.Count; i++)
            {
                if (!sweepPaths[i].IsNearGeometry(sweep.sweepPaths[i], isCheckPosition))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
