/*
 * Base strategy for writing one mapped property onto one family instance parameter. Each subclass
 * is found at run time by reflection, using its MappingClassID suffix. ImportSyrarioFamilySettings
 * creates one instance per distinct ID, and ImportSyrarioFamilySetting calls ParameterToFamily for
 * parameters that match.
 */
using Autodesk.Revit.DB;
using DotCAD.Math;
using SelveFen.Documents;
using SelveFen.Elements;
using System;

namespace SelveFen.UI.Import
{
    public abstract class ImportSyrarioFamilyParameterMappingClass
    {
        public ImportSyrarioFamilyParameterMappingClass()
        {
        }

        /// <summary>
        /// Loads the class named ImportSyrarioFamilyParameterMappingClass plus mappingClassID, by
        /// reflection, from the add-in assembly. Returns null if it is missing or fails to
        /// construct.
        /// </summary>
        public static ImportSyrarioFamilyParameterMappingClass CreateImportSyrarioFamilyParameterMappingClass(string mappingClassID)
        {
            string assemblyName = "SelveFen.UI.Import";
            // For example, "Default" gives
            // SelveFen.UI.Import.ImportSyrarioFamilyParameterMappingClassDefault.
            string fullClassName = assemblyName + "." + "ImportSyrarioFamilyParameterMappingClass" + mappingClassID;

            ImportSyrarioFamilyParameterMappingClass mappingClass = null;

            try
            {
                // The DLL beside Application.AssemblyDirectory is loaded into the default
                // AssemblyLoadContext and searched for the full class name.
                string path = Application.AssemblyDirectory + "/" + assemblyName + ".dll";

                System.Reflection.Assembly assembly = System.Runtime.Loader.AssemblyLoadContext.Default.LoadFromAssemblyPath(path);

                Type type = assembly.GetType(fullClassName);

                // When GetType finds no such class it returns null, so CreateInstance throws and
                // the catch gives null. A type that does not derive from this class also ends as
                // null through the as cast.
                object instance = Activator.CreateInstance(type);

                mappingClass = instance as ImportSyrarioFamilyParameterMappingClass;

            }
            catch (Exception ex)
            {
                string s = ex.Message;

                mappingClass = null;
            }

            return mappingClass;
        }

        /// <summary>
        /// Only the two listed property IDs are checked, and they need a parameter whose data type
        /// is SpecTypeId.Length. Every other ID passes.
        /// </summary>
        protected static bool IsAppropriateParameter(string syrarioPropertyID, Parameter parameter)
        {
            //ファミリパラメータの単位情報と、Rebro物性値の単位情報が一致しない(この場合はそのパラメータの更新はスキップ)

            if (syrarioPropertyID == "Route.DiameterOutSide" ||
                syrarioPropertyID == "Route.Length")
            {
                if (parameter.Definition.GetDataType() != SpecTypeId.Length)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Returning true makes SetMappingParameterToElement stop trying further parameters with
        /// the same name.
        /// </summary>
        public abstract bool ParameterToFamily(ImportSyrarioFamilyParameterMapping parameterMapping, RevitMEPFamily revitMEPFamily, RevitMEPPartsInstance revitMEPPartsInstance, FamilyInstance familyInstance, Parameter parameter);
    }
}
