/*
 * Builds an in-memory RfaFamily description of a loaded family, with one RfaFamilyType per
 * requested type, and holds helpers that prepare the views its geometry is read through. The
 * public entry opens a transaction group on the family document and opens editable nested families
 * recursively. Then, for each export type, it switches the current type and collects fine 3D
 * geometry through an isometric view, coarse curves and regions through a plan view, annotation
 * symbols, connectors and parameters, and a DWG of the plan view when text exists. CreatePlanView
 * and CreateIsometricView can make those views. SetHiddenSubCategoriesToView decides what the
 * geometry walkers skip, since they drop objects whose category is hidden in the given view.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using SelveFen.Geometries;
using SelveFen.Documents;
using DotCAD.Math;
using SelveFen.UI.Export;
using Line = Autodesk.Revit.DB.Line;
using Arc = Autodesk.Revit.DB.Arc;
using Ellipse = Autodesk.Revit.DB.Ellipse;

namespace SelveFen.UI.RfaExport
{
	public class RfaExportUtility
	{
		/// <summary>
		/// Returns null when the transaction group cannot start or anything throws. Otherwise it
		/// returns the filled family even when the user cancelled partway, so callers must check
		/// canceled to tell a complete result from a partial one. Nested documents whose titles are
		/// in openedFamilyDocumentTitles are left open afterwards.
		/// </summary>
		public static RfaFamily CreateSyrarioLinkRfaFamily(
			string temporaryFolder,
			Forms.ProgressHandle? progressHandle,
			RfaExportFamily exportFamily, 
			View3D isometricViewForExport, ViewPlan planViewForSymbolicCurve,
			HashSet<string> openedFamilyDocumentTitles,
			ref bool canceled)
		{
			Family family = exportFamily.FamilyDocument.OwnerFamily;
			RfaFamily rfaFamily = new RfaFamily();
			rfaFamily.FamilyUniqueId = family.UniqueId;
			// A fresh revision GUID is made on every call, so exporting the same family twice
			// gives two revisions while FamilyUniqueId stays the same.
			rfaFamily.RevisionGuid = System.Guid.NewGuid();
			rfaFamily.Name = exportFamily.FamilyDocument.Title;
			rfaFamily.FamilyCategoryId = family.FamilyCategoryId.ToIntValue();
			
			// The group wraps the per-type CurrentType switches so that all of them can be
			// discarded in finally.
			TransactionGroup transactionGroup = null;
			try
			{
				transactionGroup = new TransactionGroup(exportFamily.FamilyDocument, "レブロファミリ");
				if (transactionGroup.Start() != TransactionStatus.Started) return null;

				if (!CreateSyrarioLinkRfaFamily_ExportFamily(
					rfaFamily, 
					temporaryFolder,
					progressHandle, 
					exportFamily, 
					isometricViewForExport, planViewForSymbolicCurve, 
					openedFamilyDocumentTitles, 
					ref canceled)) return null;

			}
			catch (System.Exception)
			{
				return null;
			}
			finally
			{
				// Rolled back on success as well as failure, so the type switches committed inside
				// the group do not persist in the family document.
				transactionGroup?.RollBack();
			}
			return rfaFamily;
		}

		/// <summary>
		/// Orders family types by where their names sit in typeFilterList: listed names come first
		/// in list order, and unlisted names come after every listed one. Both arguments must be
		/// non-null.
		/// </summary>
		class FamilyTypeComparer : IComparer<FamilyType>
		{
			private List<string> typeFilterList;

			public FamilyTypeComparer(List<string> typeFilterList)
			{
				this.typeFilterList = typeFilterList;
			}

			public int Compare(FamilyType? x, FamilyType? y)
			{
				int index1 = typeFilterList.IndexOf(x!.Name);
				int index2 = typeFilterList.IndexOf(y!.Name);
				// Also covers two unlisted names (-1 and -1), which compare equal and so have no
				// set order between them.
				if (index1 == index2) return 0;
				if (index1 < 0) return 1;
				if (index2 < 0) return -1;
				// Both names are listed here, so the result is the difference of their positions.
				// With the list ["A","B"], Compare(B, A) gives 1 - 0 = 1, so A sorts first.
				return index1 - index2;
			}
		}

		/// <summary>
		/// Opens every editable nested family depth-first and records it under its family name. It
		/// also sets containsAnnotationText when this document or any nested one has a TextElement.
		/// </summary>
		private static void LoadNestedFamilyDocuments(
			Forms.ProgressHandle? progressHandle,
			Document familyDocument,
			Dictionary<string, Document> nestedFamilyDocuments,
			ref bool containsAnnotationText)
		{
			// ネストしたファミリコンポーネント
			FilteredElementCollector collector = new FilteredElementCollector(familyDocument);
			collector = collector.OfClass(typeof(FamilyInstance));
			foreach (FamilyInstance familyInstance in collector)
			{
				// Instances without a symbol or family, or whose family cannot be edited, are not
				// opened.
				if (familyInstance.Symbol is null || 
					familyInstance.Symbol.Family is null || !familyInstance.Symbol.Family.IsEditable)
				{
					continue;
				}
				// The key is the family name, so a family nested in several places or at several
				// depths is opened once, and repeated families end the recursion.
				if (nestedFamilyDocuments.ContainsKey(familyInstance.Symbol!.FamilyName))
				{
					continue;
				}
				Document? nestedFamilyDocument = null;
				try
				{
					// A failure for one instance is swallowed, so a family that fails to open is
					// left out while the remaining instances are still processed.
					nestedFamilyDocument = familyDocument.EditFamily(familyInstance.Symbol.Family);
					if (nestedFamilyDocument is not null)
					{
						nestedFamilyDocuments[familyInstance.Symbol!.FamilyName] = nestedFamilyDocument;
					}

					// 再帰的にネストしたファミリドキュメントをオープンする
					LoadNestedFamilyDocuments(
						progressHandle,
						nestedFamilyDocument!, 
						nestedFamilyDocuments, ref containsAnnotationText);
				}
				catch (System.Exception)
				{
				}
				finally
				{
				}
			}

			// 文字があるか
			if (!containsAnnotationText)
			{
				// This runs after the recursion, so nested documents have already been checked and
				// the flag may already be true here.
				FilteredElementCollector collectorText = new FilteredElementCollector(familyDocument);
				collectorText = collectorText.OfClass(typeof(TextElement));
				foreach (Element elem in collectorText)
				{
					// A single TextElement in any opened document is enough to switch on the DWG
					// symbol export for every type of the family.
					containsAnnotationText = true;
				}
			}
		}

		/// <summary>
		/// Starts an empty map, fills it depth-first from the family document and returns the open
		/// nested documents keyed by family name. The caller owns them and closes them when done.
		/// </summary>
		private static Dictionary<string, Document> LoadNestedFamilyDocuments(
		Forms.ProgressHandle? progressHandle,
			Document familyDocument,
			ref bool containsAnnotationText)
		{
			var nestedFamilyDocuments = new Dictionary<string, Document>();
			LoadNestedFamilyDocuments(
				progressHandle,
				familyDocument, nestedFamilyDocuments, ref containsAnnotationText);
			return nestedFamilyDocuments;
		}

		/// <summary>
		/// Loads nested families, then exports each requested type in order, and finally closes the
		/// nested documents. It returns true whenever it finishes without throwing, and reports
		/// cancellation only through canceled.
		/// </summary>
		private static bool CreateSyrarioLinkRfaFamily_ExportFamily(
			RfaFamily rfaFamily,
			string temporaryFolder,
			Forms.ProgressHandle? progressHandle,
			RfaExportFamily exportFamily,
			View3D isometricViewForExport, ViewPlan planViewForSymbolicCurve,
			HashSet<string> openedFamilyDocumentTitles,
			ref bool canceled)
		{
			// テキストを含むか
			bool containsAnnotationText = false;
			// ネストしたファミリドキュメント
			var nestedFamilyDocuments = LoadNestedFamilyDocuments(
				progressHandle,
				exportFamily.FamilyDocument, 
				ref containsAnnotationText);

			canceled = false;
			foreach (RfaExportType exportType in exportFamily.ExportTypes)
			{
				FamilyType? familyType = null;
				// The type is found by name. If no type matches, the switch is skipped but an
				// entry for the type is still exported.
				foreach (FamilyType ft in exportFamily.FamilyDocument.FamilyManager.Types)
				{
					if (exportType.TypeName == ft.Name)
					{
						familyType = ft;
						break;
					}
				}

				if (familyType is not null)
				{
					// 変更した世代情報を失わないために、１回レコードを更新して選択タイプに戻す
					Autodesk.Revit.DB.Transaction? transaction = new Transaction(exportFamily.FamilyDocument);
					try
					{
						transaction.Start("ChangeType");
						var options = transaction.GetFailureHandlingOptions();
						options.SetClearAfterRollback(true);
						options.SetFailuresPreprocessor(new RfaExportFailuresPreprocessor());
						transaction.SetFailureHandlingOptions(options);
						exportFamily.FamilyDocument.FamilyManager.CurrentType = familyType;

						// After a successful commit the transaction is nulled so that finally does
						// not roll back a committed change. If this throws, finally rolls back
						// this step alone and the type is exported anyway.
						if (transaction.Commit() != TransactionStatus.Committed) throw new System.Exception("Transaction error");
						transaction = null;

					}
					catch (System.Exception)
					{
					}
					finally
					{
						transaction?.RollBack();
					}
				}

				// All types of a family share one DWG folder named after FamilyUniqueId, and their
				// files are told apart by type index.
				RfaFamilyType rfaFamilyType = rfaFamily.AddFamilyType(exportType.TypeName);

				// Dwg-Symbol
				string saveDwgFolder = Path.Combine(temporaryFolder, "DwgSymbol-" + rfaFamily.FamilyUniqueId);

				CreateSyrarioLinkRfaFamily_ExportType(
					rfaFamilyType,
					saveDwgFolder,
					progressHandle, 
					exportFamily, exportType, 
					isometricViewForExport, planViewForSymbolicCurve, 
					nestedFamilyDocuments,
					containsAnnotationText);

				// Progress moves one step per exported type. A true return from PerformStep means
				// cancel was asked for, and the remaining types are skipped.
				if (progressHandle is not null)
				{
					if (Forms.ProgressDialog.PerformStep(progressHandle))
					{
						canceled = true;
						break;
					}
				}
			}

			// This also runs after a cancel. Nested documents opened for this export are closed
			// without saving, and documents whose titles were already open before the export stay
			// open.
			foreach (Document familyDocument in nestedFamilyDocuments.Values)
			{
				if (!openedFamilyDocumentTitles.Contains(familyDocument.Title))
				{
					familyDocument.Close(false);
				}
			}
			return true;
		}

		/// <summary>
		/// Adds every non-excluded component of the export instance, then type and instance
		/// parameters, and, when text exists, a DWG export of the isolated components from the plan
		/// view.
		/// </summary>
		private static void CreateSyrarioLinkRfaFamily_ExportType(
			RfaFamilyType rfaFamilyType,
			string saveDwgFolder,
			Forms.ProgressHandle? progressHandle,
			RfaExportFamily exportFamily, RfaExportType exportType,
			View3D isometricViewForExport, ViewPlan planViewForSymbolicCurve,
			Dictionary<string, Document> nestedFamilyDocuments,
			bool containsAnnotationText)
		{
			Forms.ProgressDialog.SetChildMessage(
				progressHandle,
				exportFamily.FamilyDocument.Title + " - " + rfaFamilyType.Name);
			Forms.ProgressDialog.VisibleChildProgress(progressHandle, true, false);

			// Each component found for the export instance adds its geometry and connectors to
			// this same family type.
			var components = ExportElement.GetComponents(exportType.FamilyInstance);
			foreach (string key in components.Keys)
			{
				bool exclude = false;
				foreach (string pattern in RfaExportSettings.ExcludeSubFamilyPatterns.Keys)
				{
					// An empty or null key never matches, so unnamed components are always
					// exported. A match against any exclusion pattern skips that component.
					if (!string.IsNullOrEmpty(key) && StringWildCard.IsMatch(key, pattern))
					{
						exclude = true;
						break;
					}
				}
				if (exclude) continue;

				CreateSyrarioLinkRfaFamily_ExportType(
					rfaFamilyType,
					exportFamily, components[key], 
					isometricViewForExport, planViewForSymbolicCurve, nestedFamilyDocuments, containsAnnotationText);
			}

			// パラメータ
			Element elemType = planViewForSymbolicCurve.Document.GetElement(exportType.FamilyInstance.GetTypeId());
			// Type parameters are added before instance parameters. The type element is read from
			// the plan view's document through the instance's type id.
			rfaFamilyType.Parameters.Add(
				ExportElement.GetRevitParameters(elemType));
			rfaFamilyType.Parameters.Add(
				ExportElement.GetRevitParameters(exportType.FamilyInstance));

			// DWG-Symbol
			if (containsAnnotationText)
			{
				// 注釈のdwg
				try
				{
					// A failure to create the folder is ignored, and the export below then fails
					// inside its own try.
					System.IO.Directory.CreateDirectory(saveDwgFolder);
				}
				catch (System.Exception)
				{
				}
				// テキストは暫定仕方ないので毎回エクスポート
				Transaction? documentTransaction = new Transaction(planViewForSymbolicCurve.Document);
				try
				{
					// The transaction only makes room for the temporary isolation. It is rolled
					// back in finally, so the view keeps no isolation afterwards.
					documentTransaction.Start("DwgExport");
					var options = documentTransaction.GetFailureHandlingOptions();
					options.SetClearAfterRollback(true);
					options.SetFailuresPreprocessor(new RfaExportFailuresPreprocessor());
					documentTransaction.SetFailureHandlingOptions(options);

					List<ElementId> viewIdList = new List<ElementId>();
					viewIdList.Add(planViewForSymbolicCurve.Id);

					List<ElementId> isolateIdList = new List<ElementId>();
					// Isolation takes every component id, including components excluded from
					// geometry above.
					foreach (string key in components.Keys)
					{
						isolateIdList.Add(components[key].Id);
					}

					planViewForSymbolicCurve.IsolateElementsTemporary(isolateIdList);

					DWGExportOptions dwgOptions = new DWGExportOptions();
					dwgOptions.FileVersion = ACADVersion.R2010;
					// The file name is "Type" plus the type index padded to four digits; for
					// example, TypeIndex 7 gives "Type0007".
					planViewForSymbolicCurve.Document.Export(saveDwgFolder, "Type" + rfaFamilyType.TypeIndex.ToString("0000"), viewIdList, dwgOptions);
				}
				catch (System.Exception)
				{
				}
				finally
				{
					documentTransaction?.RollBack();
				}

				// pcpファイルができるので削除する
				var filePaths = System.IO.Directory.EnumerateFiles(saveDwgFolder, "*.pcp");
				foreach (string path in filePaths)
				{
					try
					{
						System.IO.File.Delete(path);
					}
					catch (System.Exception)
					{
					}
				}
			}

			Forms.ProgressDialog.VisibleChildProgress(progressHandle, false, false);
		}

		/// <summary>
		/// Fine and coarse sets come from the same component through different views, and each set
		/// is tagged to show only at its own detail level.
		/// </summary>
		private static void CreateSyrarioLinkRfaFamily_ExportType(
			RfaFamilyType rfaFamilyType,
			RfaExportFamily exportFamily,
			Element component,
			View3D isometricViewForExport, ViewPlan planViewForSymbolicCurve,
			Dictionary<string, Document> nestedFamilyDocuments,
			bool containsAnnotationText)
		{
			// Fine solid, mesh
			CreateSyrarioLinkRfaFamily_ExportType_AddFineGeometries(
				rfaFamilyType, 
				component, isometricViewForExport);

			// Coarse
			CreateSyrarioLinkRfaFamily_ExportType_AddCoarseGeometries(
				rfaFamilyType, 
				component, planViewForSymbolicCurve);

			// AnnotationGeometries
			CreateSyrarioLinkRfaFamily_ExportType_AddAnnotationGeometries(
				rfaFamilyType, 
				exportFamily.FamilyDocument);

			// This runs once per component, so a type with several components gets the family's
			// annotation geometries added once per component.
			foreach (Document familyDocument in nestedFamilyDocuments.Values)
			{
				CreateSyrarioLinkRfaFamily_ExportType_AddAnnotationGeometries(
					rfaFamilyType, familyDocument);
			}

			// コネクタ
			rfaFamilyType.Connectors.Add(
				ExportElement.GetRevitConnectors(component));

		}
		
		/// <summary>
		/// Reads the component through the isometric view. Each solid becomes an extrusion when
		/// possible and a polygon mesh otherwise, each mesh becomes a polygon mesh, and flat curves
		/// and regions are added as well, all shown in fine only.
		/// </summary>
		private static void CreateSyrarioLinkRfaFamily_ExportType_AddFineGeometries(
			RfaFamilyType rfaFamilyType,
			Element component,
			View3D isometricViewForExport)
		{
			Options geometryOptionsForFine = component.Document.Application.Create.NewGeometryOptions();
			// Because View is set, the geometry follows that view's detail level and visibility,
			// and the walkers also drop categories hidden in it.
			geometryOptionsForFine.View = isometricViewForExport;
			GeometryElement geometryElement = component.get_Geometry(geometryOptionsForFine);
			if (geometryElement == null) return;

			RevitGeometryVisibility geometryVisibility = new RevitGeometryVisibility()
			{
				IsShownInFine = true,
				IsShownInCoarse = false
			};

			List<Solid> solidList = new List<Solid>();
			List<Mesh> meshList = new List<Mesh>();
			GetElementSolidAndMeshList(
				component,
				geometryElement, isometricViewForExport,
				solidList, meshList);
			foreach (Solid solid in solidList)
			{
				RevitExtrusion? geomExtrusion = null;
				// With IsDebugAllPolymesh set, every solid becomes a mesh. Otherwise the extrusion
				// builder is tried first, and a null result falls back to a mesh.
				if (!RfaExportSettings.IsDebugAllPolymesh)
				{
					geomExtrusion = ExportGeometryExtrusion.Create(
						component.Document, solid);
				}

				if (geomExtrusion is not null)
				{
					geomExtrusion.SetVisibility(geometryVisibility);
					rfaFamilyType.Geometries.Add(geomExtrusion);
				}
				else
				{
					var geomPolygonMesh = ExportGeometryPolygonMesh.Create(
						component.Document, solid);
					geomPolygonMesh.SetVisibility(geometryVisibility);
					rfaFamilyType.Geometries.Add(geomPolygonMesh);
				}
			}
			foreach (Mesh mesh in meshList)
			{
				RevitPolygonMesh polygonMesh = ExportGeometryPolygonMesh.Create(
					component.Document, mesh);
				polygonMesh.SetVisibility(geometryVisibility);
				rfaFamilyType.Geometries.Add(polygonMesh);
			}

			// Curves and zero-volume regions seen in the 3D view are kept too and tagged as fine
			// only.
			foreach (RevitGeometry geom in GetPlaneGeometries(
				component, isometricViewForExport, geometryElement))
			{
				geom.SetVisibility(geometryVisibility);
				rfaFamilyType.Geometries.Add(geom);
			}
		}

		/// <summary>
		/// Only flat geometry is taken from the plan view: curves and the faces of zero-volume
		/// solids. Solids with volume are not exported for coarse.
		/// </summary>
		private static void CreateSyrarioLinkRfaFamily_ExportType_AddCoarseGeometries(
			RfaFamilyType rfaFamilyType,
			Element component,
			ViewPlan viewPlanForSymbolicCurve)
		{
			Options geometryOptionsForCoarse = component.Document.Application.Create.NewGeometryOptions();
			geometryOptionsForCoarse.View = viewPlanForSymbolicCurve;
			GeometryElement geometryElement = component.get_Geometry(geometryOptionsForCoarse);
			if (geometryElement == null) return;

			foreach (RevitGeometry geom in GetPlaneGeometries(
				component, viewPlanForSymbolicCurve, geometryElement))
			{
				RevitGeometryVisibility geometryVisibility = new RevitGeometryVisibility();
				geometryVisibility.IsShownInFine = false;
				geometryVisibility.IsShownInCoarse = true;
				geom.SetVisibility(geometryVisibility);
				rfaFamilyType.Geometries.Add(geom);
			}
		}
		
		private static void CreateSyrarioLinkRfaFamily_ExportType_AddAnnotationGeometries(
			RfaFamilyType rfaFamilyType,
			Document familyDocument)
		{
			// Annotation symbols are picked out from the FamilyInstance elements of the document.
			FilteredElementCollector collectorAnnotation = new FilteredElementCollector(familyDocument);
			collectorAnnotation = collectorAnnotation.OfClass(typeof(FamilyInstance));
			foreach (Element elem in collectorAnnotation)
			{
				AnnotationSymbol? annotationSymbol = elem as AnnotationSymbol;
				if (annotationSymbol is null) continue;
				Options geometryOptionsForAnnotation = familyDocument.Application.Create.NewGeometryOptions();
				// Geometry is read at coarse detail with no view set.
				geometryOptionsForAnnotation.DetailLevel = ViewDetailLevel.Coarse;
				GeometryElement geometryElement = annotationSymbol.GetOriginalGeometry(geometryOptionsForAnnotation);
				if (geometryElement == null)
				{
					continue;
				}
				// targetView is null, so every curve and region is kept whatever its category.
				foreach (RevitGeometry geom in GetPlaneGeometries(
								annotationSymbol, null, geometryElement))
				{
					RevitGeometryVisibility geometryVisibility = new RevitGeometryVisibility()
					{
						IsShownInFine = false,
						IsShownInCoarse = true
					};
					geom.SetVisibility(geometryVisibility);
					rfaFamilyType.AnnotationGeometries.Add(geom);
				}
			}
		}

		/// <summary>
		/// Converts the flat geometry of one element into export items. Curves become lines, arcs,
		/// elliptical arcs or tessellated polylines, and each face of a solid with near-zero volume
		/// becomes a filled region. Meshes are not collected here.
		/// </summary>
		private static RevitGeometries GetPlaneGeometries(
			Element element, 
			View? targetView,
			GeometryElement geometryElement)
		{
			List<Curve> curveList = new List<Curve>();
			GetElementCurveList(element, geometryElement, targetView, curveList);
			List<Solid> solidList = new List<Solid>();
			GetElementSolidAndMeshList(element, geometryElement, targetView, solidList, null);


			RevitGeometries geoms = new RevitGeometries();
			foreach (Curve curve in curveList)
			{
				// GetElementCurveList keeps only lines, arcs, ellipses and NURBS splines, so the
				// final else receives only NURBS splines, which are tessellated into polylines.
				if (typeof(Line).IsInstanceOfType(curve))
				{
					geoms.Add(ExportGeometryLine.Create(curve as Line));
				}
				else if (typeof(Arc).IsInstanceOfType(curve))
				{
					geoms.Add(ExportGeometryArc.Create(curve as Arc));
				}
				else if (typeof(Ellipse).IsInstanceOfType(curve))
				{
					geoms.Add(ExportGeometryEllipseArc.Create(curve as Ellipse));
				}
				else
				{
					geoms.Add(
						ExportGeometryPolyLine.Create(curve.Tessellate()));
				}
			}
			foreach (Solid solid in solidList)
			{
				// 体積が0で面を持つならば領域として出力する
				double volume = solid.Volume;
				// Volume is cubic, so the length factor is cubed before the near-zero test; for
				// example, a factor of 2 would scale the volume by 8.
				volume *= System.Math.Pow(DesignContents.UnitInMillimeter, 3);
				if (volume.IsNearZero())
				{
					// Each face of such a solid becomes its own filled region.
					foreach (Face face in solid.Faces)
					{
						geoms.Add(
							ExportGeometryFilledRegion.Create(face, element.Document));
					}
				}
			}
			return geoms;
		}

		/// <summary>
		/// Creates a coarse plan view with an unlimited view range. It returns null on any failure,
		/// and also returns null when the document has no floor-plan view family type, because then
		/// nothing is created.
		/// </summary>
		public static ViewPlan? CreatePlanView(Document document, bool setScale1)
		{
			ElementId? levelId = null;
			FilteredElementCollector collector = new FilteredElementCollector(document);
			collector.OfClass(typeof(Level));
			// The last Level the collector yields is kept. If the document has no level, levelId
			// stays null.
			foreach (Element elem in collector)
			{
				Level? level = elem as Level;
				if (level is not null)
				{
					levelId = level.Id;
				}
			}

			ViewPlan? planView = null;
			Transaction? transaction = new Transaction(document);
			try
			{
				transaction.Start("CreateView");
				var options = transaction.GetFailureHandlingOptions();
				options.SetClearAfterRollback(true);
				options.SetFailuresPreprocessor(new RfaExportFailuresPreprocessor());
				transaction.SetFailureHandlingOptions(options);

				FilteredElementCollector viewCollector = new FilteredElementCollector(document);
				viewCollector.OfClass(typeof(ViewFamilyType));
				foreach (Element elem in viewCollector)
				{
					ViewFamilyType? viewFamilyType = elem as ViewFamilyType;
					// Only the first floor-plan view family type is used, since the loop stops
					// after creating one view.
					if (viewFamilyType is not null && viewFamilyType.ViewFamily == ViewFamily.FloorPlan)
					{
						planView = ViewPlan.Create(document, viewFamilyType.Id, levelId);
						// The template is cleared first so that the detail level and view range
						// set next apply directly.
						planView.ViewTemplateId = ElementId.InvalidElementId;
						planView.DetailLevel = ViewDetailLevel.Coarse;
						PlanViewRange planViewRange = planView.GetViewRange();
						// Cut, bottom clip and view depth are all set to Unlimited, so the range
						// does not clip elements by height.
						planViewRange.SetLevelId(
							PlanViewPlane.CutPlane,
							PlanViewRange.Unlimited);
						planViewRange.SetLevelId(
							PlanViewPlane.BottomClipPlane,
							PlanViewRange.Unlimited);
						planViewRange.SetLevelId(
							PlanViewPlane.ViewDepthPlane,
							PlanViewRange.Unlimited);
						planView.SetViewRange(planViewRange);
						if (setScale1)
						{
							// The scale becomes 100 only when setScale1 is true; otherwise it is
							// left as created.
							planView.Scale = 100;
						}
						break;
					}
				}

				// On any throw, the catch returns null and finally rolls back the open
				// transaction, so no half-made view remains.
				if (transaction.Commit() != TransactionStatus.Committed) throw new System.Exception("Create plan view error");
				transaction = null;
			}
			catch (System.Exception)
			{
				return null;
			}
			finally
			{
				transaction?.RollBack();
			}
			return planView;
		}

		/// <summary>
		/// Creates a fine-detail isometric 3D view, shaded with edges, for the fine geometry pass.
		/// It returns null on failure, or when no 3D view family type exists.
		/// </summary>
		public static View3D? CreateIsometricView(Document document)
		{
			View3D? view = null;
			Transaction? transaction = new Transaction(document);
			try
			{
				transaction.Start("CreateView");
				var options = transaction.GetFailureHandlingOptions();
				options.SetClearAfterRollback(true);
				options.SetFailuresPreprocessor(new RfaExportFailuresPreprocessor());
				transaction.SetFailureHandlingOptions(options);

				FilteredElementCollector viewCollector = new FilteredElementCollector(document);
				viewCollector.OfClass(typeof(ViewFamilyType));
				foreach (Element elem in viewCollector)
				{
					ViewFamilyType? viewFamilyType = elem as ViewFamilyType;
					if (viewFamilyType is not null && viewFamilyType.ViewFamily == ViewFamily.ThreeDimensional)
					{
						view = View3D.CreateIsometric(document, viewFamilyType.Id);
						// The template is removed so that the detail level and display style can
						// be set directly.
						view.ViewTemplateId = ElementId.InvalidElementId;
						view.DetailLevel = ViewDetailLevel.Fine;
						view.DisplayStyle = DisplayStyle.ShadingWithEdges;
						break;
					}
				}

				if (transaction.Commit() != TransactionStatus.Committed) throw new System.Exception("Create isometric view error");
				transaction = null;
			}
			catch (System.Exception)
			{
				return null;
			}
			finally
			{
				transaction?.RollBack();
			}
			return view;
		}

		/// <summary>
		/// Creates a level at elevation 0 in its own committed transaction and returns null on
		/// failure. CreatePlanView can then find this level.
		/// </summary>
		public static Level? CreateDefaultLevel(Document document)
		{
			Level? level = null;
			Transaction? transaction = new Transaction(document);
			try
			{
				transaction.Start("CreateView");
				var options = transaction.GetFailureHandlingOptions();
				options.SetClearAfterRollback(true);
				options.SetFailuresPreprocessor(new RfaExportFailuresPreprocessor());
				transaction.SetFailureHandlingOptions(options);

				level = Level.Create(document, 0);
				
				if (transaction.Commit() != TransactionStatus.Committed) throw new System.Exception("Transaction error");
				transaction = null;
			}
			catch (System.Exception)
			{
				return null;
			}
			finally
			{
				transaction?.RollBack();
			}
			return level;
		}

		/// <summary>
		/// Hides in targetView every subcategory whose name matches an exclusion pattern. The
		/// geometry walkers later skip objects of those categories when they are given this view.
		/// Any error is swallowed.
		/// </summary>
		public static void SetHiddenSubCategoriesToView(View targetView)
		{
			Transaction? transaction = new Transaction(targetView.Document);
			try
			{
				transaction.Start("SetHiddenSubCategories");

				var options = transaction.GetFailureHandlingOptions();
				options.SetClearAfterRollback(true);
				options.SetFailuresPreprocessor(new RfaExportFailuresPreprocessor());
				transaction.SetFailureHandlingOptions(options);
				
				foreach (Category category in targetView.Document.Settings.Categories)
				{
					foreach (Category subCategory in category.SubCategories)
					{
						foreach (string pattern in RfaExportSettings.ExcludeSubCategoryPatterns.Keys)
						{
							// One matching pattern is enough, so the loop moves on to the next
							// subcategory.
							if (StringWildCard.IsMatch(subCategory.Name, pattern))
							{
								targetView.SetCategoryHidden(subCategory.Id, true);
								break;
							}
						}
					}
				}

				var status = transaction.Commit();
				// The transaction is nulled before the status check, so a failed commit is not
				// rolled back again in finally.
				transaction = null;

				if (status != TransactionStatus.Committed)
				{
					throw new System.Exception("Set hidden sub categories error");
				}
			}
			catch (System.Exception)
			{
			}
			finally
			{
				transaction?.RollBack();
			}
		}

		/// <summary>
		/// Collects curves depth-first and descends into nested instances. A null targetView turns
		/// off category filtering.
		/// </summary>
		private static void GetElementCurveList(
			Element sourceElement, GeometryElement geometryElement, View? targetView,
			List<Curve> curveList)
		{
			if (geometryElement == null) return;
			foreach (GeometryObject geometryObject in geometryElement)
			{
				GraphicsStyle? graphicsStyle = sourceElement.Document.GetElement(
					geometryObject.GraphicsStyleId) as GraphicsStyle;
				if (graphicsStyle is not null)
				{
					// Objects whose graphics style category is hidden in the view are skipped. For
					// a GeometryInstance, this drops its whole nested geometry.
					if (targetView is not null && 
						targetView.GetCategoryHidden(graphicsStyle.GraphicsStyleCategory.Id)) continue;
				}

				if (typeof(GeometryInstance).IsInstanceOfType(geometryObject))
				{
					GeometryInstance? geometryInstance = geometryObject as GeometryInstance;
					// GetInstanceGeometry gives the nested geometry placed by the instance's
					// transform, so the collected curves share one coordinate system.
					GeometryElement? geometryElementInstance = geometryInstance!.GetInstanceGeometry();
					if (geometryElementInstance != null)
					{
						GetElementCurveList(
							sourceElement, geometryElementInstance,
							targetView,
							curveList);
					}
				}
				else if (typeof(Curve).IsInstanceOfType(geometryObject))
				{
					// Only lines, arcs, ellipses and NURBS splines are kept, and other curve kinds
					// are dropped.
					if (curveList != null)
					{
						Line? curveLine = geometryObject as Line;
						if (curveLine != null) curveList.Add(curveLine);

						Arc? curveArc = geometryObject as Arc;
						if (curveArc != null) curveList.Add(curveArc);

						Ellipse? curveEllipse = geometryObject as Ellipse;
						if (curveEllipse != null) curveList.Add(curveEllipse);

						NurbSpline? curveNurbSpline = geometryObject as NurbSpline;
						if (curveNurbSpline != null) curveList.Add(curveNurbSpline);
					}
				}
			}
		}
		
		/// <summary>
		/// Does the same walk as GetElementCurveList for solids and meshes. Passing null for either
		/// list skips that kind, which GetPlaneGeometries uses to take solids only.
		/// </summary>
		private static void GetElementSolidAndMeshList(
			Element sourceElement, GeometryElement geometryElement, View? targetView,
			List<Solid>? solidList, List<Mesh>? meshList)
		{
			if (geometryElement == null) return;
			foreach (GeometryObject geometryObject in geometryElement)
			{
				GraphicsStyle? graphicsStyle = sourceElement.Document.GetElement(
					geometryObject.GraphicsStyleId) as GraphicsStyle;
				if (graphicsStyle is not null)
				{
					if (targetView is not null && 
						targetView.GetCategoryHidden(graphicsStyle.GraphicsStyleCategory.Id)) continue;
				}

				if (typeof(GeometryInstance).IsInstanceOfType(geometryObject))
				{
					GeometryInstance? geometryInstance = geometryObject as GeometryInstance;
					GeometryElement? geometryElementInstance = geometryInstance!.GetInstanceGeometry();
					if (geometryElementInstance != null)
					{
						GetElementSolidAndMeshList(
							sourceElement, geometryElementInstance, targetView,
							solidList, meshList);
					}
				}
				else if (typeof(Solid).IsInstanceOfType(geometryObject))
				{
					if (solidList != null)
					{
						Solid? solidGeometry = geometryObject as Solid;
						// Solids and meshes are kept only when the matching GeometryUtils check
						// accepts them.
						if (GeometryUtils.IsEnabledSolid(solidGeometry))
						{
							solidList.Add(solidGeometry!);
						}
					}
				}
				else if (typeof(Mesh).IsInstanceOfType(geometryObject))
				{
					if (meshList != null)
					{
						Mesh? meshGeometry = geometryObject as Mesh;
						if (GeometryUtils.IsEnabledMesh(meshGeometry))
						{
							meshList.Add(meshGeometry!);
						}
					}
				}
			}
		}
	}
}
