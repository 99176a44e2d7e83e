/*
 * Drives the Syrario import commands against the sample model and then checks the document they
 * leave. A callback handed to Answer plays the user, answering each modal dialog as it appears.
 * Run points Console.Out at a StringWriter, so the TaskDialog texts and the command's message can
 * be asserted together. The job tests cover a full import, both ways of cancelling, where the
 * command is available, and loading sleeve families. The rule tests cover file kind and version
 * checks, viewer mode, older sleeve families, generated family names, and the parts mapping's
 * save, reload and clone.
 */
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
    /// SelveFen.UI.Import: Import and ImportCommandAvailability, started as the host starts
    /// them on the sample model with the sample ToRevit file (dialogs answered as a user would),
    /// and SyrarioFamilies on the sleeves sample; then the rules they rest on.
    /// </summary>
    public class ImportTests : HostTests
    {
        public ImportTests() : base("import") { }

        #region Host and user

        /// <summary>Runs Import on the sample model as the host does; the TaskDialogs' texts go to output.</summary>
        private static Result Run(out Document document, out string output, bool viewerMode = false)
        {
            // Each call opens the sample anew in a new application, so a run never sees the
            // elements a previous run added.
            UIApplication uiApplication = new UIApplication(new Autodesk.Revit.ApplicationServices.Application());
            // Viewer mode is set before the document opens and before Execute, so the command sees
            // it from its first step.
            uiApplication.IsViewerModeActive = viewerMode;
            document = uiApplication.OpenAndActivateDocument(Sample("sample.rvt.xml")).Document;
            string message = "";
            TextWriter console = Console.Out;
            StringWriter writer = new StringWriter();
            // Redirecting before Execute catches every TaskDialog text the command writes; the
            // command's message string is appended after them.
            Console.SetOut(writer);
            try
            {
                Result result = new SelveFen.UI.Import.Import().Execute(new ExternalCommandData(uiApplication), ref message, new ElementSet());
                output = writer + message;
                return result;
            }
            finally
            {
                // Restored in finally, so a command that throws does not leave later tests writing
                // into this writer.
                Console.SetOut(console);
            }
        }

        /// <summary>The import's open dialog (Mono's managed file dialog): types the name, then Open, or Cancel when null.</summary>
        private static bool Open(Form form, string fileName)
        {
            // Returns false for the settings dialog, so a callback that falls through to Open
            // never types a file name into it and leaves that dialog to its own branch.
            return !(form is ImportSettingsDialog) && FileDialog(form, "Syrario Import", "Open", fileName);
        }

        private static bool Click(Form form, string name)
        {
            // First throws when no button has this name, so a renamed button fails the test
            // loudly; returning true lets a callback end with the click.
            Controls<Button>(form).First(b => b.Name == name).PerformClick();
            return true;
        }

        private static double Size(MEPCurve curve)
        {
            // Pipes are compared by diameter and ducts by width only, both in the document's
            // internal feet.
            return curve.get_Parameter(curve is Pipe ? BuiltInParameter.RBS_PIPE_DIAMETER_PARAM : BuiltInParameter.RBS_CURVE_WIDTH_PARAM).AsDouble();
        }

        private static int Count(Document document)
        {
            // Counts every non-type element, so a cancelled command that added or removed an
            // element changes the result.
            return new FilteredElementCollector(document).WhereElementIsNotElementType().Count();
        }

        private static string SyrarioGuid(Element element)
        {
            // Gives null for elements without the Syrario GUID parameter instead of throwing; the
            // version test relies on this to count imported ducts only.
            return element.get_Parameter(SelveFen.Application.ParameterGUIDOfSyrarioGUID)?.AsString();
        }

        /// <summary>Runs SyrarioFamilies on the document as the host does; its dialog is answered with the family rows' states.</summary>
        private static Result LoadSyrarioFamilies(UIApplication uiApplication, Func<SyrarioFamiliesDialog, Dictionary<string, SyrarioFamiliesDialog.FamilyCheck>, bool> answer)
        {
            // Forms other than the families dialog get false and are left for a later tick.
            var timer = Answer(form =>
            {
                var dialog = form as SyrarioFamiliesDialog;
                if (dialog == null) return false;
                var grid = Controls<SelveFen.Forms.DataGridView>(dialog).Single();
                // Rows are read again at every answer, keyed by family name in column 0 with the
                // check state from column 2, so a second call sees the states left by ClickLoad;
                // duplicate names would make ToDictionary throw.
                return answer(dialog, grid.Rows.Cast<DataGridViewRow>().ToDictionary(r => (string)r.Cells[0].Value, r => (SyrarioFamiliesDialog.FamilyCheck)r.Cells[2].Value));
            });
            string message = "";
            // The timer is disposed in finally, so it stops answering forms even when Execute
            // throws.
            try { return new SyrarioFamilies().Execute(new ExternalCommandData(uiApplication), ref message, new ElementSet()); }
            finally { timer.Dispose(); }
        }

        /// <summary>Clicks a family row's Load cell as the mouse does.</summary>
        private static void ClickLoad(SyrarioFamiliesDialog dialog, string familyName)
        {
            var grid = Controls<SelveFen.Forms.DataGridView>(dialog).Single();
            int row = grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[0].Value == familyName).Index;
            // OnCellMouseDown is protected, so it is found on the WinForms base class and invoked
            // on the grid with a left click 5,5 pixels inside the Load cell of column 2.
            typeof(System.Windows.Forms.DataGridView).GetMethod("OnCellMouseDown", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(grid, new object[] { new DataGridViewCellMouseEventArgs(2, row, 5, 5, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)) });
        }

        private static double Sleeve(Document document, long id, string guid)
        {
            // Converts the stored feet back to millimetres: 150 mm is stored as 150 * MmToFeet,
            // and dividing gives 150 again.
            return document.GetElement(new ElementId(id)).get_Parameter(new Guid(guid)).AsDouble() / SelveFen.Constants.MmToFeet;
        }

        #endregion

        #region Jobs

        [Fact]
        public void ImportCreatesTheFileContentsAndCancelChangesNothing()
        {
            string fileName = Sample("sample.SyrarioLinkToRevit");
            var shown = new List<string>();
            int step = 0;
            // The settings dialog opens both mapping dialogs in turn before OK. Trace: step 0
            // clicks mappingButton and becomes 1; cancelling ImportMappingDialog makes 2; step 2
            // clicks scheduleButton and becomes 3; cancelling the schedule dialog makes 4; step 4
            // clicks OK.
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
                // Step 4 is reached only after both mapping dialogs were shown and cancelled.
                if (step == 4) return Click(dialog, "okButton");
                // An odd step means a mapping dialog was asked for but not yet answered, so the
                // settings dialog is left alone until it closes.
                if (step % 2 == 1) return false;
                // The mapping dialogs are modal: opened after this tick, answered by the next ones.
                string button = step++ == 0 ? "mappingButton" : "scheduleButton";
                dialog.BeginInvoke(new Action(() => Click(dialog, button)));
                return true;
            });
            Result result = Run(out Document document, out string output);
            timer.Dispose();

            Assert.Equal(Result.Succeeded, result);
            // Each mapping dialog appears once, in this order, and cancelling them does not stop
            // the import.
            Assert.Equal(new[] { "ImportMappingDialog", "ImportViewScheduleParameterSettingDialog" }, shown);
            // Each duct and pipe of the file stands again where the sample's own does, with its size,
            // its Syrario GUID, and connected through the fitting created between them.
            foreach (var pair in new[] { (830L, typeof(Duct)), (831L, typeof(Duct)), (840L, typeof(Pipe)), (841L, typeof(Pipe)) })
            {
                // The sample holds ducts 830 and 831 and pipes 840 and 841; each created copy is
                // found by its GUID, made by appending the sample id to a fixed prefix, for
                // example 830 gives "5f1e0000-0000-4000-8000-000000000830".
                MEPCurve original = (MEPCurve)document.GetElement(new ElementId(pair.Item1));
                MEPCurve created = new FilteredElementCollector(document).OfClass(pair.Item2).Cast<MEPCurve>()
                    .Single(c => SyrarioGuid(c) == "5f1e0000-0000-4000-8000-000000000" + pair.Item1);
                Line expected = (Line)((LocationCurve)original.Location).Curve, actual = (Line)((LocationCurve)created.Location).Curve;
                // the same segment; the file runs each route from its connector S
                Assert.True(expected.GetEndPoint(0).IsAlmostEqualTo(actual.GetEndPoint(1)) && expected.GetEndPoint(1).IsAlmostEqualTo(actual.GetEndPoint(0)));
                Assert.Equal(Size(original), Size(created), 6);
                // Single requires exactly one connected end on each created curve, and exactly one
                // connector joined to it, whose owner is the fitting.
                Connector connected = created.ConnectorManager.Connectors.Cast<Connector>().Single(c => c.IsConnected);
                FamilyInstance fitting = (FamilyInstance)connected.AllRefs.Cast<Connector>().Single().Owner;
                // Ducts, with ids below 840, must meet at the fitting carrying 832's GUID; pipes
                // meet at the one carrying 842's.
                Assert.Equal("5f1e0000-0000-4000-8000-000000000" + (pair.Item1 < 840 ? 832 : 842), SyrarioGuid(fitting));
            }
            // The part no route connects to becomes a generated family, placed 3 m off the duct elbow.
            FamilyInstance unit = new FilteredElementCollector(document).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Single(f => SyrarioGuid(f) == "5f1e0000-0000-4000-8000-000000000870");
            Assert.Equal("Fan Unit", unit.Symbol.Family.Name);
            XYZ elbow = ((LocationPoint)((FamilyInstance)document.GetElement(new ElementId(832))).Location).Point;
            // The 3000 mm offset along X and Y is converted to feet before it is compared with the
            // elbow's point.
            Assert.True(((LocationPoint)unit.Location).Point.IsAlmostEqualTo(elbow + new XYZ(3000, 3000, 0) * SelveFen.Constants.MmToFeet));
            Assert.Equal(2, new FilteredElementCollector(document).OfClass(typeof(Space)).Count());

            // Cancel in the settings dialog, and in the file dialog, change nothing.
            int count = Count(document);
            // Cancel in the settings dialog comes after a file was chosen, so it shows that
            // nothing is written before OK.
            timer = Answer(form => form is ImportSettingsDialog ? Click(form, "cancelButton") : Open(form, fileName));
            Assert.Equal(Result.Cancelled, Run(out document, out output));
            timer.Dispose();
            // The baseline is a freshly opened sample, so the cancelled run must leave the
            // document exactly as opened.
            Assert.Equal(Count(new UIApplication(new Autodesk.Revit.ApplicationServices.Application()).OpenAndActivateDocument(Sample("sample.rvt.xml")).Document), Count(document));
            bool asked = false;
            // A null name cancels the file dialog; the assignment also returns true, so any
            // settings dialog would be recorded as answered.
            timer = Answer(form => form is ImportSettingsDialog ? asked = true : Open(form, null));
            Assert.Equal(Result.Cancelled, Run(out document, out output));
            timer.Dispose();
            // The settings dialog never appears after the file dialog is cancelled, so the file is
            // asked for first.
            Assert.False(asked);
        }

        [Fact]
        public void SyrarioFamiliesLoadsTheChosenFamiliesAndConvertsTheSleeveSizes()
        {
            UIApplication uiApplication = new UIApplication(new Autodesk.Revit.ApplicationServices.Application());
            Document document = uiApplication.OpenAndActivateDocument(Sample("sleeves.rvt.xml")).Document;
            // The callback runs twice: the first call records the initial states and clicks Load
            // on the cube family, the second records the states after that click and presses OK.
            Dictionary<string, SyrarioFamiliesDialog.FamilyCheck> shown = null, chosen = null;
            Result result = LoadSyrarioFamilies(uiApplication, (dialog, checks) =>
            {
                if (shown == null)
                {
                    shown = checks;
                    ClickLoad(dialog, Cube);
                    return true;
                }
                chosen = checks;
                return Click(dialog, "okButton");
            });

            Assert.Equal(Result.Succeeded, result);
            // The sample holds the cylinder sleeve family; the cube one ships beside the add-in only.
            Assert.Equal(SyrarioFamiliesDialog.FamilyCheck.Loaded, shown[Cylinder]);
            Assert.Equal(SyrarioFamiliesDialog.FamilyCheck.None, shown[Cube]);
            Assert.Equal(SyrarioFamiliesDialog.FamilyCheck.Load, chosen[Cube]);
            // Exactly one family with the cube's name exists after the command, so loading it does
            // not duplicate it.
            Assert.Single(new FilteredElementCollector(document).OfClass(typeof(Family)).Cast<Family>(), f => f.Name == Cube);
            // The sleeves' outer diameters (100 mm) now hold their nominal sizes.
            Assert.Equal(150, Sleeve(document, 1010, ImportSyrarioFamilySettings.OuterCylinderSizeGUID), 6);
            Assert.Equal(200, Sleeve(document, 1011, ImportSyrarioFamilySettings.OuterCylinderSizeGUID), 6);
        }

        [Fact]
        public void ImportIsAvailableForProjectsOnly()
        {
            // False with no document, true with a project open, and false again once a family
            // document is the active one.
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
            // The sample ToRevit file is loaded and then saved once under the other direction's
            // file type and once under a higher version number.
            RevitFile sample = new RevitFile(Path.Combine(folder, "read"));
            Assert.Equal(RevitFileLoadErrorNo.Success, sample.Load(Sample("sample.SyrarioLinkToRevit"), RevitFileType.Import));
            string fromRevit = Path.Combine(folder, "other.SyrarioLinkToRevit");
            sample.Save(fromRevit, RevitFileType.FromRevit, 0x0405);
            string newer = Path.Combine(folder, "newer.SyrarioLinkToRevit");
            sample.Save(newer, RevitFileType.ToRevit, 0x0406);

            foreach (var file in new[] { (fromRevit, "This file is not a Syrario Link ToRevit file."), (newer, "written by a newer version") })
            {
                // OK is pressed in the settings dialog, so the failure must come from reading the
                // file.
                var timer = Answer(form => form is ImportSettingsDialog ? Click(form, "okButton") : Open(form, file.Item1));
                Assert.Equal(Result.Failed, Run(out Document document, out string output));
                timer.Dispose();
                Assert.Contains(file.Item2, output);
                // The two versions are expected on separate lines joined by a bare \n.
                if (file.Item1 == newer) Assert.Contains("Supported specification version: 2.5\nFile specification version: 2.6", output);
                // No duct carrying a Syrario GUID means nothing was imported before the failure.
                Assert.Equal(0, new FilteredElementCollector(document).OfClass(typeof(Duct)).Cast<Element>().Count(d => SyrarioGuid(d) != null));
            }
        }

        [Fact]
        public void ViewerModeStopsTheImportBeforeAnyDialog()
        {
            bool asked = false;
            // Any form at all marks asked, so the command must fail on viewer mode before its
            // first dialog.
            var timer = Answer(form => asked = true);
            Assert.Equal(Result.Failed, Run(out Document document, out string output, viewerMode: true));
            timer.Dispose();
            Assert.False(asked);
            Assert.Contains("viewer mode", output);
        }

        /// <summary>
        /// Family names as they appear in the families dialog's first column and as the .rfa file
        /// names beside the add-in.
        /// </summary>
        private const string Cylinder = "TALDEVIA_G_スリーブ_一般モデル", Cube = "TALDEVIA_G_スリーブ(角)_一般モデル";

        [Fact]
        public void SyrarioFamiliesCancelReturnsFailedAndChangesNothing()
        {
            UIApplication uiApplication = new UIApplication(new Autodesk.Revit.ApplicationServices.Application());
            Document document = uiApplication.OpenAndActivateDocument(Sample("sleeves.rvt.xml")).Document;
            int count = Count(document);
            // After choosing a load, cancelling returns Failed rather than Cancelled, and neither
            // the family nor the sleeve sizes change.
            Assert.Equal(Result.Failed, LoadSyrarioFamilies(uiApplication, (dialog, checks) => { ClickLoad(dialog, Cube); return Click(dialog, "cancelButton"); }));
            Assert.Equal(count, Count(document));
            Assert.Equal(100, Sleeve(document, 1010, ImportSyrarioFamilySettings.OuterCylinderSizeGUID), 6);
        }

        [Fact]
        public void AnOlderSleeveFamilyIsOfferedAgainAndItsSleevesTakeTheirNominalSizesAsOuterSizes()
        {
            // The cube sleeve family without its outer width, with a sleeve placed: 300 x 150 mm nominal.
            string old = Path.Combine(folder, Cube + ".rfa");
            // The family file is read as text lines; dropping every line mentioning Outer Width
            // leaves a family without the outer width parameter.
            File.WriteAllLines(old, File.ReadAllLines(Path.Combine(SelveFen.Application.GetInstallFilesDirectory(), "SyrarioFamilies", Cube + ".rfa")).Where(l => !l.Contains("Outer Width")));
            UIApplication uiApplication = new UIApplication(new Autodesk.Revit.ApplicationServices.Application());
            Document document = uiApplication.OpenAndActivateDocument(Sample("sleeves.rvt.xml")).Document;
            FamilyInstance sleeve;
            using (Transaction transaction = new Transaction(document, "Old sleeve"))
            {
                transaction.Start();
                Assert.True(document.LoadFamily(old, out Family family));
                FamilySymbol symbol = (FamilySymbol)document.GetElement(family.GetFamilySymbolIds().First());
                symbol.Activate();
                // Level 311 is a level of the sleeves sample; the symbol is activated first so an
                // instance can be placed from it.
                sleeve = document.Create.NewFamilyInstance(XYZ.Zero, symbol, (Level)document.GetElement(new ElementId(311)), Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                // The nominal sizes are set in feet: 300 mm and 150 mm times MmToFeet.
                sleeve.get_Parameter(new Guid(ImportSyrarioFamilySettings.NominalCubeSizeWGUID)).Set(300 * SelveFen.Constants.MmToFeet);
                sleeve.get_Parameter(new Guid(ImportSyrarioFamilySettings.NominalCubeSizeHGUID)).Set(150 * SelveFen.Constants.MmToFeet);
                transaction.Commit();
            }
            Dictionary<string, SyrarioFamiliesDialog.FamilyCheck> shown = null;
            Assert.Equal(Result.Succeeded, LoadSyrarioFamilies(uiApplication, (dialog, checks) =>
            {
                shown = checks;
                ClickLoad(dialog, Cube);
                return Click(dialog, "okButton");
            }));
            // The loaded family lacks the outer width, so it is offered as None, a family to load,
            // rather than as Loaded.
            Assert.Equal(SyrarioFamiliesDialog.FamilyCheck.None, shown[Cube]);
            // After reloading, the outer width and height take the nominal 300 and 150 mm, and the
            // nominal width stays 300.
            Assert.Equal(300, Sleeve(document, sleeve.Id.Value, ImportSyrarioFamilySettings.OuterCubeSizeWGUID), 6);
            Assert.Equal(150, Sleeve(document, sleeve.Id.Value, ImportSyrarioFamilySettings.OuterCubeSizeHGUID), 6);
            Assert.Equal(300, Sleeve(document, sleeve.Id.Value, ImportSyrarioFamilySettings.NominalCubeSizeWGUID), 6);
        }

        [Fact]
        public void AGeneratedFamilyIsNamedAfterItsPartWhenThePartHasNoFamilyName()
        {
            var contents = new RevitContents();
            contents.PartsCollection.Add(new RevitParts { ID = 1, Name = "Box", FamilyName = "" });
            // With FamilyName empty, the part's Name, Box, is used as the family name.
            Assert.Equal("Box", ImportElementPartsInstance.GetFamilyName(contents, new SelveFen.Elements.RevitPartsInstance { PartsID = 1 }));
        }

        [Fact]
        public void ThePartsMappingListsTheFamiliesThePartsUseAndKeepsTheirMappingInItsFile()
        {
            RevitFile sample = new RevitFile(Path.Combine(folder, "read"));
            Assert.Equal(RevitFileLoadErrorNo.Success, sample.Load(Sample("sample.SyrarioLinkToRevit"), RevitFileType.Import));
            Document document = new UIApplication(new Autodesk.Revit.ApplicationServices.Application()).OpenAndActivateDocument(Sample("sample.rvt.xml")).Document;
            // The panel is built over the file's first contents and the sample model, with the
            // families the document can load.
            var panel = new ImportMappingPartsPanel(new ImportDocumentContents(sample.GetContents(0)), document, ElementId.InvalidElementId, new LoadFamilyCollection(document));
            panel.SetMappingsToDataTable(null);
            // The route type families (Rectangular Duct, Pipe Types, ...) hold no part, so they get no row.
            var rows = Controls<SelveFen.Forms.DataGridView>(panel).Single().Rows.Cast<DataGridViewRow>().ToList();
            // Column 1 lists one family per row, in this order, only for families that parts use.
            Assert.Equal(new[] { "Rectangular Elbow - Radius", "Elbow - Generic", "Fan Unit" }, rows.Select(r => (string)r.Cells[1].Value));

            // A part's mapping is written under its full name (name\sheet\folder) and read back by the import.
            rows[1].Cells[3].Value = "Elbow - Generic";
            rows[1].Cells[4].Value = "Standard";
            ImportMapping mapping = new ImportMapping();
            panel.GetMappingsFromDataTable(mapping);
            string file = Path.Combine(folder, "ImportMapping.xml");
            // The mapping goes through a save and a reopen of the XML file, so the assertion below
            // reads the value back from disk.
            Assert.True(mapping.SaveXMLFile(file));
            mapping = new ImportMapping();
            Assert.True(mapping.OpenXMLFile(file));
            Assert.Equal("Standard", mapping.GetPartsMappingItem("配管材料\\鋼管", "Elbow - Generic\\Pipe\\OST_PipeFitting", false).TypeName);

            // The settings dialog edits a clone: it keeps the damper note setting, and its part
            // mappings are its own.
            mapping.DamperNote = false;
            // The clone must carry DamperNote as false and own separate part mapping items, since
            // changing the clone's type name leaves the original at Standard.
            ImportMapping clone = mapping.Clone();
            Assert.False(clone.DamperNote);
            clone.GetPartsMappingItem("配管材料\\鋼管", "Elbow - Generic\\Pipe\\OST_PipeFitting", false).TypeName = "Other";
            Assert.Equal("Standard", mapping.GetPartsMappingItem("配管材料\\鋼管", "Elbow - Generic\\Pipe\\OST_PipeFitting", false).TypeName);
        }

        #endregion
    }
}
