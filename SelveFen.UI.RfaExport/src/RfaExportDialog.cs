/*
 * Collects family documents, either from family files or from families in other open projects, and
 * then loads each checked one into the temporary project with one instance per type. The caller
 * first runs the constructor, then InitializeElements, which finds a 3D view, creates a level and
 * builds the project menu. It then shows the dialog and calls GetExportFamilies, which returns
 * nothing unless the dialog closed with OK. Every family document opened here is recorded in
 * openedDocuments and handed back to the caller to close. partsDirection and the filter and debug
 * settings are static, so they carry over to later dialogs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using STR = SelveFen.UI.RfaExport.Properties.LanguageText;
using LTR = SelveFen.Forms.LanguageText;

namespace SelveFen.UI.RfaExport
{
	/// <summary>
	/// ファミリ出力ダイアログクラス
	/// </summary>
	public partial class RfaExportDialog : System.Windows.Forms.Form
	{
		/// <summary>部品の向き：ワークプレーンベースのファミリを置く面（セッション中保持）</summary>
		private static RfaPartsDirection partsDirection = RfaPartsDirection.Upper;

		/// <summary>
		/// Used to list the open documents and to open family files.
		/// </summary>
		private UIApplication uiApplication;
		/// <summary>
		/// Set once in the constructor; every family is loaded into it and every instance and
		/// reference plane is created in it.
		/// </summary>
		private Document temporaryDocument;
		/// <summary>
		/// The first View3D in the temporary project; reference planes for work-plane-based
		/// families are created in it.
		/// </summary>
		private View3D isometricView;
		/// <summary>
		/// Created by InitializeElements and used to host families that are not work-plane based;
		/// GetExportFamilies needs it, so InitializeElements must succeed first.
		/// </summary>
		private Level defaultLevel;
		/// <summary>
		/// Stays null unless OkButton_Click gets a file name from the save dialog.
		/// </summary>
		private string exportFileName;
		/// <summary>このダイアログが開いたファミリドキュメント（出力後、またはキャンセル時に閉じる）</summary>
		private List<Document> openedDocuments = new List<Document>();

		/// <summary>
		/// ファミリ出力ダイアログ コンストラクタ
		/// </summary>
		/// <param name="uiApplication">[in] UIApplicationクラスリファレンス</param>
		/// <param name="temporaryDocument">[in] ファミリを配置する一時プロジェクト</param>
		public RfaExportDialog(UIApplication uiApplication, Document temporaryDocument)
		{
			// Controls must exist before SetupDefaultFont can apply the font to them.
			this.InitializeComponent();
			LTR.SetupDefaultFont(this);

			this.uiApplication = uiApplication;
			this.temporaryDocument = temporaryDocument;
		}

		/// <summary>
		/// 一時プロジェクト（ファミリを配置して出力する）
		/// </summary>
		public Document TemporaryDocument
		{
			get { return this.temporaryDocument; }
		}

		/// <summary>
		/// 出力ファイル名（OKで閉じたときだけ設定される）
		/// </summary>
		public string ExportFileName
		{
			get { return this.exportFileName; }
		}

		/// <summary>
		/// 一時プロジェクトの3Dビューと既定レベルを用意し、画面を設定に合わせる
		/// </summary>
		/// <returns>用意できなければfalse</returns>
		public bool InitializeElements()
		{
			// The collector's order is not defined, so which 3D view is used depends on the
			// project; the loop only keeps the first one.
			foreach (View3D view in new FilteredElementCollector(this.temporaryDocument).OfClass(typeof(View3D)))
			{
				this.isometricView = view;
				break;
			}
			if (this.isometricView == null) return false;

			this.defaultLevel = RfaExportUtility.CreateDefaultLevel(this.temporaryDocument);
			if (this.defaultLevel == null) return false;

			// 開いているプロジェクトごとに、そのファミリを取り込むメニュー
			foreach (Document document in this.uiApplication.Application.Documents)
			{
				// Family documents and the temporary project itself are left out, so the menu only
				// lists other projects.
				if (document.IsFamilyDocument || document == this.temporaryDocument) continue;
				ToolStripMenuItem projectToolStripMenuItem = new ToolStripMenuItem(string.Format(STR.ResourceManager.GetString("RfaExport.ProjectMenu01"), document.Title));
				// ProjectToolStripMenuItem_Click reads the project back from Tag.
				projectToolStripMenuItem.Tag = document;
				projectToolStripMenuItem.Click += this.ProjectToolStripMenuItem_Click;
				this.projectContextMenuStrip.Items.Add(projectToolStripMenuItem);
			}

			// With no other project open the menu would be empty, so the button is disabled.
			this.projectButton.Enabled = this.projectContextMenuStrip.Items.Count > 0;
			// Shows the direction kept from an earlier dialog, because the field is static.
			this.directionButton.ButtonText = partsDirection.ToString();
			this.debugButton.Visible = SelveFen.Application.Debug;
			return true;
		}

		/// <summary>
		/// 出力するファミリを一時プロジェクトに読み込み、タイプごとにインスタンスを置く
		/// </summary>
		/// <param name="exportedOtherDocuments">[out] このダイアログが開いたドキュメント（呼び出し側が閉じる）</param>
		/// <returns>出力ファミリのリスト（OK以外では空）</returns>
		public List<RfaExportFamily> GetExportFamilies(List<Document> exportedOtherDocuments)
		{
			// Added before the OK check, so the caller receives the opened documents to close even
			// when the dialog was cancelled.
			exportedOtherDocuments.AddRange(this.openedDocuments);
			List<RfaExportFamily> exportFamilies = new List<RfaExportFamily>();
			if (this.DialogResult != DialogResult.OK) return exportFamilies;

			foreach (DataGridViewRow row in this.familiesDataGridView.Rows)
			{
				// Rows are always added with true in this column, so the cell holds a bool for the
				// cast.
				if (!(bool)row.Cells[this.exportColumn.Index].Value) continue;
				RfaExportFamily exportFamily = this.CreateExportFamily((Document)row.Tag);
				// Families that fail to load or commit are left out, so the list can be shorter
				// than the number of checked rows.
				if (exportFamily != null) exportFamilies.Add(exportFamily);
			}
			return exportFamilies;
		}

		/// <summary>
		/// ファミリを一時プロジェクトに読み込み、各タイプのインスタンスを置く
		/// </summary>
		private RfaExportFamily CreateExportFamily(Document familyDocument)
		{
			Family family = familyDocument.LoadFamily(this.temporaryDocument);
			if (family == null) return null;

			RfaExportFamily exportFamily = new RfaExportFamily(familyDocument);
			// One transaction per family, so a failure with one family does not undo the instances
			// already placed for other families.
			Transaction transaction = new Transaction(this.temporaryDocument);
			try
			{
				transaction.Start("CreateFamilyInstances");
				FailureHandlingOptions failOpt = transaction.GetFailureHandlingOptions();
				// Failures are handled by RfaExportFailuresPreprocessor, and pending failures are
				// cleared if the transaction rolls back.
				failOpt.SetClearAfterRollback(true);
				failOpt.SetFailuresPreprocessor(new RfaExportFailuresPreprocessor());
				transaction.SetFailureHandlingOptions(failOpt);

				// タイプ名の数字順（"50A" < "100A"）
				SortedDictionary<string, FamilySymbol> familySymbols = new SortedDictionary<string, FamilySymbol>(new FamilyTypeNameComparer());
				foreach (ElementId familySymbolId in family.GetFamilySymbolIds())
				{
					FamilySymbol familySymbol = this.temporaryDocument.GetElement(familySymbolId) as FamilySymbol;
					if (familySymbol != null) familySymbols[familySymbol.Name] = familySymbol;
				}
				foreach (FamilySymbol familySymbol in familySymbols.Values)
				{
					// An inactive symbol is activated before placement, because
					// CreateFamilyInstance expects an active type.
					if (!familySymbol.IsActive) familySymbol.Activate();
					ReferencePlane referencePlane;
					// The reference plane is not needed here; it stays in the temporary project
					// with the instance.
					FamilyInstance familyInstance = CreateFamilyInstance(familySymbol, this.defaultLevel, this.isometricView, out referencePlane);
					if (familyInstance != null) exportFamily.ExportTypes.Add(new RfaExportType(familySymbol.Name, familyInstance));
				}

				if (transaction.Commit() != TransactionStatus.Committed)
				{
					TaskDialog.Show(this.Text, string.Format(STR.ResourceManager.GetString("RfaExport.CommitErrorMessage01"), familyDocument.Title));
					return null;
				}
				// Cleared only after a successful commit, so the finally block rolls back only
				// when an exception left the transaction open.
				transaction = null;
			}
			finally
			{
				if (transaction != null) transaction.RollBack();
			}
			return exportFamily;
		}

		/// <summary>
		/// ファミリインスタンスを原点に置く。ワークプレーンベースのファミリは部品の向きの面（参照面）に置く
		/// </summary>
		/// <param name="familySymbol">[in] 配置するタイプ（アクティブであること）</param>
		/// <param name="level">[in] 配置するレベル</param>
		/// <param name="view">[in] 参照面を作るビュー</param>
		/// <param name="referencePlane">[out] 作った参照面（ワークプレーンベースでなければnull）</param>
		/// <returns>ファミリインスタンス</returns>
		public static FamilyInstance CreateFamilyInstance(FamilySymbol familySymbol, Level level, View3D view, out ReferencePlane referencePlane)
		{
			referencePlane = null;
			Document document = familySymbol.Document;
			if (familySymbol.Family.FamilyPlacementType != FamilyPlacementType.WorkPlaneBased)
			{
				// Families that are not work-plane based are placed at the origin on the level as
				// non-structural.
				return document.Create.NewFamilyInstance(XYZ.Zero, familySymbol, level, StructuralType.NonStructural);
			}

			// 参照面の法線 = 方向 × 切断ベクトル
			XYZ direction = XYZ.BasisX;
			XYZ cutVector;
			switch (partsDirection)
			{
			case RfaPartsDirection.Lower:
				cutVector = -XYZ.BasisY;
				break;
			case RfaPartsDirection.Front:
				cutVector = XYZ.BasisZ;
				break;
			case RfaPartsDirection.Back:
				cutVector = -XYZ.BasisZ;
				break;
			default:
				cutVector = XYZ.BasisY;
				break;
			}
			referencePlane = document.Create.NewReferencePlane(XYZ.Zero, direction, cutVector, view);
			// The instance is placed on the new plane's reference at the origin, with the same X
			// direction used to build the plane.
			return document.Create.NewFamilyInstance(referencePlane.GetReference(), XYZ.Zero, direction, familySymbol);
		}

		#region ファミリの追加
		/// <summary>
		/// ファミリドキュメントを一覧に加える。同じファミリがあれば加えない
		/// </summary>
		private void AddFamilyDocument(Document familyDocument)
		{
			foreach (DataGridViewRow row in this.familiesDataGridView.Rows)
			{
				// Duplicates are found by exact Title match only, so two different files with the
				// same title count as the same family.
				if (((Document)row.Tag).Title == familyDocument.Title)
				{
					TaskDialog.Show(this.Text, string.Format(STR.ResourceManager.GetString("RfaExport.ImportFamilySkipMessage01"), familyDocument.Title));
					return;
				}
			}

			List<string> typeNames = new List<string>();
			foreach (FamilyType familyType in familyDocument.FamilyManager.Types)
			{
				typeNames.Add(familyType.Name);
			}
			// Uses the same comparer as CreateExportFamily, so the types column lists types in the
			// order they will be placed.
			typeNames.Sort(new FamilyTypeNameComparer());
			// The values follow the column order: export checked, family name, category name and
			// comma-joined type names.
			int index = this.familiesDataGridView.Rows.Add(true, familyDocument.Title, familyDocument.OwnerFamily.FamilyCategory.Name, string.Join(", ", typeNames));
			// Tag links the row to its document; GetExportFamilies and the duplicate check both
			// read it.
			this.familiesDataGridView.Rows[index].Tag = familyDocument;
		}

		private void AddButton_ButtonClick(object sender, EventArgs e)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog()
			{
				Filter = STR.ResourceManager.GetString("RfaExport.LoadFamilyFilter01"),
				RestoreDirectory = true,
				Multiselect = true,
				Title = STR.ResourceManager.GetString("RfaExport.LoadFamilyTitle01")
			};
			if (openFileDialog.ShowDialog(this) != DialogResult.OK)
			{
				return;
			}

			foreach (string fileName in openFileDialog.FileNames)
			{
				Document familyDocument = null;
				try
				{
					// An exception from opening is ignored here and reported below as an import
					// error, the same as a null result.
					familyDocument = this.uiApplication.Application.OpenDocumentFile(fileName);
				}
				catch (Exception)
				{
				}
				// A file that opens as a project is reported and skipped, and it is not recorded
				// in openedDocuments.
				if (familyDocument == null || !familyDocument.IsFamilyDocument)
				{
					TaskDialog.Show(this.Text, string.Format(STR.ResourceManager.GetString("RfaExport.ImportFamilyErrorMessage01"), fileName));
					continue;
				}
				// Recorded before the duplicate check in AddFamilyDocument, so the document is
				// returned for closing even if its row is skipped.
				if (!this.openedDocuments.Contains(familyDocument)) this.openedDocuments.Add(familyDocument);
				this.AddFamilyDocument(familyDocument);
			}
		}

		/// <summary>
		/// プロジェクトのファミリから選ぶ。選択用に置いたビュー・レベル・インスタンスは元に戻す
		/// </summary>
		private void ProjectToolStripMenuItem_Click(object sender, EventArgs e)
		{
			Document projectDocument = (Document)((ToolStripMenuItem)sender).Tag;
			List<Family> families = null;
			// The group is always rolled back in finally, so anything the selection dialog creates
			// in the project is undone.
			TransactionGroup transactionGroup = new TransactionGroup(projectDocument, "ImportFromProject");
			try
			{
				transactionGroup.Start();
				families = this.ShowImportFromProjectDialog(projectDocument);
			}
			catch (Exception ex)
			{
				// After an error families stays null, so nothing is imported.
				TaskDialog.Show(this.Text, string.Format(STR.ResourceManager.GetString("RfaExport.GenericErrorMessage01"), ex.Message));
			}
			finally
			{
				transactionGroup.RollBack();
			}
			if (families == null) return;

			foreach (Family family in families)
			{
				try
				{
					// EditFamily opens the family as a separate family document; that document is
					// then tracked like a file that was opened.
					Document familyDocument = projectDocument.EditFamily(family);
					if (!this.openedDocuments.Contains(familyDocument)) this.openedDocuments.Add(familyDocument);
					this.AddFamilyDocument(familyDocument);
				}
				catch (Exception)
				{
					TaskDialog.Show(this.Text, string.Format(STR.ResourceManager.GetString("RfaExport.ImportFamilyErrorMessage01"), family.Name));
				}
			}
		}

		/// <summary>
		/// プロジェクトのファミリ選択ダイアログ（プレビューにWPFを使う）
		/// </summary>
		/// <returns>選ばれたファミリ（キャンセル時null）</returns>
		private List<Family> ShowImportFromProjectDialog(Document projectDocument)
		{
			using (RfaExportImportFromProjectDialog importDialog = new RfaExportImportFromProjectDialog(this.uiApplication, projectDocument))
			{
				bool cancelled;
				// The dialog is shown only if Initialize succeeds and does not report a cancel;
				// every other path returns null.
				if (importDialog.Initialize(out cancelled) && !cancelled && importDialog.ShowDialog(this) == DialogResult.OK)
				{
					return importDialog.GetImportFamilies();
				}
			}
			return null;
		}
		#endregion

		#region イベント処理
		private void ProjectButton_ButtonClick(object sender, EventArgs e)
		{
			// Opens the menu just below the button's left edge.
			this.projectContextMenuStrip.Show(this.projectButton, 0, this.projectButton.Height);
		}

		private void RemoveButton_ButtonClick(object sender, EventArgs e)
		{
			if (this.familiesDataGridView.SelectedCells.Count == 0)
			{
				return;
			}
			// The grid allows one full row at a time, so the first selected cell gives that row.
			// The document stays in openedDocuments, so the caller still closes it.
			this.familiesDataGridView.Rows.RemoveAt(this.familiesDataGridView.SelectedCells[0].RowIndex);
		}

		/// <summary>
		/// 部品の向きのドロップダウン（フォーカスを失うと閉じる）
		/// </summary>
		private void DirectionButton_ButtonClick(object sender, EventArgs e)
		{
			// A new drop-down is built on each click with the current direction; it closes itself
			// when a radio choice changes.
			RfaExportDirectionDropDown directionDropDown = new RfaExportDirectionDropDown();
			directionDropDown.PartsDirection = partsDirection;
			directionDropDown.RadioChanged += this.DirectionDropDown_RadioChanged;
			directionDropDown.CalcBounds(this.directionButton.RectangleToScreen(this.directionButton.ClientRectangle));
			directionDropDown.Show(this);
		}

		private void DirectionDropDown_RadioChanged(object sender, EventArgs e)
		{
			RfaExportDirectionDropDown directionDropDown = (RfaExportDirectionDropDown)sender;
			// Stored in the static field, so later dialogs start with this direction.
			partsDirection = directionDropDown.PartsDirection;
			this.directionButton.ButtonText = partsDirection.ToString();
			directionDropDown.Close();
		}

		private void SubComponentFilterButton_ButtonClick(object sender, EventArgs e)
		{
			// The dialog starts with the current patterns, and they are saved only when it closes
			// with OK.
			using (RfaExportSubComponentFilterDialog filterDialog = new RfaExportSubComponentFilterDialog(RfaExportSettings.ExcludeSubCategoryPatterns, RfaExportSettings.ExcludeSubFamilyPatterns))
			{
				if (filterDialog.ShowDialog(this) != DialogResult.OK)
				{
					return;
				}
				RfaExportSettings.SetFilterPatterns(filterDialog.GetSubCategoryPatterns(), filterDialog.GetSubFamilyPatterns());
			}
		}

		private void DebugButton_ButtonClick(object sender, EventArgs e)
		{
			using (RfaExportDebugSettingDialog debugSettingDialog = new RfaExportDebugSettingDialog())
			{
				// Changes are copied back only when the dialog closes with OK.
				debugSettingDialog.IsDebugAllPolymesh = RfaExportSettings.IsDebugAllPolymesh;
				if (debugSettingDialog.ShowDialog(this) == DialogResult.OK)
					RfaExportSettings.IsDebugAllPolymesh = debugSettingDialog.IsDebugAllPolymesh;
			}
		}

		/// <summary>
		/// 出力ファイル名を聞いてから閉じる。出力するファミリがなければ何もしない
		/// </summary>
		private void OkButton_Click(object sender, EventArgs e)
		{
			bool exportsAny = false;
			foreach (DataGridViewRow row in this.familiesDataGridView.Rows)
			{
				// Every row is scanned; one checked row is enough to go on.
				exportsAny |= (bool)row.Cells[this.exportColumn.Index].Value;
			}
			if (!exportsAny)
			{
				TaskDialog.Show(this.Text, STR.ResourceManager.GetString("RfaExport.LoadFamilyMessage01"));
				return;
			}

			SaveFileDialog saveFileDialog = new SaveFileDialog()
			{
				Filter = STR.ResourceManager.GetString("RfaExport.ExportFilter01"),
				RestoreDirectory = true,
				DefaultExt = ".SyrarioLinkFamilyFromRevit",
				FileName = string.Format(STR.ResourceManager.GetString("RfaExport.ExportFileName01"), DateTime.Today),
				Title = STR.ResourceManager.GetString("RfaExport.ExportTitle01")
			};
			if (saveFileDialog.ShowDialog(this) != DialogResult.OK)
			{
				return;
			}
			// Set before DialogResult so the caller can read it once the modal dialog closes.
			this.exportFileName = saveFileDialog.FileName;
			this.DialogResult = DialogResult.OK;
		}
		#endregion
	}
}
