/*
 * Builds one geometry of every kind, writes them to a stream, reads them back and compares them,
 * then checks moving, rotating, nearness and tessellation. The builder helpers return a new object
 * on every call, so a test can move or rotate one without touching another. EveryKind joins them
 * in a fixed order, and the tests pick items from it by index.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DotCAD.Math;
using SelveFen.Geometries;
using Xunit;

namespace SelveFen.Tests
{
    /// <summary>
    /// The geometry library (SelveFen.Geometries): the file format (every kind written and read back through the
    /// factory) and the rules export and import rely on.
    /// </summary>
    public class GeometryTests
    {
        /// <summary>
        /// Z and X are the unit vectors used as normal and reference direction throughout.
        /// </summary>
        private static readonly Point Z = new Point(0, 0, 1);
        private static readonly Point X = new Point(1, 0, 0);

        private static RevitLine Line(double x0, double y0, double x1, double y1)
        {
            RevitLine line = new RevitLine();
            line.Shape.S = new Point(x0, y0, 0);
            line.Shape.E = new Point(x1, y1, 0);
            return line;
        }

        private static RevitArc Arc(double startAngle, double sweepAngle)
        {
            RevitArc arc = new RevitArc();
            // Every arc lies in the XY plane with centre (100,0,0) and radius 50, measured from X,
            // so angle 0 is the point (150,0,0).
            arc.Shape.Center = new Point(100, 0, 0);
            arc.Shape.Normal = Z;
            arc.Shape.Vector = X;
            arc.Shape.Radius = 50;
            // Angles are in degrees, as the 90-degree tessellation below shows.
            arc.Shape.StartAngle = startAngle;
            arc.Shape.SweepAngle = sweepAngle;
            return arc;
        }

        private static RevitRectangle Rectangle()
        {
            RevitRectangle rectangle = new RevitRectangle();
            rectangle.Shape.Center = new Point(10, 20, 0);
            rectangle.Shape.Normal = Z;
            rectangle.Shape.Vector = X;
            rectangle.Shape.Width = 200;
            rectangle.Shape.Height = 100;
            return rectangle;
        }

        private static RevitCircle Circle()
        {
            RevitCircle circle = new RevitCircle();
            circle.Shape.Center = new Point(0, 0, 5);
            circle.Shape.Normal = Z;
            circle.Shape.Vector = X;
            circle.Shape.Radius = 30;
            return circle;
        }

        private static RevitCurveLoop CurveLoop()
        {
            // A half disc: the diameter from (150,0) back to (50,0), then the arc over the top.
            RevitCurveLoop loop = new RevitCurveLoop();
            // The arc from 0 to 180 ends at (50,0), where the line starts; the line runs back to
            // (150,0), so the loop closes.
            loop.Curves.Add(Arc(0, 180));
            loop.Curves.Add(Line(50, 0, 150, 0));
            return loop;
        }

        private static RevitPolygonMesh PolygonMesh()
        {
            RevitPolygonMesh polygonMesh = new RevitPolygonMesh();
            RevitPolygonMesh.Mesh mesh = new RevitPolygonMesh.Mesh();
            // This colour is checked again after the round trip.
            mesh.MaterialColor = 0x00FF8000;
            mesh.Vertexs.Add(new Point(0, 0, 0));
            mesh.Vertexs.Add(new Point(100, 0, 0));
            mesh.Vertexs.Add(new Point(0, 100, 0));
            mesh.Vertexs.Add(new Point(10, 10, 0));
            RevitPolygonMesh.Mesh.Face face = new RevitPolygonMesh.Mesh.Face(mesh);
            face.Add(0);
            face.Add(1);
            face.Add(2);
            // The inside list adds one inside loop to the face; after reading, CountOfInside is 1.
            face.AddInside(new List<int> { 3, 3, 3 });
            mesh.Faces.Add(face);
            polygonMesh.Meshes.Add(mesh);
            polygonMesh.Replaced = true;
            return polygonMesh;
        }

        private static RevitExtrusion Extrusion()
        {
            RevitExtrusion extrusion = new RevitExtrusion();
            extrusion.BasePoint = new Point(10, 20, 0);
            extrusion.Normal = Z;
            extrusion.Vector = X;
            extrusion.Length = 300;
            extrusion.Profiles.Add(Rectangle());
            extrusion.SetMaterialColor(0x123456);
            // The extrusion carries a mesh, so the round trip and Move have to handle the nested
            // geometry as well.
            extrusion.OriginalMesh = PolygonMesh();
            return extrusion;
        }

        /// <summary>One geometry of every kind the format knows.</summary>
        private static List<RevitGeometry> EveryKind()
        {
            RevitEllipseArc ellipseArc = new RevitEllipseArc();
            ellipseArc.Shape.Center = new Point(1, 2, 3);
            ellipseArc.Shape.Normal = Z;
            ellipseArc.Shape.Vector = X;
            ellipseArc.Shape.XRadius = 40;
            ellipseArc.Shape.YRadius = 20;
            ellipseArc.Shape.StartAngle = 10;
            ellipseArc.Shape.SweepAngle = 90;

            RevitNurbSpline nurbSpline = new RevitNurbSpline();
            nurbSpline.Add(new Point(0, 0, 0), 1);
            nurbSpline.Add(new Point(50, 80, 0), 0.5);
            nurbSpline.Add(new Point(100, 0, 0), 1);

            RevitPolyLine polyLine = new RevitPolyLine();
            polyLine.Add(new Point(0, 0, 0));
            polyLine.Add(new Point(10, 0, 0));
            polyLine.Add(new Point(10, 10, 0));

            RevitText text = new RevitText();
            text.Text = "FD-1";
            text.Font = "Arial";
            text.Size = 3.5;
            text.HorizontalAlignment = "Center";
            text.BasePoint = new Point(5, 5, 0);
            text.Normal = Z;

            RevitPolyface polyface = new RevitPolyface();
            polyface.Shape.Point = new Point(0, 0, 100);
            polyface.Shape.Normal = Z;
            polyface.Shape.Vector = X;
            polyface.Shape.Vertexs.Add(new Point2D(0, 0));
            polyface.Shape.Vertexs.Add(new Point2D(60, 0));
            polyface.Shape.Vertexs.Add(new Point2D(0, 30));

            RevitShapeOfHType shapeOfH = new RevitShapeOfHType();
            shapeOfH.Shape.BasePoint = new Point(0, 0, 0);
            shapeOfH.Shape.Normal = Z;
            shapeOfH.Shape.Vector = X;
            shapeOfH.Shape.Width = 200;
            shapeOfH.Shape.Height = 400;
            shapeOfH.Shape.FlangeWidth = 8;
            shapeOfH.Shape.FlangeHeight = 13;

            RevitShapeOfOType shapeOfO = new RevitShapeOfOType();
            shapeOfO.Shape.BasePoint = new Point(0, 0, 0);
            shapeOfO.Shape.Normal = Z;
            shapeOfO.Shape.Vector = X;
            shapeOfO.Shape.Width = 150;
            shapeOfO.Shape.Height = 100;
            shapeOfO.Shape.FlangeThickness = 6;

            RevitEllipse ellipse = new RevitEllipse();
            ellipse.Shape.Center = new Point(0, 0, 0);
            ellipse.Shape.Normal = Z;
            ellipse.Shape.Vector = X;
            ellipse.Shape.XRadius = 30;
            ellipse.Shape.YRadius = 10;

            RevitRevolution revolution = new RevitRevolution();
            revolution.BasePoint = new Point(0, 0, 0);
            revolution.Normal = Z;
            revolution.Vector = X;
            revolution.RotatePoint = new Point(0, 0, 0);
            revolution.RotateAxis = new Point(0, 1, 0);
            revolution.StartAngle = 0;
            revolution.SweepAngle = 270;
            revolution.Profiles.Add(Circle());

            RevitBlend blend = new RevitBlend();
            blend.Normal = Z;
            blend.ProfileOfLower = Rectangle();
            blend.ProfileOfUpper = Circle();

            RevitSweep sweep = new RevitSweep();
            sweep.BasePoint = new Point(100, 0, 0);
            sweep.Normal = X;
            sweep.Vector = new Point(0, 1, 0);
            sweep.Profiles.Add(Circle());
            sweep.SweepPaths.Add(Line(100, 0, 200, 0));
            sweep.SweepPaths.Add(Arc(0, 90));

            RevitSweptBlend sweptBlend = new RevitSweptBlend();
            sweptBlend.BasePoint = new Point(0, 0, 0);
            sweptBlend.Normal = Z;
            sweptBlend.Vector = X;
            sweptBlend.SweepPath = Arc(30, 60);
            sweptBlend.ProfileOfLower = Rectangle();
            sweptBlend.ProfileOfUpper = Rectangle();

            RevitFilledRegion filledRegion = new RevitFilledRegion();
            filledRegion.Filled = true;
            filledRegion.Profiles.Add(CurveLoop());

            RevitSolids solids = new RevitSolids();
            solids.Add(Extrusion());
            // The void is a clone, so the solids do not share the blend object that also stands in
            // the list.
            solids.VoidAdd(blend.Clone() as RevitSolid);

            // The order fixes the indices the tests use: 5 text, 10 H shape, 13 mesh, 14
            // extrusion, 17 sweep.
            return new List<RevitGeometry>
            {
                Line(0, 0, 100, 50), Arc(0, 90), ellipseArc, nurbSpline, polyLine, text, CurveLoop(), polyface,
                Rectangle(), Circle(), shapeOfH, shapeOfO, ellipse, PolygonMesh(), Extrusion(), revolution,
                blend, sweep, sweptBlend, filledRegion, solids,
            };
        }

        [Fact]
        public void EveryKindIsWrittenAndReadBackThroughTheFactory()
        {
            List<RevitGeometry> kinds = EveryKind();
            HashSet<GeometryTypes> covered = new HashSet<GeometryTypes>();
            RevitGeometries geometries = new RevitGeometries();
            foreach (RevitGeometry geometry in kinds)
            {
                covered.Add(geometry.GeometryType);
                geometries.Add(geometry);
            }
            // Every kind the factory creates is covered.
            foreach (GeometryTypes type in Enum.GetValues(typeof(GeometryTypes)))
            {
                // A kind is in the list exactly when the factory creates something for it.
                Assert.Equal(RevitGeometry.CreateGeometry(type) != null, covered.Contains(type));
            }
            RevitGeometryVisibility visibility = new RevitGeometryVisibility();
            visibility.IsShownInFine = false;
            // Only the first geometry gets a visibility, so the second reads back with none.
            kinds[0].SetVisibility(visibility);

            MemoryStream stream = new MemoryStream();
            geometries.Write(new BinaryWriter(stream), FileFormat.Version_4_3);
            stream.Position = 0;
            RevitGeometries read = new RevitGeometries();
            read.Read(new BinaryReader(stream), FileFormat.Version_4_3);

            // The reader must use up exactly the bytes the writer wrote.
            Assert.Equal(stream.Length, stream.Position);
            Assert.Equal(kinds.Count, read.Count);
            for (int i = 0; i < kinds.Count; i++)
            {
                Assert.Equal(kinds[i].GetType(), read[i].GetType());
                // With true, IsNearGeometry compares position as well as shape.
                Assert.True(kinds[i].IsNearGeometry(read[i], true), kinds[i].GetType().Name);
            }
            // The collection as a whole must also compare near.
            Assert.True(read.IsNearGeometry(geometries, true));
            Assert.False(read[0].GetVisibility().IsShownInFine);
            Assert.Null(read[1].GetVisibility());
            Assert.Equal(0x123456u, ((RevitSolid)read[14]).MaterialColor);
            Assert.Equal(0x00FF8000u, ((RevitSolid)read[14]).OriginalMesh.MaterialColor);
            Assert.Equal("FD-1", ((RevitText)read[5]).Text);
            Assert.Equal(1, ((RevitPolygonMesh)read[13]).Meshes[0].Faces[0].CountOfInside);

            // A file older than 1024 carries no polyline or filled region, and no visibility.
            stream = new MemoryStream();
            // The same collection is written again in the older format.
            geometries.Write(new BinaryWriter(stream), FileFormat.Version_3_2);
            stream.Position = 0;
            read = new RevitGeometries();
            read.Read(new BinaryReader(stream), FileFormat.Version_3_2);
            Assert.Equal(stream.Length, stream.Position);
            // Polyline and filled region are dropped, so two fewer geometries come back.
            Assert.Equal(kinds.Count - 2, read.Count);
            // The visibility set on the first geometry is not kept in this format.
            Assert.Null(read[0].GetVisibility());
        }

        [Fact]
        public void MoveRotateAndNearnessWithAndWithoutPosition()
        {
            RevitExtrusion extrusion = Extrusion();
            RevitExtrusion moved = (RevitExtrusion)extrusion.Clone();
            // The clone is moved 500 up in Z.
            moved.Move(new Point(0, 0, 500));

            // The clone moves alone: base point, profiles and original mesh; the source stays.
            Assert.True(moved.BasePoint.IsNear(new Point(10, 20, 500)));
            Assert.True(((RevitRectangle)moved.Profiles[0]).Shape.Center.IsNear(new Point(10, 20, 500)));
            // The mesh vertex (100,0,0) moves to (100,0,500).
            Assert.True(moved.OriginalMesh.Meshes[0].Vertexs[1].IsNear(new Point(100, 0, 500)));
            Assert.True(extrusion.BasePoint.IsNear(new Point(10, 20, 0)));

            // Curves and loops: near in shape after a move, but not in position.
            List<RevitGeometry> shapes = new List<RevitGeometry> { Arc(0, 90), Circle(), CurveLoop(), PolygonMesh(), Line(0, 0, 100, 50), EveryKind()[10] };
            foreach (RevitGeometry shape in shapes)
            {
                RevitGeometry copy = shape.Clone();
                copy.Move(new Point(7, -3, 2));
                // With false, position is ignored, so the moved copy still matches.
                Assert.True(shape.IsNearGeometry(copy, false), shape.GetType().Name);
                Assert.False(shape.IsNearGeometry(copy, true), shape.GetType().Name);
                // A different shape never compares near, with or without position.
                Assert.False(shape.IsNearGeometry(Rectangle(), false));
            }
            // Same centre and radius but a different sweep is not near.
            Assert.False(Arc(0, 90).IsNearGeometry(Arc(0, 180), false));

            // A quarter turn about Z through the origin takes the arc's centre (100,0,0) to (0,100,0)
            // and its start direction with it.
            RevitArc arc = Arc(0, 90);
            // The rotation is 90 degrees about Z through the origin.
            arc.Rotate(Matrix.RotationV(Z, 90));
            Assert.True(arc.Shape.Center.IsNear(new Point(0, 100, 0)));
            // The start point (150,0,0) turns to (0,150,0).
            Assert.True(arc.PointS.IsNear(new Point(0, 150, 0)));

            RevitSweep sweep = (RevitSweep)EveryKind()[17];
            sweep.Rotate(Matrix.RotationV(Z, 90));
            // The sweep's normal X turns to Y.
            Assert.True(sweep.Normal.IsNear(new Point(0, 1, 0)));
            // The first path's end (200,0,0) turns to (0,200,0).
            Assert.True(sweep.SweepPaths[0].PointE.IsNear(new Point(0, 200, 0)));
        }

        [Fact]
        public void TessellateOfArcsAndLoops()
        {
            // 90 degrees in 10 degree steps: 10 points from S to E, all on the circle.
            PointArray arcPoints = Arc(0, 90).Tessellate();
            // 90 / 10 = 9 steps, so there are 10 points counting both ends.
            Assert.Equal(10, arcPoints.Count);
            Assert.True(arcPoints[0].IsNear(new Point(150, 0, 0)));
            Assert.True(arcPoints[9].IsNear(new Point(100, 50, 0)));
            foreach (Point point in arcPoints)
            {
                // Every point lies at distance 50 from the centre.
                Assert.True(Calc.IsNearValue(point.Distance(new Point(100, 0, 0)), 50));
            }

            // The half disc: 19 arc points, then the diameter's end; its start repeats the arc's
            // end and is given once. Its normal follows the winding.
            RevitCurveLoop loop = CurveLoop();
            PointArray loopPoints = loop.Tessellate();
            // The arc gives 19 points (180 / 10 + 1), and the line adds only its end: 20.
            Assert.Equal(20, loopPoints.Count);
            // Index 18 is the arc's last point (50,0,0) and index 19 the line's end (150,0,0).
            Assert.True(loopPoints[18].IsNear(new Point(50, 0, 0)));
            Assert.True(loopPoints[19].IsNear(new Point(150, 0, 0)));
            // The arc runs counterclockwise seen from +Z, so the normal is Z.
            Assert.True(loop.Normal.IsNear(Z));

            // A circle closes on its first point.
            PointArray circlePoints = Circle().Tessellate();
            // The first and last points coincide.
            Assert.True(circlePoints[0].IsNear(circlePoints[circlePoints.Count - 1]));
            // At 10-degree steps index 9 is 90 degrees: radius 30 along Y at height 5.
            Assert.True(circlePoints[9].IsNear(new Point(0, 30, 5)));
        }
    }
}
