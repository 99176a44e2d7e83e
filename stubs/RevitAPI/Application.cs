// Stand-in for Autodesk Revit's API (cannot run here): members SelveFen calls, plain but working.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.ApplicationServices
{
    public enum LanguageType { Unknown = -1, English_USA = 0, German = 1, Spanish = 2, French = 3, Italian = 4, Dutch = 5, Chinese_Simplified = 6, Chinese_Traditional = 7, Japanese = 8, Korean = 9, Russian = 10, Czech = 11, Polish = 12, Hungarian = 13, Brazilian_Portuguese = 14, English_GB = 15 }


    /// <summary>The session: open documents, version, events, shared parameter file.</summary>
    public partial class Application : IDisposable
    {
        internal readonly DocumentSet documents = new DocumentSet();
        private readonly Creation.Application create = new Creation.Application();

        public Application() { }

        public Creation.Application Create { get { return this.create; } }
        public DocumentSet Documents { get { return this.documents; } }
        /// <summary>
        /// Version values are fixed here whatever is running; Revit reports the number, name and
        /// build of the release in use.
        /// </summary>
        public string VersionNumber { get { return "2025"; } }
        public string VersionName { get { return "Stand-in Revit 2025"; } }
        public string VersionBuild { get { return "25.0.0.0"; } }
        /// <summary>
        /// Always English_USA in this stub; Revit reports the language of its user interface.
        /// </summary>
        public LanguageType Language { get; } = LanguageType.English_USA;
        public string SharedParametersFilename { get; set; } = string.Empty;

        public event EventHandler<DB.Events.FailuresProcessingEventArgs> FailuresProcessing;
        internal void RaiseFailuresProcessing(DB.Events.FailuresProcessingEventArgs args) { this.FailuresProcessing?.Invoke(this, args); }

        public Document OpenDocumentFile(string fileName)
        {
            if (!File.Exists(fileName)) throw new Exceptions.FileNotFoundException("The file does not exist: " + fileName);
            var open = this.documents.Cast<Document>().FirstOrDefault(d => string.Equals(d.PathName, Path.GetFullPath(fileName), StringComparison.OrdinalIgnoreCase));
            if (open != null) return open;
            return ModelFile.Read(this, fileName);
        }
        public Document OpenDocumentFile(ModelPath modelPath, OpenOptions openOptions)
        {
            // The openOptions argument is ignored here, so choices such as detaching or worksets
            // have no effect; Revit applies them when it opens the model.
            var path = ModelPathUtils.ConvertModelPathToUserVisiblePath(modelPath);
            if (!File.Exists(path)) throw new Exceptions.FileNotFoundException("The file does not exist: " + path);
            return ModelFile.Read(this, path);
        }

        /// <summary>
        /// The unitSystem argument is ignored here; Revit makes an imperial or a metric project as
        /// that argument asks.
        /// </summary>
        public Document NewProjectDocument(UnitSystem unitSystem) { return this.NewDefaultProjectDocument(); }

        public Document NewFamilyDocument(string templateFileName)
        {
            if (!File.Exists(templateFileName)) throw new Exceptions.FileNotFoundException("The template does not exist: " + templateFileName);
            var doc = ModelFile.Read(this, templateFileName);
            doc.IsFamilyDocument = true;
            doc.PathName = string.Empty;
            if (doc.OwnerFamily == null) doc.AddNew(new Family { isOwnerFamily = true, name = Path.GetFileNameWithoutExtension(templateFileName), category = doc.Settings.Categories.get_Item(BuiltInCategory.OST_GenericModel) });
            return doc;
        }

        /// <summary>The shared parameter file named by SharedParametersFilename (a plain tab-separated text file).</summary>
        public DefinitionFile OpenSharedParameterFile()
        {
            if (string.IsNullOrEmpty(this.SharedParametersFilename) || !File.Exists(this.SharedParametersFilename)) return null;
            return new DefinitionFile(this.SharedParametersFilename);
        }

        public void Dispose() { }
    }
}

