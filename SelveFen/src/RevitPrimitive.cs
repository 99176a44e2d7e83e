/*
 * Serves as the abstract base for binary-serialized primitives, with a factory that builds a
 * subclass from its type code, and holds static helpers that turn Revit API values into DotCAD
 * math types. Revit lengths are multiplied by 304.8, converting internal feet to millimetres,
 * wherever a point position or extent is produced. CreatePointArray chains a loop of curves into
 * one polyline whose pieces join head to tail. CreateEdgeArrays uses it to split a face's loops
 * into outer loops and openings, and CreateEdge2DArrays flattens those loops into a caller-given
 * 2D frame. GetSweptPolyfaces asks Revit's ExtrusionAnalyzer for the base profile of a solid and
 * returns it as Polyfaces, along with the extrusion's start and end.
 */
using DotCAD.Math;
using System.Collections.Generic;
using System.IO;

namespace SelveFen
{
    public abstract class RevitPrimitive
    {
        public abstract PrimitiveTypes PrimitiveType { get; }

        public abstract void Read(BinaryReader reader, uint version);
        public abstract void Write(BinaryWriter writer, uint version);

        public abstract void Move(Point vector);
        public abstract void Rotate(Matrix matrix);

        public abstract void Copy(RevitPrimitive source);
        public abstract RevitPrimitive Clone();

        public static RevitPrimitive CreatePrimitive(byte primitiveType)
        {
            // The byte overload only casts to PrimitiveTypes, so a stored type byte and the enum
            // value must match.
            return CreatePrimitive((PrimitiveTypes)primitiveType);
        }

        public static RevitPrimitive CreatePrimitive(PrimitiveTypes primitiveType)
        {
            // A type code of 0 means "no primitive" and yields null without any lookup.
            if ((byte)primitiveType == 0)
            {
                return null;
            }

            RevitPrimitive primitive = null;
            string path = "SelveFen";
            // The class is found by name, e.g. PrimitiveTypes.Arc resolves to "SelveFen.RevitArc".
            // Renaming a subclass or an enum member breaks this lookup without a compile error.
            string type = path + ".Revit" + primitiveType.ToString();
            primitive = null;

            try
            {
                // The class is instantiated by name from the assembly named "SelveFen" through its
                // parameterless constructor. Any failure, such as a missing class, ends as null,
                // and so does a created object that is not a RevitPrimitive.
                primitive = System.AppDomain.CurrentDomain.CreateInstanceAndUnwrap(path, type) as RevitPrimitive;
            }
            catch (System.Exception)
            {
                primitive = null;
            }

            return primitive;
        }

        /// <summary>
        /// Reads X, Y, Z as three doubles, which is the layout WritePoint produces.
        /// </summary>
        public static Point ReadPoint(BinaryReader reader)
        {
            Point point;

            point = new Point();
            point.X = reader.ReadDouble();
            point.Y = reader.ReadDouble();
            point.Z = reader.ReadDouble();

            return point;
        }

        public static void WritePoint(BinaryWriter writer, Point point)
        {
            writer.Write(point.X);
            writer.Write(point.Y);
            writer.Write(point.Z);
        }

        public static Point2D ReadPoint2D(BinaryReader reader)
        {
            Point2D point2D;

            point2D = new Point2D();
            point2D.X = reader.ReadDouble();
            point2D.Y = reader.ReadDouble();

            return point2D;
        }

        public static void WritePoint2D(BinaryWriter writer, Point2D point)
        {
            writer.Write(point.X);
            writer.Write(point.Y);
        }

        public static uint GetColor(Autodesk.Revit.DB.Color color)
        {
            if (color == null)
            {
                return 0;
            }

            // The three-argument FromArgb sets alpha to 255, so the packed ARGB value is fully
            // opaque. A null colour gives 0.
            System.Drawing.Color systemColor = System.Drawing.Color.FromArgb((int)color.Red, (int)color.Green, (int)color.Blue);

            return (uint)systemColor.ToArgb();
        }

        public static uint GetColor(Autodesk.Revit.DB.Color color, int transparency)
        {
            if (color == null)
            {
                return 0;
            }

            // Transparency is taken as a percentage. 0 gives 256, which is clamped to 255; 50
            // gives 128; 100 gives 0. Values outside 0 to 100 push alpha below 0, which FromArgb
            // rejects by throwing.
            int alpha = (int)((100 - transparency) * 2.56);

            if (alpha > 255)
            {
                alpha = 255;
            }

            System.Drawing.Color systemColor = System.Drawing.Color.FromArgb(alpha, (int)color.Red, (int)color.Green, (int)color.Blue);

            return (uint)systemColor.ToArgb();
        }

