/*
 * Each test runs a command through Run as the host would, with a dialog callback handed to Answer;
 * the returned object is disposed once the command has returned. The written file is then read
 * back with RevitFile and checked. Commands save their choices to Settings.xml and Mapping.xml in
 * the application's settings directory, so a later run in the same test sees what an earlier run
 * saved. The static document field and the step field carry state from Run and from earlier
 * dialogs into later callbacks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using SelveFen.Documents;
using SelveFen.UI.Export;
using Xunit;

namespace SelveFen.Tests
{
    /// <summary>
    /// SelveFen.UI.Export: Export, ExportSelect, ExportSetting and ExportCommandAvailability,
    /// started as the host starts them on the sample model (dialogs answered as a user would), then
    /// the rules the export rests on.
    /// </summary>
    public class ExportTests : HostTests
    {
        public ExportTests() : base("export") { }

        private string SettingsFile(string name)
        {
            return Path.Combine(SelveFen.Application.GetSettingsDirectory(), name);
        }

        #region Host and user

        /// <summary>The model the last command ran on.</summary>
        private static Document document;

        /// <summary>Opens a model and runs a command on it as the host does.</summary>
        private static Result Run(IExternalCommand command, string model, params long[] selection)
        {
            // Each run starts a new application and opens the sample. The static document is set
            // before the command executes, so dialog callbacks can query the model being exported.
            UIApplication uiApplication = new UIApplication(new Autodesk.Revit.ApplicationServices.Application());
            UIDocument uiDocument = uiApplication.OpenAndActivateDocument(Sample(model));
            document = uiDocument.Document;
            // The selection is set only when ids are given; ExportSelect exports exactly these
            // elements.
            if (selection.Length > 0)
                uiDocument.Selection.SetElementIds(selection.Select(id => new ElementId(id)).ToList());
            string message = "";
            // The returned message is not checked, and the element set passed in is empty.
            return command.Execute(new ExternalCommandData(uiApplication), ref message, new ElementSet());
        }

        /// <summary>The export's save dialog (Mono's managed file dialog): types the name, then Save, or Cancel when null.</summary>
        private static bool SaveAs(Form form, string fileName)
        {
            // The && short-circuits: a configuration dialog yields false here, leaving it to the
            // caller's own handler, and any other form is driven as the save dialog.
            return !(form is ExportConfigurationDialog) && FileDialog(form, "Syrario Output", "Save", fileName);
        }

        /// <summary>A dialog that should not have come: noted and closed.</summary>
        private static bool Close(Form form, out bool shown)
        {
            // Set before closing, so the test can assert afterwards that the dialog never
            // appeared; true tells the caller that the form was handled.
            shown = true;
            form.Close();
            return true;
        }

        private static RevitContents Load(string fileName, string temporaryFolder)
        {
            // The file is read through its own temporary folder. Loading must succeed, and the
            // first contents entry is the exported model.
            RevitFile file = new RevitFile(temporaryFolder);
            Assert.Equal(RevitFileLoadErrorNo.Success, file.Load(fileName, RevitFileType.FromRevit));
            return file[0];
        }

        #endregion

        #region Jobs

        [Fact]
        public void ExportWritesTheModelAndKeepsTheSettingsAndCancelWritesNothing()
        {
            string fileName = Path.Combine(folder, "model.SyrarioLinkFromRevit");
            // First pass: the save dialog gets the file name, and the configuration dialog is
            // accepted with IsSaveModel switched on.
            var timer = Answer(form =>
            {
                var dialog = form as ExportConfigurationDialog;
                if (dialog == null) return SaveAs(form, fileName);
                dialog.IsSaveModel = true;
                ((Button)dialog.AcceptButton).PerformClick();
                return true;
            });
            Result result = Run(new SelveFen.UI.Export.Export(), "sample.rvt.xml");
            timer.Dispose();

            Assert.Equal(Result.Succeeded, result);
            RevitContents contents = Load(fileName, Path.Combine(folder, "read"));
            Assert.Equal(new[] { "Level 1", "Level 2" }, contents.Levels.Values.Select(l => l.Name).OrderBy(n => n));
            // Level 312 must sit at 3000.0, compared to 6 decimal places.
            Assert.Equal(3000.0, contents.Levels[312].Elevation, 6);
            RevitElement[] elements = contents.Elements.Cast<RevitElement>().ToArray();
            Assert.Contains(elements, e => e.ID == 601 && e.ElementType == ElementTypes.Wall && e.LevelID == 311);
            RevitElement duct = elements.Single(e => e.ID == 830);
            Assert.Equal(ElementTypes.DuctCurve, duct.ElementType);
            // A duct route carries exactly two connectors, one at each end.
            Assert.Equal(2, duct.Connectors.Count);
            // A route's start connector lies at its curve's start.
            var route = (SelveFen.Elements.RevitMEPRouteInstance)duct;
            Assert.True(route.ConnectorS.Point.IsNear(route.Curve.PointS));
            Assert.True(route.ConnectorE.Point.IsNear(route.Curve.PointE));
            // At least one element carries geometry or a structure, while every element must carry
            // parameters.
            Assert.Contains(elements, e => e.Geometries.Count > 0 || e.Structures.Cast<object>().Any());
            Assert.All(elements, e => Assert.True(e.Parameters.Count > 0));
            // The settings chosen are saved ...
            Assert.Contains("IsSaveModel\">True", File.ReadAllText(SettingsFile("Settings.xml")));

            // ... and read again next time; Cancel in the configuration dialog writes nothing.
            string secondName = Path.Combine(folder, "second.SyrarioLinkFromRevit");
            // Left null if the configuration dialog never opens, so the later Assert.True fails in
            // that case too.
            bool? shownSaveModel = null;
            timer = Answer(form =>
            {
                var dialog = form as ExportConfigurationDialog;
                if (dialog == null) return SaveAs(form, secondName);
                // Read before Cancel: a true value here shows the IsSaveModel choice saved by the
                // first pass was loaded again.
                shownSaveModel = dialog.IsSaveModel;
                ((Button)dialog.CancelButton).PerformClick();
                return true;
            });
            result = Run(new SelveFen.UI.Export.Export(), "sample.rvt.xml");
            timer.Dispose();
            Assert.Equal(Result.Cancelled, result);
            Assert.True(shownSaveModel);
            Assert.False(File.Exists(secondName));

            // Cancel in the save dialog: nothing is asked further.
            bool configured = false;
            // The save dialog gets null, i.e. Cancel. A configuration dialog, if one came, would
            // be closed and noted, so configured staying false shows that cancelling the save
            // stops the command.
            timer = Answer(form => form is ExportConfigurationDialog ? Close(form, out configured) : SaveAs(form, null));
            result = Run(new SelveFen.UI.Export.Export(), "sample.rvt.xml");
            timer.Dispose();
            Assert.Equal(Result.Cancelled, result);
            Assert.False(configured);
        }

        [Fact]
        public void ExportSelectWritesOnlyTheSelectedElements()
        {
            string fileName = Path.Combine(folder, "selection.SyrarioLinkFromRevit");
            bool configured = false;
            // ExportSelect is expected to go straight to the save dialog; a configuration dialog
            // would set configured and fail the test.
            var timer = Answer(form => form is ExportConfigurationDialog ? Close(form, out configured) : SaveAs(form, fileName));
            Result result = Run(new ExportSelect(), "sample.rvt.xml", 830, 840);
            timer.Dispose();

            Assert.Equal(Result.Succeeded, result);
            Assert.False(configured);
            RevitContents contents = Load(fileName, Path.Combine(folder, "read"));
            // Exactly the two selected ids come back, in ascending order, and no other element.
            Assert.Equal(new[] { 830, 840 }, contents.Elements.Cast<RevitElement>().Select(e => e.ID).OrderBy(id => id));
        }

        /// <summary>
        /// The mapping dialog's Add...: picks the sample's beam family, straight, the first entity
        /// it lists, width and height from the family's b and h plus 100 mm, then OK, OK.
        /// </summary>
        private int step;

        /// <summary>
        /// The mapping dialog's Add...: picks the sample's beam family, straight, the first entity
        /// it lists, width and height from the family's b and h plus 100 mm, then OK (Cancel when
        /// it lists none), then OK.
        /// </summary>
        private bool AddBeamMapping(Form form, List<string> entities)
        {
            if (form is ExportFamilyMappingEditDialog edit)
            {
                // The edit dialog is handled only once, right after Add... was clicked (step 1);
                // step 2 marks it done.
                if (step != 1) return false;
                step = 2;
                edit.SelectedFamily = new FilteredElementCollector(document).OfClass(typeof(Family)).Cast<Family>().Single(f => f.Name == "Concrete-Rectangular Beam");
                ComboBox entityList = Controls<ComboBox>(edit).Single(c => c.Name == "entityComboBox");
                entities.AddRange(entityList.Items.Cast<ExportFamilyMapping.EntitySetting>().Select(e => e.EntityTypeName));
                DataGridView grid = Controls<DataGridView>(edit).Single();
                foreach (DataGridViewRow row in grid.Rows)
                    row.Cells[1].Value = (ExportFamilyMapping.MappingParameter)row.Tag == ExportFamilyMapping.MappingParameter.Width ? "[b] + 100" : "[h] + 100";
                // BeginInvoke defers the click until this handler has returned. If no entity is
                // listed, Cancel is clicked, and the test then fails on entities.First().
                edit.BeginInvoke((Action)((Button)(entities.Count > 0 ? edit.AcceptButton : edit.CancelButton)).PerformClick);
                return true;
            }
            var dialog = form as ExportFamilyMappingDialog;
            // While step is 1, the edit dialog is open over the mapping dialog, so the mapping
            // dialog is left alone.
            if (dialog == null || step == 1) return false;
            // Add... opens its dialog modally: clicked after this tick, so that the timer goes on.
            if (step++ == 0)
                dialog.BeginInvoke((Action)Controls<Button>(dialog).Single(b => b.Name == "addButton").PerformClick);
            else
                ((Button)dialog.AcceptButton).PerformClick();
            return true;
        }

        [Fact]
        public void ExportSettingSavesTheMappingOnOkAndNothingOnCancel()
        {
            var entities = new List<string>();
            var timer = Answer(form => AddBeamMapping(form, entities));
            Result result = Run(new ExportSetting(), "sample.rvt.xml");
            timer.Dispose();

            // The first entity the edit dialog lists for the beam family must be BeamOfCube, which
            // becomes the mapping's entity.
            Assert.Equal("BeamOfCube", entities.First());
            Assert.Equal(Result.Succeeded, result);
            Assert.True(File.Exists(SettingsFile("Settings.xml")));
            string saved = File.ReadAllText(SettingsFile("Mapping.xml"));
            Assert.Contains("Entity=\"BeamOfCube\"", saved);

            // Opened again, the dialog shows the saved mapping; a change cancelled is not saved.
            ExportFamilyMapping shown = null;
            timer = Answer(form =>
            {
                var dialog = form as ExportFamilyMappingDialog;
                if (dialog == null) return false;
                // The shown mapping is taken before it is replaced with an empty one; Cancel must
                // then leave Mapping.xml byte for byte as saved.
                shown = dialog.GetFamilyMapping();
                dialog.SetFamilyMapping(new ExportFamilyMapping());
                ((Button)dialog.CancelButton).PerformClick();
                return true;
            });
            result = Run(new ExportSetting(), "sample.rvt.xml");
            timer.Dispose();

            Assert.Equal(Result.Cancelled, result);
            // The mapping is looked up by category id, family name, type name and geometry type
            // (Line), matching the straight beam added in the first run.
            Assert.Equal("BeamOfCube", shown[(int)BuiltInCategory.OST_StructuralFraming, "Concrete-Rectangular Beam", "300 x 600mm", SelveFen.Geometries.GeometryTypes.Line].EntityTypeName);
            Assert.Equal(saved, File.ReadAllText(SettingsFile("Mapping.xml")));
        }

        [Fact]
        public void ExportIsAvailableForProjectsOnly()
        {
            var availability = new ExportCommandAvailability();
            var uiApplication = new UIApplication(new Autodesk.Revit.ApplicationServices.Application());
            // No open document gives false; the sample project gives true; the first file in the
            // sample's families folder, opened as a family document, gives false.
            Assert.False(availability.IsCommandAvailable(uiApplication, new CategorySet()));
            uiApplication.OpenAndActivateDocument(Sample("sample.rvt.xml"));
            Assert.True(availability.IsCommandAvailable(uiApplication, new CategorySet()));
            uiApplication.OpenAndActivateDocument(Directory.GetFiles(Path.Combine(Path.GetDirectoryName(Sample("sample.rvt.xml")), "families"))[0]);
            Assert.False(availability.IsCommandAvailable(uiApplication, new CategorySet()));
        }

        #endregion

        #region Rules

        [Fact]
        public void ConnectorLinksNameTheNeighboursOwnConnector()
        {
            string fileName = Path.Combine(folder, "links.SyrarioLinkFromRevit");
            var timer = Answer(form => SaveAs(form, fileName));
            Assert.Equal(Result.Succeeded, Run(new ExportSelect(), "sample.rvt.xml", 830, 831, 832));
            timer.Dispose();

            RevitContents contents = Load(fileName, Path.Combine(folder, "read"));
            // NotEmpty ensures the loop below checks at least one linkage.
            Assert.NotEmpty(contents.ConnectorLinkages.Values);
            foreach (RevitConnectorLinkage linkage in contents.ConnectorLinkages.Values)
            {
                // Each linkage's next element must exist and own a connector with the linkage's
                // next connector ID.
                RevitElement next = contents.Elements[linkage.NextElementID];
                Assert.Contains(next.Connectors.Cast<RevitConnector>(), c => c.ID == linkage.NextConnectorID);
            }
        }

        [Fact]
        public void AStraightBeamIsExportedThroughItsMapping()
        {
            var entities = new List<string>();
            var timer = Answer(form => AddBeamMapping(form, entities));
            // The mapping is saved first, so the later ExportSelect of beam 740 reads it from the
            // settings directory.
            Assert.Equal(Result.Succeeded, Run(new ExportSetting(), "sample.rvt.xml"));
            timer.Dispose();
            string fileName = Path.Combine(folder, "beam.SyrarioLinkFromRevit");
            timer = Answer(form => SaveAs(form, fileName));
            Assert.Equal(Result.Succeeded, Run(new ExportSelect(), "sample.rvt.xml", 740));
            timer.Dispose();

            // The mapping's sizes (the family's 300 x 600 plus 100), not the solid's, give the section.
            RevitSwept swept = Load(fileName, Path.Combine(folder, "read")).Elements[740].Structures.Cast<RevitSwept>().Single();
            DotCAD.Math.Rectangle section = ((SelveFen.Geometries.RevitRectangle)swept.Profile).Shape;
            // 300 + 100 = 400 and 600 + 100 = 700. Min and max are used because which side counts
            // as width is not fixed; values are compared to 3 decimals.
            Assert.Equal(400.0, Math.Min(section.Width, section.Height), 3);
            Assert.Equal(700.0, Math.Max(section.Width, section.Height), 3);
        }

        [Fact]
        public void ASlantedColumnKeepsItsBottomJoinBelowAndItsTopJoinAbove()
        {
            string model = Path.Combine(folder, "slanted.rvt.xml");
            // Replace edits every column entry in the copied sample, marking it slanted with foot
            // join 1 and head join 2. The test expects these to give a horizontal cut below and a
            // vertical cut above.
            File.WriteAllText(model, File.ReadAllText(Sample("sample.rvt.xml")).Replace(
                "structuralType=\"Column\" />",
                "structuralType=\"Column\" slanted=\"1\" />" +
                "<P bip=\"INSTANCE_FOOT_JOIN_PARAM\" storage=\"Integer\" group=\"PG_CONSTRAINTS\">1</P>" +
                "<P bip=\"INSTANCE_HEAD_JOIN_PARAM\" storage=\"Integer\" group=\"PG_CONSTRAINTS\">2</P>"));
            string fileName = Path.Combine(folder, "column.SyrarioLinkFromRevit");
            var timer = Answer(form => SaveAs(form, fileName));
            Assert.Equal(Result.Succeeded, Run(new ExportSelect(), model, 730));
            timer.Dispose();

            var column = (SelveFen.Elements.RevitColumn)Load(fileName, Path.Combine(folder, "read")).Elements[730];
            Assert.Equal(SelveFen.Elements.RevitColumn.CutStyle.Horizon, column.CutStyleOfLower);
            Assert.Equal(SelveFen.Elements.RevitColumn.CutStyle.Vertical, column.CutStyleOfUpper);
        }

        [Fact]
        public void CategoriesSwitchedOffInTheSettingsAreNotExported()
        {
            // The directory may not exist yet. Settings are written before the command runs, with
            // IsSaveModel on and duct curves switched off.
            Directory.CreateDirectory(SelveFen.Application.GetSettingsDirectory());
            File.WriteAllText(SettingsFile("Settings.xml"),
                "<root xmlns=\"urn:schemas-taldevia-systems-com:default.root\">" +
                "<Value Key=\"IsSaveModel\">True</Value><Value Key=\"ExportCategories.OST_DuctCurves\">False</Value></root>");
            string fileName = Path.Combine(folder, "noducts.SyrarioLinkFromRevit");
            var timer = Answer(form =>
            {
                var dialog = form as ExportConfigurationDialog;
                if (dialog == null) return SaveAs(form, fileName);
                ((Button)dialog.AcceptButton).PerformClick();
                return true;
            });
            Assert.Equal(Result.Succeeded, Run(new SelveFen.UI.Export.Export(), "sample.rvt.xml"));
            timer.Dispose();

            RevitElement[] elements = Load(fileName, Path.Combine(folder, "read")).Elements.Cast<RevitElement>().ToArray();
            // Ducts are gone while pipes remain, which shows the switch drops one category and not
            // the whole export.
            Assert.DoesNotContain(elements, e => e.CategoryID == (int)BuiltInCategory.OST_DuctCurves);
            Assert.Contains(elements, e => e.CategoryID == (int)BuiltInCategory.OST_PipeCurves);
        }

        #endregion
    }
}
