/*
 * Places an imported MEP parts instance into a Revit document, either as a pipe or duct fitting
 * joined to route curves that already exist or as a family instance placed from a mapped or
 * Syrario family symbol. CreateRevitElement(contents, document) first calls
 * RevitCreate_CreateFitting. That method collects the neighbouring route connectors and, from how
 * many there are and which way they point, builds a cross, tee, union, transition, elbow or tap.
 * If no fitting results, a family symbol is looked up and placed through the longer
 * CreateRevitElement overload, which orients the instance from the source normal and vector and
 * then applies the mapping's mirror, rotation and alignment offset. Each document change runs in
 * its own transaction with a failure preprocessor. The fitting helpers swap in the mapped fitting
 * type only for the duration of the create call.
 */
using DotCAD.Math;
using SelveFen.Documents;
using SelveFen.Elements;
using System;
using System.Collections.Generic;
using System.Linq;
using DB = Autodesk.Revit.DB;
using UI = Autodesk.Revit.UI;

namespace SelveFen.UI.Import
{
	/// <summary>
	/// Reads MEP-specific data by casting the inherited revitElement, and reuses revitPartsInstance
	/// from the base class for the point, normal and vector of the placed part.
	/// </summary>
	public class ImportElementMEPPartsInstance : ImportElementPartsInstance
	{
		public ImportElementMEPPartsInstance() : base() { }

		protected RevitMEPPartsInstance revitMEPPartsInstance
		{
			// The cast yields null when revitElement is not a RevitMEPPartsInstance. The three
			// properties below use it without a check, so they require an MEP element.
			get { return revitElement as RevitMEPPartsInstance; }
		}

		/// <summary>
		/// Key into contents.Contents.MEPFamilies, used both for fitting detection and for damper
		/// and Syrario parameter handling.
		/// </summary>
		public int MEPFamilyID
		{
			get { return revitMEPPartsInstance.MEPFamilyID; }
		}

		/// <summary>
		/// Key into the family's PartTypes table; RevitCreate_CreateFitting falls back to the
		/// family-wide PartType when this key is absent.
		/// </summary>
		public int MEPTypeID
		{
			get { return revitMEPPartsInstance.MEPTypeID; }
		}

		public bool Mirrored
		{
			get { return revitMEPPartsInstance.Mirrored; }
		}

		/// <summary>
		/// Builds the mapping rotation as three rotations applied in sequence: AngleZ about the
		/// instance normal, then AngleX about the vector as already turned by the Z step, then
		/// AngleY about the cross product of the turned normal and vector. Each axis depends on the
		/// rotations before it, so reordering the steps changes the result. The returned product
		/// Zmat * Xmat * Ymat applies them in that same order. When all three angles are zero, each
		/// factor is a rotation by nothing.
		/// </summary>
		public Matrix GetMappingMatrix(ImportMappingPartsItem mappingPartsItem)
		{
			Point normal = revitPartsInstance.Normal;
			Point vector = revitPartsInstance.Vector;

			Matrix Zmat = Matrix.RotationV(normal, mappingPartsItem.AngleZ);
			vector *= Zmat;
			Matrix Xmat = Matrix.RotationV(vector, mappingPartsItem.AngleX);
			normal *= Xmat;
			// The Y axis is normalised because the Z and X rotations do not keep normal and vector
			// of unit length relative to each other in general, and RotationV is given a unit
			// direction here.
			Matrix Ymat = Matrix.RotationV(DotCAD.Math.Point.Cross(normal, vector).UnitVector(), mappingPartsItem.AngleY);
			normal *= Ymat;
			vector *= Ymat;

			return Zmat * Xmat * Ymat;
		}

		/// <summary>
		/// Convenience overload for callers that only need the move vector; the two measured boxes
		/// are discarded.
		/// </summary>
		public Point GetMappingMoveVector(ImportDocumentContents contents, DB.FamilyInstance replacedFamilyInstance, ImportMappingPartsItem mappingPartsItem)
		{
			Box boundingBoxOfSyrario, boundingBox;
			return GetMappingMoveVector(contents, replacedFamilyInstance, mappingPartsItem, out boundingBoxOfSyrario, out boundingBox);
		}

		/// <summary>
		/// Measures how far the created Revit instance must move so that its bounding box lines up
		/// with the source parts' box. The work is done in the instance's local frame, with normal
		/// as Z, vector as X and their cross product as Y. Each axis is handled alike: either align
		/// the medians and step by tenths of a spread, or do nothing, and then add the manual
		/// offset. The local offset is finally turned into model space.
		/// </summary>
		public Point GetMappingMoveVector(ImportDocumentContents contents, DB.FamilyInstance replacedFamilyInstance, ImportMappingPartsItem mappingPartsItem, out Box boundingBoxOfSyrario, out Box boundingBox)
		{
			Point result = Point.Empty;
			Point normal = revitPartsInstance.Normal;
			Point vector = revitPartsInstance.Vector;
			// Both boxes are re-expressed along the same normal and vector, so the plane indices
			// used below refer to the same faces on each box.
			boundingBoxOfSyrario = GetInstanceBoundingBox(contents).GetSameBox(normal, vector);
			boundingBox = ImportElement.GetBoundingBox(replacedFamilyInstance, null).GetSameBox(normal, vector);

			Point cross = Point.Cross(normal, vector).UnitVector();

			// 位置調整 Z
			double min_z = DotCAD.Math.Point.Dot(boundingBoxOfSyrario.Center - boundingBox.Center, normal);
			// unit_z is a tenth of the gap between the centre difference and the face-0
			// difference. For example, 20 for the first and 70 for the second give a unit_z of 5.
			double max_z = DotCAD.Math.Point.Dot(boundingBoxOfSyrario.get_Plane(0).Center - boundingBox.get_Plane(0).Center, normal);
			double unit_z = (max_z - min_z) / 10d;

			if (mappingPartsItem.AlignZ != ImportMappingPartsItem.AlignmentZ.None)
			{
				result.Z = DotCAD.Math.Point.Dot(boundingBoxOfSyrario.Median - boundingBox.Median, normal);
				// The alignment enum's integer value minus 6 gives a signed number of tenths. With
				// unit_z = 5, a value of 6 keeps plain median alignment, 8 adds +10 and 4 adds
				// −10.
				result.Z += unit_z * ((int)mappingPartsItem.AlignZ - 6);
			}
			// The offset is added even when AlignZ is None, so None means only the manual offset
			// moves the instance on this axis.
			result.Z += mappingPartsItem.OffsetZ;

			// 位置調整 X
			double min_x = DotCAD.Math.Point.Dot(boundingBoxOfSyrario.get_Plane(3).Center - boundingBox.get_Plane(3).Center, vector);
			// The X spread is taken between faces 3 and 5, projected on the instance vector, and
			// is applied the same way as Z.
			double max_x = DotCAD.Math.Point.Dot(boundingBoxOfSyrario.get_Plane(5).Center - boundingBox.get_Plane(5).Center, vector);
			double unit_x = (max_x - min_x) / 10d;

			if (mappingPartsItem.AlignX != ImportMappingPartsItem.AlignmentX.None)
			{
				result.X = DotCAD.Math.Point.Dot(boundingBoxOfSyrario.Median - boundingBox.Median, vector);
				result.X += unit_x * ((int)mappingPartsItem.AlignX - 6);
			}
			result.X += mappingPartsItem.OffsetX;

			// 位置調整 Y
			double min_y = DotCAD.Math.Point.Dot(boundingBoxOfSyrario.get_Plane(4).Center - boundingBox.get_Plane(4).Center, cross);
			// The Y spread is taken between faces 4 and 2, projected on the cross axis, since the
			// box's Y faces are measured along normal × vector.
			double max_y = DotCAD.Math.Point.Dot(boundingBoxOfSyrario.get_Plane(2).Center - boundingBox.get_Plane(2).Center, cross);
			double unit_y = (max_y - min_y) / 10d;

			if (mappingPartsItem.AlignY != ImportMappingPartsItem.AlignmentY.None)
			{
				result.Y = DotCAD.Math.Point.Dot(boundingBoxOfSyrario.Median - boundingBox.Median, cross);
				result.Y += unit_y * ((int)mappingPartsItem.AlignY - 6);
			}
			result.Y += mappingPartsItem.OffsetY;

			// Converts the local (X, Y, Z) offset into model coordinates using the frame built
			// from normal and vector.
			result *= Matrix.FromPlane(normal, vector);

			return result;
		}

