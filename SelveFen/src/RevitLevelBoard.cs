/*
 * Converts floor, ceiling and roof host objects into extruded structures where it can. Initialize
 * unjoins cutting elements inside a subtransaction and splits the element's solids into separate
 * volumes. For each volume whose largest upward face is planar, it builds one extrusion per edge
 * loop of that face, swept along a line from the bottom face to the top face; any other solid
 * becomes a mesh. Openings are then computed from the first sweep. If that fails, every structure
 * is dropped and each split solid is exported as a mesh. RevitFloor afterwards reverses each sweep
 * line and moves its profile to the new start point.
 */
using System;
using System.Collections.Generic;
using System.IO;

using DotCAD.Math;
using Autodesk.Revit.DB;

namespace SelveFen
{
    /// <summary>
    /// Shared base for floors, ceilings and roofs; the subclasses differ in ElementType, and
    /// RevitFloor also post-processes the sweeps.
    /// </summary>
    public abstract class RevitLevelBoard : RevitBoard
	{
        public RevitLevelBoard()
		{
		}

        public override bool Initialize(Autodesk.Revit.DB.Element sourceElement)
        {
			if (!base.Initialize(sourceElement))
				return false;

            #region ボードしか受け付けない

            // Non-host elements are rejected before any subtransaction is opened.
            if (!(sourceElement is Autodesk.Revit.DB.HostObject))
                return false;

            #endregion

            bool result = false;

            SubTransaction subTransaction = null;
            try
            {
                // The subtransaction is ended in the finally block whether or not an exception is
                // thrown.
                subTransaction = RevitStructure.BeginUnjoinCuttingElements(sourceElement, new Type[0]);

                Autodesk.Revit.DB.GeometryElement geometryElement;
                Autodesk.Revit.DB.Options geometryOptions = sourceElement.Document.Application.Create.NewGeometryOptions();
                {
                    geometryOptions.DetailLevel = Autodesk.Revit.DB.ViewDetailLevel.Fine;
                }

                geometryElement = sourceElement.get_Geometry(geometryOptions);

                if (geometryElement != null)
                {
                    // Board thickness in millimetres, the sum of all layer widths; it stays 0 when
                    // the type has no compound structure. Example: layers of 0.5 ft and 0.25 ft
                    // sum to 0.75 ft before the conversion.
                    double dimension = 0.0;
                    {
                        Autodesk.Revit.DB.HostObjAttributes type = sourceElement.Document.GetElement(sourceElement.GetTypeId()) as Autodesk.Revit.DB.HostObjAttributes;

                        if (type != null)
                        {
                            Autodesk.Revit.DB.CompoundStructure compoundStructure = type.GetCompoundStructure();

                            if (compoundStructure != null)
                            {
                                for (int i = 0; i < compoundStructure.LayerCount; i++)
                                    dimension += compoundStructure.GetLayerWidth(i);

                                //---------------------------------------------
                                //フィートからミリに変換

                                dimension *= Parameter.Feet2Millimeter;
                            }
                        }
                    }

                    List<Autodesk.Revit.DB.Solid> solidList = new List<Autodesk.Revit.DB.Solid>();
                    List<Autodesk.Revit.DB.Mesh> meshList = new List<Autodesk.Revit.DB.Mesh>();

                    RevitElement.GetSolidAndMeshList(sourceElement, geometryElement, solidList, meshList);

                    //---------------------------------------------

                    List<Autodesk.Revit.DB.Solid> tempSolidList = new List<Autodesk.Revit.DB.Solid>();

                    // SplitVolumes separates disjoint pieces, so each piece gets its own extrusion
                    // or mesh.
                    foreach (Autodesk.Revit.DB.Solid solid in solidList)
                        tempSolidList.AddRange(Autodesk.Revit.DB.SolidUtils.SplitVolumes(solid));

                    // solidList now holds the split pieces, so the opening calculation and the
                    // fallback meshes below use them as well.
                    solidList = tempSolidList;

                    foreach (Autodesk.Revit.DB.Solid solid in tempSolidList)
                    {
                        //---------------------------------------------
                        //Solidがストラクチャになれるかのチャレンジ。

                        bool isStructure = false;

                        // A solid is converted only when its largest upward face is planar;
                        // otherwise it falls through to the mesh added at the end of the loop.
                        Autodesk.Revit.DB.Face largestFaceTop = RevitStructure.GetLargestFace(Point.ZVector, solid);

                        //※ここではXYZBasesを渡してもだめだ。
                        //屋根などでX値が選択されやすくなってしまので、Z値で座標系を明示すること。

                        if (largestFaceTop != null && typeof(PlanarFace).IsInstanceOfType(largestFaceTop))
                        {
                            //---------------------------------------------
                            //ボードの上面と法線ベクトルを取得

                            Point elementUpPoint = RevitPrimitive.GetFaceCenter(largestFaceTop);
                            Point elementUpNormal = RevitPrimitive.GetFaceNormal(largestFaceTop);

                            // Until a bottom face is found, the bottom plane is the top face's
                            // plane with its normal reversed.
                            Point elementPoint = elementUpPoint;
                            Point elementNormal = -elementUpNormal;

                            //---------------------------------------------
                            //一番面積の大きいボードの下面と法線ベクトルを取得

                            //ボードが傾いていると、ボードの上面と下面の中心点を結んだ線が、
                            //ボードの法線ベクトルと一致しない。
                            //それでも問題がでないように、ボードの線分の始点と終点を取得するために、
                            //始点と終点による線分としてボードを作成する。

                            Autodesk.Revit.DB.Face largestFaceBottom = RevitStructure.GetLargestFace(-Point.ZVector, solid);

                            // A bottom face that is missing or not planar leaves the top-face
                            // fallback in place.
                            if (largestFaceBottom != null && typeof(PlanarFace).IsInstanceOfType(largestFaceBottom))
                            {
                                elementPoint = RevitPrimitive.GetFaceCenter(largestFaceBottom);
                                elementNormal = RevitPrimitive.GetFaceNormal(largestFaceBottom);
                            }

                            //---------------------------------------------

                            Point centroidPoint;

                            // ComputeCentroid can throw InternalException; the bottom point then
                            // stands in for the centroid.
                            try
                            {
                                centroidPoint = RevitPrimitive.CreatePoint(solid.ComputeCentroid()) * Parameter.Feet2Millimeter;
                            }
                            catch (Autodesk.Revit.Exceptions.InternalException)
                            {
                                centroidPoint = elementPoint;
                            }

                            //---------------------------------------------

                            RevitLine sweepLine = new RevitLine();

                            // Each end comes from Plane.Project with one face's point and normal,
                            // the centroid and the Z axis, so S belongs to the bottom plane and E
                            // to the top plane.
                            sweepLine.Shape.S = DotCAD.Math.Plane.Project(elementPoint, elementNormal, centroidPoint, Point.ZVector);
                            sweepLine.Shape.E = DotCAD.Math.Plane.Project(elementUpPoint, elementUpNormal, centroidPoint, Point.ZVector);

                            //下面で面が取れなかった場合には、移動して線分を作る。

                            if (largestFaceBottom == null)
                            {
                                // With no bottom face, S lies on the top plane, so it is lowered
                                // by the board thickness; for example, a dimension of 200 moves S
                                // down by 200.
                                Point offsetVector = Point.ZVector * dimension;
                                sweepLine.Shape.S -= offsetVector;
                            }

                            //---------------------------------------------

                            List<PointArray> pointsList = new List<PointArray>();
                            // Each point array built from the top face's edges becomes one profile
                            // and one extrusion.
                            RevitPrimitive.CreateEdgeArrays(largestFaceTop, pointsList, null);

                            foreach (PointArray points in pointsList)
                            {
                                // The profile is placed at the sweep start S and laid in the XY
                                // frame.
                                RevitPolyface profileShape = new RevitPolyface();
                                profileShape.Shape.Point = sweepLine.Shape.S;
                                profileShape.Shape.Normal = Point.ZVector;
                                profileShape.Shape.Vector = Point.XVector;
                                profileShape.Shape.SetPoints(points);

                                RevitSwept sweepShape = (RevitSwept)RevitStructure.CreateStructure(StructureTypes.Extrusion);

                                sweepShape.Profile = profileShape;
                                sweepShape.SweepCurve = sweepLine;

                                //---------------------------------------------
                                //始点と終点の法線ベクトルを使用する。

                                sweepShape.StartSetNormal = elementNormal;
                                // The end normals come from the bottom and top faces, so a sloped
                                // board keeps its face angles at both ends.
                                sweepShape.EndSetNormal = elementUpNormal;

                                //---------------------------------------------

                                structures.Add(sweepShape);
                                isStructure = true;
                            }

                            // A converted solid adds a mesh only in debug mode, flagged Replaced;
                            // a planar-top solid that yields no point arrays is kept as a plain
                            // mesh.
                            if (isStructure)
                            {
                                if (ExportSettings.DebugMustExportSolids)
                                {
                                    RevitMeshes solidMesh = RevitMeshes.Create(sourceElement.Document, solid);
                                    solidMesh.Replaced = true;
                                    geometries.Add(solidMesh);
                                }
                            }
                            else
                            {
                                geometries.Add(RevitMeshes.Create(sourceElement.Document, solid));
                            }

                            // Skips the mesh fallback below, which is only for solids whose top
                            // face is missing or not planar.
                            continue;
                        }

                        geometries.Add(RevitMeshes.Create(sourceElement.Document, solid));
                    }

                    // Set to the first RevitSwept found in structures; it is the reference for the
                    // opening calculation.
                    RevitSwept smallestSweep = null;

                    //---------------------------------------------
                    //単押し出しの距離が０の場合、ボード厚分移動する。

                    foreach (RevitStructure structure in structures)
                    {
                        if (typeof(RevitSwept).IsInstanceOfType(structure))
                        {
                            RevitSwept sweepShape = (RevitSwept)structure;

                            if (smallestSweep == null)
                                smallestSweep = sweepShape;

                            if (typeof(RevitLine).IsInstanceOfType(sweepShape.SweepCurve))
                            {
                                RevitLine sweepLine = (RevitLine)sweepShape.SweepCurve;
                                
                                // A zero-length sweep gets its S placed dimension behind E along
                                // VectorS; this happens, for example, when a non-planar bottom
                                // face left S on the top plane. With a dimension of 0 the sweep
                                // stays zero-length.
                                if (Calc.IsNearZero(sweepLine.Shape.Length()))
                                {
                                    Point offsetVector = sweepLine.VectorS * dimension;
                                    Point resultPoint = sweepLine.Shape.E - offsetVector;
                                    sweepLine.Shape.S = resultPoint;
                                }
                            }
                        }
                    }

                    //---------------------------------------------
                    //同一平面レイヤー上で開口を計算

                    if (smallestSweep != null)
                    {
                        Point surfaceVector = GetSurfaceVector(sourceElement);
                        Point surfaceNormal = GetSurfaceNormal(sourceElement);

                        //---------------------------------------------

                        Point offsetPoint = smallestSweep.SweepCurve.PointE;
                        // Midpoint of the reference sweep; for example, S at z 0 and E at z 200
                        // give a center at z 100.
                        Point centerPoint = (smallestSweep.SweepCurve.PointS + offsetPoint) * 0.5;
                        Dictionary<int, PointArray> values = GetOpenings(sourceElement, centerPoint, surfaceNormal, surfaceVector, solidList, 0);

                        // A null result discards whatever structures and geometries held, then
                        // falls back to one mesh per split solid.
                        if (values == null)
                        {
                            //---------------------------------------------
                            //開口取得失敗。通常の状態に戻す。

                            structures.Clear();
                            geometries.Clear();

                            //---------------------------------------------

                            foreach (Autodesk.Revit.DB.Solid solid in solidList)
                            {
                                geometries.Add(RevitMeshes.Create(sourceElement.Document, solid));
                            }
                        }
                        else
                        {
                            openings = values;
                        }
                    }

                    //---------------------------------------------

                    foreach (Autodesk.Revit.DB.Mesh mesh in meshList)
                    {
                        // Meshes are added after the opening step, so the fallback clear never
                        // removes them.
                        RevitMeshes geometryMeshes = RevitMeshes.Create(sourceElement.Document, mesh);
                        geometries.Add(geometryMeshes);
                    }
                }

                // Success does not require any geometry; a null geometryElement still returns
                // true.
                result = true;
            }
            catch (Exception ex)
            {
                // Any exception is logged against the element and makes initialization fail.
                Debugger.AddError(ex, ex.ToString(), sourceElement);
                return false;
            }
            finally
            {
                if (subTransaction != null)
                    RevitStructure.EndUnjoinCuttingElements(subTransaction);
            }

            return result;
        }
	}

