using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using SelveFen.Documents;
using SelveFen.UI.Import;
using Xunit;

namespace SelveFen.Tests
{
    /// <summary>
    /// 009 (SelveFen.UI.Import): Import and ImportCommandAvailability, started as the host starts
    /// them on the sample model with the sample ToRevit file (dialogs answered as a user would),
    /// then the rules the import rests on.
    /// </summary>
    public class ImportTests : IDisposable
    {
        private readonly string folder;

        public ImportTests()
        {
            folder = Path.Combine(Path.GetTempPath(), "import-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The per-user settings folder (%LOCALAPPDATA%, $XDG_DATA_HOME under Mono) is the test's own.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
        }

        public void Dispose()
        {
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }

        #region Host and user

        private static string Sample(string name, [System.Runtime.CompilerServices.CallerFilePath] string source = "")
        {
            string directory = Path.GetDirectoryName(source);
            while (!File.Exists(Path.Combine(directory, "stubs", "Revit", "samples", name)))
                directory = Path.GetDirectoryName(directory);
            return Path.Combine(directory, "stubs", "Revit", "samples", name);
        }

        /// <summary>Runs Import on the sample model as the host does; the TaskDialogs' texts go to output.</summary>
        private static Result Run(out Document document, out string output, bool viewerMode = false)
        {
            UIApplication uiApplication = new UIApplication(new Autodesk.Revit.ApplicationServices.Application());
            uiApplication.IsViewerModeActive = viewerMode;
            document = uiApplication.OpenAndActivateDocument(Sample("sample.rvt.xml")).Document;
            string message = "";
            TextWriter console = Console.Out;
            StringWriter writer = new StringWriter();
            Console.SetOut(writer);
            try
            {
                Result result = new SelveFen.UI.Import.Import().Execute(new ExternalCommandData(uiApplication), ref message, new ElementSet());
                output = writer + message;
                return result;
            }
            finally
            {
                Console.SetOut(console);
            }
        }

        /// <summary>Answers the open dialogs every 100 ms with the first handler that takes one.</summary>
        private static System.Windows.Forms.Timer Answer(Func<Form, bool> handler)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                foreach (Form form in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToArray())
                    if (handler(form)) return;
            };
            timer.Start();
            return timer;
        }

        private static IEnumerable<T> Controls<T>(Control parent) where T : Control
        {
            foreach (Control control in parent.Controls)
            {
                if (control is T) yield return (T)control;
                foreach (T child in Controls<T>(control)) yield return child;
            }
        }

        /// <summary>The import's open dialog (Mono's managed file dialog): types the name, then Open, or Cancel when null.</summary>
        private static bool Open(Form form, string fileName)
        {
            if (form.Text != "Syrario Import" || form is ImportSettingsDialog) return false;
            Button open = Controls<Button>(form).FirstOrDefault(b => b.Text == "Open");
            if (open == null) return false;
            if (fileName == null)
            {
                Controls<Button>(form).First(b => b.Text == "Cancel").PerformClick();
                return true;
            }
            Controls<ComboBox>(form).First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = fileName;
            open.PerformClick();
            return true;
        }

        private static bool Click(Form form, string name)
        {
            Controls<Button>(form).First(b => b.Name == name).PerformClick();
            return true;
        }

        private static double Size(MEPCurve curve)
        {
            return curve.get_Parameter(curve is Pipe ? BuiltInParameter.RBS_PIPE_DIAMETER_PARAM : BuiltInParameter.RBS_CURVE_WIDTH_PARAM).AsDouble();
        }

        private static int Count(Document document)
        {
            return new FilteredElementCollector(document).WhereElementIsNotElementType().Count();
        }

        private static string SyrarioGuid(Element element)
        {
            return element.get_Parameter(SelveFen.Application.ParameterGUIDOfSyrarioGUID)?.AsString();
        }

        #endregion

        #region Jobs

