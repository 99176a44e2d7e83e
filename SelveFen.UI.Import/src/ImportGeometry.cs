/*
 * Converts imported geometry into Revit geometry. A reflection factory picks an importer subclass
 * by geometry type and hands it the source object through Set, which every later call reads. The
 * polygon-mesh importer groups faces that lie in the same plane, stitches neighbouring faces along
 * shared edges, splits the result into outer loops with holes, and feeds them to a
 * TessellatedShapeBuilder that yields a solid, or a DirectShape in the Generic Model category. The
 * static AppendGeometryToDirectShape walks a part's geometries, descending into solid collections
 * and falling back to a solid's original mesh, then appends everything produced to one DirectShape
 * in a single call.
 */
using System;
using System.Collections.Generic;
using SelveFen.Geometries;
using DotCAD.Math;
using Autodesk.Revit.DB;
using System.Runtime.Loader;
using Point = DotCAD.Math.Point;

namespace SelveFen.UI.Import
{
    public abstract class ImportGeometry
    {
        /// <summary>
        /// Null until Set is called. The factory sets it before returning the importer, and
        /// GetVisibility and the subclass accessors depend on it.
        /// </summary>
        protected RevitGeometry revitGeometry = null;
        /// <summary>
        /// Factory that builds the importer subclass for a geometry type. The class name is
        /// "ImportGeometry" plus the enum name, for example ImportGeometryPolygonMesh. That class
        /// must be in the SelveFen.UI.Import assembly and have a public parameterless
        /// constructor.
        /// </summary>
        public static ImportGeometry CreateRevitGeometry(RevitGeometry geometry)
        {
            // No geometry type means no importer, and no assembly load is attempted.
            if (GeometryTypes.None == geometry.GeometryType)
                return null;
            string subclassNameSpace = "SelveFen.UI.Import";
            string subclassName = subclassNameSpace + ".ImportGeometry" + geometry.GeometryType.ToString();
            ImportGeometry revitGeom = null;
            try
            {
                // The importer classes are looked up in the assembly file in
                // Application.AssemblyDirectory, loaded into the default load context.
                string assemblyPath = Application.AssemblyDirectory + "/" + subclassNameSpace + ".dll";
                System.Reflection.Assembly assembly = AssemblyLoadContext.Default.LoadFromAssemblyPath(assemblyPath);
                System.Type type = assembly.GetType(subclassName);
                // If no class of that name exists, GetType yields null and CreateInstance throws.
                // The catch then turns this into a null result.
                object instance = System.Activator.CreateInstance(type);
                // An instance that does not derive from ImportGeometry becomes null as well.
                revitGeom = instance as ImportGeometry;
            }
            catch (System.Exception exception)
            {
                string strError = exception.Message;
                revitGeom = null;
            }

            if (null != revitGeom)
            {
                revitGeom.Set(geometry);
            }
            return revitGeom;
        }

        /// <summary>
        /// The default produces nothing, so subclasses override either this method or the list
        /// version.
        /// </summary>
        public virtual GeometryObject CreateGeometryObject()
        {
            return null;
        }

        /// <summary>
        /// The default wraps the single object from CreateGeometryObject, or returns an empty list
        /// when it is null.
        /// </summary>
        public virtual List<GeometryObject> CreateGeometryObjects()
        {
            List<GeometryObject> geometryObjects = new List<GeometryObject>();
            GeometryObject geometryObject = CreateGeometryObject();
            if (null != geometryObject)
            {
                geometryObjects.Add(geometryObject);
            }
            return geometryObjects;
        }

        public virtual Element CreateGeometryElement(Document document, bool isSolid)
        {
            return null;
        }

        /// <summary>
        /// Same wrapping as CreateGeometryObjects: either one element or an empty list.
        /// </summary>
        public virtual List<Element> CreateGeometryElements(Document document, bool isSolid)
        {
            List<Element> geometryElements = new List<Element>();
            Element geometryElement = CreateGeometryElement(document, isSolid);
            if (null != geometryElement)
            {
                geometryElements.Add(geometryElement);
            }
            return geometryElements;
        }

        /// <summary>
        /// Set must have been called, otherwise revitGeometry is null here.
        /// </summary>
        public SelveFen.Geometries.RevitGeometryVisibility GetVisibility()
        {
            return this.revitGeometry.GetVisibility();
        }

