/*
 * Translates between Revit parameter group identifiers and BuiltInParameterGroup enum names in
 * both directions. Initialize builds two lookup tables once, under a lock: ForgeTypeId string to
 * enum name, and enum name to ForgeTypeId. The two Find methods call Initialize first, so callers
 * need no setup step. Lookups that miss return an empty string or an empty ForgeTypeId, never
 * null.
 */
using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;

namespace SelveFen
{
    /// <summary>
    /// Revitの列挙型のユーティリティクラス
    /// Translates between a parameter group's ForgeTypeId and the name of its BuiltInParameterGroup
    /// (such as "PG_CONSTRAINTS"), which is how the SyrarioLink file and the settings files name
    /// a group.
    /// </summary>
    public static class RevitEnumUtils
    {
        private static readonly object lockObject = new object();
        /// <summary>
        /// Keyed by ForgeTypeId.TypeId. When several enum values map to the same TypeId, the first
        /// in enum order is kept.
        /// </summary>
        private static Dictionary<string, string> groupNames = null;
        /// <summary>
        /// Keyed by the enum value's ToString name, for example "PG_CONSTRAINTS".
        /// </summary>
        private static Dictionary<string, ForgeTypeId> groupTypeIds = null;

        /// <summary>
        /// 初期化
        /// Builds the tables once from Revit's own mapping of every BuiltInParameterGroup.
        /// </summary>
        public static void Initialize()
        {
            lock (lockObject)
            {
                // A non-null table means a build has finished. The fields are assigned only after
                // the loop completes, so an exception thrown mid-build leaves them null and the
                // next call starts over.
                if (groupNames != null)
                {
                    return;
                }
                Dictionary<string, string> names = new Dictionary<string, string>();
                Dictionary<string, ForgeTypeId> typeIds = new Dictionary<string, ForgeTypeId>();
                foreach (BuiltInParameterGroup group in Enum.GetValues(typeof(BuiltInParameterGroup)))
                {
                    if (group == BuiltInParameterGroup.INVALID)
                    {
                        continue;
                    }
                    ForgeTypeId typeId;
                    try
                    {
                        // Groups that Revit refuses to map throw ArgumentException. They are
                        // skipped and stay out of both tables.
                        typeId = ParameterUtils.GetParameterGroupTypeId(group);
                    }
                    catch (Autodesk.Revit.Exceptions.ArgumentException)
                    {
                        continue;
                    }
                    if (typeId == null)
                    {
                        continue;
                    }
                    string name = group.ToString();
                    string key = typeId.TypeId ?? string.Empty;
                    // The guard keeps the first name for a shared TypeId, so
                    // FindBuiltInParameterGroup returns a stable answer.
                    if (!names.ContainsKey(key))
                    {
                        names[key] = name;
                    }
                    typeIds[name] = typeId;
                }
                groupNames = names;
                groupTypeIds = typeIds;
            }
        }

        /// <summary>
        /// パラメータグループの名前を探す
        /// </summary>
        /// <param name="groupTypeId">パラメータグループ</param>
        /// <returns>BuiltInParameterGroupの名前。見つからないときは空文字</returns>
        public static string FindBuiltInParameterGroup(ForgeTypeId groupTypeId)
        {
            Initialize();
            string name;
            if (groupTypeId != null && groupNames.TryGetValue(groupTypeId.TypeId ?? string.Empty, out name))
            {
                return name;
            }
            return string.Empty;
        }

        /// <summary>
        /// パラメータグループを探す
        /// </summary>
        /// <param name="builtInParameterGroup">BuiltInParameterGroupの名前</param>
        /// <returns>パラメータグループ。見つからないときは空のForgeTypeId（その他のグループ）</returns>
        public static ForgeTypeId FindGroupTypeId(string builtInParameterGroup)
        {
            Initialize();
            ForgeTypeId typeId;
            // A null or unknown name, for example "PG_NOT_A_GROUP", falls through to a new empty
            // ForgeTypeId rather than null.
            if (builtInParameterGroup != null && groupTypeIds.TryGetValue(builtInParameterGroup, out typeId))
            {
                return typeId;
            }
            return new ForgeTypeId();
        }
    }
}
