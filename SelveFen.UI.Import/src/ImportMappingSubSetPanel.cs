/*
 * Shows every MEP route type from the imported contents as one row of a DataTable, bound through a
 * BindingSource to a grid where the user picks a Revit MEPCurveType and a fitting mode for each
 * row. The constructor counts route instances per type ID, builds the table and the per-group
 * division menus; SetMappingsToDataTable then fills rows from an ImportMapping, and
 * GetMappingsFromDataTable writes the edited rows back into one. Filtering and sorting live in the
 * SqueezeKey string and the sortDirections dictionary, which are turned into BindingSource Filter
 * and Sort expressions, and AcquireParameters and UpdateParameters load and save them, with column
 * widths, through ImportSettings. Cell text is painted by per-column handlers hooked onto each row
 * as it is added, and copy, paste and delete work on single cells through the copyCellData marker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Specialized;
using System.IO;
using System.Data;

using Autodesk.Revit.DB;

using DotCAD.Math;
using SelveFen.Documents;
using SelveFen.Elements;

using Color = System.Drawing.Color;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using Form = System.Windows.Forms.Form;

namespace SelveFen.UI.Import
{
	/// <summary>
	/// Grid cells and DataRow item arrays are both indexed with the same colIndex constants, so the
	/// designer column order, the DataTable column order and the DataPropertyName assignments in
	/// the constructor must stay aligned.
	/// </summary>
	public class ImportMappingSubSetPanel : UserControl
	{
		private IContainer components = null;

		/// <summary>
		/// Background for the non-editable columns when the cell is not selected; the editable type
		/// and fitting columns use the cell style's own back color instead.
		/// </summary>
		private System.Drawing.Color readOnlyBackColor;

		private BindingSource bindingSource;
		/// <summary>
		/// Holds one row per route type; its eighth column, OverlapCheck, has no grid column bound
		/// to it and SetMappingsToDataTable leaves it empty.
		/// </summary>
		private DataTable dataTable;

		/// <summary>
		/// These indexes apply both to DataRow.ItemArray and to DataGridViewRow.Cells, which is
		/// only valid while the two orders match.
		/// </summary>
		private const int colIndexBunruiGroupKey = 0;
		private const int colIndexSubSet = 1;
		private const int colIndexFamilyCategory = 2;
		private const int colIndexFamilyName = 3;
		private const int colIndexMappingSubSetItem = 4;
		private const int colIndexFittingMode = 5;
		private const int colIndexImportCount = 6;

		private Autodesk.Revit.DB.Document document;
		private ImportDocumentContents syrarioContents;
		private LoadMEPCurveTypeCollection loadMEPCurveTypes;
		/// <summary>
		/// Maps the MEPTypeID of each route instance to the number of instances carrying it; built
		/// once in the constructor and read by SetMappingsToDataTable for the import count column.
		/// </summary>
		private Dictionary<int, int> elementCountOfSubSets;

		/// <summary>
		/// The copy marker refers to the cell itself rather than a snapshot, so a paste uses
		/// whatever value the source cell holds at paste time.
		/// </summary>
		private CopyRowData copyRowData = null;
		private CopyCellData copyCellData = null;

		/// <summary>
		/// Maps the key taken from a filter button name to the group name that starts a
		/// BunruiGroupKey; the reverse direction is a linear scan in GetJpnToEngBunruiKey.
		/// </summary>
		private Dictionary<string, string> filterCategoryKeys;
		/// <summary>
		/// Keyed by the button-side category key; a group gets a menu only if some route type
		/// belongs to it.
		/// </summary>
		private Dictionary<string, ContextMenuStrip> filterContextMenuStrips;

		/// <summary>
		/// Column DataPropertyName to "ASC", "DESC" or "NONE"; the enumeration order of the keys is
		/// the sort priority UpdateSort builds and the order UpdateParameters saves.
		/// </summary>
		private Dictionary<string, string> sortDirections;

		private SelveFen.Forms.FlatButton filterAllButton;
		private SelveFen.Forms.DataGridView dataGridView;
		private System.Windows.Forms.ContextMenuStrip mappingContextMenuStrip;
		private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem pasteToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem;
		private SelveFen.Forms.SplitFlatButton filterPipeButton;
		private SelveFen.Forms.SplitFlatButton filterElectricButton;
		private SelveFen.Forms.SplitFlatButton filterDuctButton;
		private SelveFen.Forms.DataGridViewCustomComboBoxColumn syrarioDivisionColumn;
		private SelveFen.Forms.DataGridViewCustomComboBoxColumn syrarioSubSetColumn;
		private SelveFen.Forms.DataGridViewCustomComboBoxColumn revitCategoryColumn;
		private SelveFen.Forms.DataGridViewCustomComboBoxColumn revitFamilyColumn;
		private SelveFen.Forms.DataGridViewCustomComboBoxColumn revitTypeColumn;
		private SelveFen.Forms.DataGridViewCustomComboBoxColumn fittingModeColumn;
		private SelveFen.Forms.DataGridViewCustomComboBoxColumn importColumn;

		/// <summary>
		/// This builds the table, bindings and filter menus from syrarioContents. Rows are filled
		/// later by SetMappingsToDataTable, and the saved view settings are applied by
		/// AcquireParameters.
		/// </summary>
		public ImportMappingSubSetPanel(ImportDocumentContents syrarioContents, Autodesk.Revit.DB.Document document)
		{
			this.InitializeComponent();

			// Scales designer widths by the horizontal auto-scale factor, rounded to whole pixels;
			// a 100 px column at a factor of 1.25 becomes 125 px.
			foreach (DataGridViewColumn col in this.dataGridView.Columns)
			{
				col.Width = (int)Calc.Round(col.Width * SelveFen.Forms.FormAttribute.DefaultAutoScaleFactor.Width, 0);
			}

			// 読み取り専用セルバックグラウンド色
			this.readOnlyBackColor = Color.FromArgb(236, 236, 224);

			this.document = document;
			this.syrarioContents = syrarioContents;

			// 列ソート順を初期化
			this.sortDirections = new Dictionary<string, string>();

			// カテゴリキーの辞書
			this.filterCategoryKeys = new Dictionary<string, string>();
			this.filterCategoryKeys.Add("Pipe", "配管材料");
			this.filterCategoryKeys.Add("Duct", "ダクト材料");
			this.filterCategoryKeys.Add("Electric", "電気材料");

			// Revit要素リスト
			this.loadMEPCurveTypes = new LoadMEPCurveTypeCollection(document);

			// 部材系統での要素数
			this.elementCountOfSubSets = new Dictionary<int, int>();
			// Only route instances are counted; three instances with MEPTypeID 5 leave the entry 5
			// → 3, and a type with no instances gets no entry at all.
			foreach(RevitElement element in syrarioContents.Contents.Elements)
			{
				// ダクト、配管経路の場合
				if(element is RevitMEPRouteInstance)
				{
					RevitMEPRouteInstance routeInstance = element as RevitMEPRouteInstance;
					int subSetID = routeInstance.MEPTypeID;
					int count;
					// TryGetValue leaves count at zero on a miss; the assignment makes that
					// explicit before the increment.
					if (!this.elementCountOfSubSets.TryGetValue(subSetID, out count)) count = 0;
					count++;
					this.elementCountOfSubSets[subSetID] = count;
				}
			}


			// ダクト・配管部材系統のデータテーブル作成
			this.dataTable = new DataTable();
			// Added in colIndex order, with OverlapCheck appended after the seven bound columns.
			this.dataTable.Columns.Add("BunruiGroupKey");
			this.dataTable.Columns.Add("SubSet", typeof(RevitMEPRouteType));
			this.dataTable.Columns.Add("FamilyCategory", typeof(BuiltInCategory));
			this.dataTable.Columns.Add("FamilyName");
			this.dataTable.Columns.Add("MappingSubSetItem", typeof(ImportMappingSubSetItem));
			this.dataTable.Columns.Add("FittingMode", typeof(bool));
			this.dataTable.Columns.Add("ImportCount", typeof(int));
			this.dataTable.Columns.Add("OverlapCheck", typeof(bool));

			// データグリッドビューにカラム情報を送る
			this.dataGridView.AutoGenerateColumns = false;
			this.dataGridView.Columns[0].DataPropertyName = "BunruiGroupKey";
			this.dataGridView.Columns[1].DataPropertyName = "SubSet";
			this.dataGridView.Columns[2].DataPropertyName = "FamilyCategory";
			this.dataGridView.Columns[3].DataPropertyName = "FamilyName";
			this.dataGridView.Columns[4].DataPropertyName = "MappingSubSetItem";
			this.dataGridView.Columns[5].DataPropertyName = "FittingMode";
			this.dataGridView.Columns[6].DataPropertyName = "ImportCount";

			// データバインディングソース作成
			this.bindingSource = new BindingSource();
			this.bindingSource.DataSource = this.dataTable;
			// The grid reads through the BindingSource, so the Sort and Filter strings set later
			// act on the view without reordering the table itself.
			this.dataGridView.DataSource = this.bindingSource;

			// ダクト・配管部材の分類グループ情報
			Dictionary<string, StringCollection> bunruiGroupSubSetInfo = new Dictionary<string, StringCollection>();
			foreach (RevitMEPRouteType subSet in syrarioContents.Contents.MEPRouteTypes.Values)
			{
				// Each BunruiGroupKey is expected to hold at least two backslash-separated parts;
				// "A\B\C" records group A with division B, and any deeper parts are ignored here.
				string[] keys = subSet.BunruiGroupKey.Split('\\');
				// 分類グループがない場合は追加する
				if (!bunruiGroupSubSetInfo.ContainsKey(keys[0]))
				{
					bunruiGroupSubSetInfo[keys[0]] = new StringCollection();
				}
				// 中分類が含まれていない場合は追加する
				if (!bunruiGroupSubSetInfo[keys[0]].Contains(keys[1]))
				{
					bunruiGroupSubSetInfo[keys[0]].Add(keys[1]);
				}
			}

			// フィルタ用にContextMenuStripの作成
			this.filterContextMenuStrips = new Dictionary<string, ContextMenuStrip>();
			// Builds one menu per group, keyed by the converted category key, with one item per
			// distinct division in the order first met among the route types.
			foreach (string pipingMaterial in bunruiGroupSubSetInfo.Keys)
			{
				ContextMenuStrip filterContextMenuStrip = new ContextMenuStrip();
				string categoryKey = this.GetJpnToEngBunruiKey(pipingMaterial);
				int idx = 1;
				foreach (string division in bunruiGroupSubSetInfo[pipingMaterial])
				{
					string divisionName = division;
					// When a display name of the form "x\y" is found, the menu shows the text
					// after the first backslash; otherwise the raw division is shown.
					string divisionKey = syrarioContents.Contents.BunruiGroupNames.Get(BunruiGroupType.Division, pipingMaterial + "\\" + division);
					if (!string.IsNullOrEmpty(divisionKey))
					{
						int dp = divisionKey.IndexOf('\\');
						if (dp >= 0)
						{
							divisionName = divisionKey.Substring(dp + 1);
						}
					}

					ToolStripMenuItem item = new ToolStripMenuItem();
					// The name encodes the category key, e.g. "PipeToolStripMenuItem1", which
					// FilterMenuItem_Click parses back; the Tag keeps the raw division that goes
					// into the filter key.
					item.Name = categoryKey + "ToolStripMenuItem" + Convert.ToString(idx);
					item.Text = divisionName;
					item.Tag = division;
					item.Click += new EventHandler(this.FilterMenuItem_Click);
					filterContextMenuStrip.Items.Add(item);
					idx++;
				}

				this.filterContextMenuStrips[categoryKey] = filterContextMenuStrip;
			}

			// No button or menu item is checked yet, so UpdateFilter sees the empty-category key
			// described on SqueezeKey; sortDirections is still empty here, so UpdateSort clears
			// any sort.
			this.UpdateFilter();
			this.UpdateSort();
		}


		/// <summary>
		/// Derives the key from control state: the first checked control whose name starts with
		/// "filter", in Controls order, gives the category, and the first checked division item of
		/// that category's menu gives the division. The result is "All" or
		/// "&lt;group&gt;\&lt;division&gt;" with the division "All" when no item is checked. With
		/// no button checked the category is empty, so the result is "\All", which UpdateFilter
		/// turns into a like pattern matching every non-empty key.
		/// </summary>
		public string SqueezeKey
		{
			get
			{
				string keyPrefix = "filter";
				int keyPrefixLength = keyPrefix.Length;

				string categoryKey = "";
				foreach (Control control in this.Controls)
				{
					if (!control.Name.StartsWith(keyPrefix)) continue;

					if (control is SelveFen.Forms.FlatButton)
					{
						SelveFen.Forms.FlatButton button = control as SelveFen.Forms.FlatButton;
						if (button.Checked)
						{
							// Cuts the text between "filter" and the last "Button": for
							// "filterPipeButton" the start is 6 and "Button" sits at 10, giving
							// the 4-character "Pipe".
							categoryKey += button.Name.Substring(keyPrefixLength, button.Name.LastIndexOf("Button") - keyPrefixLength);
							break;
						}
					}
					else if (control is SelveFen.Forms.SplitFlatButton)
					{
						SelveFen.Forms.SplitFlatButton button = control as SelveFen.Forms.SplitFlatButton;
						if (button.Checked)
						{
							categoryKey += button.Name.Substring(keyPrefixLength, button.Name.LastIndexOf("Button") - keyPrefixLength);
							break;
						}
					}
				}
				if (categoryKey == "All") return categoryKey;

				string divisionKey = "All";
				// "All" returned early, so only a real category key reaches the menu lookup.
				if (this.filterContextMenuStrips.TryGetValue(categoryKey, out ContextMenuStrip filterContextMenuStrip))
				{
					foreach (ToolStripMenuItem item in filterContextMenuStrip.Items)
					{
						if (item.Checked)
						{
							divisionKey = item.Tag as string;
							break;
						}
					}
				}

				if (!string.IsNullOrEmpty(categoryKey))
				{
					categoryKey = this.GetEngToJpnBunruiKey(categoryKey);
				}

				// 分類グループキーは「UI表示上の分類グループ名」で表示できるようにする
				return categoryKey + "\\" + divisionKey;
			}
			// Accepts "All" or "<group>\<division>" as produced by the getter; the group is
			// converted back to the button-side key, each division item is checked only if its Tag
			// equals the division, and each filter button is checked only if its name-derived key
			// equals the converted key. A plain "All" splits into one part, leaving keyValue "All"
			// and an empty division, so only filterAllButton ends up checked. The filter is
			// reapplied at the end.
			set
			{
				string keyPrefix = "filter";
				int keyPrefixLength = keyPrefix.Length;

				string keyValue = value;
				string divisionKey = "";
				if (!string.IsNullOrEmpty(value))
				{
					// Only the first two parts are used; a value with more is truncated to group
					// and division.
					string[] keys = value.Split('\\');
					if (keys != null && keys.Length >= 2)
					{
						// 分類グループキーは「UI表示上の分類グループ名」で格納されているはずなので、
						// まずはプログラム上の分類グループ名に変換する
						keyValue = this.GetJpnToEngBunruiKey(keys[0]);
						divisionKey = keys[1];
					}
				}

				// 管種フィルタ取得
				if (this.filterContextMenuStrips.TryGetValue(keyValue, out ContextMenuStrip filterContextMenuStrip))
				{
					foreach (ToolStripMenuItem item in filterContextMenuStrip.Items)
					{
						// Every item is reset, so at most one division stays checked; a division
						// of "All" matches no item and leaves the whole group selected.
						item.Checked = (divisionKey == item.Tag as string);
					}
				}

				foreach (Control control in this.Controls)
				{
					if (!control.Name.StartsWith(keyPrefix)) continue;

					if (control is SelveFen.Forms.FlatButton)
					{
						SelveFen.Forms.FlatButton button = control as SelveFen.Forms.FlatButton;
						button.Checked = (button.Name.Substring(keyPrefixLength, button.Name.LastIndexOf("Button") - keyPrefixLength) == keyValue);
					}
					else if (control is SelveFen.Forms.SplitFlatButton)
					{
						SelveFen.Forms.SplitFlatButton button = control as SelveFen.Forms.SplitFlatButton;
						button.Checked = (button.Name.Substring(keyPrefixLength, button.Name.LastIndexOf("Button") - keyPrefixLength) == keyValue);
					}
				}

				this.UpdateFilter();
			}
		}
		/// <summary>
		/// Consulted by UpdateFilter; while it returns false the import-count condition is not
		/// appended to the filter.
		/// </summary>
		public bool FilterImportOnly
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Restores the saved filter and sort before the user sees the grid. For each visible
		/// column index it reads a sort entry stored under that position, defaulting to the
		/// column's own property name with DESC for BunruiGroupKey, ASC for SubSet and NONE
		/// otherwise. Entries are inserted in index order, so the saved priority order is rebuilt;
		/// the width is read per column index, falling back to the current width.
		/// </summary>
		public void AcquireParameters()
		{
			string keyPrefix = "MappingSubSet.";
			// Assigning through the property runs the setter, which checks the matching controls
			// and applies the filter.
			this.SqueezeKey = ImportSettings.GetString(keyPrefix + "SqueezeKey", "All");

			for (int idx = 0; idx < this.dataGridView.Columns.Count; idx++)
			{
				if (!this.dataGridView.Columns[idx].Visible) continue;

				// The position idx here is a slot in the saved priority list, not necessarily the
				// column whose name ends up stored in it.
				string sortKeyPrefix = keyPrefix + "SortDirections." + Convert.ToString(idx) + ".";
				string columnName = ImportSettings.GetString(sortKeyPrefix + "Name", this.dataGridView.Columns[idx].DataPropertyName);
				string defaultSortDirection = "NONE";
				if (columnName == "BunruiGroupKey") defaultSortDirection = "DESC";
				if (columnName == "SubSet") defaultSortDirection = "ASC";
				string sortDirection = ImportSettings.GetString(sortKeyPrefix + "Direction", defaultSortDirection);
				this.sortDirections[columnName] = sortDirection;

				this.dataGridView.Columns[idx].Width = ImportSettings.GetInt32(keyPrefix + "Columns." + Convert.ToString(idx) + ".Width", this.dataGridView.Columns[idx].Width);
			}

			// Rebuilds the Sort string from the dictionary just loaded.
			this.UpdateSort();
		}

		/// <summary>
		/// Saves the current filter key, then the sort entries by position in dictionary order,
		/// which AcquireParameters reads back slot by slot, then widths of the visible columns by
		/// column index.
		/// </summary>
		public void UpdateParameters()
		{
			string keyPrefix = "MappingSubSet.";
			ImportSettings.SetValue(keyPrefix + "SqueezeKey", this.SqueezeKey);

			int idx = 0;
			foreach (string columnName in this.sortDirections.Keys)
			{
				string key = keyPrefix + "SortDirections." + Convert.ToString(idx) + ".";
				ImportSettings.SetValue(key + "Name", columnName);
				ImportSettings.SetValue(key + "Direction", this.sortDirections[columnName]);
				idx++;
			}

			for (idx = 0; idx < this.dataGridView.Columns.Count; idx++)
			{
				if (!this.dataGridView.Columns[idx].Visible) continue;
				ImportSettings.SetValue(keyPrefix + "Columns." + Convert.ToString(idx) + ".Width", this.dataGridView.Columns[idx].Width.ToString());
			}
		}

		/// <summary>
		/// Rebuilds every row from the route types of the imported contents, one row each, whether
		/// or not a mapping exists. A mapping item found for the group key and name supplies the
		/// curve type and fitting mode; if it does not resolve to a loaded type, the first type of
		/// the same category and group is used only to fill the family name text, while the mapping
		/// cell keeps whatever item was found, possibly null.
		/// </summary>
		public void SetMappingsToDataTable(ImportMapping importMapping)
		{
			this.dataTable.Rows.Clear();

			// 全部材系統から
			foreach (RevitMEPRouteType subSet in this.syrarioContents.Contents.MEPRouteTypes.Values)
			{
				// CategoryID is stored as an integer and cast to the Revit enum without range
				// checks.
				BuiltInCategory builtInCategory = (BuiltInCategory)Enum.ToObject(typeof(BuiltInCategory), subSet.CategoryID);

				ImportMappingSubSetItem mappingSubSetItem = null;
				if (importMapping != null)
				{
					mappingSubSetItem = importMapping.GetSubSetMappingItem(subSet.BunruiGroupKey, subSet.Name);
				}

				MEPCurveType mepCurveType = null;
				string categoryFamilyName = "";
				bool fittingMode = false;
				if (mappingSubSetItem != null)
				{
					mepCurveType = this.loadMEPCurveTypes.GetMEPCurveType(mappingSubSetItem);
					fittingMode = mappingSubSetItem.UseTypeFitting;
				}
				if (mepCurveType == null)
				{
					// Revitに存在する同じ分類グループ、カテゴリのタイプ定義を探す
					mepCurveType = this.loadMEPCurveTypes.GetFirstMEPCurveType(builtInCategory, subSet.BunruiGroupKey);
				}
				if (mepCurveType != null)
				{
					// The family text is a localized prefix followed by the family name of the
					// resolved type.
					categoryFamilyName = SelveFen.UI.Import.Properties.LanguageText.ResourceManager.GetString("ImportMappingDialog.Name03") + mepCurveType.FamilyName;
				}
				else
				{
					categoryFamilyName = "Unkown family";
				}

				// Sized to every table column so OverlapCheck, and the import count when no
				// instances exist, are left empty.
				object[] values = new object[this.dataTable.Columns.Count];
				values[colIndexBunruiGroupKey] = subSet.BunruiGroupKey;
				values[colIndexSubSet] = subSet;
				values[colIndexFamilyCategory] = builtInCategory;
				values[colIndexFamilyName] = categoryFamilyName;
				values[colIndexMappingSubSetItem] = mappingSubSetItem;
				values[colIndexFittingMode] = fittingMode;

				int elementCount = 0;
				// A type with no counted instances leaves the count slot null, so the cell shows
				// empty text rather than 0.
				if (this.elementCountOfSubSets.TryGetValue(subSet.ID, out elementCount))
				{
					values[colIndexImportCount] = elementCount;
				}

				this.dataTable.Rows.Add(values);
			}
		}

		/// <summary>
		/// Writes every table row back into importMapping, including rows hidden by the current
		/// filter, since it walks the DataTable rather than the view. Each group-and-name pair is
		/// first removed once, then re-added as a clone of the row's item with the row's fitting
		/// mode; rows without an item only remove the pair. Rows with an empty group key or no
		/// route type are skipped entirely.
		/// </summary>
		public void GetMappingsFromDataTable(ImportMapping importMapping)
		{
			// 分類グループキー、部材系統名、建具マッピング集合名
			Dictionary<string, bool> clearItems = new Dictionary<string, bool>();

			// 全部材系統から
			foreach (DataRow row in this.dataTable.Rows)
			{
				object[] objs = row.ItemArray;

				string bunruiGroupKey = objs[colIndexBunruiGroupKey] as string;
				if (string.IsNullOrEmpty(bunruiGroupKey)) continue;

				RevitMEPRouteType subSet = objs[colIndexSubSet] as RevitMEPRouteType;
				if (subSet == null) continue;

				string bunruiGroupSubSetKey = bunruiGroupKey + "\\" + subSet.Name;
				// Tracking cleared pairs stops a second row with the same pair from removing the
				// item an earlier row just added.
				if (!clearItems.ContainsKey(bunruiGroupSubSetKey))
				{
					importMapping.RemoveSubSetMappingItem(bunruiGroupKey, subSet.Name);
					clearItems[bunruiGroupSubSetKey] = true;
				}

				ImportMappingSubSetItem mappingSubSetItem = objs[colIndexMappingSubSetItem] as ImportMappingSubSetItem;
				if (mappingSubSetItem == null) continue;

				// 継ぎ手モードを設定
				bool fittingMode;
				// A non-bool value such as DBNull counts as true, matching the default shown by
				// MappingFittingModeCell_GetCellDisplayValue.
				if(objs[colIndexFittingMode] is bool) fittingMode = (bool)objs[colIndexFittingMode];
				else fittingMode = true;
				// The mode is written onto the row's own item before cloning, so the grid item and
				// the stored clone agree.
				mappingSubSetItem.UseTypeFitting = fittingMode;

				importMapping.AddSubSetMappingItem(bunruiGroupKey, subSet.Name, mappingSubSetItem.Clone());
			}
		}


		/// <summary>
		/// Unknown keys pass through unchanged, so "All" and any group without a button keep their
		/// text.
		/// </summary>
		protected string GetEngToJpnBunruiKey(string engKey)
		{
			if (this.filterCategoryKeys.TryGetValue(engKey, out string jpnKey))
			{
				return jpnKey;
			}
			return engKey;
		}

		/// <summary>
		/// Returns the first key whose value equals the name, or the input itself when none
		/// matches.
		/// </summary>
		protected string GetJpnToEngBunruiKey(string jpnKey)
		{
			foreach(string engKey in this.filterCategoryKeys.Keys)
			{
				if (this.filterCategoryKeys[engKey] == jpnKey) return engKey;
			}
			return jpnKey;
		}

		/// <summary>
		/// Joins the non-NONE entries in key order; {BunruiGroupKey: DESC, SubSet: ASC, FamilyName:
		/// NONE} gives "BunruiGroupKey DESC , SubSet ASC", and an all-NONE dictionary gives an
		/// empty string that clears the sort.
		/// </summary>
		protected void UpdateSort()
		{
			// Reordering can move the marked cell, so the marker is dropped first, here without
			// repainting the cell.
			this.ClearCopyData(false);

			string sort = "";
			foreach (string columnName in this.sortDirections.Keys)
			{
				if (this.sortDirections[columnName] == "NONE") continue;
				if (!string.IsNullOrEmpty(sort)) sort += " , ";
				sort += columnName + " " + this.sortDirections[columnName];
			}

			this.bindingSource.Sort = sort;
		}

		/// <summary>
		/// フィルタリングを更新する
		/// </summary>
		protected void UpdateFilter()
		{
			this.ClearCopyData(false);

			// Reads the key back from the checked controls, so the setter must update the check
			// states before calling this.
			string keyPrefix = this.SqueezeKey;

			string filterText = "";
			if (keyPrefix != "All")
			{
				string[] keyPrefixs = keyPrefix.Split('\\');

				filterText += "( BunruiGroupKey";
				// A two-part key with division "All", or any key not split into exactly two parts,
				// becomes a prefix match: "G\All" gives ( BunruiGroupKey like 'G%' ). Otherwise
				// "G\D" gives ( BunruiGroupKey='G\D' ), an exact match. Single quotes are doubled
				// as the DataView expression syntax requires.
				if (keyPrefixs.Length != 2 || keyPrefixs[1] == "All") filterText += " like '" + keyPrefixs[0].Replace("'", "''") + "%";
				else filterText += "='" + keyPrefix.Replace("'", "''");
				filterText += "' )";
			}
			if (this.FilterImportOnly)
			{
				if (!string.IsNullOrEmpty(filterText)) filterText += " AND ";
				filterText += "Import<>'0'";
			}
			this.bindingSource.Filter = filterText;
		}

		/// <summary>
		/// DataRow にバインドされているセルが読み取り専用かどうかを返す
		/// </summary>
		/// <param name="cell">読み取り専用かどうかを調べる DataGridViewCell</param>
		/// <returns>読み取り専用ならば true</returns>
		private bool IsCellReadOnly(DataGridViewCell cell)
		{
			// Any missing link from cell to bound DataRow, or an empty group key, makes the cell
			// read-only; otherwise only the type and fitting-mode columns are editable.
			DataGridViewRow row = cell.OwningRow;
			if (row == null) return true;
			if (row.DataGridView == null) return true;
			DataRowView rowView = row.DataBoundItem as DataRowView;
			if (rowView == null) return true;
			object[] objs = rowView.Row.ItemArray;
			if (objs == null) return true;
			string bunruiGroupKey = objs[colIndexBunruiGroupKey] as string;
			if (string.IsNullOrEmpty(bunruiGroupKey)) return true;
			if (cell.ColumnIndex == colIndexMappingSubSetItem)
			{
				return false;
			}
			if (cell.ColumnIndex == colIndexFittingMode)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// The custom cell raises DrawItem with itself as sender, which is what lets the marker be
		/// compared by reference. The marked cell gets a 2 px red box; every cell of a marked row
		/// gets red lines along its top and bottom edges.
		/// </summary>
		private void DrawRectangleForCopyingCell(object sender, DataGridViewCellPaintingEventArgs e)
		{
			if (copyCellData != null && copyCellData.Cell == sender as DataGridViewCell)
			{
				// Inset so the 2 px pen stays inside the cell; a 100 × 21 cell at (x, y) gets a
				// box at (x+1, y+1) sized 97 × 18.
				Rectangle r = e.CellBounds;
				r.X += 1;
				r.Y += 1;
				r.Width -= 3;
				r.Height -= 3;
				Pen p = new Pen(Color.FromKnownColor(KnownColor.Red), 2);
				e.Graphics.DrawRectangle(p, r);
			}
			if (copyRowData != null)
			{
				DataGridViewCell cell = sender as DataGridViewCell;
				if (cell != null)
				{
					bool find = false;
					foreach (DataGridViewCell rowCell in copyRowData.Row.Cells)
					{
						if (rowCell == cell)
						{
							find = true;
							break;
						}
					}
					if (find)
					{
						Rectangle r = e.CellBounds;
						r.Y += 1;
						r.Height -= 3;
						Pen p = new Pen(Color.FromKnownColor(KnownColor.Red), 2);
						e.Graphics.DrawLine(p, new Point(r.X, r.Y), new Point(r.X + r.Width, r.Y));
						e.Graphics.DrawLine(p, new Point(r.X, r.Y + r.Height), new Point(r.X + r.Width, r.Y + r.Height));
					}
				}
			}
		}

		private void ClearCopyData()
		{
			this.ClearCopyData(true);
		}

		/// <summary>
		/// Each marker is cleared before its cell or row is invalidated, so the repaint finds no
		/// marker and draws without the red outline; with invalidate false only the fields are
		/// cleared.
		/// </summary>
		private void ClearCopyData(bool invalidate)
		{
			if (copyCellData != null)
			{
				DataGridViewCell cell = copyCellData.Cell;
				copyCellData = null;
				if (cell != null && invalidate)
				{
					cell.DataGridView.InvalidateCell(cell);
				}
			}
			if (copyRowData != null)
			{
				DataGridViewRow row = copyRowData.Row;
				copyRowData = null;
				if (row != null && invalidate)
				{
					row.DataGridView.InvalidateRow(row.Index);
				}
			}
		}

		#region コピー&ペースト&デリートの共通処理

		/// <summary>
		/// Copies only from cell selections, not whole-row selections. Of the selected editable
		/// cells, the last one in SelectedCells enumeration order becomes the marked cell; it
		/// returns false when none qualifies.
		/// </summary>
		private bool CellCopy()
		{
			this.ClearCopyData();
			if (this.dataGridView.SelectedRows.Count != 0)
			{
				return false;
			}
			int columnIndex = -1;
			int rowIndex = -1;
			foreach (DataGridViewCell cell in this.dataGridView.SelectedCells)
			{
				DataGridViewRow row = cell.OwningRow;
				if (row == null) continue;

				if (this.IsCellReadOnly(cell))
				{
					continue;
				}

				columnIndex = cell.ColumnIndex;
				rowIndex = cell.RowIndex;
			}
			if (columnIndex == -1 || rowIndex == -1) return false;

			DataGridViewCell copyCell = this.dataGridView.Rows[rowIndex].Cells[columnIndex];
			if (copyCell == null) return false;

			this.copyCellData = new CopyCellData(copyCell);
			this.dataGridView.InvalidateCell(copyCell);

			return true;
		}

		/// <summary>
		/// Pastes into each selected editable cell in the same column as the marked cell. A mapping
		/// item goes only to rows of the same Revit category, and a duct item also only where its
		/// profile type is enabled for the target row's group; each target gets its own clone. A
		/// bool sets the fitting mode and fills a fallback type when the row has none. Any other
		/// value clears the cell. EndEdit commits the edits to the DataTable.
		/// </summary>
		private bool CellPaste()
		{
			if (copyCellData == null) return false;

			BindingSource bindSource = this.dataGridView.DataSource as BindingSource;
			if (bindSource == null) return false;

			bool clearItem = false;
			object copyObject = copyCellData.Object;
			foreach (DataGridViewCell cell in this.dataGridView.SelectedCells)
			{
				if (cell.ColumnIndex != copyCellData.ColumnIndex) continue;

				if (this.IsCellReadOnly(cell))
				{
					continue;
				}

				if (copyObject is string)
				{
					cell.Value = (copyObject as string).Clone();
				}
				else if (copyObject is ImportMappingSubSetItem)
				{
					DataRowView rowView = cell.OwningRow.DataBoundItem as DataRowView;
					if (rowView == null) continue;
					object[] objs = rowView.Row.ItemArray;
					if (objs == null) continue;

					// Rebuilds the category enum from the stored value so it can be compared with
					// the copied item's category.
					BuiltInCategory builtInCategory = (BuiltInCategory)Enum.ToObject(typeof(BuiltInCategory), objs[colIndexFamilyCategory]);
					ImportMappingSubSetItem mappingSubSetItem = copyObject as ImportMappingSubSetItem;

					if (mappingSubSetItem.FamilyCategory == builtInCategory)
					{
						ImportMappingSubSetItem.ImportMappingSubSetDuctItem ductItem = mappingSubSetItem as ImportMappingSubSetItem.ImportMappingSubSetDuctItem;
						if (ductItem != null)
						{
							string bunruiGroupKey = objs[colIndexBunruiGroupKey] as string;
							if (!ductItem.IsProfileTypeEnabled(bunruiGroupKey))
							{
								continue;
							}
						}
						cell.Value = mappingSubSetItem.Clone();
						clearItem = true;
					}
				}
				else if (copyObject is bool)
				{
					bool fittingMode = (bool)copyObject;
					cell.Value = fittingMode;
					DataGridViewCell packageCell = cell.OwningRow.Cells[colIndexMappingSubSetItem];
					// A fitting mode without a type would be discarded on write-back, so a
					// fallback type is filled in through the selection path with a null type.
					if (packageCell.Value as ImportMappingSubSetItem == null)
					{
						MappingSubSetItemCell_DropDownFormMEPCurveTypeList_Selected(cell.OwningRow.Cells[colIndexMappingSubSetItem], null);
						clearItem = true;
					}
				}
				else
				{
					cell.Value = null;
				}
			}
			bindSource.EndEdit();

			if (clearItem)
			{
				// The family name and fitting text depend on the type cell, so both columns
				// repaint when a type was set.
				this.dataGridView.InvalidateColumn(colIndexFamilyName);
				this.dataGridView.InvalidateColumn(colIndexFittingMode);
			}

			return true;
		}

		/// <summary>
		/// Clears the marker, then empties each selected editable cell. The fitting column is set
		/// to false rather than null, and clearing a type cell also resets that row's fitting mode
		/// to false, after which both show as bracketed fallback values.
		/// </summary>
		private bool CellDelete()
		{
			this.ClearCopyData();

			bool clearItem = false;
			foreach (DataGridViewCell cell in this.dataGridView.SelectedCells)
			{
				if (this.IsCellReadOnly(cell))
				{
					continue;
				}

				if(cell.ColumnIndex == colIndexFittingMode) cell.Value = false;
				else cell.Value = null;

				if (cell.ColumnIndex == colIndexMappingSubSetItem)
				{
					clearItem = true;
					DataGridViewCell packageCell = cell.OwningRow.Cells[colIndexFittingMode];
					if(packageCell != null)
					{
						packageCell.Value = false;
					}
				}
				else
				{
					this.dataGridView.InvalidateCell(cell);
				}
			}
			// Commits the cleared values to the DataTable before the columns are repainted.
			this.bindingSource.EndEdit();

			if (clearItem)
			{
				this.dataGridView.InvalidateColumn(colIndexFamilyName);
				this.dataGridView.InvalidateColumn(colIndexFittingMode);
			}

			return true;
		}

		#endregion


		#region フィルタ関連

		/// <summary>
		/// Turns a button into a filter key: filterDuctButton gives "Duct", converted to its group
		/// name with "\All" appended, while filterAllButton gives "All". The setter then checks the
		/// button and clears any division choice.
		/// </summary>
		private void FilterButton_ButtonClick(object sender, EventArgs e)
		{
			string keyPrefix = "filter";
			int keyPrefixLength = keyPrefix.Length;

			Control senderCtrl = sender as Control;
			if (senderCtrl == null || !senderCtrl.Name.StartsWith(keyPrefix)) return;

			string categoryKey = senderCtrl.Name.Substring(keyPrefixLength, senderCtrl.Name.LastIndexOf("Button") - keyPrefixLength);
			if (categoryKey != "All")
			{
				categoryKey = this.GetEngToJpnBunruiKey(categoryKey);
				categoryKey += "\\All";
			}
			this.SqueezeKey = categoryKey;
		}

		/// <summary>
		/// Opens the division menu just below the split button, only for a category that has a
		/// menu.
		/// </summary>
		private void FilterButton_DropDownButtonClick(object sender, EventArgs e)
		{
			string keyPrefix = "filter";
			int keyPrefixLength = keyPrefix.Length;

			Control senderCtrl = sender as Control;
			if (senderCtrl == null || !senderCtrl.Name.StartsWith(keyPrefix)) return;

			if (senderCtrl is SelveFen.Forms.SplitFlatButton)
			{
				SelveFen.Forms.SplitFlatButton splitFlatButton = sender as SelveFen.Forms.SplitFlatButton;

				string categoryKey = splitFlatButton.Name.Substring(keyPrefixLength, splitFlatButton.Name.LastIndexOf("Button") - keyPrefixLength);
				if (categoryKey != "All")
				{
					if (this.filterContextMenuStrips.TryGetValue(categoryKey, out ContextMenuStrip filterContextMenuStrip))
					{
						filterContextMenuStrip.Show(splitFlatButton, 0, splitFlatButton.Height);
					}
				}
			}
		}

		/// <summary>
		/// Recovers the category from the item name, e.g. "PipeToolStripMenuItem2" gives "Pipe",
		/// and the division from the Tag, then selects that group and division.
		/// </summary>
		private void FilterMenuItem_Click(object sender, EventArgs e)
		{
			string keyPrefix = "filter";
			int keyPrefixLength = keyPrefix.Length;

			ToolStripMenuItem senderToolStripMenuItem = sender as ToolStripMenuItem;
			if (senderToolStripMenuItem == null) return;
			int index = senderToolStripMenuItem.Name.IndexOf("ToolStripMenuItem");
			if (index < 0) return;

			string categoryKey = senderToolStripMenuItem.Name.Substring(0, index);
			if (string.IsNullOrEmpty(categoryKey)) return;

			string divisionKey = senderToolStripMenuItem.Tag as string;
			if (string.IsNullOrEmpty(divisionKey)) return;

			this.SqueezeKey = this.GetEngToJpnBunruiKey(categoryKey) + "\\" + divisionKey;
		}
		#endregion

		#region グリッドビュー関係

		/// <summary>
		/// Looks up the division display name for the key; a name "a\b" shows as "a / b", and a
		/// name without a backslash shows as empty text. The lookup result is expected to be
		/// non-null.
		/// </summary>
		private string BunruiGroupKeyCell_GetCellDisplayValue(object value)
		{
			string bunruiGroupKey = value as string;
			if (string.IsNullOrEmpty(bunruiGroupKey)) return "";
			string divisionKey = this.syrarioContents.Contents.BunruiGroupNames.Get(BunruiGroupType.Division, bunruiGroupKey);
			string[] keys = divisionKey.Split('\\');
			if (keys.Length < 2) return "";
			return keys[0] + " / " + keys[1];
		}

		/// <summary>
		/// Paint handler shared in form by the read-only columns: selection colors when selected,
		/// otherwise the fixed read-only background, then the copy marker on top.
		/// </summary>
		private void BunruiGroupKeyCell_DrawItem(object sender, DataGridViewCellPaintingEventArgs e)
		{
			bool selected = (e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected;
			System.Drawing.Color foreColor = selected ? e.CellStyle.SelectionForeColor : e.CellStyle.ForeColor;
			System.Drawing.Color backColor = selected ? e.CellStyle.SelectionBackColor : this.readOnlyBackColor;

			string display = this.BunruiGroupKeyCell_GetCellDisplayValue(e.Value);
			SelveFen.Forms.ControlPaint.DrawTextItem(e.Graphics, display, e.CellStyle.Font, e.CellBounds, foreColor, backColor);

			this.DrawRectangleForCopyingCell(sender, e);
		}

		private string SubSetNameCell_GetCellDisplayValue(object value)
		{
			RevitMEPRouteType subSet = value as RevitMEPRouteType;
			if (subSet == null) return "";

			return subSet.Name;
		}

		private void SubSetNameCell_DrawItem(object sender, DataGridViewCellPaintingEventArgs e)
		{
			bool selected = (e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected;
			System.Drawing.Color foreColor = selected ? e.CellStyle.SelectionForeColor : e.CellStyle.ForeColor;
			System.Drawing.Color backColor = selected ? e.CellStyle.SelectionBackColor : this.readOnlyBackColor;

			string display = this.SubSetNameCell_GetCellDisplayValue(e.Value);
			SelveFen.Forms.ControlPaint.DrawTextItem(e.Graphics, display, e.CellStyle.Font, e.CellBounds, foreColor, backColor);

			this.DrawRectangleForCopyingCell(sender, e);
		}

		/// <summary>
		/// Shows the document's category name for the stored enum, falling back to the enum's own
		/// name when the lookup returns null or throws.
		/// </summary>
		private string FamilyCategoryCell_GetCellDisplayValue(object value)
		{
			BuiltInCategory builtInCategory = (BuiltInCategory)Enum.ToObject(typeof(BuiltInCategory), value);
			try
			{
				Autodesk.Revit.DB.Category category = this.document.Settings.Categories.get_Item(builtInCategory);
				if (category != null) return category.Name;
				return builtInCategory.ToString();
			}
			catch(Exception)
			{
				return builtInCategory.ToString();
			}
		}

		private void FamilyCategoryCell_DrawItem(object sender, DataGridViewCellPaintingEventArgs e)
		{
			bool selected = (e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected;
			System.Drawing.Color foreColor = selected ? e.CellStyle.SelectionForeColor : e.CellStyle.ForeColor;
			System.Drawing.Color backColor = selected ? e.CellStyle.SelectionBackColor : this.readOnlyBackColor;

			string display = this.FamilyCategoryCell_GetCellDisplayValue(e.Value);
			SelveFen.Forms.ControlPaint.DrawTextItem(e.Graphics, display, e.CellStyle.Font, e.CellBounds, foreColor, backColor);

			this.DrawRectangleForCopyingCell(sender, e);
		}

		/// <summary>
		/// The family text is shown in angle brackets, e.g. "&lt;text&gt;", when the row has no
		/// mapping item, because then it names only the fallback type.
		/// </summary>
		private string FamilyNameCell_GetCellDisplayValue(DataGridViewCell cell, object value, out bool temporary)
		{
			temporary = false;

			DataGridViewRow row = cell.OwningRow;
			if (row != null)
			{
				ImportMappingSubSetItem mappingSubSetItem = row.Cells[colIndexMappingSubSetItem].Value as ImportMappingSubSetItem;
				if (mappingSubSetItem == null)
				{
					temporary = true;
				}
			}

			string display = value as string;
			if (temporary && !string.IsNullOrEmpty(display)) display = "<" + display + ">";
			return display;
		}

		private void FamilyNameCell_DrawItem(object sender, DataGridViewCellPaintingEventArgs e)
		{
			DataGridViewCell thisCell = sender as DataGridViewCell;
			if (thisCell == null) return;

			bool selected = (e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected;
			System.Drawing.Color foreColor = selected ? e.CellStyle.SelectionForeColor : e.CellStyle.ForeColor;
			System.Drawing.Color backColor = selected ? e.CellStyle.SelectionBackColor : this.readOnlyBackColor;

			bool temporary = false;
			string display = this.FamilyNameCell_GetCellDisplayValue(thisCell, e.Value, out temporary);
			if (temporary)
			{
				foreColor = selected ? SystemColors.ControlLight : SystemColors.GrayText;
			}
			SelveFen.Forms.ControlPaint.DrawTextItem(e.Graphics, display, e.CellStyle.Font, e.CellBounds, foreColor, backColor);

			this.DrawRectangleForCopyingCell(sender, e);
		}

		/// <summary>
		/// With no item in the cell, a temporary item is built from the first type of the row's
		/// category and group and shown as "&lt;TypeName&gt;"; it is not stored in the cell. With
		/// neither, a fixed placeholder text is returned.
		/// </summary>
		private string MappingSubSetItemCell_GetCellDisplayValue(DataGridViewCell cell, object value, out bool temporary)
		{
			temporary = false;
			ImportMappingSubSetItem mappingSubSetItem = value as ImportMappingSubSetItem;
			if (mappingSubSetItem == null)
			{
				// 未定義の場合は暫定でマッピングを出してみる
				DataGridViewRow row = cell.OwningRow;
				if (row != null)
				{
					BuiltInCategory category = (BuiltInCategory)Enum.ToObject(typeof(BuiltInCategory), row.Cells[colIndexFamilyCategory].Value);
					string categoryKey = row.Cells[colIndexBunruiGroupKey].Value as string;
					MEPCurveType mepCurveType = this.loadMEPCurveTypes.GetFirstMEPCurveType(category, categoryKey);
					if (mepCurveType != null)
					{
						mappingSubSetItem = ImportMappingSubSetItem.Create(mepCurveType);
						temporary = true;
					}
				}
			}
			if (mappingSubSetItem == null)
			{
				return "Unkown";
			}

			string display = mappingSubSetItem.TypeName;
			if (temporary) display = "<" + display + ">";

			return display;
		}

		private void MappingSubSetItemCell_DrawItem(object sender, DataGridViewCellPaintingEventArgs e)
		{
			DataGridViewCell thisCell = sender as DataGridViewCell;
			if (thisCell == null) return;

			bool selected = (e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected;
			System.Drawing.Color foreColor = selected ? e.CellStyle.SelectionForeColor : e.CellStyle.ForeColor;
			// This column is editable, so it keeps the style's back color instead of the read-only
			// one.
			System.Drawing.Color backColor = selected ? e.CellStyle.SelectionBackColor : e.CellStyle.BackColor;

			bool temporary = false;
			string display = this.MappingSubSetItemCell_GetCellDisplayValue(thisCell, e.Value, out temporary);
			// Fallback values are drawn in gray, a lighter gray when selected.
			if (temporary)
			{
				foreColor = selected ? SystemColors.ControlLight : SystemColors.GrayText;
			}
			SelveFen.Forms.ControlPaint.DrawTextItem(e.Graphics, display, e.CellStyle.Font, e.CellBounds, foreColor, backColor);

			this.DrawRectangleForCopyingCell(sender, e);
		}

		/// <summary>
		/// Opens a type picker over the cell. The cell's display rectangle is moved to screen
		/// coordinates by adding the grid's screen origin, then raised 1 px and narrowed 1 px. The
		/// list holds the document's curve types of the row's category that IsMappingEnabled
		/// accepts for the row's group, keyed by integer element id, with the cell's current type
		/// preselected; the Tag carries the cell to the Selected handler.
		/// </summary>
		private void MappingSubSetItemCell_DropDown(object sender, EventArgs e)
		{
			this.ClearCopyData();

			DataGridViewCell cell = sender as DataGridViewCell;
			if (cell == null) return;
			DataGridViewRow row = cell.OwningRow;
			if (row == null) return;
			RevitMEPRouteType subSetItem = row.Cells[colIndexSubSet].Value as RevitMEPRouteType;
			if (subSetItem == null) return;

			Rectangle r = this.dataGridView.GetCellDisplayRectangle(cell.ColumnIndex, cell.RowIndex, true);
			Point screenPoint = this.dataGridView.PointToScreen(new Point(0, 0));
			Point p = r.Location;
			p.Offset(screenPoint);
			r.Location = p;
			r.Y -= 1;
			r.Width -= 1;
			BuiltInCategory category = (BuiltInCategory)Enum.ToObject(typeof(BuiltInCategory), row.Cells[colIndexFamilyCategory].Value);
			Dictionary<int, MEPCurveType> values = new Dictionary<int, MEPCurveType>();
			foreach (MEPCurveType mepCurveType in this.loadMEPCurveTypes.GetMEPCurveTypes(category))
			{
				if(ImportMappingSubSetItem.IsMappingEnabled(subSetItem.BunruiGroupKey, mepCurveType))
				{
					values[ElementIdUtils.ToIntValue(mepCurveType.Id)] = mepCurveType;
				}
			}
			SelveFen.UI.Forms.DropDownFormMEPCurveTypeList dropDownForm = new SelveFen.UI.Forms.DropDownFormMEPCurveTypeList();
			dropDownForm.SetDropDownItems(values);
			ImportMappingSubSetItem mappingSubSetItem = cell.Value as ImportMappingSubSetItem;
			if(mappingSubSetItem != null)
			{
				MEPCurveType mepCurveType = this.loadMEPCurveTypes.GetMEPCurveType(mappingSubSetItem);
				if(mepCurveType != null)
				{
					dropDownForm.SelectedMEPCurveType = mepCurveType;
				}
			}
			dropDownForm.CalcBounds(r);
			dropDownForm.Tag = cell;
			dropDownForm.Selected += new SelveFen.UI.Forms.DropDownFormMEPCurveTypeListSelectedEventHandler(this.MappingSubSetItemCell_DropDownFormMEPCurveTypeList_Selected);
			dropDownForm.Show(this);
		}

		/// <summary>
		/// Applies the picked type to the cell stored in the form's Tag, commits it and repaints
		/// the whole row, since family name and fitting text change with it.
		/// </summary>
		private void MappingSubSetItemCell_DropDownFormMEPCurveTypeList_Selected(Form dropDownForm, MEPCurveType mepCurveType)
		{
			DataGridViewCell cell = dropDownForm.Tag as DataGridViewCell;
			if (cell == null) return;

			this.MappingSubSetItemCell_DropDownFormMEPCurveTypeList_Selected(cell, mepCurveType);
			this.bindingSource.EndEdit();

			this.dataGridView.InvalidateRow(cell.RowIndex);
		}

		/// <summary>
		/// Sets the family name text and a new mapping item from the given type. A null type is
		/// replaced by the first type of the row's category and group, which is how paste and
		/// fitting-mode selection give a bare row a type.
		/// </summary>
		private void MappingSubSetItemCell_DropDownFormMEPCurveTypeList_Selected(DataGridViewCell cell, MEPCurveType mepCurveType)
		{
			DataGridViewRow row = cell.OwningRow;
			if (row == null) return;

			// 項目2「配管ファミリ」の内容を書き換えて
			DataGridViewCell packageCell = row.Cells[colIndexFamilyName];
			if (packageCell == null) return;

			if (mepCurveType == null)
			{
				// Revitに存在する同じ分類グループ、カテゴリのタイプ定義を探す
				BuiltInCategory category = (BuiltInCategory)Enum.ToObject(typeof(BuiltInCategory), row.Cells[colIndexFamilyCategory].Value);
				string categoryKey = row.Cells[colIndexBunruiGroupKey].Value as string;
				mepCurveType = this.loadMEPCurveTypes.GetFirstMEPCurveType(category, categoryKey);
			}

			string categoryFamilyName;

			if (mepCurveType != null)
			{
				categoryFamilyName = SelveFen.UI.Import.Properties.LanguageText.ResourceManager.GetString("ImportMappingDialog.Name03") + mepCurveType.FamilyName;
			}
			else
			{
				categoryFamilyName = "Unkown family";
			}
			packageCell.Value = categoryFamilyName;

			// 項目3「配管タイプ」に値を設定する
			ImportMappingSubSetItem mappingSubSetItem = ImportMappingSubSetItem.Create(mepCurveType);
			cell.Value = mappingSubSetItem;
		}

		/// <summary>
		/// A non-bool value shows as the true mode; the text is bracketed when the row has no
		/// mapping item.
		/// </summary>
		private string MappingFittingModeCell_GetCellDisplayValue(DataGridViewCell cell, object value, out bool temporary)
		{
			temporary = false;
			DataGridViewRow row = cell.OwningRow;
			if (row == null) return "";

			ImportMappingSubSetItem mappingSubSetItem = row.Cells[colIndexMappingSubSetItem].Value as ImportMappingSubSetItem;
			if (mappingSubSetItem == null)
			{
				temporary = true;
			}

			bool fittingMode;
			if (cell.Value is bool) fittingMode = (bool)cell.Value;
			else fittingMode = true;
			string display = new FittingModeItem(fittingMode).ToString();
			if (temporary) display = "<" + display + ">";

			return display;
		}

		private void MappingFittingModeCell_DrawItem(object sender, DataGridViewCellPaintingEventArgs e)
		{
			DataGridViewCell thisCell = sender as DataGridViewCell;
			if (thisCell == null) return;

			bool selected = (e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected;
			System.Drawing.Color foreColor = selected ? e.CellStyle.SelectionForeColor : e.CellStyle.ForeColor;
			System.Drawing.Color backColor = selected ? e.CellStyle.SelectionBackColor : e.CellStyle.BackColor;

			bool temporary = false;
			string display = this.MappingFittingModeCell_GetCellDisplayValue(thisCell, e.Value, out temporary);
			if(temporary)
			{
				foreColor = selected ? SystemColors.ControlLight : SystemColors.GrayText;
			}
			SelveFen.Forms.ControlPaint.DrawTextItem(e.Graphics, display, e.CellStyle.Font, e.CellBounds, foreColor, backColor);

			this.DrawRectangleForCopyingCell(sender, e);
		}

		/// <summary>
		/// Opens a two-item picker, the false item first, over the cell using the same
		/// screen-rectangle adjustment as the type picker. A non-bool cell value preselects the
		/// false item.
		/// </summary>
		private void MappingFittingModeCell_DropDown(object sender, EventArgs e)
		{
			this.ClearCopyData();

			DataGridViewCell cell = sender as DataGridViewCell;
			if (cell == null) return;

			DataGridViewRow row = cell.OwningRow;
			if (row == null) return;
			RevitMEPRouteType subSetItem = row.Cells[colIndexSubSet].Value as RevitMEPRouteType;
			if (subSetItem == null) return;

			Rectangle r = this.dataGridView.GetCellDisplayRectangle(cell.ColumnIndex, cell.RowIndex, true);
			Point screenPoint = this.dataGridView.PointToScreen(new Point(0, 0));
			Point p = r.Location;
			p.Offset(screenPoint);
			r.Location = p;
			r.Y -= 1;
			r.Width -= 1;

			FittingModeItem useMeiteFittingItem = new FittingModeItem(true);
			FittingModeItem useSlipFittingItem = new FittingModeItem(false);
			List<object> values = new List<object>();
			values.Add(useSlipFittingItem);
			values.Add(useMeiteFittingItem);

			bool useTypeFitting = false;
			if(cell.Value is bool) useTypeFitting = (bool)cell.Value;

			SelveFen.Forms.DropDownFormParameterList dropDownForm = new SelveFen.Forms.DropDownFormParameterList();
			dropDownForm.SetDropDownItems(values);
			dropDownForm.SelectedObject = useTypeFitting ? useMeiteFittingItem : useSlipFittingItem;
			dropDownForm.CalcBounds(r);
			dropDownForm.Tag = cell;
			dropDownForm.Selected += new SelveFen.Forms.DropDownFormParameterListSelectedEventHandler(this.MappingFittingModeCell_DropDownFormParameterListSelected);
			dropDownForm.Show(this);
		}

		/// <summary>
		/// Stores the chosen mode; if the row has no type yet, a fallback type is filled in so the
		/// mode survives write-back. The edit is committed before the rows are repainted.
		/// </summary>
		private void MappingFittingModeCell_DropDownFormParameterListSelected(Form dropDownForm, object value)
		{
			DataGridViewCell cell = dropDownForm.Tag as DataGridViewCell;
			if (cell == null) return;

			DataGridViewRow row = cell.OwningRow;
			if (row == null) return;

			FittingModeItem fittingMode = value as FittingModeItem;

			// 項目3「継ぎ手モード」に値を設定する
			cell.Value = fittingMode.UseTypeFitting;
			ImportMappingSubSetItem mappingSubSetItem = row.Cells[colIndexMappingSubSetItem].Value as ImportMappingSubSetItem;
			if (mappingSubSetItem == null)
			{
				MappingSubSetItemCell_DropDownFormMEPCurveTypeList_Selected(row.Cells[colIndexMappingSubSetItem], null);
			}

			this.bindingSource.EndEdit();

			if (mappingSubSetItem == null)
			{
				this.dataGridView.InvalidateRow(row.Cells[colIndexMappingSubSetItem].RowIndex);
			}

			this.dataGridView.InvalidateRow(cell.RowIndex);
		}

		/// <summary>
		/// Wraps the mode so the picker list shows localized text through ToString.
		/// </summary>
		private class FittingModeItem
		{
			public bool UseTypeFitting;
			public FittingModeItem(bool value)
			{
				this.UseTypeFitting = value;
			}
			public override string ToString()
			{
				if (this.UseTypeFitting) return SelveFen.UI.Import.Properties.LanguageText.ResourceManager.GetString("ImportMappingDialog.Text03");
				else return SelveFen.UI.Import.Properties.LanguageText.ResourceManager.GetString("ImportMappingDialog.Text04");
			}
		}


		/// <summary>
		/// Expects a non-null value; an empty count slot renders as empty text.
		/// </summary>
		private string ElementCountCell_GetCellDisplayValue(object value)
		{
			return value.ToString();
		}

		private void ElementCountCell_DrawItem(object sender, DataGridViewCellPaintingEventArgs e)
		{
			bool selected = (e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected;
			System.Drawing.Color foreColor = selected ? e.CellStyle.SelectionForeColor : e.CellStyle.ForeColor;
			System.Drawing.Color backColor = selected ? e.CellStyle.SelectionBackColor : this.readOnlyBackColor;

			string display = this.ElementCountCell_GetCellDisplayValue(e.Value);
			SelveFen.Forms.ControlPaint.DrawTextItem(e.Graphics, display, e.CellStyle.Font, e.CellBounds, foreColor, backColor);

			this.DrawRectangleForCopyingCell(sender, e);
		}

		/// <summary>
		/// DataGridViewにメニューを設定する
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void DataGridView_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
		{
			for (int rowIdx = 0; rowIdx < e.RowCount; rowIdx++)
			{
				DataGridViewRow row = this.dataGridView.Rows[rowIdx + e.RowIndex];
				for (int columnIdx = 0; columnIdx < row.Cells.Count; columnIdx++)
				{
					SelveFen.Forms.DataGridViewCustomComboBoxCell col = row.Cells[columnIdx] as SelveFen.Forms.DataGridViewCustomComboBoxCell;
					if (col != null)
					{
						switch (columnIdx)
						{
							case colIndexBunruiGroupKey:
								col.DrawItem += new DataGridViewCellPaintingEventHandler(this.BunruiGroupKeyCell_DrawItem);
								break;
							case colIndexSubSet:
								col.DrawItem += new DataGridViewCellPaintingEventHandler(this.SubSetNameCell_DrawItem);
								break;
							case colIndexFamilyCategory:
								col.DrawItem += new DataGridViewCellPaintingEventHandler(this.FamilyCategoryCell_DrawItem);
								break;
							case colIndexFamilyName:
								col.DrawItem += new DataGridViewCellPaintingEventHandler(this.FamilyNameCell_DrawItem);
								break;
							case colIndexMappingSubSetItem:
								col.DrawItem += new DataGridViewCellPaintingEventHandler(this.MappingSubSetItemCell_DrawItem);
								col.DropDown += new EventHandler(this.MappingSubSetItemCell_DropDown);
								break;
							case colIndexFittingMode:
								col.DrawItem += new DataGridViewCellPaintingEventHandler(this.MappingFittingModeCell_DrawItem);
								col.DropDown += new EventHandler(this.MappingFittingModeCell_DropDown);
								break;
							case colIndexImportCount:
								col.DrawItem += new DataGridViewCellPaintingEventHandler(this.ElementCountCell_DrawItem);
								break;
						}
					}
				}
				row.ContextMenuStrip = this.mappingContextMenuStrip;
			}
		}

		/// <summary>
		/// Auto-fits a column: header text width plus 4 px, then each row's display text plus 4 px,
		/// plus the drop-down button width for the type and fitting columns; the largest wins. A 60
		/// px header and an 80 px type name with a 16 px button give 64 and 100, so the width
		/// becomes 100. Handled stops the grid's own sizing.
		/// </summary>
		private void DataGridView_ColumnDividerDoubleClick(object sender, DataGridViewColumnDividerDoubleClickEventArgs e)
		{
			if (e.ColumnIndex < 0 || e.ColumnIndex >= this.dataGridView.ColumnCount) return;

			// ヘッダの列幅取得
			Size maxSize = SelveFen.Forms.ControlPaint.MeasureTextItem(this.dataGridView.Columns[e.ColumnIndex].HeaderText, this.dataGridView.Font);
			maxSize.Width += 4;

			foreach (DataGridViewRow row in this.dataGridView.Rows)
			{
				DataGridViewCell cell = row.Cells[e.ColumnIndex];

				string cellDisplayValue = "";
				bool useButton = false;
				bool temporary = false;
				switch (e.ColumnIndex)
				{
					case colIndexBunruiGroupKey:
						cellDisplayValue = this.BunruiGroupKeyCell_GetCellDisplayValue(cell.Value);
						break;
					case colIndexSubSet:
						cellDisplayValue = this.SubSetNameCell_GetCellDisplayValue(cell.Value);
						break;
					case colIndexFamilyCategory:
						cellDisplayValue = this.FamilyCategoryCell_GetCellDisplayValue(cell.Value);
						break;
					case colIndexFamilyName:
						cellDisplayValue = this.FamilyNameCell_GetCellDisplayValue(cell, cell.Value, out temporary);
						break;
					case colIndexMappingSubSetItem:
						cellDisplayValue = this.MappingSubSetItemCell_GetCellDisplayValue(cell, cell.Value, out temporary);
						useButton = true;
						break;
					case colIndexFittingMode:
						cellDisplayValue = this.MappingFittingModeCell_GetCellDisplayValue(cell, cell.Value, out temporary);
						useButton = true;
						break;
					case colIndexImportCount:
						cellDisplayValue = this.ElementCountCell_GetCellDisplayValue(cell.Value);
						break;
				}

				Size tmpSize = SelveFen.Forms.ControlPaint.MeasureTextItem(cellDisplayValue, this.dataGridView.Font);
				tmpSize.Width += 4;

				SelveFen.Forms.DataGridViewCustomComboBoxColumn column = cell.OwningColumn as SelveFen.Forms.DataGridViewCustomComboBoxColumn;
				if (useButton ) tmpSize.Width += column.DropDownButtonWidth;


				if (maxSize.Width < tmpSize.Width)
				{
					maxSize.Width = tmpSize.Width;
				}
			}

			this.dataGridView.Columns[e.ColumnIndex].Width = maxSize.Width;
			e.Handled = true;
		}

		/// <summary>
		/// Ctrl+C and Ctrl+V route to the menu handlers, Delete clears cells, and Escape drops the
		/// copy marker.
		/// </summary>
		private void DataGridView_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Control)
			{
				if (e.KeyCode == Keys.C)
				{
					this.CopyToolStripMenuItem_Click(this, null);
				}
				else if (e.KeyCode == Keys.V)
				{
					this.PasteToolStripMenuItem_Click(this, null);
				}
			}
			else
			{
				if (e.KeyCode == Keys.Delete)
				{
					this.DeleteToolStripMenuItem_Click(this, null);
				}
				else if (e.KeyCode == Keys.Escape)
				{
					this.ClearCopyData();
				}
			}
		}

		/// <summary>
		/// Replaces the sort dictionary with the one from the sort dialog and reapplies it; the
		/// sender must be the dialog with the grid in its Tag.
		/// </summary>
		private void DataGridView_SortChanging(object sender, SelveFen.Forms.DropDownFormSortChangingEventArgs e)
		{
			SelveFen.Forms.DropDownFormSortSetting dropDownFormSortSetting = sender as SelveFen.Forms.DropDownFormSortSetting;
			if (dropDownFormSortSetting == null) return;
			DataGridView dataGridView = dropDownFormSortSetting.Tag as DataGridView;
			if (dataGridView == null) return;


			Dictionary<string, string> originalSortDirections = new Dictionary<string, string>();
			foreach (string columnName in this.sortDirections.Keys) originalSortDirections[columnName] = this.sortDirections[columnName];


			this.sortDirections = e.SortDirections;


			this.UpdateSort();
		}

		/// <summary>
		/// A left click flips the column between ASC and DESC (NONE goes to ASC) and moves it to
		/// the front of the dictionary so it becomes the first sort key; {A: DESC, B: ASC} clicked
		/// on B becomes {B: DESC, A: DESC}. A right click opens the sort settings dialog just under
		/// the header.
		/// </summary>
		private void DataGridView_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			DataGridView dataGridView = sender as DataGridView;
			if (dataGridView == null) return;

			if (e.ColumnIndex < 0 || e.ColumnIndex >= dataGridView.Columns.Count) return;

			if (e.Button == MouseButtons.Left)
			{
				Dictionary<string, string> originalSortDirections = this.sortDirections;

				// How to sort column.
				string columnName = dataGridView.Columns[e.ColumnIndex].DataPropertyName;
				if (!this.sortDirections.TryGetValue(columnName, out string sortDirection)) sortDirection = "NONE";
				string newSortDirection;
				if (sortDirection == "ASC") newSortDirection = "DESC";
				else newSortDirection = "ASC";

				Dictionary<string, string> newSortDirections = new Dictionary<string, string>();
				newSortDirections[columnName] = newSortDirection;
				foreach (string otherColumnName in this.sortDirections.Keys)
				{
					if (!newSortDirections.ContainsKey(otherColumnName))
					{
						newSortDirections[otherColumnName] = this.sortDirections[otherColumnName];
					}
				}
				this.sortDirections = newSortDirections;

				this.UpdateSort();
			}
			else if (e.Button == MouseButtons.Right)
			{
				Rectangle r = dataGridView.GetColumnDisplayRectangle(e.ColumnIndex, true);
				r.Height = dataGridView.ColumnHeadersHeight;
				Point screenPoint = dataGridView.PointToScreen(new Point(0, 0));
				Point p = r.Location;
				p.Offset(screenPoint);
				r.Location = p;
				r.X -= 1;
				r.Y -= 1;

				Dictionary<string, string> columnInfo = new Dictionary<string, string>();
				foreach (DataGridViewColumn column in dataGridView.Columns)
				{
					columnInfo[column.DataPropertyName] = column.HeaderText;
				}

				SelveFen.Forms.DropDownFormSortSetting dropDownFormSortSetting = new SelveFen.Forms.DropDownFormSortSetting(columnInfo);
				List<string> keys = new List<string>();


				dropDownFormSortSetting.CalcBounds(r);
				dropDownFormSortSetting.SortDirections = this.sortDirections;
				dropDownFormSortSetting.SelectedDirection = dataGridView.Columns[e.ColumnIndex].DataPropertyName;
				dropDownFormSortSetting.Tag = dataGridView;
				dropDownFormSortSetting.SortChanging += new SelveFen.Forms.DropDownFormSortChangingEventHandler(this.DataGridView_SortChanging);


				dropDownFormSortSetting.Show(this);
			}
		}

		/// <summary>
		/// Supplies the same text the paint handlers draw, so the grid's formatted values match
		/// what is shown.
		/// </summary>
		private void DataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{
			DataGridView dataGridView = sender as DataGridView;
			if (dataGridView == null) return;

			if (!(e.ColumnIndex >= 0 && e.ColumnIndex < dataGridView.Columns.Count && e.RowIndex >= 0) || !(e.RowIndex < dataGridView.Rows.Count)) return;
			DataGridViewRow row = dataGridView.Rows[e.RowIndex];
			if (row == null) return;
			DataGridViewCell cell = row.Cells[e.ColumnIndex];
			if (cell == null) return;

			string columnDisplayValue = "";
			bool temporary = false;
			switch (e.ColumnIndex)
			{
				case colIndexBunruiGroupKey:
					columnDisplayValue = this.BunruiGroupKeyCell_GetCellDisplayValue(cell.Value);
					break;
				case colIndexSubSet:
					columnDisplayValue = this.SubSetNameCell_GetCellDisplayValue(cell.Value);
					break;
				case colIndexFamilyCategory:
					columnDisplayValue = this.FamilyCategoryCell_GetCellDisplayValue(cell.Value);
					break;
				case colIndexFamilyName:
					columnDisplayValue = this.FamilyNameCell_GetCellDisplayValue(cell, cell.Value, out temporary);
					break;
				case colIndexMappingSubSetItem:
					columnDisplayValue = this.MappingSubSetItemCell_GetCellDisplayValue(cell, cell.Value, out temporary);
					break;
				case colIndexFittingMode:
					columnDisplayValue = this.MappingFittingModeCell_GetCellDisplayValue(cell, cell.Value, out temporary);
					break;
				case colIndexImportCount:
					columnDisplayValue = this.ElementCountCell_GetCellDisplayValue(cell.Value);
					break;
			}
			e.Value = columnDisplayValue;
			e.FormattingApplied = true;
		}

		private void CopyToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.CellCopy();
		}

		private void PasteToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Paste does nothing without a marked cell.
			if (this.copyCellData != null) this.CellPaste();
		}

		private void DeleteToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.CellDelete();
		}
		#endregion

		#region Component Designer generated code

		protected override void Dispose(bool disposing) { if (disposing && components != null) { components.Dispose(); } base.Dispose(disposing); }

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportMappingSubSetPanel));
			this.dataGridView = new SelveFen.Forms.DataGridView();
			this.syrarioDivisionColumn = new SelveFen.Forms.DataGridViewCustomComboBoxColumn();
			this.syrarioSubSetColumn = new SelveFen.Forms.DataGridViewCustomComboBoxColumn();
			this.revitCategoryColumn = new SelveFen.Forms.DataGridViewCustomComboBoxColumn();
			this.revitFamilyColumn = new SelveFen.Forms.DataGridViewCustomComboBoxColumn();
			this.revitTypeColumn = new SelveFen.Forms.DataGridViewCustomComboBoxColumn();
			this.fittingModeColumn = new SelveFen.Forms.DataGridViewCustomComboBoxColumn();
			this.importColumn = new SelveFen.Forms.DataGridViewCustomComboBoxColumn();
			this.filterAllButton = new SelveFen.Forms.FlatButton();
			this.mappingContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.filterPipeButton = new SelveFen.Forms.SplitFlatButton();
			this.filterElectricButton = new SelveFen.Forms.SplitFlatButton();
			this.filterDuctButton = new SelveFen.Forms.SplitFlatButton();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
			this.mappingContextMenuStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// dataGridView
			// 
			this.dataGridView.AllowUserToAddRows = false;
			this.dataGridView.AllowUserToDeleteRows = false;
			this.dataGridView.AllowUserToResizeRows = false;
			resources.ApplyResources(this.dataGridView, "dataGridView");
			this.dataGridView.BackgroundColor = SystemColors.Window;
			this.dataGridView.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
			this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView.Columns.AddRange(new DataGridViewColumn[] {
			this.syrarioDivisionColumn,
			this.syrarioSubSetColumn,
			this.revitCategoryColumn,
			this.revitFamilyColumn,
			this.revitTypeColumn,
			this.fittingModeColumn,
			this.importColumn});
			this.dataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
			this.dataGridView.Name = "dataGridView";
			this.dataGridView.NotSelectColumns = null;
			this.dataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
			this.dataGridView.RowsDownButton = null;
			this.dataGridView.RowsUpButton = null;
			this.dataGridView.RowTemplate.Height = 21;
			this.dataGridView.CellFormatting += new DataGridViewCellFormattingEventHandler(this.DataGridView_CellFormatting);
			this.dataGridView.ColumnDividerDoubleClick += new DataGridViewColumnDividerDoubleClickEventHandler(this.DataGridView_ColumnDividerDoubleClick);
			this.dataGridView.ColumnHeaderMouseClick += new DataGridViewCellMouseEventHandler(this.DataGridView_ColumnHeaderMouseClick);
			this.dataGridView.RowsAdded += new DataGridViewRowsAddedEventHandler(this.DataGridView_RowsAdded);
			this.dataGridView.KeyDown += new KeyEventHandler(this.DataGridView_KeyDown);
			// 
			// syrarioDivisionColumn
			// 
			resources.ApplyResources(this.syrarioDivisionColumn, "syrarioDivisionColumn");
			this.syrarioDivisionColumn.Name = "syrarioDivisionColumn";
			this.syrarioDivisionColumn.ReadOnly = true;
			this.syrarioDivisionColumn.SortMode = DataGridViewColumnSortMode.Programmatic;
			// 
			// syrarioSubSetColumn
			// 
			resources.ApplyResources(this.syrarioSubSetColumn, "syrarioSubSetColumn");
			this.syrarioSubSetColumn.Name = "syrarioSubSetColumn";
			this.syrarioSubSetColumn.ReadOnly = true;
			this.syrarioSubSetColumn.SortMode = DataGridViewColumnSortMode.Programmatic;
			// 
			// revitCategoryColumn
			// 
			resources.ApplyResources(this.revitCategoryColumn, "revitCategoryColumn");
			this.revitCategoryColumn.Name = "revitCategoryColumn";
			this.revitCategoryColumn.ReadOnly = true;
			this.revitCategoryColumn.SortMode = DataGridViewColumnSortMode.Programmatic;
			// 
			// revitFamilyColumn
			// 
			resources.ApplyResources(this.revitFamilyColumn, "revitFamilyColumn");
			this.revitFamilyColumn.Name = "revitFamilyColumn";
			this.revitFamilyColumn.ReadOnly = true;
			this.revitFamilyColumn.SortMode = DataGridViewColumnSortMode.Programmatic;
			// 
			// revitTypeColumn
			// 
			resources.ApplyResources(this.revitTypeColumn, "revitTypeColumn");
			this.revitTypeColumn.Name = "revitTypeColumn";
			this.revitTypeColumn.SortMode = DataGridViewColumnSortMode.Programmatic;
			// 
			// fittingModeColumn
			// 
			resources.ApplyResources(this.fittingModeColumn, "fittingModeColumn");
			this.fittingModeColumn.Name = "fittingModeColumn";
			this.fittingModeColumn.SortMode = DataGridViewColumnSortMode.Programmatic;
			// 
			// importColumn
			// 
			resources.ApplyResources(this.importColumn, "importColumn");
			this.importColumn.Name = "importColumn";
			this.importColumn.ReadOnly = true;
			this.importColumn.SortMode = DataGridViewColumnSortMode.Programmatic;
			// 
			// filterAllButton
			// 
			resources.ApplyResources(this.filterAllButton, "filterAllButton");
			this.filterAllButton.FlatStyle = false;
			this.filterAllButton.Name = "filterAllButton";
			this.filterAllButton.TextHorizontalAlignment = SelveFen.Forms.FlatButton.TextAlignment.Center;
			this.filterAllButton.ButtonClick += new EventHandler(this.FilterButton_ButtonClick);
			// 
			// mappingContextMenuStrip
			// 
			this.mappingContextMenuStrip.Items.AddRange(new ToolStripItem[] {
			this.copyToolStripMenuItem,
			this.pasteToolStripMenuItem,
			this.deleteToolStripMenuItem});
			this.mappingContextMenuStrip.Name = "mappingContextMenuStrip";
			resources.ApplyResources(this.mappingContextMenuStrip, "mappingContextMenuStrip");
			// 
			// copyToolStripMenuItem
			// 
			this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
			resources.ApplyResources(this.copyToolStripMenuItem, "copyToolStripMenuItem");
			this.copyToolStripMenuItem.Click += new EventHandler(this.CopyToolStripMenuItem_Click);
			// 
			// pasteToolStripMenuItem
			// 
			this.pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
			resources.ApplyResources(this.pasteToolStripMenuItem, "pasteToolStripMenuItem");
			this.pasteToolStripMenuItem.Click += new EventHandler(this.PasteToolStripMenuItem_Click);
			// 
			// deleteToolStripMenuItem
			// 
			this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
			resources.ApplyResources(this.deleteToolStripMenuItem, "deleteToolStripMenuItem");
			this.deleteToolStripMenuItem.Click += new EventHandler(this.DeleteToolStripMenuItem_Click);
			// 
			// filterPipeButton
			//
			resources.ApplyResources(this.filterPipeButton, "filterPipeButton");
			this.filterPipeButton.FlatStyle = false;
			this.filterPipeButton.HelpTopic = null;
			this.filterPipeButton.Name = "filterPipeButton";
			this.filterPipeButton.TextHorizontalAlignment = SelveFen.Forms.SplitFlatButton.TextAlignment.Center;
			this.filterPipeButton.DropDownButtonClick += new EventHandler(this.FilterButton_DropDownButtonClick);
			this.filterPipeButton.ButtonClick += new EventHandler(this.FilterButton_ButtonClick);
			// 
			// filterElectricButton
			// 
			resources.ApplyResources(this.filterElectricButton, "filterElectricButton");
			this.filterElectricButton.FlatStyle = false;
			this.filterElectricButton.HelpTopic = null;
			this.filterElectricButton.Name = "filterElectricButton";
			this.filterElectricButton.TextHorizontalAlignment = SelveFen.Forms.SplitFlatButton.TextAlignment.Center;
			this.filterElectricButton.DropDownButtonClick += new EventHandler(this.FilterButton_DropDownButtonClick);
			this.filterElectricButton.ButtonClick += new EventHandler(this.FilterButton_ButtonClick);
			// 
			// filterDuctButton
			//
			resources.ApplyResources(this.filterDuctButton, "filterDuctButton");
			this.filterDuctButton.FlatStyle = false;
			this.filterDuctButton.HelpTopic = null;
			this.filterDuctButton.Name = "filterDuctButton";
			this.filterDuctButton.TextHorizontalAlignment = SelveFen.Forms.SplitFlatButton.TextAlignment.Center;
			this.filterDuctButton.DropDownButtonClick += new EventHandler(this.FilterButton_DropDownButtonClick);
			this.filterDuctButton.ButtonClick += new EventHandler(this.FilterButton_ButtonClick);
			// 
			// ImportMappingSubSetPanel
			//
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Controls.Add(this.filterPipeButton);
			this.Controls.Add(this.filterElectricButton);
			this.Controls.Add(this.filterDuctButton);
			this.Controls.Add(this.dataGridView);
			this.Controls.Add(this.filterAllButton);
			this.Name = "ImportMappingSubSetPanel";
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
			this.mappingContextMenuStrip.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		#region Copy/Paste/Delete用

		/// <summary>
		/// Keeps only the cell reference; Object and ColumnIndex are read from the cell each time
		/// they are used.
		/// </summary>
		private class CopyCellData
		{
			private DataGridViewCell cell;
			public CopyCellData(DataGridViewCell cell)
			{
				this.cell = cell;
			}
			public DataGridViewCell Cell
			{
				get => this.cell;
			}
			public object Object
			{
				get => cell.Value;
			}
			public int ColumnIndex
			{
				get => cell.ColumnIndex;
			}
		}

		/// <summary>
		/// Objects reads the item array of the row's bound DataRow, so the row must be data-bound
		/// when it is read.
		/// </summary>
		private class CopyRowData
		{
			private DataGridViewRow row;
			public CopyRowData(DataGridViewRow row)
			{
				this.row = row;
			}
			public DataGridViewRow Row
			{
				get => this.row;
			}
			public object[] Objects
			{
				get => (row.DataBoundItem as DataRowView).Row.ItemArray;
			}
		}
		#endregion
	}
}
