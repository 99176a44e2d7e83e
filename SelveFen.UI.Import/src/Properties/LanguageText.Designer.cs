namespace SelveFen.UI.Import.Properties
{
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class LanguageText
    {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal LanguageText()
        {
        }

        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SelveFen.UI.Import.LanguageText", typeof(LanguageText).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての検索リソースの現在のスレッドの CurrentUICulture
        ///   プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string Import_ErrorMessage01
        {
            get
            {
                return ResourceManager.GetString("Import.ErrorMessage01", resourceCulture);
            }
        }

        internal static string Import_ErrorMessage02
        {
            get
            {
                return ResourceManager.GetString("Import.ErrorMessage02", resourceCulture);
            }
        }

        internal static string Import_ErrorMessage03
        {
            get
            {
                return ResourceManager.GetString("Import.ErrorMessage03", resourceCulture);
            }
        }

        internal static string Import_ErrorMessage04
        {
            get
            {
                return ResourceManager.GetString("Import.ErrorMessage04", resourceCulture);
            }
        }

        internal static string Import_ErrorMessage05
        {
            get
            {
                return ResourceManager.GetString("Import.ErrorMessage05", resourceCulture);
            }
        }

        internal static string Import_ErrorMessage06
        {
            get
            {
                return ResourceManager.GetString("Import.ErrorMessage06", resourceCulture);
            }
        }

        internal static string Import_ErrorMessage07
        {
            get
            {
                return ResourceManager.GetString("Import.ErrorMessage07", resourceCulture);
            }
        }

        internal static string Import_ErrorMessage08
        {
            get
            {
                return ResourceManager.GetString("Import.ErrorMessage08", resourceCulture);
            }
        }

        internal static string Import_ErrorMessage09
        {
            get
            {
                return ResourceManager.GetString("Import.ErrorMessage09", resourceCulture);
            }
        }

        internal static string Import_ErrorMessage10
        {
            get
            {
                return ResourceManager.GetString("Import.ErrorMessage10", resourceCulture);
            }
        }

        internal static string Import_ErrorMessage11
        {
            get
            {
                return ResourceManager.GetString("Import.ErrorMessage11", resourceCulture);
            }
        }

        internal static string Import_ErrorMessage12
        {
            get
            {
                return ResourceManager.GetString("Import.ErrorMessage12", resourceCulture);
            }
        }

        internal static string Import_ErrorMessage13
        {
            get
            {
                return ResourceManager.GetString("Import.ErrorMessage13", resourceCulture);
            }
        }

        internal static string Import_ErrorMessage14
        {
            get
            {
                return ResourceManager.GetString("Import.ErrorMessage14", resourceCulture);
            }
        }

        internal static string Import_ErrorMessage15
        {
            get
            {
                return ResourceManager.GetString("Import.ErrorMessage15", resourceCulture);
            }
        }

        internal static string Import_ErrorMessage16
        {
            get
            {
                return ResourceManager.GetString("Import.ErrorMessage16", resourceCulture);
            }
        }

        internal static string Import_Filter01
        {
            get
            {
                return ResourceManager.GetString("Import.Filter01", resourceCulture);
            }
        }

        internal static string Import_Information01
        {
            get
            {
                return ResourceManager.GetString("Import.Information01", resourceCulture);
            }
        }

        internal static string Import_Name01
        {
            get
            {
                return ResourceManager.GetString("Import.Name01", resourceCulture);
            }
        }

        internal static string Import_Name02
        {
            get
            {
                return ResourceManager.GetString("Import.Name02", resourceCulture);
            }
        }

        internal static string Import_Title01
        {
            get
            {
                return ResourceManager.GetString("Import.Title01", resourceCulture);
            }
        }

        internal static string ImportFamilyManufacturer_ParameterName01
        {
            get
            {
                return ResourceManager.GetString("ImportFamilyManufacturer.ParameterName01", resourceCulture);
            }
        }

        internal static string ImportFamilyManufacturer_ParameterName01CN
        {
            get
            {
                return ResourceManager.GetString("ImportFamilyManufacturer.ParameterName01CN", resourceCulture);
            }
        }

        internal static string ImportFamilyManufacturer_ParameterName01EN
        {
            get
            {
                return ResourceManager.GetString("ImportFamilyManufacturer.ParameterName01EN", resourceCulture);
            }
        }

        internal static string ImportFamilyManufacturer_ParameterName01JP
        {
            get
            {
                return ResourceManager.GetString("ImportFamilyManufacturer.ParameterName01JP", resourceCulture);
            }
        }

        internal static string ImportFamilyManufacturer_ProgressMessage01
        {
            get
            {
                return ResourceManager.GetString("ImportFamilyManufacturer.ProgressMessage01", resourceCulture);
            }
        }

        internal static string ImportFamilyManufacturer_ProgressMessage02
        {
            get
            {
                return ResourceManager.GetString("ImportFamilyManufacturer.ProgressMessage02", resourceCulture);
            }
        }

        internal static string ImportMappingDialog_Filter01
        {
            get
            {
                return ResourceManager.GetString("ImportMappingDialog.Filter01", resourceCulture);
            }
        }

        internal static string ImportMappingDialog_Message01
        {
            get
            {
                return ResourceManager.GetString("ImportMappingDialog.Message01", resourceCulture);
            }
        }

        internal static string ImportMappingDialog_Message02
        {
            get
            {
                return ResourceManager.GetString("ImportMappingDialog.Message02", resourceCulture);
            }
        }

        internal static string ImportMappingDialog_Name01
        {
            get
            {
                return ResourceManager.GetString("ImportMappingDialog.Name01", resourceCulture);
            }
        }

        internal static string ImportMappingDialog_Name02
        {
            get
            {
                return ResourceManager.GetString("ImportMappingDialog.Name02", resourceCulture);
            }
        }

        internal static string ImportMappingDialog_Name03
        {
            get
            {
                return ResourceManager.GetString("ImportMappingDialog.Name03", resourceCulture);
            }
        }

        internal static string ImportMappingDialog_Text01
        {
            get
            {
                return ResourceManager.GetString("ImportMappingDialog.Text01", resourceCulture);
            }
        }

        internal static string ImportMappingDialog_Text02
        {
            get
            {
                return ResourceManager.GetString("ImportMappingDialog.Text02", resourceCulture);
            }
        }

        internal static string ImportMappingDialog_Text03
        {
            get
            {
                return ResourceManager.GetString("ImportMappingDialog.Text03", resourceCulture);
            }
        }

        internal static string ImportMappingDialog_Text04
        {
            get
            {
                return ResourceManager.GetString("ImportMappingDialog.Text04", resourceCulture);
            }
        }

        internal static string ImportMappingDialog_Text05
        {
            get
            {
                return ResourceManager.GetString("ImportMappingDialog.Text05", resourceCulture);
            }
        }

        internal static string ImportMappingDialog_Text06
        {
            get
            {
                return ResourceManager.GetString("ImportMappingDialog.Text06", resourceCulture);
            }
        }

        internal static string ImportMappingFamilyDialog_ErrorMessage01
        {
            get
            {
                return ResourceManager.GetString("ImportMappingFamilyDialog.ErrorMessage01", resourceCulture);
            }
        }

        internal static string ImportMappingFamilyDialog_Name01
        {
            get
            {
                return ResourceManager.GetString("ImportMappingFamilyDialog.Name01", resourceCulture);
            }
        }

        internal static string ImportParametersSettingDialog_ErrorMessage01
        {
            get
            {
                return ResourceManager.GetString("ImportParametersSettingDialog.ErrorMessage01", resourceCulture);
            }
        }

        internal static string ImportParametersSettingDialog_FileName01
        {
            get
            {
                return ResourceManager.GetString("ImportParametersSettingDialog.FileName01", resourceCulture);
            }
        }

        internal static string ImportParametersSettingDialog_Filter01
        {
            get
            {
                return ResourceManager.GetString("ImportParametersSettingDialog.Filter01", resourceCulture);
            }
        }

        internal static string ImportParametersSettingDialog_NewParameterName
        {
            get
            {
                return ResourceManager.GetString("ImportParametersSettingDialog.NewParameterName", resourceCulture);
            }
        }

        internal static string ImportParametersSettingDialog_Title01
        {
            get
            {
                return ResourceManager.GetString("ImportParametersSettingDialog.Title01", resourceCulture);
            }
        }

        internal static string ImportParametersSettingDialog_Title02
        {
            get
            {
                return ResourceManager.GetString("ImportParametersSettingDialog.Title02", resourceCulture);
            }
        }

        internal static string ImportParametersSettingDialog_UnknownParameterName
        {
            get
            {
                return ResourceManager.GetString("ImportParametersSettingDialog.UnknownParameterName", resourceCulture);
            }
        }

        internal static string ImportViewScheduleParameterSettingDialog_FileName01
        {
            get
            {
                return ResourceManager.GetString("ImportViewScheduleParameterSettingDialog.FileName01", resourceCulture);
            }
        }

        internal static string ImportViewScheduleParameterSettingDialog_Filter01
        {
            get
            {
                return ResourceManager.GetString("ImportViewScheduleParameterSettingDialog.Filter01", resourceCulture);
            }
        }

        internal static string ImportViewScheduleParameterSettingDialog_Title01
        {
            get
            {
                return ResourceManager.GetString("ImportViewScheduleParameterSettingDialog.Title01", resourceCulture);
            }
        }

        internal static string ImportViewScheduleParameterSettingDialog_Title02
        {
            get
            {
                return ResourceManager.GetString("ImportViewScheduleParameterSettingDialog.Title02", resourceCulture);
            }
        }

        internal static string ProgressDialog_CreateTemplateMessage01
        {
            get
            {
                return ResourceManager.GetString("ProgressDialog.CreateTemplateMessage01", resourceCulture);
            }
        }

        internal static string ProgressDialog_Message01
        {
            get
            {
                return ResourceManager.GetString("ProgressDialog.Message01", resourceCulture);
            }
        }

        internal static string ProgressDialog_Message02
        {
            get
            {
                return ResourceManager.GetString("ProgressDialog.Message02", resourceCulture);
            }
        }

        internal static string ProgressDialog_Message03
        {
            get
            {
                return ResourceManager.GetString("ProgressDialog.Message03", resourceCulture);
            }
        }

        internal static string ProgressDialog_Message04
        {
            get
            {
                return ResourceManager.GetString("ProgressDialog.Message04", resourceCulture);
            }
        }

        internal static string ProgressDialog_Message05
        {
            get
            {
                return ResourceManager.GetString("ProgressDialog.Message05", resourceCulture);
            }
        }

        internal static string ProgressDialog_Message06
        {
            get
            {
                return ResourceManager.GetString("ProgressDialog.Message06", resourceCulture);
            }
        }

        internal static string ProgressDialog_Text01
        {
            get
            {
                return ResourceManager.GetString("ProgressDialog.Text01", resourceCulture);
            }
        }

        internal static string ProgressDialog_Text02
        {
            get
            {
                return ResourceManager.GetString("ProgressDialog.Text02", resourceCulture);
            }
        }

        internal static string SyrarioFamilies_ButtonText01
        {
            get
            {
                return ResourceManager.GetString("SyrarioFamilies.ButtonText01", resourceCulture);
            }
        }

        internal static string SyrarioFamilies_ButtonText02
        {
            get
            {
                return ResourceManager.GetString("SyrarioFamilies.ButtonText02", resourceCulture);
            }
        }

        internal static string SyrarioFamilies_Message01
        {
            get
            {
                return ResourceManager.GetString("SyrarioFamilies.Message01", resourceCulture);
            }
        }

        internal static string SyrarioFamilies_Title01
        {
            get
            {
                return ResourceManager.GetString("SyrarioFamilies.Title01", resourceCulture);
            }
        }
    }
}
