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
    /// 001 (SelveFen.UI.RfaExport): RfaExport and RfaExportCommandAvailability, started as the host
    /// starts them (dialogs answered as a user would), then the rules the family export rests on.
    /// </summary>
    public class RfaExportTests : IDisposable
    {
        private readonly string folder;

        public RfaExportTests()
        {
            folder = Path.Combine(Path.GetTempPath(), "rfaexport-" + Guid.NewGuid().ToString("N"));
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

        /// <summary>Opens the sample model and runs the command on it as the host does.</summary>
        private static Result Run(UIApplication uiApplication)
        {
            uiApplication.OpenAndActivateDocument(Sample("sample.rvt.xml"));
            string message = "";
            return new SelveFen.UI.RfaExport.RfaExport().Execute(new ExternalCommandData(uiApplication), ref message, new ElementSet());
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

        private static void Click(Form form, string buttonName)
        {
            var button = (FlatButton)form.Controls.Find(buttonName, true).Single();
            typeof(FlatButton).GetMethod("OnButtonClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(button, new object[] { EventArgs.Empty });
        }

        /// <summary>Mono's managed file dialog with this title: types the name, then its button.</summary>
        private static bool FileDialog(Form form, string title, string button, string fileName)
        {
            if (form.Text != title) return false;
            Button accept = Controls<Button>(form).FirstOrDefault(b => b.Text == button);
            if (accept == null) return false;
            Controls<ComboBox>(form).First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = fileName;
            accept.PerformClick();
            return true;
        }

        /// <summary>
        /// The export dialog: adds the family files, sets the sub-family patterns, then Export (or
        /// Cancel) and the output name.
        /// </summary>
        private Func<Form, bool> User(string fileName, string[] families, bool cancel = false)
        {
            bool answered = false;
            int family = 0;
            return form =>
            {
                if (family < families.Length && FileDialog(form, "Load families", "Open", families[family])) return ++family > 0;
                if (FileDialog(form, "SyrarioLink Family Output", "Save", fileName)) return true;
                RfaExportDialog dialog = form as RfaExportDialog;
                if (dialog == null || answered) return false;
                answered = true;
                // Clicked from the dialog's own message loop, so the timer answers the file dialogs.
                dialog.BeginInvoke(new Action(() =>
                {
                    foreach (string name in families) Click(dialog, "addButton");
                    ((Button)(cancel ? dialog.CancelButton : dialog.AcceptButton)).PerformClick();
                }));
                return true;
            };
        }

        private RfaFamilyFile Read(string fileName)
        {
            RfaFamilyFile file = new RfaFamilyFile(Path.Combine(folder, "read"));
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
            Assert.Equal((long)BuiltInCategory.OST_DuctFitting, file.Families[1].FamilyCategoryId);
            // The family documents opened for the export and the temporary project are closed again.
            Assert.Single(uiApplication.Application.Documents.Cast<Document>());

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
            var availability = new RfaExportCommandAvailability();
            var uiApplication = new UIApplication(new Autodesk.Revit.ApplicationServices.Application());
            Assert.True(availability.IsCommandAvailable(uiApplication, new CategorySet()));
            uiApplication.OpenAndActivateDocument(Sample("families/Elbow - Generic.rfa"));
            Assert.True(availability.IsCommandAvailable(uiApplication, new CategorySet()));
        }

        #endregion
    }
}
