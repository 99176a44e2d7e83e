using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;

using Point = DotCAD.Math.Point;
using Point2DArray = DotCAD.Math.Point2DArray;
using Point2DArrayArray = DotCAD.Math.Point2DArrayArray;
using PointArray = DotCAD.Math.PointArray;
using Polyface = DotCAD.Math.Polyface;

namespace SelveFen
{
    /// <summary>
    /// Revitの幾何とSyrarioLinkの幾何の変換
    /// Revit works in feet, the SyrarioLink file in millimetres. The methods taking a scale flag
    /// convert lengths (never directions): CreatePoint(xyz, true) gives millimetres from feet,
    /// CreateXYZ(point, true) and the curve methods' flag give feet from millimetres. The face and
    /// edge methods return millimetres.
    /// </summary>
    public static class GeometryUtils
    {
        #region 定数

        /// <summary>
        /// Revitが作成できる最短の曲線（フィート、約0.78mm）
        /// </summary>
        private const double ShortCurveTolerance = 0.00256026455729167;

        /// <summary>
        /// 同じ点とみなす距離（フィート）
        /// </summary>
        private const double PointTolerance = 1.0e-6;

        /// <summary>
        /// 平行・垂直とみなす内積の誤差
        /// </summary>
        private const double DotTolerance = 1.0e-6;

        #endregion

        #region 点とベクトル

        /// <summary>
        /// XYZから点を作成する（単位の変換なし）
        /// </summary>
        public static Point CreatePoint(XYZ xyz)
        {
            return new Point(xyz.X, xyz.Y, xyz.Z);
        }

        /// <summary>
        /// XYZから点を作成する
        /// </summary>
        /// <param name="xyz">Revitの点</param>
        /// <param name="toMillimeterScale">フィートからミリに変換するか</param>
        public static Point CreatePoint(XYZ xyz, bool toMillimeterScale)
        {
            Point point = CreatePoint(xyz);
            if (toMillimeterScale)
            {
                point = point * DesignContents.UnitInMillimeter;
            }
            return point;
        }

        /// <summary>
        /// 点からXYZを作成する（単位の変換なし）
        /// </summary>
        public static XYZ CreateXYZ(Point point)
        {
            return new XYZ(point.X, point.Y, point.Z);
        }

        /// <summary>
        /// 点からXYZを作成する
        /// </summary>
        /// <param name="point">点</param>
        /// <param name="toFeetScale">ミリからフィートに変換するか</param>
        public static XYZ CreateXYZ(Point point, bool toFeetScale)
        {
            if (toFeetScale)
            {
                point = point * Constants.MmToFeet;
            }
            return CreateXYZ(point);
        }

        /// <summary>
        /// ベクトルから単位ベクトルのXYZを作成する
        /// </summary>
        public static XYZ CreateVectorXYZ(Point vector)
        {
            return CreateXYZ(vector.UnitVector());
        }

        /// <summary>
        /// 平面を作成する
        /// </summary>
        /// <param name="normal">法線</param>
        /// <param name="origin">原点</param>
        /// <param name="toFeetScale">原点をミリからフィートに変換するか</param>
        public static Plane CreatePlane(Point normal, Point origin, bool toFeetScale)
        {
            return Plane.CreateByNormalAndOrigin(CreateVectorXYZ(normal), CreateXYZ(origin, toFeetScale));
        }

        /// <summary>
        /// 色を整数にする
        /// The colour as 0xAARRGGBB with an opaque alpha, so that black is not 0 (0 means no colour).
        /// </summary>
        public static uint GetColor(Color color)
        {
            return 0xFF000000u | ((uint)color.Red << 16) | ((uint)color.Green << 8) | (uint)color.Blue;
        }

        #endregion

        #region 曲線

        /// <summary>
        /// 線分を作成する
        /// </summary>
        /// <returns>Revitの線分。Revitが作れないほど短いときはnull</returns>
        public static Curve CreateCurve(DotCAD.Math.Line line, bool toFeetScale)
        {
            XYZ s = CreateXYZ(line.S, toFeetScale);
            XYZ e = CreateXYZ(line.E, toFeetScale);
            if (s.DistanceTo(e) < ShortCurveTolerance)
            {
                return null;
            }
            return Line.CreateBound(s, e);
        }