        public void Set(RevitGeometry geometry)
        {
            this.revitGeometry = geometry;
        }

        public RevitGeometry Get()
        {
            return this.revitGeometry;
        }
    }

    public abstract class ImportGeometrySolid : ImportGeometry
    {
        /// <summary>
        /// Null when the stored geometry is not a RevitSolid.
        /// </summary>
        protected SelveFen.Geometries.RevitSolid revitSolid
        {
            get
            {
                return revitGeometry as SelveFen.Geometries.RevitSolid;
            }
        }

        /// <summary>
        /// Builds elements from the solid's original mesh through that mesh's own importer, always
        /// with isSolid true. Returns null when there is no mesh or no importer. The stored
        /// geometry must be a RevitSolid.
        /// </summary>
        public List<Element> CreatePolygonMeshElements(Document document)
        {
            RevitPolygonMesh m = revitSolid.OriginalMesh;
            if (null == m)
                return null;
            ImportGeometry geom = ImportGeometry.CreateRevitGeometry(m);
            if (null == geom)
                return null;
            return geom.CreateGeometryElements(document, true);
        }
    }

    /// <summary>
    /// 多角形メッシュ
    /// </summary>
    public class ImportGeometryPolygonMesh : ImportGeometry
    {
        public ImportGeometryPolygonMesh() { }
        public RevitPolygonMesh revitPolygonMesh { get { return revitGeometry as RevitPolygonMesh; } }

        /// <summary>
        /// Averages the unit cross products at each corner. For the square
        /// (0,0,0),(1,0,0),(1,1,0),(0,1,0), corner 0 gives Cross((1,0,0),(0,1,0)) = (0,0,1), so
        /// counter-clockwise order gives +Z. Fewer than three points gives Point.Empty.
        /// </summary>
        private static Point GetFaceNormal(PointArray facePoints)
        {
            if (facePoints.Count < 3)
                return Point.Empty;
            Point normal = Point.Empty;
            for (int i = 0; i < facePoints.Count; i++)
            {
                int i0 = i - 1;
                if (i0 < 0)
                    i0 += facePoints.Count;
                int i1 = i + 1;
                if (!(i1 < facePoints.Count))
                    i1 -= facePoints.Count;
                Point p0 = facePoints[i0];
                Point p1 = facePoints[i];
                Point p2 = facePoints[i1];
                // Collinear corners give no direction and would add a zero vector, so they are
                // left out of the sum.
                if (Point.IsParallel(p2 - p1, p0 - p1))
                    continue;
                Point n = Point.Cross(p2 - p1, p0 - p1).UnitVector();
                normal += n;
            }

            normal = normal.UnitVector();
            return normal;
        }

        /// <summary>
        /// Dictionary key for one plane: its unit normal and the plane offset Dot (a point on the
        /// face dotted with the normal).
        /// </summary>
        struct TagFaceInfo
        {
            public DotCAD.Math.Point Normal;
            public double Dot;
            public TagFaceInfo(DotCAD.Math.Point normal, double dot)
            {
                this.Normal = normal;
                this.Dot = dot;
            }
            public override bool Equals(object obj)
            {
                if (!(obj is TagFaceInfo))
                    return false;
                TagFaceInfo val = (TagFaceInfo)obj;
                bool bParallelReverse = false;
                // Opposite normals count as different planes, so the two sides of a thin wall are
                // never merged.
                if (false == Normal.IsParallel(val.Normal, ref bParallelReverse))
                    return false;
                if (bParallelReverse)
                    return false;
                if (false == Calc.IsNearValue(Dot, val.Dot))
                    return false;
                return true;
            }
            public override int GetHashCode()
            {
                // Equals is tolerant, so every key shares one hash and Equals decides grouping.
                return 0;
            }
        }

