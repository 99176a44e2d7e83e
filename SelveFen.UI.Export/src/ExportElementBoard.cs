/*
 * Computes the outlines of a board's openings on a chosen surface plane and stores them, with the
 * board's type id, on the exported board. GetOpenings is the entry point. It first rejects
 * non-wall solids whose faces are neither the two main faces nor vertical, and walls whose sweeps
 * lie inside the board thickness. It then collects opening outlines solid by solid, merges
 * overlapping ones and maps each back to model space. Each opening is keyed by the id of a wall
 * insert whose bounding-box center falls inside it. The helpers pass data through parallel
 * per-face lists, where index 0 is the face along the surface normal and index 1 the opposite
 * face.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using DotCAD.Math;
using Point = DotCAD.Math.Point;
using Line = DotCAD.Math.Line;

namespace SelveFen.UI.Export
{
    /// <summary>
    /// Holds two tolerances. openingMatchingRatio is the share of the union area that two openings
    /// on opposite faces must each exceed to count as the same opening. ignoreWHRatio serves both
    /// as the offset distance applied to outlines and as the width-to-height ratio below which a
    /// wall outline piece counts as thin.
    /// </summary>
    public abstract class ExportElementBoard : ExportElement
    {
        //開口領域が投影サーフェス領域の規定以下であれば、その開口をなかったことにする割合

        /*1のとき
         *壺折れ部分（H.4000未満）に開口（この例では直径110の穴だが、150mmの角穴でも出る）を開けると、
         *壁部分の方にも形状がわずかにはみ出て、開口とみなされる。
         *（部分を拡大し点挿入でチェック）
         */
        const double openingMatchingRatio = 0.9;

        //開口を、ボード形状にめり込ませる為のマージン。
        //大きな開口でもボードからはみ出ない
        const double ignoreWHRatio = 0.1;

        public ExportElementBoard()
        {
        }

        /// <summary>
        /// Typed view of revitElement; the as-cast yields null when revitElement is not a
        /// RevitBoard, so SetOpenings and SetBoardTypeId need a board element in place first.
        /// </summary>
        protected SelveFen.Elements.RevitBoard revitBoard
        {
            get
            {
                return revitElement as SelveFen.Elements.RevitBoard;
            }
        }

        /// <summary>
        /// サーフェス面の法線を求める
        /// </summary>
        public virtual Point GetSurfaceNormal(Element sourceElement)
        {
            // Default normal used when a derived class does not override this method.
            return Point.ZVector;
        }

        /// <summary>
        /// サーフェス面の方向を求める
        /// </summary>
        public virtual Point GetSurfaceVector(Element sourceElement)
        {
            // Default in-plane direction used when a derived class does not override this method.
            return Point.XVector;
        }

        /// <summary>
        /// Lists the elements inserted into a wall, with all four FindInserts include flags set
        /// (openings, shadows, embedded walls, shared embedded inserts). Any non-wall element
        /// yields an empty list, and ids that no longer resolve to an element are skipped.
        /// </summary>
        static List<Element> GetOpenings_GetWallInsertElementList(Autodesk.Revit.DB.Element sourceElement)
        {
            List<Element> insertElements = new();
            //Wall対象
            if (sourceElement is Autodesk.Revit.DB.Wall wall)
            {
                IList<ElementId> ids = (sourceElement as Autodesk.Revit.DB.HostObject).FindInserts(true, true, true, true);
                foreach (ElementId id in ids)
                {

                    Element e = sourceElement.Document.GetElement(id);
                    if (e == null)
                        continue;
                    insertElements.Add(e);
                }
            }
            return insertElements;
        }

        /// <summary>
        /// For non-walls, returns false after logging a warning when a solid has a face whose
        /// normal matches neither its largest face along the surface normal nor the opposite face
        /// and is not vertical. Walls, and solids without a face along the normal, pass.
        /// </summary>
        static bool GetOpenings_IsNotDisabledLevelBoard(Autodesk.Revit.DB.Element sourceElement, Point surfaceNormal, List<Solid> solidList)
        {
            if (!(sourceElement is Wall))
            {
                //水平Solid面の存在チェック
                foreach (Solid solid in solidList)
                {
                    Face face = ExportDocumentStructure.GetLargestFace(surfaceNormal, solid);
                    if (face != null)
                    {
                        Face upFace = ExportDocumentStructure.GetLargestFace(-surfaceNormal, solid);
                        Point faceNormal = GeometryUtils.GetFaceNormal(face);
                        // Without an opposite face, the reversed normal of the found face is used
                        // for the comparison.
                        Point upFaceNormal = -faceNormal;
                        if (upFace != null)
                        {
                            upFaceNormal = GeometryUtils.GetFaceNormal(upFace);
                        }
                        foreach (Face f in solid.Faces)
                        {
                            Point fn = GeometryUtils.GetFaceNormal(f);
                            // Example: a vertical side face gives d = 0 and is accepted, while a
                            // face tilted 45 degrees gives d of about 0.707 and rejects the board.
                            double d = Point.Dot(fn, Point.ZVector);
                            if (!fn.IsNear(faceNormal)
                                && !fn.IsNear(upFaceNormal)
                                && !Calc.IsNearZero(d))
                            {
                                Debugger.AddError(Properties.LanguageText.ResourceManager.GetString("RevitElements.WarningMessage01"), sourceElement);
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// For a wall of nonzero thickness, returns false when any edge-loop vertex of any wall
        /// sweep lies closer to the surface plane than half the thickness minus ignoreWHRatio,
        /// measured along the normal from surfaceCenter. Unlike the other checks it logs no
        /// warning. Example: thickness 12.5 gives thicknessD 6.15, so a sweep vertex 3 units from
        /// the plane fails the wall.
        /// </summary>
        static bool GetOpenings_IsNotFoldWall(Autodesk.Revit.DB.Element sourceElement, Point surfaceCenter, Point surfaceNormal, double thicknessOfBoard)
        {
            if (sourceElement is Wall && thicknessOfBoard != 0)
            {
                Options opt = sourceElement.Document.Application.Create.NewGeometryOptions();
                opt.DetailLevel = ViewDetailLevel.Fine;
                double thicknessD = thicknessOfBoard * 0.5 - ignoreWHRatio;
                //ボードのサーフェスを貼る方向と同じ下地を探す
                List<ElementId> idlist = ExportDocumentContents.GetWallSweepElements(sourceElement);
                if (idlist != null && idlist.Count > 0)
                {
                    foreach (ElementId id in idlist)
                    {
                        Element e = sourceElement.Document.GetElement(id);
                        if (!(e is WallSweep sweep))
                            continue;

                        bool hit = false;
                        GeometryElement g = e.get_Geometry(opt);
                        // Sweeps with no geometry or no solids contribute nothing to the test.
                        if (g != null)
                        {
                            List<Solid> solidList = new();
                            List<Autodesk.Revit.DB.Mesh> meshList = new();
                            GetSolidAndMeshList(sweep, g, solidList, meshList);
                            hit = solidList.Count > 0;
                            if (hit)
                            {
                                foreach (Solid solid in solidList)
                                {
                                    foreach (Face face in solid.Faces)
                                    {
                                        //面の存在範囲を正規化
                                        foreach (EdgeArray edgeArray in face.EdgeLoops)
                                        {
                                            PointArray r = GeometryUtils.CreatePointArray(edgeArray);
                                            foreach (Point p in r)
                                            {
                                                double d = System.Math.Abs(Point.Dot(p - surfaceCenter, surfaceNormal));
                                                if (d < thicknessD)
                                                {
                                                    //下地が帯チェック
                                                    return false;
                                                }

                                            }
                                        }
                                    }
                                }
                            }
                        }
                        //下地が見つからないときは、その下地の存在は無視する
                        if (!hit)
                            continue;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Works in the surface's 2D frame for one solid. It gathers the outline and holes of its
        /// largest face along the normal, and of the opposite face if there is one, derives
        /// openings from them, and appends each final opening, mapped to model coordinates, to
        /// resultOpeningList. Returns true with nothing added when there is no face along the
        /// normal or no opening. Returns false when the two faces' outlines differ, an opening has
        /// no partner, or a final outline crosses itself.
        /// </summary>
        static bool GetOpenings_AddOpeningPointsList(Element sourceElement, Point surfaceCenter, Point surfaceNormal, Point surfaceVector, Solid solid, double thicknessOfBoard, List<PointArray> resultOpeningList)
        {
            Face surfaceFace = ExportDocumentStructure.GetLargestFace(surfaceNormal, solid);
            if (surfaceFace == null)
                return true;
            Face upFace = ExportDocumentStructure.GetLargestFace(-surfaceNormal, solid);
            // Index 0 of both parallel lists describes surfaceFace and index 1 upFace; every later
            // step relies on this order.
            int countRealFace = upFace != null ? 2 : 1;
            List<Tuple<Point2DArrayArray, Point2DArrayArray>> edgeLoopInfoList = new();
            List<Tuple<List<Tuple<Point2DArray, bool>>, Rectangle>> openingInfosList = new();
            GetOpenings_AddOpeningPointsList_AddSurfaceInfo(surfaceFace, surfaceCenter, surfaceNormal, surfaceVector, edgeLoopInfoList, openingInfosList);
            if (countRealFace == 2)
            {
                GetOpenings_AddOpeningPointsList_AddSurfaceInfo(upFace, surfaceCenter, surfaceNormal, surfaceVector, edgeLoopInfoList, openingInfosList);
            }

            //壁表面は、入力穴だけでなく、必ずボード面サイズに穴が開く様に
            if (sourceElement is Wall)
            {
                // For walls, the face's bounding rectangle minus its offset outer loops leaves the
                // areas where the face outline falls short of the rectangle. Each leftover piece
                // becomes an opening flagged true as a wall outline opening. Faces with no outer
                // loops are skipped, since their rectangle was never filled.
                for (int i = 0; i < countRealFace; i++)
                {
                    Tuple<Point2DArrayArray, Point2DArrayArray> tempEdgeLoopInfo = edgeLoopInfoList[i];
                    Tuple<List<Tuple<Point2DArray, bool>>, Rectangle> tempOpeningInfos = openingInfosList[i];
                    Point2DArrayArray outers = tempEdgeLoopInfo.Item1; //壺折れ辺

                    if (outers.Count == 0)
                        continue;

                    Polyface surfacePoints = new();
                    Rectangle rect = tempOpeningInfos.Item2;
                    surfacePoints.Point = surfaceCenter;
                    surfacePoints.Normal = surfaceNormal;
                    surfacePoints.Vector = surfaceVector;
                    surfacePoints.Vertexs.Add(new Point2D(rect.get_Edge(0)));
                    surfacePoints.Vertexs.Add(new Point2D(rect.get_Edge(1)));
                    surfacePoints.Vertexs.Add(new Point2D(rect.get_Edge(2)));
                    surfacePoints.Vertexs.Add(new Point2D(rect.get_Edge(3)));
                    // Vertex order is normalized to counterclockwise before cutting, as
                    // CombineOpenings also does.
                    if (surfacePoints.Vertexs.IsClockwise())
                        surfacePoints.Vertexs.Reverse();
                    //内側方向に開口を開ける
                    for (int j = 0; j < outers.Count; j++)
                    {
                        // Each outer loop is replaced in place by its offset copy, so
                        // edgeLoopInfoList now holds the offset loops, and the later outline
                        // comparison between faces sees them.
                        outers[j] = outers[j].Expend(ignoreWHRatio);
                    }
                    List<Polyface> openedWallFaceList = surfacePoints.Opening(outers, null);
                    foreach (Polyface openedWallFace in openedWallFaceList)
                    {
                        tempOpeningInfos.Item1.Add(new Tuple<Point2DArray, bool>(openedWallFace.Vertexs, true));
                    }
                }
            }

            //溶接部・接合部が切り欠けている表面に切り欠けの穴を開ける
            for (int ii = 0; ii < countRealFace; ii++)
            {
                Tuple<Point2DArrayArray, Point2DArrayArray> tempEdgeLoopInfo = edgeLoopInfoList[ii];
                Tuple<List<Tuple<Point2DArray, bool>>, Rectangle> tempOpeningInfos = openingInfosList[ii];
                Point2DArrayArray inners = tempEdgeLoopInfo.Item2;
                foreach (Point2DArray p in inners)
                {
                    // Inner loops of each face become openings flagged false, offset by the
                    // negative margin, that is, in the opposite direction from the outer loops.
                    tempOpeningInfos.Item1.Add(new Tuple<Point2DArray, bool>(p.Expend(-ignoreWHRatio), false));
                }
            }

            if (countRealFace == 2)
            {
                if (!ExportSettings.DebugDisableOpeningCheckToBoard)
                {
                    // Every vertex of either face's outer loops must lie on an edge of the other
                    // face's outer loops; otherwise the faces differ in outline and the solid is
                    // rejected without a warning.
                    Point2DArrayArray surfaceOuters = edgeLoopInfoList[0].Item1;
                    Point2DArrayArray oppositeOuters = edgeLoopInfoList[1].Item1;
                    if (GetOpenings_ContainsNotOnLinePoint(surfaceOuters, oppositeOuters))
                        return false;
                    if (GetOpenings_ContainsNotOnLinePoint(oppositeOuters, surfaceOuters))
                        return false;
                }


                int countOpenings1 = openingInfosList[0].Item1.Count;
                int countOpenings2 = openingInfosList[1].Item1.Count;
                // Neither face has an opening, so there is nothing to cut.
                if (countOpenings1 == 0 && countOpenings2 == 0)
                    return true;
                if (!ExportSettings.DebugDisableOpeningCheckToBoard)
                {
                    // Every opening must pair with one on the opposite face, apart from thin
                    // outline pieces that CheckSurfaces may drop; it nulls those dropped entries
                    // in openingInfosList, and CombineOpenings skips them.
                    if (!GetOpenings_AddOpeningPointsList_CheckSurfaces(openingInfosList, !ExportSettings.DebugNotIgnoreThinOpening))
                        return false;
                }
            }
            else
            {
                // With a single face, its openings go straight to combining, without pairing.
                if (openingInfosList[0].Item1.Count == 0)
                    return true;
            }

            //複数の穴を最終的に計算して、重なり部分のある複数の穴を纏める
            List<Polyface> openings = GetOpenings_AddOpeningPointsList_CombineOpenings(openingInfosList);

            if (openings == null)
                return true;
            // The plane matrix turns the 2D outlines, taken as lying at z = 0, into the surface's
            // orientation, and Move then places them at surfaceCenter.
            Matrix m = Matrix.FromPlane(surfaceNormal, surfaceVector);
            foreach (Polyface opening in openings)
            {
                //開口が、サーフェス面からはみ出しているのかテストして、はみ出している場合は分割する
                Point2DArray r = opening.Vertexs.Expend(ignoreWHRatio);
                r.RemoveOnLinePoint(true, 1.523086712301197e-06, ignoreWHRatio);
                PointArray losv = new();
                foreach (Point2D q in r)
                {
                    losv.Add(new Point(q.X, q.Y, 0));
                }
                // An outline that crosses itself after offsetting rejects the whole board with a
                // warning instead of being exported.
                if (losv.IsCrossAreaXY())
                {
                    Debugger.AddError(Properties.LanguageText.ResourceManager.GetString("RevitElements.WarningMessage02"), sourceElement);
                    return false;
                }
                losv.Rotate(m);
                losv.Move(surfaceCenter);
                resultOpeningList.Add(losv);
            }
            return true;
        }
        /// <summary>
        /// Returns true as soon as some vertex of edgeLoops1 is not at near-zero Line.DistanceXY
        /// distance from any edge of edgeLoops2, including the closing edge from the last vertex to
        /// the first. Returns false when every vertex lies on some edge, which includes the case
        /// where edgeLoops1 is empty.
        /// </summary>
        static bool GetOpenings_ContainsNotOnLinePoint(Point2DArrayArray edgeLoops1, Point2DArrayArray edgeLoops2)
        {
            foreach (Point2DArray d1 in edgeLoops1)
            {
                foreach (Point2D p in d1)
                {
                    bool onEdge = false;
                    foreach (Point2DArray d2 in edgeLoops2)
                    {
                        for (int j = 0; j < d2.Count; j++)
                        {
                            int k = j + 1;
                            if (k == d2.Count)
                                k = 0;
                            Point2D a = d2[j];
                            Point2D b = d2[k];
                            Point a3 = new(a.X, a.Y, 0);
                            Point b3 = new(b.X, b.Y, 0);
                            Point p3 = new(p.X, p.Y, 0);
                            if (Calc.IsNearZero(Line.DistanceXY(a3, b3, p3)))
                            {
                                onEdge = true;
                                break;
                            }
                        }
                        if (onEdge)
                        {
                            break;
                        }

                    }
                    if (!onEdge)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Projects the face's edge loops into the surface's 2D frame as outer and inner loops. It
        /// appends them to edgeLoopInfoList, and an empty opening list plus the bounding rectangle
        /// of all outer loops to openingInfosList, one entry each per call, so the indices of the
        /// two lists stay aligned. Example: outer loops spanning x -500..500 and y 0..2400 give
        /// center (0, 1200), width 1000 and height 2400. With no outer loops the rectangle stays as
        /// constructed.
        /// </summary>
        static void GetOpenings_AddOpeningPointsList_AddSurfaceInfo(Face face, Point surfaceCenter, Point surfaceNormal, Point surfaceVector, List<Tuple<Point2DArrayArray, Point2DArrayArray>> edgeLoopInfoList, List<Tuple<List<Tuple<Point2DArray, bool>>, Rectangle>> openingInfosList)
        {
            Point2DArrayArray outers = new(), inners = new();
            GeometryUtils.CreateEdge2DArrays(face, surfaceCenter, surfaceNormal, surfaceVector, outers, inners);
            Rectangle rect = new();
            if (outers.Count != 0)
            {
                //中心と長辺サイズを算出
                Point2D max = outers[0].Maximum();
                Point2D min = outers[0].Minimum();
                for (int i = 1; i < outers.Count; i++)
                {
                    max.Maximize(outers[i].Maximum());
                    min.Minimize(outers[i].Minimum());
                }

                Point maxp = new(max.X, max.Y, 0);
                Point minp = new(min.X, min.Y, 0);
                rect.Normal = Point.ZVector;
                rect.Vector = Point.XVector;
                rect.Center = (minp + maxp) * 0.5;
                rect.Width = max.X - min.X;
                rect.Height = max.Y - min.Y;
            }
            edgeLoopInfoList.Add(new Tuple<Point2DArrayArray, Point2DArrayArray>(outers, inners));
            openingInfosList.Add(new Tuple<List<Tuple<Point2DArray, bool>>, Rectangle>(new List<Tuple<Point2DArray, bool>>(), rect));

        }
        /// <summary>
        /// Merges overlapping opening outlines from both faces. The first non-null outline becomes
        /// the base polygon and the rest are combined into it. Combine reports in openIndexList,
        /// per result index, the enclosed holes, and Opening cuts those out. With only one outline,
        /// the base polygon is returned alone.
        /// </summary>
        static List<Polyface> GetOpenings_AddOpeningPointsList_CombineOpenings(List<Tuple<List<Tuple<Point2DArray, bool>>, Rectangle>> openingInfosList)
        {
            Polyface combined = new()
            {
                Point = Point.Empty,
                Normal = Point.ZVector,
                Vector = Point.XVector
            };
            Point2DArrayArray openings = new();
            foreach (Tuple<List<Tuple<Point2DArray, bool>>, Rectangle> t in openingInfosList)
            {
                List<Tuple<Point2DArray, bool>> faceOpenings = t.Item1;
                for (int i = 0; i < faceOpenings.Count; i++)
                {
                    Tuple<Point2DArray, bool> faceOpening = faceOpenings[i];
                    // Entries that CheckSurfaces nulled as thin outline pieces are skipped.
                    if (faceOpening == null)
                        continue;
                    Point2DArray outline = faceOpening.Item1;
                    if (combined.Vertexs.Count == 0)
                        combined.Vertexs.Add(outline);
                    else
                        openings.Add(outline);
                }
            }
            List<Polyface> resultx = null;
            if (openings.Count != 0)
            {
                if (combined.Vertexs.IsClockwise())
                    combined.Vertexs.Reverse();
                Dictionary<int, Point2DArrayArray> openIndexList = new();
                resultx = combined.Combine(openings, openIndexList);
                List<Polyface> openResults = new();
                for (int i = 0; i < resultx.Count; i++)
                {
                    if (openIndexList.TryGetValue(i, out Point2DArrayArray openarry))
                        openResults.AddRange(resultx[i].Opening(openarry, null));
                    else
                        openResults.Add(resultx[i]);
                }
                resultx = openResults;
            }
            else
            {
                resultx = new List<Polyface>
                {
                    combined
                };
            }
            return resultx;
        }
        /// <summary>
        /// Expects the two face entries of a solid with two faces. Each opening on face 0 is paired
        /// with at most one opening on face 1 whose outline nearly coincides with it, and both are
        /// dropped from the area lists. Optionally, thin outline pieces at the face edges are
        /// dropped as well. Returns true only when no opening is left unpaired, so an opening
        /// through only one face rejects the solid without a warning.
        /// </summary>
        static bool GetOpenings_AddOpeningPointsList_CheckSurfaces(List<Tuple<List<Tuple<Point2DArray, bool>>, Rectangle>> openingInfosList, bool ignoreThinOpeningAtCorner)
        {
            List<Tuple<List<Tuple<Point2DArray, double, bool, int>>, Rectangle>> old1AreaInfos = new();
            foreach (Tuple<List<Tuple<Point2DArray, bool>>, Rectangle> openingInfo in openingInfosList)
            {
                List<Tuple<Point2DArray, double, bool, int>> areaInfos = new();
                Tuple<List<Tuple<Point2DArray, double, bool, int>>, Rectangle> tOld = new(areaInfos, openingInfo.Item2);
                int jj = 0;
                foreach (Tuple<Point2DArray, bool> tempOpening in openingInfo.Item1)
                {
                    Point2DArray tempOpen = tempOpening.Item1;
                    PointArray openingPoints = new();
                    foreach (Point2D lp2d in tempOpen)
                    {
                        openingPoints.Add(new Point(lp2d.X, lp2d.Y, 0));
                    }
                    // Each record keeps the outline, its area, the wall outline flag and its
                    // position jj in the face's opening list, so later removals can find the entry
                    // in openingInfosList even after the area list shrinks.
                    areaInfos.Add(new Tuple<Point2DArray, double, bool, int>(tempOpen, openingPoints.AreaXY(), tempOpening.Item2, jj));
                    jj++;
                }
                old1AreaInfos.Add(tOld);
            }
            List<Tuple<Point2DArray, double, bool, int>> op1 = old1AreaInfos[0].Item1;
            List<Tuple<Point2DArray, double, bool, int>> op2 = old1AreaInfos[1].Item1;
            //2枚の間の重なっている開口の削除
            for (int i = 0; i < op1.Count; i++)
            {
                Tuple<Point2DArray, double, bool, int> o1 = op1[i];
                double o1Area = o1.Item2;
                Point2DArray o1a = o1.Item1;
                Polyface tempPolyFace = new()
                {
                    Point = Point.Empty,
                    Normal = Point.ZVector,
                    Vector = Point.XVector
                };
                foreach (Point2D p2d in o1a)
                {
                    // The copy is shifted by ignoreWHRatio in both X and Y, so even identical
                    // outlines only nearly overlap and their union is slightly larger than either
                    // one.
                    Point2D exp = new(p2d.X + ignoreWHRatio, p2d.Y + ignoreWHRatio);
                    tempPolyFace.Vertexs.Add(exp);
                }
                bool removeHit = false;
                for (int k = 0; k < op2.Count; k++)
                {
                    Tuple<Point2DArray, double, bool, int> temp = op2[k];
                    double tempArea = temp.Item2;
                    Point2DArray tempArray2 = temp.Item1;
                    Point2DArrayArray tempArraySingle = new()
                    {
                        tempArray2
                    };
                    Dictionary<int, Point2DArrayArray> tempComb = new();
                    List<Polyface> result = tempPolyFace.Combine(tempArraySingle, tempComb);
                    double combinedArea = 0;

                    foreach (Polyface resPoly in result)
                    {
                        PointArray resultPoints = new();
                        foreach (Point2D p2d in resPoly.Vertexs)
                        {
                            resultPoints.Add(new Point(p2d.X, p2d.Y, 0));
                        }
                        combinedArea += resultPoints.AreaXY();
                    }
                    foreach (Point2DArrayArray paa in tempComb.Values)
                    {
                        foreach (Point2DArray p0 in paa)
                        {
                            PointArray holePoints = new();
                            foreach (Point2D p2d in p0)
                            {
                                holePoints.Add(new Point(p2d.X, p2d.Y, 0));
                            }
                            combinedArea -= holePoints.AreaXY();
                        }
                    }
                    // The union area is the summed area of the combined pieces minus their holes.
                    // Example: two 100 by 100 squares, one shifted by 0.1, give about 10020, and
                    // 0.9 of that is about 9018; both areas of 10000 exceed it, so the two pair. A
                    // 50 by 100 opening inside the same square gives a union near 10000; its 5000
                    // fails, and it stays.
                    if (o1Area > combinedArea * openingMatchingRatio
                        && tempArea > combinedArea * openingMatchingRatio)
                    {
                        op2.RemoveAt(k);
                        removeHit = true;
                        break;
                    }
                }
                if (removeHit)
                {
                    // Only the first matching op2 entry is removed; after op1[i] is removed, i
                    // steps back so the element that moves into position i is not skipped.
                    op1.RemoveAt(i);
                    i--;
                }
            }
            //厚みの薄い開口の削除
            if (ignoreThinOpeningAtCorner)
            {
                for (int ii = 0; ii < old1AreaInfos.Count; ii++)
                {
                    Tuple<List<Tuple<Point2DArray, double, bool, int>>, Rectangle> tOps = old1AreaInfos[ii];
                    Tuple<List<Tuple<Point2DArray, bool>>, Rectangle> tinfo = openingInfosList[ii];
                    List<Tuple<Point2DArray, bool>> opinfos = tinfo.Item1;
                    List<Tuple<Point2DArray, double, bool, int>> ops = tOps.Item1;
                    Rectangle surfaceSize = tinfo.Item2;
                    for (int jj = 0; jj < ops.Count; jj++)
                    {
                        Tuple<Point2DArray, double, bool, int> t = ops[jj];

                        bool isWallOutlineOpening = t.Item3;
                        if (isWallOutlineOpening)
                        {
                            Point2DArray tempOP = t.Item1;
                            Rectangle r = tempOP.GetRectangleIncludeVector(Point2D.XVector, Point2D.YVector);
                            // Only wall outline openings are tested here. A piece narrower than
                            // ignoreWHRatio times its height that reaches the left or right side
                            // of the face's bounding rectangle, within 0.001, is dropped; the
                            // horizontal case mirrors this for bottom and top. Example: a 5 by 100
                            // piece at the left side gives 5 < 10 and is removed.
                            if (r.Width < r.Height * ignoreWHRatio)
                            {
                                if (r.Left.X < surfaceSize.Left.X + 0.001
                                    || r.Right.X > surfaceSize.Right.X - 0.001)
                                {
                                    int openingIndex = t.Item4;
                                    // The entry in openingInfosList is nulled rather than removed,
                                    // so the stored indices of the other records stay valid and
                                    // CombineOpenings skips this one.
                                    opinfos[openingIndex] = null;
                                    ops.RemoveAt(jj);
                                    jj--;
                                }
                            }
                            else if (r.Height < r.Width * ignoreWHRatio)
                            {
                                if (r.Bottom.Y < surfaceSize.Bottom.Y + 0.001
                                    || r.Top.Y > surfaceSize.Top.Y - 0.001)
                                {
                                    int openingIndex = t.Item4;
                                    opinfos[openingIndex] = null;
                                    ops.RemoveAt(jj);
                                    jj--;
                                }
                            }
                        }

                    }
                }
            }

            //開口が無限に存在するものは、積極的に計算に入れない（エラーで教えて折って貰う）
            if (op1.Count != 0
                || op2.Count != 0
                )
            {
                // Any opening still left in either list had no partner on the other face.
                return false;
            }
            return true;
        }
        /// <summary>
        /// 指定したサーフェス面のリージョン及び開口の位置を算出
        /// </summary>
        public static bool GetOpenings(Element sourceElement, Point surfaceCenter, Point surfaceNormal, Point surfaceVector, List<Solid> solidList, double thicknessOfBoard, out Dictionary<int, PointArray> resultOpenings)
        {
            // resultOpenings stays null on every false return. On success it maps wall insert ids
            // to the opening that contains each insert, and gives the remaining openings keys
            // counting up from the cast of 2147483648.
            resultOpenings = null;
            //指定された平面が、部屋Boundingの平面にあるかを確認
            if (!GetOpenings_IsNotDisabledLevelBoard(sourceElement, surfaceNormal, solidList))
                return false;

            //Solid Vに折り曲げた壁が見つかった場合、エラーで返す
            if (!GetOpenings_IsNotFoldWall(sourceElement, surfaceCenter, surfaceNormal, thicknessOfBoard))
                return false;

            List<PointArray> openingList = new();

            //探索範囲位置のSolidをVに入れる
            foreach (Solid solid in solidList)
            {
                // A single failing solid stops the whole computation and discards the openings
                // gathered so far.
                if (!GetOpenings_AddOpeningPointsList(sourceElement, surfaceCenter, surfaceNormal, surfaceVector, solid, thicknessOfBoard, openingList))
                {
                    return false;
                }
            }
            //フェースの穴（壁インサート開口（HOLEDPEN））をVに入れる
            List<Element> insertElements = GetOpenings_GetWallInsertElementList(sourceElement);

            // Second in-plane axis, perpendicular to both the normal and surfaceVector; together
            // with surfaceVector it gives insert centers 2D coordinates relative to surfaceCenter.
            Point axisY1 = Point.Cross(surfaceNormal, surfaceVector).UnitVector();

            resultOpenings = new();
            for (int i = 0; i < openingList.Count; i++)
            {
                Point2DArray uvs = Polyface.CreateOpeningPoints(openingList[i], surfaceCenter, surfaceNormal, surfaceVector);
                bool matched = false;
                for (int j = 0; j < insertElements.Count && !matched; j++)
                {
                    Element e = insertElements[j];
                    if (e is Autodesk.Revit.DB.FamilyInstance fi)
                    {
                        BoundingBoxXYZ bounding = fi.get_BoundingBox(null);
                        // The insert center is the midpoint of its bounding box, scaled by
                        // DesignContents.UnitInMillimeter before projection.
                        Point p = GeometryUtils.CreatePoint(bounding.Min + bounding.Max) * 0.5 * DesignContents.UnitInMillimeter;
                        Point2D v;
                        v.X = Point.Dot(p - surfaceCenter, surfaceVector);
                        v.Y = Point.Dot(p - surfaceCenter, axisY1);

                        SpatialResult sret = uvs.Spatial(v);
                        // An opening that contains the center, inside or on its outline, takes the
                        // insert's id as its key. Only the first matching family instance is used,
                        // and the opening leaves openingList with i stepped back so the next
                        // opening is not skipped.
                        if ((sret & SpatialResult.Inside) == SpatialResult.Inside
                            || (sret & SpatialResult.OnLine) == SpatialResult.OnLine)
                        {
                            resultOpenings[ElementIdUtils.ToIntValue(e.Id)] = openingList[i];
                            openingList.RemoveAt(i);
                            i--;
                            matched = true;
                        }
                    }
                }
            }
            // In the default unchecked context the cast makes the first remaining key
            // int.MinValue, and later keys count up from it, so these keys are negative.
            uint unmatchedKey = 2147483648;
            foreach (PointArray uvs in openingList)
            {
                resultOpenings[(int)unmatchedKey] = uvs;
                unmatchedKey++;
            }
            return true;
        }

        /// <summary>
        /// Replaces rather than merges: the board's previous openings are cleared before the new
        /// ones are copied key by key.
        /// </summary>
        public void SetOpenings(Dictionary<int, PointArray> openings)
        {
            revitBoard.Openings.Clear();
            foreach (int id in openings.Keys)
            {
                revitBoard.Openings[id] = openings[id];
            }
        }
        /// <summary>
        /// Stores the integer form of the source element's type id on the board.
        /// </summary>
        public void SetBoardTypeId(Element sourceElement)
        {
            revitBoard.BoardTypeID = ElementIdUtils.ToIntValue(sourceElement.GetTypeId());
        }
    }
}
