// Stand-in for Autodesk Revit's API (cannot run here): members SelveFen calls, plain but working.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>Collects the elements of a document (or of what a view shows) that pass its filters.</summary>
    public partial class FilteredElementCollector : IEnumerable<Element>, IDisposable
    {
        private readonly Document document;
        private readonly List<Func<Element, bool>> filters = new List<Func<Element, bool>>();
        private readonly ICollection<ElementId> scope;
        private readonly View view;

        public FilteredElementCollector(Document document)
        {
            if (document == null) throw new Exceptions.ArgumentNullException("document");
            this.document = document;
        }
        public FilteredElementCollector(Document document, ElementId viewId) : this(document)
        {
            this.view = document.GetElement(viewId) as View;
            if (this.view == null) throw new Exceptions.ArgumentException("The id is not a view.");
        }
        public FilteredElementCollector(Document document, ICollection<ElementId> elementIds) : this(document)
        {
            if (elementIds == null || elementIds.Count == 0) throw new Exceptions.ArgumentException("The id collection is empty.");
            this.scope = elementIds;
        }

        private FilteredElementCollector Add(Func<Element, bool> filter) { this.filters.Add(filter); return this; }
        public FilteredElementCollector OfClass(Type type)
        {
            if (type == null || !typeof(Element).IsAssignableFrom(type)) throw new Exceptions.ArgumentException("The type is not an element class.");
            return this.Add(e => type.IsInstanceOfType(e));
        }
        public FilteredElementCollector OfCategory(BuiltInCategory category) { var id = new ElementId(category); return this.Add(e => e.Category != null && e.Category.Id == id); }
        public FilteredElementCollector OfCategoryId(ElementId categoryId) { return this.Add(e => e.Category != null && e.Category.Id == categoryId); }
        public FilteredElementCollector WhereElementIsElementType() { return this.Add(e => e is ElementType); }
        public FilteredElementCollector WhereElementIsNotElementType() { return this.Add(e => !(e is ElementType)); }
        public FilteredElementCollector WhereElementIsViewIndependent() { return this.Add(e => e.ownerViewId == ElementId.InvalidElementId); }
        public FilteredElementCollector OwnedByView(ElementId viewId) { return this.Add(e => e.ownerViewId == viewId); }
        public FilteredElementCollector WherePasses(ElementFilter filter) { return this.Add(filter.PassesFilter); }
        public FilteredElementCollector Excluding(ICollection<ElementId> idsToExclude) { var set = new HashSet<ElementId>(idsToExclude); return this.Add(e => !set.Contains(e.Id)); }

        private IEnumerable<Element> Elements()
        {
            IEnumerable<Element> source = this.scope != null ? this.scope.Select(this.document.GetElement).Where(e => e != null) : this.document.AllElements();
            if (this.view != null) source = source.Where(this.view.Shows);
            foreach (var e in source.ToList())
                if (this.filters.All(f => f(e))) yield return e;
        }

        public IList<Element> ToElements() { return this.Elements().ToList(); }
        public ICollection<ElementId> ToElementIds() { return this.Elements().Select(e => e.Id).ToList(); }
        public Element FirstElement() { return this.Elements().FirstOrDefault(); }
        public ElementId FirstElementId() { return this.Elements().FirstOrDefault()?.Id ?? ElementId.InvalidElementId; }
        public int GetElementCount() { return this.Elements().Count(); }
        public IEnumerator<Element> GetEnumerator() { return this.Elements().GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return this.GetEnumerator(); }
        public FilteredElementIterator GetElementIterator() { return new FilteredElementIterator(this.Elements().ToList()); }
        public void Dispose() { }
    }

    public partial class FilteredElementIterator : IEnumerator<Element>
    {
        private readonly List<Element> items; private int index = -1;
        internal FilteredElementIterator(List<Element> items) { this.items = items; }
        public Element Current { get { return this.items[this.index]; } }
        object System.Collections.IEnumerator.Current { get { return this.Current; } }
        public bool MoveNext() { return ++this.index < this.items.Count; }
        public void Reset() { this.index = -1; }
        public void Dispose() { }
    }

    /// <summary>Element filters.</summary>
    public abstract partial class ElementFilter : IDisposable
    {
        internal bool inverted;
        public bool Inverted { get { return this.inverted; } }
        public bool PassesFilter(Element element) { return this.Test(element) != this.inverted; }
        public bool PassesFilter(Document document, ElementId elementId) { return this.PassesFilter(document.GetElement(elementId)); }
        internal abstract bool Test(Element element);
        public void Dispose() { }
    }

    public abstract partial class ElementQuickFilter : ElementFilter { }
    public abstract partial class ElementSlowFilter : ElementFilter { }
    public abstract partial class ElementLogicalFilter : ElementFilter { internal IList<ElementFilter> filters; public IList<ElementFilter> GetFilters() { return this.filters.ToList(); } }

    public partial class ElementClassFilter : ElementQuickFilter
    {
        private readonly Type type;
        public ElementClassFilter(Type type) : this(type, false) { }
        public ElementClassFilter(Type type, bool inverted) { this.type = type; this.inverted = inverted; }
        internal override bool Test(Element element) { return this.type.IsInstanceOfType(element); }
    }

    public partial class ElementCategoryFilter : ElementQuickFilter
    {
        private readonly ElementId categoryId;
        public ElementCategoryFilter(BuiltInCategory category) : this(new ElementId(category), false) { }
        public ElementCategoryFilter(BuiltInCategory category, bool inverted) : this(new ElementId(category), inverted) { }
        public ElementCategoryFilter(ElementId categoryId) : this(categoryId, false) { }
        public ElementCategoryFilter(ElementId categoryId, bool inverted) { this.categoryId = categoryId; this.inverted = inverted; }
        internal override bool Test(Element element) { return element.Category != null && element.Category.Id == this.categoryId; }
    }

    public partial class ElementMulticategoryFilter : ElementQuickFilter
    {
        private readonly HashSet<ElementId> ids;
        public ElementMulticategoryFilter(ICollection<BuiltInCategory> categories) : this(categories, false) { }
        public ElementMulticategoryFilter(ICollection<BuiltInCategory> categories, bool inverted) { this.ids = new HashSet<ElementId>(categories.Select(c => new ElementId(c))); this.inverted = inverted; }
        public ElementMulticategoryFilter(ICollection<ElementId> categoryIds) : this(categoryIds, false) { }
        public ElementMulticategoryFilter(ICollection<ElementId> categoryIds, bool inverted) { this.ids = new HashSet<ElementId>(categoryIds); this.inverted = inverted; }
        internal override bool Test(Element element) { return element.Category != null && this.ids.Contains(element.Category.Id); }
    }

    public partial class ElementMulticlassFilter : ElementQuickFilter
    {
        private readonly List<Type> types;
        public ElementMulticlassFilter(IList<Type> typeList) : this(typeList, false) { }
        public ElementMulticlassFilter(IList<Type> typeList, bool inverted) { this.types = typeList.ToList(); this.inverted = inverted; }
        internal override bool Test(Element element) { return this.types.Any(t => t.IsInstanceOfType(element)); }
    }

    public partial class ElementIsElementTypeFilter : ElementQuickFilter
    {
        public ElementIsElementTypeFilter() : this(false) { }
        public ElementIsElementTypeFilter(bool inverted) { this.inverted = inverted; }
        internal override bool Test(Element element) { return element is ElementType; }
    }

    public partial class ElementOwnerViewFilter : ElementQuickFilter
    {
        private readonly ElementId viewId;
        public ElementOwnerViewFilter(ElementId viewId) : this(viewId, false) { }
        public ElementOwnerViewFilter(ElementId viewId, bool inverted) { this.viewId = viewId; this.inverted = inverted; }
        internal override bool Test(Element element) { return element.ownerViewId == this.viewId; }
    }

    public partial class FamilySymbolFilter : ElementQuickFilter
    {
        private readonly ElementId familyId;
        public FamilySymbolFilter(ElementId familyId) { this.familyId = familyId; }
        internal override bool Test(Element element) { return element is FamilySymbol s && s.familyId == this.familyId; }
    }

    public partial class FamilyInstanceFilter : ElementSlowFilter
    {
        private readonly ElementId symbolId;
        public FamilyInstanceFilter(Document document, ElementId familySymbolId) { this.symbolId = familySymbolId; }
        internal override bool Test(Element element) { return element is FamilyInstance f && f.typeId == this.symbolId; }
    }

    public partial class ExclusionFilter : ElementQuickFilter
    {
        private readonly HashSet<ElementId> ids;
        public ExclusionFilter(ICollection<ElementId> idsToExclude) { this.ids = new HashSet<ElementId>(idsToExclude); }
        internal override bool Test(Element element) { return !this.ids.Contains(element.Id); }
    }

    public partial class LogicalOrFilter : ElementLogicalFilter
    {
        public LogicalOrFilter(IList<ElementFilter> filters) { this.filters = filters.ToList(); }
        public LogicalOrFilter(ElementFilter filter1, ElementFilter filter2) { this.filters = new List<ElementFilter> { filter1, filter2 }; }
        internal override bool Test(Element element) { return this.filters.Any(f => f.PassesFilter(element)); }
    }

    public partial class LogicalAndFilter : ElementLogicalFilter
    {
        public LogicalAndFilter(IList<ElementFilter> filters) { this.filters = filters.ToList(); }
        public LogicalAndFilter(ElementFilter filter1, ElementFilter filter2) { this.filters = new List<ElementFilter> { filter1, filter2 }; }
        internal override bool Test(Element element) { return this.filters.All(f => f.PassesFilter(element)); }
    }
}
