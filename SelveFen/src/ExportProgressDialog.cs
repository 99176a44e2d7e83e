/*
 * Shows a modal progress dialog on its own STA background thread while the calling thread runs an
 * export, and passes progress and cancel requests between the two threads. Start launches the
 * thread and blocks until the dialog is shown. SetSection and PerformStep marshal updates onto the
 * dialog thread with Invoke, and End forces the dialog closed and waits for it. The static
 * ManualResetEvent is shared by both threads: it first signals that the dialog has appeared, then
 * that the user asked to cancel, and last that the form has closed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

namespace SelveFen {
    public class ExportProgressDialog : System.Windows.Forms.Form {
        private System.Windows.Forms.Label messageLabel;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Label progressLabel;
        private System.ComponentModel.Container components = null;

        private int currentSection;
        private int sectionMaxValue;
        private int sectionCurrentValue;
        private bool trueClose = false;

        private static Thread progressThread = null;
        private static ExportProgressDialog progressDialog = null;
        private static ManualResetEvent mainThreadBlockEvent = null;

        public delegate void SetSectionInvoker(int section, int maxValue);

        public ExportProgressDialog() {
            try {
                InitializeComponent();
                LanguageText.SetupDefaultFont(this);
            } catch {
                base.Dispose(true);
                throw;
            }
        }

        protected override void Dispose(bool disposing) {
            try {
                if (disposing)
                    if (components != null)
                        components.Dispose();
            } finally {
                base.Dispose(disposing);
            }
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportProgressDialog));
            this.messageLabel = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.cancelButton = new System.Windows.Forms.Button();
            this.progressLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // messageLabel
            // 
            resources.ApplyResources(this.messageLabel, "messageLabel");
            this.messageLabel.Name = "messageLabel";
            // 
            // progressBar
            // 
            resources.ApplyResources(this.progressBar, "progressBar");
            this.progressBar.Maximum = 1000;
            this.progressBar.Name = "progressBar";
            this.progressBar.Step = 1;
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // progressLabel
            // 
            resources.ApplyResources(this.progressLabel, "progressLabel");
            this.progressLabel.Name = "progressLabel";
            // 
            // ExportProgressDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.progressLabel);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.messageLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExportProgressDialog";
            this.ShowIcon = false;
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Blocks until OnShown sets the event, then resets it so that a later set can only mean a
        /// cancel request or the form closing.
        /// </summary>
        public static void Start() {
            mainThreadBlockEvent = new ManualResetEvent(false);
            progressThread = new Thread(CreateProgressDialog);
            progressThread.IsBackground = true;
            progressThread.SetApartmentState(ApartmentState.STA);
            progressThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            progressThread.Start();
            mainThreadBlockEvent.WaitOne();
            mainThreadBlockEvent.Reset();
        }

        public static void SetSection(int section, int maxValue) {
            object[] args = {section, maxValue};
            progressDialog.Invoke(new SetSectionInvoker(progressDialog.SetProgressSection), args);
        }

        /// <summary>
        /// Returns true without stepping when cancel is still allowed and the event is set, which
        /// OnFormClosing does on a close attempt. The event is not reset here, so every later call
        /// also returns true.
        /// </summary>
        public static bool PerformStep() {
            if (progressDialog.cancelButton.Enabled)
                if (mainThreadBlockEvent.WaitOne(0))
                    return true;
            progressDialog.Invoke(new MethodInvoker(progressDialog.ProgressPerformStep));
            return false;
        }

        public static void End() {
            if (null == progressDialog || null == mainThreadBlockEvent || null == progressThread)
                return;
            if (null == mainThreadBlockEvent)
                return;
            // Clearing the event first discards any pending cancel signal, so the wait below ends
            // only when OnFormClosed sets it.
            mainThreadBlockEvent.Reset();
            progressDialog.trueClose = true;
            progressDialog.Invoke(new MethodInvoker(progressDialog.Close));
            mainThreadBlockEvent.WaitOne();
            progressThread = null;
            mainThreadBlockEvent = null;
        }

        /// <summary>
        /// Runs on the progress thread, where ShowDialog keeps the message loop alive until End
        /// closes the form, and then clears the static reference.
        /// </summary>
        private static void CreateProgressDialog() {
            progressDialog = new ExportProgressDialog();
            progressDialog.ShowDialog();
            progressDialog = null;
        }

        /// <summary>
        /// Maps the step count of the current section onto the bar's 0 to 1000 range: section 1
        /// fills 0 to 800, section 2 fills 800 to 900, and section 3 fills 900 to 1000. For
        /// example, step 10 of 40 in section 1 gives 10 * 800 / 40 = 200, and step 3 of 5 in
        /// section 2 gives 3 * 100 / 5 + 800 = 860. Any other section number leaves the bar at 0,
        /// and maxValue must be positive.
        /// </summary>
        private void ProgressPerformStep() {
            int value;
            sectionCurrentValue++;
            value = 0;
            switch (currentSection) {
            case 1:
                value = sectionCurrentValue * 800 / sectionMaxValue;
                break;
            case 2:
                value = sectionCurrentValue * 100 / sectionMaxValue + 800;
                break;
            case 3:
                value = sectionCurrentValue * 100 / sectionMaxValue + 900;
                break;
            }
            progressBar.Value = value;
            progressLabel.Text = String.Format(LanguageText.ExportProgressDialog.Text01, sectionCurrentValue, sectionMaxValue);
            this.Update();
        }

        private void SetProgressSection(int section, int maxValue) {
            currentSection = section;
            sectionMaxValue = maxValue;
            sectionCurrentValue = 0;
            switch (section) {
            case 1:
                messageLabel.Text = LanguageText.ExportProgressDialog.Message01;
                break;
            case 2:
                messageLabel.Text = LanguageText.ExportProgressDialog.Message02;
                break;
            case 3:
                messageLabel.Text = LanguageText.ExportProgressDialog.Message03;
                // From the third section on, cancel is refused: PerformStep stops checking the
                // event, and close attempts no longer signal it.
                cancelButton.Enabled = false;
                break;
            }
            this.Update();
        }

        protected override void OnShown(EventArgs e) {
            base.OnShown(e);
            mainThreadBlockEvent.Set();
        }

        protected override void OnFormClosed(FormClosedEventArgs e) {
            base.OnFormClosed(e);
            mainThreadBlockEvent.Set();
        }

        /// <summary>
        /// Only End sets trueClose, so any other close, such as the cancel button, Escape or the
        /// title bar, is cancelled. While cancel is still enabled, that close attempt becomes a
        /// cancel signal.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e) {
            base.OnFormClosing(e);
            if (!trueClose) {
                e.Cancel = true;
                if (cancelButton.Enabled)
                    mainThreadBlockEvent.Set();
            }
        }
    }
}
