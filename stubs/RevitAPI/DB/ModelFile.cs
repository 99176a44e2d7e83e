// Stand-in for Autodesk Revit's API (cannot run here): members SelveFen calls, plain but working.
// The stand-in's model file: one plain XML format for projects and families (read by
// Application.OpenDocumentFile, written by Document.SaveAs). Lengths are in feet, angles in radians.
//   <RevitModel kind="project|family" [activeView="id"] [title="..."]>
//     <Subcategory parent="OST_x" id="..." name="..."/>
//     <Element id="..." class="Wall|Mechanical.Duct|FamilyInstance|..." category="OST_x" name="..." type="id" level="id">
//       <State .../>                      class-specific state (elevation, host, hand/facing/up, system, shape ...)
//       <P bip="BUILTIN" | name="..." storage="Double|Integer|String|ElementId" [spec] [group] [readonly]>value</P>
//       <Location point="x y z" [rotation]/> or <Location><Line start end/> | <Arc .../></Location>
//       <Geometry> <Extrusion vector="x y z"><Loop>x y z; ...</Loop></Extrusion> | <Box min max/> | <Solid><Face><Loop/></Face></Solid> | <Mesh/> | curves </Geometry>
//       <Connector id domain type shape origin direction xdirection radius width height [system]><ConnectedTo element connector/></Connector>
//       <ConnectorDefinition .../> (symbols, family connectors)   <Entity schema name><Value field type>...</Value></Entity>
//       <FamilyDocument><RevitModel kind="family">...</RevitModel></FamilyDocument> (loaded families)
//     </Element>
//     <FamilyManager> (families: parameters and types)   <Join/> <VoidCut/>
//   </RevitModel>
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Autodesk.Revit.DB
{
    internal static partial class ModelFile
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        #region values

        internal static string D(double v) { var s = v.ToString("R", Inv); return double.Parse(s, NumberStyles.Float, Inv) == v ? s : v.ToString("G17", Inv); }
        internal static double D(string s) { return double.Parse(s, NumberStyles.Float, Inv); }
        internal static string P(XYZ p) { return D(p.X) + " " + D(p.Y) + " " + D(p.Z); }
        internal static XYZ P(string s) { var f = s.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries); return new XYZ(D(f[0]), D(f[1]), D(f[2])); }
        internal static string Ps(IEnumerable<XYZ> pts) { return string.Join("; ", pts.Select(P)); }
        internal static List<XYZ> Ps(string s) { return s.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(x => P(x.Trim())).ToList(); }
        internal static string Id(ElementId id) { return id == null ? "-1" : id.Value.ToString(Inv); }
        internal static ElementId Id(string s) { return string.IsNullOrEmpty(s) ? ElementId.InvalidElementId : new ElementId(long.Parse(s, Inv)); }
        private static string A(XElement x, string name) { return x.Attribute(name)?.Value; }
        private static ElementId IdA(XElement x, string name) { return Id(A(x, name)); }
        private static double DA(XElement x, string name, double d = 0) { var s = A(x, name); return s == null ? d : D(s); }
        private static bool BA(XElement x, string name) { var s = A(x, name); return s == "1" || s == "true"; }
        private static T EA<T>(XElement x, string name, T d) where T : struct { var s = A(x, name); return s == null ? d : (T)Enum.Parse(typeof(T), s); }
        private static void Set(XElement x, string name, object v) { if (v != null) x.SetAttributeValue(name, v is double d ? D(d) : v is bool b ? (b ? "1" : "0") : v is XYZ p ? P(p) : v is ElementId i ? Id(i) : Convert.ToString(v, Inv)); }

        private static readonly Dictionary<string, ForgeTypeId> Specs = new Dictionary<string, ForgeTypeId>
        {
            { "length", SpecTypeId.Length }, { "angle", SpecTypeId.Angle }, { "area", SpecTypeId.Area }, { "volume", SpecTypeId.Volume },
            { "number", SpecTypeId.Number }, { "int", SpecTypeId.Int }, { "text", SpecTypeId.String.Text }, { "url", SpecTypeId.String.Url },
            { "yesno", SpecTypeId.Boolean.YesNo }, { "material", SpecTypeId.Reference.Material },
        };
        private static string SpecName(ForgeTypeId spec) { var hit = Specs.FirstOrDefault(p => p.Value == spec); return hit.Key ?? spec?.TypeId; }
        private static ForgeTypeId Spec(string s) { return s == null ? null : Specs.TryGetValue(s, out var f) ? f : new ForgeTypeId(s); }

        private static string Cat(Category c) { return c == null ? null : Enum.IsDefined(typeof(BuiltInCategory), (int)c.Id.Value) ? ((BuiltInCategory)(int)c.Id.Value).ToString() : Id(c.Id); }
        private static Category Cat(Document doc, string s)
        {
            if (string.IsNullOrEmpty(s)) return null;
            if (Enum.TryParse<BuiltInCategory>(s, out var bic) && !char.IsDigit(s.TrimStart('-')[0])) return doc.Settings.Categories.get_Item(bic);
            return doc.Settings.Categories.Find(Id(s));
        }

        #endregion

        #region read

        internal static Document Read(ApplicationServices.Application application, string path)
        {
            var root = XDocument.Load(path).Root;
            var doc = FromXml(application, root);
            doc.PathName = Path.GetFullPath(path);
            doc.IsModified = false;
            return doc;
        }

        internal static Document FromXml(ApplicationServices.Application application, XElement root)
        {
            if (root.Name.LocalName != "RevitModel") throw new Exceptions.InvalidOperationException("The file is no model file.");
            var doc = new Document(application, A(root, "kind") == "family");
            foreach (var s in root.Elements("Subcategory"))
            {
                var parent = Cat(doc, A(s, "parent"));
                var sub = new Category(Id(A(s, "id")), A(s, "name"), parent.CategoryType, parent);
                parent.subCategories.Insert(sub.Name, sub);
            }
            foreach (var px in root.Elements("ParameterId")) doc.SetParameterId(A(px, "name"), IdA(px, "id"));
            var pending = new List<Tuple<Element, XElement>>();
            foreach (var x in root.Elements("Element"))
            {
                var element = NewElement(A(x, "class"));
                element.id = IdA(x, "id");
                doc.AddWithId(element);
                pending.Add(Tuple.Create(element, x));
            }
            foreach (var p in pending) ReadElement(doc, p.Item1, p.Item2);
            // connections once every connector exists
            foreach (var p in pending)
                foreach (var cx in p.Item2.Elements("Connector"))
                {
                    var c = p.Item1.connectorManager?.Lookup(int.Parse(A(cx, "id")));
                    foreach (var tx in cx.Elements("ConnectedTo"))
                    {
                        var other = doc.GetElement(IdA(tx, "element"))?.connectorManager?.Lookup(int.Parse(A(tx, "connector")));
                        if (c != null && other != null && !c.refs.Contains(other)) { c.refs.Add(other); other.refs.Add(c); }
                    }
                }
            var fm = root.Element("FamilyManager");
            if (fm != null && doc.IsFamilyDocument) ReadFamilyManager(doc, fm);
            foreach (var j in root.Elements("Join")) doc.joins.Add(Tuple.Create(IdA(j, "first"), IdA(j, "second")));
            foreach (var j in root.Elements("VoidCut")) doc.voidCuts.Add(Tuple.Create(IdA(j, "element"), IdA(j, "cutting")));
            if (A(root, "activeView") != null) doc.activeViewId = IdA(root, "activeView");
            if (A(root, "title") != null && doc.IsFamilyDocument) doc.familyTitle = A(root, "title");
            doc.undoLog.Clear();
            return doc;
        }

        private static Element NewElement(string className)
        {
            var type = typeof(Element).Assembly.GetType("Autodesk.Revit.DB." + className) ?? typeof(Element).Assembly.GetType(className);
            if (type == null || !typeof(Element).IsAssignableFrom(type)) throw new Exceptions.InvalidOperationException("Unknown element class " + className + ".");
            return (Element)Activator.CreateInstance(type, true);
        }

        private static void ReadElement(Document doc, Element e, XElement x)
        {
            e.category = Cat(doc, A(x, "category"));
            e.name = A(x, "name") ?? string.Empty;
            e.typeId = IdA(x, "type");
            e.levelId = IdA(x, "level");
            e.ownerViewId = IdA(x, "ownerView");
            e.uniqueId = A(x, "uniqueId");
            foreach (var px in x.Elements("P"))
            {
                var bip = A(px, "bip") != null ? (BuiltInParameter)Enum.Parse(typeof(BuiltInParameter), A(px, "bip")) : BuiltInParameter.INVALID;
                var storage = EA(px, "storage", StorageType.String);
                var value = storage == StorageType.None ? null : (object)px.Value;
                if (px.Attribute("null") != null) value = null;
                var guid = A(px, "guid") != null ? Guid.Parse(A(px, "guid")) : Guid.Empty;
                var p = e.AddParameter(A(px, "name"), bip, storage, storage == StorageType.String ? px.Value : value, Spec(A(px, "spec")), EA(px, "group", BuiltInParameterGroup.INVALID), BA(px, "readonly"), guid);
                if (storage == StorageType.String && px.Attribute("null") != null) p.value = null;
                p.instanceDefault = BA(px, "instanceDefault");
            }
            var lx = x.Element("Location");
            if (lx != null)
            {
                if (A(lx, "point") != null) e.location = new LocationPoint(P(A(lx, "point")), DA(lx, "rotation")) { owner = e };
                else e.location = new LocationCurve(ReadCurve(lx.Elements().First())) { owner = e };
            }
            var gx = x.Element("Geometry");
            if (gx != null) e.shapes = gx.Elements().Select(ReadShape).ToList();
            foreach (var ex in x.Elements("Entity"))
            {
                var schema = Schema.Lookup(Guid.Parse(A(ex, "schema")));
                if (schema == null)
                {
                    var builder = new SchemaBuilder(Guid.Parse(A(ex, "schema"))).SetSchemaName(A(ex, "name"));
                    foreach (var vx in ex.Elements("Value")) builder.AddSimpleField(A(vx, "field"), Type.GetType(A(vx, "type")));
                    schema = builder.Finish();
                }
                var entity = new Entity(schema);
                foreach (var vx in ex.Elements("Value")) entity.SetRaw(A(vx, "field"), Convert.ChangeType(vx.Value, Type.GetType(A(vx, "type")), Inv));
                e.entities[schema.GUID] = entity;
            }
            ReadState(doc, e, x);
            var connectors = x.Elements("Connector").ToList();
            if (connectors.Count > 0)
            {
                e.connectorManager = new ConnectorManager();
                foreach (var cx in connectors)
                {
                    var c = e.connectorManager.Add(new Connector(e, int.Parse(A(cx, "id")), EA(cx, "domain", Domain.DomainHvac), EA(cx, "type", ConnectorType.End)));
                    c.Place(P(A(cx, "origin")), P(A(cx, "direction")), P(A(cx, "xdirection") ?? "1 0 0"));
                    c.shape = EA(cx, "shape", ConnectorProfileType.Round);
                    c.radius = DA(cx, "radius"); c.width = DA(cx, "width"); c.height = DA(cx, "height"); c.flow = DA(cx, "flow"); c.angle = DA(cx, "angle");
                    c.flow_direction = EA(cx, "flowDirection", FlowDirectionType.Bidirectional);
                    c.systemId = IdA(cx, "system");
                    c.description = A(cx, "description") ?? string.Empty;
                }
            }
            else if (e is MEPCurve run) run.BuildConnectors();
            else if (e is FamilyInstance fi) fi.BuildConnectors();
        }

        internal static Curve ReadCurve(XElement x)
        {
            switch (x.Name.LocalName)
            {
                case "Line": return Line.CreateBound(P(A(x, "start")), P(A(x, "end")));
                case "Arc": return new Arc(P(A(x, "center")), DA(x, "radius"), DA(x, "startAngle"), DA(x, "endAngle"), P(A(x, "xdirection")), P(A(x, "ydirection")));
                case "Ellipse": return new Ellipse(P(A(x, "center")), DA(x, "radiusX"), DA(x, "radiusY"), P(A(x, "xdirection")), P(A(x, "ydirection")), DA(x, "startAngle"), DA(x, "endAngle"));
                case "NurbSpline": return new NurbSpline(Ps(A(x, "points")), int.Parse(A(x, "degree")));
                case "HermiteSpline": return new HermiteSpline(Ps(A(x, "points")));
            }
            throw new Exceptions.InvalidOperationException("Unknown curve " + x.Name.LocalName + ".");
        }

        internal static XElement WriteCurve(Curve c)
        {
            switch (c)
            {
                case Line l: return new XElement("Line", new XAttribute("start", P(l.GetEndPoint(0))), new XAttribute("end", P(l.GetEndPoint(1))));
                case Arc a: return new XElement("Arc", new XAttribute("center", P(a.center)), new XAttribute("radius", D(a.radius)), new XAttribute("startAngle", D(a.start)), new XAttribute("endAngle", D(a.end)), new XAttribute("xdirection", P(a.xDir)), new XAttribute("ydirection", P(a.yDir)));
                case Ellipse el: return new XElement("Ellipse", new XAttribute("center", P(el.center)), new XAttribute("radiusX", D(el.radiusX)), new XAttribute("radiusY", D(el.radiusY)), new XAttribute("xdirection", P(el.xDir)), new XAttribute("ydirection", P(el.yDir)), new XAttribute("startAngle", D(el.start)), new XAttribute("endAngle", D(el.end)));
                case NurbSpline n: return new XElement("NurbSpline", new XAttribute("degree", n.degree), new XAttribute("points", Ps(n.controlPoints)));
                case HermiteSpline h: return new XElement("HermiteSpline", new XAttribute("points", Ps(h.points)));
            }
            throw new Exceptions.InvalidOperationException("Unknown curve.");
        }

        /// <summary>Geometry: Extrusion (profile loops moved along a vector), Box, Solid (faces), Mesh, curves, PolyLine, Point.</summary>
        internal static GeometryObject ReadShape(XElement x)
        {
            var material = IdA(x, "material");
            GeometryObject result;
            switch (x.Name.LocalName)
            {
                case "Extrusion":
                    result = Solid.Extrusion(x.Elements("Loop").Select(l => Ps(l.Value)).ToList(), P(A(x, "vector")), material);
                    break;
                case "Box":
                    {
                        var min = P(A(x, "min")); var max = P(A(x, "max"));
                        var loop = new List<XYZ> { min, new XYZ(max.X, min.Y, min.Z), new XYZ(max.X, max.Y, min.Z), new XYZ(min.X, max.Y, min.Z) };
                        result = Solid.Extrusion(new List<List<XYZ>> { loop }, new XYZ(0, 0, max.Z - min.Z), material);
                        break;
                    }
                case "Solid":
                    result = new Solid(x.Elements("Face").Select(f => (Face)new PlanarFace(f.Elements("Loop").Select(l => Ps(l.Value)).ToList(), IdA(f, "material"))));
                    break;
                case "Mesh":
                    result = new Mesh(Ps(x.Element("Vertices").Value), x.Element("Triangles").Value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(t => t.Trim().Split(' ').Select(int.Parse).ToArray()).ToList()) { materialId = material };
                    break;
                case "PolyLine": result = new PolyLine(Ps(A(x, "points"))); break;
                default: result = ReadCurve(x); break;
            }
            result.graphicsStyleId = IdA(x, "style");
            return result;
        }

        internal static XElement WriteShape(GeometryObject o)
        {
            XElement x;
            switch (o)
            {
                case Solid s:
                    x = new XElement("Solid", s.faces.Select(f => new XElement("Face", f.materialId != ElementId.InvalidElementId ? new XAttribute("material", Id(f.materialId)) : null, f.loops.Select(l => new XElement("Loop", Ps(l))))));
                    break;
                case Mesh m:
                    x = new XElement("Mesh", new XElement("Vertices", Ps(m.vertices)), new XElement("Triangles", string.Join("; ", m.triangles.Select(t => string.Join(" ", t)))));
                    if (m.materialId != ElementId.InvalidElementId) x.SetAttributeValue("material", Id(m.materialId));
                    break;
                case PolyLine pl: x = new XElement("PolyLine", new XAttribute("points", Ps(pl.points))); break;
                case Curve c: x = WriteCurve(c); break;
                default: return null;
            }
            if (o.graphicsStyleId != ElementId.InvalidElementId) x.SetAttributeValue("style", Id(o.graphicsStyleId));
            return x;
        }

        #endregion

        #region state of the element classes

        private static void ReadState(Document doc, Element e, XElement x)
        {
            var s = x.Element("State");
            if (s == null) s = new XElement("State");
            switch (e)
            {
                case Level l: l.elevation = DA(s, "elevation"); break;
                case Family f:
                    f.isOwnerFamily = BA(s, "owner"); f.isInPlace = BA(s, "inPlace"); f.placementType = EA(s, "placement", FamilyPlacementType.OneLevelBased); f.isShared = BA(s, "shared");
                    var fd = x.Element("FamilyDocument");
                    if (fd != null) f.familyXml = fd.Elements().First().ToString();
                    break;
                case FamilySymbol fs:
                    fs.familyId = IdA(s, "family"); fs.isActive = A(s, "active") != "0"; fs.familyName = A(s, "familyName") ?? string.Empty;
                    fs.connectorDefinitions = x.Elements("ConnectorDefinition").Select(ReadDefinition).ToList();
                    break;
                case FamilyInstance fi:
                    fi.hostId = IdA(s, "host"); fi.superComponentId = IdA(s, "superComponent"); fi.roomId = IdA(s, "room");
                    if (A(s, "hand") != null) fi.handOrientation = P(A(s, "hand"));
                    if (A(s, "facing") != null) fi.facingOrientation = P(A(s, "facing"));
                    if (A(s, "up") != null) fi.upOrientation = P(A(s, "up"));
                    if (A(s, "hand") == null && fi.location is LocationPoint lp && Math.Abs(lp.Rotation) > 0)
                    {
                        fi.handOrientation = new XYZ(Math.Cos(lp.Rotation), Math.Sin(lp.Rotation), 0);
                        fi.facingOrientation = new XYZ(-Math.Sin(lp.Rotation), Math.Cos(lp.Rotation), 0);
                    }
                    fi.mirrored = BA(s, "mirrored"); fi.handFlipped = BA(s, "handFlipped"); fi.facingFlipped = BA(s, "facingFlipped"); fi.isSlantedColumn = BA(s, "slanted");
                    fi.structuralType = EA(s, "structuralType", Structure.StructuralType.NonStructural);
                    break;
                case Electrical.Wire w: w.systemId = IdA(s, "system"); w.vertices = A(s, "vertices") != null ? Ps(A(s, "vertices")) : new List<XYZ>(); w.wiringType = EA(s, "wiringType", Electrical.WiringType.Arc); break;
                case Mechanical.FlexDuct fd2: fd2.systemId = IdA(s, "system"); fd2.points = A(s, "points") != null ? Ps(A(s, "points")) : new List<XYZ>(); break;
                case Plumbing.FlexPipe fp: fp.systemId = IdA(s, "system"); fp.points = A(s, "points") != null ? Ps(A(s, "points")) : new List<XYZ>(); break;
                case MEPCurve mc: mc.systemId = IdA(s, "system"); break;
                case MEPCurveType mt:
                    mt.shape = EA(s, "shape", ConnectorProfileType.Round);
                    if (mt is Electrical.CableTrayType ct) ct.withFitting = A(s, "withFitting") != "0";
                    if (mt is Electrical.ConduitType cd) cd.withFitting = A(s, "withFitting") != "0";
                    foreach (var fx in x.Elements("Fitting")) mt.fittings[A(fx, "kind")] = IdA(fx, "symbol");
                    foreach (var sx in x.Elements("DefaultSize")) mt.defaultSizes.Add(Tuple.Create((BuiltInParameter)Enum.Parse(typeof(BuiltInParameter), A(sx, "bip")), DA(sx, "value")));
                    foreach (var rx in x.Elements("Rule")) mt.RoutingPreferenceManager.Group(EA(rx, "group", RoutingPreferenceRuleGroupType.Segments)).Add(new RoutingPreferenceRule(IdA(rx, "part"), A(rx, "description") ?? string.Empty));
                    if (mt.compoundStructure == null && A(s, "layers") != null) mt.compoundStructure = new CompoundStructure(A(s, "layers").Split(' ').Select(D));
                    break;
                case MEPSystemType st: st.classification = EA(s, "classification", MEPSystemClassification.UndefinedSystemClassification); break;
                case HostObjAttributes ha: if (A(s, "layers") != null) ha.compoundStructure = new CompoundStructure(A(s, "layers").Split(' ').Select(D)); break;
                case Wall wall: wall.flipped = BA(s, "flipped"); break;
                case Opening op: op.hostId = IdA(s, "host"); break;
                case WallSweep ws: ws.hostIds = (A(s, "hosts") ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(Id).ToList(); ws.cutsWall = BA(s, "cutsWall"); break;
                case Architecture.Railing r: r.hostId = IdA(s, "host"); break;
                case SpatialElement se: se.boundary = x.Elements("Boundary").Select(b => Ps(b.Value)).ToList(); break;
                case Material m:
                    if (A(s, "color") != null) { var c = A(s, "color").Split(' ').Select(byte.Parse).ToArray(); m.color = new Color(c[0], c[1], c[2]); }
                    m.transparency = (int)DA(s, "transparency"); break;
                case GraphicsStyle gs: gs.styleCategoryId = IdA(s, "styleCategory"); break;
                case ProjectLocation pl: pl.position = new ProjectPosition(DA(s, "eastWest"), DA(s, "northSouth"), DA(s, "elevation"), DA(s, "angle")); break;
                case SiteLocation sl: sl.Latitude = DA(s, "latitude"); sl.Longitude = DA(s, "longitude"); sl.Elevation = DA(s, "elevation"); sl.PlaceName = A(s, "place") ?? string.Empty; break;
                case RevitLinkType lt:
                    if (A(s, "path") != null) lt.externalReference = new ExternalFileReference(A(s, "path")) { status = EA(s, "status", LinkedFileStatus.Loaded) };
                    lt.parentId = IdA(s, "parent"); break;
                case RevitLinkInstance li:
                    if (A(s, "origin") != null) li.transform = new Transform(P(A(s, "origin")), P(A(s, "basisX")), P(A(s, "basisY")), P(A(s, "basisZ"))); break;
                case View v:
                    v.viewType = EA(s, "viewType", v.viewType); v.detailLevel = EA(s, "detailLevel", ViewDetailLevel.Medium); v.displayStyle = EA(s, "displayStyle", DisplayStyle.Wireframe);
                    v.scale = (int)DA(s, "scale", 100); v.isTemplate = BA(s, "template"); v.templateId = IdA(s, "viewTemplate"); v.genLevelId = IdA(s, "genLevel"); v.sketchPlaneId = IdA(s, "sketchPlane");
                    foreach (var id in (A(s, "hiddenCategories") ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)) v.hiddenCategories.Add(Id(id));
                    foreach (var id in (A(s, "hiddenElements") ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)) v.hiddenElements.Add(Id(id));
                    if (v is View3D v3 && A(s, "sectionMin") != null) { v3.sectionBox = new BoundingBoxXYZ { Min = P(A(s, "sectionMin")), Max = P(A(s, "sectionMax")) }; v3.isSectionBoxActive = BA(s, "sectionActive"); }
                    if (v is ViewPlan vp && x.Element("ViewRange") != null)
                    {
                        vp.range = new PlanViewRange(vp.genLevelId);
                        foreach (var rx in x.Element("ViewRange").Elements("Plane"))
                        {
                            var plane = EA(rx, "plane", PlanViewPlane.CutPlane);
                            vp.range.SetLevelId(plane, IdA(rx, "level")); vp.range.SetOffset(plane, DA(rx, "offset"));
                        }
                    }
                    if (v is ViewSchedule vs) { vs.keyScheduleParameterName = A(s, "keyParameter") ?? string.Empty; vs.definition.categoryId = IdA(s, "scheduleCategory"); }
                    break;
                case ViewFamilyType vft: vft.viewFamily = EA(s, "viewFamily", ViewFamily.Invalid); break;
                case ReferencePlane rp: rp.bubbleEnd = P(A(s, "bubbleEnd") ?? "0 0 0"); rp.freeEnd = P(A(s, "freeEnd") ?? "1 0 0"); rp.cutVector = P(A(s, "cutVector") ?? "0 0 1"); break;
                case SketchPlane sp: sp.plane = new Plane(P(A(s, "xvec") ?? "1 0 0"), P(A(s, "yvec") ?? "0 1 0"), P(A(s, "origin") ?? "0 0 0")); break;
                case ModelCurve mcv: mcv.sketchPlaneId = IdA(s, "sketchPlane"); mcv.visibility = ReadVisibility(s); break;
                case CurveElement ce: ce.sketchPlaneId = IdA(s, "sketchPlane"); break;
                case ModelText mtx: mtx.text = A(s, "text") ?? string.Empty; mtx.Depth = DA(s, "depth"); ReadForm(mtx, s); break;
                case Extrusion ex:
                    ReadForm(ex, s); ex.startOffset = DA(s, "startOffset"); ex.endOffset = DA(s, "endOffset"); ex.normal = P(A(s, "normal") ?? "0 0 1");
                    ex.profile = x.Elements("Profile").Select(l => Ps(l.Value)).ToList(); break;
                case GenericForm gf: ReadForm(gf, s); break;
                case GeomCombination gc: gc.members.AddRange((A(s, "members") ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(Id)); break;
                case ConnectorElement cel: cel.definition = ReadDefinition(x.Element("ConnectorDefinition") ?? new XElement("ConnectorDefinition")); cel.isPrimary = BA(s, "primary"); break;
                case NestedFamilyTypeReference nr: nr.categoryId = IdA(s, "category"); nr.FamilyName = A(s, "familyName") ?? string.Empty; break;
                case SharedParameterElement spe: spe.guid = Guid.Parse(A(s, "guid") ?? Guid.Empty.ToString()); break;
                case DirectShape ds: ds.applicationId = A(s, "applicationId") ?? string.Empty; ds.applicationDataId = A(s, "applicationDataId") ?? string.Empty; break;
                case AreaVolumeSettings avs: foreach (var lx in x.Elements("BoundaryLocation")) avs.locations[EA(lx, "type", SpatialElementType.Room)] = EA(lx, "location", SpatialElementBoundaryLocation.Finish); break;
                case TextElement te: te.text = A(s, "text") ?? string.Empty; break;
                case ElementType et: et.familyName = A(s, "familyName") ?? string.Empty; break;
            }
            if (e is ElementType et2 && !(e is FamilySymbol) && A(s, "familyName") != null) et2.familyName = A(s, "familyName");
        }

        private static void ReadForm(GenericForm f, XElement s) { f.isSolid = A(s, "solid") != "0"; f.subcategoryId = IdA(s, "subcategory"); f.visibility = ReadVisibility(s); }

        private static FamilyElementVisibility ReadVisibility(XElement s)
        {
            var v = new FamilyElementVisibility();
            var hidden = (A(s, "hiddenIn") ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            v.IsShownInCoarse = !hidden.Contains("Coarse"); v.IsShownInMedium = !hidden.Contains("Medium"); v.IsShownInFine = !hidden.Contains("Fine");
            v.IsShownInFrontBack = !hidden.Contains("FrontBack"); v.IsShownInLeftRight = !hidden.Contains("LeftRight"); v.IsShownInPlanRCPCut = !hidden.Contains("PlanRCPCut");
            return v;
        }

        private static string HiddenIn(FamilyElementVisibility v)
        {
            var h = new List<string>();
            if (!v.IsShownInCoarse) h.Add("Coarse"); if (!v.IsShownInMedium) h.Add("Medium"); if (!v.IsShownInFine) h.Add("Fine");
            if (!v.IsShownInFrontBack) h.Add("FrontBack"); if (!v.IsShownInLeftRight) h.Add("LeftRight"); if (!v.IsShownInPlanRCPCut) h.Add("PlanRCPCut");
            return h.Count == 0 ? null : string.Join(" ", h);
        }

        private static ConnectorDefinition ReadDefinition(XElement d)
        {
            return new ConnectorDefinition
            {
                Origin = P(A(d, "origin") ?? "0 0 0"), Direction = P(A(d, "direction") ?? "0 0 1"), XDirection = P(A(d, "xdirection") ?? "1 0 0"),
                Domain = EA(d, "domain", Domain.DomainHvac), Shape = EA(d, "shape", ConnectorProfileType.Round),
                Radius = DA(d, "radius"), Width = DA(d, "width"), Height = DA(d, "height"),
                Flow = EA(d, "flowDirection", FlowDirectionType.Bidirectional), Classification = EA(d, "classification", MEPSystemClassification.UndefinedSystemClassification),
            };
        }

        private static XElement WriteDefinition(ConnectorDefinition d)
        {
            var x = new XElement("ConnectorDefinition");
            Set(x, "origin", d.Origin); Set(x, "direction", d.Direction); Set(x, "xdirection", d.XDirection); Set(x, "domain", d.Domain); Set(x, "shape", d.Shape);
            Set(x, "radius", d.Radius); Set(x, "width", d.Width); Set(x, "height", d.Height); Set(x, "flowDirection", d.Flow); Set(x, "classification", d.Classification);
            return x;
        }

        private static void WriteState(Element e, XElement x)
        {
            var s = new XElement("State");
            switch (e)
            {
                case Level l: Set(s, "elevation", l.elevation); break;
                case Family f:
                    Set(s, "owner", f.isOwnerFamily); Set(s, "inPlace", f.isInPlace); Set(s, "placement", f.placementType); if (f.isShared) Set(s, "shared", true);
                    if (f.familyXml != null) x.Add(new XElement("FamilyDocument", XElement.Parse(f.familyXml)));
                    break;
                case FamilySymbol fs:
                    Set(s, "family", fs.familyId); Set(s, "active", fs.isActive); if (fs.familyName.Length > 0) Set(s, "familyName", fs.familyName);
                    foreach (var d in fs.connectorDefinitions) x.Add(WriteDefinition(d));
                    break;
                case FamilyInstance fi:
                    Set(s, "host", fi.hostId); Set(s, "superComponent", fi.superComponentId); Set(s, "room", fi.roomId);
                    Set(s, "hand", fi.handOrientation); Set(s, "facing", fi.facingOrientation); Set(s, "up", fi.upOrientation);
                    Set(s, "mirrored", fi.mirrored); Set(s, "handFlipped", fi.handFlipped); Set(s, "facingFlipped", fi.facingFlipped); Set(s, "slanted", fi.isSlantedColumn);
                    Set(s, "structuralType", fi.structuralType);
                    break;
                case Electrical.Wire w: Set(s, "system", w.systemId); Set(s, "vertices", Ps(w.vertices)); Set(s, "wiringType", w.wiringType); break;
                case Mechanical.FlexDuct fd: Set(s, "system", fd.systemId); Set(s, "points", Ps(fd.points)); break;
                case Plumbing.FlexPipe fp: Set(s, "system", fp.systemId); Set(s, "points", Ps(fp.points)); break;
                case MEPCurve mc: Set(s, "system", mc.systemId); break;
                case MEPCurveType mt:
                    Set(s, "shape", mt.shape);
                    if (mt is Electrical.CableTrayType ct) Set(s, "withFitting", ct.withFitting);
                    if (mt is Electrical.ConduitType cd) Set(s, "withFitting", cd.withFitting);
                    foreach (var p in mt.fittings) x.Add(new XElement("Fitting", new XAttribute("kind", p.Key), new XAttribute("symbol", Id(p.Value))));
                    foreach (var p in mt.defaultSizes) x.Add(new XElement("DefaultSize", new XAttribute("bip", p.Item1), new XAttribute("value", D(p.Item2))));
                    if (mt.routing != null) foreach (var g in mt.routing.rules) foreach (var r in g.Value) x.Add(new XElement("Rule", new XAttribute("group", g.Key), new XAttribute("part", Id(r.MEPPartId)), new XAttribute("description", r.Description ?? "")));
                    if (mt.compoundStructure != null) Set(s, "layers", string.Join(" ", mt.compoundStructure.widths.Select(D)));
                    break;
                case MEPSystemType st: Set(s, "classification", st.classification); break;
                case HostObjAttributes ha: if (ha.compoundStructure != null) Set(s, "layers", string.Join(" ", ha.compoundStructure.widths.Select(D))); break;
                case Wall wall: Set(s, "flipped", wall.flipped); break;
                case Opening op: Set(s, "host", op.hostId); break;
                case WallSweep ws: Set(s, "hosts", string.Join(" ", ws.hostIds.Select(Id))); Set(s, "cutsWall", ws.cutsWall); break;
                case Architecture.Railing r: Set(s, "host", r.hostId); break;
                case SpatialElement se: foreach (var b in se.boundary) x.Add(new XElement("Boundary", Ps(b))); break;
                case Material m: Set(s, "color", m.color.Red + " " + m.color.Green + " " + m.color.Blue); Set(s, "transparency", m.transparency); break;
                case GraphicsStyle gs: Set(s, "styleCategory", gs.styleCategoryId); break;
                case ProjectLocation pl: Set(s, "eastWest", pl.position.EastWest); Set(s, "northSouth", pl.position.NorthSouth); Set(s, "elevation", pl.position.Elevation); Set(s, "angle", pl.position.Angle); break;
                case SiteLocation sl: Set(s, "latitude", sl.Latitude); Set(s, "longitude", sl.Longitude); Set(s, "elevation", sl.Elevation); Set(s, "place", sl.PlaceName); break;
                case RevitLinkType lt:
                    if (lt.externalReference != null) { Set(s, "path", lt.externalReference.path); Set(s, "status", lt.externalReference.status); }
                    Set(s, "parent", lt.parentId); break;
                case RevitLinkInstance li: Set(s, "origin", li.transform.Origin); Set(s, "basisX", li.transform.BasisX); Set(s, "basisY", li.transform.BasisY); Set(s, "basisZ", li.transform.BasisZ); break;
                case View v:
                    Set(s, "viewType", v.viewType); Set(s, "detailLevel", v.detailLevel); Set(s, "displayStyle", v.displayStyle); Set(s, "scale", v.scale);
                    Set(s, "template", v.isTemplate); Set(s, "viewTemplate", v.templateId); Set(s, "genLevel", v.genLevelId); Set(s, "sketchPlane", v.sketchPlaneId);
                    if (v.hiddenCategories.Count > 0) Set(s, "hiddenCategories", string.Join(" ", v.hiddenCategories.Select(Id)));
                    if (v.hiddenElements.Count > 0) Set(s, "hiddenElements", string.Join(" ", v.hiddenElements.Select(Id)));
                    if (v is View3D v3 && v3.sectionBox != null) { Set(s, "sectionMin", v3.sectionBox.Min); Set(s, "sectionMax", v3.sectionBox.Max); Set(s, "sectionActive", v3.isSectionBoxActive); }
                    if (v is ViewPlan vp && vp.range != null)
                        x.Add(new XElement("ViewRange", Enum.GetValues(typeof(PlanViewPlane)).Cast<PlanViewPlane>().Select(p => new XElement("Plane", new XAttribute("plane", p), new XAttribute("level", Id(vp.range.GetLevelId(p))), new XAttribute("offset", D(vp.range.GetOffset(p)))))));
                    if (v is ViewSchedule vs) { Set(s, "keyParameter", vs.keyScheduleParameterName); Set(s, "scheduleCategory", vs.definition.categoryId); }
                    break;
                case ViewFamilyType vft: Set(s, "viewFamily", vft.viewFamily); break;
                case ReferencePlane rp: Set(s, "bubbleEnd", rp.bubbleEnd); Set(s, "freeEnd", rp.freeEnd); Set(s, "cutVector", rp.cutVector); break;
                case SketchPlane sp: if (sp.plane != null) { Set(s, "origin", sp.plane.Origin); Set(s, "xvec", sp.plane.XVec); Set(s, "yvec", sp.plane.YVec); } break;
                case ModelCurve mcv: Set(s, "sketchPlane", mcv.sketchPlaneId); Set(s, "hiddenIn", HiddenIn(mcv.visibility)); break;
                case CurveElement ce: Set(s, "sketchPlane", ce.sketchPlaneId); break;
                case ModelText mtx: Set(s, "text", mtx.text); Set(s, "depth", mtx.Depth); WriteForm(mtx, s); break;
                case Extrusion ex:
                    WriteForm(ex, s); Set(s, "startOffset", ex.startOffset); Set(s, "endOffset", ex.endOffset); Set(s, "normal", ex.normal);
                    foreach (var l in ex.profile) x.Add(new XElement("Profile", Ps(l)));
                    break;
                case GenericForm gf: WriteForm(gf, s); break;
                case GeomCombination gc: Set(s, "members", string.Join(" ", gc.members.Select(Id))); break;
                case ConnectorElement cel: x.Add(WriteDefinition(cel.definition)); Set(s, "primary", cel.isPrimary); break;
                case NestedFamilyTypeReference nr: Set(s, "category", nr.categoryId); Set(s, "familyName", nr.FamilyName); break;
                case SharedParameterElement spe: Set(s, "guid", spe.guid); break;
                case DirectShape ds: Set(s, "applicationId", ds.applicationId); Set(s, "applicationDataId", ds.applicationDataId); break;
                case AreaVolumeSettings avs: foreach (var p in avs.locations) x.Add(new XElement("BoundaryLocation", new XAttribute("type", p.Key), new XAttribute("location", p.Value))); break;
                case TextElement te: Set(s, "text", te.text); break;
            }
            if (e is ElementType et && !(e is FamilySymbol) && et.familyName.Length > 0) Set(s, "familyName", et.familyName);
            if (s.HasAttributes) x.AddFirst(s);
        }

        private static void WriteForm(GenericForm f, XElement s) { Set(s, "solid", f.isSolid); Set(s, "subcategory", f.subcategoryId); Set(s, "hiddenIn", HiddenIn(f.visibility)); }

        #endregion

        #region write

        internal static void Write(Document doc, string path)
        {
            var root = ToXml(doc);
            var dir = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
            new XDocument(root).Save(path);
        }

        internal static XElement ToXml(Document doc)
        {
            var root = new XElement("RevitModel", new XAttribute("kind", doc.IsFamilyDocument ? "family" : "project"));
            if (doc.IsFamilyDocument && doc.familyTitle != null) root.SetAttributeValue("title", doc.familyTitle);
            if (doc.activeViewId != null) root.SetAttributeValue("activeView", Id(doc.activeViewId));
            foreach (Category c in doc.Settings.Categories)
                foreach (Category sub in c.SubCategories)
                    root.Add(new XElement("Subcategory", new XAttribute("parent", Cat(c)), new XAttribute("id", Id(sub.Id)), new XAttribute("name", sub.Name)));
            foreach (var p in doc.parameterIds.OrderBy(p => p.Value.Value)) root.Add(new XElement("ParameterId", new XAttribute("name", p.Key), new XAttribute("id", Id(p.Value))));
            foreach (var e in doc.AllElements()) root.Add(WriteElement(e));
            if (doc.IsFamilyDocument && (doc.FamilyManager.parameters.Count > 0 || doc.FamilyManager.types.Count > 0)) root.Add(WriteFamilyManager(doc.FamilyManager));
            foreach (var j in doc.joins) root.Add(new XElement("Join", new XAttribute("first", Id(j.Item1)), new XAttribute("second", Id(j.Item2))));
            foreach (var j in doc.voidCuts) root.Add(new XElement("VoidCut", new XAttribute("element", Id(j.Item1)), new XAttribute("cutting", Id(j.Item2))));
            return root;
        }

        private static XElement WriteElement(Element e)
        {
            var className = e.GetType().FullName.Replace("Autodesk.Revit.DB.", "");
            var x = new XElement("Element", new XAttribute("id", Id(e.id)), new XAttribute("class", className));
            if (e.category != null) x.SetAttributeValue("category", Cat(e.category));
            if (e.name.Length > 0) x.SetAttributeValue("name", e.name);
            if (e.typeId != ElementId.InvalidElementId) x.SetAttributeValue("type", Id(e.typeId));
            if (e.levelId != ElementId.InvalidElementId) x.SetAttributeValue("level", Id(e.levelId));
            if (e.ownerViewId != ElementId.InvalidElementId) x.SetAttributeValue("ownerView", Id(e.ownerViewId));
            if (e.uniqueId != null) x.SetAttributeValue("uniqueId", e.uniqueId);
            WriteState(e, x);
            foreach (var p in e.parameters)
            {
                var px = new XElement("P");
                var bip = (p.Definition as InternalDefinition)?.BuiltInParameter ?? BuiltInParameter.INVALID;
                if (bip != BuiltInParameter.INVALID) px.SetAttributeValue("bip", bip); else px.SetAttributeValue("name", p.Definition.Name);
                if (bip != BuiltInParameter.INVALID && p.Definition.Name != LabelUtils.GetLabelFor(bip)) px.SetAttributeValue("name", p.Definition.Name);
                px.SetAttributeValue("storage", p.StorageType);
                var spec = p.Definition.GetDataType();
                if (spec != Parameter.SpecFor(p.StorageType, bip)) px.SetAttributeValue("spec", SpecName(spec));
                if (p.Definition.ParameterGroup != BuiltInParameterGroup.INVALID) px.SetAttributeValue("group", p.Definition.ParameterGroup);
                if (p.readOnly) px.SetAttributeValue("readonly", "1");
                if (p.guid != Guid.Empty) px.SetAttributeValue("guid", p.guid);
                if (p.instanceDefault) px.SetAttributeValue("instanceDefault", "1");
                if (p.value == null) px.SetAttributeValue("null", "1");
                else px.Value = p.value is double d ? D(d) : p.value is ElementId id ? Id(id) : Convert.ToString(p.value, Inv);
                x.Add(px);
            }
            if (e.location is LocationPoint lp) x.Add(new XElement("Location", new XAttribute("point", P(lp.Point)), Math.Abs(lp.Rotation) > 0 ? new XAttribute("rotation", D(lp.Rotation)) : null));
            else if (e.location is LocationCurve lc) x.Add(new XElement("Location", WriteCurve(lc.Curve)));
            if (e.shapes.Count > 0) x.Add(new XElement("Geometry", e.shapes.Select(WriteShape).Where(s => s != null)));
            if (e.connectorManager != null)
                foreach (var c in e.connectorManager.connectors)
                {
                    var cx = new XElement("Connector", new XAttribute("id", c.id));
                    Set(cx, "domain", c.domain); Set(cx, "type", c.connectorType); Set(cx, "shape", c.shape);
                    Set(cx, "origin", c.origin); Set(cx, "direction", c.direction); Set(cx, "xdirection", c.xDirection);
                    Set(cx, "radius", c.radius); Set(cx, "width", c.width); Set(cx, "height", c.height);
                    if (c.flow != 0) Set(cx, "flow", c.flow);
                    if (c.angle != 0) Set(cx, "angle", c.angle);
                    if (c.flow_direction != FlowDirectionType.Bidirectional) Set(cx, "flowDirection", c.flow_direction);
                    if (c.systemId != ElementId.InvalidElementId) Set(cx, "system", c.systemId);
                    if (c.description.Length > 0) Set(cx, "description", c.description);
                    foreach (var r in c.refs) cx.Add(new XElement("ConnectedTo", new XAttribute("element", Id(r.owner.Id)), new XAttribute("connector", r.id)));
                    x.Add(cx);
                }
            foreach (var pair in e.entities)
                x.Add(new XElement("Entity", new XAttribute("schema", pair.Key), new XAttribute("name", pair.Value.Schema.SchemaName),
                    pair.Value.Schema.fields.Select(f => new XElement("Value", new XAttribute("field", f.FieldName), new XAttribute("type", f.ValueType.FullName),
                        Convert.ToString(pair.Value.Values.FirstOrDefault(v => v.Key == f.FieldName).Value, Inv) ?? ""))));
            return x;
        }

        private static XElement WriteFamilyManager(FamilyManager fm)
        {
            var x = new XElement("FamilyManager");
            foreach (var p in fm.parameters)
            {
                var px = new XElement("Parameter", new XAttribute("name", p.Definition.Name), new XAttribute("storage", p.StorageType), new XAttribute("spec", SpecName(p.Definition.GetDataType()) ?? ""),
                    new XAttribute("instance", p.IsInstance ? "1" : "0"), new XAttribute("group", p.Definition.ParameterGroup));
                if (p.guid != Guid.Empty) px.SetAttributeValue("guid", p.guid);
                if (p.formula != null) px.SetAttributeValue("formula", p.formula);
                foreach (var a in p.associated) px.Add(new XElement("Associated", new XAttribute("element", Id(a.Element.Id)), new XAttribute("parameter", a.Definition.Name)));
                x.Add(px);
            }
            foreach (var t in fm.types)
            {
                var tx = new XElement("Type", new XAttribute("name", t.Name));
                if (t == fm.currentType) tx.SetAttributeValue("current", "1");
                foreach (var v in t.values) tx.Add(new XElement("Value", new XAttribute("parameter", v.Key.Definition.Name), v.Value is double d ? D(d) : v.Value is ElementId id ? Id(id) : Convert.ToString(v.Value, Inv)));
                x.Add(tx);
            }
            return x;
        }

        private static void ReadFamilyManager(Document doc, XElement x)
        {
            var fm = doc.FamilyManager;
            foreach (var px in x.Elements("Parameter"))
            {
                var p = new FamilyParameter(new InternalDefinition(A(px, "name"), BuiltInParameter.INVALID, Spec(A(px, "spec")), EA(px, "group", BuiltInParameterGroup.INVALID)), EA(px, "storage", StorageType.Double), BA(px, "instance"));
                if (A(px, "guid") != null) p.guid = Guid.Parse(A(px, "guid"));
                p.formula = A(px, "formula");
                foreach (var ax in px.Elements("Associated"))
                {
                    var ep = doc.GetElement(IdA(ax, "element"))?.LookupParameter(A(ax, "parameter"));
                    if (ep != null) p.associated.Add(ep);
                }
                fm.parameters.Add(p);
            }
            foreach (var tx in x.Elements("Type"))
            {
                var t = new FamilyType(A(tx, "name"));
                foreach (var vx in tx.Elements("Value"))
                {
                    var p = fm.parameters.FirstOrDefault(q => q.Definition.Name == A(vx, "parameter"));
                    if (p == null) continue;
                    t.values[p] = p.StorageType == StorageType.Double ? D(vx.Value) : p.StorageType == StorageType.Integer ? int.Parse(vx.Value, Inv) : p.StorageType == StorageType.ElementId ? (object)Id(vx.Value) : vx.Value;
                }
                fm.types.Add(t);
                if (BA(tx, "current")) fm.currentType = t;
            }
            if (fm.currentType == null) fm.currentType = fm.types.FirstOrDefault();
        }

        /// <summary>A copy of an element's state onto another element of the same class.</summary>
        internal static void CopyState(Element source, Element target)
        {
            var doc = source.Document;
            var x = WriteElement(source);
            target.document = doc;
            ReadElement(doc, target, x);
            target.uniqueId = null;
            if (target.connectorManager != null) foreach (var c in target.connectorManager.connectors) c.refs.Clear();
        }

        #endregion

        #region families

        /// <summary>The family document of a loaded family (its kept model, else one rebuilt from its symbols).</summary>
        internal static Document FamilyDocumentFromProject(Document project, Family family)
        {
            Document doc;
            if (family.familyXml != null) doc = FromXml(project.Application, XElement.Parse(family.familyXml));
            else
            {
                doc = new Document(project.Application, true);
                var owner = doc.AddNew(new Family { isOwnerFamily = true, name = family.Name, category = doc.Settings.Categories.Find(family.FamilyCategoryId), placementType = family.placementType });
                var symbols = family.GetFamilySymbolIds().Select(id => (FamilySymbol)project.GetElement(id)).OrderBy(s => s.Id.Value).ToList();
                var first = symbols.FirstOrDefault();
                if (first != null)
                {
                    doc.AddNew(new GenericForm { name = "Form", category = owner.category, shapes = first.shapes.ToList() });
                    foreach (var d in first.connectorDefinitions) doc.AddNew(new ConnectorElement { name = "Connector", category = doc.Settings.Categories.get_Item(BuiltInCategory.OST_ConnectorElem), definition = d.Copy() });
                }
                var fm = doc.FamilyManager;
                foreach (var s in symbols)
                {
                    var t = new FamilyType(s.Name);
                    foreach (var p in s.parameters.Where(p => !(p.Definition is InternalDefinition d && d.BuiltInParameter != BuiltInParameter.INVALID)))
                    {
                        var fp = fm.parameters.FirstOrDefault(q => q.Definition.Name == p.Definition.Name);
                        if (fp == null) { fp = new FamilyParameter(new InternalDefinition(p.Definition.Name, BuiltInParameter.INVALID, p.Definition.GetDataType(), p.Definition.ParameterGroup), p.StorageType, p.instanceDefault) { guid = p.guid }; fm.parameters.Add(fp); }
                        if (p.value != null) t.values[fp] = p.value;
                    }
                    fm.types.Add(t);
                }
                fm.currentType = fm.types.FirstOrDefault();
                doc.undoLog.Clear();
            }
            doc.familyTitle = family.Name + ".rfa";
            doc.IsModified = false;
            return doc;
        }

        /// <summary>Loads a family document into a project (or another family): the family, its symbols with the family's geometry, connectors and type values.</summary>
        internal static Family LoadFamilyInto(Document familyDocument, Document target, IFamilyLoadOptions options)
        {
            var name = familyDocument.Title;
            if (name.EndsWith(".rfa", StringComparison.OrdinalIgnoreCase)) name = name.Substring(0, name.Length - 4);
            var ownerFamily = familyDocument.OwnerFamily;
            var category = ownerFamily?.FamilyCategory == null ? target.Settings.Categories.get_Item(BuiltInCategory.OST_GenericModel) : target.Settings.Categories.Find(ownerFamily.FamilyCategory.Id) ?? target.Settings.Categories.get_Item(BuiltInCategory.OST_GenericModel);
            var family = target.AllElements().OfType<Family>().FirstOrDefault(f => f.Name == name && !f.isOwnerFamily);
            bool overwrite = true;
            if (family != null)
            {
                bool inUse = target.AllElements().OfType<FamilyInstance>().Any(i => (target.GetElement(i.typeId) as FamilySymbol)?.familyId == family.Id);
                if (options != null && !options.OnFamilyFound(inUse, out overwrite)) return family;
            }
            else
            {
                family = target.AddNew(new Family { name = name, category = category, placementType = ownerFamily?.placementType ?? FamilyPlacementType.OneLevelBased });
            }
            var oldXml = family.familyXml;
            family.familyXml = ToXml(familyDocument).ToString();
            target.RecordUndo(() => family.familyXml = oldXml);

            // geometry of the family: its solid forms and free shapes, seen in fine detail
            var shapes = new List<GeometryObject>();
            foreach (var e in familyDocument.AllElements())
            {
                // Symbol geometry is fixed at fine detail, and forms that are void or hidden at
                // fine are left out. So in this stub, instances do not change with a view's detail
                // level as Revit family instances do.
                if (e is GenericForm gf && gf.isSolid && gf.visibility.IsShownInFine || e is DirectShape) shapes.AddRange(e is GenericForm ? StyledGeometry((GenericForm)e, target) : e.get_Geometry(new Options { DetailLevel = ViewDetailLevel.Fine }));
                else if (e is FamilyInstance nested && !LoadsAsSubComponent(nested, target, options)) shapes.AddRange(nested.get_Geometry(new Options()));
            }
            var connectors = familyDocument.AllElements().OfType<ConnectorElement>().ToList();
            var fm = familyDocument.FamilyManager;
            var types = fm.types.Count > 0 ? fm.types : new List<FamilyType> { new FamilyType(name) };
            foreach (var t in types)
            {
                var symbol = target.AllElements().OfType<FamilySymbol>().FirstOrDefault(s => s.familyId == family.Id && s.Name == t.Name);
                if (symbol == null) symbol = target.AddNew(new FamilySymbol { name = t.Name, familyId = family.Id, category = category, isActive = false });
                symbol.shapes = shapes.ToList();
                symbol.connectorDefinitions = connectors.Select(c =>
                {
                    var d = c.definition.Copy();
                    foreach (var fp in fm.parameters)
                        if (t.values.TryGetValue(fp, out var v) && v is double dv)
                            foreach (var ap in fp.associated.Where(a => a.Element == c))
                            {
                                var bip = (ap.Definition as InternalDefinition)?.BuiltInParameter;
                                if (bip == BuiltInParameter.CONNECTOR_RADIUS) d.Radius = dv;
                                if (bip == BuiltInParameter.CONNECTOR_DIAMETER) d.Radius = dv / 2;
                                if (bip == BuiltInParameter.CONNECTOR_WIDTH) d.Width = dv;
                                if (bip == BuiltInParameter.CONNECTOR_HEIGHT) d.Height = dv;
                            }
                    return d;
                }).ToList();
                foreach (var fp in fm.parameters)
                {
                    if (!t.values.TryGetValue(fp, out var v) || !overwrite && symbol.LookupParameter(fp.Definition.Name) != null) continue;
                    var p = symbol.AddParameter(fp.Definition.Name, BuiltInParameter.INVALID, fp.StorageType, v, fp.Definition.GetDataType(), fp.Definition.ParameterGroup, false, fp.guid);
                    p.instanceDefault = fp.IsInstance;
                }
                AddInstanceParameters(target, symbol);
                // built-in family parameters (part type and the like) carried by the owner family
                if (ownerFamily != null)
                    foreach (var p in ownerFamily.parameters)
                        if (p.Definition is InternalDefinition d && d.BuiltInParameter != BuiltInParameter.INVALID && symbol.get_Parameter(d.BuiltInParameter) == null)
                            symbol.AddParameter(d.Name, d.BuiltInParameter, p.StorageType, p.value, d.GetDataType(), d.ParameterGroup, p.readOnly);
            }
            if (ownerFamily != null)
                foreach (var p in ownerFamily.parameters)
                    if (p.Definition is InternalDefinition d && d.BuiltInParameter != BuiltInParameter.INVALID && family.get_Parameter(d.BuiltInParameter) == null)
                        family.AddParameter(d.Name, d.BuiltInParameter, p.StorageType, p.value, d.GetDataType(), d.ParameterGroup, p.readOnly);
            return family;
        }

        #endregion

        #region drawings and spaces

        /// <summary>The elements a view shows as an ASCII drawing exchange file (LINE entities of their edges, millimetres).</summary>
        internal static void WriteDrawing(Document doc, View view, string path, DWGExportOptions options)
        {
            // The DWGExportOptions are ignored. The output is ASCII DXF holding only LINE
            // entities, with curves and solid edges cut into straight segments. Revit's DWG export
            // applies its options and writes a binary DWG with arcs, text and other entities.
            var lines = new List<string> { "0", "SECTION", "2", "HEADER", "9", "$ACADVER", "1", "AC1032", "9", "$INSUNITS", "70", "4", "0", "ENDSEC", "0", "SECTION", "2", "ENTITIES" };
            foreach (var e in doc.AllElements().Where(view.Shows))
            {
                var layer = e.Category?.Name ?? "0";
                var segments = new List<Tuple<XYZ, XYZ>>();
                Collect(e.get_Geometry(new Options { View = view }), Transform.Identity, segments);
                foreach (var s in segments)
                {
                    lines.AddRange(new[] { "0", "LINE", "8", layer });
                    lines.AddRange(new[] { "10", D(s.Item1.X * 304.8), "20", D(s.Item1.Y * 304.8), "30", D(s.Item1.Z * 304.8) });
                    lines.AddRange(new[] { "11", D(s.Item2.X * 304.8), "21", D(s.Item2.Y * 304.8), "31", D(s.Item2.Z * 304.8) });
                }
            }
            lines.AddRange(new[] { "0", "ENDSEC", "0", "EOF" });
            File.WriteAllLines(path, lines);
        }

        private static void Collect(GeometryElement g, Transform t, List<Tuple<XYZ, XYZ>> segments)
        {
            foreach (var o in g)
            {
                switch (o)
                {
                    case Solid s: foreach (Edge e in s.Edges) Add(e.AsCurve().Tessellate(), t, segments); break;
                    case Curve c: Add(c.Tessellate(), t, segments); break;
                    case PolyLine pl: Add(pl.points, t, segments); break;
                    case Mesh m: for (int i = 0; i < m.NumTriangles; i++) { var tr = m.get_Triangle(i); Add(new List<XYZ> { tr.get_Vertex(0), tr.get_Vertex(1), tr.get_Vertex(2), tr.get_Vertex(0) }, t, segments); } break;
                    case GeometryInstance gi: Collect(gi.symbolGeometry, t * gi.transform, segments); break;
                    case GeometryElement ge: Collect(ge, t, segments); break;
                }
            }
        }

        private static void Add(IList<XYZ> pts, Transform t, List<Tuple<XYZ, XYZ>> segments)
        {
            for (int i = 0; i < pts.Count - 1; i++) segments.Add(Tuple.Create(t.OfPoint(pts[i]), t.OfPoint(pts[i + 1])));
        }

        /// <summary>The closed loop of room separation lines (and wall location lines) on the level that encloses the point.</summary>
        internal static List<List<XYZ>> EnclosingLoop(Document doc, Level level, XYZ point)
        {
            var segments = new List<Tuple<XYZ, XYZ>>();
            foreach (var e in doc.AllElements())
            {
                Curve c = null;
                if (e is ModelCurve mc && mc.Category?.Id == new ElementId(BuiltInCategory.OST_Rooms)) c = mc.GeometryCurve;
                else if (e is Wall w && w.levelId == level.Id) c = (w.Location as LocationCurve)?.Curve;
                if (c == null) continue;
                var pts = c.Tessellate();
                for (int i = 0; i < pts.Count - 1; i++) segments.Add(Tuple.Create(new XYZ(pts[i].X, pts[i].Y, 0), new XYZ(pts[i + 1].X, pts[i + 1].Y, 0)));
            }
            // walk chains of touching segments; keep closed loops that contain the point
            var loops = new List<List<XYZ>>();
            var unused = segments.ToList();
            while (unused.Count > 0)
            {
                var first = unused[0]; unused.RemoveAt(0);
                var loop = new List<XYZ> { first.Item1, first.Item2 };
                bool grown = true;
                while (grown && !loop[loop.Count - 1].IsAlmostEqualTo(loop[0], 1e-4))
                {
                    grown = false;
                    for (int i = 0; i < unused.Count; i++)
                    {
                        var s = unused[i];
                        if (s.Item1.IsAlmostEqualTo(loop[loop.Count - 1], 1e-4)) { loop.Add(s.Item2); unused.RemoveAt(i); grown = true; break; }
                        if (s.Item2.IsAlmostEqualTo(loop[loop.Count - 1], 1e-4)) { loop.Add(s.Item1); unused.RemoveAt(i); grown = true; break; }
                    }
                }
                if (loop.Count > 3 && loop[loop.Count - 1].IsAlmostEqualTo(loop[0], 1e-4))
                {
                    loop.RemoveAt(loop.Count - 1);
                    var face = new PlanarFace(new List<List<XYZ>> { loop }, ElementId.InvalidElementId);
                    if (face.Contains(new XYZ(point.X, point.Y, 0))) loops.Add(loop.Select(p => new XYZ(p.X, p.Y, level.Elevation)).ToList());
                }
            }
            return loops.OrderBy(l => PolygonMath.Area(l)).Take(1).ToList();
        }

        #endregion
    }

    public partial class Document
    {
        /// <summary>The title of a family document opened from a project (EditFamily) or saved with one.</summary>
        internal string familyTitle;
    }
}
