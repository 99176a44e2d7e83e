using System;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace SelveFen
{
    /// <summary>
    /// スキーマにフィールドを追加するコールバック
    /// </summary>
    /// <param name="schemaBuilder">スキーマビルダー</param>
    /// <returns>成功したらtrue</returns>
    public delegate bool SchemaAddFieldCallBack(SchemaBuilder schemaBuilder);

    /// <summary>
    /// 拡張ストレージのスキーマ
    /// Wraps an extensible storage schema of string fields: the schema with the given GUID is
    /// looked up, or built with the fields the callback adds, and values are read from and written
    /// to an element's entity of that schema.
    /// </summary>
    public class Schema
    {
        /// <summary>
        /// Revitのスキーマ
        /// </summary>
        private Autodesk.Revit.DB.ExtensibleStorage.Schema schema;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="guid">スキーマのGUID</param>
        /// <param name="name">スキーマ名</param>
        /// <param name="callBack">フィールドを追加するコールバック</param>
        public Schema(Guid guid, string name, SchemaAddFieldCallBack callBack)
        {
            this.schema = Autodesk.Revit.DB.ExtensibleStorage.Schema.Lookup(guid);
            if (this.schema == null)
            {
                SchemaBuilder schemaBuilder = new SchemaBuilder(guid);
                schemaBuilder.SetSchemaName(name);
                if (callBack != null && !callBack(schemaBuilder))
                {
                    throw new InvalidOperationException("The fields of schema " + name + " could not be added.");
                }
                this.schema = schemaBuilder.Finish();
            }
        }

        /// <summary>
        /// 値を取得する
        /// </summary>
        /// <param name="element">要素</param>
        /// <param name="fieldName">フィールド名</param>
        /// <param name="value">値</param>
        /// <returns>要素がこのスキーマの値を持っていたらtrue</returns>
        public bool GetValue(Element element, string fieldName, out string value)
        {
            value = null;
            if (element == null || this.schema.GetField(fieldName) == null)
            {
                return false;
            }
            Entity entity = element.GetEntity(this.schema);
            if (entity == null || !entity.IsValid())
            {
                return false;
            }
            value = entity.Get<string>(fieldName);
            return value != null;
        }

        /// <summary>
        /// 値を設定する
        /// The element's other fields of this schema keep their values.
        /// </summary>
        /// <param name="element">要素</param>
        /// <param name="fieldName">フィールド名</param>
        /// <param name="value">値</param>
        public void SetValue(Element element, string fieldName, string value)
        {
            Entity entity = element.GetEntity(this.schema);
            if (entity == null || !entity.IsValid())
            {
                entity = new Entity(this.schema);
            }
            entity.Set<string>(fieldName, value);
            element.SetEntity(entity);
        }
    }
}
