/*
 * Copies one property value of the part instance onto a family parameter, converting length values
 * from millimetres to feet.
 */
using Autodesk.Revit.DB;
using DotCAD.Math;
using SelveFen.Documents;
using SelveFen.Elements;

namespace SelveFen.UI.Import
{
    public class ImportSyrarioFamilyParameterMappingClassDefault : ImportSyrarioFamilyParameterMappingClass
    {
        public ImportSyrarioFamilyParameterMappingClassDefault()
            : base()
        {
        }

        public override bool ParameterToFamily(ImportSyrarioFamilyParameterMapping parameterMapping, RevitMEPFamily revitMEPFamily, RevitMEPPartsInstance revitMEPPartsInstance, FamilyInstance familyInstance, Parameter parameter)
        {
            // The check uses the requested property ID, before any of the fallbacks below.
            if (!ImportSyrarioFamilyParameterMappingClass.IsAppropriateParameter(parameterMapping.SyrarioPropertyID, parameter))
                return false;

            RevitParameter revitParameter = revitMEPPartsInstance.Parameters[parameterMapping.SyrarioPropertyID];
            if (revitParameter == null)
            {
                // Only the three sleeve nominal size IDs have a fallback, each to the matching
                // outer size property. Any other missing property returns false.
                if (parameterMapping.SyrarioPropertyID == "Route.SleeveNominalDiameterSize")
                    revitParameter = revitMEPPartsInstance.Parameters["Route.DiameterOutSide"];
                else if (parameterMapping.SyrarioPropertyID == "Route.SleeveNominalDiameterWidthSize")
                    revitParameter = revitMEPPartsInstance.Parameters["Route.WidthOutSide"];
                else if (parameterMapping.SyrarioPropertyID == "Route.SleeveNominalDiameterHeightSize")
                    revitParameter = revitMEPPartsInstance.Parameters["Route.HeightOutSide"];

                if (revitParameter == null)
                    return false;
            }

            // Example: a Length parameter given "150" is parsed to 150 and multiplied by
            // Constants.MmToFeet. Other data types receive the raw string.
            if (parameter.Definition.GetDataType() == SpecTypeId.Length)
            {
                double value = StringConvert.ToDouble(revitParameter.Value);
                value *= Constants.MmToFeet;

                parameter.Set(value);
            }
            else
            {
                parameter.Set(revitParameter.Value);
            }
            // True is returned once Set has been called, whatever Set itself reports.
            return true;
        }
    }
}