        /// <summary>
        /// Groups faces by plane and merges faces in the same plane that share an edge. Each
        /// resulting polygon comes back as an array whose element 0 is the outer loop and whose
        /// later elements are holes.
        /// </summary>
        private static List<PointArray[]> GetRevitFaces(List<PointArray> facePointsList)
        {
            Dictionary<TagFaceInfo, List<PointArray>> dicPlanes = new Dictionary<TagFaceInfo, List<PointArray>>();
            foreach (PointArray srcFacePoints in facePointsList)
            {
                // The face is copied so the merge step never alters the caller's point lists.
                PointArray facePoints = new PointArray();
                foreach (Point v in srcFacePoints)
                {
                    facePoints.Add(v);
                }
                Point normal = GetFaceNormal(srcFacePoints);
                double dot = Point.Dot(facePoints[0], normal);
                TagFaceInfo info = new TagFaceInfo(normal, dot);
                List<PointArray> parallelFacePoints = null;
                // Because keys are compared with tolerance and all hashes collide, a face joins
                // the first existing group whose normal and offset it matches.
                if (false == dicPlanes.TryGetValue(info, out parallelFacePoints))
                {
                    parallelFacePoints = new List<PointArray>();
                    dicPlanes[info] = parallelFacePoints;
                }
                parallelFacePoints.Add(facePoints);
            }

            List<PointArray[]> revitFaces = new List<PointArray[]>();
            foreach (TagFaceInfo info in dicPlanes.Keys)
            {
                Point normal = info.Normal;
                Point v0 = normal.Vertical();
                Matrix toPlane = Matrix.ToPlane(normal, v0);
                // toPlane maps the group's plane so its points have a common Z, and fromPlane maps
                // back. Both are built from the same normal and perpendicular v0, so a round trip
                // returns the points.
                Matrix fromPlane = Matrix.FromPlane(normal, v0);
                List<Point2DArray> facePoints2Ds = new List<Point2DArray>();
                double Z = 0;
                bool bFirst = false;
                foreach (PointArray node in dicPlanes[info])
                {
                    Point2DArray facePoints2D = new Point2DArray();
                    foreach (Point point in node)
                    {
                        Point toPlanePoint = point * toPlane;
                        if (false == bFirst)
                        {
                            // Only the first point of the group sets Z. Every face in the group is
                            // lifted back to this one height, which is valid because they were
                            // grouped as lying in one plane.
                            Z = toPlanePoint.Z;
                            bFirst = true;
                        }
                        facePoints2D.Add(new Point2D(toPlanePoint.X, toPlanePoint.Y));
                    }
                    facePoints2D.RemovePricklePoint(true);
                    // Faces that drop below three points after RemovePricklePoint are discarded.
                    if (facePoints2D.Count < 3)
                        continue;
                    facePoints2Ds.Add(facePoints2D);
                }

                // Merges face i with a later face j that runs along the same edge in the opposite
                // direction. After a merge, i is not advanced, so the combined face is tested
                // again against the remaining faces.
                for (int i = 0; i < facePoints2Ds.Count;)
                {
                    Point2DArray fp0 = facePoints2Ds[i];
                    bool isSplited = false;
                    for (int j = i + 1; j < facePoints2Ds.Count && !isSplited; j++)
                    {
                        List<Tuple<int, int>> junctions = new List<Tuple<int, int>>();
                        bool again = false;
                        do
                        {
                            again = false;
                            Point2DArray fp1 = facePoints2Ds[j];
                            int i0 = -1, i1 = -1;
                            for (int c0 = 0; c0 < fp0.Count && -1 == i0; c0++)
                            {
                                for (int c1 = 0; c1 < fp1.Count && -1 == i1; c1++)
                                {
                                    // junctions records vertex pairs already tried for this j, so
                                    // each retry looks for a different pair of coincident points
                                    // and the do-loop ends.
                                    if (junctions.Contains(new Tuple<int, int>(c0, c1)))
                                        continue;
                                    if (fp0[c0].IsNear(fp1[c1]))
                                    {
                                        i0 = c0;
                                        i1 = c1;
                                        junctions.Add(new Tuple<int, int>(c0, c1));
                                        break;
                                    }
                                }
                            }
                            if ((-1 != i0) && (-1 != i1))
                            {
                                int i00 = i0 - 1;
                                if (-1 == i00)
                                    i00 = fp0.Count - 1;
                                int i11 = i1 + 1;
                                if (fp1.Count == i11)
                                    i11 = 0;
                                // If the points just before in fp0 and just after in fp1 also
                                // coincide, the match moves back one vertex along fp0, so the edge
                                // test starts from the earlier shared point.
                                if (fp0[i00].IsNear(fp1[i11]))
                                {
                                    i0 = i00;
                                    i1 = i11;
                                }
                            }

                            if ((-1 != i0) && (-1 != i1))
                            {
                                int i01 = i0 + 1;
                                if (i01 == fp0.Count)
                                    i01 = 0;
                                int i10 = i1 - 1;
                                if (-1 == i10)
                                    i10 = fp1.Count - 1;
                                // This checks for a shared edge a→b in fp0 that appears as b→a in
                                // fp1. The new loop takes fp1 from a up to just before b, then fp0
                                // from b up to just before a, so the shared edge disappears. For
                                // example, [a,b,c] and [b,a,d] become [a,d,b,c].
                                if (fp0[i01].IsNear(fp1[i10]))
                                {
                                    Point2DArray fp = new Point2DArray();
                                    for (int c1 = i1; c1 != i10;)
                                    {
                                        fp.Add(fp1[c1]);
                                        c1++;
                                        if (c1 == fp1.Count)
                                            c1 = 0;
                                    }
                                    for (int c0 = i01; c0 != i0;)
                                    {
                                        fp.Add(fp0[c0]);
                                        c0++;
                                        if (c0 == fp0.Count)
                                            c0 = 0;
                                    }
                                    fp.RemovePricklePoint(true);
                                    // The merged loop replaces face i and face j is removed.
                                    // isSplited stops the j loop so scanning restarts for the same
                                    // i.
                                    facePoints2Ds[i] = fp;
                                    facePoints2Ds.RemoveAt(j);
                                    isSplited = true;
                                }
                                else
                                {
                                    // The coincident points do not form an opposite edge, so
                                    // another vertex pair is tried.
                                    again = true;
                                }
                            }
                        } while (again);
                    }
                    if (false == isSplited)
                    {
                        i++;
                    }
                }

                foreach (Point2DArray facePoints2D in facePoints2Ds)
                {
                    if (facePoints2D.Count < 3)
                        continue;
                    else if (facePoints2D.Count < 5)
                    {
                        PointArray revitFace = new PointArray();
                        foreach (Point2D facePoint2D in facePoints2D)
                        {
                            Point p = new Point(facePoint2D.X, facePoint2D.Y, 0);
                            p.Z = Z;
                            revitFace.Add(p * fromPlane);
                        }

                        PointArray[] pa = new PointArray[1];
                        pa[0] = revitFace;

                        revitFaces.Add(pa);
                        continue;
                    }
                    Dictionary<int, Point2DArrayArray> dicInteriors = new Dictionary<int, Point2DArrayArray>();
                    // Larger loops are split by DivideTwist. Holes it reports in dicInteriors are
                    // keyed by the index of the piece they belong to.
                    Point2DArrayArray facePoints2DDivided = facePoints2D.DivideTwist(false, dicInteriors);
                    for (int iFacePoints2D = 0; iFacePoints2D < facePoints2DDivided.Count; iFacePoints2D++)
                    {
                        PointArray[] facesArray = null;
                        Point2DArray ps = facePoints2DDivided[iFacePoints2D];
                        Point2DArrayArray interiors = null;
                        if (dicInteriors.TryGetValue(iFacePoints2D, out interiors))
                        {
                            // Slot 0 is left for the outer loop, filled below, and holes take
                            // slots 1 onward.
                            facesArray = new PointArray[interiors.Count + 1];

                            //根タグの内包点
                            for (int i = 0; i < interiors.Count; i++)
                            {
                                Point2DArray interior = interiors[i];
                                PointArray faceArray = new PointArray();
                                foreach (Point2D pt in interior)
                                {
                                    Point p = new Point(pt.X, pt.Y, 0);
                                    p.Z = Z;
                                    faceArray.Add(p * fromPlane);
                                }
                                facesArray[i + 1] = faceArray;
                            }
                        }
                        else
                        {
                            facesArray = new PointArray[1];
                        }

                        {
                            PointArray faceArray = new PointArray();
                            foreach (Point2D pt in ps)
                            {
                                Point p = new Point(pt.X, pt.Y, 0);
                                p.Z = Z;
                                faceArray.Add(p * fromPlane);
                            }
                            facesArray[0] = faceArray;
                        }

                        revitFaces.Add(facesArray);
                    }
                }
            }
            return revitFaces;
        }