        /// <summary>
        /// Copies the coordinates unchanged and does no unit conversion; callers that need
        /// millimetres multiply the result by 304.8.
        /// </summary>
        public static Point CreatePoint(Autodesk.Revit.DB.XYZ xyz)
        {
            Point point;

            point = new Point();
            point.X = xyz.X;
            point.Y = xyz.Y;
            point.Z = xyz.Z;

            return point;
        }

        /// <summary>
        /// The Z coordinate is dropped.
        /// </summary>
        public static Point2D CreatePoint2D(Autodesk.Revit.DB.XYZ xyz)
        {
            Point2D point2D;

            point2D = new Point2D();
            point2D.X = xyz.X;
            point2D.Y = xyz.Y;

            return point2D;
        }

        public static PointArray CreatePointArray(Autodesk.Revit.DB.EdgeArray edgeArray)
        {
            List<Autodesk.Revit.DB.Curve> curveList = new List<Autodesk.Revit.DB.Curve>();

            foreach (Autodesk.Revit.DB.Edge edge in edgeArray)
            {
                // Edges are turned into curves in loop order, because the chaining in the list
                // overload depends on that order.
                curveList.Add(edge.AsCurve());
            }

            return CreatePointArray(curveList);
        }

        public static PointArray CreatePointArray(List<Autodesk.Revit.DB.Curve> curveList)
        {
            PointArray pointArray;

            pointArray = new PointArray();

            foreach (Autodesk.Revit.DB.Curve curve in curveList)
            {
                Point pointS, pointE;
                // Both end points are scaled to millimetres before any comparison, so the IsNear
                // tolerance is applied to millimetre values.
                pointS = CreatePoint(curve.GetEndPoint(0)) * 304.8;
                pointE = CreatePoint(curve.GetEndPoint(1)) * 304.8;

                bool isNearPoint;

                // A curve is reversed when its end point touches the polyline built so far. For
                // the first curve there is nothing built yet, so it is reversed if its end touches
                // either end of the loop's last curve; its start is then left free to meet the
                // second curve. With two or fewer curves both ends are shared, so this test is
                // skipped and the first curve keeps its own direction.
                if (pointArray.Count > 0)
                {
                    isNearPoint = pointArray[pointArray.Count - 1].IsNear(pointE);
                }
                else if (curveList.Count > 2)
                {
                    Point lastPointS = CreatePoint(curveList[curveList.Count - 1].GetEndPoint(0)) * 304.8;
                    Point lastPointE = CreatePoint(curveList[curveList.Count - 1].GetEndPoint(1)) * 304.8;

                    isNearPoint = lastPointE.IsNear(pointE) || lastPointS.IsNear(pointE);
                }
                else
                {
                    isNearPoint = false;
                }

                if (isNearPoint)
                {
                    // A reversed line contributes its two end points in swapped order.
                    if (curve.GetType() == typeof(Autodesk.Revit.DB.Line))
                    {
                        pointArray.Add(pointE);
                        pointArray.Add(pointS);

                        continue;
                    }

                    // Any other curve type is sampled at 17 normalized parameters. When reversed,
                    // they run from 1 down to 0 in steps of 1/16, so the samples follow the
                    // reversed direction.
                    for (int index = 16; index >= 0; index--)
                    {
                        Point point = CreatePoint(curve.Evaluate(index * (1.0 / 16.0), true) * 304.8);

                        pointArray.Add(point);
                    }

                    continue;
                }

                if (curve.GetType() == typeof(Autodesk.Revit.DB.Line))
                {
                    pointArray.Add(pointS);
                    pointArray.Add(pointE);

                    continue;
                }

                // Forward sampling takes normalized parameters 0, 1/16, …, 1, which always
                // includes both end points.
                for (int index = 0; index <= 16; index++)
                {
                    Point point = CreatePoint(curve.Evaluate(index * (1.0 / 16.0), true) * 304.8);

                    pointArray.Add(point);
                }
            }

            // Neighbouring curves each add their shared end point, so the array holds repeated
            // points until RemoveNearPoint runs once over the whole result.
            pointArray.RemoveNearPoint(true);

            return pointArray;
        }

