/*
 * Holds one Revit element as a serializable record shared by all element kinds. Initialize copies
 * from a live Revit element its class name, unique id and category, a level found through several
 * fallbacks, its parameters and the color of its largest-area material. Read and Write stream the
 * same fields in the same order, adding the unique id and connectors only for version 2 and later,
 * so a record must be read at the version it was written with. Move and Rotate push a transform
 * into every geometry, structure and connector. The static helpers gather solids, meshes,
 * connectors, parameters, sub-components and levels, and CreateElement builds a subclass by
 * reflection from an enum value.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Collections.Generic;
using DotCAD.Math;

namespace SelveFen
{
	/// <summary>
	/// Subclasses supply ElementType, which CreateElement maps back to a class named "Revit" plus
	/// the enum name, and may override Initialize, Read, Write and the orientation methods.
	/// </summary>
	public abstract class RevitElement
	{
		/// <summary>
		/// Initialize sets this to the runtime type name of the source element, and it is the first
		/// field in the stream.
		/// </summary>
		protected string elementClassName;
		// Deliver the "GetElementID" function of the document
		protected int id;
		// Deliver the "Category" property of the document
		protected int categoryID;
		// Deliver the parameter of the document
		protected int levelID;
		// Color value of Autodesk.Revit.DB.Material class
		protected uint materialColor;
		// Structure loaded into an array
		protected RevitStructures structures;
		// Configuration list part of Autodesk.Revit.DB.Mesh class
		protected RevitGeometries geometries;
		// Deliver the "Parameters" property of the document
		protected RevitParameters parameters;
		// Deliver the parameter of the document
		protected string uniqueID;
		// It is applied when ConnectorManager class is valid.
		protected RevitConnectors connectors;
		
		public abstract ElementTypes ElementType { get; }
		public string ElementClassName { get { return elementClassName; } }
		public int ID { get { return id; } }
		public int CategoryID { get { return categoryID; } }
		public int LevelID { get { return levelID; } }
		public int MaterialColor { get { return (int)materialColor; } }
		public string UniqueID { get { return uniqueID; } }
		public RevitStructures Structures { get { return structures; } }
		public RevitGeometries Geometries { get { return geometries; } }
		public RevitParameters Parameters { get { return parameters; } }
		public RevitConnectors Connectors { get { return connectors; } }
		public virtual bool Is2D {get { return false; }}
		
		/// <summary>
		/// Empty collections are created up front so Read, Move, Rotate and ContainsGeometry work
		/// on a fresh element without null checks; Initialize later replaces parameters with a new
		/// collection.
		/// </summary>
		public RevitElement()
		{
			structures = new RevitStructures();
			geometries = new RevitGeometries();
			parameters = new RevitParameters();
			connectors = new RevitConnectors();
		}
		
		#region Protected
		
		/// <summary>
		/// Marshals the result as a one-byte bool for interop callers; it is true when at least one
		/// geometry of any kind is present.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		protected bool ContainsGeometry()
		{
			return (geometries.Count == 0 ? false : true);
		}
		
		/// <summary>
		/// Only geometries that are RevitMeshes count, so an element that holds only other geometry
		/// kinds reports false; structures and connectors are not looked at.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		protected bool ContainsSolid()
		{
			foreach (RevitGeometry value in geometries) {
				if (value is RevitMeshes)
					return true;
			}
			return false;
		}
		
		#endregion
		
		#region Public
		
		/// <summary>
		/// The field order must match Write exactly; for version 1, reading stops after the
		/// parameters, leaving uniqueID null and connectors empty.
		/// </summary>
		public virtual void Read(BinaryReader reader, uint version)
		{
			elementClassName = reader.ReadString();
			id = reader.ReadInt32();
			categoryID = reader.ReadInt32();
			levelID = reader.ReadInt32();
			materialColor = reader.ReadUInt32();
			
			structures.Read(reader, version);
			geometries.Read(reader, version);
			parameters.Read(reader, version);
			
			if (version >= 2){
				uniqueID = reader.ReadString();
				connectors.Read(reader, version);
			}
		}
		
		/// <summary>
		/// Mirrors Read. At version 2 or later, uniqueID and elementClassName must be non-null,
		/// since BinaryWriter.Write(string) throws on null.
		/// </summary>
		public virtual void Write(BinaryWriter writer, uint version)
		{
			writer.Write(elementClassName);
			writer.Write(id);
			writer.Write(categoryID);
			writer.Write(levelID);
			writer.Write(materialColor);
			
			structures.Write(writer, version);
			geometries.Write(writer, version);
			parameters.Write(writer, version);
			
			if (version >= 2) {
				writer.Write(uniqueID);
				connectors.Write(writer, version);
			}
		}
		
		/// <summary>
		/// The vector is a displacement added to every geometry, structure and connector; the
		/// element keeps no separate position of its own.
		/// </summary>
		public virtual void Move(Point vector)
		{
			foreach (RevitGeometry value in geometries) {
				value.Move(vector);
			}
			
			foreach (RevitStructure value in structures) {
				value.Move(vector);
			}

			foreach (RevitConnector value in connectors) {
				value.Move(vector);
			}
		}
		
		/// <summary>
		/// Applies the same matrix to all three collections so that they stay consistent with each
		/// other after the call.
		/// </summary>
		public virtual void Rotate(Matrix matrix)
		{
			foreach (RevitGeometry value in geometries) {
				value.Rotate(matrix);
			}
			
			foreach (RevitStructure value in structures) {
				value.Rotate(matrix);
			}

			foreach (RevitConnector value in connectors) {
				value.Rotate(matrix);
			}
		}
		
		#endregion
		
		#region Static
		/// <summary>
		/// The byte is cast to ElementTypes with no range check, and a value with no named member
		/// becomes its digits in the type name, e.g. 200 asks for "SelveFen.Revit200". The id is
		/// assigned only when creation returned an element; a null result passes through to the
		/// caller.
		/// </summary>
		public static RevitElement CreateElement(byte elementType, int id)
		{
			RevitElement element = CreateElement((ElementTypes)elementType);
			if (element != null) {
				element.id = id;
			}
			return element;
		}

		public static RevitElement CreateElement(ElementTypes elementType, int id)
		{
			RevitElement element = CreateElement(elementType);
			if (element != null) {
				element.id = id;
			}
			return element;
		}

		public static RevitElement CreateElement(byte elementType)
		{
			return CreateElement((ElementTypes)elementType);
		}

		/// <summary>
		/// Builds the type name from the enum name, e.g. ElementTypes.Beam gives
		/// "SelveFen.RevitBeam"; a missing type, a load failure or a type that is not a
		/// RevitElement yields null rather than an exception.
		/// </summary>
		public static RevitElement CreateElement(ElementTypes elementType)
		{
			// General is filtered out before reflection, so RevitGeneral is never created through
			// this path; callers get null for it just as for a failed load and must construct it
			// directly.
			if (elementType == ElementTypes.General) {
				// It handles it with the degeneracy of RevitGeneral class.
				return null;
			}
			
			string assemblyName = "SelveFen";
			string typeName = assemblyName + ".Revit" + elementType.ToString();
			object value;

			RevitElement element = null;
			try {
				// CreateInstanceAndUnwrap needs an assembly named exactly as assemblyName and a
				// public parameterless constructor on the type; any exception it raises is
				// swallowed into a null result.
				value = AppDomain.CurrentDomain.CreateInstanceAndUnwrap(assemblyName, typeName);
				element = value as RevitElement;
			} catch (Exception) {
				element = null;
			}
			
			return element;
		}

		/// <summary>
		/// Only Line and Arc location curves produce a curve; elements located by a point, elements
		/// with no location and other curve kinds return null.
		/// </summary>
		public virtual RevitCurve CreateSweepCurve(Autodesk.Revit.DB.Element sourceElement)
		{
			RevitCurve data = null;
			Autodesk.Revit.DB.LocationCurve lc;
			
			lc = sourceElement.Location as Autodesk.Revit.DB.LocationCurve;
			if (lc != null) {
				if (typeof(Autodesk.Revit.DB.Line).IsInstanceOfType(lc.Curve)) {
					data = RevitLine.Create((Autodesk.Revit.DB.Line)lc.Curve);
				}
				else if (typeof(Autodesk.Revit.DB.Arc).IsInstanceOfType(lc.Curve)) {
					data = RevitArc.Create((Autodesk.Revit.DB.Arc)lc.Curve);
				}
			}

			// Curves shorter than 0.1, in the units RevitCurve.Length uses, are discarded; e.g. a
			// line of length 0.05 returns null, so callers must handle null even for line-located
			// elements.
			if (data != null && data.Length < 0.1) data = null;

			return data;
		}
		
		/// <summary>
		/// Default normal of the element in its own unplaced frame, paired with
		/// GetOriginalInstanceVector; subclasses may override both.
		/// </summary>
		public virtual Point GetOriginalInstanceNormal()
		{
			return Point.ZVector;
		}

		public virtual Point GetOriginalInstanceVector()
		{
			return Point.XVector;
		}

		/// <summary>
		/// With an analytical local coordinate system, the sweep curve's start direction is the
		/// normal for every element type. Otherwise beams use the instance transform's X axis, or
		/// the curve direction when there is no transform, and other types use the transform's Z
		/// axis, or world Z. sweepCurve is read only in the first two cases, so it may be null for
		/// a non-beam element without a local coordinate system.
		/// </summary>
		public virtual Point GetInstanceNormal(Autodesk.Revit.DB.Element sourceElement, RevitCurve sweepCurve)
		{
			Point normal;
			Autodesk.Revit.DB.Transform tr = null;
			Autodesk.Revit.DB.Structure.AnalyticalModel analytical = sourceElement.GetAnalyticalModel();

			if (analytical != null) {
				try {
					tr = analytical.GetLocalCoordinateSystem();
				} catch (Autodesk.Revit.Exceptions.InvalidOperationException) {
					// The local coordinate system is not available; it is ignored.
				}
			}

			// Every branch below overwrites this empty point.
			normal = new Point();
			if (tr != null) {
				normal = sweepCurve.VectorS;
			} else {
				Autodesk.Revit.DB.Transform itr = null;
				if (typeof(Autodesk.Revit.DB.Instance).IsInstanceOfType(sourceElement)) {
					itr = ((Autodesk.Revit.DB.Instance)sourceElement).GetTransform();
				}
				
				if (ElementType == ElementTypes.Beam) {
					if (itr != null) {
						normal = RevitPrimitive.CreatePoint(itr.OfVector(Autodesk.Revit.DB.XYZ.BasisX));
					} else {
						normal = sweepCurve.VectorS;
					}
				} else {
					if (itr != null) {
						normal = RevitPrimitive.CreatePoint(itr.OfVector(Autodesk.Revit.DB.XYZ.BasisZ));
					} else {
						normal = Point.ZVector;
					}
				}
			}
			
			return normal;
		}

		/// <summary>
		/// Draws on the same sources as GetInstanceNormal in the same order: the analytical local
		/// frame first, then the instance transform, then fixed defaults, with beams using the
		/// curve when no transform exists.
		/// </summary>
		public virtual Point GetInstanceVector(Autodesk.Revit.DB.Element sourceElement, RevitCurve sweepCurve)
		{
			Point vector;
			Autodesk.Revit.DB.Transform itr = null;
			Autodesk.Revit.DB.Transform tr = null;
			Autodesk.Revit.DB.Structure.AnalyticalModel analytical = sourceElement.GetAnalyticalModel();
			
			if (analytical != null) {
				try {
					tr = analytical.GetLocalCoordinateSystem();
				} catch (Autodesk.Revit.Exceptions.InvalidOperationException) {
					// The local coordinate system is not available; it is ignored.
				}
			}
			
			vector = new Point();
			if (tr != null) {
				// With z the curve direction and a the local Y axis, the result points along the
				// part of a perpendicular to z, normalized. E.g. z = (1,0,0) and a = (0,0,1) give
				// z × a = (0,-1,0), then z × x = (0,0,-1) and a result of (0,0,1). When the curve
				// runs along local Y, the first cross product is zero.
				Point axis = RevitPrimitive.CreatePoint(tr.OfVector(Autodesk.Revit.DB.XYZ.BasisY));
				Point z = sweepCurve.VectorS;
				Point sec1 = Point.Cross(z, axis);
				Point x = sec1.UnitVector();
				Point sec2 = Point.Cross(z, x);
				
				vector = -sec2.UnitVector();
			} else {
				if (typeof(Autodesk.Revit.DB.Instance).IsInstanceOfType(sourceElement)) {
					itr = ((Autodesk.Revit.DB.Instance)sourceElement).GetTransform();
				}
				
				if (ElementType == ElementTypes.Beam) {
					if (itr != null) {
						vector = RevitPrimitive.CreatePoint(itr.OfVector(Autodesk.Revit.DB.XYZ.BasisY));
					} else {
						Point z = sweepCurve.VectorS;
						// Gives a direction that is horizontal and perpendicular to the curve,
						// with no normalization; a curve direction of (1,0,0) gives (0,1,0).
						vector = Point.Cross(Point.ZVector, z);
					}
				} else {
					if (itr != null) {
						vector = RevitPrimitive.CreatePoint(itr.OfVector(Autodesk.Revit.DB.XYZ.BasisX));
					} else {
						vector = Point.XVector;
					}
				}
			}
			
			return vector;
		}

		/// <summary>
		/// Fills only the fields shared by all kinds: id comes from CreateElement, and geometries,
		/// structures and connectors are not filled here. The base always returns true, so a false
		/// result can only come from an override.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool Initialize(Autodesk.Revit.DB.Element sourceElement)
		{
			Autodesk.Revit.DB.Document document = sourceElement.Document;

			elementClassName = sourceElement.GetType().ToString();
			uniqueID = sourceElement.UniqueId;
			// categoryID stays 0 when the element has no category or an invalid category id.
			if (sourceElement.Category != null && sourceElement.Category.Id != null && sourceElement.Category.Id != Autodesk.Revit.DB.ElementId.InvalidElementId) {
				categoryID = sourceElement.Category.Id.IntegerValue;
			}
			
			// A level id of 0 means none was found. The fallbacks are tried in order: first the
			// railing's host, then the elements joined to this one.
			levelID = GetLevelID(sourceElement);
			if (levelID == 0) {
				Autodesk.Revit.DB.Architecture.Railing railing = sourceElement as Autodesk.Revit.DB.Architecture.Railing;
				if (railing != null && railing.HostId != Autodesk.Revit.DB.ElementId.InvalidElementId) {
					Autodesk.Revit.DB.Element host = document.GetElement(railing.HostId);
					if (host != null) {
						levelID = GetLevelID(host);
					}
				}
			}
			
			if (levelID == 0) {
				ICollection<Autodesk.Revit.DB.ElementId> joinedIds = Autodesk.Revit.DB.JoinGeometryUtils.GetJoinedElements(document, sourceElement);
				if (joinedIds != null) {
					foreach (Autodesk.Revit.DB.ElementId joinedId in joinedIds) {
						Autodesk.Revit.DB.Element joinedElement = document.GetElement(joinedId);
						if (joinedElement != null) {
							int joinedLevelID = GetLevelID(joinedElement);
							// Each joined element's result is stored and the loop stops at the
							// first nonzero one, so levelID stays 0 only when every joined element
							// also gave 0.
							levelID = joinedLevelID;
							if (joinedLevelID != 0) break;
						}
					}
				}
			}
			
			parameters = GetRevitParameters(sourceElement);
			
			// Assessment value of the material
			if (document != null) {
				// Keeps the color of the material with the largest area. Because the comparison is
				// strict and starts at 0, ties keep the earlier material and materials with zero
				// area never win; e.g. areas of 2 for red, 5 for blue and 5 for green give blue.
				double mostArea = 0;
				foreach (Autodesk.Revit.DB.ElementId materialId in sourceElement.GetMaterialIds(false)) {
					Autodesk.Revit.DB.Material material = document.GetElement(materialId) as Autodesk.Revit.DB.Material;
					if (material != null) {
						Autodesk.Revit.DB.Color color = material.Color;
						if (color != null) {
							double area = sourceElement.GetMaterialArea(materialId, false);
							if (area > mostArea) {
								materialColor = RevitPrimitive.GetColor(color);
								mostArea = area;
							}
						}
					}
				}
			}
			
			return true;
		}

		/// <summary>
		/// Recurses into every GeometryInstance and appends enabled solids and meshes to the
		/// caller's lists. Objects whose graphics style category RevitContents reports as hidden
		/// are skipped along with everything beneath them. Passing null for one list drops that
		/// kind while the walk continues.
		/// </summary>
		public static void GetSolidAndMeshList(Autodesk.Revit.DB.Element sourceElement, Autodesk.Revit.DB.GeometryElement geometryElement, List<Autodesk.Revit.DB.Solid> solidList, List<Autodesk.Revit.DB.Mesh> meshList)
		{
			if (geometryElement == null) return;

			foreach (Autodesk.Revit.DB.GeometryObject geometryObject in geometryElement)
			{
				Autodesk.Revit.DB.GraphicsStyle gs = sourceElement.Document.GetElement(geometryObject.GraphicsStyleId) as Autodesk.Revit.DB.GraphicsStyle;
				if (gs != null) {
					if (RevitContents.IsHiddenCategory(gs.GraphicsStyleCategory))
						continue;
				}

				if (typeof(Autodesk.Revit.DB.GeometryInstance).IsInstanceOfType(geometryObject))
				{
					Autodesk.Revit.DB.GeometryElement element = ((Autodesk.Revit.DB.GeometryInstance)geometryObject).GetInstanceGeometry();
					if (element != null)
						GetSolidAndMeshList(sourceElement, element, solidList, meshList);
				}
				else if (typeof(Autodesk.Revit.DB.Solid).IsInstanceOfType(geometryObject))
				{
					if (solidList != null) {
						Autodesk.Revit.DB.Solid solid = ((Autodesk.Revit.DB.Solid)geometryObject);
						if (RevitGeometry.IsEnabledSolid(solid)) {
							solidList.Add(solid);
						}
					}
				}
				else if (typeof(Autodesk.Revit.DB.Mesh).IsInstanceOfType(geometryObject))
				{
					if (meshList != null) {
						Autodesk.Revit.DB.Mesh mesh = (Autodesk.Revit.DB.Mesh)geometryObject;
						if (RevitGeometry.IsEnabledMesh(mesh)) {
							meshList.Add(mesh);
						}
					}
				}
			}
		}

		/// <summary>
		/// Family instances answer through their MEPModel, and the listed duct, pipe, wire and
		/// cable tray or conduit classes answer directly; any other element, or a family instance
		/// without an MEPModel, gives null.
		/// </summary>
		public static Autodesk.Revit.DB.ConnectorManager GetConnectorManager(Autodesk.Revit.DB.Element sourceElement)
		{
			if (typeof(Autodesk.Revit.DB.FamilyInstance).IsInstanceOfType(sourceElement))
			{
				Autodesk.Revit.DB.FamilyInstance fm = (Autodesk.Revit.DB.FamilyInstance)sourceElement;
				if (fm.MEPModel != null) {
					return fm.MEPModel.ConnectorManager;
				}
			} else if (typeof(Autodesk.Revit.DB.Mechanical.Duct).IsInstanceOfType(sourceElement)) {
				return ((Autodesk.Revit.DB.Mechanical.Duct)sourceElement).ConnectorManager;
			} else if (typeof(Autodesk.Revit.DB.Plumbing.Pipe).IsInstanceOfType(sourceElement)) {
				return ((Autodesk.Revit.DB.Plumbing.Pipe)sourceElement).ConnectorManager;
			} else if (typeof(Autodesk.Revit.DB.Mechanical.FlexDuct).IsInstanceOfType(sourceElement)) {
				return ((Autodesk.Revit.DB.Mechanical.FlexDuct)sourceElement).ConnectorManager;
			} else if (typeof(Autodesk.Revit.DB.Plumbing.FlexPipe).IsInstanceOfType(sourceElement)) {
				return ((Autodesk.Revit.DB.Plumbing.FlexPipe)sourceElement).ConnectorManager;
			} else if (typeof(Autodesk.Revit.DB.Electrical.Wire).IsInstanceOfType(sourceElement)) {
				return ((Autodesk.Revit.DB.Electrical.Wire)sourceElement).ConnectorManager;
			} else if (typeof(Autodesk.Revit.DB.Electrical.CableTrayConduitBase).IsInstanceOfType(sourceElement)) {
				return ((Autodesk.Revit.DB.Electrical.CableTrayConduitBase)sourceElement).ConnectorManager;
			}
			
			return null;
		}
		
		// It controls the number of connectors of Familyinstance.
		public static List<Autodesk.Revit.DB.Connector> GetConnectors(Autodesk.Revit.DB.Element sourceElement)
		{
			Autodesk.Revit.DB.ConnectorManager manager = GetConnectorManager(sourceElement);
			List<Autodesk.Revit.DB.Connector> connectorList = new List<Autodesk.Revit.DB.Connector>();

			if (manager == null)
				return connectorList;

			
			foreach (Autodesk.Revit.DB.Connector connector in manager.Connectors) {
				if (connector.ConnectorType == Autodesk.Revit.DB.ConnectorType.End
				    || connector.ConnectorType == Autodesk.Revit.DB.ConnectorType.Curve
				    || connector.ConnectorType == Autodesk.Revit.DB.ConnectorType.Physical)
				{
					connectorList.Add(connector);
				}
			}

			return connectorList;
		}
		
		public static RevitConnectors GetRevitConnectors(Autodesk.Revit.DB.Element sourceElement)
		{
			List<Autodesk.Revit.DB.Connector> connectorList = GetConnectors(sourceElement);
			RevitConnectors connectors = new RevitConnectors();

			foreach (Autodesk.Revit.DB.Connector value in connectorList) {
				RevitConnector connector = new RevitConnector();
				// Connectors whose Initialize returns false are dropped, so the result may hold
				// fewer entries than GetConnectors returned.
				if (connector.Initialize(value)) {
					connectors.Add(connector);
				}
			}

			return connectors;
		}

		/// <summary>
		/// Follows the order of GetOrderedParameters and skips parameters that have no definition
		/// or an empty name. The value prefers the formatted AsValueString, then AsString, then an
		/// empty string, so Value is never null.
		/// </summary>
		public static RevitParameters GetRevitParameters(Autodesk.Revit.DB.Element sourceElement)
		{
			RevitParameter parameter;
			RevitParameters value = new RevitParameters();

			foreach (Autodesk.Revit.DB.Parameter param in sourceElement.GetOrderedParameters()) {
				if (param.Definition == null) continue;

				parameter = new RevitParameter();
				parameter.BuiltInParameterGroup = ((Autodesk.Revit.DB.BuiltInParameterGroup)param.Definition.ParameterGroup).ToString();
				parameter.Group = Autodesk.Revit.DB.LabelUtils.GetLabelFor(param.Definition.ParameterGroup);
				parameter.Name = param.Definition.Name;
				
				string str = param.AsValueString();
				parameter.Value = str;
				if (string.IsNullOrEmpty(str)) {
					parameter.Value = param.AsString();
				}

				if (parameter.Value == null) {
					parameter.Value = "";
				}

				if (string.IsNullOrEmpty(parameter.BuiltInParameterGroup)) {
					parameter.BuiltInParameterGroup = "";
				}

				if (!string.IsNullOrEmpty(parameter.Name)) {
					value.Add(parameter);
				}
			}

			return value;
		}
		
		// It controls the number of subparts of the assembly.
		// If there is no subpart, given origin Element is returned and added to the list.
		public static List<Autodesk.Revit.DB.Element> GetComponents(Autodesk.Revit.DB.Element sourceElement)
		{
			List<Autodesk.Revit.DB.Element> elements = new List<Autodesk.Revit.DB.Element>();

			elements.Add(sourceElement);

			Autodesk.Revit.DB.FamilyInstance componentIDs = sourceElement as Autodesk.Revit.DB.FamilyInstance;
			if (componentIDs == null) {
				return elements;
			}
			
			foreach (Autodesk.Revit.DB.ElementId id in componentIDs.GetSubComponentIds()) {
				Autodesk.Revit.DB.Element element = componentIDs.Document.GetElement(id);
				if (element != null) {
					elements.AddRange(GetComponents(element));
				}
			}
			
			return elements;
		}
		
		/// <summary>
		/// A valid LevelId wins. Otherwise, built-in ElementId parameters that point at a Level are
		/// scanned: one whose built-in name contains "BASE_" is taken at once, else the first level
		/// met in iteration order. E.g. a top level 12 seen before a base level 7 gives 7, and the
		/// top level alone gives 12. Returns 0 when nothing is found.
		/// </summary>
		public static int GetLevelID(Autodesk.Revit.DB.Element element)
		{
			// The LevelId of the solid body does not hold. I seek a level from the parameter.
			// CategoryType.Annotation does not have mainly LevelParam.
			// In addition, if the parameter of the associated element is a Level type and it contains it, it tries acquisition.
			
			int retLevel = 0;
			if (element.LevelId != null && element.LevelId != Autodesk.Revit.DB.ElementId.InvalidElementId) {
				retLevel = element.LevelId.IntegerValue;
			} else {
				Autodesk.Revit.DB.Document document = element.Document;
				if (document != null) {
					int elementLevel = 0;		// for Non LEVEL_PARAM
					foreach (Autodesk.Revit.DB.Parameter param in element.Parameters) {
						if (param.StorageType != Autodesk.Revit.DB.StorageType.ElementId || !param.HasValue) continue;
						if (!(param.Definition is Autodesk.Revit.DB.InternalDefinition)) continue;
						
						Autodesk.Revit.DB.Level level = document.GetElement(param.AsElementId()) as Autodesk.Revit.DB.Level;
						if (level != null) {
							if (((Autodesk.Revit.DB.BuiltInParameter)((Autodesk.Revit.DB.InternalDefinition)param.Definition).BuiltInParameter).ToString().IndexOf("BASE_") >= 0) {
								retLevel = level.Id.IntegerValue;
								break;
							} else if (elementLevel == 0) {
								elementLevel = level.Id.IntegerValue;
							}
						}
					}
					
					if (retLevel == 0 && elementLevel != 0) {
						retLevel = elementLevel;
					}
				}
			}
			return retLevel;
		}

		#endregion
	}
}
