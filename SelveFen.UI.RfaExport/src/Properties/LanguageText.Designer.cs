namespace SelveFen.UI.RfaExport.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class LanguageText {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal LanguageText() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SelveFen.UI.RfaExport.LanguageText", typeof(LanguageText).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string PatternEmptyError {
            get {
                return ResourceManager.GetString("PatternEmptyError", resourceCulture);
            }
        }
        
        internal static string PatternExistError {
            get {
                return ResourceManager.GetString("PatternExistError", resourceCulture);
            }
        }
        
        internal static string RfaExport_CloseMessage01 {
            get {
                return ResourceManager.GetString("RfaExport.CloseMessage01", resourceCulture);
            }
        }
        
        internal static string RfaExport_CommitErrorMessage01 {
            get {
                return ResourceManager.GetString("RfaExport.CommitErrorMessage01", resourceCulture);
            }
        }
        
        internal static string RfaExport_ExportFileName01 {
            get {
                return ResourceManager.GetString("RfaExport.ExportFileName01", resourceCulture);
            }
        }
        
        internal static string RfaExport_ExportFilter01 {
            get {
                return ResourceManager.GetString("RfaExport.ExportFilter01", resourceCulture);
            }
        }
        
        internal static string RfaExport_ExportMessage01 {
            get {
                return ResourceManager.GetString("RfaExport.ExportMessage01", resourceCulture);
            }
        }
        
        internal static string RfaExport_ExportMessage02 {
            get {
                return ResourceManager.GetString("RfaExport.ExportMessage02", resourceCulture);
            }
        }
        
        internal static string RfaExport_ExportMessage03 {
            get {
                return ResourceManager.GetString("RfaExport.ExportMessage03", resourceCulture);
            }
        }
        
        internal static string RfaExport_ExportMessage04 {
            get {
                return ResourceManager.GetString("RfaExport.ExportMessage04", resourceCulture);
            }
        }
        
        internal static string RfaExport_ExportMessage05 {
            get {
                return ResourceManager.GetString("RfaExport.ExportMessage05", resourceCulture);
            }
        }
        
        internal static string RfaExport_ExportMessage06 {
            get {
                return ResourceManager.GetString("RfaExport.ExportMessage06", resourceCulture);
            }
        }
        
        internal static string RfaExport_ExportTitle01 {
            get {
                return ResourceManager.GetString("RfaExport.ExportTitle01", resourceCulture);
            }
        }
        
        internal static string RfaExport_GenericErrorMessage01 {
            get {
                return ResourceManager.GetString("RfaExport.GenericErrorMessage01", resourceCulture);
            }
        }
        
        internal static string RfaExport_ImportFamilyErrorMessage01 {
            get {
                return ResourceManager.GetString("RfaExport.ImportFamilyErrorMessage01", resourceCulture);
            }
        }
        
        internal static string RfaExport_ImportFamilySkipMessage01 {
            get {
                return ResourceManager.GetString("RfaExport.ImportFamilySkipMessage01", resourceCulture);
            }
        }
        
        internal static string RfaExport_LoadFamilyFilter01 {
            get {
                return ResourceManager.GetString("RfaExport.LoadFamilyFilter01", resourceCulture);
            }
        }
        
        internal static string RfaExport_LoadFamilyInformation01 {
            get {
                return ResourceManager.GetString("RfaExport.LoadFamilyInformation01", resourceCulture);
            }
        }
        
        internal static string RfaExport_LoadFamilyMessage01 {
            get {
                return ResourceManager.GetString("RfaExport.LoadFamilyMessage01", resourceCulture);
            }
        }
        
        internal static string RfaExport_LoadFamilyMessage02 {
            get {
                return ResourceManager.GetString("RfaExport.LoadFamilyMessage02", resourceCulture);
            }
        }
        
        internal static string RfaExport_LoadFamilyTitle01 {
            get {
                return ResourceManager.GetString("RfaExport.LoadFamilyTitle01", resourceCulture);
            }
        }
        
        internal static string RfaExport_ProjectMenu01 {
            get {
                return ResourceManager.GetString("RfaExport.ProjectMenu01", resourceCulture);
            }
        }
        
        internal static string RfaExport_SubComponentFilterFileExportTitle {
            get {
                return ResourceManager.GetString("RfaExport.SubComponentFilterFileExportTitle", resourceCulture);
            }
        }
        
        internal static string RfaExport_SubComponentFilterFileFilter {
            get {
                return ResourceManager.GetString("RfaExport.SubComponentFilterFileFilter", resourceCulture);
            }
        }
        
        internal static string RfaExport_SubComponentFilterFileImportTitle {
            get {
                return ResourceManager.GetString("RfaExport.SubComponentFilterFileImportTitle", resourceCulture);
            }
        }
        
        internal static string RfaExport_SubComponentFilterFileName01 {
            get {
                return ResourceManager.GetString("RfaExport.SubComponentFilterFileName01", resourceCulture);
            }
        }
    }
}