        public static void CreateEdgeArrays(Autodesk.Revit.DB.Face face, List<PointArray> edgeLoops, List<PointArray> openingLoops)
        {
            // The normal is sampled at a single point, so the face is treated as planar. ToPlane
            // maps the loops into that plane for the 2D containment test, and FromPlane maps them
            // back afterwards.
            Point planeNormal = GetFaceNormal(face);
            Point planeVector = planeNormal.Vertical();
            Matrix planeMatrix = Matrix.ToPlane(planeNormal, planeVector);
            Matrix rPlaneMatrix = Matrix.FromPlane(planeNormal, planeVector);

            List<PointArray> arrayList = new List<PointArray>();

            foreach (Autodesk.Revit.DB.EdgeArray edgeArray in face.EdgeLoops)
            {
                PointArray pointArray;

                pointArray = CreatePointArray(edgeArray);

                // Loops that produce no points are dropped before classification.
                if (pointArray.Count > 0)
                {
                    pointArray *= planeMatrix;
                    arrayList.Add(pointArray);
                }
            }

            for (int index1 = 0; index1 < arrayList.Count; index1++)
            {
                for (int index2 = 0; index2 < arrayList.Count; index2++)
                {
                    if (index1 != index2)
                    {
                        bool isOpening = false;

                        foreach (Point point in arrayList[index1])
                        {
                            SpatialResult result = arrayList[index2].SpatialXY(point);

                            // One loop vertex strictly inside another loop, and not on its edge,
                            // is enough to call the whole loop an opening. Vertices on a shared
                            // boundary do not count.
                            if (result.HasFlag(SpatialResult.Inside) & !result.HasFlag(SpatialResult.OnEdge))
                            {
                                PointArray zPointArray;

                                zPointArray = arrayList[index1];
                                zPointArray *= rPlaneMatrix;

                                if (openingLoops != null)
                                {
                                    openingLoops.Add(zPointArray);
                                }

                                // The opening is removed, and index1 steps back so that the loop
                                // which slides into this slot gets tested next. For example, with
                                // [outer, hole], the hole at index 1 is found inside the outer
                                // loop and removed; index1 drops to 0 and then returns to 1, which
                                // ends the scan.
                                arrayList.RemoveAt(index1);

                                isOpening = true;
                                index1--;

                                break;
                            }
                        }

                        if (isOpening)
                        {
                            break;
                        }
                    }
                }
            }

            // Whatever loops were not classed as openings are mapped back to model space as outer
            // loops. Either output list may be null, and its results are then discarded.
            foreach (PointArray pointArray in arrayList)
            {
                PointArray zPointArray;

                zPointArray = pointArray;
                zPointArray *= rPlaneMatrix;

                if (edgeLoops != null)
                {
                    edgeLoops.Add(zPointArray);
                }
            }
        }

        public static void CreateEdge2DArrays(Autodesk.Revit.DB.Face face, Point basePoint, Point normal, Point vector, List<Point2DArray> edgeLoops, List<Point2DArray> openingLoops)
        {
            List<PointArray> pointArrayList = new List<PointArray>();
            List<PointArray> openingList = new List<PointArray>();

            // Loops come back from CreateEdgeArrays in model coordinates, in millimetres.
            CreateEdgeArrays(face, pointArrayList, openingList);

            Matrix matrix = Matrix.ToPlane(normal, vector);

            if (edgeLoops != null)
            {
                List<PointArray>.Enumerator enumerator = pointArrayList.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    PointArray pointArray = enumerator.Current;
                    Point2DArray point2DArray = new Point2DArray();
                    // Each loop is shifted so that basePoint becomes the origin, then rotated by
                    // ToPlane(normal, vector). The X and Y that result become the 2D coordinates,
                    // and Z is discarded.
                    Point point = -basePoint;
                    pointArray.Move(point);
                    pointArray *= matrix;
                    foreach (Point index in pointArray)
                    {
                        Point2D point2D = new Point2D(index.X, index.Y);
                        point2DArray.Add(point2D);
                    }
                    edgeLoops.Add(point2DArray);
                }
            }
            if (openingLoops != null)
            {
                foreach (PointArray openingArray in openingList)
                {
                    PointArray pointArray = openingArray;
                    Point2DArray point2DArray = new Point2DArray();
                    Point point = -basePoint;
                    pointArray.Move(point);
                    pointArray *= matrix;
                    foreach (Point value in pointArray)
                    {
                        Point2D point2D = new Point2D(value.X, value.Y);
                        point2DArray.Add(point2D);
                    }
                    openingLoops.Add(point2DArray);
                }
            }
        }