        /// <summary>
        /// 円弧を作成する
        /// The angles are degrees from arc.Vector toward Normal x Vector; a negative sweep runs the
        /// other way, so the same arc is made from its end angle.
        /// </summary>
        public static Curve CreateCurve(DotCAD.Math.Arc arc, bool toFeetScale)
        {
            double radius = toFeetScale ? arc.Radius * Constants.MmToFeet : arc.Radius;
            if (radius < ShortCurveTolerance)
            {
                return null;
            }
            double start = arc.StartAngle;
            double sweep = arc.SweepAngle;
            if (sweep < 0)
            {
                start += sweep;
                sweep = -sweep;
            }
            return Arc.Create(CreateXYZ(arc.Center, toFeetScale), radius,
                DotCAD.Math.Angle.ToRadian(start), DotCAD.Math.Angle.ToRadian(start + sweep),
                CreateVectorXYZ(arc.Vector), CreateXYZ(arc.YVector));
        }

        /// <summary>
        /// 楕円弧を作成する
        /// </summary>
        public static Curve CreateCurve(DotCAD.Math.EllipseArc ellipseArc, bool toFeetScale)
        {
            double scale = toFeetScale ? Constants.MmToFeet : 1.0;
            double start = ellipseArc.StartAngle;
            double sweep = ellipseArc.SweepAngle;
            if (sweep < 0)
            {
                start += sweep;
                sweep = -sweep;
            }
            XYZ xAxis = CreateVectorXYZ(ellipseArc.Vector);
            XYZ yAxis = CreateVectorXYZ(DotCAD.Math.Point.Cross(ellipseArc.Normal, ellipseArc.Vector));
            return Ellipse.CreateCurve(CreateXYZ(ellipseArc.Center, toFeetScale), ellipseArc.XRadius * scale, ellipseArc.YRadius * scale,
                xAxis, yAxis, DotCAD.Math.Angle.ToRadian(start), DotCAD.Math.Angle.ToRadian(start + sweep));
        }

        /// <summary>
        /// 楕円の曲線配列を作成する（閉じた曲線は二つの半楕円にする）
        /// </summary>
        public static CurveArray CreateCurveArray(DotCAD.Math.Ellipse ellipse, bool toFeetScale)
        {
            double scale = toFeetScale ? Constants.MmToFeet : 1.0;
            XYZ center = CreateXYZ(ellipse.Center, toFeetScale);
            XYZ xAxis = CreateVectorXYZ(ellipse.Vector);
            XYZ yAxis = CreateVectorXYZ(DotCAD.Math.Point.Cross(ellipse.Normal, ellipse.Vector));
            CurveArray curveArray = new CurveArray();
            curveArray.Append(Ellipse.CreateCurve(center, ellipse.XRadius * scale, ellipse.YRadius * scale, xAxis, yAxis, 0, Math.PI));
            curveArray.Append(Ellipse.CreateCurve(center, ellipse.XRadius * scale, ellipse.YRadius * scale, xAxis, yAxis, Math.PI, Math.PI * 2));
            return curveArray;
        }

        /// <summary>
        /// 円の曲線配列を作成する（二つの半円）
        /// </summary>
        public static CurveArray CreateCurveArray(DotCAD.Math.Circle circle, bool toFeetScale)
        {
            double radius = toFeetScale ? circle.Radius * Constants.MmToFeet : circle.Radius;
            XYZ center = CreateXYZ(circle.Center, toFeetScale);
            XYZ xAxis = CreateVectorXYZ(circle.Vector);
            XYZ yAxis = CreateVectorXYZ(DotCAD.Math.Point.Cross(circle.Normal, circle.Vector));
            CurveArray curveArray = new CurveArray();
            curveArray.Append(Arc.Create(center, radius, 0, Math.PI, xAxis, yAxis));
            curveArray.Append(Arc.Create(center, radius, Math.PI, Math.PI * 2, xAxis, yAxis));
            return curveArray;
        }

        /// <summary>
        /// 矩形の曲線配列を作成する
        /// </summary>
        public static CurveArray CreateCurveArray(DotCAD.Math.Rectangle rectangle, bool toFeetScale)
        {
            return CreateCurveArray(rectangle.GetEdgePointArray(), toFeetScale);
        }

