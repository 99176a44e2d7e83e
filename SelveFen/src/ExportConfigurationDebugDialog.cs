/*
 * Shows a small tool window of debug export options: three version radio buttons in one group and
 * three checkboxes. The public properties read and write the controls directly, so the controls
 * hold all the state. The window closes itself on Enter, on Escape or when it loses activation.
 */
namespace SelveFen
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.ExceptionServices;

    public class ExportConfigurationDebugDialog : Form
    {
        private GroupBox groupBox1;
        private RadioButton version21RadioButton;
        private RadioButton version20RadioButton;
        private RadioButton version10RadioButton;
        private CheckBox exportAllFamiliesCheckBox;
        private CheckBox exportPolygonMeshAlwaysCheckBox;
        private GroupBox groupBox2;
        private CheckBox warningLogCheckBox;
        private Container components = null;

        /// <summary>
        /// If InitializeComponent throws, flag stays false and the finally block disposes the
        /// partly built form before the exception propagates.
        /// </summary>
        public ExportConfigurationDebugDialog()
        {
            bool flag = false;
            try
            {
                this.InitializeComponent();
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Null-checked because the components container may never have been assigned.
        /// </summary>
        private void DisposeComponents()
        {
            Container container = this.components;
            if (container != null)
            {
                container.Dispose();
            }
        }

        /// <summary>
        /// Builds the controls with layout suspended and applies each control's text, position and
        /// size from the form's resources under its name. Placing the three radio buttons in
        /// groupBox1 makes them mutually exclusive.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ExportConfigurationDebugDialog));
            this.groupBox1 = new GroupBox();
            this.version21RadioButton = new RadioButton();
            this.version20RadioButton = new RadioButton();
            this.version10RadioButton = new RadioButton();
            this.exportAllFamiliesCheckBox = new CheckBox();
            this.exportPolygonMeshAlwaysCheckBox = new CheckBox();
            this.groupBox2 = new GroupBox();
            this.warningLogCheckBox = new CheckBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            base.SuspendLayout();
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.version21RadioButton);
            this.groupBox1.Controls.Add(this.version20RadioButton);
            this.groupBox1.Controls.Add(this.version10RadioButton);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            resources.ApplyResources(this.version21RadioButton, "version21RadioButton");
            this.version21RadioButton.Name = "version21RadioButton";
            this.version21RadioButton.TabStop = true;
            this.version21RadioButton.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.version20RadioButton, "version20RadioButton");
            this.version20RadioButton.Name = "version20RadioButton";
            this.version20RadioButton.TabStop = true;
            this.version20RadioButton.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.version10RadioButton, "version10RadioButton");
            this.version10RadioButton.Name = "version10RadioButton";
            this.version10RadioButton.TabStop = true;
            this.version10RadioButton.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.exportAllFamiliesCheckBox, "exportAllFamiliesCheckBox");
            this.exportAllFamiliesCheckBox.Name = "exportAllFamiliesCheckBox";
            this.exportAllFamiliesCheckBox.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.exportPolygonMeshAlwaysCheckBox, "exportPolygonMeshAlwaysCheckBox");
            this.exportPolygonMeshAlwaysCheckBox.Name = "exportPolygonMeshAlwaysCheckBox";
            this.exportPolygonMeshAlwaysCheckBox.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.warningLogCheckBox);
            this.groupBox2.Controls.Add(this.exportPolygonMeshAlwaysCheckBox);
            this.groupBox2.Controls.Add(this.exportAllFamiliesCheckBox);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            resources.ApplyResources(this.warningLogCheckBox, "warningLogCheckBox");
            this.warningLogCheckBox.Name = "warningLogCheckBox";
            this.warningLogCheckBox.UseVisualStyleBackColor = true;
            resources.ApplyResources(this, "$this");
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ControlBox = false;
            base.Controls.Add(this.groupBox2);
            base.Controls.Add(this.groupBox1);
            base.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "ExportConfigurationDebugDialog";
            base.ShowIcon = false;
            base.ShowInTaskbar = false;
            base.Deactivate += new EventHandler(this.ExportConfigurationDebugDialog_Deactivate);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Maps the checked button to a number: 1.0 gives 1 and 2.0 gives 2. Anything else,
        /// including no button checked, gives 0x201.
        /// </summary>
        public uint DebugSaveVersion
        {
            get
            {
                if (this.version10RadioButton.Checked)
                {
                    return 1;
                }
                if (this.version20RadioButton.Checked)
                {
                    return 2;
                }
                return 0x201;
            }
            set
            {
                // Clearing all three first ensures at most one ends up checked. A value other than
                // 1, 2 or 0x201, such as 3, leaves none checked, and the getter then reports
                // 0x201.
                this.version10RadioButton.Checked = false;
                this.version20RadioButton.Checked = false;
                this.version21RadioButton.Checked = false;
                switch (value)
                {
                    case 1:
                        this.version10RadioButton.Checked = true;
                        return;

                    case 2:
                        this.version20RadioButton.Checked = true;
                        return;
                }
                if (value == 0x201)
                {
                    this.version21RadioButton.Checked = true;
                }
            }
        }

        public bool DebugWarningLog
        {
            // U1 marshals the bool as a single byte for native callers.
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.warningLogCheckBox.Checked;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.warningLogCheckBox.Checked = value;
            }
        }

        public bool DebugMustExportSolids
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.exportPolygonMeshAlwaysCheckBox.Checked;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.exportPolygonMeshAlwaysCheckBox.Checked = value;
            }
        }

        public bool DebugExportAllFamilies
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.exportAllFamiliesCheckBox.Checked;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.exportAllFamiliesCheckBox.Checked = value;
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Enter and Escape both close the form and report the key as handled. Every other key
            // gets normal dialog processing.
            if (keyData == Keys.Return)
            {
                base.Close();
                return true;
            }
            if (keyData == Keys.Escape)
            {
                base.Close();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// Closing on deactivation dismisses the window as soon as another window takes focus.
        /// </summary>
        private void ExportConfigurationDebugDialog_Deactivate(object sender, EventArgs e)
        {
            base.Close();
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The finally block still runs the base disposal if releasing the container throws.
            // The finalizer path (false) skips managed components.
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