        public static List<Polyface> GetSweptPolyfaces(Autodesk.Revit.DB.Solid solid, Point normal, Point vector, Point center, bool checkAlignFaces, ref double startParameter, ref double endParameter)
        {
            List<Polyface> polyfaceList = new List<Polyface>();

            try
            {
                // The plane's second axis is normal × vector, made unit length. Together with
                // vector and center, it gives the sketch plane whose normal Revit uses as the
                // extrusion direction. center goes to Revit as is, with no unit conversion.
                Point xvector = Point.Cross(normal, vector);
                Point vvector = xvector.UnitVector();

                Autodesk.Revit.DB.XYZ plane_vector = new Autodesk.Revit.DB.XYZ(vector.X, vector.Y, vector.Z);
                Autodesk.Revit.DB.XYZ plane_xvector = new Autodesk.Revit.DB.XYZ(vvector.X, vvector.Y, vvector.Z);
                Autodesk.Revit.DB.XYZ plane_center = new Autodesk.Revit.DB.XYZ(center.X, center.Y, center.Z);

                Autodesk.Revit.DB.Plane plane = new Autodesk.Revit.DB.Plane(plane_vector, plane_xvector, plane_center);

                Autodesk.Revit.DB.ExtrusionAnalyzer extrusionAnalyzer = Autodesk.Revit.DB.ExtrusionAnalyzer.Create(solid, plane, plane.Normal);

                // If any face is reported as Unaligned, the solid is not a clean extrusion along
                // that direction, and the method returns null rather than an empty list.
                if (checkAlignFaces)
                {
                    bool isAlignFaces = true;

                    IDictionary<Autodesk.Revit.DB.Face, Autodesk.Revit.DB.ExtrusionAnalyzerFaceAlignment> alignments = extrusionAnalyzer.CalculateFaceAlignment();

                    foreach (Autodesk.Revit.DB.Face face in alignments.Keys)
                    {
                        if (alignments[face] == Autodesk.Revit.DB.ExtrusionAnalyzerFaceAlignment.Unaligned)
                        {
                            isAlignFaces = false;

                            break;
                        }
                    }

                    if (!isAlignFaces)
                    {
                        return default(List<Polyface>);
                    }
                }

                Autodesk.Revit.DB.Face face_ = extrusionAnalyzer.GetExtrusionBase();

                List<List<Autodesk.Revit.DB.Curve>> curveLists = new List<List<Autodesk.Revit.DB.Curve>>();

                // Each edge loop of the extrusion base becomes one Polyface, all sharing the given
                // normal, vector and center. Loops that yield no points are skipped.
                foreach (Autodesk.Revit.DB.EdgeArray edgeArray in face_.EdgeLoops)
                {
                    List<Autodesk.Revit.DB.Curve> curveList = new List<Autodesk.Revit.DB.Curve>();

                    foreach (Autodesk.Revit.DB.Edge edge in edgeArray)
                    {
                        curveList.Add(edge.AsCurve());
                    }

                    if (curveList.Count > 0)
                    {
                        PointArray pointArray;

                        pointArray = CreatePointArray(curveList);

                        if (pointArray.Count > 0)
                        {
                            Polyface polyface;

                            polyface = new Polyface();
                            polyface.Normal = normal;
                            polyface.Vector = vector;
                            polyface.Point = center;

                            polyface.SetPoints(pointArray);

                            polyfaceList.Add(polyface);
                        }
                    }
                }

                // The extrusion extent is scaled to millimetres. It is written only on success, so
                // after a null return the ref values still hold whatever the caller passed in.
                startParameter = extrusionAnalyzer.StartParameter * 304.8;
                endParameter = extrusionAnalyzer.EndParameter * 304.8;
            }
            catch (System.Exception)
            {
                // Any Revit exception, for example when the analyzer cannot treat the solid as an
                // extrusion, gives null.
                return default(List<Polyface>);
            }

            return polyfaceList;
        }

        /// <summary>
        /// Same as the full overload, but the extrusion start and end are thrown away.
        /// </summary>
        public static List<Polyface> GetSweptPolyfaces(Autodesk.Revit.DB.Solid solid, Point normal, Point vector, Point center, bool checkAlignFaces)
        {
            double start, end;

            start = 0;
            end = 0;

            return GetSweptPolyfaces(solid, normal, vector, center, checkAlignFaces, ref start, ref end);
        }

