// Stand-in for Autodesk Revit's API (cannot run here): members SelveFen calls, plain but working.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class DatumPlane : Element { internal DatumPlane() { } }

    /// <summary>A level at an elevation.</summary>
    public partial class Level : DatumPlane
    {
        internal double elevation;
        internal Level() { }
        /// <summary>
        /// Elevation can only be read in this stub, while in Revit the Level.Elevation property can
        /// also be set.
        /// </summary>
        public double Elevation
        {
            get { return this.elevation; }
        }
        public static Level Create(Document document, double elevation)
        {
            var level = new Level { elevation = elevation, category = document.Settings.Categories.get_Item(BuiltInCategory.OST_Levels) };
            level.name = "Level " + (document.AllElements().OfType<Level>().Count() + 1);
            document.AddNew(level);
            return level;
        }
    }

    /// <summary>A grid line.</summary>
    public partial class Grid : DatumPlane
    {
        internal Grid() { }
        public Curve Curve { get { return (this.location as LocationCurve)?.Curve; } }
        internal override GeometryElement BuildGeometry(Options options)
        {
            var g = base.BuildGeometry(options);
            if (this.shapes.Count == 0 && this.Curve != null) g.Add(this.Curve);
            return g;
        }
    }

    /// <summary>A reference plane through a bubble end and a free end.</summary>
    public partial class ReferencePlane : DatumPlane
    {
        internal XYZ bubbleEnd = XYZ.Zero, freeEnd = XYZ.BasisX, cutVector = XYZ.BasisZ;
        internal ReferencePlane() { }
        public XYZ Direction { get { return (this.freeEnd - this.bubbleEnd).Normalize(); } }
        internal Plane GetPlane() { return new Plane(this.Direction, this.cutVector.Normalize(), this.bubbleEnd); }
        public Reference GetReference() { return new Reference(this); }
    }

    /// <summary>A plane to sketch on.</summary>
    public partial class SketchPlane : Element
    {
        internal Plane plane;
        internal SketchPlane() { }
        internal Plane GetPlane() { return this.plane; }
        public static SketchPlane Create(Document document, Plane plane)
        {
            var sp = new SketchPlane { plane = plane, name = "Sketch Plane" };
            return document.AddNew(sp);
        }
    }

    #region host elements

    public partial class Wall : HostObject
    {
        internal bool flipped;
        internal Wall() { }
        internal double Width { get { return (this.document?.GetElement(this.typeId) as WallType)?.Width ?? this.GetDouble(BuiltInParameter.WALL_ATTR_WIDTH_PARAM); } }
        internal XYZ Orientation
        {
            get
            {
                var c = (this.location as LocationCurve)?.Curve;
                if (c == null) return XYZ.BasisY;
                var d = (c.GetEndPoint(1) - c.GetEndPoint(0)).Normalize();
                var o = new XYZ(d.Y, -d.X, 0);
                return this.flipped ? -o : o;
            }
        }
        /// <summary>Without model geometry: the location line widened by the wall type and raised by its height.</summary>
        internal override GeometryElement BuildGeometry(Options options)
        {
            if (this.shapes.Count > 0) return base.BuildGeometry(options);
            var g = new GeometryElement();
            var c = (this.location as LocationCurve)?.Curve as Line;
            var height = this.GetDouble(BuiltInParameter.WALL_USER_HEIGHT_PARAM);
            if (c == null || height <= 0 || this.Width <= 0) return g;
            var a = c.GetEndPoint(0); var b = c.GetEndPoint(1); var n = this.Orientation * (this.Width / 2);
            var baseZ = (this.document.GetElement(this.levelId) as Level)?.Elevation ?? a.Z;
            baseZ += this.GetDouble(BuiltInParameter.WALL_BASE_OFFSET);
            var profile = new List<XYZ> { a - n, b - n, b + n, a + n }.Select(p => new XYZ(p.X, p.Y, baseZ)).ToList();
            g.Add(Solid.Extrusion(new List<List<XYZ>> { profile }, XYZ.BasisZ * height, ElementId.InvalidElementId));
            return g;
        }
    }

    public partial class CeilingAndFloor : HostObject { internal CeilingAndFloor() { } }
    public partial class Floor : CeilingAndFloor { internal Floor() { } }
    public partial class Ceiling : CeilingAndFloor { internal Ceiling() { } }
    public partial class RoofBase : HostObject { internal RoofBase() { } }

    public partial class WallType : HostObjAttributes
    {
        internal WallType() { }
        internal double Width { get { return this.compoundStructure?.GetWidth() ?? this.GetDouble(BuiltInParameter.WALL_ATTR_WIDTH_PARAM); } }
    }
    public partial class FloorType : HostObjAttributes { internal FloorType() { } }
    public partial class CeilingType : HostObjAttributes { internal CeilingType() { } }
    public partial class RoofType : HostObjAttributes { internal RoofType() { } }

    /// <summary>The layers of a wall, floor, ceiling or roof type.</summary>
    public partial class CompoundStructure : APIObject
    {
        internal readonly List<double> widths = new List<double>();
        internal CompoundStructure(IEnumerable<double> widths) { this.widths.AddRange(widths); }
        public int LayerCount { get { return this.widths.Count; } }
        public double GetLayerWidth(int layerIdx) { return this.widths[layerIdx]; }
        internal double GetWidth() { return this.widths.Sum(); }
    }

    public partial class Opening : Element
    {
        internal ElementId hostId = ElementId.InvalidElementId;
        internal Opening() { }
        public Element Host { get { return this.document?.GetElement(this.hostId); } }
        internal override bool DependsOn(ElementId other) { return other == this.hostId; }
    }

    public partial class WallSweep : HostObject
    {
        internal List<ElementId> hostIds = new List<ElementId>();
        internal bool cutsWall;
        internal WallSweep() { }
        public IList<ElementId> GetHostIds() { return this.hostIds.ToList(); }
        public WallSweepInfo GetWallSweepInfo() { return new WallSweepInfo { CutsWall = this.cutsWall }; }
    }
    public partial class WallSweepInfo : APIObject
    {
        internal WallSweepInfo() { }
        public bool CutsWall { get; internal set; }
    }


    #endregion

    #region spatial elements

    /// <summary>Rooms, spaces and areas: a boundary on a level with a height.</summary>
    public partial class SpatialElement : Element
    {
        internal List<List<XYZ>> boundary = new List<List<XYZ>>();
        internal SpatialElement() { }
        public new string Name
        {
            get { var n = this.get_Parameter(BuiltInParameter.ROOM_NAME)?.AsString() ?? this.name; var number = this.Number; return string.IsNullOrEmpty(number) ? n : n + " " + number; }
            set { var p = this.get_Parameter(BuiltInParameter.ROOM_NAME); if (p != null) p.Set(value); else base.Name = value; }
        }
        internal string Number
        {
            get { return this.get_Parameter(BuiltInParameter.ROOM_NUMBER)?.AsString() ?? string.Empty; }
        }
        internal Level Level { get { return this.document?.GetElement(this.levelId) as Level; } }

        /// <summary>
        /// The options argument is ignored in this stub, so the finish or center boundary location
        /// has no effect, unlike Revit; each segment is a straight line between consecutive stored
        /// points, with points closer than 1e-6 skipped, and no segment carries a boundary element
        /// id.
        /// </summary>
        public IList<IList<BoundarySegment>> GetBoundarySegments(SpatialElementBoundaryOptions options)
        {
            var result = new List<IList<BoundarySegment>>();
            var z = this.Level?.Elevation ?? 0;
            foreach (var loop in this.boundary)
            {
                var segs = new List<BoundarySegment>();
                for (int i = 0; i < loop.Count; i++)
                {
                    var a = new XYZ(loop[i].X, loop[i].Y, z); var b = new XYZ(loop[(i + 1) % loop.Count].X, loop[(i + 1) % loop.Count].Y, z);
                    if (a.DistanceTo(b) > 1e-6) segs.Add(new BoundarySegment(Line.CreateBound(a, b)));
                }
                result.Add(segs);
            }
            return result;
        }

        internal double Height()
        {
            var upper = this.document?.GetElement(this.get_Parameter(BuiltInParameter.ROOM_UPPER_LEVEL)?.AsElementId()) as Level;
            var top = (upper ?? this.Level)?.Elevation ?? 0;
            var bottom = (this.Level?.Elevation ?? 0) + this.GetDouble(BuiltInParameter.ROOM_LOWER_OFFSET);
            return top + this.GetDouble(BuiltInParameter.ROOM_UPPER_OFFSET) - bottom;
        }

        internal void AddOrSet(BuiltInParameter bip, object value)
        {
            var p = this.get_Parameter(bip);
            if (p == null) this.AddParameter(null, bip, value is string ? StorageType.String : StorageType.Double, value, value is string ? SpecTypeId.String.Text : SpecTypeId.Length);
            else if (value is string s) p.Set(s); else p.Set(Convert.ToDouble(value));
        }

        internal override GeometryElement BuildGeometry(Options options)
        {
            if (this.shapes.Count > 0 || this.boundary.Count == 0) return base.BuildGeometry(options);
            var g = new GeometryElement();
            var baseZ = (this.Level?.Elevation ?? 0) + this.GetDouble(BuiltInParameter.ROOM_LOWER_OFFSET);
            var profile = this.boundary.Select(l => l.Select(p => new XYZ(p.X, p.Y, baseZ)).ToList()).ToList();
            var h = this.Height();
            if (h > 0) g.Add(Solid.Extrusion(profile, XYZ.BasisZ * h, ElementId.InvalidElementId));
            return g;
        }
    }

    public partial class Area : SpatialElement { internal Area() { } }

    public partial class BoundarySegment : IDisposable
    {
        private readonly Curve curve;
        internal BoundarySegment(Curve curve) { this.curve = curve; }
        public Curve GetCurve() { return this.curve; }
        public void Dispose() { }
    }

    public partial class SpatialElementBoundaryOptions : APIObject
    {
        public SpatialElementBoundaryOptions() { }
        /// <summary>
        /// The getter is private and nothing here reads it, so setting the boundary location
        /// changes no result in this stub.
        /// </summary>
        public SpatialElementBoundaryLocation SpatialElementBoundaryLocation { private get; set; } = SpatialElementBoundaryLocation.Finish;
    }

    public partial class AreaVolumeSettings : Element
    {
        internal readonly Dictionary<SpatialElementType, SpatialElementBoundaryLocation> locations = new Dictionary<SpatialElementType, SpatialElementBoundaryLocation>();
        internal AreaVolumeSettings() { }
        public static AreaVolumeSettings GetAreaVolumeSettings(Document document)
        {
            return document.AllElements().OfType<AreaVolumeSettings>().FirstOrDefault() ?? document.AddNew(new AreaVolumeSettings { name = "Area and Volume Computations" });
        }
        public SpatialElementBoundaryLocation GetSpatialElementBoundaryLocation(SpatialElementType spatialElementType)
        {
            return this.locations.TryGetValue(spatialElementType, out var l) ? l : SpatialElementBoundaryLocation.Finish;
        }
    }

    #endregion

    #region materials, styles, project

    public partial class Material : Element
    {
        internal Color color = new Color(128, 128, 128);
        internal int transparency;
        internal Material() { }
        public Color Color { get { return this.color; } }
    }

    public partial class GraphicsStyle : Element
    {
        internal ElementId styleCategoryId = ElementId.InvalidElementId;
        internal GraphicsStyle() { }
        public Category GraphicsStyleCategory { get { return this.document?.Settings.Categories.Find(this.styleCategoryId); } }
    }

    public partial class ProjectInfo : Element
    {
        internal ProjectInfo() { }
    }

    /// <summary>The project's position relative to the survey point.</summary>
    public partial class ProjectLocation : Instance
    {
        internal ProjectPosition position = new ProjectPosition(0, 0, 0, 0);
        internal ProjectLocation() { }
        /// <summary>The shared position at a project point: the stored origin's position moved by the rotated point.</summary>
        public ProjectPosition GetProjectPosition(XYZ point) { var p = this.GetTransform().OfPoint(point); return new ProjectPosition(p.X, p.Y, p.Z, this.position.Angle); }
        public override Transform GetTransform()
        {
            var p = this.position;
            return Transform.CreateTranslation(new XYZ(p.EastWest, p.NorthSouth, p.Elevation)) * Transform.CreateRotation(XYZ.BasisZ, p.Angle);
        }
    }

    public partial class ProjectPosition : APIObject
    {
        internal ProjectPosition(double ew, double ns, double elevation, double angle) { this.EastWest = ew; this.NorthSouth = ns; this.Elevation = elevation; this.Angle = angle; }
        public double EastWest { get; }
        public double NorthSouth { get; }
        public double Elevation { get; }
        public double Angle { get; }
    }

    public partial class SiteLocation : ElementType
    {
        internal SiteLocation() { }
        public double Latitude { get; internal set; }
        public double Longitude { get; internal set; }
        public double Elevation { get; internal set; }
        internal string PlaceName { get; set; } = string.Empty;
    }

    #endregion

    #region links

    public partial class RevitLinkType : ElementType
    {
        internal ExternalFileReference externalReference;
        internal ElementId parentId = ElementId.InvalidElementId;
        internal RevitLinkType() { }
        /// <summary>
        /// The callback is ignored in this stub, while Revit calls it to ask about saving
        /// shared-coordinate changes; only the stored link status changes here.
        /// </summary>
        public void Unload(ISaveSharedCoordinatesCallback callback) { this.SetStatus(LinkedFileStatus.Unloaded); }
        public bool UnloadLocally(ISaveSharedCoordinatesCallbackForUnloadLocally callback) { this.SetStatus(LinkedFileStatus.LocallyUnloaded); return true; }
        /// <summary>
        /// Loading here only checks that the stored path exists as a file and sets the status to
        /// Loaded or NotFound; nothing is read, and the returned result is empty whatever the
        /// outcome.
        /// </summary>
        public RevitLinkLoadResult Load()
        {
            var path = this.externalReference?.path;
            if (path == null || !File.Exists(path)) { this.SetStatus(LinkedFileStatus.NotFound); return new RevitLinkLoadResult(); }
            this.SetStatus(LinkedFileStatus.Loaded);
            return new RevitLinkLoadResult();
        }
        private void SetStatus(LinkedFileStatus status)
        {
            if (this.externalReference == null) return;
            this.externalReference.status = status;
        }
    }

    public interface ISaveSharedCoordinatesCallback { }
    public interface ISaveSharedCoordinatesCallbackForUnloadLocally { }

    public partial class RevitLinkLoadResult : APIObject
    {
        internal RevitLinkLoadResult() { }
    }

    /// <summary>A placed link: the linked model and its transform.</summary>
    public partial class RevitLinkInstance : Instance
    {
        internal Transform transform = Transform.Identity;
        internal RevitLinkInstance() { }
        public override Transform GetTransform() { return new Transform(this.transform); }
    }

    public partial class ExternalFileReference : APIObject
    {
        internal string path;
        internal LinkedFileStatus status = LinkedFileStatus.Loaded;
        internal ExternalFileReference(string path) { this.path = path; }
        public LinkedFileStatus GetLinkedFileStatus() { return this.status; }
        public ModelPath GetAbsolutePath() { return new ModelPath(this.path); }
    }

    #endregion

    #region shared parameters, direct shapes

    public partial class ParameterElement : Element { internal ParameterElement() { } }

    public partial class SharedParameterElement : ParameterElement
    {
        internal Guid guid;
        internal SharedParameterElement() { }
        public Guid GuidValue { get { return this.guid; } }
        public static SharedParameterElement Lookup(Document document, Guid guid) { return document.AllElements().OfType<SharedParameterElement>().FirstOrDefault(s => s.guid == guid); }
    }

    /// <summary>An element holding free geometry.</summary>
    public partial class DirectShape : Element
    {
        internal string applicationId = string.Empty, applicationDataId = string.Empty;
        internal DirectShape() { }
        /// <summary>
        /// This stub only checks that the category exists, while Revit also rejects categories that
        /// direct shapes may not use.
        /// </summary>
        public static DirectShape CreateElement(Document document, ElementId categoryId)
        {
            var category = document.Settings.Categories.Find(categoryId);
            if (category == null) throw new Exceptions.ArgumentException("The category id is not valid.");
            return document.AddNew(new DirectShape { category = category, name = "Direct Shape" });
        }
        /// <summary>
        /// Shapes are appended in this stub without any validity check, while Revit throws for
        /// geometry a direct shape cannot hold.
        /// </summary>
        public void AppendShape(IList<GeometryObject> pGeomArr)
        {
            var old = this.shapes.ToList();
            this.document?.RecordUndo(() => this.shapes = old);
            this.shapes = this.shapes.Concat(pGeomArr).ToList();
        }
    }


    public partial class ShapeBuilder : IDisposable { internal ShapeBuilder() { } public void Dispose() { } }

    /// <summary>Builds a solid or mesh from faces given as vertex loops.</summary>
    public partial class TessellatedShapeBuilder : ShapeBuilder
    {
        private readonly List<List<TessellatedFace>> faceSets = new List<List<TessellatedFace>>();
        private List<TessellatedFace> open;
        private TessellatedShapeBuilderResult result;
        public TessellatedShapeBuilder() { }
        public TessellatedShapeBuilderTarget Target { internal get; set; } = TessellatedShapeBuilderTarget.AnyGeometry;
        public TessellatedShapeBuilderFallback Fallback { internal get; set; } = TessellatedShapeBuilderFallback.Mesh;
        /// <summary>
        /// GraphicsStyleId is fixed to InvalidElementId in this stub and cannot be set, unlike
        /// Revit, where the builder's graphics style is settable.
        /// </summary>
        internal ElementId GraphicsStyleId { get; } = ElementId.InvalidElementId;
        /// <summary>
        /// The isSolid argument is ignored in this stub; Build decides between solid and mesh only
        /// by whether each face set is closed.
        /// </summary>
        public void OpenConnectedFaceSet(bool isSolid) { if (this.open != null) throw new Exceptions.InvalidOperationException("A face set is already open."); this.open = new List<TessellatedFace>(); }
        public void AddFace(TessellatedFace face) { if (this.open == null) throw new Exceptions.InvalidOperationException("No face set is open."); this.open.Add(face); }
        public void CloseConnectedFaceSet() { if (this.open == null) throw new Exceptions.InvalidOperationException("No face set is open."); this.faceSets.Add(this.open); this.open = null; }
        public void Build()
        {
            if (this.open != null) throw new Exceptions.InvalidOperationException("A face set is still open.");
            var objects = new List<GeometryObject>();
            foreach (var set in this.faceSets)
            {
                var faces = set.Select(f => (Face)new PlanarFace(f.loops.Select(l => l.ToList()).ToList(), f.MaterialId)).ToList();
                bool closed = IsClosed(set);
                if (this.Target != TessellatedShapeBuilderTarget.Mesh && (closed || this.Target == TessellatedShapeBuilderTarget.AnyGeometry && closed))
                    objects.Add(new Solid(faces) { graphicsStyleId = this.GraphicsStyleId });
                else if (this.Target == TessellatedShapeBuilderTarget.Solid && this.Fallback == TessellatedShapeBuilderFallback.Abort)
                    throw new Exceptions.InvalidOperationException("The faces do not close a solid.");
                else
                {
                    var vertices = new List<XYZ>(); var tris = new List<int[]>();
                    foreach (var f in faces)
                    {
                        var m = f.Triangulate();
                        int offset = vertices.Count; vertices.AddRange(m.vertices);
                        tris.AddRange(m.triangles.Select(t => new[] { t[0] + offset, t[1] + offset, t[2] + offset }));
                    }
                    objects.Add(new Mesh(vertices, tris) { graphicsStyleId = this.GraphicsStyleId, materialId = set.Count > 0 ? set[0].MaterialId : ElementId.InvalidElementId });
                }
            }
            this.result = new TessellatedShapeBuilderResult(objects);
        }
        /// <summary>A face set is closed when every edge is shared by exactly two faces in opposite directions.</summary>
        private static bool IsClosed(List<TessellatedFace> set)
        {
            var edges = new Dictionary<string, int>();
            Func<XYZ, string> key = p => Math.Round(p.X, 6) + "," + Math.Round(p.Y, 6) + "," + Math.Round(p.Z, 6);
            foreach (var f in set)
                foreach (var l in f.loops)
                    for (int i = 0; i < l.Count; i++)
                    {
                        var k = key(l[i]) + ">" + key(l[(i + 1) % l.Count]);
                        edges[k] = edges.TryGetValue(k, out var n) ? n + 1 : 1;
                    }
            return edges.Count > 0 && edges.All(e => e.Value == 1 && edges.ContainsKey(e.Key.Split('>')[1] + ">" + e.Key.Split('>')[0]));
        }
        public TessellatedShapeBuilderResult GetBuildResult() { if (this.result == null) throw new Exceptions.InvalidOperationException("Build has not run."); return this.result; }
    }

    public partial class TessellatedFace : APIObject
    {
        internal readonly List<List<XYZ>> loops;
        public TessellatedFace(IList<XYZ> outerLoopVertices, ElementId materialId) { this.loops = new List<List<XYZ>> { outerLoopVertices.ToList() }; this.MaterialId = materialId; }
        public TessellatedFace(IList<IList<XYZ>> loopVertices, ElementId materialId) { this.loops = loopVertices.Select(l => l.ToList()).ToList(); this.MaterialId = materialId; }
        internal ElementId MaterialId { get; set; }
    }

    public partial class TessellatedShapeBuilderResult : APIObject
    {
        private readonly List<GeometryObject> objects;
        internal TessellatedShapeBuilderResult(List<GeometryObject> objects) { this.objects = objects; }
        public IList<GeometryObject> GetGeometricalObjects() { return this.objects.ToList(); }
    }

    #endregion

    #region utilities

    public static partial class ElementTransformUtils
    {
        /// <summary>
        /// A missing element is silently skipped in this stub (MoveShapes returns on null), while
        /// Revit throws for an id that is not a valid element.
        /// </summary>
        public static void MoveElement(Document document, ElementId elementToMove, XYZ translation)
        {
            var e = document.GetElement(elementToMove);
            if (e?.Location == null || !e.Location.Move(translation)) MoveShapes(e, Transform.CreateTranslation(translation));
        }
        public static void RotateElement(Document document, ElementId elementToRotate, Line axis, double angle)
        {
            var e = document.GetElement(elementToRotate);
            if (e?.Location == null || !e.Location.Rotate(axis, angle)) MoveShapes(e, Transform.CreateRotationAtPoint(axis.Direction, angle, axis.Origin));
        }
        /// <summary>Mirrored copies (or the elements themselves) reflected in the plane.</summary>
        public static IList<ElementId> MirrorElements(Document document, ICollection<ElementId> elementsToMirror, Plane plane, bool mirrorCopies)
        {
            var result = new List<ElementId>();
            var t = Transform.CreateReflection(plane);
            foreach (var id in elementsToMirror)
            {
                var source = document.GetElement(id);
                var target = mirrorCopies ? document.CopyElement(source) : source;
                if (target.Location is LocationPoint lp) lp.Point = t.OfPoint(lp.Point);
                else if (target.Location is LocationCurve lc) lc.Curve = lc.Curve.CreateTransformed(t);
                if (target is FamilyInstance fi)
                {
                    var h = fi.handOrientation; var f = fi.facingOrientation; var u = fi.upOrientation; var m = fi.mirrored;
                    document.RecordUndo(() => { fi.handOrientation = h; fi.facingOrientation = f; fi.upOrientation = u; fi.mirrored = m; });
                    fi.handOrientation = t.OfVector(h); fi.facingOrientation = t.OfVector(f); fi.upOrientation = t.OfVector(u); fi.mirrored = !m;
                    fi.BuildConnectors();
                }
                else if (target.Location == null) MoveShapes(target, t);
                if (mirrorCopies) result.Add(target.Id);
            }
            return result;
        }
        private static void MoveShapes(Element e, Transform t)
        {
            if (e == null) return;
            var old = e.shapes;
            e.Document?.RecordUndo(() => e.shapes = old);
            e.shapes = old.Select(s => s.Transformed(t)).ToList();
        }
    }

    /// <summary>Joins between elements (kept as pairs on the document).</summary>
    public static partial class JoinGeometryUtils
    {
        public static ICollection<ElementId> GetJoinedElements(Document document, Element element)
        {
            return document.joins.Where(j => j.Item1 == element.Id || j.Item2 == element.Id).Select(j => j.Item1 == element.Id ? j.Item2 : j.Item1).ToList();
        }
        /// <summary>The first element of a join cuts the second.</summary>
        public static bool IsCuttingElementInJoin(Document document, Element firstElement, Element secondElement)
        {
            var join = document.joins.FirstOrDefault(j => Pair(j, firstElement.Id, secondElement.Id));
            if (join == null) throw new Exceptions.ArgumentException("The elements are not joined.");
            return join.Item1 == firstElement.Id;
        }
        public static void UnjoinGeometry(Document document, Element firstElement, Element secondElement)
        {
            var join = document.joins.FirstOrDefault(j => Pair(j, firstElement.Id, secondElement.Id));
            if (join == null) throw new Exceptions.ArgumentException("The elements are not joined.");
            int index = document.joins.IndexOf(join);
            document.joins.Remove(join);
            document.RecordUndo(() => document.joins.Insert(index, join));
        }
        private static bool Pair(Tuple<ElementId, ElementId> j, ElementId a, ElementId b) { return j.Item1 == a && j.Item2 == b || j.Item1 == b && j.Item2 == a; }
    }

    public partial class Document
    {
        internal readonly List<Tuple<ElementId, ElementId>> joins = new List<Tuple<ElementId, ElementId>>();
    }

    public static partial class InstanceVoidCutUtils
    {
        /// <summary>Instances whose voids cut the element (kept as cut pairs on the document).</summary>
        public static ICollection<ElementId> GetCuttingVoidInstances(Element element) { return element.Document.voidCuts.Where(c => c.Item1 == element.Id).Select(c => c.Item2).ToList(); }
    }

    public partial class Document
    {
        internal readonly List<Tuple<ElementId, ElementId>> voidCuts = new List<Tuple<ElementId, ElementId>>();
    }

    #endregion
}