		/// <summary>
		/// Looks for a Yes/No parameter on the instance whose name matches any of the three
		/// localised resource names. It writes the global DamperNote setting into the first match
		/// as 1 or 0 and then stops. If no parameter matches, it changes nothing. Parameter.Set
		/// needs an open transaction, and its only caller here runs inside one.
		/// </summary>
		private void SetParameterDamperNote(DB.FamilyInstance familyInstance, DB.Document document)
		{
			foreach (DB.Parameter parameter in familyInstance.Parameters)
			{
				if (parameter.Definition.GetDataType() != DB.SpecTypeId.Boolean.YesNo) continue;
				if (parameter.Definition.Name == Properties.LanguageText.ResourceManager.GetString("ImportFamilyManufacturer.ParameterName01JP")
					|| parameter.Definition.Name == Properties.LanguageText.ResourceManager.GetString("ImportFamilyManufacturer.ParameterName01CN")
					|| parameter.Definition.Name == Properties.LanguageText.ResourceManager.GetString("ImportFamilyManufacturer.ParameterName01EN"))
				{
					parameter.Set(ImportSettings.ImportMapping.DamperNote ? 1 : 0); // 0:非表示 1:表示
					break;
				}
			}
		}

		/// <summary>
		/// Non-preview overload; the rotation and move that were applied are computed but not
		/// returned to the caller.
		/// </summary>
		public DB.ElementArray CreateRevitElement(ImportDocumentContents contents, DB.FamilySymbol familySymbol, ImportMappingPartsItem mappingPartsItem, ImportSyrarioFamilySetting syrarioFamilySetting, DB.Document document)
		{
			Matrix mappingRotateMatrix;
			Point mappingMoveVector;
			return CreateRevitElement(contents, familySymbol, mappingPartsItem, syrarioFamilySetting, document, false, out mappingRotateMatrix, out mappingMoveVector);
		}

		/// <summary>
		/// Places familySymbol for this part in one transaction and returns the created instance
		/// and any helper reference plane. Work-plane-based and one-level-hosted families are
		/// placed on a new reference plane through the instance point, which already carries the
		/// mapping rotation. Other families are placed at their level and then rotated, mirrored
		/// and moved. The out values report the mapping rotation and move actually used, and stay
		/// Identity and Empty when none applies.
		/// </summary>
		public DB.ElementArray CreateRevitElement(ImportDocumentContents contents, DB.FamilySymbol familySymbol, ImportMappingPartsItem mappingPartsItem, ImportSyrarioFamilySetting syrarioFamilySetting, DB.Document document, bool previewMode, out Matrix mappingRotateMatrix, out Point mappingMoveVector)
		{
			mappingRotateMatrix = Matrix.Identity;
			mappingMoveVector = Point.Empty;

			DB.Level level = null;
			// In preview mode the first Level the collector yields is used rather than the
			// element's own level, so elevation offsets are measured from it.
			if (previewMode)
			{
				DB.FilteredElementCollector collector = new DB.FilteredElementCollector(document);
				foreach (DB.Level lev in collector.OfClass(typeof(DB.Level)))
				{
					level = lev;
					break;
				}
			}
			else
			{
				level = contents.GetLevel(revitElement.LevelID);
			}

			DB.FamilyInstance familyInstance = null;
			DB.ReferencePlane referencePlane = null;
			// A transaction set to null after commit marks success. If an exception escapes before
			// that, the finally block rolls back, so partial placements are never left in the
			// document.
			DB.Transaction transaction = new DB.Transaction(document);
			try
			{
				transaction.Start("Create");

				// Revit組込ファミリの影響ないプリプロセッサを指定
				DB.FailureHandlingOptions failureOptions = transaction.GetFailureHandlingOptions();
				failureOptions.SetClearAfterRollback(true);
				// The preprocessor is set before any element is created so that failures raised
				// while placing or editing this instance go through it.
				failureOptions.SetFailuresPreprocessor(new DeleteElementFailuresPreprocessor(Get()));
				transaction.SetFailureHandlingOptions(failureOptions);

				// Revit requires a symbol to be active before NewFamilyInstance can use it.
				if (!familySymbol.IsActive) familySymbol.Activate();

				DB.FamilyPlacementType placementType = familySymbol.Family.FamilyPlacementType;
				if (placementType == DB.FamilyPlacementType.WorkPlaneBased || placementType == DB.FamilyPlacementType.OneLevelBasedHosted)
				{
					// 面ベースファミリ | ワークプレーンベースファミリインスタンス配置の場合は中心線で参照面を生成
					referencePlane = RevitCreate_CreateReferencePlane(document, mappingPartsItem, ref mappingRotateMatrix);
					if (referencePlane != null)
					{
						if (placementType == DB.FamilyPlacementType.WorkPlaneBased)
						{
							Point point = revitPartsInstance.Point;
							DB.XYZ xyz = GeometryUtils.CreateXYZ(point) * Constants.MmToFeet;
							// The point is stored in millimetres and converted to feet, Revit's
							// internal unit. The plane's Direction serves as the instance's
							// reference direction.
							familyInstance = document.Create.NewFamilyInstance(referencePlane.GetReference(), xyz, referencePlane.Direction, familySymbol);
						}
						else if (placementType == DB.FamilyPlacementType.OneLevelBasedHosted)
						{
							Point point = revitPartsInstance.Point;
							// The height is made relative to the level: the level elevation,
							// converted by UnitInMillimeter, is subtracted and the project
							// location Z is added. For example, a point at Z 5000 on a level at
							// 3000, with a project Z of 0, is placed 2000 above the level.
							point.Z -= level.Elevation * DesignContents.UnitInMillimeter;
							point.Z += contents.ProjectLocation.Z;
							DB.XYZ xyz = GeometryUtils.CreateXYZ(point) * Constants.MmToFeet;
							familyInstance = document.Create.NewFamilyInstance(xyz, familySymbol, referencePlane, level, DB.Structure.StructuralType.NonStructural);
						}

						if (familyInstance != null && familyInstance.Location != null)
						{
							// Mirroring happens before the bounding box is measured, so the move
							// vector is computed for the mirrored shape.
							if (mappingPartsItem != null && mappingPartsItem.Reverse)
							{
								// 鏡像処理
								ImportElement.MirrorElement(familyInstance);
							}

							// The two moves cancel each other, leaving the position unchanged.
							// They must come before GetMappingMoveVector, which measures the
							// instance's bounding box.
							Point mv = new Point(1, 0, 0);   // 形状更新強制用
							ImportElement.MoveElement(familyInstance, mv);
							ImportElement.MoveElement(familyInstance, -mv);

							if (mappingPartsItem != null)
							{
								mappingMoveVector = GetMappingMoveVector(contents, familyInstance, mappingPartsItem);
								// Here the reference plane is moved rather than the instance,
								// which is hosted on that plane.
								ImportElement.MoveElement(referencePlane, mappingMoveVector);
							}
						}
					}
				}
				else
				{
					Point point = revitPartsInstance.Point;
					// Same level-relative height conversion as the hosted branch above.
					point.Z -= level.Elevation * DesignContents.UnitInMillimeter;
					point.Z += contents.ProjectLocation.Z;
					DB.XYZ xyz = GeometryUtils.CreateXYZ(point) * Constants.MmToFeet;
					familyInstance = document.Create.NewFamilyInstance(xyz, familySymbol, level, DB.Structure.StructuralType.NonStructural);
					if (familyInstance != null && familyInstance.Location != null)
					{
						Point mv = new Point(1, 0, 0);   // 形状更新強制用
						ImportElement.MoveElement(familyInstance, mv);
						ImportElement.MoveElement(familyInstance, -mv);

						// First turns the instance from its default orientation into the source
						// frame, pivoting about the source point.
						Matrix mat = Matrix.FromPlane(revitPartsInstance.Normal, revitPartsInstance.Vector);
						ImportElement.RotateElement(familyInstance, revitPartsInstance.Point, mat);

						// A Syrario family setting bypasses the mirror, rotate and offset mapping
						// entirely.
						if (syrarioFamilySetting != null)
						{
							// 設定なし
						}
						else if (mappingPartsItem != null)
						{
							if (mappingPartsItem.Reverse)
							{
								// 鏡像処理
								ImportElement.MirrorElement(familyInstance);
							}
							// The order is mirror, then mapping rotation, then measure, then move.
							// The move vector must be measured after both changes, or the
							// alignment would refer to the unrotated shape.
							mappingRotateMatrix = GetMappingMatrix(mappingPartsItem);
							ImportElement.RotateElement(familyInstance, revitPartsInstance.Point, mappingRotateMatrix);
							mappingMoveVector = GetMappingMoveVector(contents, familyInstance, mappingPartsItem);
							ImportElement.MoveElement(familyInstance, mappingMoveVector);
						}
						else
						{
							// The damper note parameter is set only for unmapped, non-Syrario
							// families.
							RevitMEPFamily revitMEPFamily = contents.Contents.MEPFamilies[revitMEPPartsInstance.MEPFamilyID];
							// The indexer result is checked for null, so a missing family simply
							// skips the damper handling.
							if (revitMEPFamily != null)
							{
								// ダンパ記号表示パラメータの設定を追加(BIMobject対応)
								if (revitMEPFamily.PartType == "Damper")
								{
									SetParameterDamperNote(familyInstance, document);
								}
							}
						}
					}
				}

				// Instance parameters are written in the same transaction as placement, so a
				// failed commit discards them together with the instance.
				if (syrarioFamilySetting != null)
				{
					// Rebroファミリパラメータを設定
					RevitMEPFamily revitMEPFamily = contents.Contents.MEPFamilies[revitMEPPartsInstance.MEPFamilyID];
					if (revitMEPFamily != null)
					{
						// The Syrario setting receives the family, this part and the instance, and
						// is called even when familyInstance is null.
						syrarioFamilySetting.SetMappingParameterToElement(revitMEPFamily, revitMEPPartsInstance, familyInstance);
					}
				}
				else if (mappingPartsItem != null)
				{
					ImportParametersManager.SetMappingParameterToElement(familyInstance, this, mappingPartsItem.InstanceParameters);
				}

				// Any status other than Committed clears familyInstance, so the result then
				// carries at most the reference plane object.
				DB.TransactionStatus transactionStatus = transaction.Commit();
				if (transactionStatus != DB.TransactionStatus.Committed)
				{
					familyInstance = null;
				}
				transaction = null;
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				if (transaction != null) transaction.RollBack();
			}

			// The instance is appended before the reference plane; callers take the first
			// FamilyInstance they find in this array.
			DB.ElementArray result = new DB.ElementArray();

			if (familyInstance != null) result.Append(familyInstance);
			if (referencePlane != null) result.Append(referencePlane);

			return result;
		}

