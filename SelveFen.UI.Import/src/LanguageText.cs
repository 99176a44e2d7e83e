/*
 * Declares empty nested classes, one per import-related screen or area, grouped under a single
 * outer class.
 */
namespace SelveFen.UI.Import
{
    public class LanguageText
    {
        public class Import
        {
        }
        public class ImportFamilyManufacturer
        {
        }

        public class ProgressDialog
        {
        }
        public class ImportMappingDialog
        {
        }
        public class ImportMappingFamilyDialog
        {
        }
        public class ImportParametersSettingDialog
        {
        }
        public class SyrarioFamilies
        {
        }
    }
}