        /// <summary>
        /// Rebuilds the mesh as one Mesh from GetRevitFaces' merged faces. Vertices shared between
        /// faces are reused, and each face keeps its holes.
        /// </summary>
        private SelveFen.Geometries.RevitPolygonMesh CreateRevisedPolygonMeshForSyrarioLinkAfter04040000()
        {
            List<PointArray> facePointsList = new List<PointArray>();
            foreach (SelveFen.Geometries.RevitPolygonMesh.Mesh mesh in revitPolygonMesh.Meshes)
            {
                foreach (SelveFen.Geometries.RevitPolygonMesh.Mesh.Face face in mesh.Faces)
                {
                    PointArray facePoints = new PointArray();
                    for (int i = 0; i < face.Count; i++)
                    {
                        facePoints.Add(mesh.Vertexs[face.GetIndex(i)]);
                    }
                    facePointsList.Add(facePoints);
                }
            }

            List<PointArray[]> revitFaces = GetRevitFaces(facePointsList);
            // Points the dictionary treats as equal share one vertex index, so faces from
            // different source meshes are joined on common vertices.
            Dictionary<Point, int> dicVertexIndex = new Dictionary<Point, int>();
            SelveFen.Geometries.RevitPolygonMesh resultRevitPolyMesh = new SelveFen.Geometries.RevitPolygonMesh();
            SelveFen.Geometries.RevitPolygonMesh.Mesh resultRevitMesh = new RevitPolygonMesh.Mesh();
            int iVertex = 0;
            foreach (PointArray[] facePoints in revitFaces)
            {
                SelveFen.Geometries.RevitPolygonMesh.Mesh.Face face = new SelveFen.Geometries.RevitPolygonMesh.Mesh.Face(resultRevitMesh);
                for (int i = 0; i < facePoints.Length; i++)
                {
                    PointArray contour = facePoints[i];
                    List<int> interiorContours = null;
                    // Contour 0 is the outer loop added with face.Add. Every later contour becomes
                    // one hole list, passed to AddInside.
                    if (0 != i)
                    {
                        interiorContours = new List<int>();
                    }

                    foreach (Point v in contour)
                    {
                        int iV = -1;
                        if (false == dicVertexIndex.TryGetValue(v, out iV))
                        {
                            iV = iVertex;
                            resultRevitMesh.Vertexs.Add(v);
                            dicVertexIndex[v] = iV;
                            iVertex++;
                        }
                        if (0 == i)
                            face.Add(iV);
                        else
                            interiorContours.Add(iV);
                    }
                    if (null != interiorContours)
                    {
                        face.AddInside(interiorContours);
                    }
                }
                resultRevitMesh.Faces.Add(face);
            }
            // The colour comes from the source object, so a source with several meshes ends up
            // with a single colour.
            resultRevitMesh.MaterialColor = revitPolygonMesh.MaterialColor;
            resultRevitPolyMesh.Meshes.Add(resultRevitMesh);
            return resultRevitPolyMesh;
        }