		/// <summary>
		/// Entry point for creating this part in Revit. When the debug setting asks for
		/// DirectShape, the base implementation is used. Otherwise a connected fitting is tried
		/// first, then a mapped or Syrario family instance. If no family instance can be placed,
		/// the base implementation is used as well.
		/// </summary>
		public override DB.Element CreateRevitElement(ImportDocumentContents contents, DB.Document document)
		{
			if (ImportSettings.StaticSettings.DebugPartsInstanceElementClass == ImportSettingsPartsInstanceElementClass.DirectShape)
			{
				return base.CreateRevitElement(contents, document);
			}

			// ① 管継手の生成を試す
			bool isFitting = false;
			// isFitting is true when the part type names a fitting kind, even if no fitting could
			// be routed. It then chooses the user family symbol lookup below.
			DB.FamilyInstance fittingInstance = RevitCreate_CreateFitting(contents, document, out isFitting);
			if (fittingInstance != null) return fittingInstance;

			// ② 通常のMEPファミリインスタンスの生成
			RevitMEPFamily revitMEPFamily;
			// An unknown MEP family ends creation with null; the base fallback is not reached in
			// this case.
			if (!contents.Contents.MEPFamilies.TryGetValue(MEPFamilyID, out revitMEPFamily)) return null;

			DB.FamilySymbol familySymbol = null;
			if (isFitting)
			{
				// セットアップ - カテゴリ (管継手)
				ImportSyrarioFamilySetting syrarioFamilySettingFitting = null;
				// The Syrario setting returned by this lookup is local and is dropped, so a
				// fitting found here is placed without Syrario or mapping parameters.
				familySymbol = contents.GetUserFamilySymbol(document, this, ref syrarioFamilySettingFitting);
			}

			// セットアップ - カテゴリ (管継手以外)
			ImportMappingPartsItem mappingPartsItem = null;
			ImportSyrarioFamilySetting syrarioFamilySetting = null;
			if (familySymbol == null)
			{
				// This lookup can fill mappingPartsItem and syrarioFamilySetting; which of them is
				// non-null decides how placement and parameters are handled further on.
				familySymbol = contents.GetFamilySymbol(document, this, ref mappingPartsItem, ref syrarioFamilySetting);
				if (familySymbol == null) return null;
			}

			// Type parameters change the family symbol, so they are written in their own committed
			// transaction before the instance is placed. The symbol returned replaces the one
			// looked up and is used from here on.
			if (syrarioFamilySetting == null && mappingPartsItem != null)
			{
				// マッピング型式パラメータ設定
				DB.Transaction transaction = new DB.Transaction(document);
				try
				{
					transaction.Start("SetParameter");

					// Revit組込ファミリの影響ないプリプロセッサを指定
					DB.FailureHandlingOptions failureOptions = transaction.GetFailureHandlingOptions();
					failureOptions.SetClearAfterRollback(true);
					failureOptions.SetFailuresPreprocessor(new DeleteElementFailuresPreprocessor(Get()));
					transaction.SetFailureHandlingOptions(failureOptions);

					familySymbol = contents.ParametersManager.SetMappingParameterToFamilySymbol(familySymbol, this, mappingPartsItem.TypeParameters, false);

					transaction.Commit();
					transaction = null;
				}
				catch (Exception ex)
				{
					throw ex;
				}
				finally
				{
					if (transaction != null) transaction.RollBack();
				}
			}

			// ファミリインスタンスを生成
			Matrix mappingRotateMatrix;
			Point mappingMoveVector;
			// Placement is never in preview mode from here, so the element's own level is used.
			DB.ElementArray elementArray = CreateRevitElement(contents, familySymbol, mappingPartsItem, syrarioFamilySetting, document, false, out mappingRotateMatrix, out mappingMoveVector);

			DB.FamilyInstance familyInstance = null;
			foreach (DB.Element element in elementArray)
			{
				if (element is DB.FamilyInstance)
				{
					familyInstance = element as DB.FamilyInstance;
					break;
				}
			}

			// When placement produced no instance, for example because the commit failed, the base
			// implementation is tried instead.
			if (familyInstance == null)
			{
				return base.CreateRevitElement(contents, document);
			}

			return familyInstance;
		}

