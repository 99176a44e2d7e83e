/*
 * Turns Revit elements into exported element records. The static CreateRevitElement(Element, uint)
 * picks an element type from the element's class, a family mapping, its category and the file
 * format version. It then creates the matching subclass by reflection, calls Setup, sets the ID
 * and runs Initialize before returning the filled record. Initialize gathers identity, category,
 * level, family and type names, parameters and a dominant material color into the shared
 * revitElement field. The other static helpers walk geometry trees recursively to collect curves,
 * solids and meshes, and derive bounding boxes, connectors, sub-component maps and levels; one
 * rotates an element about a pivot. Many helpers wrap their work in BottleNeckChecker.Enter and
 * Leave calls, kept paired on their normal return paths.
 */
using System;
using System.Reflection;
using System.Linq;
using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.ApplicationServices;

namespace SelveFen.UI.Export
{
    /// <summary>
    /// This Class is an abstraction of Export Element.
    /// </summary>
    public abstract partial class ExportElement
    {
        /// <summary>
        /// The exported record that every instance method reads and writes. The constructor leaves
        /// it unset, so Setup must assign it before ID, Get or Initialize touch it, which is the
        /// order CreateRevitElement follows.
        /// </summary>
        protected Documents.RevitElement revitElement;

        /// <summary>
        /// Subclasses implement this to prepare revitElement. CreateRevitElement calls it right
        /// after construction and before setting ID, because the ID setter dereferences
        /// revitElement.
        /// </summary>
        public abstract void Setup();

        /// <summary>
        /// The constructor.
        /// </summary>
	    public ExportElement()
        {
        }

        /// <summary>
        /// Write-only and forwards straight into revitElement, so it throws a
        /// NullReferenceException if the record has not been assigned yet.
        /// </summary>
        public int ID { set { revitElement.ID = value; } }

        /// <summary>
        /// Gets the revit element.
        /// </summary>
        /// <returns >the revit element</returns>
        public Documents.RevitElement Get()
        {
            // Returns the same record instance that Initialize filled, not a copy, so changes the
            // caller makes to it are visible through this exporter too.
            return revitElement;
        }

        /// <summary>
        /// Create sweep curve
        /// </summary>

        /// <param name="sourceElement"></param>
        /// <returns></returns>
        public virtual Geometries.RevitCurve CreateSweepCurve(Element sourceElement)
        {
            // Only a LocationCurve holding a Line or an Arc yields a curve. Point locations, other
            // curve types and elements without a location curve all return null.
            Geometries.RevitCurve sweepCurve = null;

            LocationCurve lineLocation = sourceElement.Location as LocationCurve;
            if (lineLocation != null)
            {
                if (lineLocation.Curve is Line)
                {
                    sweepCurve = ExportGeometryLine.Create(lineLocation.Curve as Line);
                }
                else if (lineLocation.Curve is Arc)
                {
                    sweepCurve = ExportGeometryArc.Create(lineLocation.Curve as Arc);
                }
            }
            if (sweepCurve != null)
            {
                // Curves shorter than 0.1 in the RevitCurve's length units are discarded, so a
                // degenerate location line returns null just as a missing one does. Callers must
                // handle null either way.
                if (sweepCurve.Length < 0.1) return null;
            }
            return sweepCurve;
        }

        /// <summary>
        /// Gets the original instance normal (Z vector).
        /// </summary>
        /// <returns></returns>
        public virtual DotCAD.Math.Point GetOriginalInstanceNormal()
        {
            // Default for subclasses to override; the base version assumes the family's own normal
            // is the global Z axis.
            return DotCAD.Math.Point.ZVector;
        }

        /// <summary>
        /// Gets the original instance vector (X vector).
        /// </summary>
        /// <returns></returns>
        public virtual DotCAD.Math.Point GetOriginalInstanceVector()
        {
            // Default for subclasses to override; the base version assumes the family's own
            // reference direction is the global X axis.
            return DotCAD.Math.Point.XVector;
        }

        /// <summary>
        /// Gets the instance normal (Z vector).
        /// </summary>
        /// <param name="sourceElement">source of element</param>
        /// <param name="sweepCurve">sweep curve</param>
        /// <returns></returns>
        public DotCAD.Math.Point GetInstanceNormal(Element sourceElement, Geometries.RevitCurve sweepCurve)
        {
            // Only an Instance has a transform. For any other element, transform stays null and
            // the fallback vectors below are used instead.
            Transform transform = null;
            if (sourceElement is Instance)
            {
                transform = (sourceElement as Instance).GetTransform();
            }
            // Beams take their normal along the instance's local X axis rather than Z, so a beam's
            // exported normal follows its length. Without a transform, the sweep curve's VectorS
            // stands in, so sweepCurve must be non-null for beams that are not instances.
            if (this.revitElement.ElementType == Documents.ElementTypes.Beam)
            {
                if (transform != null) return GeometryUtils.CreatePoint(transform.OfVector(XYZ.BasisX));
                return sweepCurve.VectorS;
            }
            else
            {
                // Non-beam instances use their local Z axis. Elements without a transform fall
                // back to the global Z vector, the same as GetOriginalInstanceNormal's default.
                if (transform != null) return GeometryUtils.CreatePoint(transform.OfVector(XYZ.BasisZ));
                return DotCAD.Math.Point.ZVector;
            }
        }

