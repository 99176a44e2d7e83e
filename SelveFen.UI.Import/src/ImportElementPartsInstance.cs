/*
 * Turns one imported part placement into a Revit element, and works out the family name, type name
 * and category used for it. The placement data is read through revitElement cast to
 * RevitPartsInstance, while the part's geometry and name come from RevitContents by PartsID.
 * CreateRevitElement either places a FamilyInstance from a user family symbol or builds a
 * DirectShape from the part's mesh. Each path runs in its own transaction and clears its local
 * after Commit, so the finally block rolls back only work that was not committed. The static name
 * and category helpers use the MEP family record first and fall back to the part's own data.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using DotCAD.Math;
using SelveFen.Documents;
using SelveFen.Elements;
using Point = DotCAD.Math.Point;

namespace SelveFen.UI.Import
{
    public class ImportElementPartsInstance : ImportElement
    {
        public ImportElementPartsInstance()
            : base()
        {
        }

        /// <summary>
        /// Cast with as, so this is null when revitElement holds another element type, and each
        /// property below then throws NullReferenceException.
        /// </summary>
        protected RevitPartsInstance revitPartsInstance { get { return this.revitElement as RevitPartsInstance; } }

        public int PartsID { get { return this.revitPartsInstance.PartsID; } }
        public Point Point { get { return this.revitPartsInstance.Point; } }
        public Point Normal { get { return this.revitPartsInstance.Normal; } }
        public Point Vector { get { return this.revitPartsInstance.Vector; } }

        /// <summary>
        /// Returns null when no category can be found, when PartsID has no part, or when no shape
        /// is created. The first two checks run before any transaction starts.
        /// </summary>
        public DirectShape RevitCreateDirectShape(ImportDocumentContents contents, Document document)
        {
            // XYZ変数化
            XYZ offset = GeometryUtils.CreateXYZ(this.revitPartsInstance.Point) * Constants.MmToFeet;

            // カテゴリ
            Category category = document.Settings.Categories[(BuiltInCategory)System.Enum.ToObject(typeof(BuiltInCategory), this.revitElement.CategoryID)];
            if (category == null)
                category = document.Settings.Categories[BuiltInCategory.OST_GenericModel];
            if (category == null)
                return null;

            RevitParts revitParts = contents.Contents.GetParts(this.revitPartsInstance.PartsID);
            if (revitParts == null)
                return null;

            DirectShape directShape = null;

            // Revit処理
            Transaction transaction = new Transaction(document);
            try
            {
                // Transaction生成
                transaction.Start("Create");

                // 失敗設定
                FailureHandlingOptions failureHandlingOptions = transaction.GetFailureHandlingOptions();
                failureHandlingOptions.SetClearAfterRollback(true);
                failureHandlingOptions.SetFailuresPreprocessor(new DeleteElementFailuresPreprocessor(this.Get()));
                transaction.SetFailureHandlingOptions(failureHandlingOptions);

                // 生成
                directShape = DirectShape.CreateElement(document, category.Id);

                // ファミリの参照の設定
                if (directShape != null)
                {
                    // Naming, moving and rotating happen only when the mesh was appended. The
                    // commit below is outside this check, so the shape is still committed and
                    // returned when AppendGeometryToDirectShape returns false.
                    if (ImportGeometryPolygonMesh.AppendGeometryToDirectShape(directShape, revitParts))
                    {
                        directShape.Name = StringUtils.NormalizationRevitName(revitParts.Name);

                        // 移動・回転
                        if (directShape.Location != null)
                        {
                            // After this move, RotateElement turns the shape about the part's
                            // Point, using the frame built from Normal and Vector.
                            directShape.Location.Move(offset);

                            Matrix matrix = Matrix.FromPlane(this.revitPartsInstance.Normal, this.revitPartsInstance.Vector);

                            RotateElement(directShape, this.revitPartsInstance.Point, matrix);

                        }
                    }

                    // Commit runs only when a shape exists. Setting transaction to null keeps
                    // finally from rolling back committed work. When CreateElement gives null,
                    // finally rolls back and null is returned.
                    transaction.Commit();
                    transaction = null;
                }
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (transaction != null)
                    transaction.RollBack();
            }

            return directShape;
        }

        /// <summary>
        /// DebugPartsInstanceElementClass chooses the kind of element: FamilyInstance places the
        /// user family symbol found for this element, and any other value delegates to
        /// RevitCreateDirectShape.
        /// </summary>
        public override Autodesk.Revit.DB.Element CreateRevitElement(ImportDocumentContents contents, Document document)
        {
            if (ImportSettings.StaticSettings.DebugPartsInstanceElementClass == ImportSettingsPartsInstanceElementClass.FamilyInstance)
            {

                Level level = contents.GetLevel(this.revitElement.LevelID);

                ImportSyrarioFamilySetting familySetting = null;
                FamilySymbol familySymbol = contents.GetUserFamilySymbol(document, this, ref familySetting);

                FamilyInstance familyInstance = null;

                Transaction transaction = new Transaction(document);

                try
                {

                    // Transaction生成
                    transaction.Start("Create");

                    // 失敗設定
                    FailureHandlingOptions failureHandlingOptions = transaction.GetFailureHandlingOptions();
                    failureHandlingOptions.SetClearAfterRollback(true);
                    failureHandlingOptions.SetFailuresPreprocessor(new DeleteElementFailuresPreprocessor(this.Get()));
                    transaction.SetFailureHandlingOptions(failureHandlingOptions);

                    // Activate
                    if (!familySymbol.IsActive)
                        familySymbol.Activate();

                    Point location = this.revitPartsInstance.Point;
                    // The level elevation, scaled by DesignContents.UnitInMillimeter, is taken off
                    // Z before the millimetre-to-feet conversion, because the point is passed to
                    // NewFamilyInstance together with that level.
                    location.Z -= level.Elevation * DesignContents.UnitInMillimeter;

                    XYZ point = GeometryUtils.CreateXYZ(location) * Constants.MmToFeet;

                    familyInstance = document.Create.NewFamilyInstance(point, familySymbol, level, StructuralType.NonStructural);

                    if (familyInstance != null && familyInstance.Location != null)
                    {
                        Matrix matrix = Matrix.FromPlane(this.revitPartsInstance.Normal, this.revitPartsInstance.Vector);

                        RotateElement(familyInstance, this.revitPartsInstance.Point, matrix);
                    }

                    TransactionStatus status = transaction.Commit();

                    // Commit can finish without Committed status, for example when failure
                    // handling rolls back. In that case null is returned instead of an element
                    // that was not kept.
                    if (status != TransactionStatus.Committed)
                    {
                        familyInstance = null;
                    }

                    transaction = null;
                }
                catch (System.Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    if (transaction != null)
                        transaction.RollBack();
                }

                return familyInstance;
            }
            else
            {
                return this.RevitCreateDirectShape(contents, document);
            }
        }

        public static string GetFamilyName(ImportDocumentContents contents, ImportElementPartsInstance partsInstance)
        {
            return GetFamilyName(contents.Contents, partsInstance.revitPartsInstance);
        }

        /// <summary>
        /// Uses the MEP family's Name when the instance is a RevitMEPPartsInstance whose
        /// MEPFamilyID resolves, and otherwise the part's Name. The result is trimmed, normalized
        /// with NormalizationFileName, and replaced by "_" when empty. An MEP family with an empty
        /// Name still counts as found, so it gives "_" rather than the part name.
        /// </summary>
        public static string GetFamilyName(RevitContents contents, RevitPartsInstance partsInstance)
        {
            RevitParts parts = contents.GetParts(partsInstance.PartsID);

            string name = "";

            bool found = false;

            RevitMEPPartsInstance revitMEPPartsInstance = partsInstance as RevitMEPPartsInstance;
            if (revitMEPPartsInstance != null)
            {
                RevitMEPFamily mepFamily = contents.MEPFamilies[revitMEPPartsInstance.MEPFamilyID];
                if (mepFamily != null)
                {
                    name = mepFamily.Name;
                    found = true;
                }
            }

            if (!found)
            {
                // Falls back to the part name.
                if (!string.IsNullOrEmpty(parts.Name))
                    name = parts.Name;
            }

            // Example: a part named "  Pump A " with no MEP family becomes "Pump A" before
            // normalization, and a name of only spaces trims to empty and ends as "_".
            if (!string.IsNullOrEmpty(name))
                name = name.Trim();

            if (!string.IsNullOrEmpty(name))
                name = StringUtils.NormalizationFileName(name);

            if (string.IsNullOrEmpty(name))
                name = "_";

            return name;
        }

        public static string GetTypeName(ImportDocumentContents contents, ImportElementPartsInstance partsInstance)
        {
            return GetTypeName(contents.Contents, partsInstance.revitPartsInstance);
        }

        /// <summary>
        /// Same order as GetFamilyName, with three differences: the MEP branch looks up MEPTypeID
        /// in TypeNames, the result goes through NormalizationRevitName, and a missing part returns
        /// "" instead of "_".
        /// </summary>
        public static string GetTypeName(RevitContents contents, RevitPartsInstance partsInstance)
        {
            RevitParts parts = contents.GetParts(partsInstance.PartsID);
            if (parts == null)
                return "";

            string name = "";

            bool found = false;

            RevitMEPPartsInstance revitMEPPartsInstance = partsInstance as RevitMEPPartsInstance;
            if (revitMEPPartsInstance != null)
            {
                RevitMEPFamily mepFamily = contents.MEPFamilies[revitMEPPartsInstance.MEPFamilyID];
                if (mepFamily != null)
                {
                    // On a miss, TryGetValue sets name to null, so the part name is used. If that
                    // is also empty, the null reaches the IsNullOrEmpty checks and becomes "_".
                    found = mepFamily.TypeNames.TryGetValue(revitMEPPartsInstance.MEPTypeID, out name);
                }
            }

            if (!found)
            {
                if (!string.IsNullOrEmpty(parts.Name))
                    name = parts.Name;
            }

            if (!string.IsNullOrEmpty(name))
                name = name.Trim();

            if (!string.IsNullOrEmpty(name))
                name = StringUtils.NormalizationRevitName(name);

            if (string.IsNullOrEmpty(name))
                name = "_";

            return name;
        }

        public static BuiltInCategory GetFamilyCategory(ImportDocumentContents contents, ImportElementPartsInstance partsInstance, ImportMappingPartsItem mappingItem)
        {
            PartType partType;
            return GetFamilyCategory(contents, partsInstance, mappingItem, out partType);
        }

        public static BuiltInCategory GetFamilyCategory(ImportDocumentContents contents, ImportElementPartsInstance partsInstance, ImportMappingPartsItem mappingItem, out PartType partType)
        {
            return GetFamilyCategory(contents.Contents, partsInstance.revitPartsInstance, mappingItem, out partType);
        }

        public static BuiltInCategory GetFamilyCategory(RevitContents contents, RevitPartsInstance partsInstance, ImportMappingPartsItem mappingItem)
        {
            PartType partType;
            return GetFamilyCategory(contents, partsInstance, mappingItem, out partType);
        }

        /// <summary>
        /// The category comes from the mapping item's FamilyCategory, then the MEP family's
        /// CategoryID, then OST_MechanicalEquipment. partType is SwitchBoard only when the mapping
        /// gives OST_ElectricalEquipment. On the MEP path it comes from PartTypes for MEPTypeID. In
        /// every other case it is Undefined.
        /// </summary>
        public static BuiltInCategory GetFamilyCategory(RevitContents contents, RevitPartsInstance partsInstance, ImportMappingPartsItem mappingItem, out PartType partType)
        {
            BuiltInCategory builtInCategory = BuiltInCategory.INVALID;
            partType = PartType.Undefined;

            if (mappingItem != null)
            {
                builtInCategory = mappingItem.FamilyCategory;
                if (builtInCategory == BuiltInCategory.OST_ElectricalEquipment)
                {
                    partType = PartType.SwitchBoard;
                }
            }

            // Example: with no mapping item, or one whose FamilyCategory is INVALID, the MEP
            // family decides both outputs. An MEP CategoryID that converts to INVALID still ends
            // as OST_MechanicalEquipment.
            if (builtInCategory == BuiltInCategory.INVALID)
            {
                RevitMEPPartsInstance revitMEPPartsInstance = partsInstance as RevitMEPPartsInstance;
                if (revitMEPPartsInstance != null)
                {
                    RevitMEPFamily mepFamily = contents.MEPFamilies[revitMEPPartsInstance.MEPFamilyID];
                    if (mepFamily != null)
                    {
                        builtInCategory = (BuiltInCategory)System.Enum.ToObject(typeof(BuiltInCategory), mepFamily.CategoryID);

                        string strValue;
                        if (mepFamily.PartTypes.TryGetValue(revitMEPPartsInstance.MEPTypeID, out strValue))
                        {
                            partType = StringConvert.ToEnum<PartType>(strValue);
                        }
                        else
                        {
                            partType = PartType.Undefined;
                        }
                    }
                }
            }

            if (builtInCategory == BuiltInCategory.INVALID)
            {
                builtInCategory = BuiltInCategory.OST_MechanicalEquipment;
            }


            return builtInCategory;
        }
    }
}