		/// <summary>
		/// Builds a reference plane through the instance point that contains the rotated vector and
		/// the rotated cross axis, so its normal follows the rotated instance normal.
		/// mappingRotateMatrix arrives as Identity from the caller and is replaced only when a
		/// mapping item exists; the caller later reports it as the rotation used.
		/// </summary>
		private DB.ReferencePlane RevitCreate_CreateReferencePlane(DB.Document document, ImportMappingPartsItem mappingPartsItem, ref Matrix mappingRotateMatrix)
		{
			if (mappingPartsItem != null)
			{
				mappingRotateMatrix = GetMappingMatrix(mappingPartsItem);
			}
			Point normal = revitPartsInstance.Normal * mappingRotateMatrix;
			Point vector = revitPartsInstance.Vector * mappingRotateMatrix;

			Point cross = DotCAD.Math.Point.Cross(normal, vector).UnitVector();

			DB.XYZ xyz0 = GeometryUtils.CreateXYZ(revitPartsInstance.Point) * Constants.MmToFeet;
			// The second point is the instance point plus the direction vector; only the direction
			// of that offset matters for defining the plane.
			DB.XYZ xyz1 = xyz0 + GeometryUtils.CreateXYZ(vector);
			DB.XYZ cross_xyz = GeometryUtils.CreateXYZ(cross);

			// The plane is created in the document's active view.
			DB.ReferencePlane referencePlane = document.Create.NewReferencePlane(xyz1, xyz0, cross_xyz, document.ActiveView);
			return referencePlane;
		}