        public static Polyface GetSweptPolyface(Autodesk.Revit.DB.Solid solid, Point normal, Point vector, Point center, bool checkAlignFaces, ref double startParameter, ref double endParameter)
        {
            // Only the polyface from the first loop the analyzer reports is returned. Both a null
            // list and an empty list give null.
            List<Polyface> polyfaces = GetSweptPolyfaces(solid, normal, vector, center, checkAlignFaces, ref startParameter, ref endParameter);

            if (polyfaces != null)
            {
                if (polyfaces.Count > 0)
                {
                    return polyfaces[0];
                }
            }

            return null;
        }

        public static Polyface GetSweptPolyface(Autodesk.Revit.DB.Solid solid, Point normal, Point vector, Point center, bool checkAlignFaces)
        {
            double start = 0, end = 0;
            List<Polyface> polyfaces = GetSweptPolyfaces(solid, normal, vector, center, checkAlignFaces, ref start, ref end);

            if (polyfaces != null)
            {
                if (polyfaces.Count > 0)
                {
                    return polyfaces[0];
                }
            }

            return null;
        }

        public static Point GetFaceNormal(Autodesk.Revit.DB.Face face)
        {
            // The normal is evaluated at the middle of the face's UV bounds. It is a direction, so
            // it is not scaled.
            Autodesk.Revit.DB.BoundingBoxUV bounds = face.GetBoundingBox();
            Autodesk.Revit.DB.UV evalPoint = (bounds.Min + bounds.Max) * 0.5;

            return CreatePoint(face.ComputeNormal(evalPoint));
        }

        public static Point GetFaceCenter(Autodesk.Revit.DB.Face face)
        {
            // The middle of the UV bounds is not necessarily the face's centroid. The evaluated
            // point is scaled to millimetres.
            Autodesk.Revit.DB.BoundingBoxUV bounds = face.GetBoundingBox();
            Autodesk.Revit.DB.UV evalPoint = (bounds.Min + bounds.Max) * 0.5;

            return CreatePoint(face.Evaluate(evalPoint)) * 304.8;
        }

        public static double GetFaceMaxDot(Autodesk.Revit.DB.Face face, Point vector, ref Point maxPoint)
        {
            // Scans every vertex of every loop in millimetres and keeps the one with the largest
            // projection onto vector. The isMaximum flag lets the first vertex set the starting
            // value even when every dot is negative: dots −5 and −3 give −3. A face with no
            // vertices returns 0 and Point.Empty.
            maxPoint = Point.Empty;

            double maximum = 0;
            bool isMaximum = false;

            foreach (Autodesk.Revit.DB.EdgeArray edgeArray in face.EdgeLoops)
            {
                PointArray pointArray;

                pointArray = CreatePointArray(edgeArray);

                foreach (Point value in pointArray)
                {
                    double dot;

                    dot = Point.Dot(value, vector);

                    if (!isMaximum || dot > maximum)
                    {
                        maximum = dot;
                        maxPoint = value;
                        isMaximum = true;
                    }
                }
            }

            return maximum;
        }

        public static double GetFaceMaxDot(Autodesk.Revit.DB.Face face, Point vector)
        {
            Point maximum;

            maximum = new Point();

            return GetFaceMaxDot(face, vector, ref maximum);
        }

        public static double GetFaceMinDot(Autodesk.Revit.DB.Face face, Point vector, ref Point minPoint)
        {
            // Mirrors GetFaceMaxDot but keeps the smallest projection. For example, dots 4 and −2
            // give −2 along with the vertex that produced it.
            minPoint = Point.Empty;

            double minimum = 0;
            bool isMinimum = false;

            foreach (Autodesk.Revit.DB.EdgeArray edgeArray in face.EdgeLoops)
            {
                PointArray pointArray;

                pointArray = CreatePointArray(edgeArray);

                foreach (Point value in pointArray)
                {
                    double dot;

                    dot = Point.Dot(value, vector);

                    if (!isMinimum || dot < minimum)
                    {
                        minimum = dot;
                        minPoint = value;
                        isMinimum = true;
                    }
                }
            }

            return minimum;
        }

        public static double GetFaceMinDot(Autodesk.Revit.DB.Face face, Point vector)
        {
            Point minimum;

            minimum = new Point();

            return GetFaceMinDot(face, vector, ref minimum);
        }
    }
}
