/*
 * xUnit tests covering three areas. GeometryUtils conversions between Revit feet and millimetre
 * DotCAD points, planes, curves and solids. Debugger's error, warning and exception collection and
 * its log file. The ExportVersion command shown through VersionDialog. The geometry tests check
 * worked values, since 1 ft is 304.8 mm. The Debugger test wraps its calls between Initialize and
 * End, so the shared collections are left empty for other code. The ExportVersion test drives the
 * modal dialog from a timer, because Execute blocks until the dialog closes.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;

namespace SelveFen.Tests
{
    /// <summary>
    /// SelveFen: GeometryUtils' feet/millimetre conversions, Debugger's log and error
    /// collection, and the ExportVersion command.
    /// </summary>
    public class CoreTests
    {
        #region GeometryUtils

        [Fact]
        public void GeometryUtilsConvertsPointsBetweenFeetAndMillimetres()
        {
            // With the flag set, each coordinate is multiplied by 304.8: 1 becomes 304.8, 2
            // becomes 609.6, and -0.5 becomes -152.4.
            DotCAD.Math.Point mm = GeometryUtils.CreatePoint(new XYZ(1, 2, -0.5), true);
            Assert.Equal(304.8, mm.X, 9);
            Assert.Equal(609.6, mm.Y, 9);
            Assert.Equal(-152.4, mm.Z, 9);

            // Reverse direction: 3048 / 304.8 = 10 ft and -152.4 / 304.8 = -0.5 ft.
            XYZ feet = GeometryUtils.CreateXYZ(new DotCAD.Math.Point(3048, -152.4, 0), true);
            Assert.True(feet.IsAlmostEqualTo(new XYZ(10, -0.5, 0), 1e-9));
            // Without the flag nothing is scaled; vectors come out as unit vectors.
            Assert.True(GeometryUtils.CreateXYZ(new DotCAD.Math.Point(2, 0, 0)).IsAlmostEqualTo(new XYZ(2, 0, 0), 1e-9));
            // (0, 0, 5) is normalized to length 1, giving BasisZ.
            Assert.True(GeometryUtils.CreateVectorXYZ(new DotCAD.Math.Point(0, 0, 5)).IsAlmostEqualTo(XYZ.BasisZ, 1e-9));
        }

        [Fact]
        public void GeometryUtilsBuildsRevitPlanesAndCurvesInFeet()
        {
            // The first point acts as the normal and is only normalized, so (0, 0, 3) gives
            // BasisZ. The second is the origin in millimetres, so (304.8, 0, 609.6) gives (1, 0,
            // 2) ft.
            Plane plane = GeometryUtils.CreatePlane(new DotCAD.Math.Point(0, 0, 3), new DotCAD.Math.Point(304.8, 0, 609.6), true);
            Assert.True(plane.Origin.IsAlmostEqualTo(new XYZ(1, 0, 2), 1e-9));
            Assert.True(plane.Normal.IsAlmostEqualTo(XYZ.BasisZ, 1e-9));

            // 609.6 mm becomes an end point 2 ft along X.
            Curve line = GeometryUtils.CreateCurve(new DotCAD.Math.Line(new DotCAD.Math.Point(0, 0, 0), new DotCAD.Math.Point(609.6, 0, 0)), true);
            Assert.True(line.GetEndPoint(1).IsAlmostEqualTo(new XYZ(2, 0, 0), 1e-9));
            // Shorter than Revit's shortest curve (about 0.78 mm): no curve.
            Assert.Null(GeometryUtils.CreateCurve(new DotCAD.Math.Line(new DotCAD.Math.Point(0, 0, 0), new DotCAD.Math.Point(0.5, 0, 0)), true));

            // A 609.6 × 304.8 mm rectangle is 2 × 1 ft. Its four sides sum to 2 + 1 + 2 + 1 = 6
            // ft.
            DotCAD.Math.Rectangle rectangle = new DotCAD.Math.Rectangle { Center = new DotCAD.Math.Point(0, 0, 0), Normal = DotCAD.Math.Point.ZVector, Vector = DotCAD.Math.Point.XVector, Width = 609.6, Height = 304.8 };
            CurveArray sides = GeometryUtils.CreateCurveArray(rectangle, true);
            Assert.Equal(4, sides.Size);
            Assert.Equal(6.0, sides.Cast<Curve>().Sum(c => c.Length), 9);
        }

        [Fact]
        public void GeometryUtilsReadsSolidFacesInMillimetres()
        {
            // A 2 x 1 ft box extruded 3 ft up.
            XYZ[] corners = { XYZ.Zero, new XYZ(2, 0, 0), new XYZ(2, 1, 0), new XYZ(0, 1, 0) };
            CurveLoop loop = CurveLoop.Create(Enumerable.Range(0, 4).Select(i => (Curve)Line.CreateBound(corners[i], corners[(i + 1) % 4])).ToList());
            Solid box = GeometryCreationUtilities.CreateExtrusionGeometry(new[] { loop }, XYZ.BasisZ, 3);
            // The top face is the only one whose normal has Z above 0.5.
            Face top = box.Faces.Cast<Face>().First(f => GeometryUtils.GetFaceNormal(f).Z > 0.5);

            DotCAD.Math.Point center = GeometryUtils.GetFaceCenter(top);
            // The top face spans 0..2 ft by 0..1 ft at height 3 ft. Its centre (1, 0.5, 3) ft is
            // (304.8, 152.4, 914.4) mm.
            Assert.True(center.IsNear(new DotCAD.Math.Point(304.8, 152.4, 914.4)));
            // Every point of the top face lies at Z = 3 ft, so the largest dot product with the Z
            // axis is 914.4 mm.
            Assert.Equal(914.4, GeometryUtils.GetFaceMaxDot(top, DotCAD.Math.Point.ZVector), 9);

            DotCAD.Math.Rectangle section;
            // The box is swept along Z with X as the reference direction. Its cross-section is
            // recognized as a rectangle of 2 × 1 ft, that is 609.6 × 304.8 mm.
            DotCAD.Math.Polyface polyface = GeometryUtils.GetSweptPolyface(box, DotCAD.Math.Point.ZVector, DotCAD.Math.Point.XVector, DotCAD.Math.Point.Empty, true);
            Assert.True(polyface.TryGetRectangle(out section));
            Assert.Equal(609.6, section.Width, 9);
            Assert.Equal(304.8, section.Height, 9);
        }

        #endregion

        #region Debugger

        [Fact]
        public void DebuggerCollectsErrorsPerMessageAndWritesTheLog()
        {
            string userMessage, detailMessage;
            // Initialize must succeed before any Add call. End sits in the finally block, so a
            // failed assertion still releases the collected state.
            Assert.True(Debugger.Initialize("Test", out userMessage, out detailMessage));
            try
            {
                Debugger.AddError("Wall too thin", "Wall A");
                Debugger.AddError("Wall too thin", "Wall B");
                // Adding the same element under the same message a second time is not recorded
                // twice. Elements come back in first-added order: Wall A, then Wall B.
                Debugger.AddError("Wall too thin", "Wall A");
                Debugger.AddWarning("Small gap", "Floor 1");
                Assert.Equal(new[] { "Wall too thin" }, Debugger.GetErrorMessages());
                Assert.Equal(new[] { "Wall A", "Wall B" }, Debugger.GetErrorElements("Wall too thin"));
                Assert.True(Debugger.ContainsErrorMessageOfElement());
                Assert.False(Debugger.ContainsErrorMessageOfSystem());
                Assert.False(Debugger.ContainsExceptionMessageOfSystem());

                Debugger.AddException(new InvalidOperationException("disk full"));
                Assert.True(Debugger.ContainsExceptionMessageOfSystem());

                string target = Path.Combine(Path.GetTempPath(), "core-" + Guid.NewGuid().ToString("N") + ".SyrarioLinkFromRevit");
                string logPath;
                // The log is written beside the target with ".errlog" appended to its name. With
                // the warnings flag false, "Small gap" is left out.
                Assert.True(Debugger.WriteLogFile(target, "Export", false, out logPath, "Errors occurred.", "Warnings only."));
                Assert.Equal(target + ".errlog", logPath);
                string log = File.ReadAllText(logPath);
                File.Delete(logPath);
                Assert.Contains("Errors occurred.", log);
                Assert.Contains("Wall too thin", log);
                Assert.Contains("Wall B", log);
                Assert.Contains("disk full", log);
                Assert.DoesNotContain("Small gap", log);

                // Warnings alone give a log only when warnings are asked for.
                Debugger.ClearErrors();
                Debugger.ClearExceptions();
                // With errors and exceptions cleared, only a warning is left. The call returns
                // false and writes nothing unless warnings are requested.
                Assert.False(Debugger.WriteLogFile(target, "Export", false, out logPath));
                Assert.True(Debugger.WriteLogFile(target, "Export", true, out logPath));
                Assert.Contains("Floor 1", File.ReadAllText(logPath));
                File.Delete(logPath);
            }
            finally
            {
                Debugger.End();
            }
            // After End, the warning collection is empty.
            Assert.Empty(Debugger.GetWarningMessages());
        }

        #endregion

        #region ExportVersion

        [Fact]
        public void ExportVersionShowsTheAddInFilesMajorMinorVersion()
        {
            string shown = null;
            // Execute shows the dialog modally, so this timer polls the open forms every 100 ms.
            // It stops itself once the dialog is found, reads the label, and clicks OK exactly
            // once.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                Form dialog = System.Windows.Forms.Application.OpenForms.Cast<Form>().FirstOrDefault(f => f is VersionDialog);
                if (dialog == null) return;
                timer.Stop();
                shown = dialog.Controls["versionLabel"].Text;
                ((Button)dialog.Controls["okButton"]).PerformClick();
            };
            timer.Start();

            // As the host does: a session with an open model, and the command's Execute.
            string model = Path.Combine(Path.GetTempPath(), "core-" + Guid.NewGuid().ToString("N") + ".rvt");
            // A new metric project is saved to a temporary .rvt file so the UI application can
            // open it as the active document.
            new Autodesk.Revit.ApplicationServices.Application().NewProjectDocument(UnitSystem.Metric).SaveAs(model);
            UIApplication uiApplication = new UIApplication(new Autodesk.Revit.ApplicationServices.Application());
            uiApplication.OpenAndActivateDocument(model);
            string message = "";
            Result result = new ExportVersion().Execute(new ExternalCommandData(uiApplication), ref message, new ElementSet());
            timer.Dispose();
            File.Delete(model);

            Version version = typeof(ExportVersion).Assembly.GetName().Version;
            Assert.Equal(Result.Succeeded, result);
            Assert.NotNull(shown);
            // The label must contain the add-in assembly's Major.Minor version, for example "1.0"
            // for version 1.0.x.x.
            Assert.Contains(version.Major + "." + version.Minor, shown);
        }

        #endregion
    }
}
