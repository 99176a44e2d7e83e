// Stand-in for Autodesk Revit's API (cannot run here): members SelveFen calls, plain but working.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>A view: what it hides, isolates and overrides.</summary>
    public partial class View : Element
    {
        internal ViewType viewType = ViewType.Undefined;
        internal ViewDetailLevel detailLevel = ViewDetailLevel.Medium;
        internal DisplayStyle displayStyle = DisplayStyle.Wireframe;
        internal int scale = 100;
        internal bool isTemplate;
        internal ElementId templateId = ElementId.InvalidElementId;
        internal ElementId sketchPlaneId = ElementId.InvalidElementId;
        internal ElementId genLevelId = ElementId.InvalidElementId;
        internal readonly HashSet<ElementId> hiddenCategories = new HashSet<ElementId>();
        internal readonly HashSet<ElementId> hiddenElements = new HashSet<ElementId>();
        internal HashSet<ElementId> temporaryHidden = new HashSet<ElementId>();
        internal HashSet<ElementId> temporaryIsolated;
        internal readonly Dictionary<ElementId, OverrideGraphicSettings> overrides = new Dictionary<ElementId, OverrideGraphicSettings>();
        internal View() { }

        internal bool IsTemplate { get { return this.isTemplate; } }
        internal Level GenLevel { get { return this.document?.GetElement(this.genLevelId) as Level; } }
        /// <summary>
        /// DetailLevel, DisplayStyle, Scale and ViewTemplateId have only setters in this stub, so
        /// they cannot be read back, unlike Revit's View, which can also read each of them.
        /// </summary>
        public ViewDetailLevel DetailLevel { set { var o = this.detailLevel; this.document?.RecordUndo(() => this.detailLevel = o); this.detailLevel = value; } }
        public DisplayStyle DisplayStyle { set { var o = this.displayStyle; this.document?.RecordUndo(() => this.displayStyle = o); this.displayStyle = value; } }
        public int Scale { set { var o = this.scale; this.document?.RecordUndo(() => this.scale = o); this.scale = value; } }
        public ElementId ViewTemplateId { set { var o = this.templateId; this.document?.RecordUndo(() => this.templateId = o); this.templateId = value; } }
        public SketchPlane SketchPlane { get { return this.document?.GetElement(this.sketchPlaneId) as SketchPlane; } internal set { this.sketchPlaneId = value?.Id ?? ElementId.InvalidElementId; } }

        public bool GetCategoryHidden(ElementId categoryId) { return this.hiddenCategories.Contains(categoryId); }
        public void SetCategoryHidden(ElementId categoryId, bool hide)
        {
            bool was = this.hiddenCategories.Contains(categoryId);
            this.document?.RecordUndo(() => { if (was) this.hiddenCategories.Add(categoryId); else this.hiddenCategories.Remove(categoryId); });
            if (hide) this.hiddenCategories.Add(categoryId); else this.hiddenCategories.Remove(categoryId);
        }

        internal void HideElements(ICollection<ElementId> elementIds) { this.ChangeSet(this.hiddenElements, elementIds, true); }
        public void UnhideElements(ICollection<ElementId> elementIds) { this.ChangeSet(this.hiddenElements, elementIds, false); this.ChangeSet(this.temporaryHidden, elementIds, false); }
        public void HideElementTemporary(ElementId elementId) { this.HideElementsTemporary(new List<ElementId> { elementId }); }
        internal void HideElementsTemporary(ICollection<ElementId> elementIds) { this.ChangeSet(this.temporaryHidden, elementIds, true); }
        public void IsolateElementsTemporary(ICollection<ElementId> elementIds)
        {
            var old = this.temporaryIsolated;
            this.document?.RecordUndo(() => this.temporaryIsolated = old);
            this.temporaryIsolated = new HashSet<ElementId>(elementIds);
        }
        /// <summary>
        /// The mode argument is ignored in this stub: every call clears both the temporary hide and
        /// the isolate, whichever mode is passed, unlike Revit, which turns off only the given
        /// mode.
        /// </summary>
        internal void DisableTemporaryViewMode(TemporaryViewMode mode)
        {
            var hidden = this.temporaryHidden; var isolated = this.temporaryIsolated;
            this.document?.RecordUndo(() => { this.temporaryHidden = hidden; this.temporaryIsolated = isolated; });
            this.temporaryHidden = new HashSet<ElementId>(); this.temporaryIsolated = null;
        }
        /// <summary>
        /// The mode argument is ignored in this stub: the result is true whenever anything is
        /// temporarily hidden or isolated, unlike Revit, which answers for the given mode only.
        /// </summary>
        internal bool IsInTemporaryViewMode(TemporaryViewMode mode) { return this.temporaryIsolated != null || this.temporaryHidden.Count > 0; }
        public void ConvertTemporaryHideIsolateToPermanent()
        {
            if (this.temporaryIsolated != null && this.document != null)
                this.HideElements(this.document.AllElements().Where(e => !(e is ElementType) && e.Category != null && !this.temporaryIsolated.Contains(e.Id)).Select(e => e.Id).ToList());
            this.HideElements(this.temporaryHidden.ToList());
            this.DisableTemporaryViewMode(TemporaryViewMode.TemporaryHideIsolate);
        }

        public OverrideGraphicSettings GetElementOverrides(ElementId elementId) { return this.overrides.TryGetValue(elementId, out var o) ? o.Copy() : new OverrideGraphicSettings(); }
        public void SetElementOverrides(ElementId elementId, OverrideGraphicSettings overrideGraphicSettings)
        {
            var had = this.overrides.TryGetValue(elementId, out var old);
            this.document?.RecordUndo(() => { if (had) this.overrides[elementId] = old; else this.overrides.Remove(elementId); });
            this.overrides[elementId] = overrideGraphicSettings.Copy();
        }

        private void ChangeSet(HashSet<ElementId> set, ICollection<ElementId> ids, bool add)
        {
            var before = new HashSet<ElementId>(set);
            this.document?.RecordUndo(() => { set.Clear(); set.UnionWith(before); });
            foreach (var id in ids) { if (add) set.Add(id); else set.Remove(id); }
        }

        /// <summary>Whether the view shows the element (hidden, isolated, category hidden, owner view, view range, section box).</summary>
        internal virtual bool Shows(Element e)
        {
            if (e == null || !(e is Instance || e is HostObject || e is DatumPlane || e is CurveElement || e is GenericForm || e is DirectShape || e is Opening || e is TextElement || e is Architecture.Railing || e is SpatialElement && this is ViewPlan)) return false;
            if (e is ProjectLocation) return false;
            if (e.ownerViewId != ElementId.InvalidElementId && e.ownerViewId != this.id) return false;
            if (this.hiddenElements.Contains(e.Id) || this.temporaryHidden.Contains(e.Id)) return false;
            if (this.temporaryIsolated != null && !this.temporaryIsolated.Contains(e.Id)) return false;
            if (e.Category == null) return false;
            if (this.hiddenCategories.Contains(e.Category.Id) || e.Category.Parent != null && this.hiddenCategories.Contains(e.Category.Parent.Id)) return false;
            return true;
        }
    }

    internal enum TemporaryViewMode { TemporaryHideIsolate = 0, RevealHiddenElements = 1, RevealConstraints = 2, WorksharingDisplay = 3 }

    public partial class View3D : View
    {
        internal BoundingBoxXYZ sectionBox;
        internal bool isSectionBoxActive;
        internal View3D() { this.viewType = ViewType.ThreeD; }
        public BoundingBoxXYZ GetSectionBox() { return this.sectionBox ?? this.ModelBox(); }
        public static View3D CreateIsometric(Document document, ElementId viewFamilyTypeId)
        {
            var type = document.GetElement(viewFamilyTypeId) as ViewFamilyType;
            if (type == null || type.viewFamily != ViewFamily.ThreeDimensional) throw new Exceptions.ArgumentException("The view family type is not 3D.");
            var view = new View3D { typeId = viewFamilyTypeId, name = "{3D} " + (document.AllElements().OfType<View3D>().Count() + 1), detailLevel = ViewDetailLevel.Coarse };
            return document.AddNew(view);
        }
        private BoundingBoxXYZ ModelBox()
        {
            var pts = new List<XYZ>();
            foreach (var e in this.document.AllElements().Where(e => this.ShowsBase(e))) e.get_Geometry(new Options()).CollectPoints(pts, Transform.Identity);
            if (pts.Count == 0) return new BoundingBoxXYZ();
            return new BoundingBoxXYZ { Min = new XYZ(pts.Min(p => p.X), pts.Min(p => p.Y), pts.Min(p => p.Z)), Max = new XYZ(pts.Max(p => p.X), pts.Max(p => p.Y), pts.Max(p => p.Z)) };
        }
        private bool ShowsBase(Element e) { return base.Shows(e); }
        internal override bool Shows(Element e)
        {
            if (!base.Shows(e)) return false;
            if (!this.isSectionBoxActive || this.sectionBox == null) return true;
            var box = e.get_BoundingBox(null);
            if (box == null) return true;
            var inv = this.sectionBox.Transform.Inverse;
            var a = inv.OfPoint(box.Min); var b = inv.OfPoint(box.Max);
            return Math.Max(a.X, b.X) >= this.sectionBox.Min.X && Math.Min(a.X, b.X) <= this.sectionBox.Max.X
                && Math.Max(a.Y, b.Y) >= this.sectionBox.Min.Y && Math.Min(a.Y, b.Y) <= this.sectionBox.Max.Y
                && Math.Max(a.Z, b.Z) >= this.sectionBox.Min.Z && Math.Min(a.Z, b.Z) <= this.sectionBox.Max.Z;
        }
    }

    /// <summary>A plan view of a level with its view range.</summary>
    public partial class ViewPlan : View
    {
        internal PlanViewRange range;
        internal ViewPlan() { this.viewType = ViewType.FloorPlan; }
        public PlanViewRange GetViewRange()
        {
            if (this.range == null) this.range = new PlanViewRange(this.genLevelId);
            return this.range.Copy();
        }
        public void SetViewRange(PlanViewRange newViewRange) { var o = this.range; this.document?.RecordUndo(() => this.range = o); this.range = newViewRange.Copy(); }
        public static ViewPlan Create(Document document, ElementId viewFamilyTypeId, ElementId levelId)
        {
            var type = document.GetElement(viewFamilyTypeId) as ViewFamilyType;
            var level = document.GetElement(levelId) as Level;
            if (type == null || level == null) throw new Exceptions.ArgumentException("The view family type or level is not valid.");
            var plan = new ViewPlan { typeId = viewFamilyTypeId, genLevelId = levelId, levelId = levelId, name = level.Name + " " + (document.AllElements().OfType<ViewPlan>().Count() + 1) };
            if (type.viewFamily == ViewFamily.CeilingPlan) plan.viewType = ViewType.CeilingPlan;
            document.AddNew(plan);
            // a plan's work plane is its level's plane
            plan.SketchPlane = SketchPlane.Create(document, Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0, 0, level.Elevation)));
            return plan;
        }
        /// <summary>Plans show what lies between the bottom of the view depth and the top clip plane.</summary>
        internal override bool Shows(Element e)
        {
            if (!base.Shows(e)) return false;
            var range = this.GetViewRange();
            double Elevation(PlanViewPlane plane)
            {
                var id = range.GetLevelId(plane);
                if (id == PlanViewRange.Unlimited) return plane == PlanViewPlane.TopClipPlane ? double.MaxValue : double.MinValue;
                var level = this.document.GetElement(id) as Level ?? this.GenLevel;
                return (level?.Elevation ?? 0) + range.GetOffset(plane);
            }
            var box = e.get_BoundingBox(null);
            if (box == null) return true;
            return box.Max.Z >= Elevation(PlanViewPlane.ViewDepthPlane) - 1e-9 && box.Min.Z <= Elevation(PlanViewPlane.TopClipPlane) + 1e-9;
        }
    }

    public partial class TableView : View { internal TableView() { } }

    public partial class ViewSchedule : TableView
    {
        internal string keyScheduleParameterName = string.Empty;
        internal ScheduleDefinition definition = new ScheduleDefinition();
        internal ViewSchedule() { this.viewType = ViewType.Schedule; }
        public string KeyScheduleParameterName { get { return this.keyScheduleParameterName; } }
        public ScheduleDefinition Definition { get { return this.definition; } }
    }

    public partial class ScheduleDefinition : APIObject
    {
        internal ScheduleDefinition() { }
        internal ElementId categoryId = ElementId.InvalidElementId;
        public ElementId CategoryId { get { return this.categoryId; } }
    }

    /// <summary>Key values of a key schedule are the elements it owns.</summary>
    public partial class ViewSchedule
    {
        public override IList<ElementId> GetDependentElements(ElementFilter filter)
        {
            return this.document.AllElements().Where(e => e.ownerViewId == this.id && (filter == null || filter.PassesFilter(e))).Select(e => e.Id).ToList();
        }
    }

    public partial class ViewFamilyType : ElementType
    {
        internal ViewFamily viewFamily;
        internal ViewFamilyType() { }
        public ViewFamily ViewFamily { get { return this.viewFamily; } }
    }

    /// <summary>The planes of a plan view range: level and offset of each.</summary>
    public partial class PlanViewRange : APIObject
    {
        private readonly Dictionary<PlanViewPlane, ElementId> levels = new Dictionary<PlanViewPlane, ElementId>();
        private readonly Dictionary<PlanViewPlane, double> offsets = new Dictionary<PlanViewPlane, double>();
        internal PlanViewRange(ElementId levelId)
        {
            foreach (PlanViewPlane p in Enum.GetValues(typeof(PlanViewPlane))) this.levels[p] = levelId;
            this.offsets[PlanViewPlane.TopClipPlane] = 7.5; this.offsets[PlanViewPlane.CutPlane] = 4;
            this.offsets[PlanViewPlane.BottomClipPlane] = 0; this.offsets[PlanViewPlane.ViewDepthPlane] = 0; this.offsets[PlanViewPlane.UnderlayBottom] = 0;
        }
        private PlanViewRange() { }
        public static ElementId Unlimited { get { return new ElementId(-4); } }
        public ElementId GetLevelId(PlanViewPlane planViewPlane) { return this.levels[planViewPlane]; }
        public void SetLevelId(PlanViewPlane planViewPlane, ElementId levelId) { this.levels[planViewPlane] = levelId; }
        public double GetOffset(PlanViewPlane planViewPlane) { return this.offsets[planViewPlane]; }
        internal void SetOffset(PlanViewPlane planViewPlane, double offset) { this.offsets[planViewPlane] = offset; }
        internal PlanViewRange Copy()
        {
            var c = new PlanViewRange();
            foreach (var p in this.levels) c.levels[p.Key] = p.Value;
            foreach (var p in this.offsets) c.offsets[p.Key] = p.Value;
            return c;
        }
    }

    public partial class OverrideGraphicSettings : APIObject
    {
        internal OverrideGraphicSettings() { }
        /// <summary>
        /// These three setters ignore their arguments and store nothing in this stub, so
        /// GetElementOverrides never reflects them, unlike Revit, which keeps the surface
        /// transparency, halftone and projection line colour they set.
        /// </summary>
        public OverrideGraphicSettings SetSurfaceTransparency(int transparency) { return this; }
        public OverrideGraphicSettings SetHalftone(bool halftone) { return this; }
        public OverrideGraphicSettings SetProjectionLineColor(Color color) { return this; }
        internal OverrideGraphicSettings Copy() { return (OverrideGraphicSettings)this.MemberwiseClone(); }
    }

    #region export options

    public partial class BaseExportOptions : APIObject
    {
        internal BaseExportOptions() { }
    }

    public partial class ACADExportOptions : BaseExportOptions
    {
        internal ACADExportOptions() { }
        /// <summary>
        /// The getter is private in this stub, so callers can only write FileVersion, unlike
        /// Revit's ACADExportOptions, where it can also be read.
        /// </summary>
        public ACADVersion FileVersion { private get; set; } = ACADVersion.Default;
    }

    public partial class DWGExportOptions : ACADExportOptions
    {
        public DWGExportOptions() { }
    }

    #endregion
}