namespace Autodesk.Revit.DB
{
    /// <summary>A shared parameter file: groups of definitions, written back on every change.</summary>
    public partial class DefinitionFile : APIObject
    {
        internal readonly string path;
        internal DefinitionFile(string path)
        {
            this.path = path;
            this.Groups = new DefinitionGroups(this);
            foreach (var line in File.ReadAllLines(path))
            {
                var f = line.Split('\t');
                if (f.Length >= 3 && f[0] == "GROUP") this.Groups.Add(new DefinitionGroup(this, f[2]));
            }
            foreach (var line in File.ReadAllLines(path))
            {
                var f = line.Split('\t');
                if (f.Length >= 6 && f[0] == "PARAM")
                {
                    var group = this.Groups.Cast<DefinitionGroup>().ElementAtOrDefault(int.Parse(f[5]) - 1);
                    group?.Definitions.Add(new ExternalDefinition(f[2], new ForgeTypeId(f[3]), Guid.Parse(f[1])));
                }
            }
        }
        public DefinitionGroups Groups { get; }

        internal void Write()
        {
            // Each parameter gets only GUID, name, data type, an empty data category and group;
            // shared parameter files written by Revit also carry further columns such as
            // visibility and description, which this stub neither reads nor writes back.
            var lines = new List<string> { "*META\tVERSION\tMINVERSION", "META\t2\t1", "*GROUP\tID\tNAME" };
            var groups = this.Groups.Cast<DefinitionGroup>().ToList();
            for (int i = 0; i < groups.Count; i++) lines.Add("GROUP\t" + (i + 1) + "\t" + groups[i].Name);
            lines.Add("*PARAM\tGUID\tNAME\tDATATYPE\tDATACATEGORY\tGROUP");
            for (int i = 0; i < groups.Count; i++)
                foreach (ExternalDefinition d in groups[i].Definitions) lines.Add("PARAM\t" + d.GUID + "\t" + d.Name + "\t" + d.GetDataType().TypeId + "\t\t" + (i + 1));
            File.WriteAllLines(this.path, lines);
        }
    }

    public partial class DefinitionGroups : APIObject, System.Collections.IEnumerable
    {
        private readonly DefinitionFile file;
        private readonly List<DefinitionGroup> items = new List<DefinitionGroup>();
        internal DefinitionGroups(DefinitionFile file) { this.file = file; }
        internal void Add(DefinitionGroup g) { this.items.Add(g); }
        public DefinitionGroup Create(string name)
        {
            if (this.items.Any(g => g.Name == name)) throw new Exceptions.ArgumentException("The group exists.");
            var g = new DefinitionGroup(this.file, name);
            this.items.Add(g);
            this.file.Write();
            return g;
        }
        public System.Collections.IEnumerator GetEnumerator() { return this.items.GetEnumerator(); }
    }

    public partial class DefinitionGroup : APIObject
    {
        internal DefinitionGroup(DefinitionFile file, string name) { this.Name = name; this.Definitions = new Definitions(file); }
        internal string Name { get; }
        public Definitions Definitions { get; }
    }

    public partial class Definitions : APIObject, System.Collections.IEnumerable
    {
        private readonly DefinitionFile file;
        private readonly List<Definition> items = new List<Definition>();
        internal Definitions(DefinitionFile file) { this.file = file; }
        internal void Add(Definition d) { this.items.Add(d); }
        public Definition Create(ExternalDefinitionCreationOptions options)
        {
            if (this.items.Any(d => d.Name == options.Name)) throw new Exceptions.ArgumentException("The definition exists.");
            var d = new ExternalDefinition(options.Name, options.GetDataType(), options.GUID == Guid.Empty ? Guid.NewGuid() : options.GUID);
            this.items.Add(d);
            this.file.Write();
            return d;
        }
        public System.Collections.IEnumerator GetEnumerator() { return this.items.GetEnumerator(); }
    }

