/*
 * Converts Revit host and family elements (level boards such as floors, columns, doors and other
 * wall-hosted fixtures, footings, general imported elements and cable trays) into export model
 * objects. Each exporter's Setup puts a concrete model object into the shared revitElement, and
 * Initialize then calls the base Initialize before filling in levels, sweep curves, profiles,
 * openings, mapping values or polygon-mesh geometry. Level boards try to rebuild each disjoint
 * solid as vertical swept structures. When that fails, the solid is exported as a mesh instead.
 * Fixtures try a family mapping first and use component meshes when the mapping gives no result.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;

using DotCAD.Math;

using SelveFen.Documents;
using SelveFen.Elements;
using SelveFen.Geometries;
using SelveFen.UI.Forms;

using System;
using System.Collections.Generic;

using Point = DotCAD.Math.Point;

namespace SelveFen.UI.Export
{
    /// <summary>
    /// 导出水平板类主体图元
    /// </summary>
    public abstract class ExportElementLevelBoard : ExportElementBoard
    {
        public ExportElementLevelBoard() : base()
        {
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public override bool Initialize(Element sourceElement)
        {
            // The base Initialize must succeed first. Only HostObject elements go on. Both early
            // returns come before BottleNeckChecker.Enter, so Enter and Leave stay paired.
            if (!base.Initialize(sourceElement)) return false;
            var hostObject = sourceElement as HostObject;
            if (hostObject == null) return false;

            BottleNeckChecker.Enter();

            bool isInited = false;
            // Stays null unless unjoining is turned on. The finally block ends it only when it was
            // started, and it does so even when an exception is thrown.
            SubTransaction unjoinTransaction = null;
            try
            {
                bool existStructureOfMapping = false;

                if (ExportSettings.IsUnjoinFrame)
                    unjoinTransaction = ExportDocumentStructure.BeginUnjoinCuttingElements(sourceElement);
                Options options = sourceElement.Document.Application.Create.NewGeometryOptions();
                options.DetailLevel = ViewDetailLevel.Fine;
                GeometryElement geoElement = sourceElement.get_Geometry(options);
                if (geoElement != null)
                {
                    // This is the sum of all compound-structure layer widths, converted by
                    // UnitInMillimeter. It stays 0 when the type has no compound structure. It is
                    // used to give a sweep line length when it would otherwise be zero.
                    double leafThickness = 0;
                    HostObjAttributes hostType = sourceElement.Document.GetElement(sourceElement.GetTypeId()) as HostObjAttributes;
                    if (hostType != null)
                    {
                        CompoundStructure compoundStructure = hostType.GetCompoundStructure();
                        if (compoundStructure != null)
                        {
                            for (int k = 0; k < compoundStructure.LayerCount; k++)
                            {
                                leafThickness += compoundStructure.GetLayerWidth(k);
                            }
                            leafThickness *= DesignContents.UnitInMillimeter;
                        }
                    }
                    List<Solid> solids = new List<Solid>();
                    List<Mesh> meshes = new List<Mesh>();
                    GetSolidAndMeshList(sourceElement, geoElement, solids, meshes);
                    // SplitVolumes breaks each solid into its disjoint volumes, so each separate
                    // piece gets its own sweep and its own fallback mesh.
                    List<Solid> disjointSolids = new List<Solid>();
                    foreach (Solid solid in solids)
                    {
                        disjointSolids.AddRange(SolidUtils.SplitVolumes(solid));
                    }
                    solids = disjointSolids;
                    foreach (var solid in solids)
                    {
                        // The count before this solid is recorded so that the check further down
                        // can tell whether this solid produced any swept structure.
                        int structureCount = revitElement.Structures.Count;
                        // The largest face toward +Z gives the profile and the top of the sweep.
                        // If that face is missing or not planar, this solid makes no structure and
                        // is exported as a mesh.
                        Face face = ExportDocumentStructure.GetLargestFace(Point.ZVector, solid);
                        if (face != null && face is PlanarFace)
                        {
                            Point sStructPoint = GeometryUtils.GetFaceCenter(face);
                            Point sNormal = GeometryUtils.GetFaceNormal(face);

                            // By default the end takes the top face's center with its normal
                            // flipped. So if no bottom face is found, both ends of the line come
                            // from the same plane.
                            Point eStructPoint = sStructPoint;
                            Point eNormal = -sNormal;

                            Face eFace = ExportDocumentStructure.GetLargestFace(-Point.ZVector, solid);
                            if (eFace != null && eFace is PlanarFace)
                            {
                                eStructPoint = GeometryUtils.GetFaceCenter(eFace);
                                eNormal = GeometryUtils.GetFaceNormal(eFace);
                            }

                            Point centroid;
                            try
                            {
                                // The centroid is converted to millimetres. When Revit throws
                                // InternalException, the bottom face center is used instead, or
                                // the top face center when no bottom face was found.
                                centroid = GeometryUtils.CreatePoint(solid.ComputeCentroid()) * DesignContents.UnitInMillimeter;
                            }
                            catch (InternalException)
                            {
                                centroid = eStructPoint;
                            }

                            RevitLine revitCurve = new RevitLine();
                            // Start is taken from the bottom face plane and end from the top face
                            // plane. Both use Plane.Project with the same centroid and the Z
                            // vector.
                            revitCurve.Shape.S = DotCAD.Math.Plane.Project(eStructPoint, eNormal, centroid, DotCAD.Math.Point.ZVector);
                            revitCurve.Shape.E = DotCAD.Math.Plane.Project(sStructPoint, sNormal, centroid, DotCAD.Math.Point.ZVector);
                            // With no bottom face, S and E come from the same plane, so S is
                            // lowered by the layer thickness. For example, with leafThickness 200,
                            // S moves 200 down along Z.
                            if (eFace == null)
                            {
                                revitCurve.Shape.S -= Point.ZVector * leafThickness;
                            }

                            List<PointArray> allPointArrays = new List<PointArray>();
                            // The edges of the top face are collected as point arrays. Each array
                            // becomes its own swept structure, and they all share one sweep line.
                            GeometryUtils.CreateEdgeArrays(face, allPointArrays, null);

                            foreach (var pointArray in allPointArrays)
                            {
                                RevitPolyface revitProfile = new RevitPolyface();
                                // Each profile is placed at the sweep start, with Z as its normal
                                // and X as its in-plane direction.
                                revitProfile.Shape.Point = revitCurve.Shape.S;
                                revitProfile.Shape.Normal = Point.ZVector;
                                revitProfile.Shape.Vector = Point.XVector;
                                revitProfile.Shape.SetPoints(pointArray);

                                RevitSwept structure = RevitStructure.CreateStructure(StructureTypes.Swept) as RevitSwept;
                                structure.Profile = revitProfile;
                                structure.SweepCurve = revitCurve;
                                // The start and end set normals come from the bottom and top face
                                // normals, so the sweep ends follow those faces.
                                structure.StartSetNormal = eNormal;
                                structure.EndSetNormal = sNormal;

                                revitElement.Structures.Add(structure);
                                existStructureOfMapping = true;
                            }
                        }
                        // When the solid produced structures, its mesh is added only in
                        // DebugMustExportSolids mode, and it is flagged Replaced. Otherwise the
                        // mesh is the solid's only export.
                        if (revitElement.Structures.Count > structureCount)
                        {
                            if (ExportSettings.DebugMustExportSolids)
                            {
                                RevitPolygonMesh geometry = ExportGeometryPolygonMesh.Create(sourceElement.Document, solid);
                                geometry.Replaced = true;
                                revitElement.Geometries.Add(geometry);
                            }
                        }
                        else
                        {
                            revitElement.Geometries.Add(ExportGeometryPolygonMesh.Create(sourceElement.Document, solid));
                        }
                    }

                    // The first swept structure found becomes the reference board. Any swept line
                    // that still has zero length gets a start moved back from E along VectorS by
                    // leafThickness. If leafThickness is 0, the line stays zero-length.
                    RevitSwept boardStructure = null;
                    foreach (RevitStructure structure in revitElement.Structures)
                    {
                        RevitSwept floorStructure = structure as RevitSwept;
                        if (floorStructure == null) continue;
                        if (boardStructure == null) boardStructure = floorStructure;
                        RevitLine revitLine = floorStructure.SweepCurve as RevitLine;
                        if (revitLine != null && Calc.IsNearZero(revitLine.Shape.Length()))
                        {
                            revitLine.Shape.S = revitLine.Shape.E - revitLine.VectorS * leafThickness;
                        }
                    }

                    if (boardStructure != null)
                    {
                        // The midpoint of the reference board's sweep curve is used as the center
                        // for finding openings across all the split solids.
                        Point centerPoint = (boardStructure.SweepCurve.PointS + boardStructure.SweepCurve.PointE) * 0.5;
                        Dictionary<int, PointArray> openings;
                        // If GetOpenings fails, every structure and geometry collected so far is
                        // dropped, including any debug meshes. Each solid is then exported as a
                        // plain mesh.
                        if (!GetOpenings(sourceElement, centerPoint, GetSurfaceNormal(sourceElement), GetSurfaceVector(sourceElement), solids, 0, out openings))
                        {
                            revitElement.Structures.Clear();
                            revitElement.Geometries.Clear();
                            foreach (var solid in solids)
                            {
                                revitElement.Geometries.Add(ExportGeometryPolygonMesh.Create(sourceElement.Document, solid));
                            }
                            existStructureOfMapping = false;
                        }
                        else
                        {
                            SetOpenings(openings);
                        }
                    }

                    if (existStructureOfMapping)
                    {
                        // The vertex count adds every polyface profile vertex and every opening
                        // point. For example, three profiles of 300 vertices plus one opening of
                        // 150 points gives 1050. That reaches the 1000 limit, so the element falls
                        // back to meshes and its openings are cleared.
                        int vertexCount = 0;

                        foreach (RevitStructure structure in revitElement.Structures)
                        {
                            RevitSwept floorStructure = structure as RevitSwept;
                            if (floorStructure == null) continue;
                            RevitPolyface profile = floorStructure.Profile as RevitPolyface;
                            if (profile == null) continue;
                            vertexCount += profile.Shape.Vertexs.Count;
                        }

                        foreach (PointArray opening in revitBoard.Openings.Values)
                        {
                            vertexCount += opening.Count;
                        }

                        if (vertexCount >= 1000)
                        {
                            revitElement.Structures.Clear();
                            revitElement.Geometries.Clear();
                            revitBoard.Openings.Clear();
                            foreach (var solid in solids)
                            {
                                revitElement.Geometries.Add(ExportGeometryPolygonMesh.Create(sourceElement.Document, solid));
                            }
                        }
                        existStructureOfMapping = false;
                    }

                    // Mesh objects from the geometry are always added as mesh geometry, after any
                    // fallback clearing, so none of them is lost.
                    foreach (var mesh in meshes)
                    {
                        revitElement.Geometries.Add(ExportGeometryPolygonMesh.Create(sourceElement.Document, mesh));
                    }

                    SetBoardTypeId(sourceElement);
                }

                // Success is reported even when get_Geometry returned null and nothing was added.
                isInited = true;
            }
            catch (Exception ex)
            {
                // Any exception is logged against the element and makes Initialize return false.
                // The finally block still closes the unjoin transaction before Leave is called.
                Debugger.AddException(ex, sourceElement);
                isInited = false;
            }
            finally
            {
                if (unjoinTransaction != null)
                {
                    ExportDocumentStructure.EndUnjoinCuttingElements(unjoinTransaction);
                }
            }

            BottleNeckChecker.Leave();

            return isInited;
        }
    }

    /// <summary>
    /// 导出主体图元(柱)
    /// </summary>
    public class ExportElementColumn : ExportElementStick
    {
        public ExportElementColumn()
            : base()
        {
        }

        /// <summary>
        /// This is null unless revitElement holds a RevitColumn, which Setup assigns.
        /// </summary>
        protected RevitColumn revitColumn { get { return revitElement as RevitColumn; } }

        public override bool IsSupportProfile(GeometryTypes profileType)
        {
            // Only these profile kinds are accepted for column sweeps.
            return profileType == GeometryTypes.Rectangle ||
                profileType == GeometryTypes.Ellipse ||
                profileType == GeometryTypes.RegularPolygon ||
                profileType == GeometryTypes.Polyface;
        }

        /// <summary>
        /// The curve from the base class is used when there is one. Otherwise a vertical line is
        /// built from the location point, running from the base level elevation plus its offset to
        /// the top level elevation plus its offset. For example, base 0 with offset 0 and top 3000
        /// with offset -100 gives a line from Z 0 rising 2900.
        /// </summary>
        public override RevitCurve CreateSweepCurve(Element sourceElement)
        {
            RevitCurve revitCurve = base.CreateSweepCurve(sourceElement);
            if (revitCurve != null) return revitCurve;

            Document doc = sourceElement.Document;

            //底高标高
            double lowerLevelElevation = 0;
            // If the base level parameter is missing, or points to an element that is not a Level,
            // the lower elevation starts at 0 before the offset is added.
            Parameter param = sourceElement.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_PARAM);
            if (param != null)
            {
                ElementId elementId = param.AsElementId();
                if (elementId != ElementId.InvalidElementId)
                {
                    Level level = doc.GetElement(elementId) as Level;
                    if (level != null)
                    {
                        lowerLevelElevation = level.Elevation * DesignContents.UnitInMillimeter;
                    }
                }
            }

            param = sourceElement.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM);
            if (param != null)
            {
                lowerLevelElevation += param.AsDouble() * DesignContents.UnitInMillimeter;
            }

            //顶高标高
            double upperLevelElevation = 0;
            param = sourceElement.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM);
            if (param != null)
            {
                ElementId elementId = param.AsElementId();
                if (elementId != ElementId.InvalidElementId)
                {
                    Level level = doc.GetElement(elementId) as Level;
                    if (level != null)
                    {
                        upperLevelElevation = level.Elevation * DesignContents.UnitInMillimeter;
                    }
                }
            }

            param = sourceElement.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM);
            if (param != null)
            {
                upperLevelElevation += param.AsDouble() * DesignContents.UnitInMillimeter;
            }

            RevitLine curve = new RevitLine();
            Location location = sourceElement.Location;
            LocationPoint locationPoint = location as LocationPoint;
            if (locationPoint != null)
            {
                curve.Shape.S = GeometryUtils.CreatePoint(locationPoint.Point * DesignContents.UnitInMillimeter);
                // The location point's Z is replaced, so the line starts at the computed base
                // elevation and not at the placement height.
                curve.Shape.S.Z = lowerLevelElevation;
                curve.Shape.E = curve.Shape.S + Point.ZVector * (upperLevelElevation - lowerLevelElevation);
            }

            // A line shorter than 0.1 counts as degenerate, so null is returned. That includes an
            // inverted or equal top and base.
            if (curve.Length < 0.1) return null;

            return curve;
        }

        public override void Setup()
        {
            revitElement = new RevitColumn();
        }

        /// <summary>
        /// The level comes from the base level parameter when it holds a valid id. Otherwise the
        /// element's own LevelId is used. Non-FamilyInstance elements return false before
        /// BottleNeckChecker.Enter.
        /// </summary>
        public override bool Initialize(Element sourceElement)
        {
            if (!base.Initialize(sourceElement)) return false;
            var familyInstance = sourceElement as FamilyInstance;
            if (familyInstance == null) return false;

            BottleNeckChecker.Enter();

            bool levelFromParameter = false;
            Parameter param = sourceElement.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_PARAM);
            if (param != null)
            {
                ElementId elementId = param.AsElementId();
                if (elementId != null && elementId != ElementId.InvalidElementId)
                {
                    revitElement.LevelID = elementId.ToIntValue();
                    levelFromParameter = true;
                }
            }

            if (!levelFromParameter)
            {
                revitElement.LevelID = sourceElement.LevelId.ToIntValue();
            }

            // Only slanted columns read the foot and head join parameters. Each integer is
            // converted directly to a CutStyle value.
            if (familyInstance.IsSlantedColumn)
            {
                param = familyInstance.get_Parameter(BuiltInParameter.INSTANCE_FOOT_JOIN_PARAM);
                if (param != null)
                {
                    revitColumn.CutStyleOfLower = (RevitColumn.CutStyle)Enum.ToObject(typeof(RevitColumn.CutStyle), param.AsInteger());
                }

                param = familyInstance.get_Parameter(BuiltInParameter.INSTANCE_HEAD_JOIN_PARAM);
                if (param != null)
                {
                    revitColumn.CutStyleOfUpper = (RevitColumn.CutStyle)Enum.ToObject(typeof(RevitColumn.CutStyle), param.AsInteger());
                }
            }

            BottleNeckChecker.Leave();

            return true;
        }
    }

    /// <summary>
    /// 导出门
    /// </summary>
    public class ExportElementDoor : ExportElementFixture
    {
        public ExportElementDoor()
            : base()
        {
        }

        /// <summary>
        /// A door uses the fixture Initialize unchanged. Only the model object created here
        /// differs.
        /// </summary>
        public override void Setup()
        {
            revitElement = new RevitDoor();
        }
    }

    /// <summary>
    /// 导出装配
    /// </summary>
    public abstract class ExportElementFixture : ExportElement
    {
        public ExportElementFixture()
            : base()
        {
        }

        /// <summary>
        /// This is null unless revitElement holds a RevitFixture.
        /// </summary>
        protected RevitFixture revitFixture { get { return revitElement as RevitFixture; } }

        public override bool Initialize(Element sourceElement)
        {
            if (!base.Initialize(sourceElement)) return false;
            var familyInstance = sourceElement as FamilyInstance;
            if (familyInstance == null) return false;
            bool isInited = false;

            // The family mapping is tried only for fixtures hosted in a Wall. Any other host goes
            // straight to the mesh export.
            Wall host = familyInstance.Host as Wall;
            if (host != null)
            {
                isInited = InitializeStructure_Mapping(familyInstance);
                if (isInited)
                {
                    var locationPoint = sourceElement.Location as LocationPoint;
                    // A mapped fixture without a location point returns false at once, and the
                    // mesh export below is skipped.
                    if (locationPoint == null) return false;
                    revitFixture.BasePoint = GeometryUtils.CreatePoint(locationPoint.Point) * DesignContents.UnitInMillimeter;
                    Transform transform = familyInstance.GetTotalTransform();
                    // The normal is always Z. The direction is the instance's transformed X axis,
                    // or world X when there is no transform.
                    revitFixture.Normal = Point.ZVector;
                    if (transform != null) revitFixture.Vector = GeometryUtils.CreatePoint(transform.OfVector(XYZ.BasisX));
                    else revitFixture.Vector = Point.XVector;
                    // Reverse starts true for every fixture type whose name does not contain
                    // "Overlap".
                    if (revitFixture.FixtureTypeName.IndexOf("Overlap") == -1)
                    {
                        revitFixture.Reverse = true;
                    }

                    // When exactly one of hand and facing is flipped, the direction is reversed
                    // and Reverse is toggled. When both or neither are flipped, nothing changes.
                    if (familyInstance.HandFlipped != familyInstance.FacingFlipped)
                    {
                        revitFixture.Vector.Reverse();
                        revitFixture.Reverse = !revitFixture.Reverse;
                    }

                    revitFixture.HostID = host.Id.ToIntValue();
                }
            }

            // Component meshes are exported when the mapping failed, or always in debug mode. When
            // the mapping succeeded, they are flagged Replaced.
            if (!isInited || ExportSettings.DebugMustExportSolids)
            {
                Options options = sourceElement.Document.Application.Create.NewGeometryOptions();
                options.DetailLevel = ViewDetailLevel.Fine;

                Dictionary<string, Element> components = GetComponents(familyInstance);
                foreach (var component in components.Values)
                {
                    GeometryElement geoElement = component.get_Geometry(options);
                    if (geoElement != null)
                    {
                        List<Solid> solids = new List<Solid>();
                        List<Mesh> meshes = new List<Mesh>();
                        GetSolidAndMeshList(component, geoElement, solids, meshes);
                        foreach (var solid in solids)
                        {
                            RevitPolygonMesh geometry = ExportGeometryPolygonMesh.Create(sourceElement.Document, solid);
                            if (isInited) geometry.Replaced = true;
                            revitElement.Geometries.Add(geometry);
                        }

                        foreach (Mesh mesh in meshes)
                        {
                            RevitPolygonMesh geometry = ExportGeometryPolygonMesh.Create(sourceElement.Document, mesh);
                            if (isInited) geometry.Replaced = true;
                            revitElement.Geometries.Add(geometry);
                        }
                    }
                }
            }

            // Success means either the mapping worked or at least one solid geometry was
            // collected.
            return isInited || revitElement.ContainsSolid();
        }

        /// <summary>
        /// The mapping item is found by category id, family name, instance name and
        /// GeometryTypes.None. Column and beam items, and items that are not fixture items, are
        /// rejected by returning false.
        /// </summary>
        public bool InitializeStructure_Mapping(FamilyInstance familyInstance)
        {
            FamilySymbol familySymbol = familyInstance.Symbol;
            if (familySymbol == null || familySymbol.Category == null) return false;

            ExportFamilyMapping.Item item = ExportSettings.ExportFamilyMapping[familySymbol.Category.Id.ToIntValue(), familySymbol.FamilyName, familyInstance.Name, GeometryTypes.None];
            if (item == null) return false;
            if (item.ElementType == ElementTypes.Column || item.ElementType == ElementTypes.Beam)
            {
                return false;
            }

            ExportFamilyMapping.ItemOfFixture itemOfFixture = item as ExportFamilyMapping.ItemOfFixture;
            if (itemOfFixture == null) return false;
            revitFixture.FixtureTypeName = itemOfFixture.FixtureTypeName;

            // Each mapped value is unboxed as a double. Vertical and horizontal offsets move
            // BasePoint along the current Normal and Vector.
            Dictionary<ExportFamilyMapping.MappingParameter, object> values = ExportFamilyMapping.GetMappingValues(itemOfFixture, familyInstance, familySymbol);
            foreach (ExportFamilyMapping.MappingParameter parameter in values.Keys)
            {
                object value = values[parameter];
                switch (parameter)
                {
                    case ExportFamilyMapping.MappingParameter.Width:
                        revitFixture.Width = (double)value;
                        break;
                    case ExportFamilyMapping.MappingParameter.WidthOfExtDoor:
                        revitFixture.WidthOfExtDoor = (double)value;
                        break;
                    case ExportFamilyMapping.MappingParameter.Height:
                        revitFixture.Height = (double)value;
                        break;
                    case ExportFamilyMapping.MappingParameter.OffsetOfVertical:
                        revitFixture.BasePoint = revitFixture.BasePoint + revitFixture.Normal * (double)value;
                        break;
                    case ExportFamilyMapping.MappingParameter.OffsetOfHorizontal:
                        revitFixture.BasePoint = revitFixture.BasePoint + revitFixture.Vector * (double)value;
                        break;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// 导出楼板
    /// </summary>
    public class ExportElementFloor : ExportElementLevelBoard
    {
        public ExportElementFloor()
            : base()
        {
        }

        public override void Setup()
        {
            revitElement = new RevitFloor();
        }

        /// <summary>
        /// The level-board sweeps are built from the bottom plane to the top plane. For floors,
        /// each swept line is swapped so it runs from top to bottom, and its profile is moved so
        /// its center sits at the new start.
        /// </summary>
        public override bool Initialize(Element sourceElement)
        {
            if (!base.Initialize(sourceElement)) return false;

            foreach (RevitStructure structure in revitElement.Structures)
            {
                if (structure is RevitSwept)
                {
                    RevitSwept swept = structure as RevitSwept;
                    if (swept.SweepCurve is RevitLine)
                    {
                        RevitLine line = swept.SweepCurve as RevitLine;
                        Point point = line.Shape.S;
                        line.Shape.S = line.Shape.E;
                        line.Shape.E = point;
                        swept.Profile.Move(line.Shape.S - swept.Profile.CenterPoint);
                    }
                }
            }
            return true;
        }
    }

    /// <summary>
    /// 导出基础
    /// </summary>
    public class ExportElementFooting : ExportElementStick
    {
        public ExportElementFooting()
            : base()
        {
        }

        public override bool IsSupportProfile(GeometryTypes profileType)
        {
            // Footings accept only rectangle and polyface profiles.
            return profileType == GeometryTypes.Rectangle ||
                profileType == GeometryTypes.Polyface;
        }

        /// <summary>
        /// When the base class gives no curve, a vertical line is built from the bottom elevation
        /// to the highest-level elevation. For example, bottom -1500 and top 0 gives E = S + 1500
        /// along Z.
        /// </summary>
        public override RevitCurve CreateSweepCurve(Element sourceElement)
        {
            RevitCurve revitCurve = base.CreateSweepCurve(sourceElement);
            if (revitCurve != null) return revitCurve;

            Document doc = sourceElement.Document;

            //底高标高
            double lowerLevelElevation = 0;
            Parameter param = sourceElement.get_Parameter(BuiltInParameter.STRUCTURAL_ELEVATION_AT_BOTTOM);
            if (param != null)
            {
                lowerLevelElevation = param.AsDouble() * DesignContents.UnitInMillimeter;
            }

            double upperLevelElevation = 0;
            param = sourceElement.get_Parameter(BuiltInParameter.STRUCTURAL_FOUNDATION_HIGHEST_LEVEL_PARAM);
            if (param != null)
            {
                upperLevelElevation = param.AsDouble() * DesignContents.UnitInMillimeter;
            }

            RevitLine curve = new RevitLine();
            Location location = sourceElement.Location;
            LocationPoint locationPoint = location as LocationPoint;
            if (locationPoint != null)
            {
                curve.Shape.S = GeometryUtils.CreatePoint(locationPoint.Point * DesignContents.UnitInMillimeter);
                curve.Shape.S.Z = lowerLevelElevation;
                curve.Shape.E = curve.Shape.S - Point.ZVector * (lowerLevelElevation - upperLevelElevation);
            }

            // A line shorter than 0.1 returns null, as it does for columns.
            if (curve.Length < 0.1) return null;

            return curve;
        }

        public override void Setup()
        {
            revitElement = new RevitFooting();
        }

        /// <summary>
        /// The level comes from the reference level parameter when it is valid, and otherwise from
        /// the element's LevelId.
        /// </summary>
        public override bool Initialize(Element sourceElement)
        {
            if (!base.Initialize(sourceElement)) return false;

            BottleNeckChecker.Enter();

            bool levelFromParameter = false;
            Parameter param = sourceElement.get_Parameter(BuiltInParameter.STRUCTURAL_REFERENCE_LEVEL_PARAM);
            if (param != null)
            {
                ElementId elementId = param.AsElementId();
                if (elementId != null && elementId != ElementId.InvalidElementId)
                {
                    revitElement.LevelID = elementId.ToIntValue();
                    levelFromParameter = true;
                }
            }

            if (!levelFromParameter)
            {
                revitElement.LevelID = sourceElement.LevelId.ToIntValue();
            }

            BottleNeckChecker.Leave();

            return true;
        }
    }

    /// <summary>
    /// 导出采用导入模型的图元
    /// </summary>
    public class ExportElementGeneral : ExportElement
    {
        public ExportElementGeneral()
            : base()
        {
        }

        protected RevitGeneral revitGeneral { get { return revitElement as RevitGeneral; } }

        public override void Setup()
        {
            revitElement = new RevitGeneral();
        }

        /// <summary>
        /// Every component's solids and meshes are exported as polygon meshes, with no structural
        /// rebuild.
        /// </summary>
        public override bool Initialize(Element sourceElement)
        {
            if (!base.Initialize(sourceElement)) return false;

            BottleNeckChecker.Enter();

            Options options = sourceElement.Document.Application.Create.NewGeometryOptions();
            options.DetailLevel = ViewDetailLevel.Fine;
            // The subtransaction is always rolled back in finally, so no change made to the
            // document while reading geometry is kept.
            SubTransaction subTransaction = new SubTransaction(sourceElement.Document);
            subTransaction.Start();
            try
            {

                Dictionary<string, Element> components = GetComponents(sourceElement);
                foreach (var component in components.Values)
                {
                    GeometryElement geoElement;
                    // Rebar geometry is read with GetFullGeometryForView for a dedicated 3D view,
                    // and structural connections are read through options bound to that same view.
                    // All other components use fine detail.
                    if (component is Autodesk.Revit.DB.Structure.Rebar)
                    {
                        Autodesk.Revit.DB.View threeDimensionalView = ExportDocumentContents.GetViewThreeDimensionalForRebar();
                        var rebar = component as Autodesk.Revit.DB.Structure.Rebar;
                        geoElement = rebar.GetFullGeometryForView(threeDimensionalView);
                    }
                    else if (component is Autodesk.Revit.DB.Structure.StructuralConnectionHandler || component.IsStructConnectionCategory())
                    {
                        Autodesk.Revit.DB.View threeDimensionalView = ExportDocumentContents.GetViewThreeDimensionalForRebar();
                        Options connectionOptions = sourceElement.Document.Application.Create.NewGeometryOptions();
                        connectionOptions.View = threeDimensionalView;
                        geoElement = component.get_Geometry(connectionOptions);
                    }
                    else
                    {
                        geoElement = component.get_Geometry(options);
                    }
                    if (geoElement != null)
                    {
                        List<Solid> solids = new List<Solid>();
                        List<Mesh> meshes = new List<Mesh>();
                        GetSolidAndMeshList(sourceElement, geoElement, solids, meshes);
                        foreach (var solid in solids)
                        {
                            revitElement.Geometries.Add(ExportGeometryPolygonMesh.Create(sourceElement.Document, solid));
                        }

                        foreach (var mesh in meshes)
                        {
                            revitElement.Geometries.Add(ExportGeometryPolygonMesh.Create(sourceElement.Document, mesh));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception is logged and the loop stops, but geometries already added are kept
                // and the colour and solid check still run.
                Debugger.AddException(ex, sourceElement);
            }
            finally
            {
                if (subTransaction != null)
                {
                    subTransaction.RollBack();
                }
            }

            // The colour comes first from the collected geometries. Only when that is 0 does it
            // fall back to the category material's colour, and it stays 0 if there is none.
            int materialColor = 0;
            if (materialColor == 0) materialColor = (int)revitElement.Geometries.MaterialColor;
            if (materialColor == 0)
            {
                if (sourceElement.Category != null && sourceElement.Category.Material != null)
                    materialColor = (int)GeometryUtils.GetColor(sourceElement.Category.Material.Color);
            }
            revitElement.MaterialColor = (uint)materialColor;

            bool containsSolid = revitElement.ContainsSolid();

            BottleNeckChecker.Leave();

            // The element is exported only if at least one solid geometry was collected.
            return containsSolid;
        }
    }

    /// <summary>
    /// 导出机电桥架
    /// </summary>
    public class ExportElementMEPCableTray : ExportElementMEPRouteInstance
    {
        public ExportElementMEPCableTray()
            : base()
        {
        }

        public override void Setup()
        {
            revitElement = new RevitMEPCableTray();
        }

        public override bool Initialize(Element sourceElement)
        {
            if (!base.Initialize(sourceElement)) return false;
            // Only CableTray elements pass. Other MEP route instances return false after the base
            // Initialize.
            if (!(sourceElement is Autodesk.Revit.DB.Electrical.CableTray)) return false;
            var cableTray = sourceElement as Autodesk.Revit.DB.Electrical.CableTray;

            Autodesk.Revit.DB.Electrical.ElectricalSystem electricalSystem = cableTray.MEPSystem as Autodesk.Revit.DB.Electrical.ElectricalSystem;
            // An electrical system, when present, is recorded by id and also registered with the
            // document contents so it is exported alongside.
            if (electricalSystem != null)
            {
                revitMEPRouteInstance.MEPSystemID = electricalSystem.Id.ToIntValue();
                ExportDocumentContents.AddMEPSystem(electricalSystem);
            }

            Autodesk.Revit.DB.Electrical.CableTrayType cableTrayType = cableTray.Document.GetElement(cableTray.GetTypeId()) as Autodesk.Revit.DB.Electrical.CableTrayType;
            if (cableTrayType != null)
            {
                revitMEPRouteInstance.MEPTypeID = cableTrayType.Id.ToIntValue();
            }

            // Success does not depend on a system or type being found.
            return true;
        }
    }
}