        /// <summary>
        /// H形の曲線配列を作成する
        /// </summary>
        public static CurveArray CreateCurveArray(DotCAD.Math.ShapeOfHType shapeOfHType, bool toFeetScale)
        {
            return CreateCurveArray(shapeOfHType.Edges, toFeetScale);
        }

        /// <summary>
        /// 多角形の曲線配列を作成する
        /// The points are the corners of a closed polygon; sides too short for Revit are left out.
        /// </summary>
        public static CurveArray CreateCurveArray(PointArray points, bool toFeetScale)
        {
            CurveArray curveArray = new CurveArray();
            for (int i = 0; i < points.Count; i++)
            {
                Curve curve = CreateCurve(new DotCAD.Math.Line(points[i], points[(i + 1) % points.Count]), toFeetScale);
                if (curve != null)
                {
                    curveArray.Append(curve);
                }
            }
            return curveArray;
        }

        /// <summary>
        /// NURBS曲線を作成する
        /// </summary>
        /// <param name="points">制御点</param>
        /// <param name="weights">重み</param>
        /// <param name="toFeetScale">ミリからフィートに変換するか</param>
        public static Curve CreateNurbSpline(PointArray points, List<double> weights, bool toFeetScale)
        {
            List<XYZ> controlPoints = new List<XYZ>();
            foreach (Point point in points)
            {
                controlPoints.Add(CreateXYZ(point, toFeetScale));
            }
            return NurbSpline.CreateCurve(controlPoints, weights);
        }

        #endregion

        #region 面

        /// <summary>
        /// 面の法線（単位ベクトル）
        /// A curved face gives its normal at the middle of its parameter range.
        /// </summary>
        public static Point GetFaceNormal(Face face)
        {
            PlanarFace planarFace = face as PlanarFace;
            if (planarFace != null)
            {
                return CreatePoint(planarFace.FaceNormal).UnitVector();
            }
            BoundingBoxUV box = face.GetBoundingBox();
            UV middle = new UV((box.Min.U + box.Max.U) * 0.5, (box.Min.V + box.Max.V) * 0.5);
            return CreatePoint(face.ComputeNormal(middle)).UnitVector();
        }

        /// <summary>
        /// 面の中心（ミリ）
        /// The area-weighted centre of the face's triangles.
        /// </summary>
        public static Point GetFaceCenter(Face face)
        {
            Mesh mesh = face.Triangulate();
            Point sum = Point.Empty;
            double area = 0;
            for (int i = 0; i < mesh.NumTriangles; i++)
            {
                MeshTriangle triangle = mesh.get_Triangle(i);
                Point p0 = CreatePoint(triangle.get_Vertex(0));
                Point p1 = CreatePoint(triangle.get_Vertex(1));
                Point p2 = CreatePoint(triangle.get_Vertex(2));
                double a = Point.Cross(p1 - p0, p2 - p0).Length() * 0.5;
                sum = sum + (p0 + p1 + p2) * (a / 3.0);
                area += a;
            }
            if (area <= 0)
            {
                // A face without area: the mean of its vertices.
                IList<XYZ> vertices = mesh.Vertices;
                foreach (XYZ vertex in vertices)
                {
                    sum = sum + CreatePoint(vertex);
                }
                return vertices.Count == 0 ? Point.Empty : sum * (DesignContents.UnitInMillimeter / vertices.Count);
            }
            return sum * (DesignContents.UnitInMillimeter / area);
        }

        /// <summary>
        /// 面の頂点とベクトルの内積の最小値（ミリ）
        /// </summary>
        public static double GetFaceMinDot(Face face, Point vector)
        {
            Point point;
            return GetFaceMinDot(face, vector, out point);
        }

        /// <summary>
        /// 面の頂点とベクトルの内積の最小値（ミリ）
        /// </summary>
        /// <param name="face">面</param>
        /// <param name="vector">ベクトル</param>
        /// <param name="point">最小となる頂点（ミリ）</param>
        public static double GetFaceMinDot(Face face, Point vector, out Point point)
        {
            return GetFaceExtremeDot(face, vector, -1.0, out point);
        }

        /// <summary>
        /// 面の頂点とベクトルの内積の最大値（ミリ）
        /// </summary>
        public static double GetFaceMaxDot(Face face, Point vector)
        {
            Point point;
            return GetFaceMaxDot(face, vector, out point);
        }

