/*
 * Shows a small tool window with four flat buttons that act as a single-choice group for an
 * RfaPartsDirection value. Clicking a button sets PartsDirection, which checks only that button,
 * and then raises RadioChanged. The caller places the window against a cell rectangle with
 * CalcBounds and reads PartsDirection back. The window closes when Escape is pressed or when it
 * loses activation, so it behaves like a drop-down list.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Printing;
using SelveFen.Forms;
using System.Drawing;

namespace SelveFen.UI.RfaExport {
	public class RfaExportDirectionDropDown : System.Windows.Forms.Form {
		public event System.EventHandler RadioChanged;

		private SelveFen.Forms.FlatButton attachToCeilingButton;
		private SelveFen.Forms.FlatButton attachToWallFrontButton;
		private SelveFen.Forms.FlatButton onTheFloorButton;
		private SelveFen.Forms.FlatButton attachToWallBackButton;

		private System.ComponentModel.IContainer components = null;

		public RfaExportDirectionDropDown() {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// This runs after InitializeComponent so that it acts on the controls and resources
			// that have already been created.
			SelveFen.Forms.LanguageText.SetupDefaultFont(this);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RfaExportDirectionDropDown));
			this.attachToCeilingButton = new SelveFen.Forms.FlatButton();
			this.attachToWallFrontButton = new SelveFen.Forms.FlatButton();
			this.onTheFloorButton = new SelveFen.Forms.FlatButton();
			this.attachToWallBackButton = new SelveFen.Forms.FlatButton();
			this.SuspendLayout();
			// 
			// attachToCeilingButton
			// 
			resources.ApplyResources(this.attachToCeilingButton, "attachToCeilingButton");
			this.attachToCeilingButton.FlatStyle = false;
			this.attachToCeilingButton.LargeImage = true;
			this.attachToCeilingButton.Name = "attachToCeilingButton";
			this.attachToCeilingButton.ShowImage = true;
			this.attachToCeilingButton.TextHorizontalAlignment = SelveFen.Forms.FlatButton.TextAlignment.Center;
			this.attachToCeilingButton.ButtonClick += new System.EventHandler(this.AttachToCeilingButton_ButtonClick);
			// 
			// attachToWallFrontButton
			// 
			resources.ApplyResources(this.attachToWallFrontButton, "attachToWallFrontButton");
			this.attachToWallFrontButton.FlatStyle = false;
			this.attachToWallFrontButton.LargeImage = true;
			this.attachToWallFrontButton.Name = "attachToWallFrontButton";
			this.attachToWallFrontButton.ShowImage = true;
			this.attachToWallFrontButton.TextHorizontalAlignment = SelveFen.Forms.FlatButton.TextAlignment.Center;
			this.attachToWallFrontButton.ButtonClick += new System.EventHandler(this.AttachToWallFrontButton_ButtonClick);
			// 
			// onTheFloorButton
			// 
			resources.ApplyResources(this.onTheFloorButton, "onTheFloorButton");
			this.onTheFloorButton.FlatStyle = false;
			this.onTheFloorButton.LargeImage = true;
			this.onTheFloorButton.Name = "onTheFloorButton";
			this.onTheFloorButton.ShowImage = true;
			this.onTheFloorButton.TextHorizontalAlignment = SelveFen.Forms.FlatButton.TextAlignment.Center;
			this.onTheFloorButton.ButtonClick += new System.EventHandler(this.OnTheFloorButton_ButtonClick);
			// 
			// attachToWallBackButton
			// 
			resources.ApplyResources(this.attachToWallBackButton, "attachToWallBackButton");
			this.attachToWallBackButton.FlatStyle = false;
			this.attachToWallBackButton.LargeImage = true;
			this.attachToWallBackButton.Name = "attachToWallBackButton";
			this.attachToWallBackButton.ShowImage = true;
			this.attachToWallBackButton.TextHorizontalAlignment = SelveFen.Forms.FlatButton.TextAlignment.Center;
			this.attachToWallBackButton.ButtonClick += new System.EventHandler(this.AttachToWallBackButton_ButtonClick);
			// 
			// RfaExportDirectionDropDown
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.ControlBox = false;
			this.Controls.Add(this.attachToWallBackButton);
			this.Controls.Add(this.attachToCeilingButton);
			this.Controls.Add(this.attachToWallFrontButton);
			this.Controls.Add(this.onTheFloorButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RfaExportDirectionDropDown";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Deactivate += new System.EventHandler(this.RfaExportDirectionDropDown_Deactivate);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The getter tests the buttons in a fixed order (floor, ceiling, wall front, wall back)
		/// and returns the first checked one. The floor button maps to Upper and the ceiling button
		/// maps to Lower. It returns Unknown when no button is checked.
		/// </summary>
		public RfaPartsDirection PartsDirection {
			get {
				if (onTheFloorButton.Checked)
					return RfaPartsDirection.Upper;
				else if (attachToCeilingButton.Checked)
					return RfaPartsDirection.Lower;
				else if (attachToWallFrontButton.Checked)
					return RfaPartsDirection.Front;
				else if (attachToWallBackButton.Checked)
					return RfaPartsDirection.Back;
				else
					return RfaPartsDirection.Unknown;
			}
			// All four buttons are cleared first, so at most one stays checked. A value with no
			// case, such as Unknown, leaves none checked, and the getter then returns Unknown.
			set {
				onTheFloorButton.Checked = false;
				attachToCeilingButton.Checked = false;
				attachToWallFrontButton.Checked = false;
				attachToWallBackButton.Checked = false;
				switch (value) {
				case RfaPartsDirection.Upper:
					onTheFloorButton.Checked = true;
					break;
				case RfaPartsDirection.Lower:
					attachToCeilingButton.Checked = true;
					break;
				case RfaPartsDirection.Front:
					attachToWallFrontButton.Checked = true;
					break;
				case RfaPartsDirection.Back:
					attachToWallBackButton.Checked = true;
					break;
				}
			}
		}

		/// <summary>
		/// Same as the two-argument overload, but it always opens downward from the cell.
		/// </summary>
		public void CalcBounds(Rectangle cellBounds) {
			CalcBounds(cellBounds, false);
		}

		/// <summary>
		/// The height is fixed at 300. The width is raised to the cell width and then clamped to
		/// the range 400 to 1000. For example, a 250-wide cell gives 400, a 700-wide cell gives
		/// 700, and a 1200-wide cell gives 1000. The dropup flag picks whether the window is placed
		/// above or below the cell.
		/// </summary>
		public void CalcBounds(Rectangle cellBounds, bool dropup) {
			Size border = SystemInformation.BorderSize;
			Size dropSize = new Size();
			dropSize.Width += border.Width * 2;
			dropSize.Height = 300;
			dropSize.Width += SystemInformation.VerticalScrollBarWidth;
			if (dropSize.Width < cellBounds.Width)
				dropSize.Width = cellBounds.Width;
			if (dropSize.Width < 400)
				dropSize.Width = 400;
			if (dropSize.Width > 1000)
				dropSize.Width = 1000;
			if (dropup)
				this.Bounds = SelveFen.Forms.ControlPaint.GetDropUpBounds(cellBounds, dropSize);
			else
				this.Bounds = SelveFen.Forms.ControlPaint.GetDropDownBounds(cellBounds, dropSize);
		}

		/// <summary>
		/// Escape closes the window and returns true to mark the key as handled. Every other key
		/// goes to the base form.
		/// </summary>
		protected override bool ProcessDialogKey(Keys keyData) {
			if (keyData == Keys.Escape) {
				this.Close();
				return true;
			}
			else
				return base.ProcessDialogKey(keyData);
		}

		/// <summary>
		/// Each click handler first sets the matching direction, so the single-choice state is
		/// updated before RadioChanged listeners read PartsDirection.
		/// </summary>
		private void OnTheFloorButton_ButtonClick(object sender, EventArgs e) {
			PartsDirection = RfaPartsDirection.Upper;
			RadioChanged(this, null);
		}

		private void AttachToWallFrontButton_ButtonClick(object sender, EventArgs e) {
			PartsDirection = RfaPartsDirection.Front;
			RadioChanged(this, null);
		}

		private void AttachToWallBackButton_ButtonClick(object sender, EventArgs e) {
			PartsDirection = RfaPartsDirection.Back;
			RadioChanged(this, null);
		}

		private void AttachToCeilingButton_ButtonClick(object sender, EventArgs e) {
			PartsDirection = RfaPartsDirection.Lower;
			RadioChanged(this, null);
		}

		/// <summary>
		/// Clicking anywhere outside the window deactivates it and closes it, just like Escape.
		/// </summary>
		private void RfaExportDirectionDropDown_Deactivate(object sender, EventArgs e) {
			this.Close();
		}
	}
}
