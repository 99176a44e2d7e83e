using Autodesk.Revit.DB;
using System;
using System.Windows.Forms;

namespace SelveFen.UI.Import
{
    /// <summary>
    /// Holds one parameter's key, name, type, group and GUID, and compares them field by field
    /// rather than by reference.
    /// </summary>
    public class ImportFamilyManufacturerCacheParameterInfo
    {
        public string ParameterKey;
        // パラメーター名
        public string Name;
        // パラメーターの型
        public ForgeTypeId Type;
        // パラメーターのグループ
        public ForgeTypeId Group;
        // パラメーターのGUID
        public Guid Guid;
        /// <summary>
        /// Leaves every field at its default; Clone uses it before Copy fills the fields.
        /// </summary>
        public ImportFamilyManufacturerCacheParameterInfo()
        {
        }
        public ImportFamilyManufacturerCacheParameterInfo(
            string parameterKey,
            string name,
            ForgeTypeId type,
            ForgeTypeId group,
            Guid guid)
        {
            ParameterKey = parameterKey;
            Name = name;
            Type = type;
            Group = group;
            Guid = guid;
        }
        public override bool Equals(object obj)
        {
            if (obj is not ImportFamilyManufacturerCacheParameterInfo info)
                return false;
            if (ParameterKey != info.ParameterKey)
                return false;
            if (Name != info.Name)
                return false;
            // A null Type counts as an empty type id, so two null Types match, and a null Type
            // also matches one whose TypeId is empty.
            string thisTypeId = Type != null ? Type.TypeId : "";
            string infoTypeId = info.Type != null ? info.Type.TypeId : "";
            if (thisTypeId != infoTypeId)
                return false;
            // Groups are compared the same way, by TypeId, with null treated as empty.
            string thisGroupId = Group != null ? Group.TypeId : "";
            string infoGroupId = info.Group != null ? info.Group.TypeId : "";
            if (thisGroupId != infoGroupId)
                return false;
            if (Guid != info.Guid)
                return false;
            return true;
        }
        /// <summary>
        /// Overwrites all five fields from info, which must not be null.
        /// </summary>
        public void Copy(ImportFamilyManufacturerCacheParameterInfo info)
        {

            ParameterKey = info.ParameterKey;
            Name = info.Name;
            Type = info.Type;
            Group = info.Group;
            Guid = info.Guid;
        }
        /// <summary>
        /// Creates an empty instance and fills it through Copy, so the result Equals this one.
        /// </summary>
        public ImportFamilyManufacturerCacheParameterInfo Clone()
        {
            var info = new ImportFamilyManufacturerCacheParameterInfo();
            info.Copy(this);
            return info;
        }
    }
}
