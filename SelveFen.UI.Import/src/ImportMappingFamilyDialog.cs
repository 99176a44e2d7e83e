/*
 * Lets the user choose a loaded Revit family and type for an imported MEP part, fill type and
 * instance parameter grids with value expressions, and check the result in an embedded preview
 * panel. The constructor creates a temporary DirectShape of the imported part plus a box shape for
 * its extent and hands their ids to the preview panel. Every family change, whether through the
 * drop-down, the prev/next buttons or the SelectedMappingPartsItem setter, goes through
 * SetSelectedFamily. That method refills the type list, has the panel update its preview instance,
 * and rebuilds both grids from that instance's writable parameters. The skipTypeComboEvent and
 * parametersInitializing flags stop preview refreshes while the code itself changes controls. On
 * close, the temporary elements and the preview instance are deleted.
 */
using Autodesk.Revit.DB;
using DotCAD.Math;
using SelveFen.Documents;
using SelveFen.Elements;
using SelveFen.Forms;
using SelveFen.UI.Forms;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SelveFen.UI.Import
{
	public partial class ImportMappingFamilyDialog : Form
	{
		/// <summary>
		/// Owns the temporary preview family instance; the current family, its parameters and the
		/// placement values are all read back through this panel rather than stored in the dialog.
		/// </summary>
		private ImportMappingFamilyPreviewPanel previewPanel;

		/// <summary>
		/// Raised while SetSelectedFamily clears and refills typeComboBox, so
		/// TypeComboBox_SelectedIndexChanged does not update the preview for each programmatic
		/// selection.
		/// </summary>
		private bool skipTypeComboEvent;

		private EditMode editMode;
		/// <summary>
		/// While true, ParameterDataGridView_CellValueChanged ignores edits. It is raised around
		/// InitializeComponent, when previewPanel does not exist yet, and while the setter writes
		/// saved values, so the preview is rebuilt once at the end instead of once per cell.
		/// </summary>
		private bool parametersInitializing;

		// 選択中のファミリの情報
		private BuiltInCategory selectedCategory;
		/// <summary>
		/// selectedCategory and selectedFamilyName are what SelectedMappingPartsItem reports. They
		/// are copied from the chosen family in SetSelectedFamily, or from the saved item when its
		/// family cannot be found, and are left unchanged when SetSelectedFamily gets null.
		/// </summary>
		private string selectedFamilyName;

		/// <summary>
		/// Shown joined in propertyKeysLabel by SetFamilySqueeze and passed unchanged into every
		/// ImportMappingPartsItem the getter builds.
		/// </summary>
		private Dictionary<string, string> propertyKeys;

		/// <summary>モデルドキュメント</summary>
		private Document document;
		/// <summary>取込みドキュメント構成物</summary>
		private ImportDocumentContents syrarioContents;
		/// <summary>Revit カテゴリ</summary>
		private Category category;
		/// <summary>SyraRio MEP部材</summary>
		private RevitMEPFamily syrarioParts;
		/// <summary>SyraRio 部材の鏡像の指定</summary>
		private bool isMirrored;
		/// <summary>SyraRio MEP部材型式名</summary>
		private string syrarioPartsModel;
		/// <summary>ファミリ</summary>
		private LoadFamilyCollection loadFamilies;
		/// <summary>寸法項目値のコレクション</summary>
		private ParameterValuesCollection parameterValuesCollection;

		/// <summary>
		/// Preview-only elements created in the constructor; FormClosed deletes both through the
		/// preview panel and sets them back to null.
		/// </summary>
		private DirectShape? syrarioInstance;
		private DirectShape? syrarioBoundingBox;

		/// <summary>SyraRio からの取込部材インスタンスケース</summary>
		private Dictionary<Tuple<int, bool>, Dictionary<int, List<ImportElementMEPPartsInstance>>> loadSyrarioPartsInstances;

		/// <summary>
		/// Handed from ParameterSyrarioCell_DropDown to
		/// ParameterSyrarioCell_FamilyParameterDialog_Selected: the start index and length of the
		/// last "[...]" token in the cell text, or -1 when no token is to be replaced.
		/// </summary>
		private int replaceParameterValueStartIndex;
		private int replaceParameterValueCharCount;
		/// <summary>
		/// True when the cell text ends with + - * or /, so the chosen property is appended instead
		/// of replacing a token.
		/// </summary>
		private bool replaceParameterAddFlag;

		/// <summary>
		/// Keep the "show all" choice of the property and family drop-downs between openings; their
		/// Closed handlers copy the value back here.
		/// </summary>
		public bool IsShowAllProperties;
		public bool IsShowAllCategories;

		public ImportMappingFamilyDialog(
			Document document,
			ElementId viewId,
			LoadFamilyCollection loadFamilies,
			ImportDocumentContents syrarioContents,
			Category category,
			RevitMEPFamily syrarioParts,
			bool isMirrored,
			string syrarioPartsModel,
			Dictionary<string, string> propertyKeys,
			Dictionary<Tuple<int, bool>, Dictionary<int, List<ImportElementMEPPartsInstance>>> loadSyrarioPartsInstances,
			ParameterValuesCollection parameterValuesCollection)
		{
			// previewPanel is still null while the designer code runs, so CellValueChanged must be
			// muted until InitializeComponent returns.
			this.parametersInitializing = true;
			this.InitializeComponent();
			this.parametersInitializing = false;
			LanguageText.SetupDefaultFont(this);
			this.document = document;
			this.syrarioContents = syrarioContents;

			this.category = category;
			this.syrarioParts = syrarioParts;
			this.isMirrored = isMirrored;
			this.syrarioPartsModel = syrarioPartsModel;
			this.propertyKeys = propertyKeys;
			this.loadFamilies = loadFamilies;
			this.loadSyrarioPartsInstances = loadSyrarioPartsInstances;
			this.parameterValuesCollection = parameterValuesCollection;

			// One representative imported instance, matched on part ID, mirror flag and model
			// name, is used both for the preview shape and for the extent box.
			ImportElementMEPPartsInstance? syrarioMepPartsInstance = this.FindSyrarioMEPPartsInstance();

			// ReBro側MEP部材 Revit要素生成(プレビュー用)
			this.syrarioInstance = syrarioMepPartsInstance.RevitCreateDirectShape(this.syrarioContents, document);

			// ReBro側MEP部材の寸法値
			this.syrarioBoundingBox = this.CreateTemporaryBoundingBoxDirectShape(viewId, syrarioMepPartsInstance.GetInstanceBoundingBox(this.syrarioContents));

			// The panel gets both element ids so it can show them next to the family preview; the
			// box id is passed only when CreateTemporaryBoundingBoxDirectShape succeeded.
			this.previewPanel = new ImportMappingFamilyPreviewPanel(this, this.syrarioContents, document, viewId, syrarioMepPartsInstance);
			this.previewPanel.SyrarioElementId = this.syrarioInstance.Id;
			if (this.syrarioBoundingBox != null) this.previewPanel.SyrarioElementBoundingBoxId = this.syrarioBoundingBox.Id;
			this.previewPanel.Dock = DockStyle.Fill;
			this.splitContainer1.Panel2.Controls.Add(this.previewPanel);
			// Keeps the left panel at 440 pixels scaled by the DPI factor, e.g. factor 1.25 gives
			// 550 pixels, and leaves the rest to the preview; AcquireParameters may later replace
			// this with a saved distance.
			this.splitContainer1.SplitterDistance = this.splitContainer1.Width - (int)System.Math.Round(440f * FormAttribute.DefaultAutoScaleFactor.Width, 0);
		}

		public string SelectedTypeName
		{
			get
			{
				// The type name is the combo text, so it is empty once SetSelectedFamily has
				// cleared the list for a null family.
				return this.typeComboBox.Text;
			}
			set
			{
				this.typeComboBox.Text = value;
			}
		}

		public ImportMappingPartsItem SelectedMappingPartsItem
		{
			get
			{
				// A new item is built on each read. Placement comes from the preview panel and the
				// category and family name from the fields set by SetSelectedFamily.
				ImportMappingPartsItem item = new ImportMappingPartsItem(this.selectedCategory, this.selectedFamilyName, this.SelectedTypeName, this.propertyKeys);
				item.AlignZ = this.previewPanel.AlignZ;
				item.AlignX = this.previewPanel.AlignX;
				item.AlignY = this.previewPanel.AlignY;
				item.AngleZ = this.previewPanel.AngleZ;
				item.AngleX = this.previewPanel.AngleX;
				item.AngleY = this.previewPanel.AngleY;
				item.OffsetZ = this.previewPanel.OffsetZ;
				item.OffsetX = this.previewPanel.OffsetX;
				item.OffsetY = this.previewPanel.OffsetY;
				item.Reverse = this.previewPanel.IsReverse;

				// Rows whose first cell is not a Definition, such as group bars, and rows with an
				// empty value cell are skipped, so only parameters the user filled in are saved.
				// The value is the raw text typed, e.g. "[W]+10", not a computed number.
				foreach (DataGridViewRow row in this.typeParameterDataGridView.Rows)
				{
					Definition? definition = row.Cells[0].Value as Definition;
					string? value = row.Cells[1].Value as string;
					if (definition == null || string.IsNullOrEmpty(definition.Name) || string.IsNullOrEmpty(value)) continue;

					ImportMappingPartsItemParameter itemTypeParameter = new ImportMappingPartsItemParameter();
					itemTypeParameter.Name = definition.Name;
					itemTypeParameter.Value = value;
					item.TypeParameters.Add(itemTypeParameter);
				}
				foreach (DataGridViewRow row in this.instanceParameterDataGridView.Rows)
				{
					Definition? definition = row.Cells[0].Value as Definition;
					string? value = row.Cells[1].Value as string;
					if (definition == null || string.IsNullOrEmpty(definition.Name) || string.IsNullOrEmpty(value)) continue;

					ImportMappingPartsItemParameter itemInstanceParameter = new ImportMappingPartsItemParameter();
					itemInstanceParameter.Name = definition.Name;
					itemInstanceParameter.Value = value;
					item.InstanceParameters.Add(itemInstanceParameter);
				}

				return item;
			}
			set
			{
				// Placement is applied before the family is selected so that the preview built in
				// SetSelectedFamily already uses these offsets and angles.
				this.previewPanel.AlignZ = value.AlignZ;
				this.previewPanel.AlignX = value.AlignX;
				this.previewPanel.AlignY = value.AlignY;
				this.previewPanel.AngleZ = value.AngleZ;
				this.previewPanel.AngleX = value.AngleX;
				this.previewPanel.AngleY = value.AngleY;
				this.previewPanel.OffsetZ = value.OffsetZ;
				this.previewPanel.OffsetX = value.OffsetX;
				this.previewPanel.OffsetY = value.OffsetY;
				this.previewPanel.IsReverse = value.Reverse;

				// An empty family name marks a new mapping. The list is built with the same
				// filters as the family drop-down, and the family returned by SetDropDownItems
				// becomes the initial choice.
				if (string.IsNullOrEmpty(value.FamilyName))
				{
					this.editMode = EditMode.CreateNew;
					List<int>? categoryFilter;
					bool isFittingOrAccessory = false;
					Dictionary<int, Family> loadedFamilies = this.GetLoadedFamilies(out categoryFilter, ref isFittingOrAccessory);
					DropDownFormFamilyList list = new DropDownFormFamilyList(!isFittingOrAccessory);
					this.SetSelectedFamily(list.SetDropDownItems(loadedFamilies, categoryFilter, this.document));
				}
				else
				{
					// When the saved family is no longer loaded, SetSelectedFamily(null) leaves
					// the grids empty, but the saved category and family name are restored so the
					// getter reports them unchanged.
					Family? family = this.loadFamilies.GetFamily(value);
					this.SetSelectedFamily(family, value.TypeName);
					if (family == null)
					{
						this.selectedCategory = value.FamilyCategory;
						this.selectedFamilyName = value.FamilyName;
					}
				}
				// Saved values are written only after SetSelectedFamily has rebuilt the rows. Each
				// one goes to the first row whose definition name matches, and names with no row
				// are dropped; the single UpdatePreview below then applies them all.
				this.parametersInitializing = true;
				foreach (ImportMappingPartsItemParameter parameter in value.TypeParameters)
				{
					foreach (DataGridViewRow row in this.typeParameterDataGridView.Rows)
					{
						Definition? definition = row.Cells[0].Value as Definition;
						if (definition == null || string.IsNullOrEmpty(definition.Name)) continue;

						if (definition.Name == parameter.Name)
						{
							row.Cells[1].Value = parameter.Value;
							break;
						}
					}
				}
				foreach (ImportMappingPartsItemParameter parameter in value.InstanceParameters)
				{
					foreach (DataGridViewRow row in this.instanceParameterDataGridView.Rows)
					{
						Definition? definition = row.Cells[0].Value as Definition;
						if (definition == null || string.IsNullOrEmpty(definition.Name)) continue;

						if (definition.Name == parameter.Name)
						{
							row.Cells[1].Value = parameter.Value;
							break;
						}
					}
				}
				this.parametersInitializing = false;
				this.previewPanel.UpdatePreview(true, false);
			}
		}

		public Family? SelectedFamily
		{
			get
			{
				// Derived from the preview instance rather than stored: null when the panel has no
				// instance or the element is not a FamilyInstance. Load and FormClosing use this
				// to tell whether a family is chosen.
				if (this.previewPanel.SelectedFamilyInstanceId == ElementId.InvalidElementId) return null;

				FamilyInstance? familyInstance = this.document.GetElement(this.previewPanel.SelectedFamilyInstanceId) as FamilyInstance;
				if (familyInstance == null) return null;

				return familyInstance.Symbol.Family;
			}
		}

		public void AcquireParameters()
		{
			// Restores size and splitter position from ImportSettings under keys with this prefix,
			// falling back to the current values; UpdateParameters writes the same three keys.
			string re = "MappingFamilyDialog.";
			this.Width = ImportSettings.GetInt32(re + "Width", this.Width);
			this.Height = ImportSettings.GetInt32(re + "Height", this.Height);
			this.splitContainer1.SplitterDistance = ImportSettings.GetInt32(re + "SplitterDistance", this.splitContainer1.SplitterDistance);
		}

		public void UpdateParameters()
		{
			// Saves the current size and splitter position under the keys that AcquireParameters
			// reads.
			string re = "MappingFamilyDialog.";
			ImportSettings.SetValue(re + "Width", this.Width.ToString());
			ImportSettings.SetValue(re + "Height", this.Height.ToString());
			ImportSettings.SetValue(re + "SplitterDistance", this.splitContainer1.SplitterDistance.ToString());
		}

		public void SetSelectedFamily(Family? familyElement)
		{
			this.SetSelectedFamily(familyElement, null);
		}

		/// <summary>
		/// Steps: refill the type list, record category and name, update the preview instance,
		/// rebuild both grids from it, update again, then repaint the family combo. The grids must
		/// be filled after the first UpdatePreview because they read SelectedFamilyInstanceId.
		/// </summary>
		public void SetSelectedFamily(Family? familyElement, string? typeName)
		{
			Family? newFamily = familyElement;

			this.skipTypeComboEvent = true;
			this.typeComboBox.Items.Clear();
			if (newFamily != null)
			{
				List<string> typeNames = new List<string>();
				foreach (ElementId id in newFamily.GetFamilySymbolIds())
				{
					FamilySymbol? symbol = this.document.GetElement(id) as FamilySymbol;
					// Types whose name contains the preview marker string are left out of the
					// list.
					if (symbol == null || symbol.Name.IndexOf("(____Syrario_Preview_Mode____)") >= 0) continue;
					typeNames.Add(symbol.Name);
				}
				// Names are sorted with TypeNameSorter. The requested typeName is selected if
				// present, otherwise the first entry; a family with no listed types leaves the
				// combo empty.
				typeNames.Sort(new TypeNameSorter());

				bool isSelected = false;
				int indexNo = 0;
				foreach (string name in typeNames)
				{
					this.typeComboBox.Items.Add(name);
					if (!string.IsNullOrEmpty(typeName) && typeName == name)
					{
						this.typeComboBox.SelectedIndex = indexNo;
						isSelected = true;
					}
					indexNo++;
				}
				if (!isSelected && this.typeComboBox.Items.Count >= 1)
				{
					this.typeComboBox.SelectedIndex = 0;
				}
			}
			this.skipTypeComboEvent = false;

			if (newFamily != null)
			{
				// The family's category id is turned into a BuiltInCategory by its integer value;
				// this is the category later written into the mapping item.
				this.selectedCategory = (BuiltInCategory)Enum.ToObject(typeof(BuiltInCategory), ElementIdUtils.ToIntValue(newFamily.FamilyCategory.Id));
				this.selectedFamilyName = newFamily.Name;

				this.previewPanel.SelectedFamilyId = ElementIdUtils.ToIntValue(newFamily.Id);
			}
			this.previewPanel.UpdatePreview(true, true);

			FamilyInstance? previewInstance = null;
			if (this.previewPanel.SelectedFamilyInstanceId != ElementId.InvalidElementId) previewInstance = this.document.GetElement(this.previewPanel.SelectedFamilyInstanceId) as FamilyInstance;

			// Only writable parameters with a non-empty definition name get a row, placed under
			// the label of their parameter group. Column 0 holds the Definition, and the current
			// value string goes into the grid's row indexer rather than the cell, so
			// ParameterSyrarioCell_DrawItem shows it in gray while the cell is empty.
			this.typeParameterDataGridView.Rows.Clear();
			if (previewInstance != null)
			{
				FamilySymbol? symbol = previewInstance.Symbol;
				if (symbol != null)
				{
					foreach (Parameter parameter in symbol.GetOrderedParameters())
					{
						if (parameter.Definition == null) continue;
						if (parameter.IsReadOnly) continue;

						string name = parameter.Definition.Name;
						if (string.IsNullOrEmpty(name)) continue;

						string label = parameter.AsValueString();

						int rowIndex = this.typeParameterDataGridView.RowAdd(LabelUtils.GetLabelForGroup(parameter.Definition.GetGroupTypeId()));
						this.typeParameterDataGridView.Rows[rowIndex].Cells[0].Value = parameter.Definition;
						this.typeParameterDataGridView[rowIndex] = label;
					}
				}
			}

			// Same rule as the type grid, but read from the preview instance itself instead of its
			// symbol.
			this.instanceParameterDataGridView.Rows.Clear();
			if (previewInstance != null)
			{
				foreach (Parameter parameter in previewInstance.GetOrderedParameters())
				{
					if (parameter.Definition == null) continue;
					if (parameter.IsReadOnly) continue;

					string name = parameter.Definition.Name;
					if (string.IsNullOrEmpty(name)) continue;

					string label = parameter.AsValueString();

					int rowIndex = this.instanceParameterDataGridView.RowAdd(LabelUtils.GetLabelForGroup(parameter.Definition.GetGroupTypeId()));
					this.instanceParameterDataGridView.Rows[rowIndex].Cells[0].Value = parameter.Definition;
					this.instanceParameterDataGridView[rowIndex] = label;
				}
			}
			// A second update after the grids are rebuilt, now that the parameter rows exist.
			this.previewPanel.UpdatePreview(false, false);

			// The family combo draws its text from the preview instance in
			// FamilyComboBox_DrawItem, so it must repaint after the instance changes.
			this.familyComboBox.Invalidate();
		}

		/// <summary>
		/// Fills the read-only labels that describe the imported part and does nothing when there
		/// is no part. The group name is split on backslashes: the first segment is shown as the
		/// category and the second as the parts name, e.g. "A\B" becomes "A / B". Keys are joined
		/// as "k1=v1 &amp; k2=v2". The labels use the arguments, not the fields of the same name.
		/// </summary>
		public void SetFamilySqueeze(
			string syrarioPartsModel,
			Dictionary<string, string> propertyKeys)
		{
			if (this.syrarioParts == null) return;

			string[] categoryNames = this.syrarioContents.Contents.BunruiGroupNames.Get(BunruiGroupType.MEPParts, this.syrarioParts.BunruiGroupKey).Split('\\');
			string categoryName = categoryNames[0];
			string bunruiPartsName = categoryNames[1];
			this.categoryNameLabel.Text = categoryName + " / " + bunruiPartsName;
			this.familyNameLabel.Text = this.syrarioParts.Name;
			this.typeNameLabel.Text = syrarioPartsModel;
			string strKeys = "";
			if (propertyKeys != null)
			{
				foreach (string key in propertyKeys.Keys)
				{
					if (!string.IsNullOrEmpty(strKeys)) strKeys += " & ";
					strKeys += key + "=" + propertyKeys[key];
				}
			}
			this.propertyKeysLabel.Text = strKeys;
		}

		/// <summary>
		/// Creates a generic model DirectShape for the given box in its own transaction and returns
		/// null if anything throws.
		/// </summary>
		public DirectShape? CreateTemporaryBoundingBoxDirectShape(ElementId viewId, Box boundingBox)
		{
			Category category = this.document.Settings.Categories[BuiltInCategory.OST_GenericModel];

			DirectShape? directShape = null;
			Transaction? transaction = new Transaction(this.document);

			try
			{
				transaction.Start("Create");

				// Failures raised by the transaction go to DeleteElementFailuresPreprocessor, and
				// failure messages are cleared on rollback.
				FailureHandlingOptions? failureOptions = transaction.GetFailureHandlingOptions();
				failureOptions.SetClearAfterRollback(true);
				failureOptions.SetFailuresPreprocessor(new DeleteElementFailuresPreprocessor());
				transaction.SetFailureHandlingOptions(failureOptions);

				directShape = DirectShape.CreateElement(this.document, category.Id);
				if (directShape != null)
				{
					List<GeometryObject> geometryObjects = new List<GeometryObject>();
					// With all three sides at least 1, a Width by Height rectangle at the center
					// is extruded by Depth. Otherwise a flat rectangle is drawn from the two sides
					// kept, checked in the order Depth, Height, Width: a 100 × 0.5 × 50 box
					// (Width, Height, Depth) falls to the Height branch and gives a 100 by 50
					// rectangle facing -YVector.
					if (boundingBox.Width >= 1 && boundingBox.Height >= 1 && boundingBox.Depth >= 1)
					{
						Geometries.RevitExtrusion extrusion = new Geometries.RevitExtrusion();
						extrusion.BasePoint = boundingBox.Center;
						extrusion.Normal = boundingBox.Normal;
						extrusion.Vector = boundingBox.Vector;
						extrusion.Length = boundingBox.Depth;
						Geometries.RevitRectangle rectangle = new Geometries.RevitRectangle();
						rectangle.Shape.Center = boundingBox.Center;
						rectangle.Shape.Normal = boundingBox.Normal;
						rectangle.Shape.Vector = boundingBox.Vector;
						rectangle.Shape.Width = boundingBox.Width;
						rectangle.Shape.Height = boundingBox.Height;
						extrusion.Profiles.Add(rectangle);
						ImportGeometryExtrusion geometry = new ImportGeometryExtrusion();
						geometry.Set(extrusion);
						geometryObjects.AddRange(geometry.CreateGeometryObjects());
					}
					else
					{
						Geometries.RevitRectangle rectangle = new Geometries.RevitRectangle();
						rectangle.Shape.Center = boundingBox.Center;
						if (boundingBox.Depth < 1.0)
						{
							rectangle.Shape.Normal = boundingBox.Normal;
							rectangle.Shape.Vector = boundingBox.Vector;
							rectangle.Shape.Width = boundingBox.Width;
							rectangle.Shape.Height = boundingBox.Height;
						}
						else if (boundingBox.Height < 1.0)
						{
							rectangle.Shape.Normal = -boundingBox.YVector;
							rectangle.Shape.Vector = boundingBox.Vector;
							rectangle.Shape.Width = boundingBox.Width;
							rectangle.Shape.Height = boundingBox.Depth;
						}
						else if (boundingBox.Width < 1.0)
						{
							rectangle.Shape.Normal = boundingBox.Vector;
							rectangle.Shape.Vector = boundingBox.YVector;
							rectangle.Shape.Width = boundingBox.Height;
							rectangle.Shape.Height = boundingBox.Depth;
						}
						ImportGeometryRectangle geometry = new ImportGeometryRectangle();
						geometry.Set(rectangle);
						geometryObjects.AddRange(geometry.CreateGeometryObjects());
					}
					directShape.AppendShape(geometryObjects);

					// Clearing the reference after Commit means the finally block rolls back only
					// when an exception occurred or no DirectShape was created.
					transaction.Commit();
					transaction = null;
				}
			}
			catch (Exception re)
			{
				directShape = null;
			}
			finally
			{
				if (transaction != null) transaction.RollBack();
			}
			return directShape;
		}

		/// <summary>プレビュー用の SyraRio 取込部材インスタンスを検索</summary>
		private ImportElementMEPPartsInstance? FindSyrarioMEPPartsInstance()
		{
			Dictionary<int, List<ImportElementMEPPartsInstance>>? modelInstances = null;
			if (!this.loadSyrarioPartsInstances.TryGetValue(new Tuple<int, bool>(this.syrarioParts.ID, this.isMirrored), out modelInstances)) return null;

			int typeID = 0;
			if (!string.IsNullOrEmpty(this.syrarioPartsModel))
			{
				foreach (int key in this.syrarioParts.TypeNames.Keys)
				{
					if (this.syrarioParts.TypeNames[key] == this.syrarioPartsModel)
					{
						typeID = key;
						break;
					}
				}
			}
			else
			{
				foreach (int key in this.syrarioParts.TypeNames.Keys)
				{
					if (modelInstances.ContainsKey(key))
					{
						typeID = key;
						break;
					}
				}
			}

			List<ImportElementMEPPartsInstance>? instances = null;
			if (!modelInstances.TryGetValue(typeID, out instances) || instances.Count == 0) return null;

			return instances[0];
		}

		// ファミリコンボボックス用

		private Dictionary<int, Family> GetLoadedFamilies(out List<int> categoryFilter, ref bool isFittingOrAccessory)
		{
			// categoryFilter always holds just the dialog's category. The families themselves come
			// from that category alone for fittings and accessories, and otherwise from every
			// category in GetFacilityMachineCategories. Keying by family id merges families found
			// under several categories.
			Dictionary<int, Family> result = new Dictionary<int, Family>();

			categoryFilter = new List<int>();
			categoryFilter.Add(ElementIdUtils.ToIntValue(this.category.Id));

			isFittingOrAccessory = ImportSettings.IsFittingOrAccessory((BuiltInCategory)Enum.ToObject(typeof(BuiltInCategory), ElementIdUtils.ToIntValue(this.category.Id)));
			List<int> targetCategoryIds = new List<int>();
			if (isFittingOrAccessory)
				targetCategoryIds.Add(ElementIdUtils.ToIntValue(this.category.Id));
			else
				targetCategoryIds.AddRange(ImportSettings.GetFacilityMachineCategories());
			foreach (int categoryId in targetCategoryIds)
			{
				BuiltInCategory builtInCategory = (BuiltInCategory)Enum.ToObject(typeof(BuiltInCategory), categoryId);
				foreach (Family family in this.loadFamilies.GetFamilies(builtInCategory))
				{
					result[ElementIdUtils.ToIntValue(family.Id)] = family;
				}
			}

			return result;
		}

		// イベント

		/// <summary>任意のコントロールキー組み合わせのキーが押された時の処理</summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// Each parameter grid gets a chance to end an active text edit for this key, instance
			// grid first; returning true stops further processing of the key.
			if (this.instanceParameterDataGridView.EndEditingTextBox(ref msg, keyData)) return true;
			if (this.typeParameterDataGridView.EndEditingTextBox(ref msg, keyData)) return true;
			return base.ProcessCmdKey(ref msg, keyData);
		}

		private void FamilyComboBox_DrawItem(object? sender, DrawItemEventArgs e)
		{
			// Shows the preview instance's family as "[Category] Family", or the family name alone
			// when it has no category; nothing is drawn when there is no preview instance.
			FamilyInstance? familyInstance = null;
			if (this.previewPanel.SelectedFamilyInstanceId != ElementId.InvalidElementId) familyInstance = this.document.GetElement(this.previewPanel.SelectedFamilyInstanceId) as FamilyInstance;
			if (familyInstance != null)
			{
				Family family = familyInstance.Symbol.Family;
				Category category = family.FamilyCategory;
				if (category != null)
					SelveFen.Forms.ControlPaint.DrawTextItem(e.Graphics, "[" + category.Name + "] " + family.Name, e.Font, e.Bounds, e.ForeColor, e.BackColor);
				else
					SelveFen.Forms.ControlPaint.DrawTextItem(e.Graphics, family.Name, e.Font, e.Bounds, e.ForeColor, e.BackColor);
			}
		}

		private void FamilyComboBox_PrevItem(object? sender, EventArgs e)
		{
			// The filtered family list is rebuilt on each click, so families loaded meanwhile are
			// included. The step starts from the current SelectedFamily.
			List<int> categoryFilter;
			bool isFittingOrAccessory = false;
			Dictionary<int, Family> loadedFamilies = this.GetLoadedFamilies(out categoryFilter, ref isFittingOrAccessory);

			DropDownFormFamilyList list = new DropDownFormFamilyList(!isFittingOrAccessory);
			list.SetDropDownItems(loadedFamilies, categoryFilter, this.document);

			Family? family = list.GetPrevFamily(this.SelectedFamily);
			if (family != null)
			{
				// Placement values are reset before switching so offsets and angles tuned for the
				// previous family are not applied to the new one.
				this.previewPanel.ResetPlacementParameters();

				this.SetSelectedFamily(family);
			}
		}

		private void FamilyComboBox_NextItem(object? sender, EventArgs e)
		{
			// Mirrors FamilyComboBox_PrevItem but steps forward; Load also calls it to pick a
			// family when none is selected.
			List<int> categoryFilter;
			bool isFittingOrAccessory = false;
			Dictionary<int, Family> loadedFamilies = this.GetLoadedFamilies(out categoryFilter, ref isFittingOrAccessory);

			DropDownFormFamilyList list = new DropDownFormFamilyList(!isFittingOrAccessory);
			list.SetDropDownItems(loadedFamilies, categoryFilter, this.document);

			Family? family = list.GetNextFamily(this.SelectedFamily);
			if (family != null)
			{
				this.previewPanel.ResetPlacementParameters();

				this.SetSelectedFamily(family);
			}
		}

		private void FamilyComboBox_DropDown(object? sender, EventArgs e)
		{
			// Locationを計算
			System.Drawing.Rectangle location = this.familyComboBox.Bounds;
			// The popup is placed over the combo's screen bounds, one pixel higher and one pixel
			// narrower.
			location.Location = this.familyComboBox.Parent!.PointToScreen(location.Location);
			location.Y -= 1;
			location.Width -= 1;

			List<int> categoryFilter;
			bool isFittingOrAccessory = false;
			Dictionary<int, Family> loadedFamilies = this.GetLoadedFamilies(out categoryFilter, ref isFittingOrAccessory);

			DropDownFormFamilyList drop = new DropDownFormFamilyList(!isFittingOrAccessory);
			drop.IsShowAllCategories = this.IsShowAllCategories;
			drop.SetDropDownItems(loadedFamilies, categoryFilter, this.document);
			// The popup gets the current family as its selection and reports a choice or its
			// closing through the handlers below; it is shown with the dialog as owner.
			drop.SelectedFamily = this.SelectedFamily;
			drop.CalcBounds(location);
			drop.Selected += new DropDownFormFamilyListSelectedEventHandler(this.FamilyComboBox_DropDownFormFamilyList_Selected);
			drop.Closed += new EventHandler(this.FamilyComboBox_DropDownFormFamilyList_Closed);
			drop.Show(this);
		}

		private void FamilyComboBox_DropDownFormFamilyList_Closed(object? sender, EventArgs e)
		{
			DropDownFormFamilyList? form = sender as DropDownFormFamilyList;
			if (form == null) return;
			// Keeps the popup's "show all categories" choice for the next opening.
			this.IsShowAllCategories = form.IsShowAllCategories;
		}

		private void FamilyComboBox_DropDownFormFamilyList_Selected(Form dropDownForm, Family family)
		{
			// Same reset-then-select order as the prev/next buttons.
			this.previewPanel.ResetPlacementParameters();

			this.SetSelectedFamily(family);
		}

		private void TypeComboBox_SelectedIndexChanged(object? sender, EventArgs e)
		{
			if (this.skipTypeComboEvent) return;

			// The preview is updated for the new type first. The values of existing rows are then
			// refreshed through their definitions without rebuilding the rows, so expressions
			// typed in column 1 are kept.
			this.previewPanel.UpdatePreview(true, true);

			FamilyInstance? previewInstance = null;
			if (this.previewPanel.SelectedFamilyInstanceId != ElementId.InvalidElementId) previewInstance = this.document.GetElement(this.previewPanel.SelectedFamilyInstanceId) as FamilyInstance;
			if (previewInstance == null) return;

			FamilySymbol? symbol = previewInstance.Symbol;
			if (symbol == null) return;

			foreach (DataGridViewRow row in this.typeParameterDataGridView.Rows)
			{
				// Group bar rows carry no Definition and are skipped.
				if (this.typeParameterDataGridView.IsGroupBar(row.Index)) continue;
				Definition? definition = row.Cells[0].Value as Definition;
				if (definition == null || string.IsNullOrEmpty(definition.Name)) continue;

				Parameter? parameter = symbol.get_Parameter(definition);
				if (parameter == null) continue;
				this.typeParameterDataGridView[row.Index] = parameter.AsValueString();
			}
			this.typeParameterDataGridView.Invalidate();

			foreach (DataGridViewRow row in this.instanceParameterDataGridView.Rows)
			{
				if (this.instanceParameterDataGridView.IsGroupBar(row.Index)) continue;
				Definition? definition = row.Cells[0].Value as Definition;
				if (definition == null || string.IsNullOrEmpty(definition.Name)) continue;

				Parameter? parameter = previewInstance.get_Parameter(definition);
				if (parameter == null) continue;
				this.instanceParameterDataGridView[row.Index] = parameter.AsValueString();
			}
			this.instanceParameterDataGridView.Invalidate();

			this.previewPanel.UpdatePreview(false, false);
		}

		private string ParameterRevitCell_GetCellDisplayValue(DataGridViewCell cell)
		{
			// The Revit column shows the definition's name, or nothing for group bars and empty
			// definitions.
			Definition? definition = cell.Value as Definition;
			if (definition == null || string.IsNullOrEmpty(definition.Name)) return "";
			return definition.Name;
		}

		private void ParameterRevitCell_DrawItem(object? sender, DataGridViewCellPaintingEventArgs e)
		{
			DataGridViewCell? cell = sender as DataGridViewCell;
			if (cell == null) return;

			bool isSelected = (e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected;
			System.Drawing.Color textColor = isSelected ? e.CellStyle.SelectionForeColor : e.CellStyle.ForeColor;
			System.Drawing.Color backColor = isSelected ? e.CellStyle.SelectionBackColor : e.CellStyle.BackColor;
			string text = this.ParameterRevitCell_GetCellDisplayValue(cell);
			SelveFen.Forms.ControlPaint.DrawTextItem(e.Graphics, text, e.CellStyle.Font, e.CellBounds, textColor, backColor);
		}

		private string ParameterSyrarioCell_GetCellDisplayValue(DataGridViewCell cell, ref bool temporary)
		{
			// Returns the cell's own text. When that is empty, the current value stored through
			// the row indexer is returned and temporary is set, e.g. an empty cell whose stored
			// value is "300" yields "300" with temporary true.
			string? str = null;
			if (cell.Value != null)
			{
				str = cell.Value.ToString();
			}
			if (string.IsNullOrEmpty(str))
			{
				GroupingDataGridView? dataGridView = cell.DataGridView as GroupingDataGridView;
				if (dataGridView != null)
				{
					string? parameter = dataGridView[cell.RowIndex] as string;
					if (!string.IsNullOrEmpty(parameter))
					{
						temporary = true;
						return parameter;
					}
				}
				return "";
			}
			return str;
		}

		private void ParameterSyrarioCell_DrawItem(object? sender, DataGridViewCellPaintingEventArgs e)
		{
			DataGridViewCell? cell = sender as DataGridViewCell;
			if (cell == null) return;

			bool isSelected = (e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected;
			// Unlike the Revit column, the selection colors are not used here, so the value column
			// keeps its normal colors when the row is selected.
			System.Drawing.Color textColor = e.CellStyle.ForeColor;
			System.Drawing.Color backColor = e.CellStyle.BackColor;
			bool temporary = false;
			string text = this.ParameterSyrarioCell_GetCellDisplayValue(cell, ref temporary);
			// Gray marks a value that only shows the current parameter value and will not be
			// saved, because the getter skips cells with empty text.
			if (temporary)
			{
				textColor = System.Drawing.SystemColors.GrayText;
			}

			SelveFen.Forms.ControlPaint.DrawTextItem(e.Graphics, text, e.CellStyle.Font, e.CellBounds, textColor, backColor);
		}

		private void ParameterSyrarioCell_DropDown(object? sender, EventArgs e)
		{
			// Locationを計算
			DataGridViewCell? cell = sender as DataGridViewCell;
			if (cell == null) return;

			SelveFen.Forms.DataGridView? dataGridView = cell.DataGridView as SelveFen.Forms.DataGridView;
			if (dataGridView == null) return;

			System.Drawing.Rectangle location = dataGridView.GetCellDisplayRectangle(cell.ColumnIndex, cell.RowIndex, true);
			location.Location = dataGridView.PointToScreen(location.Location);
			location.Y -= 1;
			location.Width -= 1;

			// These fields carry the parse result to
			// ParameterSyrarioCell_FamilyParameterDialog_Selected. They hold state for the property
			// list most recently opened.
			this.replaceParameterValueStartIndex = -1;
			this.replaceParameterValueCharCount = -1;
			this.replaceParameterAddFlag = false;
			string parameter = "";
			string? str = cell.Value as string;
			if (!string.IsNullOrEmpty(str))
			{
				string valueString = str.Trim();
				if (string.IsNullOrEmpty(valueString) || valueString.EndsWith("+") || valueString.EndsWith("-") || valueString.EndsWith("*") || valueString.EndsWith("/"))
				{
					this.replaceParameterAddFlag = true;
				}
				else
				{
					int end = valueString.LastIndexOf("]");
					if (end != -1)
					{
						int begin = valueString.LastIndexOf("[", end - 1);
						if (begin != -1)
						{
							parameter = valueString.Substring(begin + 1, end - begin - 1);
							this.replaceParameterValueStartIndex = begin;
							this.replaceParameterValueCharCount = end - begin + 1;
						}
					}
				}
			}

			// The list offers the values known for this part and model. The cell is kept in Tag so
			// the Selected handler knows which cell to write.
			Dictionary<string, ParameterValuesItem> dictValue = this.parameterValuesCollection.GetValuesDictionary(this.syrarioParts.ID, this.syrarioPartsModel);
			DropDownFormPropertyList list = new DropDownFormPropertyList(dictValue);
			list.Tag = cell;
			list.IsShowAllProperties = this.IsShowAllProperties;
			list.SetParameter(parameter);
			list.CalcBounds(location);
			list.Selected += new DropDownFormPropertyListSelectedEventHandler(this.ParameterSyrarioCell_FamilyParameterDialog_Selected);
			list.Closed += new EventHandler(this.ParameterSyrarioCell_FamilyParameterDialog_Closed);
			list.Show(this);
		}

		private void ParameterSyrarioCell_FamilyParameterDialog_Closed(object? sender, EventArgs e)
		{
			DropDownFormPropertyList? list = sender as DropDownFormPropertyList;
			if (list == null) return;
			// Keeps the list's "show all properties" choice for the next opening.
			this.IsShowAllProperties = list.IsShowAllProperties;
		}

		private void ParameterSyrarioCell_FamilyParameterDialog_Selected(object sender, string parameter)
		{
			DropDownFormPropertyList? list = sender as DropDownFormPropertyList;
			if (list == null) return;

			DataGridViewCell? cell = list.Tag as DataGridViewCell;
			if (cell == null) return;

			string? value = cell.Value as string;
			// Replacement keeps the text around the token: "[A]+[B]" with C chosen becomes "[A]+"
			// + "[C]" + "" = "[A]+[C]".
			if (this.replaceParameterValueStartIndex != -1 && this.replaceParameterValueCharCount != -1)
			{
				string begin = value!.Substring(0, this.replaceParameterValueStartIndex);
				begin += "[" + parameter + "]";
				begin += value.Substring(this.replaceParameterValueStartIndex + this.replaceParameterValueCharCount);
				cell.Value = begin;
			}
			else
			{
				string str = "";
				// In append mode the chosen token follows the existing text, with "+" inserted
				// only when it does not already end in an operator, e.g. "[A]*" becomes "[A]*[C]".
				// Without the flag, the value becomes the token alone.
				if (this.replaceParameterAddFlag)
				{
					str = value!;
					if (!str.EndsWith("+") && !str.EndsWith("-") && !str.EndsWith("*") && !str.EndsWith("/")) str += "+";
				}
				str += "[" + parameter + "]";
				cell.Value = str;
			}
			// Reset so that a later selection without a new parse does not reuse stale indexes.
			this.replaceParameterValueStartIndex = -1;
			this.replaceParameterValueCharCount = -1;
			this.replaceParameterAddFlag = false;
		}

		private void ParameterDataGridView_RowsAdded(object? sender, DataGridViewRowsAddedEventArgs e)
		{
			SelveFen.Forms.DataGridView? dataGridView = sender as SelveFen.Forms.DataGridView;
			if (dataGridView == null) return;

			for (int i = 0; i < e.RowCount; ++i)
			{
				// Rows are created one at a time by RowAdd in SetSelectedFamily, so each new row
				// hooks its own custom cells here. Column 0 only gets drawing; column 1 also gets
				// the property drop-down and free text editing.
				DataGridViewRow row = dataGridView.Rows[i + e.RowIndex];
				for (int j = 0; j < row.Cells.Count; ++j)
				{
					DataGridViewCustomComboBoxCell? cell = row.Cells[j] as DataGridViewCustomComboBoxCell;
					if (cell != null)
					{
						switch (j)
						{
							case 0:
								cell.DrawItem += new DataGridViewCellPaintingEventHandler(this.ParameterRevitCell_DrawItem);
								break;
							case 1:
								cell.DrawItem += new DataGridViewCellPaintingEventHandler(this.ParameterSyrarioCell_DrawItem);
								cell.DropDown += new EventHandler(this.ParameterSyrarioCell_DropDown);
								cell.EnabledTextEdit = true;
								break;
						}
					}
				}
			}
		}

		private void ParameterDataGridView_CellValueChanged(object? sender, DataGridViewCellEventArgs e)
		{
			SelveFen.Forms.DataGridView? dataGridView = sender as SelveFen.Forms.DataGridView;
			if (dataGridView == null) return;

			// Only edits in the value column affect the preview, and none while saved values are
			// being loaded.
			if (e.ColumnIndex != 1) return;

			if (this.parametersInitializing) return;
			this.previewPanel.UpdatePreview(true, false);
		}

		private void ImportMappingFamilyDialog_Load(object? sender, EventArgs e)
		{
			// Column widths are scaled by the DPI factor once, when the form loads.
			foreach (DataGridViewColumn column in this.instanceParameterDataGridView.Columns)
			{
				column.Width = (int)Calc.Round(column.Width * FormAttribute.DefaultAutoScaleFactor.Width, 0);
			}
			foreach (DataGridViewColumn column in this.typeParameterDataGridView.Columns)
			{
				column.Width = (int)Calc.Round(column.Width * FormAttribute.DefaultAutoScaleFactor.Width, 0);
			}

			// If neither the setter nor a new-mapping default produced a preview instance, a
			// family is picked by stepping forward as the Next button does.
			if (this.SelectedFamily == null)
			{
				this.FamilyComboBox_NextItem(this, null);
			}
		}

		private void ImportMappingFamilyDialog_FormClosing(object? sender, FormClosingEventArgs e)
		{
			// OK is refused with a message while no family is previewed, because the result would
			// have no family to map to.
			if (this.DialogResult == DialogResult.OK)
			{
				if (this.SelectedFamily == null)
				{
					MessageBox.Show(Properties.LanguageText.ResourceManager.GetString("ImportMappingFamilyDialog.ErrorMessage01"), this.Text);
					e.Cancel = true;
				}
			}
		}

		private void ImportMappingFamilyDialog_FormClosed(object? sender, FormClosedEventArgs e)
		{
			// The temporary elements are deleted whatever the dialog result, since they exist only
			// for the preview.
			if (this.syrarioInstance != null)
			{
				this.previewPanel.DeleteInstance(this.syrarioInstance.Id);
				this.syrarioInstance = null;
			}
			if (this.syrarioBoundingBox != null)
			{
				this.previewPanel.DeleteInstance(this.syrarioBoundingBox.Id);
				this.syrarioBoundingBox = null;
			}
			this.previewPanel.DeleteFamilyInstance();
		}

		private class TypeNameSorter : IComparer<string>
		{
			public int Compare(string? x, string? y)
			{
				// Type names are ordered by StringConvert.CompareDivideNumber rather than by plain
				// string comparison.
				return StringConvert.CompareDivideNumber(x, y);
			}
		}

		private enum EditMode
		{
			CreateNew,
			Editing,
			Viewer,
		}
	}
}
