// Stand-in for Autodesk Revit's API (cannot run here): members SelveFen calls, plain but working.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.ExtensibleStorage
{

    /// <summary>A schema of named fields (held for the session).</summary>
    public partial class Schema : IDisposable
    {
        private static readonly Dictionary<Guid, Schema> registry = new Dictionary<Guid, Schema>();
        internal readonly List<Field> fields = new List<Field>();
        internal Schema(Guid guid, string name) { this.GUID = guid; this.SchemaName = name; }

        /// <summary>
        /// In Revit, GUID and SchemaName are public properties of Schema; here they are internal,
        /// so only this assembly can read them.
        /// </summary>
        internal Guid GUID { get; }
        internal string SchemaName { get; }
        public Field GetField(string fieldName) { return this.fields.FirstOrDefault(f => f.FieldName == fieldName); }

        public static Schema Lookup(Guid guid) { return registry.TryGetValue(guid, out var s) ? s : null; }
        internal static void Register(Schema schema) { registry[schema.GUID] = schema; }
        public void Dispose() { }
    }

    public partial class SchemaBuilder : IDisposable
    {
        private readonly Guid guid;
        private string name = string.Empty;
        private readonly List<FieldBuilder> fields = new List<FieldBuilder>();
        private bool finished;

        public SchemaBuilder(Guid guid)
        {
            if (Schema.Lookup(guid) != null) throw new Exceptions.ArgumentException("A schema with this GUID already exists.");
            this.guid = guid;
        }
        public SchemaBuilder SetSchemaName(string schemaName)
        {
            if (string.IsNullOrEmpty(schemaName) || !char.IsLetter(schemaName[0]) || !schemaName.All(c => char.IsLetterOrDigit(c) || c == '_')) throw new Exceptions.ArgumentException("The schema name is not valid.");
            this.name = schemaName; return this;
        }
        public FieldBuilder AddSimpleField(string fieldName, Type fieldType)
        {
            if (this.fields.Any(f => f.name == fieldName)) throw new Exceptions.ArgumentException("The field already exists.");
            var builder = new FieldBuilder(fieldName, fieldType);
            this.fields.Add(builder);
            return builder;
        }
        internal bool Ready() { return !this.finished && this.name.Length > 0; }
        public Schema Finish()
        {
            if (!this.Ready()) throw new Exceptions.InvalidOperationException("The schema has no name or is finished.");
            var schema = new Schema(this.guid, this.name);
            foreach (var f in this.fields) schema.fields.Add(new Field(f.name, f.type));
            Schema.Register(schema);
            this.finished = true;
            return schema;
        }
        public void Dispose() { }
    }

    public partial class FieldBuilder : IDisposable
    {
        internal readonly string name; internal readonly Type type;
        internal FieldBuilder(string name, Type type) { this.name = name; this.type = type; }
        /// <summary>
        /// The documentation text is ignored and not kept, whereas Revit stores it on the built
        /// field, where Field.Documentation returns it.
        /// </summary>
        public FieldBuilder SetDocumentation(string documentation) { return this; }
        public void Dispose() { }
    }

    public partial class Field : IDisposable
    {
        internal Field(string name, Type type) { this.FieldName = name; this.ValueType = type; }
        internal string FieldName { get; }
        internal Type ValueType { get; }
        public void Dispose() { }
    }

    /// <summary>Values of a schema's fields, stored on an element by SetEntity.</summary>
    public partial class Entity : IDisposable
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        internal Entity() { }
        public Entity(Schema schema) { this.Schema = schema; }
        internal Schema Schema { get; }
        public bool IsValid() { return this.Schema != null; }

        public FieldType Get<FieldType>(string fieldName) { return this.Get<FieldType>(this.FieldOf(fieldName)); }
        internal FieldType Get<FieldType>(Field field)
        {
            if (field.ValueType != typeof(FieldType)) throw new Exceptions.ArgumentException("The field is of another type.");
            return this.values.TryGetValue(field.FieldName, out var v) ? (FieldType)v : default(FieldType);
        }
        public void Set<FieldType>(string fieldName, FieldType value) { this.Set(this.FieldOf(fieldName), value); }
        internal void Set<FieldType>(Field field, FieldType value)
        {
            if (field.ValueType != typeof(FieldType)) throw new Exceptions.ArgumentException("The field is of another type.");
            this.values[field.FieldName] = value;
        }

        private Field FieldOf(string fieldName)
        {
            if (this.Schema == null) throw new Exceptions.InvalidOperationException("The entity is not valid.");
            return this.Schema.GetField(fieldName) ?? throw new Exceptions.ArgumentException("The schema has no field " + fieldName + ".");
        }

        internal Entity Copy() { var e = new Entity(this.Schema); foreach (var p in this.values) e.values[p.Key] = p.Value; return e; }
        internal IEnumerable<KeyValuePair<string, object>> Values { get { return this.values; } }
        internal void SetRaw(string fieldName, object value) { this.values[fieldName] = value; }
        public void Dispose() { }
    }
}