    public partial class ExternalDefinitionCreationOptions : APIObject
    {
        private readonly ForgeTypeId spec;
        public ExternalDefinitionCreationOptions(string name, ForgeTypeId dataType) { this.Name = name; this.spec = dataType; }
        internal string Name { get; }
        public Guid GUID { internal get; set; }
        internal ForgeTypeId GetDataType() { return this.spec; }
    }

    public partial class Binding : APIObject { internal Binding() { } }
    public partial class ElementBinding : Binding
    {
        internal ElementBinding(CategorySet categories) { this.Categories = categories; }
        internal CategorySet Categories { get; }
    }
    public partial class InstanceBinding : ElementBinding { internal InstanceBinding(CategorySet categories) : base(categories) { } }
    public partial class TypeBinding : ElementBinding { internal TypeBinding(CategorySet categories) : base(categories) { } }

    /// <summary>Project parameters: a bound definition adds the parameter to the elements (or types) of its categories.</summary>
    public partial class BindingMap : APIObject
    {
        private readonly Document document;
        internal readonly List<Tuple<Definition, ElementBinding, ForgeTypeId>> bindings = new List<Tuple<Definition, ElementBinding, ForgeTypeId>>();
        internal BindingMap(Document document) { this.document = document; }
        internal bool Contains(Definition key) { return this.bindings.Any(b => b.Item1.Name == key.Name); }
        public bool Insert(Definition key, Binding item, ForgeTypeId parameterGroup)
        {
            if (this.Contains(key)) return false;
            var entry = Tuple.Create(key, (ElementBinding)item, parameterGroup);
            this.bindings.Add(entry);
            this.document.RecordUndo(() => this.bindings.Remove(entry));
            this.Apply(entry);
            return true;
        }
        public bool ReInsert(Definition key, Binding item, ForgeTypeId parameterGroup)
        {
            var old = this.bindings.FirstOrDefault(b => b.Item1.Name == key.Name);
            if (old == null) return false;
            int index = this.bindings.IndexOf(old);
            var entry = Tuple.Create(key, (ElementBinding)item, parameterGroup);
            this.bindings[index] = entry;
            this.document.RecordUndo(() => this.bindings[index] = old);
            this.Apply(entry);
            return true;
        }

        internal void Apply(Tuple<Definition, ElementBinding, ForgeTypeId> entry)
        {
            // a bound shared parameter has its parameter element in the document
            if (entry.Item1 is ExternalDefinition external && SharedParameterElement.Lookup(this.document, external.GUID) == null)
                this.document.AddNew(new SharedParameterElement { guid = external.GUID, name = external.Name });
            foreach (var e in this.document.AllElements().ToList()) Apply(entry, e);
        }

        /// <summary>Gives an element added to the document the parameters bound to its category.</summary>
        internal void ApplyTo(Element element)
        {
            foreach (var entry in this.bindings) Apply(entry, element);
        }

        /// <summary>Gives an element the parameter bound to its category (instances or types) when it does not have it yet.</summary>
        internal static void Apply(Tuple<Definition, ElementBinding, ForgeTypeId> entry, Element e)
        {
            if (e.Category == null || (e is ElementType) == (entry.Item2 is InstanceBinding) || e.LookupParameter(entry.Item1.Name) != null) return;
            if (!entry.Item2.Categories.Cast<Category>().Any(c => c.Id == e.Category.Id)) return;
            var spec = entry.Item1.GetDataType();
            e.AddParameter(entry.Item1.Name, BuiltInParameter.INVALID, Parameter.StorageFor(spec), null, spec, GroupTypeId.ToGroup(entry.Item3), false, (entry.Item1 as ExternalDefinition)?.GUID ?? Guid.Empty);
        }
    }

    public partial class Document
    {
        private BindingMap parameterBindings;
        public BindingMap ParameterBindings { get { return this.parameterBindings ?? (this.parameterBindings = new BindingMap(this)); } }
    }
}
