// Stand-in for Autodesk Revit's API (cannot run here): members SelveFen calls, plain but working.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>Base of the API's plain objects.</summary>
    public partial class APIObject : IDisposable
    {
        internal APIObject() { }
        public virtual bool IsReadOnly { get { return false; } }
        /// <summary>
        /// Dispose does nothing in this stub, while in Revit disposing an APIObject releases the
        /// native object behind it.
        /// </summary>
        public void Dispose() { }
    }

    /// <summary>The id of an element in a document (64-bit value).</summary>
    public partial class ElementId : IComparable<ElementId>, IEquatable<ElementId>
    {
        private readonly long value;

        public ElementId(int id) { this.value = id; }
        public ElementId(long id) { this.value = id; }
        internal ElementId(BuiltInCategory id) { this.value = (long)id; }
        internal ElementId(BuiltInParameter id) { this.value = (long)id; }

        public static ElementId InvalidElementId { get { return new ElementId(-1); } }
        public int IntegerValue { get { return (int)this.value; } }
        public long Value { get { return this.value; } }

        public int CompareTo(ElementId other) { return other is null ? 1 : this.value.CompareTo(other.value); }
        public bool Equals(ElementId other) { return !(other is null) && other.value == this.value; }
        public override bool Equals(object obj) { return this.Equals(obj as ElementId); }
        public override int GetHashCode() { return this.value.GetHashCode(); }
        public override string ToString() { return this.value.ToString(); }

        public static bool operator ==(ElementId a, ElementId b) { return a is null ? b is null : a.Equals(b); }
        public static bool operator !=(ElementId a, ElementId b) { return !(a == b); }
    }

    /// <summary>A forge type id (spec, group, unit) as a plain string.</summary>
    public partial class ForgeTypeId : IEquatable<ForgeTypeId>
    {
        public ForgeTypeId() { this.TypeId = string.Empty; }
        public ForgeTypeId(string typeId) { this.TypeId = typeId ?? string.Empty; }
        public string TypeId { get; }
        public bool Equals(ForgeTypeId other) { return !(other is null) && other.TypeId == this.TypeId; }
        public override bool Equals(object obj) { return this.Equals(obj as ForgeTypeId); }
        public override int GetHashCode() { return this.TypeId.GetHashCode(); }
        public override string ToString() { return this.TypeId; }
        public static bool operator ==(ForgeTypeId a, ForgeTypeId b) { return a is null ? b is null : a.Equals(b); }
        public static bool operator !=(ForgeTypeId a, ForgeTypeId b) { return !(a == b); }
    }

    public static partial class SpecTypeId
    {
        public static ForgeTypeId Length { get; } = new ForgeTypeId("autodesk.spec.aec:length-2.0.0");
        internal static ForgeTypeId Angle { get; } = new ForgeTypeId("autodesk.spec.aec:angle-2.0.0");
        internal static ForgeTypeId Area { get; } = new ForgeTypeId("autodesk.spec.aec:area-2.0.0");
        internal static ForgeTypeId Volume { get; } = new ForgeTypeId("autodesk.spec.aec:volume-2.0.0");
        internal static ForgeTypeId Number { get; } = new ForgeTypeId("autodesk.spec.aec:number-2.0.0");
        internal static ForgeTypeId Int { get; } = new ForgeTypeId("autodesk.spec.aec:integer-2.0.0");

        public static partial class String
        {
            public static ForgeTypeId Text { get; } = new ForgeTypeId("autodesk.spec:spec.string-2.0.0");
            public static ForgeTypeId Url { get; } = new ForgeTypeId("autodesk.spec.string:url-2.0.0");
        }

        public static partial class Boolean
        {
            public static ForgeTypeId YesNo { get; } = new ForgeTypeId("autodesk.spec:spec.bool-1.0.0");
        }

        internal static partial class Reference
        {
            public static ForgeTypeId Material { get; } = new ForgeTypeId("autodesk.spec.aec:material-1.0.0");
        }
    }

    public static partial class GroupTypeId
    {
        public static ForgeTypeId Geometry { get { return Of(BuiltInParameterGroup.PG_GEOMETRY); } }
        public static ForgeTypeId Data { get { return Of(BuiltInParameterGroup.PG_DATA); } }
        public static ForgeTypeId Ifc { get { return Of(BuiltInParameterGroup.PG_IFC); } }
        public static ForgeTypeId IdentityData { get { return Of(BuiltInParameterGroup.PG_IDENTITY_DATA); } }
        public static ForgeTypeId Visibility { get { return Of(BuiltInParameterGroup.PG_VISIBILITY); } }
        public static ForgeTypeId AdskModelProperties { get { return Of(BuiltInParameterGroup.PG_ADSK_MODEL_PROPERTIES); } }

        /// <summary>The group's forge id: "autodesk.parameter.group:" and the group name in camel case.</summary>
        internal static ForgeTypeId Of(BuiltInParameterGroup group)
        {
            if (group == BuiltInParameterGroup.INVALID) return new ForgeTypeId();
            if (group == BuiltInParameterGroup.PG_IFC) return new ForgeTypeId("autodesk.parameter.group:ifcParameters-1.0.0");
            var words = group.ToString().Substring(3).ToLowerInvariant().Split('_');
            var name = words[0] + string.Concat(words.Skip(1).Select(w => w.Length == 0 ? w : char.ToUpperInvariant(w[0]) + w.Substring(1)));
            return new ForgeTypeId("autodesk.parameter.group:" + name + "-1.0.0");
        }

        internal static IEnumerable<KeyValuePair<BuiltInParameterGroup, ForgeTypeId>> ByGroup
        {
            get { foreach (BuiltInParameterGroup g in Enum.GetValues(typeof(BuiltInParameterGroup))) yield return new KeyValuePair<BuiltInParameterGroup, ForgeTypeId>(g, Of(g)); }
        }

        internal static BuiltInParameterGroup ToGroup(ForgeTypeId id)
        {
            foreach (var pair in ByGroup) if (pair.Value == id) return pair.Key;
            return BuiltInParameterGroup.INVALID;
        }
    }

    public static partial class ParameterUtils
    {
        public static ForgeTypeId GetParameterGroupTypeId(BuiltInParameterGroup parameterGroup)
        {
            if (!Enum.IsDefined(typeof(BuiltInParameterGroup), parameterGroup)) throw new Exceptions.ArgumentException("The parameter group is not valid.");
            return GroupTypeId.Of(parameterGroup);
        }
    }

    /// <summary>User-visible labels of enums and groups.</summary>
    public static partial class LabelUtils
    {
        /// <summary>
        /// This stub builds the label from the enum name split into words (a word is split at each
        /// underscore and each lower-to-upper step), while Revit returns the label from its own
        /// localized resources.
        /// </summary>
        internal static string GetLabelFor(BuiltInParameter parameter) { return Words(parameter.ToString()); }
        internal static string GetLabelFor(BuiltInCategory category) { return Words(category.ToString().Replace("OST_", "")); }
        /// <summary>
        /// The label is derived from the id text here: the part after the colon, cut at its last
        /// hyphen and split into words, so "…:identityData-1.0.0" gives "Identity Data"; Revit
        /// instead looks up its localized group name.
        /// </summary>
        public static string GetLabelForGroup(ForgeTypeId groupTypeId)
        {
            var id = groupTypeId?.TypeId ?? string.Empty;
            if (id.Length == 0) return "Other";
            var name = id.Substring(id.IndexOf(':') + 1);
            if (name.Contains("-")) name = name.Substring(0, name.LastIndexOf('-'));
            return Words(name);
        }

        internal static string Words(string name)
        {
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                char c = name[i];
                if (c == '_') { sb.Append(' '); continue; }
                if (i > 0 && char.IsUpper(c) && char.IsLower(name[i - 1])) sb.Append(' ');
                sb.Append(sb.Length == 0 || sb[sb.Length - 1] == ' ' ? char.ToUpperInvariant(c) : (name.ToUpperInvariant() == name ? char.ToLowerInvariant(c) : c));
            }
            return sb.ToString();
        }
    }
}