    /// <summary>
    /// Floors reuse the level-board conversion, then flip each sweep line.
    /// </summary>
    public class RevitFloor : RevitLevelBoard
	{
		public RevitFloor()
		{
		}

        public override ElementTypes ElementType
        {
            get { return ElementTypes.Floor; }
        }

		/// <summary>
		/// Floor 設定の初期化
		/// </summary>
		public override bool Initialize(Autodesk.Revit.DB.Element sourceElement)
		{
			if (!base.Initialize(sourceElement))
				return false;

			// Each line sweep is flipped so that it runs from the top plane to the bottom plane,
			// and its profile follows the new start point.
			foreach (RevitStructure structure in structures)
			{
                if (typeof(RevitSwept).IsInstanceOfType(structure))
                {
                    RevitSwept revitSwept = (RevitSwept)structure;

                    if (typeof(RevitLine).IsInstanceOfType(revitSwept.SweepCurve))
                    {
                        RevitLine revitLine = (RevitLine)revitSwept.SweepCurve;

                        //---------------------------------------------
                        //床のみ線を逆返しする。

                        Point temporaryPoint = revitLine.Shape.S;
                        revitLine.Shape.S = revitLine.Shape.E;
                        revitLine.Shape.E = temporaryPoint;

                        //---------------------------------------------

                        Point offsetPoint = revitLine.Shape.S - revitSwept.Profile.CenterPoint;
                        // The profile is moved by the new S minus its centre. Example: S at z 0
                        // and E at z 200 become S at z 200 and E at z 0, and a profile centred at
                        // z 0 rises by 200.
                        revitSwept.Profile.Move(offsetPoint);
                    }
                }
			}

			return true;
		}
	}

    /// <summary>
    /// Ceiling board; all of its behaviour comes from RevitLevelBoard.
    /// </summary>
    public class RevitCeiling : RevitLevelBoard
	{
		public RevitCeiling()
		{
		}

        public override ElementTypes ElementType
        {
            get { return ElementTypes.Ceiling; }
        }
	}

    /// <summary>
    /// Roof board; all of its behaviour comes from RevitLevelBoard.
    /// </summary>
    public class RevitRoof : RevitLevelBoard
	{
		public RevitRoof()
		{
		}

        public override ElementTypes ElementType
        {
            get { return ElementTypes.Roof; }
        }
	}
}
