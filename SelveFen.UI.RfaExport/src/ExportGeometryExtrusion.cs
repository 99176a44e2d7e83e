/*
 * Recognizes two simple solid shapes and turns each into a RevitExtrusion description for export.
 * One shape is a cylinder made of exactly two planar caps plus cylindrical side faces; the other
 * is a box made of six planar faces in three opposite pairs. Create runs the cylinder test and
 * then the box test. The two accept disjoint face sets, because the box test rejects any
 * non-planar face and the cylinder test needs exactly two planar faces, so at most one can match
 * and null means neither did. Each test fills the normal, the in-plane vector, one profile, a
 * positive length and the material color of one face.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using SelveFen.Geometries;
using SelveFen.UI.Export;

namespace SelveFen.UI.RfaExport
{

    /**
     * @class   ExportGeometryExtrusion
     * 
     * @brief   A geometry for exporting families that defined extrusion.
     */
    public class ExportGeometryExtrusion
    {
        /// <summary>
        /// Each test resets its out argument to null on entry, so a failed cylinder test leaves
        /// nothing behind for the box test to inherit.
        /// </summary>
        public static RevitExtrusion Create(Document document, Solid solid)
        {
            RevitExtrusion revitExtrusion = null;
            if (GetCylinderExtrusion(document, solid, out revitExtrusion))
                return revitExtrusion;
            if (GetCubeExtrusion(document, solid, out revitExtrusion))
                return revitExtrusion;
            return null;
        }

        /**
         * Gets the cube extrusion
         * 
         * @param   document        The document.
         * @param   solid           The solid.
         * @param [out] revitExtrusion  The revit extrusion.
         * 
         * @returns True if we can, false if not.
         */
        private static bool GetCubeExtrusion(Document document, Solid solid, out RevitExtrusion revitExtrusion)
        {
            // This is assigned first because an out parameter must be set before any of the early
            // false returns below.
            revitExtrusion = null;

            //----------------------------------------------------------
            // return false if the Plane Face is other than 6
            //----------------------------------------------------------
            List<PlanarFace> planarFaces = new List<PlanarFace>();
            // Any curved face ends the test at once, so only all-planar solids reach the count
            // check; for example, a box with a fillet fails here.
            foreach ( Face face in solid.Faces)
            {
                if (typeof(PlanarFace).IsInstanceOfType(face))
                {                    
                    PlanarFace planarFace = face as PlanarFace;
                    planarFaces.Add(planarFace);
                }
                else
                {
                    return false;
                }
            }
            if (planarFaces.Count != 6)
                return false;

            //----------------------------------------------------------
            // return false if the Plane Face's EdgeLoops other than 1 or Edge other than Line
            //----------------------------------------------------------
            foreach (PlanarFace planarFace in planarFaces)
            {
                // A face with an opening has more than one loop and is rejected; together with the
                // straight-edge test, this limits every face to a single straight-sided polygon.
                if (planarFace.EdgeLoops.Size != 1)
                    return false;
                foreach (EdgeArray edgeArray in planarFace.EdgeLoops)
                {
                    foreach (Edge edge in edgeArray)
                    {
                        if (!typeof(Line).IsInstanceOfType(edge.AsCurve()))
                            return false;
                    }
                }
            }


            //----------------------------------------------------------
            // Face 1 is the center plane.
            // Fase 2 is the parallel to Face 1.
            //----------------------------------------------------------
            PlanarFace faceA = planarFaces[0];
            // faceA is whichever face the solid lists first. The other five are matched against it
            // by normal direction, and each match is taken out of the list so that no face is
            // paired twice.
            DotCAD.Math.Point faceA_Normal = GeometryUtils.CreatePoint(faceA.FaceNormal);
            planarFaces.RemoveAt(0);
            PlanarFace faceB = null;
            foreach (PlanarFace planarFace in planarFaces)
            {
                bool areInOppositeDirections = false;
                if (faceA_Normal.IsParallel(GeometryUtils.CreatePoint(planarFace.FaceNormal), ref areInOppositeDirections))
                {
                    if (areInOppositeDirections)
                    {
                        faceB = planarFace;
                        // Removing from the list being enumerated works only because break follows
                        // at once; advancing the enumerator after the change would throw
                        // InvalidOperationException.
                        planarFaces.Remove(planarFace);
                        break;
                    }
                }
            }
            // Without an opposite face there is no pair of planes to extrude between, so the solid
            // is not treated as a box.
            if (faceB == null)
                return false;

            //----------------------------------------------------------
            // Face 3 is the horizontal plane to Face 1.
            // Fase 4 is the parallel to Face 3.
            //----------------------------------------------------------
            DotCAD.Math.Point faceB_Normal = GeometryUtils.CreatePoint(faceB.FaceNormal);
            PlanarFace faceC = null;
            foreach (PlanarFace planarFace in planarFaces)
            {
                // faceC is the first remaining face whose normal passes IsVertical against faceA's
                // normal, and faceD is the face found opposite to it.
                if (faceA_Normal.IsVertical(GeometryUtils.CreatePoint(planarFace.FaceNormal)))
                {
                    faceC = planarFace;
                    planarFaces.Remove(planarFace);
                    break;
                }
            }
            if (faceC == null)
                return false;

            DotCAD.Math.Point faceC_Normal = GeometryUtils.CreatePoint(faceC.FaceNormal);
            PlanarFace faceD = null;
            foreach (PlanarFace planarFace in planarFaces)
            {
                bool areInOppositeDirections = false;
                if (faceC_Normal.IsParallel(GeometryUtils.CreatePoint(planarFace.FaceNormal), ref areInOppositeDirections))
                {
                    if (areInOppositeDirections)
                    {
                        faceD = planarFace;
                        planarFaces.Remove(planarFace);
                        break;
                    }
                }
            }
            if (faceD == null)
                return false;

            //----------------------------------------------------------
            // Face 5 is the horizontal plane to Face 1.
            // Fase 6 is the parallel to Face 5.
            //----------------------------------------------------------
            DotCAD.Math.Point faceD_Normal = GeometryUtils.CreatePoint(faceD.FaceNormal);
            PlanarFace faceE = null;
            foreach (PlanarFace planarFace in planarFaces)
            {
                // The test is again against faceA, not faceC. Since faceC and faceD are already
                // removed, this picks one of the two faces still left, and faceF must be the other
                // one with an opposite normal.
                if (faceA_Normal.IsVertical(GeometryUtils.CreatePoint(planarFace.FaceNormal)))
                {
                    faceE = planarFace;
                    planarFaces.Remove(planarFace);
                    break;
                }
            }
            if (faceE == null)
                return false;

            DotCAD.Math.Point faceE_Normal = GeometryUtils.CreatePoint(faceE.FaceNormal);
            PlanarFace faceF = null;
            foreach (PlanarFace planarFace in planarFaces)
            {
                bool areInOppositeDirections = false;
                if (faceE_Normal.IsParallel(GeometryUtils.CreatePoint(planarFace.FaceNormal), ref areInOppositeDirections))
                {
                    if (areInOppositeDirections)
                    {
                        faceF = planarFace;
                        planarFaces.Remove(planarFace);
                        break;
                    }
                }
            }
            if (faceF == null)
                return false;
            DotCAD.Math.Point FaceF_Normal = GeometryUtils.CreatePoint(faceF.FaceNormal);

            //----------------------------------------------------------
            // Generate cross section
            //----------------------------------------------------------
            DotCAD.Math.PointArray pointArray = new DotCAD.Math.PointArray();
            // Each edge contributes its start point, so a four-edge loop normally yields the four
            // corners. RemoveSamePoint drops repeats, and anything other than four distinct
            // points, such as a five-sided faceA, rejects the solid.
            foreach (EdgeArray edgeArray in faceA.EdgeLoops)
            {
                foreach (Edge edge in edgeArray)
                {
                    pointArray.Add(GeometryUtils.CreatePoint(edge.AsCurve().GetEndPoint(0), true));
                }
            }
            pointArray.RemoveSamePoint();
            if (pointArray.Count != 4)
                return false;

            revitExtrusion = new RevitExtrusion();
            revitExtrusion.Normal = faceB_Normal;
            // Width and height assume the points follow loop order: width is |p1 - p0| along
            // Vector and height is |p2 - p1|. For example, corners (0,0), (200,0), (200,100),
            // (0,100) give Vector (1,0), width 200 and height 100.
            revitExtrusion.Vector = (pointArray[1] - pointArray[0]).UnitVector();

            {
                RevitRectangle revitRectangle = new RevitRectangle();
                revitRectangle.Shape.Center = pointArray.CenterPoint;
                revitRectangle.Shape.Normal = revitExtrusion.Normal;
                revitRectangle.Shape.Vector = revitExtrusion.Vector;
                revitRectangle.Shape.Width = (pointArray[1] - pointArray[0]).Length();
                revitRectangle.Shape.Height = (pointArray[2] - pointArray[1]).Length();
                revitExtrusion.Profiles.Add(revitRectangle);
            }
            // PlanarFace.Origin is a point on each plane, so projecting the difference of the two
            // origins onto Normal gives the distance between the parallel planes, wherever those
            // points lie. For example, origins (0,0,0) and (50,80,300) with Normal (0,0,1) give
            // 300.
            revitExtrusion.Length = DotCAD.Math.Point.Dot(GeometryUtils.CreatePoint(faceB.Origin, true) - GeometryUtils.CreatePoint(faceA.Origin, true), revitExtrusion.Normal);
            // The sign depends on which way Normal points relative to faceA and faceB, so the
            // value is flipped to keep Length positive; a dot product of -300 becomes 300.
            if(revitExtrusion.Length < 0.0)
            {
                revitExtrusion.Length = -revitExtrusion.Length;
            }
            // Only faceA's material is read; the other five faces are not checked for a different
            // material.
            revitExtrusion.SetMaterialColor(ExportDocumentContents.GetMaterialColor(document, faceA.MaterialElementId));

            return true;
        }

        /**
         * Gets the cylinder extrusion
         * 
         * @param   document        The document.
         * @param   solid           The solid.
         * @param [out] revitExtrusion  The revit extrusion.
         * 
         * @returns True if we can, false if not.
         */
        private static bool GetCylinderExtrusion(Document document, Solid solid, out RevitExtrusion revitExtrusion)
        {
            revitExtrusion = null;

            //----------------------------------------------------------
            // return false if the Planar Face is other than 2 or there is no Cylindrical Face
            //----------------------------------------------------------
            List<PlanarFace> planarFaces = new List<PlanarFace>();
            List<CylindricalFace> cylindricalFaces = new List<CylindricalFace>();
            // Only planar and cylindrical faces are allowed; any other face type, such as a cone,
            // ends the test.
            foreach (Face face in solid.Faces)
            {
                if (typeof(PlanarFace).IsInstanceOfType(face))
                {
                    PlanarFace planarFace = face as PlanarFace;
                    planarFaces.Add(planarFace);
                }
                else if (typeof(CylindricalFace).IsInstanceOfType(face))
                {
                    CylindricalFace cylindricalFace = face as CylindricalFace;
                    cylindricalFaces.Add(cylindricalFace);
                }
                else
                {
                    return false;
                }
            }
            // Exactly two flat caps are required, but any number of cylindrical faces is accepted;
            // only the first cylindrical face is read below.
            if (planarFaces.Count != 2 || cylindricalFaces.Count == 0)
                return false;
            // Each cap must have a single loop, so a hollow tube, whose caps have both an inner
            // and an outer loop, is rejected.
            if (planarFaces[0].EdgeLoops.Size != 1 || planarFaces[1].EdgeLoops.Size != 1)
                return false;

            revitExtrusion = new RevitExtrusion();
            // The axis of the first cylindrical face becomes the extrusion Normal, and its
            // Vertical() supplies the in-plane reference Vector for the circle profile.
            revitExtrusion.Normal = GeometryUtils.CreatePoint(cylindricalFaces[0].Axis);
            revitExtrusion.Vector = revitExtrusion.Normal.Vertical();            
            
            {
                RevitCircle revitCircle = new RevitCircle();
                revitCircle.Shape.Center = GeometryUtils.CreatePoint(cylindricalFaces[0].Origin, true);
                revitCircle.Shape.Normal = revitExtrusion.Normal;
                revitCircle.Shape.Vector = revitExtrusion.Vector;
                // The radius is the length of the vector returned by get_Radius(0), multiplied by
                // DesignContents.UnitInMillimeter.
                revitCircle.Shape.Radius = cylindricalFaces[0].get_Radius(0).GetLength() * DesignContents.UnitInMillimeter;
                revitExtrusion.Profiles.Add(revitCircle);
            }
            // As with the box, projecting the difference of the cap origins onto the axis gives
            // the cap-to-cap distance. For example, origins (0,0,10) and (0,0,0) with axis (0,0,1)
            // give -10, which is made positive below.
            revitExtrusion.Length = DotCAD.Math.Point.Dot(GeometryUtils.CreatePoint(planarFaces[1].Origin, true) - GeometryUtils.CreatePoint(planarFaces[0].Origin, true), revitExtrusion.Normal);
            if (revitExtrusion.Length < 0.0)
            {
                revitExtrusion.Length = -revitExtrusion.Length;
            }

            // The color comes from the first cylindrical face, not from either cap.
            revitExtrusion.SetMaterialColor(ExportDocumentContents.GetMaterialColor(document, cylindricalFaces[0].MaterialElementId));

            return true;
        }
    }
}
