/*
 * Computes how far the two ends of a swept element sit back from the ends of its sweep path, and
 * temporarily unjoins elements that cut a source element. The set-back path runs from a sweep
 * curve and solids through GetSetBackFaces, which picks the rearmost face turned against the sweep
 * and the foremost face turned along it. It then goes into the face-based ComputeSetBack, which
 * measures each distance and picks a cut normal; the single-solid overloads only wrap their solid
 * in a list. BeginUnjoinCuttingElements and EndUnjoinCuttingElements are a pair: the first returns
 * a started sub-transaction holding the unjoins, and the second rolls it back.
 */
using Autodesk.Revit.DB;

using DotCAD.Math;
using System;
using System.Collections.Generic;

using SelveFen.Elements;
using SelveFen.Geometries;

using Point = DotCAD.Math.Point;
using Plane = DotCAD.Math.Plane;

namespace SelveFen.UI.Export
{
    /// <summary>
    /// Holds only static helpers; the empty instance constructor carries no state.
    /// </summary>
    public class ExportDocumentStructure
    {
        public ExportDocumentStructure()
        {
        }


        //*****************************
        // 算符後退
        //*****************************
        public static void ComputeSetBack(
            RevitCurve sweepCurve, RevitLoop profile, bool isSweepHorizon, Face startFace, Face endFace,
            out double startSetBack, out Point startSetBackNormal,
            out double endSetBack, out Point endSetBackNormal)
        {
            // Out parameters get defaults first so each is assigned before the branches below
            // overwrite them.
            startSetBack = 0;
            startSetBackNormal = Point.Empty;
            endSetBack = 0;
            endSetBackNormal = Point.Empty;

            Point maxPoint = Point.Empty;
            Point minPoint = Point.Empty;
            // maxPoint receives the point that GetFaceMinDot reports for the start face along
            // VectorS and anchors the start set-back below; pMax and pMin give the face's extent
            // along profile.Vector.
            GeometryUtils.GetFaceMinDot(startFace, sweepCurve.VectorS, out maxPoint);
            double pMax = GeometryUtils.GetFaceMaxDot(startFace, profile.Vector);
            double pMin = GeometryUtils.GetFaceMinDot(startFace, profile.Vector);

            // A face spanning less than 0.875 of the profile width along profile.Vector does not
            // supply the normal, which falls back to the reversed start direction. Example: width
            // 100 and span 80 gives 80 < 87.5, so the normal is -VectorS; a span of 90 uses the
            // face normal instead.
            if (pMax - pMin < profile.Width * 0.875)
            {
                startSetBackNormal = -sweepCurve.VectorS;
            }
            else
            {
                startSetBackNormal = GeometryUtils.GetFaceNormal(startFace);
                // For horizontal sweeps the face normal is rebuilt from only its components along
                // profile.Vector and profile.Normal, then normalized, so any other component is
                // dropped and the result has unit length.
                if (isSweepHorizon)
                {
                    startSetBackNormal
                        = profile.Vector * Point.Dot(startSetBackNormal, profile.Vector)
                        + profile.Normal * Point.Dot(startSetBackNormal, profile.Normal);
                    startSetBackNormal.Normalize();
                }
            }

            // Start set-back is the signed distance of maxPoint from the curve start measured
            // along VectorS. Example: PointS at the origin, VectorS along +X and maxPoint at (3,
            // 2, 0) gives 3; a point behind the start gives a negative value.
            startSetBack = Point.Dot(maxPoint - sweepCurve.PointS, sweepCurve.VectorS);

            // The end mirrors the start: minPoint comes from GetFaceMaxDot along VectorE, and the
            // same width test and projection pick the end normal, which falls back to VectorE
            // rather than its negation.
            GeometryUtils.GetFaceMaxDot(endFace, sweepCurve.VectorE, out minPoint);
            double pMax2 = GeometryUtils.GetFaceMaxDot(endFace, profile.Vector);
            double pMin2 = GeometryUtils.GetFaceMinDot(endFace, profile.Vector);

            if (pMax2 - pMin2 < profile.Width * 0.875)
            {
                endSetBackNormal = sweepCurve.VectorE;
            }
            else
            {
                endSetBackNormal = GeometryUtils.GetFaceNormal(endFace);
                if (isSweepHorizon)
                {
                    endSetBackNormal
                        = profile.Vector * Point.Dot(endSetBackNormal, profile.Vector)
                        + profile.Normal * Point.Dot(endSetBackNormal, profile.Normal);
                    endSetBackNormal.Normalize();
                }
            }

            // Measured along -VectorE from the curve end, so a point beyond the end in the sweep
            // direction yields a negative value and one short of the end a positive value.
            endSetBack = Point.Dot(minPoint - sweepCurve.PointE, -sweepCurve.VectorE);
        }


