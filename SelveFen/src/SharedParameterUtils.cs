/*
 * Adds a shared parameter to a project by writing its definition into a throwaway shared parameter
 * file in the temp folder, then binding that definition to the document's categories. For the
 * length of the call, the application's shared parameter file setting points at the temporary
 * file. The finally block sets it back and deletes the file on every way out, including the early
 * false return and exceptions. As a result, the user's own shared parameter file is not written by
 * this method.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace SelveFen
{
    /// <summary>
    /// 共有パラメータのユーティリティクラス
    /// </summary>
    public static class SharedParameterUtils
    {
        /// <summary>
        /// プロジェクトに共有パラメータを作成する
        /// Defines the shared parameter in a temporary shared parameter file (the user's own file
        /// is set back afterwards) and binds it to the given categories of the document. A
        /// parameter already bound is bound again with these categories. Needs an open
        /// transaction.
        /// </summary>
        /// <param name="uiApplication">UIアプリケーション</param>
        /// <param name="document">ドキュメント</param>
        /// <param name="guid">共有パラメータのGUID</param>
        /// <param name="name">パラメータ名</param>
        /// <param name="specTypeId">データの種類</param>
        /// <param name="groupTypeId">パラメータグループ</param>
        /// <param name="isInstance">インスタンスパラメータか（falseならタイプパラメータ）</param>
        /// <param name="categories">カテゴリ</param>
        /// <returns>バインドできたらtrue</returns>
        public static bool CreateSharedParameterOfProject(UIApplication uiApplication, Document document, Guid guid, string name,
            ForgeTypeId specTypeId, ForgeTypeId groupTypeId, bool isInstance, List<BuiltInCategory> categories)
        {
            Autodesk.Revit.ApplicationServices.Application application = uiApplication.Application;
            string originalFileName = application.SharedParametersFilename;
            // The "N" format gives 32 hex digits with no hyphens, so each parameter GUID gets its
            // own file name; two calls with the same GUID use the same path.
            string temporaryFileName = Path.Combine(Path.GetTempPath(), "SelveFen_" + guid.ToString("N") + ".txt");
            try
            {
                // Truncating to an empty file means a file left over from an earlier call cannot
                // already hold the group and definition created below.
                File.WriteAllText(temporaryFileName, string.Empty);
                application.SharedParametersFilename = temporaryFileName;
                DefinitionFile definitionFile = application.OpenSharedParameterFile();
                // The caller sees false when the file cannot be opened; the finally block still
                // restores the setting and removes the file.
                if (definitionFile == null)
                {
                    return false;
                }
                DefinitionGroup definitionGroup = definitionFile.Groups.Create("SelveFen");
                // The definition takes the caller's GUID, so the bound parameter is identified by
                // that GUID and not by a newly generated one.
                ExternalDefinitionCreationOptions options = new ExternalDefinitionCreationOptions(name, specTypeId);
                options.GUID = guid;
                Definition definition = definitionGroup.Definitions.Create(options);

                CategorySet categorySet = application.Create.NewCategorySet();
                foreach (BuiltInCategory builtInCategory in categories)
                {
                    // Categories that the document lacks, or that do not allow bound parameters,
                    // are skipped without notice; if none remain, the binding gets an empty set.
                    Category category = Category.GetCategory(document, builtInCategory);
                    if (category != null && category.AllowsBoundParameters)
                    {
                        categorySet.Insert(category);
                    }
                }
                ElementBinding binding = isInstance
                    ? (ElementBinding)application.Create.NewInstanceBinding(categorySet)
                    : (ElementBinding)application.Create.NewTypeBinding(categorySet);
                // Insert returns false when the definition is already bound; ReInsert then
                // replaces that binding with this category set and group.
                if (document.ParameterBindings.Insert(definition, binding, groupTypeId))
                {
                    return true;
                }
                return document.ParameterBindings.ReInsert(definition, binding, groupTypeId);
            }
            finally
            {
                // Restored first, before the delete, so the setting is back even if removing the
                // file fails.
                application.SharedParametersFilename = originalFileName;
                try
                {
                    // An IOException here, such as the file still being in use, is ignored; the
                    // method's result does not depend on the file being gone.
                    File.Delete(temporaryFileName);
                }
                catch (IOException)
                {
                }
            }
        }
    }
}