        /// <summary>
        /// Builds one connected solid face set from the mesh and returns the builder. The build
        /// result is passed back through shapeBuilderResult. Files with a format version of
        /// Version_4_4 or later use the merged mesh instead of the raw faces.
        /// </summary>
        public TessellatedShapeBuilder CreateShapeBuilder(
            out TessellatedShapeBuilderResult shapeBuilderResult)
        {

            shapeBuilderResult = null;
            TessellatedShapeBuilder shapeBuilder = new TessellatedShapeBuilder();
            shapeBuilder.OpenConnectedFaceSet(true); // solid

            SelveFen.Geometries.RevitPolygonMesh revitPolyMesh = revitPolygonMesh;
            if (FileFormat.Version_4_4 <= ImportSettings.LoadFileFormatVersion)
            {
                revitPolyMesh = CreateRevisedPolygonMeshForSyrarioLinkAfter04040000();
            }

            foreach (SelveFen.Geometries.RevitPolygonMesh.Mesh mesh in revitPolyMesh.Meshes)
            {
                foreach (SelveFen.Geometries.RevitPolygonMesh.Mesh.Face face in mesh.Faces)
                {
                    PointArray points = new PointArray();
                    for (int i = 0; i < face.Count; i++)
                    {
                        points.Add(mesh.Vertexs[face.GetIndex(i)]);
                    }

                    List<XYZ> xyzs = new List<XYZ>();
                    foreach (Point p in points)
                    {
                        xyzs.Add(GeometryUtils.CreateXYZ(p, true));
                    }

                    // A face without holes becomes a single-loop TessellatedFace. Otherwise the
                    // outer loop is followed by one loop per hole.
                    if (0 == face.CountOfInside)
                    {
                        TessellatedFace moveFace = new TessellatedFace(xyzs, ElementId.InvalidElementId);
                        shapeBuilder.AddFace(moveFace);
                    }
                    else
                    {
                        List<IList<XYZ>> moveFaceContours = new List<IList<XYZ>>();
                        moveFaceContours.Add(xyzs);
                        for (int i = 0; i < face.CountOfInside; i++)
                        {
                            List<XYZ> moveFaceContour = new List<XYZ>();
                            List<int> iInsides = face.GetIndexesOfInside(i);
                            foreach (int iInside in iInsides)
                            {
                                Point p = mesh.Vertexs[iInside];
                                moveFaceContour.Add(GeometryUtils.CreateXYZ(p, true));
                            }
                            moveFaceContours.Add(moveFaceContour);
                        }
                        TessellatedFace moveFace = new TessellatedFace(moveFaceContours, ElementId.InvalidElementId);
                        shapeBuilder.AddFace(moveFace);
                    }
                }
            }
            shapeBuilder.CloseConnectedFaceSet();
            // The builder targets a solid but may salvage lesser geometry, so the result may not
            // be a closed solid.
            shapeBuilder.Target = TessellatedShapeBuilderTarget.Solid;
            shapeBuilder.Fallback = TessellatedShapeBuilderFallback.Salvage;
            shapeBuilder.Build();
            shapeBuilderResult = shapeBuilder.GetBuildResult();
            return shapeBuilder;
        }
        /// <summary>
        /// Returns the builder's geometric objects. If reading them throws, an empty list is
        /// returned; exceptions from CreateShapeBuilder itself are not caught here.
        /// </summary>
        public override List<GeometryObject> CreateGeometryObjects()
        {
            TessellatedShapeBuilderResult shapeBuilderResult = null;
            TessellatedShapeBuilder shapeBuilder = CreateShapeBuilder(out shapeBuilderResult);
            if ((null != shapeBuilder) && (null != shapeBuilderResult))
            {
                try
                {
                    IList<GeometryObject> moveElements = shapeBuilderResult.GetGeometricalObjects();
                    List<GeometryObject> moveElementsList = new List<GeometryObject>();
                    moveElementsList.AddRange(moveElements);
                    return moveElementsList;
                }
                catch (System.Exception exception)
                {
                    string message = exception.Message;
                }
            }
            return new List<GeometryObject>();
        }