        //*****************************
        // 算符後退
        //*****************************
        public static void ComputeSetBack(
            RevitCurve sweepCurve, RevitLoop profile, bool isSweepHorizon, List<Solid> solidList,
            out double startSetBack, out Point startSetBackNormal,
            out double endSetBack, out Point endSetBackNormal)
        {
            Face startFace = null;
            Face endFace = null;

            // Face search only succeeds for a straight RevitLine with both end faces found;
            // otherwise the ends get zero set-back and the same axial normals used for narrow
            // faces.
            if (GetSetBackFaces(sweepCurve, solidList, out startFace, out endFace))
            {
                ComputeSetBack(sweepCurve, profile, isSweepHorizon, startFace, endFace,
                    out startSetBack, out startSetBackNormal, out endSetBack, out endSetBackNormal);
            }
            else
            {
                startSetBack = 0;
                startSetBackNormal = -sweepCurve.VectorS;
                endSetBack = 0;
                endSetBackNormal = sweepCurve.VectorE;
            }
        }


        //*****************************
        // 算符後退
        //*****************************
        public static void ComputeSetBack(
            RevitCurve sweepCurve, RevitLoop profile, bool isSweepHorizon, Solid solid,
            out double startSetBack, out Point startSetBackNormal,
            out double endSetBack, out Point endSetBackNormal)
        {
            // Wraps the single solid so the list overload does the work.
            List<Solid> solidList = new List<Solid> { solid };

            ComputeSetBack(sweepCurve, profile, isSweepHorizon, solidList,
                out startSetBack, out startSetBackNormal, out endSetBack, out endSetBackNormal);
        }


        //*****************************
        // 掃く線に垂直な面
        //*****************************
        public static bool GetSetBackFaces(Point sweepCenter, Point sweepVector, List<Solid> solidList, out Face startFace, out Face endFace)
        {
            startFace = null;
            endFace = null;
            // These hold the best distances so far; they only matter once a face is stored,
            // because the null checks accept the first candidate regardless of distance.
            double startSetback = 0.0;
            double endSetback = 0.0;

            foreach (Solid solid in solidList)
            {
                foreach (Face face in solid.Faces)
                {
                    Point normal = GeometryUtils.GetFaceNormal(face);
                    double dp = Point.Dot(normal, sweepVector);
                    // Faces whose normal is nearly perpendicular to the sweep cannot bound either
                    // end and are skipped.
                    if (Calc.IsNearZero(dp)) continue;

                    // Distance is the face center's offset from sweepCenter along sweepVector.
                    // Faces turned against the sweep compete for the start and the lowest distance
                    // wins; faces turned along it compete for the end and the highest wins.
                    // Example: sweep along +X from center 0, start candidates at -5 and -3 pick
                    // -5.
                    double distance = Point.Dot(GeometryUtils.GetFaceCenter(face) - sweepCenter, sweepVector);
                    if (dp < 0.0)
                    {
                        if (startFace is null || distance < startSetback)
                        {
                            startFace = face;
                            startSetback = distance;
                        }
                    }
                    if (dp > 0.0)
                    {
                        if (endFace is null || distance > endSetback)
                        {
                            endFace = face;
                            endSetback = distance;
                        }
                    }
                }
            }

            // An empty list, or solids with no face on one side, leave a face null and report
            // failure; the other out face still holds whatever was found.
            if (startFace is null || endFace is null) return false;

            return true;
        }


