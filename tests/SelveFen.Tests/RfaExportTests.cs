/*
 * Drives the family export command through its real dialogs and checks the file it writes. Each
 * test hands Answer a callback that inspects each form and returns true when it has handled it.
 * Run opens the sample model and calls Execute, and Read loads the written output back for the
 * asserts. User builds the callback for the export dialog: it posts the add and accept or cancel
 * clicks into that dialog's message loop, then answers the file dialogs those clicks raise,
 * counting families so that each load dialog gets the next path. The rule tests cover exclusion
 * patterns read from the settings folder, patterns saved from the filter dialog, and wildcard
 * matching.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using SelveFen.Documents;
using SelveFen.Forms;
using SelveFen.UI.RfaExport;
using Xunit;

namespace SelveFen.Tests
{
    /// <summary>
    /// SelveFen.UI.RfaExport: RfaExport and RfaExportCommandAvailability, started as the host
    /// starts them (dialogs answered as a user would), then the rules the family export rests on.
    /// </summary>
    public class RfaExportTests : HostTests
    {
        public RfaExportTests() : base("rfaexport") { }

        #region Host and user

        /// <summary>Opens the sample model and runs the command on it as the host does.</summary>
        private static Result Run(UIApplication uiApplication)
        {
            uiApplication.OpenAndActivateDocument(Sample("sample.rvt.xml"));
            string message = "";
            // Execute gets an empty message and an empty element set, as a fresh command
            // invocation would.
            return new SelveFen.UI.RfaExport.RfaExport().Execute(new ExternalCommandData(uiApplication), ref message, new ElementSet());
        }

        private static void Click(Form form, string buttonName)
        {
            var button = (FlatButton)form.Controls.Find(buttonName, true).Single();
            // Calls the non-public OnButtonClick handler through reflection with EventArgs.Empty,
            // so the button acts as if clicked; Single throws unless exactly one control anywhere
            // in the form has this name.
            typeof(FlatButton).GetMethod("OnButtonClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(button, new object[] { EventArgs.Empty });
        }

        /// <summary>
        /// The export dialog: adds the family files, sets the sub-family patterns, then Export (or
        /// Cancel) and the output name.
        /// </summary>
        private Func<Form, bool> User(string fileName, string[] families, bool cancel = false, Action<RfaExportDialog> before = null)
        {
            // State captured once per User call: answered makes the export dialog get driven only
            // once, and family counts the load dialogs answered so far.
            bool answered = false;
            int family = 0;
            return form =>
            {
                // While paths remain, each "Load families" dialog gets the next one in array
                // order; ++family > 0 is always true after the increment, so the form counts as
                // handled.
                if (family < families.Length && FileDialog(form, "Load families", "Open", families[family])) return ++family > 0;
                if (FileDialog(form, "SyrarioLink Family Output", "Save", fileName)) return true;
                RfaExportDialog dialog = form as RfaExportDialog;
                // Any other form, or a second sight of the export dialog, returns false and is
                // left alone.
                if (dialog == null || answered) return false;
                answered = true;
                // Clicked from the dialog's own message loop, so the timer answers the file dialogs.
                dialog.BeginInvoke(new Action(() =>
                {
                    before?.Invoke(dialog);
                    // One addButton click per family, each raising a load dialog that the branch
                    // above answers with the matching path.
                    foreach (string name in families) Click(dialog, "addButton");
                    ((Button)(cancel ? dialog.CancelButton : dialog.AcceptButton)).PerformClick();
                }));
                return true;
            };
        }

        private RfaFamilyFile Read(string fileName)
        {
            // The read output goes to a folder named "read-" plus the file name without extension,
            // under the test folder, so reading two outputs does not mix them.
            RfaFamilyFile file = new RfaFamilyFile(Path.Combine(folder, "read-" + Path.GetFileNameWithoutExtension(fileName)));
            Assert.Equal(RevitFileLoadErrorNo.Success, file.Read(fileName));
            return file;
        }

        #endregion

        #region Jobs

        [Fact]
        public void RfaExportWritesTheChosenFamiliesAndCancelWritesNothing()
        {
            string fileName = Path.Combine(folder, "families.SyrarioLinkFamilyFromRevit");
            string[] families = { Sample("families/Elbow - Generic.rfa"), Sample("families/Rectangular Elbow - Radius.rfa") };
            var uiApplication = new UIApplication(new Autodesk.Revit.ApplicationServices.Application());
            var timer = Answer(User(fileName, families));
            Result result = Run(uiApplication);
            timer.Dispose();

            Assert.Equal(Result.Succeeded, result);
            RfaFamilyFile file = Read(fileName);
            Assert.Equal(new[] { "Elbow - Generic.rfa", "Rectangular Elbow - Radius.rfa" }, file.Families.Select(f => f.Name));
            RfaFamilyType elbow = file.Families[0].FamilyTypes.Single();
            Assert.Equal("Standard", elbow.Name);
            Assert.NotEmpty(elbow.Geometries);
            Assert.Equal(2, elbow.Connectors.Count);
            Assert.True(elbow.Parameters.Count > 0);
            // The second family is expected to carry the duct fitting built-in category id, stored
            // as a long.
            Assert.Equal((long)BuiltInCategory.OST_DuctFitting, file.Families[1].FamilyCategoryId);
            // The family documents opened for the export and the temporary project are closed again.
            Assert.Single(uiApplication.Application.Documents.Cast<Document>());

            // The cancel pass reuses the same application. Cancelled must return Result.Cancelled
            // and leave no file at the chosen path.
            string cancelled = Path.Combine(folder, "cancelled.SyrarioLinkFamilyFromRevit");
            timer = Answer(User(cancelled, families, true));
            result = Run(uiApplication);
            timer.Dispose();
            Assert.Equal(Result.Cancelled, result);
            Assert.False(File.Exists(cancelled));
        }

        [Fact]
        public void RfaExportIsAlwaysAvailable()
        {
            // The command must be available both with no document open and with a family document
            // active.
            var availability = new RfaExportCommandAvailability();
            var uiApplication = new UIApplication(new Autodesk.Revit.ApplicationServices.Application());
            Assert.True(availability.IsCommandAvailable(uiApplication, new CategorySet()));
            uiApplication.OpenAndActivateDocument(Sample("families/Elbow - Generic.rfa"));
            Assert.True(availability.IsCommandAvailable(uiApplication, new CategorySet()));
        }

        #endregion

        #region Rules

        [Fact]
        public void SubComponentPatternsLeaveOutTheGeometryTheyMatch()
        {
            // A sub-category (the insulation) and a sub-family (the nested shared flange).
            string[] families = { Sample("families/Elbow - Insulated.rfa"), Sample("families/Elbow - Flanged.rfa") };
            string whole = Path.Combine(folder, "whole.SyrarioLinkFamilyFromRevit");
            var timer = Answer(User(whole, families));
            // A first export with no pattern file gives the baseline geometry counts.
            Assert.Equal(Result.Succeeded, Run(new UIApplication(new Autodesk.Revit.ApplicationServices.Application())));
            timer.Dispose();

            // The patterns are read from the settings folder.
            Directory.CreateDirectory(SelveFen.Application.GetSettingsDirectory());
            // One sub-category pattern (Insul*) and one sub-family pattern (Flange*), each with an
            // empty Note.
            File.WriteAllText(Path.Combine(SelveFen.Application.GetSettingsDirectory(), "RfaExportSettings.xml"),
                "<root xmlns=\"urn:schemas-taldevia-systems-com:default.root\"><ExcludeSubCategoryPatterns><Pattern Note=\"\">Insul*</Pattern></ExcludeSubCategoryPatterns>" +
                "<ExcludeSubFamilyPatterns><Pattern Note=\"\">Flange*</Pattern></ExcludeSubFamilyPatterns></root>");
            string filtered = Path.Combine(folder, "filtered.SyrarioLinkFamilyFromRevit");
            timer = Answer(User(filtered, families));
            Assert.Equal(Result.Succeeded, Run(new UIApplication(new Autodesk.Revit.ApplicationServices.Application())));
            timer.Dispose();

            // Each family has one type with two geometries unfiltered. Each pattern removes one,
            // insulation from the first family and the flange from the second, so the counts go
            // from {2, 2} to {1, 1}.
            Assert.Equal(new[] { 2, 2 }, Read(whole).Families.Select(f => f.FamilyTypes.Single().Geometries.Count));
            Assert.Equal(new[] { 1, 1 }, Read(filtered).Families.Select(f => f.FamilyTypes.Single().Geometries.Count));
        }

        [Fact]
        public void PatternsEditedInTheFilterDialogAreSavedEvenOnCancel()
        {
            bool added = false;
            // This callback runs next to the export callback below. On first sight of the filter
            // dialog it posts a click on the sub-family add button. That opens the pattern dialog,
            // which is answered with "Bolt*", and the filter dialog is accepted once it lists a
            // pattern.
            var timer = Answer(form =>
            {
                var pattern = form as RfaExportSubComponentFilterPatternDialog;
                if (pattern != null)
                {
                    pattern.PatternText = "Bolt*";
                    ((Button)pattern.AcceptButton).PerformClick();
                    return true;
                }
                var filter = form as RfaExportSubComponentFilterDialog;
                // After the add click, the filter dialog is skipped until the new pattern shows
                // up, so it is not accepted before the pattern dialog has closed.
                if (filter == null || added && filter.GetSubFamilyPatterns().Count == 0) return false;
                if (added) ((Button)filter.AcceptButton).PerformClick();
                else filter.BeginInvoke(new Action(() => Click(filter, "subFamilyPatternAddButton")));
                added = true;
                return true;
            });
            // No output name and no families: the before hook opens the filter dialog, and the
            // export dialog is then cancelled.
            var user = Answer(User(null, new string[0], true, dialog => Click(dialog, "subComponentFilterButton")));
            Assert.Equal(Result.Cancelled, Run(new UIApplication(new Autodesk.Revit.ApplicationServices.Application())));
            timer.Dispose();
            user.Dispose();

            var saved = new RfaExportFilterSettings();
            // Read back from the settings folder: only the sub-family pattern was added, so the
            // sub-category list stays empty.
            saved.Load(Path.Combine(SelveFen.Application.GetSettingsDirectory(), "RfaExportSettings.xml"));
            Assert.Equal(new[] { "Bolt*" }, saved.ExcludeSubFamilyPatterns.Keys);
            Assert.Empty(saved.ExcludeSubCategoryPatterns);
        }

        [Fact]
        public void WildCardsMatchTheWholeName()
        {
            // Matching is anchored at both ends: "Pipe Insulation" fails because the text before
            // "Insul" is not matched, and "Bolt (2)" fails because "B?lt" matches exactly four
            // characters with nothing after them.
            Assert.True(StringWildCard.IsMatch("Insulation", "Insul*"));
            Assert.False(StringWildCard.IsMatch("Pipe Insulation", "Insul*"));
            Assert.True(StringWildCard.IsMatch("Bolt", "B?lt"));
            Assert.False(StringWildCard.IsMatch("Bolt (2)", "B?lt"));
            Assert.False(StringWildCard.IsMatch("Hidden Lines", "Insul*"));
        }

        #endregion
    }
}