        /// <summary>
        /// 面の頂点とベクトルの内積の最大値（ミリ）
        /// </summary>
        /// <param name="face">面</param>
        /// <param name="vector">ベクトル</param>
        /// <param name="point">最大となる頂点（ミリ）</param>
        public static double GetFaceMaxDot(Face face, Point vector, out Point point)
        {
            return GetFaceExtremeDot(face, vector, 1.0, out point);
        }

        /// <summary>
        /// 面の頂点の内積の最大値（sign = 1）または最小値（sign = -1）
        /// </summary>
        private static double GetFaceExtremeDot(Face face, Point vector, double sign, out Point point)
        {
            point = Point.Empty;
            double result = 0;
            bool found = false;
            foreach (XYZ vertex in face.Triangulate().Vertices)
            {
                Point p = CreatePoint(vertex, true);
                double dot = Point.Dot(p, vector);
                if (!found || dot * sign > result * sign)
                {
                    result = dot;
                    point = p;
                    found = true;
                }
            }
            return result;
        }

        #endregion

        #region 稜線

        /// <summary>
        /// 稜線ループの点列（ミリ）
        /// The edges' tessellated points chained in loop order (an edge running against the loop
        /// is reversed); the closing point is not repeated.
        /// </summary>
        public static PointArray CreatePointArray(EdgeArray edgeArray)
        {
            return CreatePointArray(edgeArray, null);
        }

        /// <summary>
        /// 稜線ループの点列（ミリ、変換付き）
        /// </summary>
        private static PointArray CreatePointArray(EdgeArray edgeArray, Transform transform)
        {
            List<IList<XYZ>> polylines = new List<IList<XYZ>>();
            foreach (Edge edge in edgeArray)
            {
                polylines.Add(edge.Tessellate());
            }

            List<XYZ> chain = new List<XYZ>();
            for (int i = 0; i < polylines.Count; i++)
            {
                List<XYZ> polyline = new List<XYZ>(polylines[i]);
                if (polyline.Count == 0)
                {
                    continue;
                }
                if (chain.Count == 0)
                {
                    // The first edge runs toward the second one.
                    if (i + 1 < polylines.Count && polylines[i + 1].Count > 0)
                    {
                        IList<XYZ> next = polylines[i + 1];
                        XYZ last = polyline[polyline.Count - 1];
                        if (!last.IsAlmostEqualTo(next[0], PointTolerance) && !last.IsAlmostEqualTo(next[next.Count - 1], PointTolerance))
                        {
                            polyline.Reverse();
                        }
                    }
                    chain.AddRange(polyline);
                    continue;
                }
                XYZ end = chain[chain.Count - 1];
                if (!polyline[0].IsAlmostEqualTo(end, PointTolerance) && polyline[polyline.Count - 1].IsAlmostEqualTo(end, PointTolerance))
                {
                    polyline.Reverse();
                }
                int first = polyline[0].IsAlmostEqualTo(end, PointTolerance) ? 1 : 0;
                for (int j = first; j < polyline.Count; j++)
                {
                    chain.Add(polyline[j]);
                }
            }
            if (chain.Count > 1 && chain[0].IsAlmostEqualTo(chain[chain.Count - 1], PointTolerance))
            {
                chain.RemoveAt(chain.Count - 1);
            }

            PointArray points = new PointArray();
            foreach (XYZ xyz in chain)
            {
                points.Add(CreatePoint(transform != null ? transform.OfPoint(xyz) : xyz, true));
            }
            return points;
        }

        /// <summary>
        /// 面の稜線ループごとの点列（ミリ）
        /// </summary>
        /// <param name="face">面</param>
        /// <param name="pointArrays">点列を追加するリスト</param>
        /// <param name="transform">点の変換（nullなら変換しない）</param>
        public static void CreateEdgeArrays(Face face, List<PointArray> pointArrays, Transform transform)
        {
            foreach (EdgeArray edgeArray in face.EdgeLoops)
            {
                PointArray points = CreatePointArray(edgeArray, transform);
                if (points.Count > 0)
                {
                    pointArrays.Add(points);
                }
            }
        }