        //*****************************
        // 掃く線に垂直な面
        //*****************************
        public static bool GetSetBackFaces(RevitCurve sweepCurve, List<Solid> solidList, out Face startFace, out Face endFace)
        {
            startFace = null;
            endFace = null;
            // Exact type comparison, so only RevitLine itself qualifies; arcs and any subclass
            // return false with null faces.
            if (sweepCurve.GetType() != typeof(RevitLine)) return false;

            // The line's midpoint is the reference for face distances, and VectorS serves as the
            // direction for the whole line.
            Point sweepCenter = (sweepCurve.PointS + sweepCurve.PointE) * 0.5;
            Point sweepVector = sweepCurve.VectorS;

            return GetSetBackFaces(sweepCenter, sweepVector, solidList, out startFace, out endFace);
        }


        //*****************************
        // 掃く線に垂直な面
        //*****************************
        public static bool GetSetBackFaces(Point sweepCenter, Point sweepVector, Solid solid, out Face startFace, out Face endFace)
        {
            // Wraps the single solid so the list overload does the search.
            List<Solid> solidList = new List<Solid> { solid };

            return GetSetBackFaces(sweepCenter, sweepVector, solidList, out startFace, out endFace);
        }


        //*****************************
        // 掃く線に垂直な面
        //*****************************
        public static bool GetSetBackFaces(RevitCurve sweepCurve, Solid solid, out Face startFace, out Face endFace)
        {
            List<Solid> solidList = new List<Solid> { solid };

            return GetSetBackFaces(sweepCurve, solidList, out startFace, out endFace);
        }


        //*****************************
        // 垂直な面のうち最大面
        //*****************************
        public static Face GetLargestFace(Point normal, Solid solid)
        {
            List<Solid> solidList = new List<Solid> { solid };

            return GetLargestFace(normal, solidList);
        }


        //*****************************
        // 垂直な面のうち最大面
        //*****************************
        public static Face GetLargestFace(Point normal, List<Solid> solidList)
        {
            Face targetFace = null;
            double targetArea = 0;
            Plane basePlane = new Plane() { Normal = normal };
            Matrix _W2P = Matrix.ToPlane(normal, normal.Vertical());

            foreach (Solid solid in solidList)
            {
                foreach (Face face in solid.Faces)
                {
                    Point faceNormal = GeometryUtils.GetFaceNormal(face);
                    // Only faces whose normal has a dot product with normal of at least this
                    // threshold count, so faces turned against or across the given direction are
                    // skipped. The largest area wins, ties keep the first face met, and null comes
                    // back when none qualify.
                    if (Point.Dot(faceNormal, normal) < 1.523086712301197e-06) continue;

                    double area = face.Area;
                    if (targetFace is null || area > targetArea)
                    {
                        targetFace = face;
                        targetArea = area;
                    }
                }
            }

            return targetFace;
        }


