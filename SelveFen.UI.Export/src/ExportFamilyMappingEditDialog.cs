/*
 * Edits one family mapping item: which loaded Revit family, and optionally which type, maps to an
 * export entity type, and the text value of each of its parameters. The caller sets the families
 * and existing items, then assigns SelectedItem. That fills the combo boxes and builds the
 * parameter grid, and SelectedItem is read back as a clone after OK. Values are typed into a
 * borderless text box laid over the cell. A drop-down button painted in the value cell splices
 * bracketed geometry parameter names into the text. FormClosing blocks OK while required values
 * are blank and asks before duplicating a family and type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.Resources;

using Autodesk.Revit.DB;
using Color = System.Drawing.Color;
using Form = System.Windows.Forms.Form;
using Panel = System.Windows.Forms.Panel;
using Point = System.Drawing.Point;
using SelveFen.Geometries;
using SelveFen.UI.Forms;
using ButtonState = SelveFen.Forms.ButtonState;
using CustomComboBox = SelveFen.Forms.CustomComboBox;
using DropDownFormParameterList = SelveFen.Forms.DropDownFormParameterList;
using ControlPaint = SelveFen.Forms.ControlPaint;
using DataGridView = SelveFen.Forms.DataGridView;

namespace SelveFen.UI.Export
{
	public class ExportFamilyMappingEditDialog : Form
	{
		/// <summary>
		/// The constructor chooses only CreateNew or Editing. The SelectedItem setter switches to
		/// Viewer when an edited item's family is not among the loaded families.
		/// </summary>
		private enum EditMode
		{
			CreateNew,
			Editing,
			Viewer
		}

		private IContainer components;
		private Button cancelButton;
		private Button okButton;
		private Label label1;
		private Label label3;
		private DataGridView parameterDataGridView;
		private TextBox cellEditTextBox;
		/// <summary>
		/// Cell that the overlay text box is editing, or null when no edit is open. ProcessCmdKey,
		/// ShowCellEditTextBox and HideCellEditTextBox all test it.
		/// </summary>
		private DataGridViewCell editingCell;

		/// <summary>
		/// Maps family name to type name to the sweep types already mapped. SetUsingFamilyNames
		/// builds it and FormClosing reads it. Fixture items add a type entry with an empty sweep
		/// list.
		/// </summary>
		private Dictionary<string, Dictionary<string, List<GeometryTypes>>> usingFamilyNames;
		/// <summary>
		/// Loaded families, set by SetFamilyElements. Only the values are enumerated here, and the
		/// whole dictionary is handed to the family drop-down.
		/// </summary>
		private Dictionary<int, Autodesk.Revit.DB.Family> familyElements;
		/// <summary>
		/// Category ids in order of preference. They are used for the fallback family of a new
		/// mapping and passed to the family drop-down.
		/// </summary>
		private List<int> categoryFilter;

		/// <summary>
		/// Bracketed geometry parameter names of the selected family. The SelectedFamily setter
		/// rebuilds it, and the value drop-down offers it and matches tokens against it.
		/// </summary>
		private List<string> parameterValueList;

		/// <summary>
		/// Row pressed in the value column, or -1. CellMouseUp acts only when the release is on
		/// this same row.
		/// </summary>
		private int editingRowIndex;
		/// <summary>
		/// Copy of editingRowIndex taken when the parameter list closes. The Selected callback
		/// reads it to know which cell to change.
		/// </summary>
		private int editingRowIndexBak;
		/// <summary>
		/// Start and length of the bracketed token that a pick will replace. Both are -1 when no
		/// token is to be replaced.
		/// </summary>
		private int replaceParameterValueStartIndex;
		private int replaceParameterValueCharCount;
		/// <summary>
		/// True when the cell text ended in an operator, so the pick is appended to the text
		/// instead of replacing it.
		/// </summary>
		private bool replaceParameterAddFlag;

		/// <summary>
		/// Drawn state of the value cell's drop-down button: Normal, Hot while hovered, or Pressed
		/// while held.
		/// </summary>
		private ButtonState valueButtonState;
		/// <summary>
		/// True from a press on the drop-down button until the release, or until the mouse leaves
		/// the cell.
		/// </summary>
		private bool valueButtonClicking;

		private EditMode editMode;

		/// <summary>
		/// Set while the SelectedFamily setter refills the entity list, so that
		/// EntityComboBox_SelectedIndexChanged does not rebuild the table mid-way.
		/// </summary>
		private bool skipTypeComboEvent;
		/// <summary>
		/// Set while the grid is rebuilt, so that SelectionChanged does not update the delete
		/// button for half-built rows.
		/// </summary>
		private bool skipParameterDataGridViewEvent;
		private Document document;
		private DropDownFormFamilyList familyComboDropDownFormList;
		private Family selectedFamily;
		/// <summary>
		/// Working copy of the mapping item. It is never handed out directly, because both the
		/// SelectedItem getter and setter clone.
		/// </summary>
		private ExportFamilyMapping.Item selectedItem;
		/// <summary>
		/// Set in FormClosing when the user agrees to map a family and type that already have a
		/// mapping.
		/// </summary>
		private bool createOverride;
		private CustomComboBox familyComboBox;
		private DataGridViewTextBoxColumn syrarioParameterColumn;
		private DataGridViewTextBoxColumn revitParameterColumn;
		private CheckBox typeCheckBox;
		private ComboBox typeComboBox;
		private PictureBox arrowPictureBox;
		private PictureBox guidePictureBox;
		private Panel guidePanel;
		private ComboBox entityComboBox;
		private RadioButton straightRadioButton;
		private RadioButton arcRadioButton;
		private Panel curveTypePanel;
		private Label label2;
		private Label label4;
		private Panel familyNotLoadedPanel;
		private Button addParameterButton;
		private Button deleteParameterButton;

		// セルのドロップダウンボタンの幅
		private int cellDropDownButtonWidth;

		/// <summary>
		/// Both branches below read controls, so InitializeComponent has to run first. isEdit
		/// decides which controls the user can still change.
		/// </summary>
		public ExportFamilyMappingEditDialog(Document document, List<int> categoryFilter, bool isEdit)
		{
			this.InitializeComponent();
			SelveFen.LanguageText.SetupDefaultFont(this);

			this.document = document;
			this.categoryFilter = categoryFilter;

			// The button width scales 17 pixels by the export auto-scale factor, so a factor of
			// 1.5 gives 26 after rounding (25.5). The painting and hit tests all use this width.
			this.cellDropDownButtonWidth = (int)DotCAD.Math.Calc.Round(SelveFen.Forms.FormAttribute.DefaultAutoScaleFactor.Width * 17, 0);

			// 編集前にInitializeComponentメソッドを呼び出す必要があります。
			if (isEdit)
			{
				// Editing fixes the mapping's family, type and sweep type. Only the entity type
				// and the parameter values stay editable.
				this.editMode = EditMode.Editing;
				this.familyComboBox.Enabled = false;
				this.typeCheckBox.Enabled = false;
				this.typeComboBox.Enabled = false;
				this.curveTypePanel.Enabled = false;

				this.Text = LanguageText.ExportFamilyMappingEditDialog.Title01;
			}
			else
			{
				this.editMode = EditMode.CreateNew;

				this.Text = LanguageText.ExportFamilyMappingEditDialog.Title02;

			}

			this.parameterValueList = new List<string>();

			// The overlay editor belongs to the form, not the grid. GetValueBounds therefore turns
			// grid cell coordinates into form coordinates for it.
			this.cellEditTextBox = new TextBox();
			this.cellEditTextBox.BorderStyle = BorderStyle.None;
			this.cellEditTextBox.Visible = false;
			// Leaving the box commits its text into the cell.
			this.cellEditTextBox.Leave += CellEditTextBox_Leave;

			this.Controls.Add(this.cellEditTextBox);

			// Removing and re-adding the grid puts it after the edit text box in the control
			// order, which keeps the overlay text box drawn on top of the grid.
			this.Controls.Remove(this.parameterDataGridView);
			this.Controls.Add(this.parameterDataGridView);

			// Starts empty, so FormClosing finds no duplicates unless SetUsingFamilyNames is
			// called.
			this.usingFamilyNames = new Dictionary<string, Dictionary<string, List<GeometryTypes>>>();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The grid's EditMode is EditProgrammatically, so its built-in editor never opens and all
		/// editing goes through the overlay text box. The family combo box gets no items and is
		/// painted by DrawItem.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(ExportFamilyMappingEditDialog));
			this.cancelButton = new Button();
			this.okButton = new Button();
			this.label1 = new Label();
			this.label3 = new Label();
			this.parameterDataGridView = new DataGridView();
			this.syrarioParameterColumn = new DataGridViewTextBoxColumn();
			this.revitParameterColumn = new DataGridViewTextBoxColumn();
			this.familyComboBox = new CustomComboBox();
			this.typeCheckBox = new CheckBox();
			this.typeComboBox = new ComboBox();
			this.arrowPictureBox = new PictureBox();
			this.guidePictureBox = new PictureBox();
			this.guidePanel = new Panel();
			this.entityComboBox = new ComboBox();
			this.straightRadioButton = new RadioButton();
			this.arcRadioButton = new RadioButton();
			this.curveTypePanel = new Panel();
			this.label2 = new Label();
			this.label4 = new Label();
			this.familyNotLoadedPanel = new Panel();
			this.addParameterButton = new Button();
			this.deleteParameterButton = new Button();
			((ISupportInitialize)this.parameterDataGridView).BeginInit();
			((ISupportInitialize)this.arrowPictureBox).BeginInit();
			((ISupportInitialize)this.guidePictureBox).BeginInit();
			this.guidePanel.SuspendLayout();
			this.curveTypePanel.SuspendLayout();
			this.familyNotLoadedPanel.SuspendLayout();
			this.SuspendLayout();
			componentResourceManager.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			componentResourceManager.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			componentResourceManager.ApplyResources(this.parameterDataGridView, "parameterDataGridView");
			this.parameterDataGridView.AllowUserToAddRows = false;
			this.parameterDataGridView.AllowUserToDeleteRows = false;
			this.parameterDataGridView.AllowUserToResizeRows = false;
			this.parameterDataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.parameterDataGridView.Columns.AddRange(new DataGridViewColumn[2]
			{
				this.syrarioParameterColumn,
				this.revitParameterColumn
			});
			this.parameterDataGridView.EditMode = DataGridViewEditMode.EditProgrammatically;
			parameterDataGridView.EnabledRowsMoveInsertByDragDrop = false;
			parameterDataGridView.IntervalScrollByDragDrop = 100;
			parameterDataGridView.MultiSelect = false;
			this.parameterDataGridView.Name = "parameterDataGridView";
			this.parameterDataGridView.RowHeadersVisible = false;
			this.parameterDataGridView.RowsDownButton = null;
			this.parameterDataGridView.RowsUpButton = null;
			this.parameterDataGridView.RowTemplate.Height = 21;
			this.parameterDataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			this.parameterDataGridView.CellMouseDown += this.ParameterDataGridView_CellMouseDown;
			this.parameterDataGridView.CellMouseLeave += this.ParameterDataGridView_CellMouseLeave;
			this.parameterDataGridView.CellMouseMove += this.ParameterDataGridView_CellMouseMove;
			this.parameterDataGridView.CellMouseUp += this.ParameterDataGridView_CellMouseUp;
			this.parameterDataGridView.CellPainting += this.ParameterDataGridView_CellPainting;
			this.parameterDataGridView.Scroll += this.ParameterDataGridView_Scroll;
			this.parameterDataGridView.SelectionChanged += this.ParameterDataGridView_SelectionChanged;
			this.parameterDataGridView.Layout += this.ParameterDataGridView_Layout;
			componentResourceManager.ApplyResources(this.syrarioParameterColumn, "syrarioParameterColumn");
			this.syrarioParameterColumn.Name = "syrarioParameterColumn";
			this.syrarioParameterColumn.ReadOnly = true;
			this.syrarioParameterColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
			this.revitParameterColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			componentResourceManager.ApplyResources(this.revitParameterColumn, "revitParameterColumn");
			this.revitParameterColumn.Name = "revitParameterColumn";
			this.revitParameterColumn.Resizable = DataGridViewTriState.True;
			this.revitParameterColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
			componentResourceManager.ApplyResources(this.familyComboBox, "familyComboBox");
			this.familyComboBox.Name = "familyComboBox";
			this.familyComboBox.DrawItem += FamilyComboBox_DrawItem;
			this.familyComboBox.DropDown += FamilyComboBox_DropDown;
			componentResourceManager.ApplyResources(this.typeCheckBox, "typeCheckBox");
			this.typeCheckBox.Name = "typeCheckBox";
			typeCheckBox.UseVisualStyleBackColor = true;
			typeCheckBox.CheckedChanged += TypeCheckBox_CheckedChanged;
			componentResourceManager.ApplyResources(this.typeComboBox, "typeComboBox");
			this.typeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.typeComboBox.FormattingEnabled = true;
			this.typeComboBox.Name = "typeComboBox";
			componentResourceManager.ApplyResources(this.arrowPictureBox, "arrowPictureBox");
			this.arrowPictureBox.Name = "arrowPictureBox";
			this.arrowPictureBox.TabStop = false;
			componentResourceManager.ApplyResources(this.guidePictureBox, "guidePictureBox");
			this.guidePictureBox.Name = "guidePictureBox";
			this.guidePictureBox.TabStop = false;
			componentResourceManager.ApplyResources(this.guidePanel, "guidePanel");
			this.guidePanel.BackColor = Color.White;
			this.guidePanel.BorderStyle = BorderStyle.FixedSingle;
			this.guidePanel.Controls.Add(this.guidePictureBox);
			this.guidePanel.Name = "guidePanel";
			componentResourceManager.ApplyResources(this.entityComboBox, "entityComboBox");
			this.entityComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.entityComboBox.FormattingEnabled = true;
			this.entityComboBox.Name = "entityComboBox";
			this.entityComboBox.SelectedIndexChanged += new EventHandler(this.EntityComboBox_SelectedIndexChanged);
			componentResourceManager.ApplyResources(this.straightRadioButton, "straightRadioButton");
			this.straightRadioButton.Checked = true;
			this.straightRadioButton.Name = "straightRadioButton";
			this.straightRadioButton.TabStop = true;
			this.straightRadioButton.UseVisualStyleBackColor = true;
			this.straightRadioButton.CheckedChanged += this.CurveTypeRadioButton_CheckedChanged;
			componentResourceManager.ApplyResources(this.arcRadioButton, "arcRadioButton");
			this.arcRadioButton.Name = "arcRadioButton";
			this.arcRadioButton.UseVisualStyleBackColor = true;
			this.arcRadioButton.CheckedChanged += this.CurveTypeRadioButton_CheckedChanged;
			componentResourceManager.ApplyResources(this.curveTypePanel, "curveTypePanel");
			this.curveTypePanel.Controls.Add(this.label2);
			this.curveTypePanel.Controls.Add(this.arcRadioButton);
			this.curveTypePanel.Controls.Add(this.straightRadioButton);
			this.curveTypePanel.Name = "curveTypePanel";
			componentResourceManager.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			componentResourceManager.ApplyResources(this.label4, "label4");
			this.label4.ForeColor = Color.Red;
			this.label4.Name = "label4";
			componentResourceManager.ApplyResources(this.familyNotLoadedPanel, "familyNotLoadedPanel");
			this.familyNotLoadedPanel.Controls.Add(this.label4);
			this.familyNotLoadedPanel.Name = "familyNotLoadedPanel";
			componentResourceManager.ApplyResources(this.addParameterButton, "addParameterButton");
			this.addParameterButton.Name = "addParameterButton";
			this.addParameterButton.UseVisualStyleBackColor = true;
			this.addParameterButton.Click += new EventHandler(this.AddParameterButton_Click);
			componentResourceManager.ApplyResources(this.deleteParameterButton, "deleteParameterButton");
			this.deleteParameterButton.Name = "deleteParameterButton";
			this.deleteParameterButton.UseVisualStyleBackColor = true;
			this.deleteParameterButton.Click += new EventHandler(this.DeleteParameterButton_Click);
			componentResourceManager.ApplyResources(this, "$this");
			this.AcceptButton = this.okButton;
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.deleteParameterButton);
			this.Controls.Add(this.addParameterButton);
			this.Controls.Add(this.familyNotLoadedPanel);
			this.Controls.Add(this.curveTypePanel);
			this.Controls.Add(this.entityComboBox);
			this.Controls.Add(this.guidePanel);
			this.Controls.Add(this.arrowPictureBox);
			this.Controls.Add(this.typeComboBox);
			this.Controls.Add(this.typeCheckBox);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.familyComboBox);
			this.Controls.Add(this.parameterDataGridView);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FamilyMappingEditDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new FormClosingEventHandler(FamilyMappingEditDialog_FormClosing);
			this.Load += new EventHandler(FamilyMappingEditDialog_Load);
			this.Layout += FamilyMappingEditDialog_Layout;
			((ISupportInitialize)this.parameterDataGridView).EndInit();
			((ISupportInitialize)this.arrowPictureBox).EndInit();
			((ISupportInitialize)this.guidePictureBox).EndInit();
			this.guidePanel.ResumeLayout(false);
			this.curveTypePanel.ResumeLayout(false);
			this.familyNotLoadedPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		/// <summary>パラメータ一覧テーブルで選択されている行を取得する。</summary>
		public DataGridViewRow SelectedParameterRow
		{
			get
			{
				// MultiSelect is off and selection is by full row, so every selected cell is on
				// one row. The first cell with a valid row index gives that row, and the result is
				// null when nothing is selected.
				foreach (DataGridViewCell cell in this.parameterDataGridView.SelectedCells)
				{
					if ((cell.RowIndex >= 0) && (cell.RowIndex < this.parameterDataGridView.RowCount))
					{
						return this.parameterDataGridView.Rows[cell.RowIndex];
					}
				}
				return null;
			}
		}

		/// <summary>選択されているファミリ要素を取得または設定する。</summary>
		public Family SelectedFamily
		{
			get { return this.selectedFamily; }
			set
			{
				// Remembers the previous family's category and name. The table and selectedItem
				// are rebuilt only when these change, so re-setting the same family keeps the
				// values already entered.
				int categoryID = -1;
				string entityName = "";
				if (this.selectedFamily != null)
				{
					categoryID = this.selectedFamily.FamilyCategoryId.IntegerValue;
					entityName = this.selectedFamily.Name;
				}
				this.selectedFamily = value;
				// The type names are relisted from the new family's symbol ids. Ids that do not
				// resolve to a FamilySymbol are skipped.
				this.typeComboBox.Items.Clear();
				var selectedFamily = this.selectedFamily;
				if (selectedFamily != null)
				{
					foreach (var id in selectedFamily.GetFamilySymbolIds())
					{
						var element = document.GetElement(id) as FamilySymbol;
						if (element != null) this.typeComboBox.Items.Add(element.Name);
					}
				}
				// A type can be chosen only while creating a mapping and only if the family has at
				// least one type. The first type is then preselected.
				this.typeCheckBox.Enabled = ((editMode == EditMode.CreateNew)
					&& (this.typeComboBox.Items.Count > 0));
				if (this.typeCheckBox.Enabled)
					this.typeComboBox.SelectedIndex = 0;
				// Suppresses EntityComboBox_SelectedIndexChanged while the entity list is
				// refilled, so that UpdateParameterTable runs once, below, after selectedItem is
				// rebuilt.
				this.skipTypeComboEvent = true;
				int selectedEntityIndex = this.entityComboBox.SelectedIndex;
				this.entityComboBox.Items.Clear();
				var selectedFamily2 = this.selectedFamily;
				if (selectedFamily2 != null)
				{
					int categoryIdInt = selectedFamily2.FamilyCategoryId.IntegerValue;
					foreach (string name in ExportSettings.ExportFamilyMapping.GetEntityTypeNames(categoryIdInt, this.SelectedSweepType))
						this.entityComboBox.Items.Add(ExportSettings.ExportFamilyMapping.GetEntitySetting(name));
					if (this.entityComboBox.Items.Count > 0)
					{
						// The previous entity index is kept only within the same category. The
						// index refers to that category's entity list.
						if ((selectedEntityIndex != -1) && (this.selectedFamily.FamilyCategoryId.IntegerValue == categoryID))
							this.entityComboBox.SelectedIndex = selectedEntityIndex;
						else
							this.entityComboBox.SelectedIndex = 0;
					}
				}
				this.skipTypeComboEvent = false;
				if (this.selectedFamily != null)
				{
					if ((this.selectedFamily.FamilyCategoryId.IntegerValue != categoryID)
						|| (this.selectedFamily.Name != entityName))
					{
						// The grid is cleared before UpdateParameterTable saves it, so values
						// typed for the old family do not carry into the new item. The new item
						// starts with the default type name and the entity picked above.
						this.parameterDataGridView.Rows.Clear();
						var categorytype = this.selectedFamily.FamilyCategoryId.IntegerValue;
						if ((categorytype != (int)BuiltInCategory.OST_Doors)
							&& (categorytype != (int)BuiltInCategory.OST_Windows))
						{
							// Doors and windows become fixture items with no sweep type. Every
							// other category becomes a stick item that carries the sweep type.
							this.selectedItem = new ExportFamilyMapping.ItemOfStick(categorytype,
								this.selectedFamily.Name, "<default>", this.SelectedEntityTypeName,
								this.SelectedSweepType);
						}
						else
						{
							this.selectedItem = new ExportFamilyMapping.ItemOfFixture(categorytype,
								this.selectedFamily.Name, "<default>", this.SelectedEntityTypeName);
						}
					}
				}
				// Also runs when the family has not changed. UpdateParameterTable then saves the
				// grid into the kept item and rebuilds it, so no values are lost.
				this.UpdateParameterTable();

				// The drop-down offers only the geometry-group parameters of the first readable
				// type in the family, written in brackets as "[Name]" so they can be spliced into
				// expressions.
				this.parameterValueList.Clear();
				if (value != null)
				{
					FamilySymbol element = null;
					foreach (var id in value.GetFamilySymbolIds())
					{
						element = value.Document.GetElement(id) as FamilySymbol;
						if (element != null) break;
					}
					if (element != null)
					{
						foreach (Parameter p in element.GetOrderedParameters())
						{
							if (p.Definition == null) continue;
							if (p.Definition.ParameterGroup != BuiltInParameterGroup.PG_GEOMETRY) continue;
							string parameterName = p.Definition.Name;
							if (!string.IsNullOrEmpty(parameterName))
								parameterValueList.Add("[" + parameterName + "]");
						}
					}
				}
				// The straight/arc choice is shown only for structural framing.
				this.curveTypePanel.Visible = this.IsBeamCategory();
				this.familyComboBox.Invalidate();
			}
		}

		/// <summary>選択されているタイプ名を取得または設定する。</summary>
		public string SelectedTypeName
		{
			get
			{
				if (this.typeCheckBox.Checked)
				{
					if ((this.typeComboBox.SelectedIndex >= 0)
						&& (this.typeComboBox.SelectedIndex < this.typeComboBox.Items.Count))
					{
						return (string)this.typeComboBox.Items[this.typeComboBox.SelectedIndex];
					}
					else if (!string.IsNullOrEmpty(this.typeComboBox.Text))
						return this.typeComboBox.Text;
				}
				// "<default>" stands for the family without a specific type. It is also used when
				// the type box is unchecked.
				return "<default>";
			}
			set
			{
				// A name that is not in the list leaves the current selection as it is.
				for (int i = 0; i < this.typeComboBox.Items.Count; i++)
				{
					if ((string)this.typeComboBox.Items[i] == value)
					{
						this.typeComboBox.SelectedIndex = i;
						break;
					}
				}
			}
		}

		/// <summary>選択されているスイープタイプを取得または設定する。</summary>
		public GeometryTypes SelectedSweepType
		{
			get
			{
				// Arc applies only to the structural framing category. Every other category
				// reports Line, whatever the radio buttons show.
				if (this.IsBeamCategory() && this.arcRadioButton.Checked)
				{
					return GeometryTypes.Arc;
				}
				else
				{
					return GeometryTypes.Line;
				}
			}
			set
			{
				// Both buttons are cleared first, so a value other than Line or Arc leaves neither
				// checked.
				this.straightRadioButton.Checked = false;
				this.arcRadioButton.Checked = false;
				if (value == GeometryTypes.Line)
				{
					this.straightRadioButton.Checked = true;
				}
				else if (value == GeometryTypes.Arc)
				{
					this.arcRadioButton.Checked = true;
				}
			}
		}

		/// <summary>選択されているエンティティタイプ名を取得または設定する。</summary>
		public string SelectedEntityTypeName
		{
			get
			{
				int index = this.entityComboBox.SelectedIndex;
				if ((index >= 0) && (index < this.entityComboBox.Items.Count))
					return ((ExportFamilyMapping.EntitySetting)this.entityComboBox.Items[index]).EntityTypeName;
				// "None" is returned when no entity is selected.
				return "None";
			}
			set
			{
				for (int i = 0; i < this.entityComboBox.Items.Count; i++)
				{
					if (((ExportFamilyMapping.EntitySetting)this.entityComboBox.Items[i]).EntityTypeName == value)
					{
						this.entityComboBox.SelectedIndex = i;
						return;
					}
				}
				// An unknown name clears the selection.
				this.entityComboBox.SelectedIndex = -1;
			}
		}

		/// <summary>選択されているファミリ対応項目を取得または設定する。</summary>
		public ExportFamilyMapping.Item SelectedItem
		{
			get
			{
				// Works on a clone, so reading this property never changes selectedItem. Parameter
				// values come from the grid rows, whose Tag must be a MappingParameter.
				var item = this.selectedItem.Clone();
				item.SetFamily(this.SelectedFamily);
				item.SetEntityTypeName(this.SelectedEntityTypeName, this.SelectedSweepType);
				item.SetTypeName(this.SelectedTypeName);
				item.MappingParameters.Clear();
				foreach (DataGridViewRow row in this.parameterDataGridView.Rows)
				{
					var parameter = (ExportFamilyMapping.MappingParameter)row.Tag;
					string value = (string)row.Cells[1].Value;
					// Assigned by indexer, so if a parameter appeared in two rows the later row's
					// value would win.
					item.MappingParameters[parameter] = value;
				}
				return item;
			}
			set
			{
				// The caller's item is cloned, so edits in the dialog never reach it. The caller
				// sees changes only by reading SelectedItem.
				this.selectedItem = value.Clone();
				// Looks for a loaded family that matches by both category id and name. If none
				// matches, a new mapping falls back to the first family of the item's category,
				// and then to the first family of any filtered category.
				foreach (var element in this.familyElements.Values)
				{
					if ((element.FamilyCategoryId.IntegerValue == this.selectedItem.CategoryID) && (element.Name == this.selectedItem.FamilyName))
					{
						this.selectedFamily = element;
						break;
					}
				}
				if (this.SelectedFamily == null)
				{
					if (this.editMode == EditMode.CreateNew)
					{
						if (this.selectedItem.CategoryID != 0)
						{
							foreach (Autodesk.Revit.DB.Family element in
									 this.familyElements.Values)
							{
								if (element.FamilyCategoryId.IntegerValue ==
									this.selectedItem.CategoryID)
								{
									// Assigning the property rather than the field runs the whole
									// SelectedFamily setter. Because the previous family was null,
									// that replaces selectedItem with a fresh item for the chosen
									// family.
									this.SelectedFamily = element;
									break;
								}
							}
						}
						if (this.SelectedFamily == null)
						{
							foreach (int categoryIdInt in this.categoryFilter)
							{
								foreach (Autodesk.Revit.DB.Family element in
										 this.familyElements.Values)
								{
									if (element.FamilyCategoryId.IntegerValue ==
										categoryIdInt)
									{
										this.SelectedFamily = element;
										break;
									}
								}
								if (this.SelectedFamily != null)
									break;
							}
						}
					}
					else
					{
						// Editing a mapping whose family is not loaded changes the dialog to a
						// read-only viewer. OK is hidden and Cancel becomes the default button.
						this.editMode = EditMode.Viewer;
						this.addParameterButton.Visible = false;
						this.deleteParameterButton.Visible = false;
						this.familyNotLoadedPanel.Visible = true;
						this.parameterDataGridView.ReadOnly = true;
						this.parameterDataGridView.DefaultCellStyle.BackColor =
							this.parameterDataGridView.DefaultCellStyle.SelectionBackColor =
							SystemColors.Control;
						this.entityComboBox.Enabled = false;
						this.okButton.Visible = false;
						this.cancelButton.Text = LanguageText.ExportFamilyMappingEditDialog.ButtonText01;
						this.AcceptButton  = cancelButton;
						this.cancelButton.Select();
					}

				}
				// In the viewer selectedFamily is null, so the type and entity lists are filled
				// from the stored item instead of through the SelectedFamily setter.
				if (this.editMode == EditMode.Viewer)
				{
					this.typeCheckBox.Checked = (this.selectedItem.TypeName != "<default>");
					if (this.typeCheckBox.Checked)
					{
						// In the viewer there is no family to list types from, so the stored type
						// name is added as the only entry.
						this.typeComboBox.Items.Add(this.selectedItem.TypeName);
						this.SelectedTypeName = this.selectedItem.TypeName;
					}

					int categoryId = selectedItem.CategoryID;
					// With no family IsBeamCategory is false, so SelectedSweepType is Line here
					// and only the straight entity list is offered.
					foreach (string name in ExportSettings.ExportFamilyMapping.GetEntityTypeNames(categoryId, this.SelectedSweepType))
						this.entityComboBox.Items.Add(ExportSettings.ExportFamilyMapping.GetEntitySetting(name));
					this.SelectedEntityTypeName = this.selectedItem.EntityTypeName;
				}
				else
				{
					// Reassigning the field's own value runs the setter to fill the type and
					// entity lists. The category and name match, so the cloned item is kept.
					this.SelectedFamily = this.selectedFamily;
					this.typeCheckBox.Checked = (this.selectedItem.TypeName != "<default>");
					if (this.typeCheckBox.Checked)
					{
						bool found = false;
						for (int i = 0; i < this.typeComboBox.Items.Count; i++)
						{
							if ((string)this.typeComboBox.Items[i] == this.selectedItem.TypeName)
							{
								this.typeComboBox.SelectedIndex = i;
								found = true;
							}
						}
						// In edit mode a type the family no longer has is still shown, so the
						// mapping stays unchanged. A new mapping falls back to the default type
						// instead.
						if (!found)
						{
							if (editMode != EditMode.CreateNew)
							{
								this.typeComboBox.Items.Add(this.selectedItem.TypeName);
								this.typeComboBox.SelectedIndex = this.typeComboBox.Items.Count - 1;
							}
							else
							{
								typeCheckBox.Checked = false;
							}
						}
					}

					// Setting the sweep type changes the radio buttons, whose CheckedChanged
					// handler refills the entity list. The stored entity is then picked from that
					// refilled list on the next line.
					if (value is ExportFamilyMapping.ItemOfStick)
						this.SelectedSweepType = ((ExportFamilyMapping.ItemOfStick)value).SweepType;
					this.SelectedEntityTypeName = this.selectedItem.EntityTypeName;
				}
				// Required parameters always get a row, even when empty. Optional ones get a row
				// only if they hold a value.
				this.skipParameterDataGridViewEvent = true;
				// The grid is rebuilt once more from the stored item's values for the entity type
				// chosen above.
				this.parameterDataGridView.Rows.Clear();
				// 必須パラメータを一覧に追加
				foreach (var mappingParameter in ExportSettings.ExportFamilyMapping.GetEntityParameterNames(this.SelectedEntityTypeName))
				{
					var row = this.parameterDataGridView.Rows[this.parameterDataGridView.Rows.Add()];
					row.Tag = mappingParameter;
					string parameterValue;
					if (selectedItem.MappingParameters.TryGetValue(mappingParameter, out parameterValue))
						row.Cells[1].Value = parameterValue;
					else
						row.Cells[1].Value = "";
				}
				// オプションパラメータで内容のあるものを一覧に追加
				foreach (var mappingParameter in ExportSettings.ExportFamilyMapping.GetEntityOptionParameterNames(this.SelectedEntityTypeName))
				{
					string parameterValue;
					if (selectedItem.MappingParameters.TryGetValue(mappingParameter, out parameterValue)
						&& !string.IsNullOrEmpty(parameterValue))
					{
						var row = this.parameterDataGridView.Rows[this.parameterDataGridView.Rows.Add()];
						row.Tag = mappingParameter;
						row.Cells[1].Value = parameterValue;
					}
				}
				if (this.parameterDataGridView.RowCount > 0)
					this.parameterDataGridView.Rows[0].Selected = true;
				this.UpdateDeleteParameterButton();
				this.skipParameterDataGridViewEvent = false;
			}
		}

		/// <summary>ユーザにより置き換えファミリの設定が確認されたあとに上書きファミリ生成が組み込まれた場合にtrueを取得する。</summary>
		public bool CreateOverride
		{
			get { return this.createOverride; }
		}

		/// <summary>作成済みの置き換えファミリを設定する。</summary>
		public void SetUsingFamilyNames(List<ExportFamilyMapping.Item> mappingItems)
		{
			// Rebuilt from scratch on each call. For example, two stick items for family A with
			// the default type, one Line and one Arc, give A → <default> → [Line, Arc].
			this.usingFamilyNames = new Dictionary<string,
				Dictionary<string, List<GeometryTypes>>>();
			foreach (var item in mappingItems)
			{
				Dictionary<string, List<GeometryTypes>> usingItem;
				if (!this.usingFamilyNames.TryGetValue(item.FamilyName, out usingItem))
				{
					usingItem = new Dictionary<string, List<GeometryTypes>>();
					this.usingFamilyNames[item.FamilyName] = usingItem;
				}
				List<GeometryTypes> usingEntries;
				if (!usingItem.TryGetValue(item.TypeName, out usingEntries))
				{
					usingEntries = new List<GeometryTypes>();
					usingItem[item.TypeName] = usingEntries;
				}
				if (item is ExportFamilyMapping.ItemOfStick)
					usingEntries.Add(((ExportFamilyMapping.ItemOfStick)item).SweepType);
			}
		}

		/// <summary>ドキュメント内のファミリ要素リストを設定する。</summary>
		public void SetFamilyElements(Dictionary<int, Autodesk.Revit.DB.Family> familyElements)
		{
			// Kept by reference. It has to be set before SelectedItem is assigned or the family
			// drop-down opens, since both enumerate it.
			this.familyElements = familyElements;
		}

		/// <summary>
		/// コントロールのショートカットキーを処理する。
		/// </summary>
		/// <param name="msg">Windows Message.</param>
		/// <param name="keyData">キーデータ.</param>
		/// <returns>実行済みならばtrue、未実行ならばfalse.</returns>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// While a cell is being edited, Enter commits and Escape restores the cell's value.
			// Both are consumed, so they never reach the form's OK or Cancel buttons.
			Keys keyCode = keyData & Keys.KeyCode;
			if ((keyCode == Keys.Return) || (keyCode == Keys.Escape))
			{
				var cell = this.editingCell;
				if (cell != null)
				{
					if (keyCode == Keys.Return)
					{
						this.HideCellEditTextBox();  // 編集完了
					}
					else // Keys.Escape
					{
						// Escape copies the cell's own value back into the box, so
						// HideCellEditTextBox then writes back the unchanged text.
						this.cellEditTextBox.Text = (string)cell.Value;
						this.HideCellEditTextBox(); // 編集中をキャンセル
					}
					return true;
				}
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		/// <summary>
		/// True only for the structural framing category. The arc sweep type, the curve type panel
		/// and the beam duplicate rule all depend on it.
		/// </summary>
		private bool IsBeamCategory()
		{
			var selectedFamily = this.selectedFamily;
			if (selectedFamily == null) return false;
			return ((selectedFamily.FamilyCategoryId.IntegerValue ==
				(int)BuiltInCategory.OST_StructuralFraming));
		}

		private void UpdateParameterTable()
		{
			this.skipParameterDataGridViewEvent = true;
			// Saves the grid values into selectedItem before clearing, so values survive a change
			// of entity type and come back for parameters the new type shares.
			foreach (DataGridViewRow row in this.parameterDataGridView.Rows)
			{
				var parameter = (ExportFamilyMapping.MappingParameter)row.Tag;
				var value = (string)row.Cells[1].Value;
				this.selectedItem.MappingParameters[parameter] = value;
			}
			this.parameterDataGridView.Rows.Clear();
			// 必須パラメータを一覧に追加
			foreach (var mappingParameter in ExportSettings.ExportFamilyMapping.GetEntityParameterNames(this.SelectedEntityTypeName))
			{
				// The row Tag holds the MappingParameter. The first column's text is painted from
				// this Tag in CellPainting and is not stored in the cell.
				var row = this.parameterDataGridView.Rows[this.parameterDataGridView.Rows.Add()];
				row.Tag = mappingParameter;
				string value;
				if (selectedItem.MappingParameters.TryGetValue(mappingParameter, out value))
					row.Cells[1].Value = value;
				else
					row.Cells[1].Value = "";
			}
			// オプションパラメータで内容のあるものを一覧に追加
			foreach (var mappingParameter in ExportSettings.ExportFamilyMapping.GetEntityOptionParameterNames(this.SelectedEntityTypeName))
			{
				string value;
				if (selectedItem.MappingParameters.TryGetValue(mappingParameter, out value)
					&& !string.IsNullOrEmpty(value))
				{
					var row = this.parameterDataGridView.Rows[this.parameterDataGridView.Rows.Add()];
					row.Tag = mappingParameter;
					row.Cells[1].Value = value;
				}
			}
			if (this.parameterDataGridView.RowCount > 0)
				this.parameterDataGridView.Rows[0].Selected = true;
			UpdateDeleteParameterButton();
			this.skipParameterDataGridViewEvent = false;

			// The guide image key is the entity type name, with "_Arc" appended for arcs. The
			// lookup falls back to the "General" image, then to none.
			string guidekey = SelectedEntityTypeName;
			if (SelectedSweepType == GeometryTypes.Arc) guidekey = SelectedEntityTypeName + "_Arc";

			// The resource set name includes the current language type, so each language can have
			// its own guide images.
			ResourceManager res = new ResourceManager("SelveFen.Resource_" + SelveFen.LanguageText.CurrentLanguageType.ToString(), this.GetType().Assembly);
			Bitmap image = res.GetObject(guidekey) as Bitmap;
			if (image != null)
			{
				this.guidePictureBox.Image = image;
				return;
			}
			image = res.GetObject("General") as Bitmap;
			if (image != null)
			{
				this.guidePictureBox.Image = image;
				return;
			}
			this.guidePictureBox.Image = null;
		}

		private void UpdateDeleteParameterButton()
		{
			DataGridViewRow selparametrRow = this.SelectedParameterRow;
			// Only optional parameters can be deleted. Required rows stay.
			this.deleteParameterButton.Enabled = (selparametrRow != null) && ExportFamilyMapping.IsOptionParameter((ExportFamilyMapping.MappingParameter)selparametrRow.Tag);
		}

		/// <summary>
		/// Both radio buttons raise this event, so one switch runs it twice, once for the button
		/// that unchecks and once for the one that checks. Each run refills the entities for the
		/// current sweep type and selects the first one, which rebuilds the table unless
		/// skipTypeComboEvent is set. Nothing happens while no family is selected.
		/// </summary>
		private void CurveTypeRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			if (this.selectedFamily != null)
			{
				this.entityComboBox.Items.Clear();
				int categoryIdInt = this.selectedFamily.FamilyCategoryId.IntegerValue;
				foreach (string name in ExportSettings.ExportFamilyMapping.GetEntityTypeNames(categoryIdInt, this.SelectedSweepType))
					this.entityComboBox.Items.Add(ExportSettings.ExportFamilyMapping.GetEntitySetting(name));
				if (this.entityComboBox.Items.Count > 0)
					this.entityComboBox.SelectedIndex = 0;
			}
		}

		private void EntityComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!this.skipTypeComboEvent)
				this.UpdateParameterTable();
		}

		private void FamilyComboBox_DropDown(object sender, EventArgs e)
		{
			// A new DropDownFormFamilyList is placed over the combo's screen rectangle, one pixel
			// higher and one narrower. For example, a 250x21 combo at screen (100,200) gives
			// bounds (100,199,249,21). A pick comes back through Selected, which assigns
			// SelectedFamily.
			Rectangle bounds = this.familyComboBox.ClientRectangle;
			Point controlLocation = familyComboBox.PointToScreen(new Point(0, 0));
			var dropDownlocation = bounds.Location;
			dropDownlocation.Offset(controlLocation);
			bounds.Location = dropDownlocation;
			bounds.Y -= 1;
			bounds.Width -= 1;
			var dropDownForm = new DropDownFormFamilyList(false);
			this.familyComboDropDownFormList = dropDownForm;
			dropDownForm.SetDropDownItems(this.familyElements, this.categoryFilter, this.document);
			dropDownForm.CalcBounds(bounds);
			dropDownForm.SelectedFamily = this.selectedFamily;
			dropDownForm.Selected = this.FamilyComboDropDownFormList_Selected;
			dropDownForm.Closed += this.FamilyComboDropDownFormList_Closed;
			dropDownForm.Show(familyComboBox);
			this.familyComboBox.Invalidate();
		}

		/// <summary>
		/// The combo holds no items, so its text is always painted here. It shows "[category]
		/// family" from selectedFamily, or in the viewer from the stored item's category id and
		/// family name. A viewer item with category id 0 paints nothing.
		/// </summary>
		private void FamilyComboBox_DrawItem(object sender, DrawItemEventArgs e)
		{
			if (this.selectedFamily != null)
			{
				var category = this.selectedFamily.FamilyCategory;
				if (category != null)
				{
					ControlPaint.DrawTextItem(e.Graphics,
						"[" + category.Name + "] " + selectedFamily.Name,
						e.Font, e.Bounds, e.ForeColor, e.BackColor);
				}
				else
				{
					ControlPaint.DrawTextItem(e.Graphics,
						selectedFamily.Name, e.Font, e.Bounds, e.ForeColor, e.BackColor);
				}
			}
			else if (this.editMode == EditMode.Viewer)
			{
				var ai = this.selectedItem;
				if (ai != null)
				{
					int categoryIdInt = ai.CategoryID;
					if (categoryIdInt != 0)
					{
						// The stored category id is cast to BuiltInCategory to look up its display
						// name in the document.
						var category = this.document.Settings.Categories.get_Item(
							(BuiltInCategory)categoryIdInt);
						if (category != null)
						{
							ControlPaint.DrawTextItem(e.Graphics,
								"[" + category.Name + "] " + selectedItem.FamilyName,
								e.Font, e.Bounds, e.ForeColor, e.BackColor);
						}
						else
						{
							ControlPaint.DrawTextItem(e.Graphics,
								selectedItem.FamilyName, e.Font, e.Bounds, e.ForeColor,
								e.BackColor);
						}
					}
				}
			}
		}

		private void FamilyComboDropDownFormList_Selected(Form dropDownForm, Family family)
		{
			this.SelectedFamily = family;
		}

		private void FamilyComboDropDownFormList_Closed(object sender, EventArgs e)
		{
			this.familyComboBox.Invalidate();
		}

		/// <summary>
		/// Only a press in the value column of the row that is already selected can arm the
		/// drop-down button. A press on another row selects that row and opens the text editor
		/// instead.
		/// </summary>
		private void ParameterDataGridView_CellMouseDown(object sender,
			DataGridViewCellMouseEventArgs e)
		{
			if ((e.RowIndex >= 0) && (e.ColumnIndex == 1))
			{
				bool found = false;
				foreach (DataGridViewCell cell in this.parameterDataGridView.SelectedCells)
				{
					if (cell.RowIndex == e.RowIndex)
					{
						found = true;
						break;
					}
				}
				if (found && (!this.parameterDataGridView.ReadOnly))
				{
					var cellBounds = this.parameterDataGridView.GetCellDisplayRectangle(
						e.ColumnIndex, e.RowIndex, false);
					var location = e.Location;
					// The drop-down button takes the rightmost cellDropDownButtonWidth pixels of
					// the value cell. A press there opens the parameter list on mouse up instead
					// of starting text edit.
					int buttonLeft = cellBounds.Width - this.cellDropDownButtonWidth;
					// e.Location is relative to the cell. With a 150-pixel cell and a 17-pixel
					// button, buttonLeft is 133, so x from 134 to 149 counts as the button.
					if (location.X > buttonLeft)
					{
						if (location.X < cellBounds.Width)
						{
							this.valueButtonState = ButtonState.Pressed;
							this.valueButtonClicking = true;
						}
						else
						{
							this.valueButtonClicking = false;
						}
					}
					else
					{
						this.valueButtonClicking = false;
					}
					this.editingRowIndex = e.RowIndex;
					this.parameterDataGridView.InvalidateRow(e.RowIndex);
				}
				// Covers a press off the button and a press on an unselected row. Either one moves
				// the current cell and opens the overlay editor, read-only when the grid is
				// read-only.
				if (!this.valueButtonClicking)
				{
					this.parameterDataGridView.CurrentCell =
						this.parameterDataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];
					this.ShowCellEditTextBox(this.parameterDataGridView.CurrentCell,
						this.parameterDataGridView.ReadOnly);
				}
			}
			else
			{
				this.editingRowIndex = -1;
			}
		}

		/// <summary>
		/// The list opens only if the release is still on the button of the row that was pressed.
		/// Otherwise only the button is drawn back to Normal.
		/// </summary>
		private void ParameterDataGridView_CellMouseUp(object sender,
			DataGridViewCellMouseEventArgs e)
		{
			if (!this.parameterDataGridView.ReadOnly)
			{
				if ((e.RowIndex >= 0) && (e.ColumnIndex == 1)
					&& (this.editingRowIndex != -1) && (this.editingRowIndex == e.RowIndex))
				{
					if (this.valueButtonClicking)
					{
						this.valueButtonState = ButtonState.Normal;
						this.parameterDataGridView.InvalidateRow(e.RowIndex);
						var cellBounds = this.parameterDataGridView.GetCellDisplayRectangle(
							e.ColumnIndex, e.RowIndex, false);
						var location = e.Location;
						int buttonLeft = cellBounds.Width - this.cellDropDownButtonWidth;
						if (location.X > buttonLeft)
						{
							if (location.X < cellBounds.Width)
							{
								cellBounds = this.parameterDataGridView.GetCellDisplayRectangle(
									e.ColumnIndex, e.RowIndex, false);
								// The cell rectangle is moved into screen coordinates, then raised
								// and narrowed by one pixel, the same way as the family drop-down.
								var controlLocation = this.parameterDataGridView.PointToScreen(
									new Point(0, 0));
								var dropDownLocation = cellBounds.Location;
								dropDownLocation.Offset(controlLocation);
								cellBounds.Location = dropDownLocation;
								cellBounds.Y -= 1;
								cellBounds.Width -= 1;
								// Resets the replace state before each drop-down so that a token
								// found for an earlier cell is never applied to this one.
								this.replaceParameterValueStartIndex = -1;
								this.replaceParameterValueCharCount = -1;
								this.replaceParameterAddFlag = false;
								string initValue = "";
								var cell = this.parameterDataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];
								if (cell != null)
								{
									var value = (string)cell.Value;
									if (!string.IsNullOrEmpty(value))
									{
										value = value.Trim();
										// A value ending in + - * or / is waiting for an operand,
										// so the pick is appended. Otherwise the last bracketed
										// token is offered for replacement, but only when it is
										// one of the family's geometry parameters.
										if ((!value.EndsWith("+"))
											&& (!value.EndsWith("-"))
											&& (!value.EndsWith("*"))
											&& (!value.EndsWith("/")))
										{
											int tokenStart = value.LastIndexOf("[");
											int tokenEnd = value.LastIndexOf("]");
											if ((tokenStart != -1) && (tokenEnd != -1)
												&& (tokenStart < tokenEnd))
											{
												// The length includes both brackets: "[" at 4 and
												// "]" at 8 give 5 characters.
												int tokenLength = (tokenEnd - tokenStart) + 1;
												string currentValue = value.Substring(
													tokenStart, tokenLength);
												if (this.parameterValueList.Contains(currentValue))
												{
													initValue = currentValue;
													this.replaceParameterValueStartIndex = tokenStart;
													this.replaceParameterValueCharCount = tokenLength;
												}
											}
										}
										else
										{
											this.replaceParameterAddFlag = true;
										}
									}
								}
								// A new list form is made each time. initValue preselects the
								// token that would be replaced, or nothing.
								var dropDownForm = new DropDownFormParameterList();
								dropDownForm.SetDropDownItems(this.parameterValueList);
								dropDownForm.CalcBounds(cellBounds);
								dropDownForm.SelectedObject = initValue;
								dropDownForm.Selected =
									this.ParameterDropDownFormParameterList_Selected;
								dropDownForm.Closed += this.ParameterDropDownFormParameterList_Closed;
								dropDownForm.Show(parameterDataGridView);
								this.parameterDataGridView.InvalidateRow(e.RowIndex);
							}
						}
						// Cleared whether or not the list opened, so the next press starts fresh.
						this.valueButtonClicking = false;
					}
				}
				else
				{
					this.editingRowIndex = -1;
				}
			}
		}

		/// <summary>
		/// Leaving any cell of the selected row resets the button to Normal and cancels a pending
		/// click, so a release elsewhere opens nothing.
		/// </summary>
		private void ParameterDataGridView_CellMouseLeave(object sender,
			DataGridViewCellEventArgs e)
		{
			if (!this.parameterDataGridView.ReadOnly && (e.RowIndex >= 0))
			{
				bool found = false;
				foreach (DataGridViewCell cell in this.parameterDataGridView.SelectedCells)
				{
					if (cell.RowIndex == e.RowIndex)
					{
						found = true;
						break;
					}
				}
				if (found)
				{
					this.valueButtonState = ButtonState.Normal;
					this.valueButtonClicking = false;
					this.parameterDataGridView.InvalidateRow(e.RowIndex);
				}
			}
		}

		/// <summary>
		/// Tracks hovering over the button while no press is held, and the held state while the
		/// button is pressed.
		/// </summary>
		private void ParameterDataGridView_CellMouseMove(object sender,
			DataGridViewCellMouseEventArgs e)
		{
			if (!this.parameterDataGridView.ReadOnly && (e.RowIndex >= 0))
			{
				bool found = false;
				foreach (DataGridViewCell cell in this.parameterDataGridView.SelectedCells)
				{
					if (cell.RowIndex == e.RowIndex)
					{
						found = true;
						break;
					}
				}
				if (found)
				{
					var cellBounds = this.parameterDataGridView.GetCellDisplayRectangle(
						e.ColumnIndex, e.RowIndex, false);
					var prevState = this.valueButtonState;
					var location = e.Location;
					int buttonLeft = cellBounds.Width - this.cellDropDownButtonWidth;
					if (location.X > buttonLeft)
					{
						if (location.X < cellBounds.Width)
						{
							if (this.valueButtonClicking)
							{
								this.valueButtonState = ButtonState.Pressed;
							}
							else
							{
								this.valueButtonState = ButtonState.Hot;
							}
						}
						else
						{
							this.valueButtonState = ButtonState.Normal;
						}
					}
					else
					{
						this.valueButtonState = ButtonState.Normal;
					}
					// The row is repainted only when the state changes, not on every mouse move.
					if (prevState != this.valueButtonState)
					{
						this.parameterDataGridView.InvalidateRow(e.RowIndex);
					}
				}
			}
		}

		private void ParameterDataGridView_CellPainting(object sender,
			DataGridViewCellPaintingEventArgs e)
		{
			if ((e.ColumnIndex >= 0) && (e.RowIndex >= 0)
				&& (e.RowIndex < this.parameterDataGridView.Rows.Count))
			{
				var bounds = e.CellBounds;
				bool selected = (e.State & DataGridViewElementStates.Selected) != 0;
				switch (e.ColumnIndex)
				{
					case 0: // First Column.
						{
							// DataGridViewRowに登録されているMappingParameter型のTagに対応した表示名を表示
							e.PaintBackground(bounds, selected);
							// The first column's display name comes from the row Tag and the
							// current entity type. The cell itself holds no value.
							var parameter = (ExportFamilyMapping.MappingParameter)parameterDataGridView.Rows[e.RowIndex].Tag;
							var text = ExportSettings.ExportFamilyMapping.GetParameterName(SelectedEntityTypeName, parameter);
							if (this.parameterDataGridView.ReadOnly)
							{
								var foreColor = e.CellStyle.ForeColor;
								ControlPaint.DrawTextItem(e.Graphics,
									text, e.CellStyle.Font, bounds, foreColor);
							}
							else if (selected)
							{
								var selectionForeColor = e.CellStyle.SelectionForeColor;
								ControlPaint.DrawTextItem(e.Graphics,
									text, e.CellStyle.Font, bounds, selectionForeColor);
							}
							else
							{
								var foreColor = e.CellStyle.ForeColor;
								ControlPaint.DrawTextItem(e.Graphics,
									text, e.CellStyle.Font, bounds, foreColor);
							}
							e.Handled = true;
							break;
						}
					case 1: // Second Column.
						{
							// The value cell's background is painted unselected even on the
							// selected row, so only the name column shows the selection colour.
							e.PaintBackground(bounds, false);
							var foreColor = e.CellStyle.ForeColor;
							ControlPaint.DrawTextItem(e.Graphics,
								(string)e.Value, e.CellStyle.Font, bounds, foreColor);
							// The drop-down button is drawn only on the selected, editable row, in
							// the state tracked by the mouse handlers.
							if (selected && (!this.parameterDataGridView.ReadOnly))
							{
								int buttonWidth = this.cellDropDownButtonWidth;
								var rect = e.CellBounds;
								// The button ends one pixel inside the right edge. A cell whose
								// Right is 300 and a 17-pixel button give a button starting at
								// x=282.
								rect.X = rect.Right - buttonWidth - 1;
								rect.Width = buttonWidth;
								rect.Height -= 1;
								ControlPaint.DrawComboButton(e.Graphics, rect, this.valueButtonState);
							}
							e.Handled = true;
							break;
						}
				}
			}
		}

		/// <summary>
		/// Scrolling or a grid layout change would leave the overlay text box out of place, so the
		/// edit is committed and hidden.
		/// </summary>
		private void ParameterDataGridView_Scroll(object sender, ScrollEventArgs e)
		{
			this.HideCellEditTextBox();
		}

		private void ParameterDataGridView_SelectionChanged(object sender, EventArgs e)
		{
			if (!this.skipParameterDataGridViewEvent)
			{
				this.UpdateDeleteParameterButton();
			}
		}

		private void ParameterDataGridView_Layout(object sender, LayoutEventArgs e)
		{
			this.HideCellEditTextBox();
		}

		private void CellEditTextBox_Leave(object sender, EventArgs e)
		{
			this.HideCellEditTextBox();
		}

		/// <summary>
		/// Splices the picked parameter into the cell whose drop-down closed, using the row saved
		/// by the Closed handler rather than editingRowIndex. If a bracketed token was recorded
		/// when the list opened, only that token is replaced: for "[W]*2" with start 0 and count 3,
		/// picking "[H]" gives "[H]*2". Otherwise the pick replaces the whole text, or is appended
		/// when the text ended in an operator.
		/// </summary>
		private void ParameterDropDownFormParameterList_Selected(Form dropDownForm, object value)
		{
			// 編集前セルのテキストを変更値で置き換え
			var cell = this.parameterDataGridView.Rows[ editingRowIndexBak ].Cells[1];
			string cellText = (string)cell.Value;
			var start = replaceParameterValueStartIndex;
			string sresult;
			if (start != -1 && replaceParameterValueCharCount != -1)
			{
				sresult = cellText.Substring(0, start);
				sresult = sresult + (string)value;
				sresult = sresult + cellText.Substring(replaceParameterValueCharCount + replaceParameterValueStartIndex);

				cell.Value = sresult;
			}
			else
			{
				sresult = "";
				if (replaceParameterAddFlag) sresult = cellText;
				sresult = sresult + (string)value;

				cell.Value = sresult;
			}
			this.replaceParameterValueStartIndex = -1;
			this.replaceParameterValueCharCount = -1;
			this.editingRowIndexBak = -1;
			this.replaceParameterAddFlag = false;
		}

		private void ParameterDropDownFormParameterList_Closed(object sender, EventArgs e)
		{
			// Closed clears editingRowIndex, so the row is kept in editingRowIndexBak for the
			// Selected callback, which reads it and then resets it to -1.
			this.editingRowIndexBak = this.editingRowIndex;
			this.editingRowIndex = -1;
			// Repaints the whole grid so the pressed button is drawn normal again.
			this.parameterDataGridView.Invalidate();
		}

		private void FamilyMappingEditDialog_Layout(object sender, LayoutEventArgs e)
		{
			// Centres the guide image in its panel on every form layout. A 200x150 panel and a
			// 120x90 image give (40, 30).
			var picLocation = this.guidePictureBox.Location;
			picLocation.X = guidePanel.Width / 2 - guidePictureBox.Width / 2;
			picLocation.Y = guidePanel.Height / 2 - guidePictureBox.Height / 2;
			this.guidePictureBox.Location = picLocation;
		}

		private void FamilyMappingEditDialog_FormClosing(object sender, FormClosingEventArgs e)
		{
			// With OK, every required parameter must have a non-blank value, or the close is
			// cancelled and the missing parameter names are listed.
			if (this.DialogResult == DialogResult.OK)
			{
				// Built from the current controls and grid, so the check sees exactly what OK
				// would return.
				var selectedItem = this.SelectedItem;
				if (selectedItem == null)
				{
					throw new Exception("SelectedItemが見つかりません");
				}
				// Only required parameters are checked. Blank optional rows are allowed through.
				var entityParameterNames = ExportSettings.ExportFamilyMapping.GetEntityParameterNames(selectedItem.EntityTypeName);
				List<string> list = new List<string>();
				foreach (var entityParameterName in entityParameterNames)
				{
					string value;
					if ((!selectedItem.MappingParameters.TryGetValue(entityParameterName, out value))
						|| string.IsNullOrEmpty(value)
						|| string.IsNullOrEmpty(value.Trim()))
					{
						list.Add(ExportSettings.ExportFamilyMapping.GetParameterName(selectedItem.EntityTypeName,
							 entityParameterName));
					}
				}
				if (list.Count != 0)
				{
					string sMessage = LanguageText.ExportFamilyMappingEditDialog.ErrorMessage01;
					foreach (var parameterName in list)
						sMessage += "\n･" + parameterName;

					MessageBox.Show(sMessage, LanguageText.ExportFamilyMappingEditDialog.Title02,
						MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					e.Cancel = true;
					return;
				}
			}
			// The family and duplicate checks apply only to new mappings and only to OK. Cancel
			// skips every check and always closes.
			if (this.editMode == EditMode.CreateNew)
			{
				if (this.DialogResult == DialogResult.OK)
				{
					if (this.SelectedFamily == null)
					{
						MessageBox.Show(LanguageText.ExportFamilyMappingEditDialog.ErrorMessage02,
							LanguageText.ExportFamilyMappingEditDialog.Title02, MessageBoxButtons.OK,
							MessageBoxIcon.Exclamation);
						e.Cancel = true;
					}
					else
					{
						Dictionary<string, List<GeometryTypes>> existedFamily;
						List<GeometryTypes> usingSweepTypes;
						// Warns about an existing mapping with the same family name and type name.
						// For beams the warning appears only when that sweep type is already used,
						// so straight and arc mappings can coexist. Confirming sets
						// CreateOverride; declining keeps the dialog open.
						if (this.usingFamilyNames.TryGetValue(this.SelectedFamily.Name, out existedFamily) && existedFamily.TryGetValue(this.SelectedTypeName, out usingSweepTypes))
						{
							string msg;
							if (this.IsBeamCategory())
							{
								if (!usingSweepTypes.Contains(this.SelectedSweepType))
									return;
								msg = LanguageText.ExportFamilyMappingEditDialog.InformationMessage02;
							}
							else
								msg = LanguageText.ExportFamilyMappingEditDialog.InformationMessage01;

							if (MessageBox.Show(msg, LanguageText.ExportFamilyMappingEditDialog.Title02,
								MessageBoxButtons.YesNo, MessageBoxIcon.Information) ==
								DialogResult.Yes)
							{
								this.createOverride = true;
							}
							else
							{
								e.Cancel = true;
							}
						}
					}
				}
			}
		}


		/// <summary>
		/// The type combo is usable only while creating a mapping and only when the box is checked.
		/// </summary>
		private void TypeCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			this.typeComboBox.Enabled = ((this.editMode == EditMode.CreateNew) && this.typeCheckBox.Checked);
		}

		/// <summary>
		/// Runs the check box handler once, so the type combo's initial enabled state matches the
		/// check box.
		/// </summary>
		private void FamilyMappingEditDialog_Load(object sender, EventArgs e)
		{
			this.TypeCheckBox_CheckedChanged(sender, e);
		}

		private void ShowCellEditTextBox(DataGridViewCell cell, bool readOnly)
		{
			// Opening the editor on another cell first commits the cell being edited.
			if (editingCell != cell)
			{
				if (this.editingCell != null)
					this.HideCellEditTextBox();
				this.cellEditTextBox.Text = (string)cell.Value;
				var bounds = this.GetTextBoxBounds(cell);
				this.cellEditTextBox.Bounds = bounds;
				// Read-only follows the grid, so in the viewer the text can be selected and copied
				// but not changed.
				this.cellEditTextBox.ReadOnly = readOnly;
				this.cellEditTextBox.Visible = true;
				this.cellEditTextBox.Select();
				this.cellEditTextBox.SelectAll();
				this.cellEditTextBox.ImeMode = ImeMode.Inherit;
				this.cellEditTextBox.ContextMenuStrip = null;
				this.editingCell = cell;
			}
		}

		private void HideCellEditTextBox()
		{
			if (this.editingCell != null)
			{
				// The grid gets focus back only if the text box was visible. The text is written
				// into the cell before the box goes away.
				bool focused = this.cellEditTextBox.Visible;
				var cell = this.editingCell;
				var text = this.cellEditTextBox.Text;
				// editingCell is cleared before the box is hidden. Hiding the focused box can move
				// focus and raise Leave, which calls this method again and then finds nothing to
				// commit.
				this.editingCell = null;
				this.cellEditTextBox.Visible = false;
				this.cellEditTextBox.ContextMenuStrip = null;
				cell.Value = text;
				if (focused)
					this.parameterDataGridView.Select();
			}
		}

		private void AddParameterButton_Click(object sender, EventArgs e)
		{
			// Only optional rows are passed as used, because the add dialog offers optional
			// parameters only.
			var addedParameters = new List<ExportFamilyMapping.MappingParameter>();
			foreach (DataGridViewRow row in this.parameterDataGridView.Rows)
			{
				var parameter = (ExportFamilyMapping.MappingParameter)row.Tag;
				if (ExportFamilyMapping.IsOptionParameter(parameter))
					addedParameters.Add(parameter);
			}
			var dlg = new ExportFamilyMappingEditAddParameterDialog();
			dlg.UsingParameters = addedParameters;
			if (dlg.SetMappingParameterNames(this.SelectedEntityTypeName))
			{
				if (dlg.ShowDialog() == DialogResult.OK)
				{
					// The new row starts empty and is selected, which updates the delete button
					// through SelectionChanged.
					var row = this.parameterDataGridView.Rows[this.parameterDataGridView.Rows.Add()];
					row.Tag = dlg.MappingParameter;
					row.Cells[1].Value = "";
					this.parameterDataGridView.ClearSelection();
					row.Selected = true;
					this.parameterDataGridView.CurrentCell = row.Cells[0];
				}
			}
			else
			{
				// With every option already present, a message names the entity type and the add
				// dialog is never shown.
				MessageBox.Show(
					string.Format(
					LanguageText.ExportFamilyMappingEditDialog.InformationMessage03,
					ExportSettings.ExportFamilyMapping.GetEntityTypeCaption(
					this.SelectedEntityTypeName)
					),
					Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		private void DeleteParameterButton_Click(object sender, EventArgs e)
		{
			var row = this.SelectedParameterRow;
			if ((row != null) && ExportFamilyMapping.IsOptionParameter((ExportFamilyMapping.MappingParameter)row.Tag))
			{
				var index = row.Index;
				this.parameterDataGridView.Rows.RemoveAt(index);
				this.parameterDataGridView.ClearSelection();
				// After a delete, the row that moved into the deleted row's place is selected, or
				// the previous row if the last one was deleted.
				if (index >= 0)
				{
					if (index < this.parameterDataGridView.RowCount)
						this.parameterDataGridView.Rows[index].Selected = true;
					else
					{
						int previousIndex = index - 1;
						if (previousIndex >= 0)
							this.parameterDataGridView.Rows[previousIndex].Selected = true;
					}
				}
				this.UpdateDeleteParameterButton();
			}
		}

		private Rectangle GetTextBoxBounds(DataGridViewCell cell)
		{
			var bounds = GetValueBounds(cell);
			// Centres the text vertically: with a 21-pixel cell and a 12-pixel font, the offset is
			// (21+1-12)/2 = 5.
			int offsetY = (bounds.Height + 1 - parameterDataGridView.Font.Height) / 2;
			// A 2-pixel left inset keeps the text off the cell border. The height loses the top
			// offset, so the box still ends at the cell's bottom.
			bounds.X += 2;
			bounds.Y += offsetY;
			bounds.Width -= 2;
			bounds.Height -= offsetY;
			return bounds;
		}

		// ボタンを除いた座標
		private Rectangle GetValueBounds(Rectangle cellBounds)
		{
			int buttonWidth = this.cellDropDownButtonWidth;
			// Leaves out the drop-down button and one more pixel. A 150-pixel cell with a 17-pixel
			// button leaves 132.
			cellBounds.Width -= 1;
			cellBounds.Width -= buttonWidth;
			// Narrow cells are clamped to zero width rather than negative. The result is in form
			// coordinates because the text box is a child of the form.
			if (cellBounds.Width < 0)
			{
				cellBounds.Width = 0;
			}
			cellBounds.X = parameterDataGridView.Left + cellBounds.X;
			cellBounds.Y = parameterDataGridView.Top + cellBounds.Y;
			return cellBounds;
		}

		private Rectangle GetValueBounds(DataGridViewCell cell)
		{
			// With cutOverflow false the rectangle is the whole cell, even when part of it is
			// scrolled out of view.
			var cellBounds = this.parameterDataGridView.GetCellDisplayRectangle(
				cell.ColumnIndex, cell.RowIndex, false);
			return this.GetValueBounds(cellBounds);
		}
	}
}
