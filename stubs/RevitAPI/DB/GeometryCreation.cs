// Stand-in for Autodesk Revit's API (cannot run here): members SelveFen calls, plain but working.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>Where an element is: a point (with rotation) or a curve.</summary>
    public partial class Location : APIObject
    {
        internal Location() { }
        internal Element owner;
        public virtual bool Move(XYZ translation) { return false; }
        public virtual bool Rotate(Line axis, double angle) { return false; }
        internal virtual Location Copy() { return (Location)this.MemberwiseClone(); }
    }

    public partial class LocationPoint : Location
    {
        private XYZ point;
        private double rotation;
        internal LocationPoint(XYZ point, double rotation) { this.point = point; this.rotation = rotation; }
        public XYZ Point
        {
            get { return this.point; }
            internal set { var old = this.point; this.owner?.Document?.RecordUndo(() => this.point = old); this.point = value; }
        }
        internal double Rotation { get { return this.rotation; } }
        internal void SetRotation(double r) { var old = this.rotation; this.owner?.Document?.RecordUndo(() => this.rotation = old); this.rotation = r; }
        public override bool Move(XYZ translation) { this.Point = this.point + translation; return true; }
        public override bool Rotate(Line axis, double angle)
        {
            var t = Transform.CreateRotationAtPoint(axis.Direction, angle, axis.Origin);
            this.Point = t.OfPoint(this.point);
            if (Math.Abs(Math.Abs(axis.Direction.Z) - 1) < 1e-9) this.SetRotation(this.rotation + angle * Math.Sign(axis.Direction.Z));
            (this.owner as FamilyInstance)?.RotateBasis(t);
            return true;
        }
    }

    public partial class LocationCurve : Location
    {
        private Curve curve;
        internal LocationCurve(Curve curve) { this.curve = curve; }
        public Curve Curve
        {
            get { return this.curve; }
            set { var old = this.curve; this.owner?.Document?.RecordUndo(() => this.curve = old); this.curve = value; this.owner?.OnLocationChanged(); }
        }
        public override bool Move(XYZ translation) { this.Curve = this.curve.CreateTransformed(Transform.CreateTranslation(translation)); return true; }
        public override bool Rotate(Line axis, double angle) { this.Curve = this.curve.CreateTransformed(Transform.CreateRotationAtPoint(axis.Direction, angle, axis.Origin)); return true; }
    }

    public partial class Element
    {
        /// <summary>Hook for elements whose connectors follow their location.</summary>
        internal virtual void OnLocationChanged() { }
        /// <summary>Hook run before the element leaves the document (connections are dropped).</summary>
        internal virtual void OnDeleting() { }
    }

    /// <summary>A local frame (origin and axes).</summary>
    public partial class Frame : APIObject
    {
        /// <summary>
        /// The basisX and basisY arguments are dropped and the axes are not checked, unlike Revit,
        /// whose Frame keeps all three axes and rejects a set that is not orthonormal.
        /// </summary>
        public Frame(XYZ origin, XYZ basisX, XYZ basisY, XYZ basisZ) { this.Origin = origin; this.BasisZ = basisZ; }
        internal XYZ Origin { get; }
        internal XYZ BasisZ { get; }
    }

    public partial class SolidOptions : APIObject
    {
        public SolidOptions(ElementId materialId, ElementId graphicsStyleId) { this.MaterialId = materialId; this.GraphicsStyleId = graphicsStyleId; }
        internal ElementId MaterialId { get; set; }
        internal ElementId GraphicsStyleId { get; }
    }

    /// <summary>Makes solids from curve loops (curves are tessellated into faceted solids).</summary>
    public static partial class GeometryCreationUtilities
    {
        public static Solid CreateExtrusionGeometry(IList<CurveLoop> profileLoops, XYZ extrusionDir, double extrusionDist)
        {
            return CreateExtrusionGeometry(profileLoops, extrusionDir, extrusionDist, null);
        }
        internal static Solid CreateExtrusionGeometry(IList<CurveLoop> profileLoops, XYZ extrusionDir, double extrusionDist, SolidOptions options)
        {
            if (profileLoops.Count == 0) throw new Exceptions.ArgumentException("No profile loops.");
            if (extrusionDist <= 0) throw new Exceptions.ArgumentOutOfRangeException("extrusionDist");
            var solid = Solid.Extrusion(profileLoops.Select(l => l.Points()).ToList(), extrusionDir.Normalize() * extrusionDist, options?.MaterialId);
            if (options != null) solid.graphicsStyleId = options.GraphicsStyleId;
            return solid;
        }

        public static Solid CreateBlendGeometry(CurveLoop firstLoop, CurveLoop secondLoop, ICollection<VertexPair> vertexPairs)
        {
            return CreateBlendGeometry(firstLoop, secondLoop, vertexPairs, null);
        }
        internal static Solid CreateBlendGeometry(CurveLoop firstLoop, CurveLoop secondLoop, ICollection<VertexPair> vertexPairs, SolidOptions options)
        {
            // The vertexPairs argument is ignored, so the two loops are matched point by point
            // after densifying, unlike Revit, which uses the given pairs to map vertices between
            // the loops.
            var lower = firstLoop.Points(); var upper = secondLoop.Points();
            EqualCounts(ref lower, ref upper);
            return Solid.Loft(lower, upper, options?.MaterialId);
        }

        internal static Solid CreateRevolvedGeometry(Frame coordinateFrame, IList<CurveLoop> profileLoops, double startAngle, double endAngle)
        {
            return CreateRevolvedGeometry(coordinateFrame, profileLoops, startAngle, endAngle, null);
        }
        public static Solid CreateRevolvedGeometry(Frame coordinateFrame, IList<CurveLoop> profileLoops, double startAngle, double endAngle, SolidOptions options)
        {
            // Only the first profile loop is revolved and any further loops are ignored, unlike
            // Revit, which revolves every loop of the profile.
            var profile = profileLoops[0].Points();
            bool full = Math.Abs(endAngle - startAngle - 2 * Math.PI) < 1e-6;
            int steps = Math.Max(3, (int)Math.Ceiling(Math.Abs(endAngle - startAngle) / (Math.PI / 12)));
            var sections = new List<List<XYZ>>();
            for (int i = 0; i <= (full ? steps - 1 : steps); i++)
            {
                var angle = startAngle + (endAngle - startAngle) * i / steps;
                var t = Transform.CreateRotationAtPoint(coordinateFrame.BasisZ, angle, coordinateFrame.Origin);
                sections.Add(profile.Select(t.OfPoint).ToList());
            }
            return Solid.Sections(sections, full, options?.MaterialId);
        }

        public static Solid CreateSweptGeometry(CurveLoop sweepPath, int pathAttachmentCrvIdx, double pathAttachmentParam, IList<CurveLoop> profileLoops)
        {
            return CreateSweptGeometry(sweepPath, pathAttachmentCrvIdx, pathAttachmentParam, profileLoops, null);
        }
        internal static Solid CreateSweptGeometry(CurveLoop sweepPath, int pathAttachmentCrvIdx, double pathAttachmentParam, IList<CurveLoop> profileLoops, SolidOptions options)
        {
            // The attachment curve index and parameter are ignored, and only the first profile
            // loop is swept, unlike Revit, which places the profile at that point on the path and
            // uses every loop.
            var path = sweepPath.Points();
            var profile = profileLoops[0].Points();
            return Sweep(path, profile, profile, options?.MaterialId);
        }

        public static Solid CreateSweptBlendGeometry(Curve pathCurve, IList<double> pathParams, IList<CurveLoop> profileLoops, ICollection<ICollection<VertexPair>> vertexPairs)
        {
            return CreateSweptBlendGeometry(pathCurve, pathParams, profileLoops, vertexPairs, null);
        }
        internal static Solid CreateSweptBlendGeometry(Curve pathCurve, IList<double> pathParams, IList<CurveLoop> profileLoops, ICollection<ICollection<VertexPair>> vertexPairs, SolidOptions options)
        {
            // The path curve, its parameters and the vertex pairs are ignored, so this gives a
            // straight loft from the first to the last profile, unlike Revit, which sweeps the
            // blend along the path curve.
            var lower = profileLoops[0].Points(); var upper = profileLoops[profileLoops.Count - 1].Points();
            EqualCounts(ref lower, ref upper);
            return Solid.Loft(lower, upper, options?.MaterialId);
        }

        /// <summary>Moves the profile (given at the path start) along the path, blending from first to last profile.</summary>
        internal static Solid Sweep(List<XYZ> path, List<XYZ> firstProfile, List<XYZ> lastProfile, ElementId materialId)
        {
            EqualCounts(ref firstProfile, ref lastProfile);
            var sections = new List<List<XYZ>>();
            var startDir = (path[1] - path[0]).Normalize();
            for (int i = 0; i < path.Count; i++)
            {
                var dir = i == 0 ? startDir : i == path.Count - 1 ? (path[i] - path[i - 1]).Normalize() : ((path[i] - path[i - 1]).Normalize() + (path[i + 1] - path[i]).Normalize()).Normalize();
                var rot = RotationBetween(startDir, dir);
                double f = path.Count == 1 ? 0 : (double)i / (path.Count - 1);
                sections.Add(Enumerable.Range(0, firstProfile.Count).Select(k =>
                {
                    var local = (firstProfile[k] * (1 - f) + lastProfile[k] * f) - path[0];
                    return path[i] + rot.OfVector(local);
                }).ToList());
            }
            return Solid.Sections(sections, false, materialId);
        }

        internal static Transform RotationBetween(XYZ a, XYZ b)
        {
            var axis = a.CrossProduct(b);
            if (axis.GetLength() < 1e-9) return a.DotProduct(b) > 0 ? Transform.Identity : Transform.CreateRotation(Plane.PerpendicularOf(a), Math.PI);
            return Transform.CreateRotation(axis, a.AngleTo(b));
        }

        internal static void EqualCounts(ref List<XYZ> a, ref List<XYZ> b)
        {
            while (a.Count < b.Count) a = Densify(a, b.Count);
            while (b.Count < a.Count) b = Densify(b, a.Count);
        }

        private static List<XYZ> Densify(List<XYZ> loop, int count)
        {
            // split the longest edge until the loop has the wanted number of points
            var result = loop.ToList();
            while (result.Count < count)
            {
                int longest = 0; double len = -1;
                for (int i = 0; i < result.Count; i++) { var d = result[i].DistanceTo(result[(i + 1) % result.Count]); if (d > len) { len = d; longest = i; } }
                result.Insert(longest + 1, (result[longest] + result[(longest + 1) % result.Count]) / 2);
            }
            return result;
        }
    }

    public partial class VertexPair : APIObject
    {
        private VertexPair() { }
    }

}