        //*****************************************
        // JoinされたCuttingElementの分離を行う
        //*****************************************
        public static SubTransaction BeginUnjoinCuttingElements(Element sourceElement, params Type[] elementTypeArr)
        {
            // checkerDepth counts BottleNeckChecker entries not yet left, so the finally block can
            // close whatever is still open, including this outer Enter, on both normal return and
            // exceptions.
            int checkerDepth = 0;
            BottleNeckChecker.Enter();
            checkerDepth++;

            BottleNeckChecker.Enter("-[SubTransaction.Start]");
            checkerDepth++;
            // The sub-transaction starts before any unjoin so all changes land inside it; on
            // success it is returned still open for EndUnjoinCuttingElements.
            SubTransaction subTransaction = new SubTransaction(sourceElement.Document);
            subTransaction.Start();
            checkerDepth--;
            BottleNeckChecker.Leave();

            try
            {
                try
                {
                    bool isRegenerate = false;

                    //sourceElementにJoinされているElement
                    BottleNeckChecker.Enter("-[JoinGeometryUtils.GetJoinedElements]");
                    checkerDepth++;
                    ICollection<ElementId> joinedElementIds = JoinGeometryUtils.GetJoinedElements(sourceElement.Document, sourceElement);
                    checkerDepth--;
                    BottleNeckChecker.Leave();

                    //sourceElementがカットしているElementの分離を行う
                    if (joinedElementIds != null && joinedElementIds.Count > 0)
                    {
                        foreach (ElementId joinedElementId in joinedElementIds)
                        {
                            Element joinedElement = sourceElement.Document.GetElement(joinedElementId);

                            // An empty elementTypeArr accepts every joined element; otherwise the
                            // element must be an instance of at least one listed type.
                            bool isTargetElement = elementTypeArr.Length == 0;
                            if (!isTargetElement)
                            {
                                foreach (Type elementType in elementTypeArr)
                                {
                                    if (elementType.IsInstanceOfType(joinedElement))
                                    {
                                        isTargetElement = true; break;
                                    }
                                }
                            }
                            if (!isTargetElement) continue;

                            bool isCutting = false;
                            try
                            {
                                BottleNeckChecker.Enter("-[JoinGeometryUtils.IsCuttingElementInJoin]");
                                checkerDepth++;
                                // Asks whether the joined element cuts sourceElement in their
                                // join. A Revit ArgumentException counts as not cutting; its Enter
                                // then stays counted in checkerDepth and is closed in the finally
                                // block.
                                isCutting = JoinGeometryUtils.IsCuttingElementInJoin(sourceElement.Document, joinedElement, sourceElement);
                                checkerDepth--;
                                BottleNeckChecker.Leave();
                            }
                            catch (Autodesk.Revit.Exceptions.ArgumentException)
                            {
                                isCutting = false;
                            }

                            if (isCutting) //カットしている
                            {
                                // Only joins where the joined element does the cutting are undone,
                                // and any unjoin marks the document for regeneration.
                                isRegenerate = true;
                                BottleNeckChecker.Enter("-[JoinGeometryUtils.UnjoinGeometry]");
                                checkerDepth++;
                                JoinGeometryUtils.UnjoinGeometry(sourceElement.Document, joinedElement, sourceElement);
                                checkerDepth--;
                                BottleNeckChecker.Leave();
                            }
                        }
                    }

                    // Regenerates once after all unjoins instead of per element, and not at all
                    // when nothing was unjoined.
                    if (isRegenerate)
                    {
                        BottleNeckChecker.Enter("-[Document.Regenerate]");
                        checkerDepth++;
                        sourceElement.Document.Regenerate();
                        checkerDepth--;
                        BottleNeckChecker.Leave();
                    }
                }
                catch (Exception ex)
                {
                    BottleNeckChecker.Enter("-[SubTransaction.RollBack]");
                    checkerDepth++;
                    // Any failure undoes the unjoins before rethrowing, so the caller receives no
                    // transaction to end.
                    subTransaction.RollBack();
                    checkerDepth--;
                    BottleNeckChecker.Leave();
                    throw ex;
                }
            }
            finally
            {
                // On the normal path only the outer Enter remains open, so one Leave runs here.
                for (int i = 0; i < checkerDepth; i++)
                {
                    BottleNeckChecker.Leave();
                }
            }

            return subTransaction;
        }


        //*****************************************
        // JoinされたCuttingElementの分離を行う
        //*****************************************
        public static void EndUnjoinCuttingElements(SubTransaction subTransaction)
        {
            BottleNeckChecker.Enter();
            if (subTransaction is not null)
            {
                // Rolling back rather than committing restores the joins removed by
                // BeginUnjoinCuttingElements; a null transaction is ignored.
                subTransaction.RollBack();
            }
            BottleNeckChecker.Leave();
        }
    }
}