        /// <summary>
        /// Gets the instance vector (Y vector).
        /// </summary>
        /// <param name="sourceElement">source of element</param>
        /// <param name="sweepCurve">sweep curve</param>
        /// <returns></returns>
        public DotCAD.Math.Point GetInstanceVector(Element sourceElement, Geometries.RevitCurve sweepCurve)
        {
            Transform transform = null;
            if (sourceElement is Instance)
            {
                transform = (sourceElement as Instance).GetTransform();
            }
            // A beam without a transform gets Z cross VectorS. A beam running along +X gives Z x X
            // = +Y, a horizontal vector perpendicular to the beam.
            if (this.revitElement.ElementType == Documents.ElementTypes.Beam)
            {
                if (transform != null) return GeometryUtils.CreatePoint(transform.OfVector(XYZ.BasisY));
                return DotCAD.Math.Point.Cross(DotCAD.Math.Point.ZVector, sweepCurve.VectorS);
            }
            else
            {
                // Non-beam instances use their local X axis, and other elements use global X,
                // matching GetOriginalInstanceVector's default.
                if (transform != null) return GeometryUtils.CreatePoint(transform.OfVector(XYZ.BasisX));
                return DotCAD.Math.Point.XVector;
            }
        }

        /// <summary>
        /// Initialize the revit element.
        /// </summary>
        /// <param name="sourceElement">source of element</param>
        /// <returns></returns>
        public virtual bool Initialize(Element sourceElement)
        {
            // Fills revitElement from sourceElement. Setup must already have run, and ID is set
            // separately by the caller. This base version returns true whenever it reaches the
            // end.
            BottleNeckChecker.Enter();

            Document document = sourceElement.Document;

            // Stores the full runtime .NET type name of the element, for example
            // Autodesk.Revit.DB.Wall for a wall.
            revitElement.ElementClassName = sourceElement.GetType().ToString();

            String uniqueId;
            // A missing stored value, a read exception or an empty value all fall through to the
            // element's own Revit UniqueId, which then becomes the exported UniqueID.
            try
            {
                // SelveFenで採番したUniqueIDを保存して再エクスポートしたときに上書き
                if (!ExportSettings.ElementSchema.GetValue(sourceElement, "UniqueID", out uniqueId))
                {
                    uniqueId = "";
                }
            }
            catch(Exception)
            {
                uniqueId = "";
            }
            if (String.IsNullOrEmpty(uniqueId))
            {
                uniqueId = sourceElement.UniqueId;
            }
            revitElement.UniqueID = uniqueId;

            Autodesk.Revit.DB.Parameter syrarioGuidParameter = null;
            // Reading the GUID parameter may throw, for example when the shared parameter is
            // absent. A failure leaves SyrarioGuid as an empty string.
            try
            {
                syrarioGuidParameter = sourceElement.get_Parameter(Application.ParameterGUIDOfSyrarioGUID);
            }
            catch(Exception)
            {
            }
            // AsString may return null, so the value is normalised to an empty string; the GUID
            // field is never null after this step.
            String syrarioGuid = "";
            if (syrarioGuidParameter != null)
            {
                syrarioGuid = syrarioGuidParameter.AsString();
                if(String.IsNullOrEmpty(syrarioGuid)) syrarioGuid = "";
            }
            revitElement.SyrarioGuid = syrarioGuid;

            // CategoryID is written only when the element's category id is valid; otherwise it
            // keeps whatever value Setup left.
            if (sourceElement.Category.Id != null && sourceElement.Category.Id != ElementId.InvalidElementId) 
                revitElement.CategoryID = ElementIdUtils.ToIntValue(sourceElement.Category.Id);

            // Level lookup falls back in order: the element's own level, then a railing's host
            // level, then the first joined element that has one. A result of 0 means no step found
            // a level.
            int levelID = GetLevelID(sourceElement);
            if (levelID == 0)
            {
                // Get LevelBase from Host
                Autodesk.Revit.DB.Architecture.Railing railing = sourceElement as Autodesk.Revit.DB.Architecture.Railing;
                if (railing != null && railing.HostId != ElementId.InvalidElementId)
                {
                    Element host = document.GetElement(railing.HostId);
                    if (host != null)
                    {
                        levelID = GetLevelID(host);
                    }
                }
            }
            if (levelID == 0)
            {
                // Get LevelBase from Joined Elements
                ICollection<ElementId> joinedElementId = JoinGeometryUtils.GetJoinedElements(document, sourceElement);
                if (joinedElementId != null)
                {
                    foreach (ElementId elementId in joinedElementId)
                    {
                        Element joinedElement = document.GetElement(elementId);
                        if (joinedElement != null)
                        {
                            levelID = GetLevelID(joinedElement);
                            if (levelID != 0)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            revitElement.LevelID = levelID;

            // Both names default to empty strings, so an element whose type id does not resolve to
            // an ElementType still exports with defined values.
            revitElement.FamilyName = "";
            revitElement.TypeName = "";

            Autodesk.Revit.DB.ElementType elementType = document.GetElement(sourceElement.GetTypeId()) as Autodesk.Revit.DB.ElementType;
            if (elementType != null)
            {
                revitElement.FamilyName = elementType.FamilyName;
                revitElement.TypeName = elementType.Name;
            }

            revitElement.Parameters.Add(GetRevitParameters(sourceElement));

            // Stores the color of the material covering the largest area of the element, as chosen
            // by GetMaterialColor.
            revitElement.MaterialColor = GetMaterialColor(sourceElement);

            BottleNeckChecker.Leave();
            return true;
        }

        /// <summary>
        /// Get MaterialColor
        /// </summary>
        /// <param name="sourceElement"></param>
        /// <returns></returns>
        public static uint GetMaterialColor(Element sourceElement)
        {
            BottleNeckChecker.Enter();

            // Keeps the color of the material with the largest area, and ties keep the first one
            // seen. It returns 0 if no material has a color or every area is 0. For example,
            // materials with areas 2.0 (red) and 5.0 (blue) yield blue.
            uint color = 0;
            ICollection<ElementId> materials = sourceElement.GetMaterialIds(false);
            double maxArea = 0.0;
            foreach (ElementId materialId in materials)
            {
                Material material = sourceElement.Document.GetElement(materialId) as Material;
                if (material != null)
                {
                    Color materialColor = material.Color;
                    if (materialColor != null)
                    {
                        BottleNeckChecker.Enter("-[Element.GetMaterialArea]");
                        // GetMaterialArea is timed under its own label, so its per-material cost
                        // shows up separately from the rest of this method.
                        double area = sourceElement.GetMaterialArea(materialId, false);
                        BottleNeckChecker.Leave();
                        if (area > maxArea)
                        {
                            color = GeometryUtils.GetColor(materialColor);
                            maxArea = area;
                        }
                    }
                }
            }

            BottleNeckChecker.Leave();
            return color;
        }

        /// <summary>
        /// Get MaterialColor
        /// </summary>
        /// <param name="document"></param>
        /// <param name="solid"></param>
        /// <returns></returns>
        public static IList<uint> GetMaterialColors(Document document, Solid solid)
        {
            // Wraps the single solid in a list so both overloads share one implementation.
            List<Solid> solidList = new List<Solid>();
            solidList.Add(solid);
            return GetMaterialColors(document, solidList);
        }

        /// <summary>
        /// Get MaterialColorList
        /// </summary>
        /// <param name="document"></param>
        /// <param name="solidList"></param>
        /// <returns></returns>
        public static IList<uint> GetMaterialColors(Document document, List<Solid> solidList)
        {
            // The dictionary keys act as a set, so a color used by many faces or solids appears
            // only once in the result.
            Dictionary<uint, bool> colors = new Dictionary<uint, bool>();
            foreach (Solid solid in solidList)
            {
                foreach (Face face in solid.Faces)
                {
                    // Faces with no Material element, or whose material has no color, contribute
                    // nothing. An empty result means no face carried a colored material.
                    Material material = document.GetElement(face.MaterialElementId) as Material;
                    if (material == null)
                    {
                        continue;
                    }

                    Color materialColor = material.Color;
                    if (materialColor == null)
                    {
                        continue;
                    }

                    uint color = GeometryUtils.GetColor(materialColor);
                    colors[color] = true;
                }
            }

            List<uint> colorList = new List<uint>();
            foreach(uint color in colors.Keys)
            {
                colorList.Add(color);
            }
            return colorList;
        }

        /// <summary>
        /// Get CureveList
        /// </summary>
        /// <param name="sourceElement"></param>
        /// <param name="geometryElement"></param>
        /// <param name="curveList"></param>
        public static void GetCureveList(Element sourceElement, GeometryElement geometryElement, List<Curve> curveList)
        {
            // A null geometry returns before Enter, so the checker is never left with an unmatched
            // call.
            if (geometryElement == null) return;

            BottleNeckChecker.Enter();

            IEnumerator<GeometryObject> geometryObjects = geometryElement.GetEnumerator();
            while (geometryObjects.MoveNext())
            {
                GeometryObject geometryObject = geometryObjects.Current;

                // Objects whose graphics style belongs to a hidden category are skipped, along
                // with everything nested beneath them.
                GraphicsStyle graphicsStyle = sourceElement.Document.GetElement(geometryObject.GraphicsStyleId) as GraphicsStyle;
                if (graphicsStyle != null && ExportDocumentContents.IsHiddenCategory(graphicsStyle.GraphicsStyleCategory))
                {
                    continue;
                }

                // Nested instances are expanded recursively through GetInstanceGeometry, which
                // returns geometry already transformed by the instance. Curves from any depth are
                // therefore collected in the containing element's coordinates.
                if (geometryObject is GeometryInstance)
                {
                    GeometryInstance geometryInstance = geometryObject as GeometryInstance;
                    GeometryElement instanceGeometry = geometryInstance.GetInstanceGeometry();
                    if (instanceGeometry != null)
                    {
                        GetCureveList(sourceElement, instanceGeometry, curveList);
                    }
                }
                else if (geometryObject is Curve)
                {
                    // Only Line, Arc, Ellipse and NurbSpline are added, and any other Curve
                    // subtype is dropped. With a null curveList, the walk still runs but collects
                    // nothing.
                    if (curveList != null)
                    {
                        Line line = geometryObject as Line;
                        if (line != null)
                        {
                            curveList.Add(line);
                        }
                        Arc arc = geometryObject as Arc;
                        if (arc != null)
                        {
                            curveList.Add(arc);
                        }
                        Ellipse ellipse = geometryObject as Ellipse;
                        if (ellipse != null)
                        {
                            curveList.Add(ellipse);
                        }
                        NurbSpline nurbSpline = geometryObject as NurbSpline;
                        if (nurbSpline != null)
                        {
                            curveList.Add(nurbSpline);
                        }
                    }
                    continue;
                }
            }

            BottleNeckChecker.Leave();
        }

        /// <summary>
        /// Get SolidAndMeshList
        /// </summary>
        /// <param name="sourceElement"></param>
        /// <param name="geometryElement"></param>
        /// <param name="solidList"></param>
        /// <param name="meshList"></param>
        public static void GetSolidAndMeshList(Element sourceElement, GeometryElement geometryElement, List<Solid> solidList, List<Mesh> meshList)
        {
            // A null geometry returns before Enter, so Enter and Leave stay paired.
            if (geometryElement == null) return;

            BottleNeckChecker.Enter();

            IEnumerator<GeometryObject> geometryObjects = geometryElement.GetEnumerator();
            while (geometryObjects.MoveNext())
            {
                GeometryObject geometryObject = geometryObjects.Current;

                GraphicsStyle graphicsStyle = sourceElement.Document.GetElement(geometryObject.GraphicsStyleId) as GraphicsStyle;
                if (graphicsStyle != null && ExportDocumentContents.IsHiddenCategory(graphicsStyle.GraphicsStyleCategory))
                {
                    continue;
                }

                // Recurses into nested instances with the same lists, so solids and meshes from
                // all depths end up in one flat list each.
                if (geometryObject is GeometryInstance)
                {
                    GeometryInstance geometryInstance = geometryObject as GeometryInstance;
                    GeometryElement instanceGeometry = geometryInstance.GetInstanceGeometry();
                    if (instanceGeometry != null)
                    {
                        GetSolidAndMeshList(sourceElement, instanceGeometry, solidList, meshList);
                    }
                }
                else
                {
                    // A solid or mesh is kept only if GeometryUtils accepts it. A null target list
                    // skips that kind of object while the other list is still filled, so callers
                    // can gather just solids or just meshes.
                    if (geometryObject is Solid)
                    {
                        if (solidList != null)
                        {
                            Solid solid = geometryObject as Solid;
                            if (GeometryUtils.IsEnabledSolid(solid))
                            {
                                solidList.Add(solid);
                            }
                        }
                        continue;
                    }
                    if (geometryObject is Mesh)
                    {
                        if (meshList != null)
                        {
                            Mesh mesh = geometryObject as Mesh;
                            if (GeometryUtils.IsEnabledMesh(mesh))
                            {
                                meshList.Add(mesh);
                            }
                        }
                        continue;
                    }
                }
            }
            BottleNeckChecker.Leave();
        }

        /// <summary>
        /// Get ConnectorArray
        /// </summary>
        /// <param name="sourceElement"></param>
        /// <returns></returns>
        public static List<Connector> GetConnectors(Element sourceElement)
        {
            // Returns an empty list, never null, when the element has no connector manager.
            ConnectorManager connectorManager = GetConnectorManager(sourceElement);
            List<Connector> connectors = new List<Connector>();
            if (connectorManager == null) return connectors;

            foreach (Connector connector in connectorManager.Connectors)
            {
                // Only connectors of the listed types are kept; connectors of any other type are
                // excluded.
                if (connector.ConnectorType == ConnectorType.End ||
                    connector.ConnectorType == ConnectorType.Curve ||
                    connector.ConnectorType == (ConnectorType)19)
                {
                    connectors.Add(connector);
                }
            }
            // Sorting by Id makes the result independent of the order in which the manager
            // enumerates its connectors.
            connectors.Sort(new CompareOfConnectors());

            return connectors;
        }

        /// <summary>
        /// Get RevitConnectorArray
        /// </summary>
        /// <param name="sourceElement"></param>
        /// <returns></returns>
        public static Documents.RevitConnectors GetRevitConnectors(Element sourceElement)
        {
            // Connectors whose ExportDocumentConnector.Initialize returns false are skipped. The
            // result can therefore be shorter than the GetConnectors list, but it keeps that
            // list's Id order.
            List<Connector> connectors = GetConnectors(sourceElement);
            Documents.RevitConnectors revitConnectors = new Documents.RevitConnectors();
            foreach (Connector connector in connectors)
            {
                ExportDocumentConnector exportConnector = new ExportDocumentConnector();
                if (exportConnector.Initialize(connector))
                {
                    revitConnectors.Add(exportConnector.Get());
                }
            }

            return revitConnectors;
        }

        /// <summary>
        /// Get RevitParameterArray
        /// </summary>
        /// <param name="sourceElement"></param>
        /// <returns></returns>
        public static Documents.RevitParameters GetRevitParameters(Element sourceElement)
        {
            BottleNeckChecker.Enter();

            Documents.RevitParameters revitParameters = new Documents.RevitParameters();

            // Parameters without a definition are skipped. Parameters with an empty name are built
            // below but never added.
            foreach (Autodesk.Revit.DB.Parameter parameter in sourceElement.GetOrderedParameters())
            {
                if(parameter.Definition == null) continue;

                Documents.RevitParameter revitParameter = new Documents.RevitParameter();
                // The key is "Parameter." followed by the numeric parameter id; for example, id
                // 12345 gives "Parameter.12345".
                revitParameter.ParameterKey = "Parameter." + ElementIdUtils.ToIntValue(parameter.Id).ToString();

                revitParameter.BuiltInParameterGroup = RevitEnumUtils.FindBuiltInParameterGroup(parameter.Definition.GetGroupTypeId());
                revitParameter.Group = LabelUtils.GetLabelForGroup(parameter.Definition.GetGroupTypeId());
                revitParameter.Name = parameter.Definition.Name;
                // The formatted display value is preferred. If it is empty, the raw string is
                // used, and if that is null the value becomes empty. A non-string parameter with
                // no display string therefore exports as an empty value.
                revitParameter.Value = parameter.AsValueString();
                if (String.IsNullOrEmpty(revitParameter.Value)) revitParameter.Value = parameter.AsString();
                if (revitParameter.Value == null) revitParameter.Value = "";

                if(String.IsNullOrEmpty(revitParameter.BuiltInParameterGroup)) revitParameter.BuiltInParameterGroup = "";
                if (!String.IsNullOrEmpty(revitParameter.Name))
                    revitParameters.Add(revitParameter);
            }

            BottleNeckChecker.Leave();
            return revitParameters;
        }

        /// <summary>
        /// Gets the components.
        /// </summary>
        /// <param name="sourceElement">source element</param>
        /// <returns>the components</returns>
        public static Dictionary<String, Element> GetComponents(Element sourceElement)
        {
            // Maps a path-like key to each element in the sub-component tree, with the root
            // element stored under the empty key.
            Dictionary<String, Element> components = new Dictionary<String, Element>();
            GetComponents(sourceElement, "", components);
            return components;
        }
        private static void GetComponents(Element sourceElement, String componentKey, Dictionary<String, Element> components)
        {
            // The current element is registered before its children, so a child whose key equals
            // an existing one gets a numbered suffix.
            components[componentKey] = sourceElement;

            FamilyInstance familyInstance = sourceElement as FamilyInstance;
            // Only a FamilyInstance has sub-components. Any other element ends the recursion here,
            // before Enter, so Enter and Leave stay paired.
            if (familyInstance == null) return;

            BottleNeckChecker.Enter();

            foreach (ElementId elementId in familyInstance.GetSubComponentIds())
            {
                Element element = sourceElement.Document.GetElement(elementId);
                if (element == null) continue;

                {
                    // A child key joins the parent key and the child's Name with a backslash, and
                    // no separator is added at the root. A root child named Frame gets the key
                    // Frame, and its child Panel gets Frame\Panel.
                    String parentKey = componentKey;
                    if(!String.IsNullOrEmpty(parentKey))
                    {
                        parentKey += "\\";
                    }
                    parentKey += element.Name;

                    // Duplicate keys get " (2)", " (3)" and so on, so two children named Panel
                    // under Frame become Frame\Panel and Frame\Panel (2). The check runs against
                    // the whole dictionary, so keys stay unique across the tree.
                    String tempParentKey = parentKey;
                    int seqno = 2;
                    while(components.ContainsKey(parentKey))
                    {
                        parentKey = tempParentKey + " (" + seqno.ToString() + ")";
                        ++seqno;
                    }
                    GetComponents(element, parentKey, components);
                }
            }

            BottleNeckChecker.Leave();
        }

        /// <summary>
        /// Gets the level ID.
        /// </summary>
        /// <param name="element">element</param>
        /// <returns>the level ID</returns>
        public static int GetLevelID(Element element)
        {
            // Returns the element's own LevelId when it is valid. Otherwise the method scans the
            // element's ElementId parameters for ones that point to a Level.
            BottleNeckChecker.Enter();
            int levelID = 0;
            if (element.LevelId != null && element.LevelId != ElementId.InvalidElementId)
            {
                levelID = ElementIdUtils.ToIntValue(element.LevelId);
            }
            else
            {
                Document document = element.Document;
                if( document != null)
                {
                    int firstLevel = 0;

                    // エレメントに付属しているレベルを取得する
                    ParameterSet parameterSet = element.Parameters;
                    foreach(Parameter parameter in parameterSet)
                    {
                        if(parameter.StorageType == StorageType.ElementId &&
                           parameter.HasValue)
                        {
                            InternalDefinition internalDefinition = parameter.Definition as InternalDefinition;
                            if (internalDefinition != null)
                            {
                                Level level = document.GetElement(parameter.AsElementId()) as Level;
                                if (level != null)
                                {
                                    // A built-in parameter whose enum name contains BASE_ wins at
                                    // once. Otherwise the first level-valued parameter found is
                                    // remembered. Meeting a parameter without BASE_ that points to
                                    // level A, then one with BASE_ that points to level B, gives
                                    // B; with no BASE_ match, the result is A.
                                    if(internalDefinition.BuiltInParameter.ToString().IndexOf("BASE_") >= 0)
                                    {
                                        // BASE_が付いているパラメータは Default Level so get it.
                                        levelID = ElementIdUtils.ToIntValue(level.Id);
                                        break;
                                    }
                                    if (firstLevel == 0)
                                        firstLevel = ElementIdUtils.ToIntValue(level.Id);
                                }
                            }
                        }
                    }
                    // Falls back to the first level found when no BASE_ parameter matched. If
                    // nothing points to a level, the result stays 0.
                    if (levelID == 0 && firstLevel != 0)
                        levelID = firstLevel;
                }
            }
            BottleNeckChecker.Leave();
            return levelID;
        }

        /// <summary>
        /// Get bounding box of geometry.
        /// </summary>
        /// <param name="element">element</param>
        /// <returns>bounding box</returns>
        public static DotCAD.Math.Box GetBoundingBoxOfGeometry(Element element)
        {

            // Uses throw-away lists, so callers that only need the box do not have to supply their
            // own.
            List<Solid> solidList = new List<Solid>();
            List<Mesh> meshList = new List<Mesh>();
            return GetBoundingBoxOfGeometry(element, solidList, meshList);
        }

        /// <summary>
        /// Get bounding box of geometry.
        /// </summary>
        /// <param name="element">element</param>
        /// <returns>bounding box</returns>
        public static DotCAD.Math.Box GetBoundingBoxOfGeometry(Element element, List<Solid> solidList, List<Mesh> meshList)
        {
            // Fills solidList and meshList as a side effect. Because items are appended, the box
            // also covers anything the lists held before the call.
            BottleNeckChecker.Enter();

            DotCAD.Math.Box box = new DotCAD.Math.Box();

            Autodesk.Revit.DB.Options opt = element.Document.Application.Create.NewGeometryOptions();
            // Fine detail is requested, so the box is measured on the most detailed geometry the
            // element offers.
            opt.DetailLevel = Autodesk.Revit.DB.ViewDetailLevel.Fine;
            Autodesk.Revit.DB.GeometryElement geom = element.get_Geometry(opt);
            // With no geometry, the empty box is returned, and Leave is called first to keep the
            // checker paired.
            if (geom == null)
            {
                BottleNeckChecker.Leave();
                return box;
            }

            GetSolidAndMeshList(element, geom, solidList, meshList);

            foreach (Solid solid in solidList)
            {
                Geometries.RevitPolygonMesh polygonMesh = ExportGeometryPolygonMesh.Create(element.Document, solid);
                if (polygonMesh != null)
                {
                    // The first converted mesh replaces the empty box outright, and later ones
                    // only expand it by their box edges. Solids or meshes that
                    // ExportGeometryPolygonMesh cannot convert are left out of the box.
                    if (box.IsEmpty()) box = polygonMesh.GetBoundingBox();
                    else box.ExpandArea(polygonMesh.GetBoundingBox().GetEdges());
                }
            }
            foreach (Mesh mesh in meshList)
            {
                Geometries.RevitPolygonMesh polygonMesh = ExportGeometryPolygonMesh.Create(element.Document, mesh);
                if (polygonMesh != null)
                {
                    if (box.IsEmpty()) box = polygonMesh.GetBoundingBox();
                    else box.ExpandArea(polygonMesh.GetBoundingBox().GetEdges());
                }
            }
            BottleNeckChecker.Leave();

            return box;
        }

        /// <summary>
        /// Create Revit Element.
        /// </summary>
        /// <param name="elementType">element type</param>
        /// <returns>the Revit element</returns>
        public static ExportElement CreateRevitElement(Documents.ElementTypes elementType)
        {
            // None has no exporter class. CreateRevitElement(Element, uint) relies on this null
            // result to drop elements it classifies as None.
            if (elementType == Documents.ElementTypes.None) return null;

            string assemblyName = "SelveFen.UI.Export";
            // The class name comes from the enum name, so ElementTypes.Wall resolves to
            // SelveFen.UI.Export.ExportElementWall. Each exportable type needs a class that
            // follows this pattern.
            String fullClassName = assemblyName + ".ExportElement" + elementType.ToString();
            ExportElement exportElement = null;
            try
            {
                String assemblyFileName = Application.AssemblyDirectory + "/" + assemblyName + ".dll";

                // Any failure yields null rather than an exception: a missing file, an unknown
                // type name (GetType returns null and CreateInstance then throws) or a missing
                // parameterless constructor. A type that is not an ExportElement also gives null
                // through the as cast.
                Assembly assembly = System.Runtime.Loader.AssemblyLoadContext.Default.LoadFromAssemblyPath(assemblyFileName);
                Type type = assembly.GetType(fullClassName);
                object instance = Activator.CreateInstance(type);
                exportElement = instance as ExportElement;
            }
            catch (Exception)
            {
                exportElement = null;
            }

            return exportElement;
        }

        /// <summary>
        /// Create Revit Element.
        /// </summary>
        /// <param name="element">element</param>
        /// <param name="version">document version</param>
        /// <returns>the revit element</returns>
        public static Documents.RevitElement CreateRevitElement(Element element, uint version)
        {
            // Elementの種類を判定
            Documents.ElementTypes elementType = Documents.ElementTypes.General;
            // Every element starts as General, and each branch below may narrow it. A
            // FamilyInstance begins as GeneralInstance.
            if (element is FamilyInstance)
            {
                elementType = Documents.ElementTypes.GeneralInstance;
                FamilyInstance familyInstance = element as FamilyInstance;
                FamilySymbol familySymbol = familyInstance.Symbol;
                if (familySymbol != null && familySymbol.Category != null)
                {
                    Geometries.GeometryTypes curveType = Geometries.GeometryTypes.None;
                    // The location shape (line, arc or none) is part of the mapping key, so the
                    // same family can map differently when placed along a line or an arc.
                    LocationCurve lineLocation = familyInstance.Location as LocationCurve;
                    if (lineLocation != null)
                    {
                        if (lineLocation.Curve is Line) curveType = Geometries.GeometryTypes.Line;
                        else if (lineLocation.Curve is Arc) curveType = Geometries.GeometryTypes.Arc;
                    }
                    ExportFamilyMapping.Item item = ExportSettings.ExportFamilyMapping[ElementIdUtils.ToIntValue(familySymbol.Category.Id), familySymbol.FamilyName, familyInstance.Name, curveType];
                    if (item != null)
                    {
                        // A mapped General or GeneralInstance does not override and leaves
                        // GeneralInstance in place. For versions below Version_4, a resulting
                        // Sleeve is downgraded to GeneralInstance.
                        if (item.ElementType != Documents.ElementTypes.General && item.ElementType != Documents.ElementTypes.GeneralInstance) elementType = item.ElementType;
                        if (version < FileFormat.Version_4 && elementType == Documents.ElementTypes.Sleeve) elementType = Documents.ElementTypes.GeneralInstance;
                    }
                    else
                    {
                        // ファミリエディタで作成されたものを考慮して、カテゴリからインスタンスの種類を判定する
                        Autodesk.Revit.DB.BuiltInCategory builtInCategory = (Autodesk.Revit.DB.BuiltInCategory)Enum.ToObject(typeof(Autodesk.Revit.DB.BuiltInCategory), ElementIdUtils.ToIntValue(familySymbol.Category.Id));
                        // Without a mapping entry, the category decides. The category id is cast
                        // straight to BuiltInCategory, and any id that matches none of the cases
                        // falls through to default.
                        switch (builtInCategory)
                        {
                            case Autodesk.Revit.DB.BuiltInCategory.OST_StructuralColumns:
                            case Autodesk.Revit.DB.BuiltInCategory.OST_Columns:
                                elementType = Documents.ElementTypes.Column;
                                break;
                            case Autodesk.Revit.DB.BuiltInCategory.OST_StructuralFraming:
                                elementType = Documents.ElementTypes.Beam;
                                break;
                            case Autodesk.Revit.DB.BuiltInCategory.OST_StructuralFoundation:
                                elementType = Documents.ElementTypes.Foundation;
                                break;
                            default:
                                // Sleeve detection is tried only for Version_4 or later. Otherwise
                                // categories accepted by IsMEPPartsInstanceCategory become
                                // MEPPartsInstance, and everything else stays GeneralInstance.
                                if (version >= FileFormat.Version_4 &&
                                    ExportElementSleeve.IsSyrarioSleeveFamily(familyInstance))
                                {
                                    elementType = Documents.ElementTypes.Sleeve;
                                }
                                else if(IsMEPPartsInstanceCategory(builtInCategory))
                                {
                                    elementType = Documents.ElementTypes.MEPPartsInstance;
                                }
                                break;
                        }
                    }
                }
            }
            else if (element is HostObject)
            {
                HostObject hostObject = element as HostObject;
                // Walls, floors, ceilings and roofs are recognised at every version. The MEP curve
                // types are recognised only when version is 2 or more; below that, the empty
                // branch leaves General.
                if (hostObject is Wall) elementType = Documents.ElementTypes.Wall;
                else if (hostObject is Floor) elementType = Documents.ElementTypes.Floor;
                else if (hostObject is Ceiling) elementType = Documents.ElementTypes.Ceiling;
                else if (hostObject is RoofBase) elementType = Documents.ElementTypes.Roof;
                else if (version < 2u)
                {
                    // no nothing
                }
                else if (hostObject is Autodesk.Revit.DB.Plumbing.Pipe) elementType = Documents.ElementTypes.PipeCurve;
                else if (hostObject is Autodesk.Revit.DB.Mechanical.Duct) elementType = Documents.ElementTypes.DuctCurve;
                else if (hostObject is Autodesk.Revit.DB.Plumbing.FlexPipe) elementType = Documents.ElementTypes.FlexPipe;
                else if (hostObject is Autodesk.Revit.DB.Mechanical.FlexDuct) elementType = Documents.ElementTypes.FlexDuct;
                else if (hostObject is Autodesk.Revit.DB.Electrical.Wire) elementType = Documents.ElementTypes.Wire;
                else if (hostObject is Autodesk.Revit.DB.Electrical.CableTray) elementType = Documents.ElementTypes.CableTray;
                else if (hostObject is Autodesk.Revit.DB.Electrical.Conduit) elementType = Documents.ElementTypes.Conduit;
            }
            else if (element is SpatialElement)
            {
                // Before Version_3_1, spatial elements become None, so this method returns null
                // for them. At Version_3_1 or later, a spatial subtype other than Room, Area or
                // Space stays General.
                if (version >= FileFormat.Version_3_1)
                {
                    SpatialElement spatialElement = element as SpatialElement;
                    if (spatialElement is Autodesk.Revit.DB.Architecture.Room) elementType = Documents.ElementTypes.Room;
                    else if (spatialElement is Autodesk.Revit.DB.Area) elementType = Documents.ElementTypes.Area;
                    else if (spatialElement is Autodesk.Revit.DB.Mechanical.Space) elementType = Documents.ElementTypes.Space;
                }
                else
                {
                    elementType = Documents.ElementTypes.None;
                }
            }
            else if (element is Autodesk.Revit.DB.Mechanical.Zone)
            {
                if (version >= FileFormat.Version_3_1)
                {
                    elementType = Documents.ElementTypes.Zone;
                }
                else
                {
                    elementType = Documents.ElementTypes.None;
                }
            }

            // Setup must run before ID is set, because the ID setter writes into the record that
            // Setup prepares.
            ExportElement exportElement = CreateRevitElement(elementType);
            if (exportElement == null) return null;
            exportElement.Setup();

            exportElement.ID = ElementIdUtils.ToIntValue(element.Id);
            // When the debug setting is on and this element's id matches, Debugger.Break is called
            // just before Initialize, so that element's export can be stepped through.
            if(ExportSettings.DebugBreakElement)
            {
                int elementID = ExportSettings.DebugBreakElementID;
                if (ElementIdUtils.ToIntValue(element.Id) == elementID)
                {
                    System.Diagnostics.Debugger.Break();
                }
            }
            // A false result from Initialize discards the element, and null is returned.
            if (!exportElement.Initialize(element)) return null;

            return exportElement.Get();
        }

        /// <summary>
        /// Returns true only for the generic model and furniture categories.
        /// </summary>
        public static bool IsGeneralPartsInstanceCategory(BuiltInCategory builtInCategory)
        {
            switch (builtInCategory)
            {
                case BuiltInCategory.OST_GenericModel: // 一般モデル
                case BuiltInCategory.OST_Furniture: // 家具
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Lists the MEP device and fitting categories that CreateRevitElement maps to
        /// MEPPartsInstance when no family mapping entry exists.
        /// </summary>
        public static bool IsMEPPartsInstanceCategory(BuiltInCategory builtInCategory)
        {
            switch (builtInCategory)
            {
                case BuiltInCategory.OST_MechanicalEquipment:   // 設備
                case BuiltInCategory.OST_PlumbingFixtures:      // 衛生器具
                case BuiltInCategory.OST_Sprinklers:            // スプリンクラー
                case BuiltInCategory.OST_DuctTerminal:          // ダクト端末
                case BuiltInCategory.OST_DuctAccessory:         // ダクト付属品
                case BuiltInCategory.OST_DuctFitting:           // ダクト継手

                case BuiltInCategory.OST_PipeAccessory:         // 配管付属品
                case BuiltInCategory.OST_PipeFitting:           // 配管継手

                case BuiltInCategory.OST_ElectricalFixtures:          // 電気器具
                case BuiltInCategory.OST_ElectricalEquipment:         // 電気設備
                case BuiltInCategory.OST_LightingFixtures:            // 照明器具
                case BuiltInCategory.OST_LightingDevices:             // 照明装置
                case BuiltInCategory.OST_FireAlarmDevices:            // 火災報知装置
                case BuiltInCategory.OST_DataDevices:                 // データ装置
                case BuiltInCategory.OST_CommunicationDevices:        // 通信装置
                case BuiltInCategory.OST_SecurityDevices:             // セキュリティ装置
                case BuiltInCategory.OST_NurseCallDevices:            // ナースコール装置
                case BuiltInCategory.OST_TelephoneDevices:            // 電話装置
                case BuiltInCategory.OST_CableTrayFitting:                   // ケーブルトレイ継手
                case BuiltInCategory.OST_ConduitFitting:        // コンジット継手
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Rotate element on a pivot.
        /// </summary>
        /// <param name="element">element</param>
        /// <param name="point">rotation pivot</param>
        /// <param name="matrix">rotation</param>
        public static void RotateElement(Element element, DotCAD.Math.Point point, DotCAD.Math.Matrix matrix)
        {
            // AnalyzeRotationZXY splits the matrix into three axis-angle rotations, which are
            // applied here in Z, X, Y order. The order matters because rotations about different
            // axes do not commute.
            Double vz = 0;
            Double vx = 0;
            Double vy = 0;

            DotCAD.Math.Point z = default(DotCAD.Math.Point);
            DotCAD.Math.Point x = default(DotCAD.Math.Point);
            DotCAD.Math.Point y = default(DotCAD.Math.Point);
            matrix.AnalyzeRotationZXY(ref z, ref vz, ref x, ref vx, ref y, ref vy);

            // The pivot arrives in millimetres and is scaled to feet, Revit's internal length
            // unit.
            XYZ pivot = GeometryUtils.CreateXYZ(point * Constants.MmToFeet);

            // Angles are in degrees, since ToRadian converts them below. Any angle that IsNearZero
            // treats as zero within a 0.1 tolerance is skipped, so only meaningful rotations are
            // sent to Revit.
            bool rotationZ = !DotCAD.Math.Calc.IsNearZero(vz, 0.1);
            bool rotationX = !DotCAD.Math.Calc.IsNearZero(vx, 0.1);
            bool rotationY = !DotCAD.Math.Calc.IsNearZero(vy, 0.1);

            if (rotationZ)
            {
                // The axis runs from the pivot along the direction returned for this rotation.
                // That direction is not scaled to feet, because only its direction matters for the
                // axis.
                Line axis = Line.CreateBound(pivot, pivot + GeometryUtils.CreateXYZ(z));
                ElementTransformUtils.RotateElement(element.Document, element.Id, axis, DotCAD.Math.Angle.ToRadian(vz));
            }

            if (rotationX)
            {
                Line axis = Line.CreateBound(pivot, pivot + GeometryUtils.CreateXYZ(x));
                ElementTransformUtils.RotateElement(element.Document, element.Id, axis, DotCAD.Math.Angle.ToRadian(vx));
            }

            if (rotationY)
            {
                Line axis = Line.CreateBound(pivot, pivot + GeometryUtils.CreateXYZ(y));
                ElementTransformUtils.RotateElement(element.Document, element.Id, axis, DotCAD.Math.Angle.ToRadian(vy));
            }
        }
        /// <summary>
        /// Orders connectors by ascending Id for GetConnectors.
        /// </summary>
        private class CompareOfConnectors : IComparer<Connector>
        {
            public CompareOfConnectors()
            {
            }

            public int Compare(Connector x, Connector y)
            {
                return x.Id - y.Id;
            }
        }
    }
}
