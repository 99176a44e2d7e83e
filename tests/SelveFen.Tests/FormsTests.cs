/*
 * Drives the progress dialog's handle, the sort-order drop-down and the parameter value collection
 * directly, without a host. The progress dialog runs on its own thread, so every read of its
 * controls goes through OnDialog. The sort test runs the buttons' click handling by reflection and
 * watches what SortChanging offers and what the form then applies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SelveFen.Forms;
using Xunit;

namespace SelveFen.Tests
{
    /// <summary>
    /// SelveFen.Forms: the progress handle's sections and cancel, the sort settings drop-down
    /// and the parameter value collections.
    /// </summary>
    public class FormsTests
    {
        #region ProgressDialog

        private static T OnDialog<T>(ProgressHandle handle, Func<System.Windows.Forms.Form, T> get)
        {
            // WinForms controls may only be touched on the thread that made them; Invoke runs get
            // there and hands back its result cast to T.
            return (T)handle.ProgressDialog.Invoke(new Func<T>(() => get(handle.ProgressDialog)));
        }

        private static int MainBarValue(ProgressHandle handle)
        {
            return OnDialog(handle, f => ((ProgressBar)f.Controls["progressBar"]).Value);
        }

        [Fact]
        public void ProgressHandleWeighsSectionsAndReportsCancelOnlyWhereAllowed()
        {
            var sections = new List<ProgressDialog.SectionInfo>
            {
                new ProgressDialog.SectionInfo("read", "{0} / {1}", 200, ProgressDialog.SectionInfo.CancelModes.CanCancel),
                new ProgressDialog.SectionInfo("write", "{0} / {1}", 800, ProgressDialog.SectionInfo.CancelModes.NoCancel),
            };
            // The section weights add to 200 + 800 = 1000 bar units.
            ProgressHandle handle = ProgressDialog.Start("title", "init", sections);
            try
            {
                // Section 1 fills 0..200 of the 1000-unit bar, section 2 fills 200..1000.
                ProgressDialog.SetSection(handle, 0, 10);
                // SetValue returns false while no cancel is pending.
                Assert.False(ProgressDialog.SetValue(handle, 5));
                // 5 of 10 steps in the first section: 5 / 10 × 200 = 100.
                Assert.Equal(100, MainBarValue(handle));
                Assert.Equal("5 / 10", OnDialog(handle, f => f.Controls["progressLabel"].Text));

                ProgressDialog.SetSection(handle, 1, 4);
                Assert.False(ProgressDialog.SetValue(handle, 2));
                // 2 of 4 steps in the second section: 200 + 2 / 4 × 800 = 600.
                Assert.Equal(600, MainBarValue(handle));

                // The cancel button is off in a NoCancel section, so nothing reports a cancel.
                Assert.False(OnDialog(handle, f => f.Controls["cancelButton"].Enabled));

                // In a cancellable section a click on Cancel makes the next step report it.
                ProgressDialog.SetSection(handle, 0, 10);
                // The click also goes through Invoke; the 0 only gives the lambda a value to
                // return.
                OnDialog(handle, f => { ((Button)f.Controls["cancelButton"]).PerformClick(); return 0; });
                // PerformStep returns true for the pending cancel.
                Assert.True(ProgressDialog.PerformStep(handle));
                // A cancelled step does not move the bar.
                Assert.Equal(600, MainBarValue(handle));
            }
            finally
            {
                // Ending in finally closes the dialog even when an assert above fails; afterwards
                // the handle holds no thread.
                Assert.True(ProgressDialog.End(handle));
            }
            Assert.Null(handle.ProgressThread);
        }

        #endregion

        #region DropDownFormSortSetting

        private static void Click(System.Windows.Forms.Form form, string buttonName)
        {
            // Find with true searches nested controls as well.
            var button = (FlatButton)form.Controls.Find(buttonName, true).Single();
            // OnButtonClick is not public on FlatButton, so it is called by reflection with empty
            // event args.
            typeof(FlatButton).GetMethod("OnButtonClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(button, new object[] { EventArgs.Empty });
        }

        [Fact]
        public void SortSettingMovesKeysWithItsButtonsUnlessTheOwnerCancels()
        {
            var names = new Dictionary<string, string> { { "A", "Pipes" }, { "B", "Ducts" }, { "C", "Trays" } };
            using (var form = new DropDownFormSortSetting(names))
            {
                // Reading Handle creates the window handle without showing the form.
                IntPtr handle = form.Handle;
                form.SortDirections = new Dictionary<string, string> { { "A", "ASC" }, { "B", "NONE" }, { "C", "DESC" } };
                var reported = new List<string[]>();
                bool cancel = false;
                // The handler records the key order each change offers and refuses it whenever
                // cancel is set.
                form.SortChanging += (s, e) => { reported.Add(e.SortDirections.Keys.ToArray()); e.Cancel = cancel; };

                form.SelectedDirection = "C";
                Click(form, "upButton");
                Assert.Equal(new[] { "A", "C", "B" }, reported.Last());
                // With C selected, Up swaps C and B; the change is applied, and C keeps its DESC
                // direction.
                Assert.Equal(new[] { "A", "C", "B" }, form.SortDirections.Keys.ToArray());
                Assert.Equal("DESC", form.SortDirections["C"]);

                // The owner refuses: the order it was offered is not applied.
                cancel = true;
                ((System.Windows.Forms.DataGridView)form.Controls.Find("sortDataGridView", true).Single()).ClearSelection();
                form.SelectedDirection = "A";
                Click(form, "downButton");
                Assert.Equal(new[] { "C", "A", "B" }, reported.Last());
                // The refused order C, A, B was offered, but the keys stay A, C, B.
                Assert.Equal(new[] { "A", "C", "B" }, form.SortDirections.Keys.ToArray());

                // The first key cannot move further up: no change is offered.
                int count = reported.Count;
                Click(form, "upButton");
                Assert.Equal(count, reported.Count);
            }
        }

        #endregion

        #region ParameterValuesCollection

        [Fact]
        public void ParameterValuesAreCollectedPerFamilyAndTypeWithoutRepeats()
        {
            var collection = new ParameterValuesCollection();
            collection.Add(12, "A", "k", "Group", "Name", "1");
            collection.Add(12, "A", "k", "Other", "Other", "2");
            collection.Add(12, "A", "k", "Group", "Name", "1");
            collection.Add(12, null, "k", "Group", "Name", "family");

            ParameterValuesItem item = collection.GetValuesItem(12, "A", "k");
            // The repeated value 1 is kept once; value 2 joins the same item although it came with
            // another group and name.
            Assert.Equal(new[] { "1", "2" }, item.ParameterValues.ToArray());
            // The group and name of the first Add stay on the item.
            Assert.Equal("Group", item.ParameterGroup);
            Assert.Equal("Name", item.ParameterName);
            // No type name keys the family itself; "" and null mean the same.
            Assert.Equal(new[] { "family" }, collection.GetValuesDictionary(12, "")["k"].ParameterValues.ToArray());
            // An unknown category gives an empty dictionary, and an unknown key gives null.
            Assert.Empty(collection.GetValuesDictionary(13, "A"));
            Assert.Null(collection.GetValuesItem(12, "A", "missing"));
        }

        #endregion
    }
}