        [Fact]
        public void ImportCreatesTheFileContentsAndCancelChangesNothing()
        {
            string fileName = Sample("sample.SyrarioLinkToRevit");
            var shown = new List<string>();
            int step = 0;
            var timer = Answer(form =>
            {
                if (form is ImportMappingDialog || form is ImportViewScheduleParameterSettingDialog)
                {
                    shown.Add(form.GetType().Name);
                    step++;
                    return Click(form, "cancelButton");
                }
                var dialog = form as ImportSettingsDialog;
                if (dialog == null) return Open(form, fileName);
                if (step == 4) return Click(dialog, "okButton");
                if (step % 2 == 1) return false;
                // The mapping dialogs are modal: opened after this tick, answered by the next ones.
                string button = step++ == 0 ? "mappingButton" : "scheduleButton";
                dialog.BeginInvoke(new Action(() => Click(dialog, button)));
                return true;
            });
            Result result = Run(out Document document, out string output);
            timer.Dispose();

            Assert.Equal(Result.Succeeded, result);
            Assert.Equal(new[] { "ImportMappingDialog", "ImportViewScheduleParameterSettingDialog" }, shown);
            // Each duct and pipe of the file stands again where the sample's own does, with its size,
            // its Syrario GUID, and connected through the fitting created between them.
            foreach (var pair in new[] { (830L, typeof(Duct)), (831L, typeof(Duct)), (840L, typeof(Pipe)), (841L, typeof(Pipe)) })
            {
                MEPCurve original = (MEPCurve)document.GetElement(new ElementId(pair.Item1));
                MEPCurve created = new FilteredElementCollector(document).OfClass(pair.Item2).Cast<MEPCurve>()
                    .Single(c => SyrarioGuid(c) == "5f1e0000-0000-4000-8000-000000000" + pair.Item1);
                Line expected = (Line)((LocationCurve)original.Location).Curve, actual = (Line)((LocationCurve)created.Location).Curve;
                // the same segment; the file runs each route from its connector S
                Assert.True(expected.GetEndPoint(0).IsAlmostEqualTo(actual.GetEndPoint(1)) && expected.GetEndPoint(1).IsAlmostEqualTo(actual.GetEndPoint(0)));
                Assert.Equal(Size(original), Size(created), 6);
                Connector connected = created.ConnectorManager.Connectors.Cast<Connector>().Single(c => c.IsConnected);
                FamilyInstance fitting = (FamilyInstance)connected.AllRefs.Cast<Connector>().Single().Owner;
                Assert.Equal("5f1e0000-0000-4000-8000-000000000" + (pair.Item1 < 840 ? 832 : 842), SyrarioGuid(fitting));
            }
            // The part no route connects to becomes a generated family, placed 3 m off the duct elbow.
            FamilyInstance unit = new FilteredElementCollector(document).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Single(f => SyrarioGuid(f) == "5f1e0000-0000-4000-8000-000000000870");
            Assert.Equal("Fan Unit", unit.Symbol.Family.Name);
            XYZ elbow = ((LocationPoint)((FamilyInstance)document.GetElement(new ElementId(832))).Location).Point;
            Assert.True(((LocationPoint)unit.Location).Point.IsAlmostEqualTo(elbow + new XYZ(3000, 3000, 0) * SelveFen.Constants.MmToFeet));
            Assert.Equal(2, new FilteredElementCollector(document).OfClass(typeof(Space)).Count());

            // Cancel in the settings dialog, and in the file dialog, change nothing.
            int count = Count(document);
            timer = Answer(form => form is ImportSettingsDialog ? Click(form, "cancelButton") : Open(form, fileName));
            Assert.Equal(Result.Cancelled, Run(out document, out output));
            timer.Dispose();
            Assert.Equal(Count(new UIApplication(new Autodesk.Revit.ApplicationServices.Application()).OpenAndActivateDocument(Sample("sample.rvt.xml")).Document), Count(document));
            bool asked = false;
            timer = Answer(form => form is ImportSettingsDialog ? asked = true : Open(form, null));
            Assert.Equal(Result.Cancelled, Run(out document, out output));
            timer.Dispose();
            Assert.False(asked);
        }

        [Fact]
        public void ImportIsAvailableForProjectsOnly()
        {
            var availability = new ImportCommandAvailability();
            var uiApplication = new UIApplication(new Autodesk.Revit.ApplicationServices.Application());
            Assert.False(availability.IsCommandAvailable(uiApplication, new CategorySet()));
            uiApplication.OpenAndActivateDocument(Sample("sample.rvt.xml"));
            Assert.True(availability.IsCommandAvailable(uiApplication, new CategorySet()));
            uiApplication.OpenAndActivateDocument(Sample(Path.Combine("families", "GenericModel-Normal.rfa")));
            Assert.False(availability.IsCommandAvailable(uiApplication, new CategorySet()));
        }

        #endregion

        #region Rules

        [Fact]
        public void AFileOfAnotherKindOrANewerVersionGivesItsMessageAndChangesNothing()
        {
            RevitFile sample = new RevitFile(Path.Combine(folder, "read"));
            Assert.Equal(RevitFileLoadErrorNo.Success, sample.Load(Sample("sample.SyrarioLinkToRevit"), RevitFileType.Import));
            string fromRevit = Path.Combine(folder, "other.SyrarioLinkToRevit");
            sample.Save(fromRevit, RevitFileType.FromRevit, 0x0405);
            string newer = Path.Combine(folder, "newer.SyrarioLinkToRevit");
            sample.Save(newer, RevitFileType.ToRevit, 0x0406);

            foreach (var file in new[] { (fromRevit, "This file is not a Syrario Link ToRevit file."), (newer, "written by a newer version") })
            {
                var timer = Answer(form => form is ImportSettingsDialog ? Click(form, "okButton") : Open(form, file.Item1));
                Assert.Equal(Result.Failed, Run(out Document document, out string output));
                timer.Dispose();
                Assert.Contains(file.Item2, output);
                if (file.Item1 == newer) Assert.Contains("Supported specification version: 2.5\nFile specification version: 2.6", output);
                Assert.Equal(0, new FilteredElementCollector(document).OfClass(typeof(Duct)).Cast<Element>().Count(d => SyrarioGuid(d) != null));
            }
        }

        [Fact]
        public void ViewerModeStopsTheImportBeforeAnyDialog()
        {
            bool asked = false;
            var timer = Answer(form => asked = true);
            Assert.Equal(Result.Failed, Run(out Document document, out string output, viewerMode: true));
            timer.Dispose();
            Assert.False(asked);
            Assert.Contains("viewer mode", output);
        }

        #endregion
    }
}