		/// <summary>
		/// Tries to build a real Revit fitting between already-created route curves. It returns
		/// null whenever the part is not a fitting kind, its neighbours cannot be resolved, the
		/// route type disallows fittings, or creation fails; the caller then falls back to a family
		/// instance. On success it snaps the connected curve ends to the fitting's connectors,
		/// registers skipped flanges and this element as created, and returns the fitting.
		/// </summary>
		private DB.FamilyInstance RevitCreate_CreateFitting(ImportDocumentContents contents, DB.Document document, out bool isFitting)
		{
			isFitting = false;

			// Debug設定が続行不能場合
			if (ImportSettings.StaticSettings.DebugAllAutoFamily) return null;

			//--- 取り込み対象かどうかの判定 ---
			DB.PartType partType = DB.PartType.Undefined;

			RevitMEPFamily revitMEPFamily = contents.Contents.MEPFamilies[MEPFamilyID];
			if (revitMEPFamily == null) return null;

			string typeText = "";
			// PartTypes keyed by MEPTypeID takes priority; the family's single PartType is used
			// when the type is missing.
			if (!revitMEPFamily.PartTypes.TryGetValue(MEPTypeID, out typeText))
			{
				typeText = revitMEPFamily.PartType;     // 外部ファミリにないが取込時にScanningされているケース
			}
			partType = StringConvert.ToEnum<DB.PartType>(typeText);

			// Suffix tests let any PartType name ending in these words count as a fitting of that
			// kind.
			bool isCap = partType.ToString().EndsWith("Cap");
			bool isElbow = partType.ToString().EndsWith("Elbow");
			bool isTee = partType.ToString().EndsWith("Tee");
			bool isCross = partType.ToString().EndsWith("Cross");
			bool isUnion = partType.ToString().EndsWith("Union");
			bool isTransition = partType.ToString().EndsWith("Transition");
			bool isSpudAdjustable = partType.ToString().EndsWith("SpudAdjustable");
			bool isTapAdjustable = partType.ToString().EndsWith("TapAdjustable");

			if (!isCap && !isElbow && !isTee && !isCross && !isUnion && !isTransition && !isSpudAdjustable && !isTapAdjustable) return null;

			isFitting = true;   // 管継手と判定済

			//--- 配管の取得 ---
			DB.Connector[] routeConnectors = new DB.Connector[4];

			RevitConnectors connectors = this.Connectors;
			if (connectors == null) return null;

			// Filled by GetNextLinkageForSkipFlange with the flanges passed over while finding the
			// real neighbour. These are registered as created only after the fitting succeeds.
			List<int> flangeElementIDs = new List<int>();

			DB.MEPCurve elementAtPipeInsulation = null;

			// 継手から接続する配管の取得
			foreach (RevitConnector revitConnector in connectors)
			{
				// 継手の接続部分をの取得
				RevitConnectorLinkage revitConnectorLinkage;
				// Connectors with no linkage record are skipped; they do not abort the fitting.
				if (!contents.Contents.ConnectorLinkages.TryGetValue(revitConnector.ID, out revitConnectorLinkage)) continue;

				// 継手の相手が配管かどうか
				RevitConnectorLinkage nextLinkage = ImportDocumentConnector.GetNextLinkageForSkipFlange(contents.Contents, revitConnectorLinkage, flangeElementIDs);
				// A linked connector whose next element cannot be resolved aborts the whole
				// fitting attempt.
				if (nextLinkage == null) return null;

				RevitElement nextElement = contents.Contents.Elements[nextLinkage.NextElementID];
				if (nextElement != null)
				{
					RevitConnector nextConnector = nextElement.Connectors[nextLinkage.NextConnectorID]; // 継手に接続される部品のコネクタ
					if (nextConnector != null)
					{
						// A wedge neighbour is not a route end. Its created MEPCurve is kept as
						// the host for a tap and is not added to routeConnectors.
						if (nextConnector.IsWedge)
						{
							DB.Element createdElement = contents.GetCreatedElement(document, nextElement.ID);
							if (createdElement != null && createdElement is DB.MEPCurve)
							{
								elementAtPipeInsulation = createdElement as DB.MEPCurve;
							}
						}
						else
						{
							DB.Connector connector = contents.FindElementConnector(document, nextConnector);
							if (connector != null)
							{
								for (int i = 0; i < 4; i++)
								{
									if (routeConnectors[i] == null)
									{
										routeConnectors[i] = connector;
										break;
									}
								}
							}
						}
					}
				}
			}

			// Connectors fill slots from index 0, so an empty first slot means no route connector
			// was found at all.
			if (routeConnectors[0] == null) return null;

			// mepCurve と mepCurveType の取得
			DB.Element element = null;
			DB.MEPCurveType mepCurveType = null;
			// Scans the slots until an owner with an MEPCurveType is found. That type's fitting
			// settings are the ones swapped temporarily by the create helpers.
			for (int i = 0; i < 4 && (element == null || mepCurveType == null); i++)
			{
				if (routeConnectors[i] == null) continue;

				element = routeConnectors[i].Owner;
				if (element != null)
				{
					// 配管のタイプを取得
					mepCurveType = document.GetElement(element.GetTypeId()) as DB.MEPCurveType;
				}
			}
			if (element == null || mepCurveType == null) return null;

			// With a mapping, the mapped symbol is forced as the fitting type. Without one, the
			// route type's subset mapping must allow type fittings, or the attempt stops. If no
			// route type ID or record is found, creation continues with whatever fittings the
			// curve type already has.
			DB.FamilySymbol mappingFamilySymbol = contents.GetMappingFamilySymbol(document, this, out var mappingPartsItem);
			if (mappingFamilySymbol == null || mappingPartsItem == null)
			{
				int mepRouteTypeID = contents.FindMEPRouteTypeIDForFitting(this);
				if (mepRouteTypeID != 0)
				{
					RevitMEPRouteType revitMEPRouteType;
					if (contents.Contents.MEPRouteTypes.TryGetValue(mepRouteTypeID, out revitMEPRouteType))
					{
						ImportMappingSubSetItem subSetItem = ImportSettings.ImportMapping.GetSubSetMappingItem(revitMEPRouteType.BunruiGroupKey, revitMEPRouteType.Name);
						if (subSetItem == null || !subSetItem.UseTypeFitting)
						{
							return null;
						}
					}
				}
			}

			// Type parameters are written and committed before the create transaction opens, for
			// the same reason as in CreateRevitElement.
			if (mappingFamilySymbol != null && mappingPartsItem != null)
			{
				// マッピング型式パラメータ設定
				DB.Transaction transaction = new DB.Transaction(document);
				try
				{
					transaction.Start("SetParameter");

					// Revit組込ファミリの影響ないプリプロセッサを指定
					DB.FailureHandlingOptions failureOptions = transaction.GetFailureHandlingOptions();
					failureOptions.SetClearAfterRollback(true);
					failureOptions.SetFailuresPreprocessor(new DeleteElementFailuresPreprocessor(Get()));
					transaction.SetFailureHandlingOptions(failureOptions);

					// マッピング型式パラメータを設定
					mappingFamilySymbol = contents.ParametersManager.SetMappingParameterToFamilySymbol(mappingFamilySymbol, this, mappingPartsItem.TypeParameters, false);

					transaction.Commit();
					transaction = null;
				}
				catch (Exception ex)
				{
					throw ex;
				}
				finally
				{
					if (transaction != null) transaction.RollBack();
				}
			}

			// 管継手インスタンスの生成
			DB.FamilyInstance familyInstance = null;
			DB.Transaction transactionCreate = new DB.Transaction(document);
			try
			{
				transactionCreate.Start("Create");

				// Revit組込ファミリの影響ないプリプロセッサを指定
				DB.FailureHandlingOptions failureOptions = transactionCreate.GetFailureHandlingOptions();
				failureOptions.SetClearAfterRollback(true);
				failureOptions.SetFailuresPreprocessor(new DeleteElementFailuresPreprocessor());
				transactionCreate.SetFailureHandlingOptions(failureOptions);

				// The number of filled slots picks the fitting. Four gives a cross, three a tee,
				// two either a straight piece (union or transition) or an elbow, and one a tap,
				// but only when a wedge host curve was found.
				Point ld = ImportDocumentConnector.GetVector(routeConnectors[0]); // 始点
				if (routeConnectors[1] != null)
				{
					Point d1 = ImportDocumentConnector.GetVector(routeConnectors[1]); // 終点
					if (routeConnectors[2] != null)
					{
						Point d2 = ImportDocumentConnector.GetVector(routeConnectors[2]); // 終点
						if (routeConnectors[3] != null)
						{
							familyInstance = RevitCreate_CreateFittingCross(contents, document, routeConnectors, mepCurveType, mappingFamilySymbol);
						}
						else
						{
							familyInstance = RevitCreate_CreateFittingTee(contents, document, routeConnectors, mepCurveType, mappingFamilySymbol);
						}
					}
					else
					{
						// Two ends pointing in opposite directions, with a dot product near −1
						// such as (1,0,0) against (−1,0,0), form a straight run. Any other angle
						// gets an elbow.
						if (Calc.IsNearValue(Point.Dot(ld, d1), -1))
						{
							// フランジは除外済
							isTransition = routeConnectors[0].Shape != routeConnectors[1].Shape;
							if (!isTransition)
							{
								switch (routeConnectors[0].Shape)
								{
									case DB.ConnectorProfileType.Round:
										isTransition = !Calc.IsNearValue(routeConnectors[0].Radius * DesignContents.UnitInMillimeter, routeConnectors[1].Radius * DesignContents.UnitInMillimeter);
										break;
									case DB.ConnectorProfileType.Rectangular:
									case DB.ConnectorProfileType.Oval:
										isTransition = !Calc.IsNearValue(routeConnectors[0].Width * DesignContents.UnitInMillimeter, routeConnectors[1].Width * DesignContents.UnitInMillimeter) || !Calc.IsNearValue(routeConnectors[0].Height * DesignContents.UnitInMillimeter, routeConnectors[1].Height * DesignContents.UnitInMillimeter);
										break;
								}
							}
							if (isTransition)
							{
								familyInstance = RevitCreate_CreateFittingTransition(contents, document, routeConnectors, mepCurveType, mappingFamilySymbol);
							}
							else
							{
								familyInstance = RevitCreate_CreateFittingUnion(contents, document, routeConnectors, mepCurveType, mappingFamilySymbol);
							}
						}
						else
						{
							familyInstance = RevitCreate_CreateFittingElbow(contents, document, routeConnectors, mepCurveType, mappingFamilySymbol);
						}
					}
				}
				else
				{
					if (elementAtPipeInsulation != null)
					{
						familyInstance = RevitCreate_CreateFittingTapPerpendicular(contents, document, routeConnectors, elementAtPipeInsulation, mepCurveType, mappingFamilySymbol);
					}
				}

				// 管継手インスタンスが生成された場合
				if (familyInstance != null)
				{
					if (mappingPartsItem != null)
					{
						ImportParametersManager.SetMappingParameterToElement(familyInstance, this, mappingPartsItem.InstanceParameters);
					}

					// The commit happens only when a fitting exists; otherwise transactionCreate
					// stays set and the finally block rolls back.
					DB.TransactionStatus transactionStatus = transactionCreate.Commit();
					if (transactionStatus != DB.TransactionStatus.Committed)
					{
						familyInstance = null;
					}
					transactionCreate = null;
				}
			}
			catch (Exception)
			{
				// Any exception during creation is swallowed and turned into null, so the caller
				// falls back to placing a family instance.
				familyInstance = null;
			}
			finally
			{
				if (transactionCreate != null) transactionCreate.RollBack();
			}

			if (familyInstance == null) return null;

			// 配管作成後にコネクタを接続
			DB.Transaction transactionModify = new DB.Transaction(document);
			transactionModify.Start("Modify Route");

			DB.FailureHandlingOptions failureOptionsModify = transactionModify.GetFailureHandlingOptions();
			failureOptionsModify.SetClearAfterRollback(true);
			failureOptionsModify.SetFailuresPreprocessor(new DeleteElementFailuresPreprocessor());
			transactionModify.SetFailureHandlingOptions(failureOptionsModify);

			List<DB.Connector> fittingConnectors = ImportElement.GetConnectors(familyInstance);
			// Each fitting connector is paired with every route connector it is actually connected
			// to. The owning curve's matching end is then moved onto the fitting connector's
			// origin.
			foreach (DB.Connector fi_conn in fittingConnectors)
			{
				foreach (DB.Connector ri_conn in routeConnectors)
				{
					if (ri_conn == null) continue;
					if (!fi_conn.IsConnectedTo(ri_conn)) continue;

					// No.2165対策 接続された配管の端点を継手のコネクタ位置に補正する
					DB.LocationCurve lc = ri_conn.Owner.Location as DB.LocationCurve;
					if (lc == null) continue;

					DB.XYZ curveVector_0 = lc.Curve.GetEndPoint(0);
					DB.XYZ curveVector_1 = lc.Curve.GetEndPoint(1);

					// Only the end lying at the route connector's origin is replaced. If neither
					// end matches, the line is rebuilt with its original ends.
					if (curveVector_0.IsAlmostEqualTo(ri_conn.Origin)) curveVector_0 = fi_conn.Origin;
					else if (curveVector_1.IsAlmostEqualTo(ri_conn.Origin)) curveVector_1 = fi_conn.Origin;

					DB.Line line = DB.Line.CreateBound(curveVector_0, curveVector_1);
					lc.Curve = (DB.Curve)line;
				}
			}
			transactionModify.Commit();

			foreach (int elementID in flangeElementIDs)
			{
				RevitElement syrarioElement = contents.Contents.Elements[elementID];
				if (syrarioElement != null)
				{
					contents.AddFlangeElementCreatedDictionary(syrarioElement);
				}
			}

			// Registered as created only after the fitting and the curve edits have been
			// committed.
			contents.AddElementCreatedDictionary(Get(), familyInstance, true);

			return familyInstance;
		}

