using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace SelveFen.Tests
{
    /// <summary>
    /// What the job tests share: a folder of the test's own (also the per-user settings folder),
    /// the samples the host opens, and a user answering the dialogs.
    /// </summary>
    public abstract class HostTests : IDisposable
    {
        protected readonly string folder;

        protected HostTests(string name)
        {
            folder = Path.Combine(Path.GetTempPath(), name + "-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The per-user settings folder (%LOCALAPPDATA%, $XDG_DATA_HOME under Mono) is the test's own.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
        }

        public void Dispose()
        {
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }

        protected static string Sample(string name, [System.Runtime.CompilerServices.CallerFilePath] string source = "")
        {
            string directory = Path.GetDirectoryName(source);
            while (!File.Exists(Path.Combine(directory, "stubs", "Revit", "samples", name)))
                directory = Path.GetDirectoryName(directory);
            return Path.Combine(directory, "stubs", "Revit", "samples", name);
        }

        /// <summary>Answers the open dialogs every 100 ms with the first handler that takes one.</summary>
        protected static System.Windows.Forms.Timer Answer(Func<Form, bool> handler)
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

        /// <summary>Mono's managed file dialog with this title: types the name, then its button, or Cancel when null.</summary>
        protected static bool FileDialog(Form form, string title, string button, string fileName)
        {
            if (form.Text != title) return false;
            Button accept = Controls<Button>(form).FirstOrDefault(b => b.Text == (fileName == null ? "Cancel" : button));
            if (accept == null) return false;
            if (fileName != null)
                Controls<ComboBox>(form).First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = fileName;
            accept.PerformClick();
            return true;
        }

        protected static IEnumerable<T> Controls<T>(Control parent) where T : Control
        {
            foreach (Control control in parent.Controls)
            {
                if (control is T) yield return (T)control;
                foreach (T child in Controls<T>(control)) yield return child;
            }
        }
    }
}