        /// <summary>
        /// isSolid is not used by this override. The shape always goes into a new DirectShape in
        /// the Generic Model category, and the result is null when that category or the build is
        /// unavailable.
        /// </summary>
        public override Element CreateGeometryElement(Document document, bool isSolid)
        {
            Category category = document.Settings.Categories.get_Item(BuiltInCategory.OST_GenericModel);
            if (null == category)
                return null;
            TessellatedShapeBuilderResult shapeBuilderResult = null;
            TessellatedShapeBuilder shapeBuilder = CreateShapeBuilder(out shapeBuilderResult);
            if ((null == shapeBuilder) || (null == shapeBuilderResult))
                return null;
            DirectShape moveElement = null;
            // Creating the element changes the document, so this must run inside an open Revit
            // transaction.
            moveElement = DirectShape.CreateElement(document, category.Id);
            if (null == moveElement)
                return null;
            moveElement.AppendShape(shapeBuilderResult.GetGeometricalObjects());
            return moveElement;
        }

        /// <summary>
        /// Collects geometry objects for every listed geometry and appends them to directShape at
        /// the end, adding their number to geometryCount. Returns false if any visible geometry
        /// produced nothing.
        /// </summary>
        private static bool AppendGeometryToDirectShape(DirectShape directShape, List<SelveFen.Geometries.RevitGeometry> geometryList, ref int geometryCount)
        {
            List<GeometryObject> geometryObjectList = new List<GeometryObject>();
            bool bSucceeded = true;
            foreach (SelveFen.Geometries.RevitGeometry revitGeometry in geometryList)
            {
                SelveFen.Geometries.RevitGeometryVisibility visibility = revitGeometry.GetVisibility();
                if (null != visibility)
                {
                    // Geometry hidden at fine detail is skipped and is not counted as a failure.
                    if (false == visibility.IsShownInFine) // 細密モード表示か
                        continue;
                }
                bool bNoGeometryObject = false;
                // Solid collections are handled recursively. The nested call appends its own
                // objects directly and updates the same counter.
                if (revitGeometry is SelveFen.Geometries.RevitSolids)
                {
                    List<SelveFen.Geometries.RevitGeometry> solidList = new List<SelveFen.Geometries.RevitGeometry>();
                    foreach (SelveFen.Geometries.RevitSolid revitSolid in (revitGeometry as SelveFen.Geometries.RevitSolids).Solids)
                    {
                        solidList.Add(revitSolid);
                    }
                    if (AppendGeometryToDirectShape(directShape, solidList, ref geometryCount))
                    {
                        bNoGeometryObject = true;
                    }
                }
                else
                {
                    // For other geometry, exceptions from the importer are caught and treated as
                    // producing nothing.
                    ImportGeometry geom = ImportGeometry.CreateRevitGeometry(revitGeometry);
                    if (null != geom)
                    {
                        List<GeometryObject> geometryObjectsTemp = null;
                        try
                        {
                            geometryObjectsTemp = geom.CreateGeometryObjects();
                        }
                        catch (System.Exception exception)
                        {
                            string message = exception.Message;
                            geometryObjectsTemp = null;
                        }
                        if (null != geometryObjectsTemp)
                        {
                            if (0 < geometryObjectsTemp.Count)
                            {
                                geometryObjectList.AddRange(geometryObjectsTemp);
                                geometryCount += geometryObjectsTemp.Count;
                                bNoGeometryObject = true;
                            }
                        }
                    }
                }
                // bNoGeometryObject is true once something was produced. If nothing was, a
                // RevitSolid is retried from its original mesh. This retry is not wrapped in a
                // try.
                if (false == bNoGeometryObject)
                {
                    List<GeometryObject> geometryObjectsTemp = null;

                    if (revitGeometry is SelveFen.Geometries.RevitSolid)
                    {
                        SelveFen.Geometries.RevitPolygonMesh mesh = (revitGeometry as SelveFen.Geometries.RevitSolid).OriginalMesh;
                        if (null != mesh)
                        {
                            ImportGeometry importMesh = ImportGeometry.CreateRevitGeometry(mesh);
                            if (null != importMesh)
                            {
                                geometryObjectsTemp = importMesh.CreateGeometryObjects();
                            }
                        }
                    }
                    if (null != geometryObjectsTemp)
                    {
                        if (0 < geometryObjectsTemp.Count)
                        {
                            geometryObjectList.AddRange(geometryObjectsTemp);
                            geometryCount += geometryObjectsTemp.Count;
                            bNoGeometryObject = true;
                        }
                    }
                }
                // A failure is recorded, but the loop continues so the other geometries are still
                // appended.
                if (false == bNoGeometryObject)
                {
                    bSucceeded = false;
                }
            }
            // Everything gathered is appended in one AppendShape call, and only if there is
            // something to append.
            if (0 < geometryObjectList.Count)
            {
                directShape.AppendShape(geometryObjectList);
            }
            return bSucceeded;
        }

        /// <summary>
        /// Returns true when at least one geometry object was appended, even if some geometries
        /// failed. For example, three geometries where one fails and two give one object each yield
        /// a count of 2 and true.
        /// </summary>
        public static bool AppendGeometryToDirectShape(DirectShape directShape, SelveFen.Documents.RevitParts revitParts)
        {
            List<SelveFen.Geometries.RevitGeometry> geometryList = new List<RevitGeometry>();
            foreach (SelveFen.Geometries.RevitGeometry revitGeometry in revitParts.Geometries)
            {
                geometryList.Add(revitGeometry);
            }
            int geometryObjectCount = 0;
            // The success flag is ignored. Only the count decides the result.
            AppendGeometryToDirectShape(directShape, geometryList, ref geometryObjectCount);
            return (0 != geometryObjectCount);
        }
    }
}
