/*
 * Chooses a value for a family-type parameter. It matches type names against a key built from a
 * backslash-separated classification path held in one part property.
 */
using Autodesk.Revit.DB;
using SelveFen.Documents;
using SelveFen.Elements;
using System;

namespace SelveFen.UI.Import
{
    public class ImportSyrarioFamilyParameterMappingClassSleevePurposeFullKey : ImportSyrarioFamilyParameterMappingClass
    {
        public ImportSyrarioFamilyParameterMappingClassSleevePurposeFullKey()
        {
        }

        public override bool ParameterToFamily(ImportSyrarioFamilyParameterMapping parameterMapping, RevitMEPFamily revitMEPFamily, RevitMEPPartsInstance revitMEPPartsInstance, FamilyInstance familyInstance, Parameter parameter)
        {
            RevitParameter revitParameter = revitMEPPartsInstance.Parameters[parameterMapping.SyrarioPropertyID];
            if (revitParameter == null || string.IsNullOrEmpty(revitParameter.Value))
                return false;

            // Example: "A\B－C\D" splits into A, B－C and D. B－C becomes "B - C", and the key is "A
            // - B - C". Fewer than three segments return false.
            string[] values = revitParameter.Value.Split('\\');
            if (values.Length < 3)
                return false;

            Family family = familyInstance.Symbol.Family;
            if (family == null)
                return false;

            // Family-type parameters report a category as their data type, so other parameters are
            // rejected here.
            if (!Category.IsBuiltInCategory(parameter.Definition.GetDataType()))
                return false;

            string level1 = values[0];
            string level2 = values[1];
            string level3 = values[2];

            // 空調－配管・空調－ダクトは「空調」にまとめる
            if (level2 == "空調－配管"||
                level2 == "空調－ダクト")
                level2 = "空調";

            level2 = level2.Replace("－", " - ");

            // 細目が「未定」の場合は、大分類、中分類の場合のみマッチする可能性があるため、細分類をクリアする
            if (level2 == "未定")
                level3 = "";

            // 大分類が「未定」の場合は、文字列が不正になるため、クリアする。
            if (level1 == "未定")
                level2 = "";

            // The key is level1 alone when level2 has been cleared, which happens when level1
            // equals the value checked above.
            string key = level1;
            if (!string.IsNullOrEmpty(level2))
                key += " - " + level2;

            // The candidates are the types the family allows for this parameter, and the first
            // whose Name equals the key is set. When nothing matches, the parameter is left
            // unchanged and true is still returned.
            foreach (ElementId elementID in family.GetFamilyTypeParameterValues(parameter.Id))
            {
                Element element = familyInstance.Document.GetElement(elementID);

                if (element.Name == key)
                {
                    parameter.Set(elementID);
                    break;
                }
            }
            return true;
        }
    }
}
