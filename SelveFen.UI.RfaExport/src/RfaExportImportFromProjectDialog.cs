/*
 * Lets the user pick editable families from a project's part categories, preview each one in a
 * hosted 3D view, and get back the checked families. After construction, Initialize must run
 * before the dialog is shown. It creates an isometric view and a level in the project document,
 * places one trial instance per family in its own transaction, and fills a two-level tree of
 * category and family nodes. Each family node carries a Family/FamilyInstance tuple in Tag.
 * Selecting a node isolates that instance's components in the shared isometric view, which the
 * preview control displays, and GetImportFamilies reads the check states back after closing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Controls;
using System.Linq;
using System.Windows.Threading;
using System.Text;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using SelveFen.Geometries;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using SelveFen.Documents;
using SelveFen;
using SelveFen.Forms;
using SelveFen.UI.Export;
using SC = System.Convert;
using STR = SelveFen.UI.RfaExport.Properties.LanguageText;
using LTR = SelveFen.Forms.LanguageText;

namespace SelveFen.UI.RfaExport
{
	/// <summary>
	/// プロジェクト内ファミリインスタンスからのRFAファイル出力・取込ダイアログクラス
	/// </summary>
	public partial class RfaExportImportFromProjectDialog : System.Windows.Forms.Form
	{
		private UIApplication uiApplication;
		private Document projectDocument;
		/// <summary>
		/// Created only by Initialize and disposed in FormClosed, so it is null before Initialize
		/// and after closing.
		/// </summary>
		private PreviewControl previewControl;
		/// <summary>
		/// Isometric view created by Initialize; the preview control shows it, and
		/// UpdatePreviewFamilyInstance rewrites which elements it isolates.
		/// </summary>
		private View3D isometricView;
		/// <summary>
		/// Level on which every trial instance is placed.
		/// </summary>
		private Level defaultLevel;
		
		/// <summary>
		/// プロジェクト内ファミリインスタンスからのRFAファイル出力・取込ダイアログクラス コンストラクタ
		/// </summary>
		/// <param name="uiApplication">[in] UIApplicationクラスリファレンス</param>
		/// <param name="projectDocument">[in] Documentクラスリファレンス</param>
		public RfaExportImportFromProjectDialog(UIApplication uiApplication, Document projectDocument)
			: base()
		{
			this.InitializeComponent();
			LTR.SetupDefaultFont(this);

			this.uiApplication = uiApplication;
			this.projectDocument = projectDocument;
			
			// Gives the tree side 60% of the container width, e.g. a 500-pixel container puts the
			// splitter at 300.
			this.splitContainer.SplitterDistance = (int)(this.splitContainer.Width * 0.6);
		}

		/// <summary>
		/// ダイアログ初期化
		/// </summary>
		/// <param name="cancelled">[out] 初期化中止時にtrueが返る</param>
		public bool Initialize(out bool cancelled)
		{
			// Stays false unless the progress dialog reports a cancel.
			cancelled = false;
			this.isometricView = RfaExportUtility.CreateIsometricView(this.projectDocument);
			// Returns false without setting cancelled when the view or level cannot be made;
			// previewControl then stays null.
			if (this.isometricView == null) return false;

			this.defaultLevel = RfaExportUtility.CreateDefaultLevel(this.projectDocument);
			if (this.defaultLevel == null) return false;

			this.previewControl = new PreviewControl(this.projectDocument, this.isometricView.Id);
			this.elementHost.Child = this.previewControl;

			List<Family> families = new List<Family>();
			FilteredElementCollector collector = new FilteredElementCollector(this.projectDocument);
			foreach (Family family in collector.OfClass(typeof(Family)))
			{
				if (! family.IsEditable) continue;
				if (family.FamilyCategoryId == null || family.FamilyCategoryId == ElementId.InvalidElementId) continue;
				// The category id's integer is cast to BuiltInCategory; the checks below keep only
				// the part categories they accept.
				BuiltInCategory builtInCategory = (BuiltInCategory)family.FamilyCategoryId.ToIntValue();
				if (! (ExportElement.IsMEPPartsInstanceCategory(builtInCategory) || ExportElement.IsGeneralPartsInstanceCategory(builtInCategory)))
					continue;
				// These six categories are skipped even though they pass the MEP or general
				// parts check above.
				if (builtInCategory == BuiltInCategory.OST_CableTrayFitting ||
					builtInCategory == BuiltInCategory.OST_ConduitFitting ||
					builtInCategory == BuiltInCategory.OST_DuctFitting ||
					builtInCategory == BuiltInCategory.OST_PipeFitting ||
					builtInCategory == BuiltInCategory.OST_PipeAccessory ||
					builtInCategory == BuiltInCategory.OST_DuctAccessory)
				{
					continue;
				}
				families.Add(family);
			}

			string message = STR.ResourceManager.GetString("RfaExport.ExportMessage01");
			string title = STR.ResourceManager.GetString("RfaExport.LoadFamilyMessage02");
			string dialogTitle = STR.ResourceManager.GetString("RfaExport.LoadFamilyTitle01");
			List<ProgressDialog.SectionInfo> sectionInfoList = new List<ProgressDialog.SectionInfo>()
			{
				new ProgressDialog.SectionInfo(title, message, 1000, ProgressDialog.SectionInfo.CancelModes.Double),
			};
			ProgressHandle progressHandle = ProgressDialog.Start(dialogTitle, title, sectionInfoList, false);
			// The section is sized by family count, while PerformStep below is called once for
			// each family type tried.
			ProgressDialog.SetSection(progressHandle, 0, families.Count);

			// Gives each category a single root node, created when its first family appears; the
			// key is the enum name and the text is the category's display name.
			Dictionary<BuiltInCategory, TreeNode> builtInCategoryTreeNodes = new Dictionary<BuiltInCategory, TreeNode>();
			foreach (Family family in families)
			{
				BuiltInCategory builtInCategory = (BuiltInCategory)family.FamilyCategoryId.ToIntValue();
				TreeNode categoryTreeNode;
				if (! builtInCategoryTreeNodes.TryGetValue(builtInCategory, out categoryTreeNode))
				{
					categoryTreeNode = this.familiesTreeView.Nodes.Add(builtInCategory.ToString(), family.FamilyCategory.Name);
					builtInCategoryTreeNodes[builtInCategory] = categoryTreeNode;
					this.familiesTreeView.SetCheckBox(categoryTreeNode, true);
				}

				try
				{
					Tuple<Family, FamilyInstance> familyFamilyInstance = null;
					// Types are tried in order, and only the first one that yields an instance is
					// kept.
					foreach (ElementId familySymbolId in family.GetFamilySymbolIds())
					{
						// A true result means the user cancelled: cancelled is set and this
						// family's type loop ends, but the loop over families goes on.
						if (ProgressDialog.PerformStep(progressHandle))
						{
							cancelled = true;
							break;
						}

						FamilySymbol familySymbol = this.projectDocument.GetElement(familySymbolId) as FamilySymbol;
						if (familySymbol == null) continue;

						// Each attempt gets its own transaction, so a failed placement is rolled
						// back alone.
						Transaction transaction = new Transaction(this.projectDocument);
						try
						{
							transaction.Start("CreateFamilyInstance");

							FailureHandlingOptions failOpt = transaction.GetFailureHandlingOptions();
							failOpt.SetClearAfterRollback(true);
							failOpt.SetFailuresPreprocessor(new RfaExportFailuresPreprocessor());
							transaction.SetFailureHandlingOptions(failOpt);
								
							// A type must be active before an instance of it can be placed.
							if (! familySymbol.IsActive)
							{
								familySymbol.Activate();
							}
							ReferencePlane referencePlane;
							FamilyInstance familyInstance = RfaExportDialog.CreateFamilyInstance(familySymbol, this.defaultLevel, this.isometricView, out referencePlane);
							if (familyInstance != null)
							{
								familyFamilyInstance = new Tuple<Family, FamilyInstance>(family, familyInstance);
							
								// A failed commit throws so that finally rolls back. Nulling the
								// transaction after success keeps finally from rolling back the
								// commit, and when no instance is returned nothing commits and
								// finally rolls back.
								if (transaction.Commit() != TransactionStatus.Committed) throw new Exception("Transaction error");
								transaction = null;
							}
						}
						catch (Exception ex)
						{
						}
						finally
						{
							// Exceptions from any step are dropped, so the attempt just counts as
							// failed and the next type is tried.
							if (transaction != null) transaction.RollBack();
						}
						if (familyFamilyInstance != null)
						{
							break;
						}
					}

					// A family whose types all failed gets no node, so a category node can be left
					// without children.
					if (familyFamilyInstance != null)
					{
						TreeNode familyTreeNode = categoryTreeNode.Nodes.Add(family.Name);
						// GetImportFamilies and GetFamilyNode read this tuple back from Tag.
						familyTreeNode.Tag = familyFamilyInstance;
						this.familiesTreeView.SetCheckBox(familyTreeNode, true);
					}
				}
				catch (Exception ex)
				{
				}
			}
			ProgressDialog.End(progressHandle);
			// Returns true even when cancelled was set, so callers must check both.
			return true;
		}

		/// <summary>
		/// 取込ファミリ定義リスト取得
		/// </summary>
		/// <returns>チェックされたファミリ定義リスト</returns>
		public List<Family> GetImportFamilies()
		{
			List<Family> resultFamilies = new List<Family>();
			foreach (TreeNode categoryTreeNode in this.familiesTreeView.Nodes)
			{
				ThreeStateCheckTreeView.CheckBoxState categoryCheck = this.familiesTreeView.GetCheckBoxState(categoryTreeNode);
				// Only fully unchecked nodes are skipped, so a partly checked category still has
				// its checked families read.
				if (categoryCheck == ThreeStateCheckTreeView.CheckBoxState.Unchecked) continue;
				foreach (TreeNode familyTreeNode in categoryTreeNode.Nodes)
				{
					ThreeStateCheckTreeView.CheckBoxState familyCheck = this.familiesTreeView.GetCheckBoxState(familyTreeNode);
					if (familyCheck == ThreeStateCheckTreeView.CheckBoxState.Unchecked) continue;
					// Relies on every family node carrying the tuple set in Initialize.
					Tuple<Family, FamilyInstance> familyFamilyInstance = familyTreeNode.Tag as Tuple<Family, FamilyInstance>;
					resultFamilies.Add(familyFamilyInstance.Item1);
				}
			}
			return resultFamilies;
		}

		#region 更新処理
		/// <summary>
		/// A node whose Tag is the tuple is returned itself. Any other node yields its first child,
		/// whose Tag is not checked, or null when it has no children, so selecting a category
		/// previews its first family.
		/// </summary>
		private TreeNode GetFamilyNode(TreeNode node)
		{
			TreeNode result = node;
			if (result == null) return null;
			if (typeof(Tuple<Family, FamilyInstance>).IsInstanceOfType(result.Tag)) return result;
			foreach (TreeNode treeNode in result.Nodes)
			{
				return treeNode;
			}
			return null;
		}

		private TreeNode GetSelectedFamilyNode()
		{
			return this.GetFamilyNode(this.familiesTreeView.SelectedNode);
		}

		/// <summary>
		/// A null node, or one with no family node, isolates an empty set; a family node with a
		/// null instance leaves the view unchanged.
		/// </summary>
		private void UpdatePreview(TreeNode treeNode)
		{
			if (treeNode == null)
			{
				this.UpdatePreviewFamilyInstance(null);
			}
			else
			{
				TreeNode familyNode = this.GetFamilyNode(treeNode);
				if (familyNode == null)
				{
					this.UpdatePreviewFamilyInstance(null);
				}
				else
				{
					Tuple<Family, FamilyInstance> familyFamilyInstance = familyNode.Tag as Tuple<Family, FamilyInstance>;
					if (familyFamilyInstance.Item2 == null)	return;
					this.UpdatePreviewFamilyInstance(familyFamilyInstance.Item2);
				}
			}
		}

		/// <summary>
		/// Unhides the instance's components, isolates them temporarily, then makes that isolation
		/// permanent inside a committed transaction, so the preview control's view keeps it. A null
		/// instance gives an empty list.
		/// </summary>
		private void UpdatePreviewFamilyInstance(FamilyInstance familyInstance)
		{
			Transaction transaction = new Transaction(this.projectDocument);
			try
			{
				transaction.Start("SetView");
				FailureHandlingOptions failOpt = transaction.GetFailureHandlingOptions();
				failOpt.SetClearAfterRollback(true);
				failOpt.SetFailuresPreprocessor(new RfaExportFailuresPreprocessor());
				transaction.SetFailureHandlingOptions(failOpt);

				List<ElementId> unhideElementIds = new List<ElementId>();
				if (familyInstance != null)
				{
					Dictionary<string, Element> components = ExportElement.GetComponents(familyInstance);
					foreach (string componentName in components.Keys)
					{
						unhideElementIds.Add(components[componentName].Id);
					}
				}
				this.isometricView.UnhideElements(unhideElementIds);
				this.isometricView.IsolateElementsTemporary(unhideElementIds);
				this.isometricView.ConvertTemporaryHideIsolateToPermanent();

				if (transaction.Commit() != TransactionStatus.Committed) throw new Exception("Transaction error");
				transaction = null;
			}
			catch (Exception ex)
			{
			}
			finally
			{
				if (transaction != null) transaction.RollBack();
			}

			// Runs even when the transaction failed, so the preview still refits; errors here are
			// ignored.
			try
			{
				this.previewControl.UIView.ZoomToFit();
				this.elementHost.Refresh();
			}
			catch (Exception ex)
			{
			}
		}

		/// <summary>
		/// Every selection change redraws the preview for that node.
		/// </summary>
		private void FamiliesTreeView_AfterSelect(object sender, TreeViewEventArgs e)
		{
			this.UpdatePreview(e.Node);
		}
		#endregion
		
		#region イベント処理
		/// <summary>
		/// Draws the node text itself, using highlight colours for the selected node and window
		/// colours for the rest.
		/// </summary>
		private void FamiliesTreeView_DrawNode(object sender, DrawTreeNodeEventArgs e)
		{
			bool isNodeSelected = e.Node.IsSelected;
			System.Drawing.Color foreColor = isNodeSelected ? SystemColors.HighlightText : SystemColors.WindowText;
			System.Drawing.Color backColor = isNodeSelected ? SystemColors.Highlight : SystemColors.Window;
			Font font = e.Node.NodeFont;
			// Nodes without their own font fall back to the tree's font.
			if (font == null)
			{
				font = this.familiesTreeView.Font;
			}
			SelveFen.Forms.ControlPaint.DrawTextItem(e.Graphics, e.Node.Text, font, e.Bounds, foreColor, backColor);
		}

		private void RfaExportImportFromProjectDialog_FormClosed(object sender, FormClosedEventArgs e)
		{
			// Detaching first leaves the host without a reference to the control being disposed.
			this.elementHost.Child = null;
			this.previewControl.Dispose();
			this.previewControl = null;
		}

		private void RfaExportImportFromProjectDialog_FormClosing(object sender, FormClosingEventArgs e)
		{
		}

		/// <summary>
		/// Expands only the first category and selects its first family, which raises AfterSelect
		/// and shows the first preview; both loops stop after one item.
		/// </summary>
		private void RfaExportImportFromProjectDialog_Load(object sender, EventArgs e)
		{
			foreach (TreeNode rootNode in this.familiesTreeView.Nodes)
			{
				rootNode.Expand();
				foreach (TreeNode childNode in rootNode.Nodes)
				{
					this.familiesTreeView.SelectedNode = childNode;
					break;
				}
				break;
			}
		}
		#endregion
	}
	#region  FamilyTypeNameComparer
	/// <summary>
	/// Orders type names by delegating to CompareDivideNumber.
	/// </summary>
	public class FamilyTypeNameComparer : IComparer<string>
	{
		public int Compare(string x, string y)
		{
			return DotCAD.Math.StringConvert.CompareDivideNumber(x, y);
		}
	}
	#endregion
	#region RfaExportType
	/// <summary>
	/// Read-only pair of a type name and the instance placed for it.
	/// </summary>
	public class RfaExportType
	{
		private string typeName;
		private FamilyInstance familyInstance;

		public RfaExportType(string typeName, FamilyInstance familyInstance)
		{
			this.typeName = typeName;
			this.familyInstance = familyInstance;
		}

		public string TypeName
		{
			get
			{
				return this.typeName;
			}
		}

		public FamilyInstance FamilyInstance
		{
			get
			{
				return this.familyInstance;
			}
		}
	}
	#endregion
	#region RfaExportFamily
	/// <summary>
	/// Holds a family document with the export types gathered for it; the list starts empty and the
	/// getter returns that same list, so callers fill it in place.
	/// </summary>
	public class RfaExportFamily
	{
		private Document familyDocument;
		private List<RfaExportType> exportTypes;

		public RfaExportFamily(Document familyDocument)
		{
			this.familyDocument = familyDocument;
			this.exportTypes = new List<RfaExportType>();
		}

		public Document FamilyDocument
		{
			get
			{
				return this.familyDocument;
			}
		}

		public List<RfaExportType> ExportTypes
		{
			get
			{
				return this.exportTypes;
			}
		}
	}
	#endregion
}
