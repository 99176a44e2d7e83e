/*
 * Fills a Revit family document with imported part geometry, connectors and parameters, running
 * each step in its own transaction. CreateFamily runs the steps and ORs each step's error flag
 * into one result. OnUpdateProgress receives a value from 0 to 1000 that the steps advance in
 * turn, and a true result from it stops them. Shapes that fail in the main family, together with
 * the polygon meshes, are built in a temporary copy of a generic model template, which is saved,
 * loaded back and placed as one instance. Each connector is hosted on a face of a small hidden
 * extrusion and then rotated to match the imported orientation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DotCAD.Math;
using SelveFen.Documents;
using SelveFen.Geometries;
using SelveFen.UI.Forms;
using SelveFen.UI.Import.Properties;

namespace SelveFen.UI.Import
{
	/// <summary>
	/// Overrides CreateFamily of ImportFamilyManufacturer. The uiApplication and cachePath members
	/// used below are reached through the base class.
	/// </summary>
	public class ImportFamilyManufacturerRevitApi : ImportFamilyManufacturer
	{
		public ImportFamilyManufacturerRevitApi(UIApplication uiApplication, String cachePath, String composer, String manufacturer) : base(uiApplication, cachePath, composer, manufacturer)
		{
		}

		/// <summary>
		/// Steps run in a fixed order: geometry, then connectors, then the damper parameter, then
		/// the cached parameters. Each step's error is kept, so after this call isErrorFamily is
		/// true if any step failed.
		/// </summary>
		protected override bool CreateFamily(Document familyDocument, PartType partType, RevitParts revitParts, List<ImportFamilyManufacturerCacheParameterInfo> parameterInfos, ref bool isErrorFamily)
		{
			// Reset first because each step below only ORs into this flag. Every path that returns
			// gives true, so failure is reported only through isErrorFamily.
			isErrorFamily = false;
			//--
			StopWatch.Start("Create family");
			// isErrorStep is declared once and reused. Each step assigns it through its out
			// parameter, so a value from an earlier step never carries into the next.
			CreateGeometries(familyDocument, revitParts, out bool isErrorStep);
			isErrorFamily |= isErrorStep;
			CreateConnectors(familyDocument, revitParts, out isErrorStep);
			isErrorFamily |= isErrorStep;
			// Runs only for dampers; the other steps run for every part type.
			if (partType == PartType.Damper)
			{
				CreateVisibleNoteParameterForDamper(familyDocument, out isErrorStep);
				isErrorFamily |= isErrorStep;
			}
			// Parameters are created last, after all geometry and connectors exist.
			CreateParameters(familyDocument, parameterInfos, false, out isErrorStep);
			isErrorFamily |= isErrorStep;
			StopWatch.Stop("Create family");
			//--
			return true;
		}

		/// <summary>
		/// Builds every non-mesh geometry in one transaction. Shapes that throw or are removed by
		/// the failure preprocessor go into a separate mesh family; when that transaction is not
		/// committed, the other shapes are first rebuilt one by one. Progress covers 0–300 here,
		/// 300–600 in the retry pass, 600–800 for the mesh family and 800–1000 for connectors.
		/// </summary>
		private void CreateGeometries(Document familyDocument, RevitParts revitParts, out bool isErrorFamily)
		{
			// Set first so the early returns on cancellation leave a defined value; every later
			// failure only sets it to true.
			isErrorFamily = false;
			//----
			var polygonMeshGeometries = new List<RevitGeometry>();
			// Maps each created element's integer id to its source shape. Ids that the failure
			// preprocessor later reports as deleted can then be traced back to the shape that
			// produced them.
			var elementsGeometriesList = new Dictionary<Int32, RevitGeometry>();
			// Holds shapes that threw inside their subtransaction. They are merged later with
			// shapes whose elements were deleted, and all of them are sent to the mesh family.
			var errorGeometries = new List<RevitGeometry>();
			// Stays false unless the outer transaction commits, and it decides whether the
			// one-by-one retry pass runs.
			var isCommitted = false;
			//--
			var trans = new Transaction(familyDocument);
			// Created outside the try so its DeletedIds can still be read after the transaction
			// has been committed or rolled back.
			var preProcessor = new DeleteElementFailuresPreprocessor(familyDocument, false);

			try
			{
				trans.Start("Create");
				var transOptions = trans.GetFailureHandlingOptions();
				// With clear-after-rollback set, the failures of a rolled-back transaction are
				// discarded.
				transOptions.SetClearAfterRollback(true);
				transOptions.SetFailuresPreprocessor(preProcessor);
				trans.SetFailureHandlingOptions(transOptions);
				int numberOfParts = 0;
				foreach (RevitGeometry revitGeometry in revitParts.Geometries)
				{
					var importGeometry = ImportGeometry.CreateRevitGeometry(revitGeometry);
					// Shapes with no import representation are skipped entirely and do not advance
					// progress.
					if (importGeometry == null) continue;

					// Meshes are not built here and go straight to the mesh family. Skipping them
					// also skips the progress update: with 5 shapes of which 2 are meshes, the
					// loop reports at most 180, and the jump to 300 comes after the loop.
					if (revitGeometry is RevitPolygonMesh)
					{
						polygonMeshGeometries.Add(revitGeometry as RevitPolygonMesh);
						continue;
					}

					// Each shape gets its own subtransaction, so an exception rolls back only that
					// shape's elements, and earlier shapes stay in the outer transaction.
					var subTrans = new SubTransaction(familyDocument);
					try
					{
						subTrans.Start();
						var elements = importGeometry.CreateGeometryElements(familyDocument, true);
						foreach (var element in elements)
						{
							// The indexer is used instead of Add, so an id seen again simply maps
							// to the same shape.
							elementsGeometriesList[ElementIdUtils.ToIntValue(element.Id)] = revitGeometry;
						};
						//--
						//-- Geometry の Visibility を設定する
						//--
						var geometryVisibility = importGeometry.GetVisibility();
						// Flags are copied only onto model curves and generic forms; other element
						// types keep their defaults.
						if (geometryVisibility != null)
						{
							foreach (var element in elements)
							{
								FamilyElementVisibility visibility = null;
								var modelCurve = element as ModelCurve;
								if (modelCurve != null) visibility = modelCurve.GetVisibility();
								else
								{
									var form = element as GenericForm;
									if (form != null) visibility = form.GetVisibility();
								}
								// Read-only visibility objects are left untouched; only writable
								// ones are changed and written back.
								if (visibility != null && !visibility.IsReadOnly)
								{
									visibility.IsShownInPlanRCPCut = geometryVisibility.IsShownInPlanRCPCut;
									visibility.IsShownInFrontBack = geometryVisibility.IsShownInFrontBack;
									visibility.IsShownInLeftRight = geometryVisibility.IsShownInLeftRight;
									visibility.IsShownInCoarse = geometryVisibility.IsShownInCoarse;
									visibility.IsShownInMedium = geometryVisibility.IsShownInMedium;
									visibility.IsShownInFine = geometryVisibility.IsShownInFine;
									if (element is ModelCurve) (element as ModelCurve).SetVisibility(visibility);
									else if (element is GenericForm) (element as GenericForm).SetVisibility(visibility);
								}
							}
						}
						if (subTrans.Commit() != TransactionStatus.Committed)
						{
						}
						// Setting it to null after Commit keeps the finally block from rolling
						// back a subtransaction that has already finished. If an exception skips
						// this step, the finally rolls the shape back.
						subTrans = null;
					}
					catch (Exception exception)
					{
						// The shape is only recorded here, so it is rebuilt later inside the mesh
						// family.
						errorGeometries.Add(revitGeometry);
					}
					finally
					{
						subTrans?.RollBack();
					}
					// Counts each non-mesh shape that has an import geometry, whether or not its
					// build succeeded.
					numberOfParts++;
					// A true result stops the import. Returning here runs the finally below, which
					// rolls back the outer transaction because trans is still set, so no shape
					// from this pass survives.
					if (OnUpdateProgress((int) (300.0 * ((double) numberOfParts / (double) revitParts.Geometries.Count))))
					{
						isErrorFamily = true;
						return;
					}
				}
				//---------

				var failureHandlingOptions = trans.GetFailureHandlingOptions();
				// If this commit fails, every subtransaction committed above is discarded with the
				// outer transaction. That is why isCommitted controls the retry pass.
				if (trans.Commit(failureHandlingOptions.SetDelayedMiniWarnings(true)) != TransactionStatus.Committed)
				{
				}
				else
				{
					isCommitted = true;
				}
				// Set to null so the finally does not roll back a transaction that has already
				// ended.
				trans = null;
			}
			catch (Exception exception)
			{
				// Logged under the family file's name without extension. Shapes already recorded
				// stay in errorGeometries.
				Debugger.AddException(exception, System.IO.Path.GetFileNameWithoutExtension(familyDocument.PathName));
				isErrorFamily = true;
			}
			finally
			{
				trans?.RollBack();
			}
			//---
			//----- 
			if (OnUpdateProgress(300))
			{
				isErrorFamily = true;
				return;
			}
			//----
			foreach (var id in preProcessor.DeletedIds)
			{
				if (elementsGeometriesList.TryGetValue(id, out var geometry))
				{
					if (!errorGeometries.Contains(geometry))
					{
						errorGeometries.Add(geometry);
					}
				};
			}
			//----
			if (errorGeometries.Count != 0 && !isCommitted)
			{
				// Runs only when some shape failed and the outer transaction was not committed. It
				// reuses the document state left by the outer transaction.
				CreateNonErrorGeometries(familyDocument, revitParts, errorGeometries, out bool isErrorRetry);
				isErrorFamily |= isErrorRetry;
			}
			// Reported even when the retry pass is skipped, so the mesh phase starts from 600.
			if (OnUpdateProgress(600))
			{
				isErrorFamily = true;
				return;
			}
			//----
			//-- Polygon Meshは Generic Model Familyのインスタンスで作る
			//--
			polygonMeshGeometries.AddRange(errorGeometries);
			string polygonMeshFamilyFileName = null;
			// The bool result is ignored and only isErrorMesh is kept. The file name comes back
			// set once a template copy was attempted, even if a later step failed, so cleanup
			// still runs.
			CreatePolygonMeshesInstance(familyDocument, polygonMeshGeometries, out polygonMeshFamilyFileName, out bool isErrorMesh);
			isErrorFamily |= isErrorMesh;
			// The temporary mesh family in the cache folder is removed after use. For example,
			// abc.rfa also removes a sibling abc.0001.rfa if one exists, and errors while deleting
			// are ignored.
			if (!String.IsNullOrEmpty(polygonMeshFamilyFileName))
			{
				int index = polygonMeshFamilyFileName.LastIndexOf(".rfa");
				if (index >= 0)
				{
					String nonameFile = polygonMeshFamilyFileName.Insert(index, ".0001");
					if (File.Exists(nonameFile))
					{
						try
						{
							File.Delete(nonameFile);
						}
						catch (Exception exception)
						{
						}
					}
				}
				try
				{
					File.Delete(polygonMeshFamilyFileName);
				}
				catch (Exception exception)
				{
				}
			}
			if (OnUpdateProgress(800))
			{
				isErrorFamily = true;
				return;
			}
		}

		/// <summary>
		/// エラーが発生するたGeometryに出力するためのGeometryを作る
		/// </summary>
		/// <param name="familyDocument"></param>
		/// <param name="revitParts"></param>
		/// <param name="errorGeometries"></param>
		/// <param name="isErrorFamily"></param>
		private void CreateNonErrorGeometries(Document familyDocument, RevitParts revitParts, List<RevitGeometry> errorGeometries, out bool isErrorFamily)
		{
			// Set first. Any transaction that fails or throws sets it to true while the loop goes
			// on with the next shape.
			isErrorFamily = false;
			//----
			int numberOfParts = 0;
			foreach (RevitGeometry revitGeometry in revitParts.Geometries)
			{
				// Counted before the skips below, so progress reaches 600 at the last shape; with
				// 4 shapes the reports are 375, 450, 525 and 600.
				numberOfParts++;
				if (OnUpdateProgress(300 + (int)(300.0 * ((double)numberOfParts / (double)revitParts.Geometries.Count))))
				{
					isErrorFamily = true;
					return;
				}
				// Shapes already routed to the mesh family are not rebuilt here.
				if (errorGeometries.Contains(revitGeometry))
				{
					continue;
				}
				if (revitGeometry is RevitPolygonMesh)
				{
					continue;
				}
				var importGeometry = ImportGeometry.CreateRevitGeometry(revitGeometry);
				if (importGeometry == null) continue;

				// Each shape gets its own transaction, so one failing shape cannot undo the
				// others.
				var trans = new Transaction(familyDocument);
				// A fresh preprocessor for each shape, so the log written on a failed commit
				// refers to this shape's transaction alone.
				var preProcessor = new DeleteElementFailuresPreprocessor(familyDocument, false);

				try
				{
					trans.Start("Create");
					var transOptions = trans.GetFailureHandlingOptions();
					transOptions.SetClearAfterRollback(true);
					transOptions.SetFailuresPreprocessor(preProcessor);
					trans.SetFailureHandlingOptions(transOptions);
					var elements = importGeometry.CreateGeometryElements(familyDocument, true);
					//--
					//-- Geometry の Visibility を設定する
					//--
					var geometryVisibility = importGeometry.GetVisibility();
					if (geometryVisibility != null)
					{
						foreach (var element in elements)
						{
							FamilyElementVisibility visibility = null;
							if (element is ModelCurve) visibility = (element as ModelCurve).GetVisibility();
							else if (element is GenericForm) visibility = (element as GenericForm).GetVisibility();
							if (visibility != null && !visibility.IsReadOnly)
							{
								visibility.IsShownInPlanRCPCut = geometryVisibility.IsShownInPlanRCPCut;
								visibility.IsShownInFrontBack = geometryVisibility.IsShownInFrontBack;
								visibility.IsShownInLeftRight = geometryVisibility.IsShownInLeftRight;
								visibility.IsShownInCoarse = geometryVisibility.IsShownInCoarse;
								visibility.IsShownInMedium = geometryVisibility.IsShownInMedium;
								visibility.IsShownInFine = geometryVisibility.IsShownInFine;
								if (element is ModelCurve) (element as ModelCurve).SetVisibility(visibility);
								else if (element is GenericForm) (element as GenericForm).SetVisibility(visibility);
							}
						}
					}
					var failureHandlingOptions = trans.GetFailureHandlingOptions();
					// A failed commit is logged with the preprocessor's string form. The shape is
					// lost, but the remaining shapes are still attempted.
					if (trans.Commit(failureHandlingOptions.SetDelayedMiniWarnings(true)) != TransactionStatus.Committed)
					{
						Debugger.AddError($"{preProcessor}", System.IO.Path.GetFileNameWithoutExtension(familyDocument.PathName));
						isErrorFamily = true;
					}
					trans = null;
				}
				catch (Exception exception)
				{
					Debugger.AddException(exception, System.IO.Path.GetFileNameWithoutExtension(familyDocument.PathName));
					isErrorFamily = true;
				}
				finally
				{
					trans?.RollBack();
				}
			}
		}

		/// <summary>
		/// 複雑な形状に弱いジオメトリはインスタンスで作る
		/// </summary>
		/// <param name="familyDocument"></param>
		/// <param name="polygonMeshGeometries"></param>
		/// <param name="polygonMeshFamilyFileName"></param>
		/// <param name="isErrorFamily"></param>
		/// <returns></returns>
		private bool CreatePolygonMeshesInstance(Document familyDocument, List<RevitGeometry> polygonMeshGeometries, out String polygonMeshFamilyFileName, out bool isErrorFamily)
		{
			isErrorFamily = false;
			polygonMeshFamilyFileName = null;
			// Returns true with a null file name when there is nothing to build, so the caller
			// skips file cleanup.
			if (polygonMeshGeometries.Count == 0) return true;
			//--
			string directory = GetFamilyTemplateDirectory();
			String template = directory + @"\GenericModel-Normal.rfa";
			// A new GUID name gives each call its own copy of the template in cachePath.
			polygonMeshFamilyFileName = cachePath + @"\" + System.Guid.NewGuid().ToString() + ".rfa";
			try
			{
				System.IO.File.Copy(template, polygonMeshFamilyFileName);
				var attributes = System.IO.File.GetAttributes(polygonMeshFamilyFileName);
				// The read-only flag is cleared because a file copy keeps the template's
				// attributes, and this file is saved again when it is closed below.
				System.IO.File.SetAttributes(polygonMeshFamilyFileName, attributes & ~System.IO.FileAttributes.ReadOnly);
			}
			catch (Exception exception)
			{
				isErrorFamily = true;
				return false;
			}

			Document polygonMeshFamilyDocument = null;
			try
			{
				// Opened as a separate document. Every exit path after this point either closes it
				// or has already closed it.
				polygonMeshFamilyDocument = uiApplication.Application.OpenDocumentFile(polygonMeshFamilyFileName);
			}
			catch (Exception exception)
			{
				isErrorFamily = true;
				return false;
			}

			// Holds the first non-null visibility among the shapes; the single placed instance
			// uses it for all of them.
			RevitGeometryVisibility polygonMeshGeometryVisibility = null;
			var preProcessor = new DeleteElementFailuresPreprocessor(familyDocument);
			var trans = new Transaction(polygonMeshFamilyDocument);
			try
			{
				// Becomes true once any shape's subtransaction finishes without an exception. If
				// none does, the outer transaction is never committed and the finally rolls it
				// back.
				bool isTransactionOk = false;
				trans.Start("Create");
				var transOptions = trans.GetFailureHandlingOptions();
				transOptions.SetClearAfterRollback(true);
				transOptions.SetFailuresPreprocessor(preProcessor);
				trans.SetFailureHandlingOptions(transOptions);
				int numberOfParts = 0;
				foreach (var revitGeometry in polygonMeshGeometries)
				{
					numberOfParts++;
					// Progress fills 600 to 800 over the mesh list; with 4 shapes the reports are
					// 650, 700, 750 and 800.
					if (OnUpdateProgress(600 + (int)(200.0 * ((double)numberOfParts / (double)polygonMeshGeometries.Count))))
					{
						isErrorFamily = true;
						trans.RollBack();
						trans = null;
						// On cancel the mesh document is closed without saving. The temporary file
						// name is still returned for cleanup.
						polygonMeshFamilyDocument.Close(false);
						return false;
					}

					var importGeometry = ImportGeometry.CreateRevitGeometry(revitGeometry);
					if (importGeometry == null) continue;
					var subTrans = new SubTransaction(polygonMeshFamilyDocument);
					try
					{
						subTrans.Start();
						List<Element> elements = null;
						// Solids are converted to mesh elements here, while native meshes use
						// their normal creation. Any other import geometry type leaves elements
						// null and adds nothing.
						if (importGeometry is ImportGeometrySolid) elements = (importGeometry as ImportGeometrySolid).CreatePolygonMeshElements(polygonMeshFamilyDocument);
						else if (importGeometry is ImportGeometryPolygonMesh) elements = (importGeometry as ImportGeometryPolygonMesh).CreateGeometryElements(polygonMeshFamilyDocument, true);
						var geometryVisibility = importGeometry.GetVisibility();
						if (geometryVisibility != null && polygonMeshGeometryVisibility == null)
						{
							polygonMeshGeometryVisibility = geometryVisibility;
						}
						if (subTrans.Commit() != TransactionStatus.Committed)
						{
							isErrorFamily = true;
						}
						subTrans = null;
						isTransactionOk = true;
					}
					catch (Exception exception)
					{
						Debugger.AddException(exception, System.IO.Path.GetFileNameWithoutExtension(familyDocument.PathName));
						isErrorFamily = true;
					}
					finally
					{
						subTrans?.RollBack();
					}
				}
				if (isTransactionOk)
				{
					var failureHandlingOptions = trans.GetFailureHandlingOptions();
					if (trans.Commit(failureHandlingOptions.SetDelayedMiniWarnings(true)) != TransactionStatus.Committed)
					{
						isErrorFamily = true;
					}
					trans = null;
				}
			}
			catch (Exception exception)
			{
				Debugger.AddException(exception, System.IO.Path.GetFileNameWithoutExtension(familyDocument.PathName));
				isErrorFamily = true;
			}
			finally
			{
				trans?.RollBack();
			}
			// Close without arguments saves the document, so the file loaded next holds the meshes
			// built above.
			polygonMeshFamilyDocument.Close();
			polygonMeshFamilyDocument = null;
			//--
			Level level = null;
			// The first Level found in familyDocument becomes the instance's level; if none is
			// found, it stays null.
			FilteredElementCollector collector = new FilteredElementCollector(familyDocument);
			foreach (Level l in collector.OfClass(typeof(Level)))
			{
				level = l; break;
			}
			// The loop keeps the last FamilySymbol among the loaded family's types; if there is
			// none, the method flags an error and stops.
			Family family = LoadFamily(familyDocument, polygonMeshFamilyFileName);
			FamilySymbol familySymbol = null;
			foreach (var familySymbolId in family.GetFamilySymbolIds())
			{
				if (familyDocument.GetElement(familySymbolId) is FamilySymbol fs)
				{
					familySymbol = fs;
				}
			}
			if (familySymbol == null)
			{
				isErrorFamily = true;
				return false;
			}
			var instanceTrans = new Transaction(familyDocument);
			try
			{
				instanceTrans.Start("Create");
				// The symbol is activated inside the transaction, before any instance of it is
				// placed.
				if (!familySymbol.IsActive) familySymbol.Activate();
				var transOptions = instanceTrans.GetFailureHandlingOptions();
				transOptions.SetClearAfterRollback(true);
				transOptions.SetFailuresPreprocessor(new DeleteElementFailuresPreprocessor(familyDocument));
				instanceTrans.SetFailureHandlingOptions(transOptions);
				// A single non-structural instance at the origin carries every mesh and failed
				// shape.
				var instance = familyDocument.FamilyCreate.NewFamilyInstance(XYZ.Zero, familySymbol, level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
				if (instance != null && polygonMeshGeometryVisibility != null)
				{
					var parameter = instance.get_Parameter(BuiltInParameter.GEOM_VISIBILITY_PARAM);
					if (parameter != null)
					{
						var isCoarse = polygonMeshGeometryVisibility.IsShownInCoarse;
						var isMedium = polygonMeshGeometryVisibility.IsShownInMedium;
						var isFine = polygonMeshGeometryVisibility.IsShownInFine;
						int value = 0;
						// Only two detail-level combinations give a value: Fine alone, and Medium
						// with Fine. Any other combination leaves value at 0, and the parameter is
						// not changed.
						if (!isCoarse && !isMedium && isFine) value = 32830;
						else if (!isCoarse && isMedium && isFine) value = 49214;
						if (value != 0)
						{
							parameter.Set(value);
						}
					}
				}
				if (instanceTrans.Commit() != TransactionStatus.Committed)
				{
					isErrorFamily = true;
				}
				instanceTrans = null;
			}
			catch (Exception exception)
			{
				Debugger.AddException(exception, System.IO.Path.GetFileNameWithoutExtension(familyDocument.PathName));
				isErrorFamily = true;
			}
			finally
			{
				instanceTrans?.RollBack();
			}
			return true;
		}

		private void CreateConnectors(Document familyDocument, RevitParts revitParts, out bool isErrorFamily)
		{
			isErrorFamily = false;
			//----
			var trans = new Transaction(familyDocument);
			try
			{
				// All connectors share this one transaction, so a failed commit or an exception
				// drops every connector of the part.
				trans.Start("Create");
				var transOptions = trans.GetFailureHandlingOptions();
				transOptions.SetClearAfterRollback(true);
				transOptions.SetFailuresPreprocessor(new DeleteElementFailuresPreprocessor(familyDocument));
				trans.SetFailureHandlingOptions(transOptions);
				// The first connector that actually yields a ConnectorElement becomes primary. If
				// a connector type matches no branch below, the flag passes on to the next
				// connector.
				var isPrimary = true;
				int numberOfParts = 0;
				foreach (var connector in revitParts.Connectors)
				{
					numberOfParts++;
					// Progress runs from 800 to 1000; with 2 connectors the reports are 900, then
					// 1000. Returning here runs the finally, which rolls back all connectors made
					// so far.
					if (OnUpdateProgress(800 + (int)(200.0 * ((double)numberOfParts / (double)revitParts.Connectors.Count))))
					{
						isErrorFamily = true;
						return;
					}

					var curveArray = new CurveArrArray();
					// Round ducts, round pipes and conduits get a circular profile of diameter
					// Size1; every other type gets a W by H rectangle. Both lie in the plane
					// normal to Vector, oriented by YVector.
					var isCircle = connector.Type == RevitConnectorTypes.RoundDuct || connector.Type == RevitConnectorTypes.RoundPipe || connector.Type == RevitConnectorTypes.Conduit;
					if (isCircle)
					{
						var circle = new global::DotCAD.Math.Circle()
						{
							Center = connector.Point,
							Normal = connector.Vector,
							Vector = connector.YVector,
							Radius = connector.Size.Size1 * 0.5,
						};
						curveArray.Append(GeometryUtils.CreateCurveArray(circle, true));
					}
					else
					{
						var rectangle = new global::DotCAD.Math.Rectangle()
						{
							Center = connector.Point,
							Normal = connector.Vector,
							Vector = connector.YVector,
							Width = connector.Size.W,
							Height = connector.Size.H,
						};
						curveArray.Append(GeometryUtils.CreateCurveArray(rectangle, true));
					}
					//-- Plane
					var plane = GeometryUtils.CreatePlane(connector.Vector, connector.Point, true);
					var sketchPlane = SketchPlane.Create(familyDocument, plane);

					var extrusion = familyDocument.FamilyCreate.NewExtrusion(true, curveArray, sketchPlane, 2.0 / 609.6);
					// The offsets run the solid from 5 mm behind the sketch plane up to the plane,
					// which passes through the connector point.
					extrusion.StartOffset = -(5.0 / DesignContents.UnitInMillimeter);
					extrusion.EndOffset = 0;
					//-- Visibility
					var parameter = extrusion.get_Parameter(BuiltInParameter.IS_VISIBLE_PARAM);
					// Setting the visibility parameter to 0 hides the host extrusion in the
					// family.
					if (parameter != null) parameter.Set(0);
					//--
					Face face = null;
					var option = familyDocument.Application.Create.NewGeometryOptions();
					option.DetailLevel = ViewDetailLevel.Fine;
					// Non-visible objects are included because the extrusion was just hidden.
					// References are computed so the face found below can host a connector.
					option.IncludeNonVisibleObjects = true;
					option.ComputeReferences = true;
					List<Solid> solidList = new List<Solid>();
					List<Mesh> meshList = new List<Mesh>();
					ImportElement.GetSolidAndMeshList(extrusion, extrusion.get_Geometry(option), solidList, meshList);
					foreach (var solid in solidList)
					{
						foreach (var f in solid.Faces)
						{
							// Picks the first planar face whose normal matches the connector
							// Vector, which is the end face pointing out along the connector
							// direction.
							if (f is PlanarFace pf && pf != null && GeometryUtils.CreatePoint(pf.FaceNormal).IsNear(connector.Vector))
							{
								face = pf;
								break;
							}
						}
						if (face != null)
						{
							break;
						}
					}

					var reference = face.Reference;

					//--
					ConnectorElement connectorElement = null;
					if (connector.IsPipe)
					{
						// Pipe and duct connectors are created with the Global system type. Ducts
						// get a round profile only for RoundDuct and a rectangular one otherwise.
						connectorElement = ConnectorElement.CreatePipeConnector(familyDocument, global::Autodesk.Revit.DB.Plumbing.PipeSystemType.Global, reference);
					}
					else if (connector.IsDuct)
					{
						var type = ConnectorProfileType.Rectangular;
						if (connector.Type == RevitConnectorTypes.RoundDuct) type = ConnectorProfileType.Round;
						connectorElement = ConnectorElement.CreateDuctConnector(familyDocument, global::Autodesk.Revit.DB.Mechanical.DuctSystemType.Global, type, reference);
					}
					else if (connector.Type == RevitConnectorTypes.CableTray)
					{
						connectorElement = ConnectorElement.CreateCableTrayConnector(familyDocument, reference);
					}
					else if (connector.Type == RevitConnectorTypes.Conduit)
					{
						connectorElement = ConnectorElement.CreateConduitConnector(familyDocument, reference);
					}
					if (connectorElement != null)
					{
						if (isCircle)
						{
							var radiusParameter = connectorElement.get_Parameter(BuiltInParameter.CONNECTOR_RADIUS);
							if (radiusParameter != null)
							{
								// Sizes are divided by DesignContents.UnitInMillimeter, as at the
								// extrusion offset; for example, Size1 = 200 gives 100 before that
								// division.
								radiusParameter.Set(connector.Size.Size1 * 0.5 / DesignContents.UnitInMillimeter);
							}
						}
						else
						{
							var widthParameter = connectorElement.get_Parameter(BuiltInParameter.CONNECTOR_WIDTH);
							if (widthParameter != null)
							{
								widthParameter.Set(connector.Size.W / DesignContents.UnitInMillimeter);
							}
							var heightParameter = connectorElement.get_Parameter(BuiltInParameter.CONNECTOR_HEIGHT);
							if (heightParameter != null)
							{
								heightParameter.Set(connector.Size.H / DesignContents.UnitInMillimeter);
							}
						}

						//-- connectorElement を回転させる。
						//--
						var n1 = Matrix.ToPlane(connector.Vector, connector.YVector);

						var c1 = connector.Normal;
						var c2 = connector.Normal;
						//--
						var cs = connectorElement.CoordinateSystem;
						// Without a coordinate system, c2 stays equal to c1, so the rotation is
						// the angle between two identical vectors.
						if (cs != null)
						{
							c2 = GeometryUtils.CreatePoint(cs.OfVector(XYZ.BasisY));
						}
						c1 *= n1;
						c2 *= n1;
						//--
						var angle = DotCAD.Math.Point.AngleXY(c2, c1);
						// The side test fixes the turning direction; for example, an angle of 90
						// with c1 to the left of c2 becomes 270.
						if (c1.IsLeftVectorXY(c2))
						{
							angle = 360 - angle;
						}

						//--
						var p = connector.Point / DesignContents.UnitInMillimeter;
						var point = GeometryUtils.CreateXYZ(p);
						var line = Autodesk.Revit.DB.Line.CreateBound(point, point + GeometryUtils.CreateXYZ(connector.Vector));
						ElementTransformUtils.RotateElement(familyDocument, connectorElement.Id, line, Angle.ToRadian(angle));
						//--
						if (isPrimary)
						{
							connectorElement.AssignAsPrimary();
							isPrimary = false;
						}
					}
				}
				var failureHandlingOptions = trans.GetFailureHandlingOptions();
				if (trans.Commit(failureHandlingOptions.SetDelayedMiniWarnings(true)) != TransactionStatus.Committed)
				{
					isErrorFamily = true;
				}
				trans = null;
			}
			catch (Exception exception)
			{
				Debugger.AddException(exception, System.IO.Path.GetFileNameWithoutExtension(familyDocument.PathName));
				isErrorFamily = true;
			}
			finally
			{
				trans?.RollBack();
			}
		}

		/// <summary>
		/// Damper の場合は非表示対策とパラメーター名を作る
		/// </summary>
		/// <param name="familyDocument"></param>
		/// <param name="isErrorFamily"></param>
		private void CreateVisibleNoteParameterForDamper(Document familyDocument, out bool isErrorFamily)
		{
			// Nothing is done and no error is set when the document has no ModelText, or when the
			// first one found has no visibility parameter.
			isErrorFamily = false;
			//--
			var collector = new FilteredElementCollector(familyDocument);
			ModelText modelText = null;
			// Only the first ModelText found is linked to the new parameter.
			foreach (ModelText element in collector.OfClass(typeof(ModelText)))
			{
				modelText = element;
				break;
			}
			if (modelText == null) return;
			var parameter = modelText.get_Parameter(BuiltInParameter.IS_VISIBLE_PARAM);
			if (parameter == null) return;
			// The lookups above run before the transaction because they only read the document.
			var trans = new Transaction(familyDocument);
			try
			{
				trans.Start("Create");
				var transOptions = trans.GetFailureHandlingOptions();
				transOptions.SetClearAfterRollback(true);
				transOptions.SetFailuresPreprocessor(new DeleteElementFailuresPreprocessor(familyDocument));
				trans.SetFailureHandlingOptions(transOptions);
				//--
				var newParameter = familyDocument.FamilyManager.AddParameter(Properties.LanguageText.ResourceManager.GetString("ImportFamilyManufacturer.ParameterName01"), GroupTypeId.Visibility, SpecTypeId.Boolean.YesNo, true);
				if (newParameter != null)
				{
					familyDocument.FamilyManager.AssociateElementParameterToFamilyParameter(parameter, newParameter);
				}
				//--
				var failureHandlingOptions = trans.GetFailureHandlingOptions();
				if (trans.Commit(failureHandlingOptions.SetDelayedMiniWarnings(true)) != TransactionStatus.Committed)
				{
					isErrorFamily = true;
				}
				trans = null;
			}
			catch (Exception exception)
			{
				Debugger.AddException(exception, System.IO.Path.GetFileNameWithoutExtension(familyDocument.PathName));
				isErrorFamily = true;
			}
			finally
			{
				trans?.RollBack();
			}
		}
	}
}
