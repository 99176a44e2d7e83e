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

        private FilteredElementCollector Add(Func<Element, bool> filter) { this.filters.Add(filter); return this; }
        public FilteredElementCollector OfClass(Type type)
        {
            if (type == null || !typeof(Element).IsAssignableFrom(type)) throw new Exceptions.ArgumentException("The type is not an element class.");
            return this.Add(e => type.IsInstanceOfType(e));
        }
        public FilteredElementCollector WhereElementIsNotElementType() { return this.Add(e => !(e is ElementType)); }

        private IEnumerable<Element> Elements()
        {
            IEnumerable<Element> source = this.document.AllElements();
            if (this.view != null) source = source.Where(this.view.Shows);
            foreach (var e in source.ToList())
                if (this.filters.All(f => f(e))) yield return e;
        }

        /// <summary>
        /// This stub yields every element when no filter is set, while Revit throws if a collector
        /// with no filter applied is iterated.
        /// </summary>
        public IEnumerator<Element> GetEnumerator() { return this.Elements().GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return this.GetEnumerator(); }
        public void Dispose() { }
    }


    /// <summary>Element filters.</summary>
    public abstract partial class ElementFilter : IDisposable
    {
        private ElementFilter() { }
        internal bool PassesFilter(Element element) { return this.Test(element); }
        internal abstract bool Test(Element element);
        public void Dispose() { }
    }












}
