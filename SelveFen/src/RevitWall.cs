/*
 * Converts a Revit wall into export data. Initialize first runs the base setup and records the
 * wall's base-constraint level. It then begins an unjoin of cutting CeilingAndFloor elements,
 * reads fine-detail geometry, and sorts that geometry into solids and meshes. For a straight or
 * arc location curve it tries to recognise one solid as a rectangular profile swept along that
 * curve, stores it in structures, and exports the remaining solids as meshes in geometries;
 * otherwise every solid and mesh is exported as a mesh. The normal and vector helpers build a
 * local frame from the curve's start direction and world Z, and both structure finders rely on
 * that frame.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using DotCAD.Math;

namespace SelveFen
{
    /// <summary>
    /// ウォール。
    /// </summary>
    public class RevitWall : RevitBoard
    {
        #region コンストラクタ

        public RevitWall()
        {
        }

        #endregion

        #region 公開プロパティ

        /// <summary>
        /// 要素タイプを取得する。
        /// </summary>
        public override ElementTypes ElementType
        {
            get { return ElementTypes.Wall; }
        }

        #endregion

        #region 公開メソッド

        /// <summary>
        /// 掃引曲線を作成する。
        /// </summary>
        /// <param name="sourceElement">要素。</param>
        /// <returns>作成された曲線が返却される。</returns>
        public override RevitCurve CreateSweepCurve(Autodesk.Revit.DB.Element sourceElement)
        {
            // Only elements whose Location is a LocationCurve have a sweep path. Point-located or
            // unlocated elements give null, and callers then fall back to default axes or plain
            // mesh export.
            var location = sourceElement.Location as Autodesk.Revit.DB.LocationCurve;
            if (location == null)
            {
                return null;
            }

            RevitCurve curve = null;

            // The exact type comparison means only Line and Arc are accepted; any other curve
            // type, or a type derived from these, leaves curve null.
            if (location.Curve.GetType() == typeof(Autodesk.Revit.DB.Line))
            {
                curve = RevitLine.Create(location.Curve as Autodesk.Revit.DB.Line);
            }
            else if (location.Curve.GetType() == typeof(Autodesk.Revit.DB.Arc))
            {
                curve = RevitArc.Create(location.Curve as Autodesk.Revit.DB.Arc);
            }

            // Paths shorter than 0.1 (in the units RevitCurve.Length reports) are rejected. For
            // example, a length of 0.05 returns null, so the wall is then handled as having no
            // sweep path.
            if (curve == null || curve.Length < 0.1)
            {
                return null;
            }

            return curve;
        }

        /// <summary>
        /// 要素の法線ベクトルを取得する。
        /// </summary>
        /// <param name="sourceElement">要素。</param>
        /// <returns>取得された法線ベクトルが返却される。</returns>
        public override DotCAD.Math.Point GetSurfaceNormal(Autodesk.Revit.DB.Element sourceElement)
        {
            // The sweep curve is rebuilt on every call, so this result always follows the
            // element's current location.
            var curve = this.CreateSweepCurve(sourceElement);
            if (curve == null)
            {
                // With no usable path, world Y is returned as a fixed default normal.
                return DotCAD.Math.Point.YVector;
            }

            var normal = DotCAD.Math.Point.ZVector;
            // A cross product with world Z is perpendicular to Z, so the normal is horizontal and
            // perpendicular to the path's start direction; the result is then negated and
            // normalised.
            var surface = DotCAD.Math.Point.Cross(curve.VectorS, normal);

            return -surface.UnitVector();
        }

        /// <summary>
        /// 要素の幅ベクトルを取得する。
        /// </summary>
        /// <param name="sourceElement">要素。</param>
        /// <returns>取得された幅ベクトルが返却される。</returns>
        public override DotCAD.Math.Point GetSurfaceVector(Autodesk.Revit.DB.Element sourceElement)
        {
            var curve = this.CreateSweepCurve(sourceElement);
            if (curve == null)
            {
                // With no usable path, world X is returned as the default in-plane direction.
                return DotCAD.Math.Point.XVector;
            }

            // Only the start tangent is used. For an arc this is the direction at its first point,
            // not an average over the arc.
            return curve.VectorS;
        }

        /// <summary>
        /// 初期化する。
        /// （Revit用）
        /// </summary>
        /// <param name="sourceElement">初期化に使用する Revit の要素。</param>
        /// <returns>初期化に成功したら true を、失敗したら false を返す。</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Initialize(Autodesk.Revit.DB.Element sourceElement)
        {
            // The base initialisation must succeed first; if it fails, no level or geometry work
            // is done.
            if (!base.Initialize(sourceElement))
            {
                return false;
            }

            {
                // The level id comes from the base-constraint parameter. When the parameter or its
                // id is missing, levelID keeps whatever value it already had.
                var param = sourceElement.get_Parameter(BuiltInParameter.WALL_BASE_CONSTRAINT);
                if (param != null)
                {
                    var id = param.AsElementId();
                    if (id != null)
                    {
                        this.levelID = id.IntegerValue;
                    }
                }
            }

            {
                // Only actual Wall instances continue. Other elements that passed base
                // initialisation return false here.
                var wall = sourceElement as Wall;
                if (wall == null)
                {
                    return false;
                }

                // sub is declared outside the try so the finally block can end the unjoin
                // subtransaction on every exit path once it has begun.
                SubTransaction sub = null;

                try
                {
                    var curtainGrid = wall.CurtainGrid;
                    if (curtainGrid != null)
                    {
                        curtainGrid.GetCurtainCells();
                    }

                    // Geometry is requested at Fine detail level.
                    var option = sourceElement.Document.Application.Create.NewGeometryOptions();
                    option.DetailLevel = ViewDetailLevel.Fine;

                    // 接続している要素から分離する。
                    sub = RevitStructure.BeginUnjoinCuttingElements(
                         sourceElement,
                         new Type[] { typeof(Autodesk.Revit.DB.CeilingAndFloor) });
                
                        // Geometry is read after the unjoin has begun and before the finally block
                        // ends it, so it reflects the wall while the subtransaction is open.
                        var geometry = sourceElement.get_Geometry(option);
                    
                        if (geometry != null)
                        {
                            // GetSolidAndMeshList fills these two lists from the geometry; the
                            // code below exports them either as a swept structure or as plain
                            // meshes.
                            var solids = new List<Solid>();
                            var meshes = new List<Mesh>();
                            RevitElement.GetSolidAndMeshList(sourceElement, geometry, solids, meshes);

                            // A null curve (no location curve, an unsupported type, or too short)
                            // skips shape recognition and falls through to plain mesh export
                            // below.
                            var curve = this.CreateSweepCurve(sourceElement);
                            if (curve != null)
                            {
                    
                                // The wall width is scaled by Unit.FootToMillimeter, because Revit
                                // reports lengths in feet; this matches the millimetre geometry
                                // the helpers compare against.
                                var thicknessOfWall = wall.Width * Unit.FootToMillimeter;

                                if (curve is RevitLine ||
                                    curve is RevitArc)
                                {
                                    // isBIMSyrario is true when a helper has already exported the
                                    // solids itself, either as a structure or as meshes. False
                                    // means every solid must still be exported as a plain mesh
                                    // here.
                                    bool isBIMSyrario = false;

                                    if (curve is RevitLine)
                                    {
                                        isBIMSyrario = this.Initialize_StraightWall(wall, (RevitLine)curve, solids, thicknessOfWall);
                                    }
                                    else
                                    {
                                        isBIMSyrario = this.Initialize_ArcWall(wall, (RevitArc)curve, solids, thicknessOfWall);
                                    }
                                    // Only Initialize_ArcWall can return false, and only when the
                                    // wall hosts inserts. For example, a curved wall holding a
                                    // door gets all of its solids exported as meshes at this
                                    // point.
                                    if (!isBIMSyrario)
                                    {
                                        foreach (var solid in solids)
                                        {
                                            this.geometries.Add(RevitMeshes.Create(sourceElement.Document, solid));
                                        }
                                    }


                                    // Mesh geometry is never recognised as a structure, so it is
                                    // added as meshes whichever branch ran.
                                    foreach (var mesh in meshes)
                                    {
                                        this.geometries.Add(RevitMeshes.Create(sourceElement.Document, mesh));
                                    }

                                    // ここまで実行されていれば正常に取れたことにする。
                                    return true;
                                }
                            }

                            // This point is reached only when no sweep curve exists; all solids
                            // and meshes are exported unchanged.
                            foreach (var solid in solids)
                            {
                                this.geometries.Add(RevitMeshes.Create(sourceElement.Document, solid));
                            }

                            foreach (var mesh in meshes)
                            {
                                this.geometries.Add(RevitMeshes.Create(sourceElement.Document, mesh));
                            }

                            // ここまで実行されていれば正常に取れたことにする。
                            return true;
                        }
                     // Null geometry counts as failure to initialise.
                     return false;
                }
                catch (Exception ex)
                {
                    // The error is logged together with the element and initialisation reports
                    // failure; the finally block still ends any unjoin that was begun.
                    Debugger.AddError(ex, ex.ToString(), sourceElement);
                    return false;
                }
                finally
                {
                    // sub stays null if an exception was raised before or during
                    // BeginUnjoinCuttingElements, or if that call returned null.
                    if (sub != null)
                    {
                        RevitStructure.EndUnjoinCuttingElements(sub);
                    }
                }
            }
        }

        /// <summary>
        /// Tests the solids in list order and returns a RevitSwept for the first one that looks
        /// like the wall body along sweepLine, setting wallSolidIndex to that solid's position. If
        /// none qualifies it returns null and leaves wallSolidIndex unchanged. xaxis points across
        /// the wall, yaxis along it, and Cross(xaxis, yaxis) serves as the height direction.
        /// </summary>
        public RevitSwept GetStructureOfStraightWallSolid(HostObject hostObject, RevitLine sweepLine, List<Solid> solidList, double thicknessOfWall, ref int wallSolidIndex)
        {
            var center = sweepLine.Shape.Middle;
            var xaxis = this.GetSurfaceNormal(hostObject);
            var yaxis = this.GetSurfaceVector(hostObject);
            var zaxis = DotCAD.Math.Point.Cross(xaxis, yaxis);
            zaxis = zaxis.UnitVector();

            for (int index = 0; index < solidList.Count; ++index)
            {
                var solid = solidList[index];

                // The largest face facing along xaxis is one side of the wall; a solid without
                // such a face cannot be the wall body.
                var largestFace = RevitStructure.GetLargestFace(xaxis, solid);
                if (largestFace == null)
                {
                    continue;
                }

                var edges = new List<DotCAD.Math.Point2DArray>();
                // The face's edge loops are appended to edges as 2D arrays relative to center on
                // the xaxis/yaxis frame. Their Y values are later used as offsets along
                // Cross(xaxis, yaxis).
                RevitPrimitive.CreateEdge2DArrays(largestFace, center, xaxis, yaxis, edges, null);

                // The opposite side face is added to the same list, so the bounds computed later
                // cover both sides.
                largestFace = RevitStructure.GetLargestFace(-xaxis, solid);
                if (largestFace != null)
                {
                    RevitPrimitive.CreateEdge2DArrays(largestFace, center, xaxis, yaxis, edges, null);
                }

                if (edges.Count == 0)
                {
                    continue;
                }

                // Only the first loop's bounds are used to place the probe line; the full extent
                // is gathered later.
                var maximum = edges[0].Maximum();
                var minimum = edges[0].Minimum();

                // The probe line is the sweep line shifted along Cross(xaxis, yaxis) to the middle
                // of the first loop's Y range. For example, a Y range of 0 to 3000 shifts it by
                // 1500, so it runs through the face's middle rather than along its edge.
                var vector = DotCAD.Math.Point.Cross(xaxis, yaxis);

                // 中央に移動する。
                var move = ((vector.UnitVector() * (minimum.Y + maximum.Y)) * 0.5);

                // Cloning keeps sweepLine unchanged, because the unshifted line is still needed to
                // build the swept result.
                var syrarioLine = (RevitLine)sweepLine.Clone();
                syrarioLine.Shape.S += move;
                syrarioLine.Shape.E += move;

                // The shifted endpoints are converted back to feet, because IntersectWithCurve
                // works in Revit's internal units.
                var xyzLine = Autodesk.Revit.DB.Line.CreateBound(
                    new Autodesk.Revit.DB.XYZ(syrarioLine.Shape.S.X, syrarioLine.Shape.S.Y, syrarioLine.Shape.S.Z) * Unit.MillimeterToFoot,
                    new Autodesk.Revit.DB.XYZ(syrarioLine.Shape.E.X, syrarioLine.Shape.E.Y, syrarioLine.Shape.E.Z) * Unit.MillimeterToFoot);

                SolidCurveIntersection intersection = null;
                try
                {
                    // An InternalException from the intersection is treated the same as no
                    // intersection, so that solid is skipped instead of aborting the search.
                    intersection = solid.IntersectWithCurve(xyzLine, null);
                }
                catch (Autodesk.Revit.Exceptions.InternalException)
                {
                    intersection = null;
                }

                // A solid that the mid-height probe does not pass through is not taken as the wall
                // body.
                if (intersection == null ||
                    intersection.SegmentCount == 0)
                {
                    continue;
                }

                // Every solid except the last must also pass a thickness test. The last solid is
                // accepted on the intersection test alone.
                if (index + 1 < solidList.Count)
                {

                    Autodesk.Revit.DB.Face minFace = null;
                    Autodesk.Revit.DB.Face maxFace = null;
                    // A solid without start/end set-back faces fails the thickness test and the
                    // search moves on.
                    if (!RevitStructure.GetSetBackFaces(sweepLine, solid, ref minFace, ref maxFace))
                    {
                        continue;
                    }

                    var regions = new List<DotCAD.Math.Point2DArray>();
                    // The set-back faces are flattened with the axes in swapped order compared
                    // with the side faces; the X span of the result is what gets compared with the
                    // thickness.
                    RevitPrimitive.CreateEdge2DArrays(minFace, center, yaxis, xaxis, regions, null);
                    RevitPrimitive.CreateEdge2DArrays(maxFace, center, yaxis, xaxis, regions, null);

                    if (regions.Count == 0)
                    {
                        continue;
                    }

                    var regionMaximum = regions[0].Maximum();
                    var regionMinimum = regions[0].Minimum();

                    // The min and max are grown over every loop so the span covers both set-back
                    // faces.
                    for (int edgesIndex = 1; edgesIndex < regions.Count; ++edgesIndex)
                    {
                        var maxPos = regions[edgesIndex].Maximum();
                        regionMaximum.Maximize(maxPos);
                        var minPos = regions[edgesIndex].Minimum();
                        regionMinimum.Minimize(minPos);
                    }

                    // For example, with thicknessOfWall 200 an X span of 200 passes, while a span
                    // of 150 fails and the next solid is tried. The tolerance is whatever
                    // IsNearValue applies.
                    if (!DotCAD.Math.Calc.IsNearValue(regionMaximum.X - regionMinimum.X, thicknessOfWall))
                    {
                        continue;
                    }
                }

                // ウォールの大きさを求める。
                {
                    // The bounds start from the first side loop and are grown over every loop from
                    // both side faces, giving the full height range of the solid.
                    var max = maximum;
                    var min = minimum;
                    for (int edgesIndex = 1; edgesIndex < edges.Count; ++edgesIndex)
                    {
                        var maxPos = edges[edgesIndex].Maximum();
                        max.Maximize(maxPos);
                        var minPos = edges[edgesIndex].Minimum();
                        min.Minimize(minPos);
                    }

                    // The rectangle profile is thicknessOfWall wide and as tall as the side faces'
                    // Y span. Its Normal runs along the wall and its Vector across it.
                    var syrarioRectangle = new RevitRectangle();
                    syrarioRectangle.Shape.Width = thicknessOfWall;
                    syrarioRectangle.Shape.Height = max.Y - min.Y;
                    syrarioRectangle.Shape.Normal = yaxis;
                    syrarioRectangle.Shape.Vector = xaxis;

                    var surface = DotCAD.Math.Point.Cross(xaxis, yaxis);
                    // The profile center is the line's start point raised to the middle of the Y
                    // span. For example, min.Y -100 and max.Y 2900 give an offset of 1400.
                    var transvec = (surface.UnitVector() * (min.Y + max.Y) * 0.5);
                    var transfomr = sweepLine.PointS + transvec;

                    syrarioRectangle.Shape.Center = transfomr;

                    double startSetBack = 0.0;
                    DotCAD.Math.Point startSetNormal = default(DotCAD.Math.Point);
                    double endSetBack = 0.0;
                    DotCAD.Math.Point endSetNormal = default(DotCAD.Math.Point);
                    // セットバックを求める。
                    RevitStructure.ComputeSetBack(
                        sweepLine,
                        syrarioRectangle,
                        solid,
                        true,
                        ref startSetBack,
                        ref startSetNormal,
                        ref endSetBack,
                        ref endSetNormal);

                    // ComputeSetBack fills the start and end set-back distances and normals. Any
                    // value it leaves untouched stays 0 or the default Point.
                    var syrarioSwept = new RevitSwept();

                    syrarioSwept.Profile = syrarioRectangle;
                    syrarioSwept.SweepCurve = (RevitCurve)sweepLine.Clone();
                    syrarioSwept.StartSetBack = startSetBack;
                    syrarioSwept.StartSetNormal = startSetNormal;
                    syrarioSwept.EndSetBack = endSetBack;
                    syrarioSwept.EndSetNormal = endSetNormal;

                    // The index lets the caller mark this solid so it is not exported again as an
                    // ordinary mesh.
                    wallSolidIndex = index;

                    return syrarioSwept;
                }
            }

            // No solid passed every test.
            return null;
        }

        /// <summary>
        /// Adds at most one swept structure for the wall and exports the other solids as meshes. It
        /// then moves each rectangular sweep curve to an edge of its profile and collects openings;
        /// if collecting openings fails, it reverts to plain meshes. It always returns true, so
        /// Initialize never uses its own solid fallback for straight walls.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Initialize_StraightWall(HostObject hostObject, RevitLine sweepLine, List<Solid> solidList, double thicknessOfWall)
        {
            {
                var center = sweepLine.Shape.Middle;
                var xaxis = this.GetSurfaceNormal(hostObject);
                var yaxis = this.GetSurfaceVector(hostObject);
                {
                    var zaxis = DotCAD.Math.Point.Cross(xaxis, yaxis);
                    zaxis = zaxis.UnitVector();
                }

                // One flag per solid, kept in the same order as solidList; a true flag means that
                // solid is represented by a structure.
                var isStructure = new List<bool>();
                {
                    for (int index = 0; index < solidList.Count; ++index)
                    {
                        isStructure.Add(false);
                    }
                }

                {
                        {
                            {
                                var index = 0;
                                // wallSolidIndex is read only when a swept result is returned, so
                                // its starting value of 0 never marks a solid by itself.
                                var wallSolidIndex = 0;

                                {
                                    var swept = this.GetStructureOfStraightWallSolid(hostObject, sweepLine, solidList, thicknessOfWall, ref wallSolidIndex);
                                    if (swept != null)
                                    {
                                        this.structures.Add(swept);
                                        isStructure[wallSolidIndex] = true;
                                    }
                                }

                                for (index = 0; index < solidList.Count; ++index)
                                {
                                    var solid = solidList[index];

                                    // Structure solids are skipped unless DebugMustExportSolids is
                                    // set. In that case they are exported too, with Replaced
                                    // marking them as already covered by a structure.
                                    if (!isStructure[index] ||
                                        ExportSettings.DebugMustExportSolids)
                                    {

                                        var mesh = RevitMeshes.Create(hostObject.Document, solid);

                                        mesh.Replaced = isStructure[index];
                                        this.geometries.Add(mesh);
                                    }
                                }
                            }

                            // 境界線になるパスを求める
                            foreach (var structuer in this.structures)
                            {
                                // Every entry in structures is visited, not only the one just
                                // added; entries that are not sweeps with a RevitRectangle profile
                                // are left as they are.
                                var swp = structuer as RevitSwept;
                                if (swp == null)
                                {
                                    continue;
                                }

                                if (swp.Profile.GetType() == typeof(RevitRectangle))
                                {
                                    var rec = (RevitRectangle)swp.Profile;

                                    // Projecting the profile center onto the sweep curve and
                                    // moving the curve by the difference makes the curve pass
                                    // through the center. For the straight case this lifts the
                                    // line by the half-span offset applied to the center.
                                    var offsetPos = swp.SweepCurve.Project(rec.Shape.Center);
                                    var offsetVec = (rec.Shape.Center - offsetPos);
                                    swp.SweepCurve.Move(offsetVec);

                                    {
                                        var yV = rec.Shape.YVector;
                                        // When the rectangle's YVector points downward,
                                        // Vector.Reverse is called; the shift below moves against
                                        // YVector.
                                        if (yV.Z < 0.0)
                                        {
                                            rec.Shape.Vector.Reverse();
                                        }
                                    }

                                    // The curve is then moved back by half the profile height
                                    // against YVector. For example, a height of 3000 moves it
                                    // 1500, placing it on an edge of the profile instead of at its
                                    // center.
                                    var move = -(rec.Shape.YVector * rec.Shape.Height * 0.5);
                                    swp.SweepCurve.Move(move);
                                }
                            }
                        }
                    }

                    if (this.structures.Count != 0)
                    {
                        // GetOpenings runs only when a structure exists. A null result discards
                        // every structure and mesh added so far and exports all solids as plain
                        // meshes.
                        var syrarioOpenings = GetOpenings(hostObject, center, xaxis, yaxis, solidList, thicknessOfWall);
                        if (syrarioOpenings == null)
                        {
                            this.structures.Clear();
                            this.geometries.Clear();
                            foreach (var solid in solidList)
                            {
                                this.geometries.Add(RevitMeshes.Create(hostObject.Document, solid));
                            }
                        }
                        else
                        {
                            this.openings = syrarioOpenings;
                        }
                    }
                }

            return true;
        }

        /// <summary>
        /// Tests each solid for flat top and bottom faces, raises a copy of the sweep arc by half
        /// the solid's height, and uses the first solid that this arc passes through. It returns a
        /// swept rectangle along the arc with set-back normals but no set-back distances, or null
        /// if no solid qualifies.
        /// </summary>
        public RevitSwept GetStructureOfArcWallSolid(HostObject hostObject, RevitArc sweepArc, List<Solid> solidList, double thicknessOfWall, ref int wallSolidIndex)
        {
            for (int index = 0; index < solidList.Count; ++index)
            {
                var solid = solidList[index];

                {
                    // Z 軸方向での高さを求める。
                    var max = 0.0;
                    // has_max records whether any point has been seen, so the first point's Z
                    // always replaces the starting value of 0.
                    var has_max = false;
                    {
                        var largestFace = RevitStructure.GetLargestFace(DotCAD.Math.Point.ZVector, solid);
                        if (largestFace != null)
                        {

                            var edges = new List<DotCAD.Math.PointArray>();
                            RevitPrimitive.CreateEdgeArrays(largestFace, edges, null);

                            {
                                foreach (var ps in edges)
                            {
                                foreach (DotCAD.Math.Point point in ps)
                                    {
                                        if (!has_max || point.Z > max)
                                        {
                                            max = point.Z;
                                            has_max = true;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    var min = 0.0;
                    var has_min = false;
                    {
                        var largestFace = RevitStructure.GetLargestFace(-DotCAD.Math.Point.ZVector, solid);
                        if (largestFace != null)
                        {
                            var edges = new List<DotCAD.Math.PointArray>();
                            RevitPrimitive.CreateEdgeArrays(largestFace, edges, null);

                            foreach (var ps in edges)
                            {
                                foreach (DotCAD.Math.Point point in ps)
                                {
                                    if (!has_min || point.Z < min)
                                    {
                                        min = point.Z;
                                        has_min = true;
                                    }
                                }
                            }
                        }
                    }

                    // Only solids whose largest upward and downward faces are planar or absent are
                    // considered; any other solid is skipped without a probe.
                    if ((RevitStructure.GetLargestFace(DotCAD.Math.Point.ZVector, solid) == null || RevitStructure.GetLargestFace(DotCAD.Math.Point.ZVector, solid) is Autodesk.Revit.DB.PlanarFace) &&
                        (RevitStructure.GetLargestFace(-DotCAD.Math.Point.ZVector, solid) == null || RevitStructure.GetLargestFace(-DotCAD.Math.Point.ZVector, solid) is Autodesk.Revit.DB.PlanarFace))
                    {
                        // If one face is missing, its bound is copied from the other, giving a
                        // height of 0. For example, with only a top face at Z 3000 both bounds are
                        // 3000; with neither face both stay 0.
                        if (has_max && has_min)
                        {
                            // 両方存在する場合は差を求める。
                        }
                        else if (!has_max)
                        {
                            max = min;
                        }
                        else if (!has_min)
                        {
                            min = max;
                        }

                        var height = max - min;


                        // 形状を作成する。
                        var profile = (RevitArc)sweepArc.Clone();
                        {
                            // The probe arc is raised by half the height from the sweep arc's own
                            // center Z. For example, an arc at Z 0 with height 3000 is probed at Z
                            // 1500.
                            var move = DotCAD.Math.Point.ZVector * height * 0.5;
                            profile.Shape.Center = profile.Shape.Center + move;
                        }

                        {
                            var YVectors = profile.Shape.YVector;
                            var YVectorsX = profile.Shape.YVector;
                            var YVectorsY = profile.Shape.YVector;

                            // Revit needs feet and radians, so the center and radius are scaled by
                            // MillimeterToFoot and the angles are converted with ToRadian. The end
                            // angle is the start angle plus the sweep angle.
                            var syrarioArc = Autodesk.Revit.DB.Arc.Create(
                                    new Autodesk.Revit.DB.XYZ(profile.Shape.Center.X, profile.Shape.Center.Y, profile.Shape.Center.Z) * Unit.MillimeterToFoot,
                                    profile.Shape.Radius * Unit.MillimeterToFoot,
                                    DotCAD.Math.Angle.ToRadian(profile.Shape.StartAngle),
                                    DotCAD.Math.Angle.ToRadian(profile.Shape.SweepAngle + profile.Shape.StartAngle),
                                    new Autodesk.Revit.DB.XYZ(profile.Shape.Vector.X, profile.Shape.Vector.Y, profile.Shape.Vector.Z),
                                    new Autodesk.Revit.DB.XYZ(YVectorsY.X, YVectorsX.Y, YVectors.Z));
                            // This intersection has no local catch. Any exception propagates to
                            // Initialize, which logs it and returns false.
                            var intersection = solid.IntersectWithCurve(syrarioArc, null);
                            if (intersection != null &&
                                intersection.SegmentCount != 0)
                            {
                                // The profile is thicknessOfWall wide and height tall, with world
                                // Z as its normal. Its Vector is Cross(Z, start tangent):
                                // horizontal and perpendicular to the arc at its start.
                                var syrarioProfile = new RevitRectangle();
                                syrarioProfile.Shape.Width = thicknessOfWall;
                                syrarioProfile.Shape.Height = height;
                                {
                                    var normal = DotCAD.Math.Point.ZVector;
                                    syrarioProfile.Shape.Normal = normal;
                                }

                                {
                                    var xvec = profile.VectorS;
                                    var surface = DotCAD.Math.Point.Cross(DotCAD.Math.Point.ZVector, xvec);
                                    syrarioProfile.Shape.Vector = surface.UnitVector();
                                }

                                {
                                    // The profile is centred at the raised arc's start point,
                                    // which puts it at mid-height of the solid.
                                    var center = profile.PointS;
                                    syrarioProfile.Shape.Center = center;
                                }

                                var syrarioSwept = new RevitSwept();
                                syrarioSwept.Profile = syrarioProfile;
                                syrarioSwept.SweepCurve = (RevitCurve)sweepArc.Clone();

                                {
                                    // The start normal points backward along the start tangent and
                                    // the end normal forward along the end tangent. The set-back
                                    // distances keep their defaults.
                                    var vec = -profile.VectorS;
                                    syrarioSwept.StartSetNormal = vec;
                                }

                                {
                                    var vec = profile.VectorE;
                                    syrarioSwept.EndSetNormal = vec;
                                }

                                wallSolidIndex = index;

                                return syrarioSwept;
                            }

                            // A solid the raised arc misses is skipped and the next solid is
                            // tried.
                            continue;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns false when the wall hosts any insert that FindInserts reports with every
        /// inclusion flag on, which makes Initialize export all solids as meshes. Otherwise it adds
        /// at most one swept structure, exports the other solids as in the straight case, and
        /// returns true without adjusting curves or collecting openings.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Initialize_ArcWall(HostObject hostObject, RevitArc sweepArc, List<Solid> solidList, double thicknessOfWall)
        {
            {
                if (hostObject.FindInserts(true, true, true, true).Count != 0)
                {
                    return false;
                }
                {
                    // One flag per solid, in the same order as solidList, marking which solid is
                    // covered by the structure.
                    var isStructure = new List<bool>();
                    {
                        for (int index = 0; index < solidList.Count; ++index)
                        {
                            isStructure.Add(false);
                        }
                    }

                    {
                        {
                            var index = 0;
                            var wallSolidIndex = 0;

                            {
                                var swept = this.GetStructureOfArcWallSolid(hostObject, sweepArc, solidList, thicknessOfWall, ref wallSolidIndex);
                                if (swept != null)
                                {
                                    this.structures.Add(swept);
                                    isStructure[wallSolidIndex] = true;
                                }
                            }

                            for (index = 0; index < solidList.Count; ++index)
                            {
                                var solid = solidList[index];

                                // As for straight walls, a structure solid is exported as a mesh
                                // only under DebugMustExportSolids, and is then flagged as
                                // Replaced.
                                if (!isStructure[index] ||
                                    ExportSettings.DebugMustExportSolids)
                                {

                                    var mesh = RevitMeshes.Create(hostObject.Document, solid);

                                    mesh.Replaced = isStructure[index];
                                    this.geometries.Add(mesh);
                                }
                            }
                        }
                    }
                }
            }

            return true;
        }

        #endregion
    }
}