		/// <summary>
		/// Creates a cross from four route connectors. When the mapped family's part type ends in
		/// "Cross", the mapped symbol is temporarily made the curve type's cross fitting. For a
		/// type without a routing preference manager the Cross property is swapped; otherwise a
		/// rule is inserted at index 0, ahead of existing rules. The finally block undoes whichever
		/// change was made. If no mapped part type was read, partType stays at −1, whose name
		/// matches no suffix, so the curve type's own fittings are used.
		/// </summary>
		private DB.FamilyInstance RevitCreate_CreateFittingCross(ImportDocumentContents contents, DB.Document document, DB.Connector[] routeConnectors, DB.MEPCurveType mepCurveType, DB.FamilySymbol mappingFamilySymbol)
		{
			DB.PartType partType = (DB.PartType)(-1);

			//mappingFamilySymbol から取得できない場合は未定義のまま
			if (mappingFamilySymbol != null && mappingFamilySymbol.Family != null)
			{
				DB.Parameter parameter = mappingFamilySymbol.Family.get_Parameter(DB.BuiltInParameter.FAMILY_CONTENT_PART_TYPE);
				if (parameter != null)
				{
					partType = (DB.PartType)Enum.ToObject(typeof(DB.PartType), parameter.AsInteger());
				}
			}

			DB.RoutingPreferenceManager rpm = mepCurveType.RoutingPreferenceManager;
			bool isOldType = rpm == null;
			bool setFitting = false;

			DB.FamilyInstance familyInstance = null;
			//前回設定されていたタイプの退避必要
			DB.FamilySymbol oldType = null;

			//mappingFamilySymbol が指定されていてPartType が Cross の場合
			//mepCurve にmappingFamilySymbol を设定する
			if (mappingFamilySymbol != null && partType.ToString().EndsWith("Cross"))
			{
				//旧形式RCの場合
				if (isOldType)
				{
					//ルーティングタイプの退避
					oldType = mepCurveType.Cross;
					mepCurveType.Cross = mappingFamilySymbol;
					setFitting = true;
				}
				else
				{
					DB.RoutingPreferenceRule prefRule = new DB.RoutingPreferenceRule(mappingFamilySymbol.Id, "Temporary mapping setting");
					rpm.AddRule(DB.RoutingPreferenceRuleGroupType.Crosses, prefRule, 0);
					setFitting = true;
				}    
			}

			//前回設定されていたタイプの復元
			try
			{
				bool mf = false;
				//旧形式RCの場合の確認
				if (isOldType) mf = mepCurveType.Cross != null;
				else mf = rpm.GetNumberOfRules(DB.RoutingPreferenceRuleGroupType.Crosses) != 0;

				if (mf)
				{
					familyInstance = document.Create.NewCrossFitting(routeConnectors[0], routeConnectors[1], routeConnectors[2], routeConnectors[3]);
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				if (setFitting)
				{
					// 前回タイプに復帰処理
					if (isOldType) mepCurveType.Cross = oldType;
					else rpm.RemoveRule(DB.RoutingPreferenceRuleGroupType.Crosses, 0);
				}
			}
			return familyInstance;
		}

		/// <summary>
		/// Creates a tee by the same temporary swap scheme, using the Tee property or the Junctions
		/// rule group.
		/// </summary>
		private DB.FamilyInstance RevitCreate_CreateFittingTee(ImportDocumentContents contents, DB.Document document, DB.Connector[] routeConnectors, DB.MEPCurveType mepCurveType, DB.FamilySymbol mappingFamilySymbol)
		{
			DB.PartType partType = (DB.PartType)(-1);

			//mappingFamilySymbol から取得できない場合は未定義のまま
			if (mappingFamilySymbol != null && mappingFamilySymbol.Family != null)
			{
				DB.Parameter parameter = mappingFamilySymbol.Family.get_Parameter(DB.BuiltInParameter.FAMILY_CONTENT_PART_TYPE);
				if (parameter != null)
				{
					partType = (DB.PartType)Enum.ToObject(typeof(DB.PartType), parameter.AsInteger());
				}
			}

			DB.RoutingPreferenceManager rpm = mepCurveType.RoutingPreferenceManager;
			bool isOldType = rpm == null;
			bool setFitting = false;

			DB.FamilyInstance familyInstance = null;
			//前回設定されていたタイプの退避必要
			DB.FamilySymbol oldType = null;

			//mappingFamilySymbol が指定されていてPartType が Tee の場合
			//mepCurve にmappingFamilySymbol を设定する
			if (mappingFamilySymbol != null && partType.ToString().EndsWith("Tee"))
			{
				//旧形式RCの場合
				if (isOldType)
				{
					//ルーティングタイプの退避
					oldType = mepCurveType.Tee;
					mepCurveType.Tee = mappingFamilySymbol;
					setFitting = true;
				}
				else
				{
					DB.RoutingPreferenceRule prefRule = new DB.RoutingPreferenceRule(mappingFamilySymbol.Id, "Temporary mapping setting");
					rpm.AddRule(DB.RoutingPreferenceRuleGroupType.Junctions, prefRule, 0);
					setFitting = true;
				}    
			}

			//前回設定されていたタイプの復元
			try
			{
				bool mf = false;
				//旧形式RCの場合の確認
				if (isOldType) mf = mepCurveType.Tee != null;
				else mf = rpm.GetNumberOfRules(DB.RoutingPreferenceRuleGroupType.Junctions) != 0;

				if (mf)
				{
					Point d0 = ImportDocumentConnector.GetVector(routeConnectors[0]);
					Point d1 = ImportDocumentConnector.GetVector(routeConnectors[1]);
					Point d2 = ImportDocumentConnector.GetVector(routeConnectors[2]);

					// Picks the main run as the pair of connectors whose directions are parallel,
					// and passes the remaining one as the branch. For d0 = (1,0,0), d1 = (0,1,0)
					// and d2 = (−1,0,0), only p02 holds, so the call order is 0, 2, 1. If no pair
					// is parallel, no tee is created.
					bool p01 = Calc.IsNearValue(Math.Abs(Point.Dot(d0, d1)), 1);
					bool p02 = Calc.IsNearValue(Math.Abs(Point.Dot(d0, d2)), 1);
					bool p12 = Calc.IsNearValue(Math.Abs(Point.Dot(d1, d2)), 1);

					//メインと枝配管の組み合わせの順序を考慮
					if (p01) familyInstance = document.Create.NewTeeFitting(routeConnectors[0], routeConnectors[1], routeConnectors[2]);
					else if (p02) familyInstance = document.Create.NewTeeFitting(routeConnectors[0], routeConnectors[2], routeConnectors[1]);
					else if (p12) familyInstance = document.Create.NewTeeFitting(routeConnectors[1], routeConnectors[2], routeConnectors[0]);
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				if (setFitting)
				{
					// 前回タイプに復帰処理
					if (isOldType) mepCurveType.Tee = oldType;
					else rpm.RemoveRule(DB.RoutingPreferenceRuleGroupType.Junctions, 0);
				}
			}
			return familyInstance;
		}

		/// <summary>
		/// Creates an elbow from two route connectors. Ducts whose connector normals are not
		/// parallel take a separate path that swaps two elbow type parameters and restores them
		/// afterwards. All other cases use the same temporary cross-style swap with the Elbows rule
		/// group.
		/// </summary>
		private DB.FamilyInstance RevitCreate_CreateFittingElbow(ImportDocumentContents contents, DB.Document document, DB.Connector[] routeConnectors, DB.MEPCurveType mepCurveType, DB.FamilySymbol mappingFamilySymbol)
		{
			DB.PartType partType = (DB.PartType)(-1);

			//mappingFamilySymbol から取得できない場合は未定義のまま
			if (mappingFamilySymbol != null && mappingFamilySymbol.Family != null)
			{
				DB.Parameter parameter = mappingFamilySymbol.Family.get_Parameter(DB.BuiltInParameter.FAMILY_CONTENT_PART_TYPE);
				if (parameter != null)
				{
					partType = (DB.PartType)Enum.ToObject(typeof(DB.PartType), parameter.AsInteger());
				}
			}

			DB.RoutingPreferenceManager rpm = mepCurveType.RoutingPreferenceManager;
			bool isOldType = rpm == null;
			bool setFitting = false;

			DB.FamilyInstance familyInstance = null;
			//前回設定されていたタイプの退避必要
			DB.FamilySymbol oldType = null;

			// ダクトでコネクタの法線方向が平行でない場合はダクトエルボーとして生成
			Point normal0 = ImportDocumentConnector.GetNormal(routeConnectors[0]); // 始点
			Point normal1 = ImportDocumentConnector.GetNormal(routeConnectors[1]); // 終点

			// The category is compared with the duct curves category. Ducts whose connector
			// normals are not parallel go through the duct elbow type parameters instead of
			// routing preferences.
			bool ductElbow = ElementIdUtils.ToIntValue(mepCurveType.Category.Id) == (int)DB.BuiltInCategory.OST_DuctCurves
							&& (!Calc.IsNearValue(Math.Abs(Point.Dot(normal0, normal1)), 1));

			if (ductElbow)
			{
				// ダクトエルボーを生成
				DB.Parameter partType_Elbow_ID = mepCurveType.get_Parameter((DB.BuiltInParameter)(-1114388)); // "Duct Elbow"
				DB.Parameter partType_Elbow_Fabrication_ID = mepCurveType.get_Parameter((DB.BuiltInParameter)(-1114387)); // "Duct Elbow Fabrication"

				DB.FamilySymbol oldType_ID = null, oldType_Fabrication_ID = null;
				// Old values are read before overwriting and restored in the finally block, but
				// only when they resolve to a FamilySymbol.
				if (mappingFamilySymbol != null && partType.ToString().EndsWith("Elbow"))
				{
					oldType_ID = document.GetElement(partType_Elbow_ID.AsElementId()) as DB.FamilySymbol;
					oldType_Fabrication_ID = document.GetElement(partType_Elbow_Fabrication_ID.AsElementId()) as DB.FamilySymbol;
					partType_Elbow_ID.Set(mappingFamilySymbol.Id);
					partType_Elbow_Fabrication_ID.Set(mappingFamilySymbol.Id);
				}

				try
				{
					// This path checks only the Elbow property to decide whether a fitting can be
					// attempted.
					if (mepCurveType.Elbow != null)
					{
						// ファミリ型式違いの場合に対応できない
						familyInstance = document.Create.NewElbowFitting(routeConnectors[0], routeConnectors[1]);
					}
				}
				catch (Exception ex)
				{
					throw ex;
				}
				finally
				{
					if (oldType_ID != null)
					{
						partType_Elbow_ID.Set(oldType_ID.Id);
					}
					if (oldType_Fabrication_ID != null)
					{
						partType_Elbow_Fabrication_ID.Set(oldType_Fabrication_ID.Id);
					}
				}
			}
			else
			{

				//mappingFamilySymbol が指定されていてPartType が Elbow の場合
				//mepCurve にmappingFamilySymbol を设定する
				if (mappingFamilySymbol != null && partType.ToString().EndsWith("Elbow"))
				{
					//旧形式RCの場合
					if (isOldType)
					{
						//ルーティングタイプの退避
						oldType = mepCurveType.Elbow;
						mepCurveType.Elbow = mappingFamilySymbol;
						setFitting = true;
					}
					else
					{
						DB.RoutingPreferenceRule prefRule = new DB.RoutingPreferenceRule(mappingFamilySymbol.Id, "Temporary mapping setting");
						rpm.AddRule(DB.RoutingPreferenceRuleGroupType.Elbows, prefRule, 0);
						setFitting = true;
					}    
				}

				//前回設定されていたタイプの復元
				try
				{
					bool mf = false;
					//旧形式RCの場合の確認
					if (isOldType) mf = mepCurveType.Elbow != null;
					else mf = rpm.GetNumberOfRules(DB.RoutingPreferenceRuleGroupType.Elbows) != 0;

					if (mf)
					{
						// ファミリ型式違いの場合に対応できない
						familyInstance = document.Create.NewElbowFitting(routeConnectors[0], routeConnectors[1]);
					}
				}
				catch (Exception ex)
				{
					throw ex;
				}
				finally
				{
					if (setFitting)
					{
						// 前回タイプに復帰処理
						if (isOldType) mepCurveType.Elbow = oldType;
						else rpm.RemoveRule(DB.RoutingPreferenceRuleGroupType.Elbows, 0);
					}
				}
			}
			return familyInstance;
		}

		/// <summary>
		/// Creates a union between two opposite route ends, temporarily forcing the mapped symbol
		/// through the Union property or the Unions rule group, as the cross helper does.
		/// </summary>
		private DB.FamilyInstance RevitCreate_CreateFittingUnion(ImportDocumentContents contents, DB.Document document, DB.Connector[] routeConnectors, DB.MEPCurveType mepCurveType, DB.FamilySymbol mappingFamilySymbol)
		{
			DB.PartType partType = (DB.PartType)(-1);

			//mappingFamilySymbol から取得できない場合は未定義のまま
			if (mappingFamilySymbol != null && mappingFamilySymbol.Family != null)
			{
				DB.Parameter parameter = mappingFamilySymbol.Family.get_Parameter(DB.BuiltInParameter.FAMILY_CONTENT_PART_TYPE);
				if (parameter != null)
				{
					partType = (DB.PartType)Enum.ToObject(typeof(DB.PartType), parameter.AsInteger());
				}
			}

			DB.RoutingPreferenceManager rpm = mepCurveType.RoutingPreferenceManager;
			bool isOldType = rpm == null;
			bool setFitting = false;

			DB.FamilyInstance familyInstance = null;
			DB.FamilySymbol oldType = null;

			//mappingFamilySymbol が指定されていてPartType が Union の場合
			//mepCurve にmappingFamilySymbol を设定する
			if (mappingFamilySymbol != null && partType.ToString().EndsWith("Union"))
			{
				//旧形式RCの場合
				if (isOldType)
				{
					//ルーティングタイプの退避
					oldType = mepCurveType.Union;
					mepCurveType.Union = mappingFamilySymbol;
					setFitting = true;
				}
				else
				{
					DB.RoutingPreferenceRule prefRule = new DB.RoutingPreferenceRule(mappingFamilySymbol.Id, "Temporary mapping setting");
					rpm.AddRule(DB.RoutingPreferenceRuleGroupType.Unions, prefRule, 0);
					setFitting = true;
				}    
			}

			//前回設定されていたタイプの復元
			try
			{
				bool mf = false;
				//旧形式RCの場合の確認
				if (isOldType) mf = mepCurveType.Union != null;
				else mf = rpm.GetNumberOfRules(DB.RoutingPreferenceRuleGroupType.Unions) != 0;

				if (mf)
				{
					familyInstance = document.Create.NewUnionFitting(routeConnectors[0], routeConnectors[1]);
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				if (setFitting)
				{
					// 前回タイプに復帰処理
					if (isOldType) mepCurveType.Union = oldType;
					else rpm.RemoveRule(DB.RoutingPreferenceRuleGroupType.Unions, 0);
				}
			}
			return familyInstance;
		}

		/// <summary>
		/// Creates a transition between two opposite ends with different profile or size, using the
		/// same temporary swap through the Transition property or the Transitions rule group.
		/// </summary>
		private DB.FamilyInstance RevitCreate_CreateFittingTransition(ImportDocumentContents contents, DB.Document document, DB.Connector[] routeConnectors, DB.MEPCurveType mepCurveType, DB.FamilySymbol mappingFamilySymbol)
		{
			DB.PartType partType = (DB.PartType)(-1);

			//mappingFamilySymbol から取得できない場合は未定義のまま
			if (mappingFamilySymbol != null && mappingFamilySymbol.Family != null)
			{
				DB.Parameter parameter = mappingFamilySymbol.Family.get_Parameter(DB.BuiltInParameter.FAMILY_CONTENT_PART_TYPE);
				if (parameter != null)
				{
					partType = (DB.PartType)Enum.ToObject(typeof(DB.PartType), parameter.AsInteger());
				}
			}

			DB.RoutingPreferenceManager rpm = mepCurveType.RoutingPreferenceManager;
			bool isOldType = rpm == null;
			bool setFitting = false;

			DB.FamilyInstance familyInstance = null;
			DB.FamilySymbol oldType = null;

			//mappingFamilySymbol が指定されていてPartType が Transition の場合
			//mepCurve にmappingFamilySymbol を设定する
			if (mappingFamilySymbol != null && partType.ToString().EndsWith("Transition"))
			{
				//旧形式RCの場合
				if (isOldType)
				{
					//ルーティングタイプの退避
					oldType = mepCurveType.Transition;
					mepCurveType.Transition = mappingFamilySymbol;
					setFitting = true;
				}
				else
				{
					DB.RoutingPreferenceRule prefRule = new DB.RoutingPreferenceRule(mappingFamilySymbol.Id, "Temporary mapping setting");
					rpm.AddRule(DB.RoutingPreferenceRuleGroupType.Transitions, prefRule, 0);
					setFitting = true;
				}    
			}

			//前回設定されていたタイプの復元
			try
			{
				bool mf = false;
				//旧形式RCの場合の確認
				if (isOldType) mf = mepCurveType.Transition != null;
				else mf = rpm.GetNumberOfRules(DB.RoutingPreferenceRuleGroupType.Transitions) != 0;

				if (mf)
				{
					familyInstance = document.Create.NewTransitionFitting(routeConnectors[0], routeConnectors[1]);
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				if (setFitting)
				{
					// 前回タイプに復帰処理
					if (isOldType) mepCurveType.Transition = oldType;
					else rpm.RemoveRule(DB.RoutingPreferenceRuleGroupType.Transitions, 0);
				}
			}
			return familyInstance;
		}

		/// <summary>
		/// Creates a takeoff from the single route connector into the host curve found through the
		/// wedge neighbour. The mapped symbol is forced only when its part type name starts with
		/// "Tap". For types with routing preferences it shares the Junctions rule group with tees.
		/// </summary>
		private DB.FamilyInstance RevitCreate_CreateFittingTapPerpendicular(ImportDocumentContents contents, DB.Document document, DB.Connector[] routeConnectors, DB.MEPCurve mepCurve, DB.MEPCurveType mepCurveType, DB.FamilySymbol mappingFamilySymbol)
		{
			DB.PartType partType = (DB.PartType)(-1);

			//mappingFamilySymbol から取得できない場合は未定義のまま
			if (mappingFamilySymbol != null && mappingFamilySymbol.Family != null)
			{
				DB.Parameter parameter = mappingFamilySymbol.Family.get_Parameter(DB.BuiltInParameter.FAMILY_CONTENT_PART_TYPE);
				if (parameter != null)
				{
					partType = (DB.PartType)Enum.ToObject(typeof(DB.PartType), parameter.AsInteger());
				}
			}

			DB.RoutingPreferenceManager rpm = mepCurveType.RoutingPreferenceManager;
			bool isOldType = rpm == null;
			bool setFitting = false;

			DB.FamilyInstance familyInstance = null;
			DB.FamilySymbol oldType = null;

			//mappingFamilySymbol が指定されていてPartType が Tap の場合
			//mepCurve にmappingFamilySymbol を设定する
			if (mappingFamilySymbol != null && partType.ToString().StartsWith("Tap"))
			{
				//旧形式RCの場合
				if (isOldType)
				{
					//ルーティングタイプの退避
					oldType = mepCurveType.Tap;
					mepCurveType.Tap = mappingFamilySymbol;
					setFitting = true;
				}
				else
				{
					DB.RoutingPreferenceRule prefRule = new DB.RoutingPreferenceRule(mappingFamilySymbol.Id, "Temporary mapping setting");
					rpm.AddRule(DB.RoutingPreferenceRuleGroupType.Junctions, prefRule, 0);
					setFitting = true;
				}    
			}

			//前回設定されていたタイプの復元
			try
			{
				bool mf = false;
				//旧形式RCの場合の確認
				if (isOldType) mf = mepCurveType.Tap != null;
				else mf = rpm.GetNumberOfRules(DB.RoutingPreferenceRuleGroupType.Junctions) != 0;

				if (mf)
				{
					familyInstance = document.Create.NewTakeoffFitting(routeConnectors[0], mepCurve);
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				if (setFitting)
				{
					// 前回タイプに復帰処理
					if (isOldType) mepCurveType.Tap = oldType;
					else rpm.RemoveRule(DB.RoutingPreferenceRuleGroupType.Junctions, 0);
				}
			}
			return familyInstance;
		}

		/// <summary>
		/// Returns the source parts' bounding box placed in model space: rotated into the instance
		/// frame, then moved to the instance point. When the parts record is missing, it returns
		/// default(Box).
		/// </summary>
		public Box GetInstanceBoundingBox(ImportDocumentContents contents)
		{
			RevitParts revitParts = contents.Contents.GetParts(PartsID);
			if (revitParts == null) return default(Box);

			// 包絡矩形
			Box boundingBox = revitParts.BoundingBox;

			// インスタンスの平面回転
			boundingBox.Rotate(Matrix.FromPlane(revitPartsInstance.Normal, revitPartsInstance.Vector));

			// インスタンスの位置移動
			boundingBox.Move(revitPartsInstance.Point);

			return boundingBox;
		}
	}
}