        /// <summary>
        /// 面の稜線ループを平面座標の点列にする
        /// Each loop is projected into the frame at center with X = vector and Y = normal x vector
        /// (millimetres). The loop enclosing the largest area is the outline (counter-clockwise),
        /// the others are holes (clockwise).
        /// </summary>
        public static void CreateEdge2DArrays(Face face, Point center, Point normal, Point vector, Point2DArrayArray outers, Point2DArrayArray inners)
        {
            List<Point2DArray> loops = new List<Point2DArray>();
            List<double> areas = new List<double>();
            int outerIndex = -1;
            foreach (EdgeArray edgeArray in face.EdgeLoops)
            {
                PointArray points = CreatePointArray(edgeArray);
                if (points.Count < 3)
                {
                    continue;
                }
                Point2DArray loop = Polyface.CreateOpeningPoints(points, center, normal, vector);
                double area = Math.Abs(GetArea(loop));
                loops.Add(loop);
                areas.Add(area);
                if (outerIndex < 0 || area > areas[outerIndex])
                {
                    outerIndex = loops.Count - 1;
                }
            }
            for (int i = 0; i < loops.Count; i++)
            {
                Point2DArray loop = loops[i];
                if (i == outerIndex)
                {
                    if (loop.IsClockwise())
                    {
                        loop.Reverse();
                    }
                    outers.Add(loop);
                }
                else
                {
                    if (!loop.IsClockwise())
                    {
                        loop.Reverse();
                    }
                    inners.Add(loop);
                }
            }
        }

        /// <summary>
        /// 平面座標の点列の符号付き面積
        /// </summary>
        private static double GetArea(Point2DArray points)
        {
            double area = 0;
            for (int i = 0; i < points.Count; i++)
            {
                DotCAD.Math.Point2D a = points[i];
                DotCAD.Math.Point2D b = points[(i + 1) % points.Count];
                area += a.X * b.Y - b.X * a.Y;
            }
            return area * 0.5;
        }

        /// <summary>
        /// 押し出し形状の断面を取得する
        /// Finds the solid's largest planar face square to normal and returns its single edge loop
        /// as a polyface at basePoint with the given normal and vector (millimetres). Returns null
        /// when there is no such face or the face has holes; with isStrict, also when some planar
        /// face is neither square to normal nor parallel to it (the solid is no straight sweep).
        /// </summary>
        /// <param name="solid">ソリッド</param>
        /// <param name="normal">押し出し方向</param>
        /// <param name="vector">断面のX方向</param>
        /// <param name="basePoint">断面の基点（ミリ）</param>
        /// <param name="isStrict">押し出し形状であることを確認するか</param>
        public static Polyface GetSweptPolyface(Solid solid, Point normal, Point vector, Point basePoint, bool isStrict)
        {
            Point sweep = normal.UnitVector();
            PlanarFace profileFace = null;
            foreach (Face face in solid.Faces)
            {
                PlanarFace planarFace = face as PlanarFace;
                if (planarFace == null)
                {
                    continue;
                }
                double dot = Math.Abs(Point.Dot(CreatePoint(planarFace.FaceNormal).UnitVector(), sweep));
                if (Math.Abs(dot - 1.0) < DotTolerance)
                {
                    if (profileFace == null || planarFace.Area > profileFace.Area)
                    {
                        profileFace = planarFace;
                    }
                }
                else if (isStrict && dot > DotTolerance)
                {
                    return null;
                }
            }
            if (profileFace == null || profileFace.EdgeLoops.Size != 1)
            {
                return null;
            }
            PointArray points = CreatePointArray(profileFace.EdgeLoops.get_Item(0));
            if (points.Count < 3)
            {
                return null;
            }
            Polyface polyface = new Polyface();
            polyface.Point = basePoint;
            polyface.Normal = sweep;
            polyface.Vector = vector.UnitVector();
            polyface.SetPoints(points);
            return polyface;
        }

        #endregion

        #region 有効判定

        /// <summary>
        /// 出力できるソリッドか（面を持つか）
        /// </summary>
        public static bool IsEnabledSolid(Solid solid)
        {
            // A solid with null or empty Faces has nothing to triangulate.
            if (solid.Faces == null || solid.Faces.Size == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 出力できるメッシュか（三角形を持つか）
        /// </summary>
        public static bool IsEnabledMesh(Mesh mesh)
        {
            return mesh.NumTriangles != 0;
        }

        #endregion
    }
}
