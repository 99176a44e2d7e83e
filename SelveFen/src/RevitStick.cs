/*
 * Turns a Revit family instance for a linear member into export data. It either builds swept
 * structures (a profile moved along a sweep curve, with setbacks at both ends) and adds them to
 * structures, or falls back to mesh copies of the instance's solids and meshes in geometries.
 * Initialize reads the geometry inside a sub-transaction that unjoins cutting elements, then hands
 * it to InitializeStructure. That method tries a profile taken from the family mapping settings
 * first, then a profile recognised from the family's own geometry, and only then the plain mesh
 * fallback. Subclasses decide through IsSupportProfile which recognised profile types are
 * accepted.
 */
using System;
using System.Collections.Generic;
using DotCAD.Math;
using Autodesk.Revit.DB;
using NorleVan.Debug;
using System.Runtime.InteropServices;
using Point = DotCAD.Math.Point;

namespace SelveFen
{
  /// <summary>
  /// Base for stick-like elements; the methods here only ever append to the structures and
  /// geometries collections inherited from RevitElement.
  /// </summary>
  public abstract class RevitStick : RevitElement
  {
    /// <summary>
    /// Set to true by InitializeStructure_Mapping when it adds a structure built from mapping
    /// values; nothing in this class sets it back to false.
    /// </summary>
    protected bool mappingStructure = false;

    public RevitStick()
    {
    }

    /// <summary>
    /// Filter used by InitializeStructure_Geometry for profiles recognised from geometry. This base
    /// version rejects every type, so unless a subclass overrides it, the geometry path keeps no
    /// profile and every solid is exported as a mesh. The U1 marshalling passes the bool as a
    /// single byte.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool IsSupportProfile(PrimitiveTypes profileType)
    {
      return false;
    }

    /// <summary>
    /// Returns false when base initialisation fails, when the element is not a FamilyInstance, when
    /// it has no geometry, or when any step throws. Otherwise the result is InitializeStructure's,
    /// or failing that whatever ContainsSolid reports. Sub-component geometry is always added as
    /// plain meshes and never analysed as a structure.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool Initialize(Element sourceElement)
    {
      if (!base.Initialize(sourceElement)) return false;
      FamilyInstance familyInstance = sourceElement as FamilyInstance;
      if (familyInstance == null) return false;

      // Declared outside the try so the finally block can close the sub-transaction even when a
      // later step throws.
      SubTransaction subTransaction = null;
      try
      {
        // Opens a sub-transaction that unjoins cutting elements of type HostObject from the
        // instance, so the geometry below is read without those joins. The matching
        // EndUnjoinCuttingElements in finally has to run on every path that got here.
        subTransaction = RevitStructure.BeginUnjoinCuttingElements(familyInstance, new Type[] { typeof(HostObject) });

        // GeometryElementの作成（大元の要素）．
        Options geometryOptions = sourceElement.Document.Application.Create.NewGeometryOptions();
        // Fine detail makes Revit return the most detailed representation the family defines.
        geometryOptions.DetailLevel = ViewDetailLevel.Fine;
        GeometryElement geometryElement = familyInstance.get_Geometry(geometryOptions);
        if (geometryElement != null)
        {
          List<Solid> solidList = new List<Solid>();
          List<Mesh> meshList = new List<Mesh>();
          // The main element's solids and meshes are only collected here; InitializeStructure
          // later decides whether they become structures or meshes.
          RevitElement.GetSolidAndMeshList(sourceElement, geometryElement, solidList, meshList);
          // Nested sub-components are read with the same options; a missing element or one without
          // geometry is skipped silently.
          foreach (ElementId subComponentId in familyInstance.GetSubComponentIds())
          {
            Element subComponent = familyInstance.Document.GetElement(subComponentId);
            if (subComponent != null)
            {
              GeometryElement subGeometryElement = subComponent.get_Geometry(geometryOptions);
              if (subGeometryElement != null)
              {
                List<Solid> subSolidList = new List<Solid>();
                List<Mesh> subMeshList = new List<Mesh>();
                RevitElement.GetSolidAndMeshList(sourceElement, subGeometryElement, subSolidList, subMeshList);
                foreach (Solid solid in subSolidList)
                {
                  // Sub-component solids and meshes go straight into geometries, so they never
                  // take part in sweep recognition.
                  geometries.Add(RevitMeshes.Create(sourceElement.Document, solid));
                }
                foreach (Mesh mesh in subMeshList)
                {
                  geometries.Add(RevitMeshes.Create(sourceElement.Document, mesh));
                }
              }
            }
          }

          // When InitializeStructure returns false, for example because only meshes were found,
          // the result falls back to what ContainsSolid reports.
          return (InitializeStructure(sourceElement, solidList, meshList) || this.ContainsSolid());
        }
      }
      catch (Exception exception)
      {
        // Any exception while reading geometry or building structures, including a failed cast of
        // a mapping value, is logged against the source element and becomes a false result instead
        // of propagating.
        Debugger.AddError(exception, exception.ToString(), sourceElement);
      }
      finally
      {
        if (subTransaction != null)
        {
          // Ends the unjoin sub-transaction on every path that started one, after all geometry has
          // been read.
          RevitStructure.EndUnjoinCuttingElements(subTransaction);
        }
      }

      // Reached when the geometry element was null or an exception was caught.
      return false;
    }

    /// <summary>
    /// Chooses how the collected solids and meshes are represented. A sweep is tried only when
    /// nothing cuts the instance and CreateSweepCurve returns a curve. The mapping path then runs
    /// first and the geometry path second, and the first one to return true ends the method.
    /// Otherwise every solid and mesh is added as a mesh. Example: a beam with one opening skips
    /// both sweep paths and returns true only if at least one solid was collected.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool InitializeStructure(Element sourceElement, List<Solid> solidList, List<Mesh> meshList)
    {
      FamilyInstance familyInstance = sourceElement as FamilyInstance;
      if (familyInstance == null) return false;

      bool canSweep = true;

      List<ElementId> cuttingElementIds = new List<ElementId>();
      // Void instances cutting this instance and opening elements are pooled; a single one of
      // either kind disables sweeping.
      cuttingElementIds.AddRange(InstanceVoidCutUtils.GetCuttingVoidInstances(familyInstance));
      cuttingElementIds.AddRange(RevitContents.GetOpeningElements(familyInstance));
      if (cuttingElementIds.Count != 0) canSweep = false;

      // The curve is built even when sweeping is already ruled out; its value only matters while
      // canSweep is still true.
      RevitCurve sweepCurve = CreateSweepCurve(familyInstance);
      if (canSweep)
        canSweep = (sweepCurve != null);

      bool result = false;
      if (canSweep)
      {
        // Normal and vector fix the section plane and are passed unchanged to both sweep paths, so
        // both read profile sizes in the same frame.
        Point normal = GetInstanceNormal(familyInstance, sweepCurve);
        Point vector = GetInstanceVector(familyInstance, sweepCurve);
        
        // Mapping settings take priority over geometric recognition. A false result adds nothing
        // to structures or geometries, but the mapping values it read may already have changed
        // sweepCurve in place before it gave up.
        result = InitializeStructure_Mapping(familyInstance, solidList, meshList, sweepCurve, normal, vector);
        if (result)
          return result;

        // Runs only when the mapping path declined. For a straight sweep curve it always returns
        // true, so the fallback below is reached only for other curve kinds or when sweeping is
        // disabled.
        result = InitializeStructure_Geometry(familyInstance, solidList, meshList, sweepCurve, normal, vector);
        if (result)
          return result;
      }
      // Checks for at least one solid without counting. An element with only meshes still gets its
      // meshes added but returns false.
      if (solidList.GetEnumerator().MoveNext())
      {
        result = true;
        foreach (Solid solid in solidList)
        {
          geometries.Add(RevitMeshes.Create(sourceElement.Document, solid));
        }
      }
      foreach (Mesh mesh in meshList)
      {
        geometries.Add(RevitMeshes.Create(sourceElement.Document, mesh));
      }

      return result;
    }

    /// <summary>
    /// Recognises section profiles in the family's untransformed geometry and matches them against
    /// the instance's solids. Pass one reads each original solid in family coordinates and derives
    /// a profile, either from a swept polyface or, failing that, from two opposite faces that form
    /// a hollow rectangle (an O-type section); only profiles accepted by IsSupportProfile are kept.
    /// Pass two sweeps each instance solid along the line: a solid whose profile matches a kept
    /// profile becomes a swept structure, and the rest become meshes. Returns false only when the
    /// sweep curve is not a RevitLine.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool InitializeStructure_Geometry(FamilyInstance familyInstance, List<Solid> solidList, List<Mesh> meshList, RevitCurve sweepCurve, Point normal, Point vector)
    {

      if (!typeof(RevitLine).IsInstanceOfType(sweepCurve)) return false;

      Options geometryOptions = familyInstance.Document.Application.Create.NewGeometryOptions();
      geometryOptions.DetailLevel = ViewDetailLevel.Fine;


      List<Solid> originalSolidList = new List<Solid>();
      // No mesh list is passed for the original geometry, so only solids can yield profiles.
      RevitElement.GetSolidAndMeshList(familyInstance, familyInstance.GetOriginalGeometry(geometryOptions), originalSolidList, null);
      List<RevitLoop> gainedProfileList = new List<RevitLoop>();
      foreach (Solid solid in originalSolidList)
      {
        RevitLoop loop = null;
        Polyface currentPolyface = null;

        Point startPoint = Point.Empty;
        // In family coordinates the profile plane comes from the original normal and vector, with
        // Point.Empty as the start point.
        Point originalVector = GetOriginalInstanceVector();
        Point originalNormal = GetOriginalInstanceNormal();
        currentPolyface = RevitPrimitive.GetSweptPolyface(solid, originalNormal, originalVector, startPoint, true);
        if (currentPolyface != null)
        {

          // The polyface found in family coordinates is re-based onto the instance frame, with the
          // sweep line's start point as its reference, so its loop can be compared with the
          // instance profiles in pass two.
          currentPolyface.Normal = normal;
          currentPolyface.Vector = vector;
          currentPolyface.Point = ((RevitLine)(sweepCurve)).PointS;
          loop = RevitLoop.CreateFromPolyface(currentPolyface);
        }
        else
        {
          // Fallback for solids that give no swept polyface: take the largest face along the
          // original normal and the largest face along the opposite direction.
          Face largestFace = RevitStructure.GetLargestFace(GetOriginalInstanceNormal(), solid);
          Face oppositeFace = RevitStructure.GetLargestFace(-GetOriginalInstanceNormal(), solid);
          if (largestFace != null && oppositeFace != null)
          {
            List<Point2DArray> minList2d = new List<Point2DArray>();
            List<Point2DArray> clockWiseList2d = new List<Point2DArray>();
            originalVector = GetOriginalInstanceVector();
            originalNormal = GetOriginalInstanceNormal();
            startPoint = Point.Empty;
            // Each face's edges are flattened into 2D in the original plane. The checks below
            // treat the minList2d loops as outer boundaries and the clockWiseList2d loops as inner
            // ones.
            RevitPrimitive.CreateEdge2DArrays(largestFace, startPoint, originalNormal, originalVector, minList2d, clockWiseList2d);
            List<Point2DArray> oppositeMinList2d = new List<Point2DArray>();
            List<Point2DArray> oppositeClockWiseList2d = new List<Point2DArray>();
            originalVector = GetOriginalInstanceVector();
            originalNormal = GetOriginalInstanceNormal();
            startPoint = Point.Empty;
            RevitPrimitive.CreateEdge2DArrays(oppositeFace, startPoint, originalNormal, originalVector, oppositeMinList2d, oppositeClockWiseList2d);
            // Exactly one loop of each kind is required on both faces; a face with two holes or
            // none fails here, and that solid yields no profile.
            if ((minList2d.Count == 1) && (clockWiseList2d.Count == 1) && (oppositeMinList2d.Count == 1) && (oppositeClockWiseList2d.Count == 1))
            {
              Rectangle outerRectangle = new Rectangle();
              Rectangle oppositeOuterRectangle = new Rectangle();
              if (minList2d[0].TryGetRectangle(ref outerRectangle) && oppositeMinList2d[0].TryGetRectangle(ref oppositeOuterRectangle))
              {
                Rectangle innerRectangle = new Rectangle();
                Rectangle oppositeInnerRectangle = new Rectangle();
                // Together these conditions describe a uniform rectangular tube. Both loops on
                // each face are rectangles, all four share a centre and a direction, and the wall
                // is equally thick on the width and height sides and on both faces. Example: outer
                // 200 x 300 with inner 180 x 280 gives 20 and 20 and passes, while inner 180 x 260
                // gives 20 and 40 and fails.
                if (clockWiseList2d[0].TryGetRectangle(ref innerRectangle) && oppositeClockWiseList2d[0].TryGetRectangle(ref oppositeInnerRectangle)
                  && outerRectangle.Center.IsNearXY(innerRectangle.Center)
                  && oppositeOuterRectangle.Center.IsNearXY(oppositeInnerRectangle.Center)
                  && outerRectangle.Center.IsNearXY(oppositeOuterRectangle.Center)
                  && outerRectangle.Vector.IsNearXY(innerRectangle.Vector)
                  && oppositeOuterRectangle.Vector.IsNearXY(oppositeInnerRectangle.Vector)
                  && outerRectangle.Vector.IsNearXY(oppositeOuterRectangle.Vector)
                  && Calc.IsNearValue((outerRectangle.Width - innerRectangle.Width), (outerRectangle.Height - innerRectangle.Height))
                  && Calc.IsNearValue((oppositeOuterRectangle.Width - oppositeInnerRectangle.Width), (oppositeOuterRectangle.Height - oppositeInnerRectangle.Height))
                  && Calc.IsNearValue((outerRectangle.Width - innerRectangle.Width), (oppositeOuterRectangle.Width - oppositeInnerRectangle.Width)))
                {
                  // The plane matrix maps the face's 2D coordinates into the instance frame, and
                  // adding the line's start point then places the base point on the member.
                  Matrix matrix = Matrix.FromPlane(normal, vector);
                  RevitShapeOfOType oTypeProfile = new RevitShapeOfOType();
                  oTypeProfile.Shape.BasePoint = (Point)((outerRectangle.Center * matrix) + ((RevitLine)sweepCurve).PointS);
                  oTypeProfile.Shape.Vector = (Point)(outerRectangle.Vector * matrix);
                  oTypeProfile.Shape.Normal = (Point)(outerRectangle.Normal * matrix);
                  oTypeProfile.Shape.Width = outerRectangle.Width;
                  oTypeProfile.Shape.Height = outerRectangle.Height;
                  // Wall thickness is half the width difference because the inner loop is inset on
                  // both sides; 200 and 180 give 10.
                  oTypeProfile.Shape.FlangeThickness = (outerRectangle.Width - innerRectangle.Width) * 0.5;
                  loop = oTypeProfile;
                }
              }
            }
          }
        }
        if (loop == null)
        {
          continue;
        }

        // Profiles of unsupported types are dropped, so their solids end up as meshes in pass two.
        if (IsSupportProfile(loop.PrimitiveType))
        {
          gainedProfileList.Add(loop);
        }
      }


      foreach (Solid solid in solidList)
      {
        // Instance solids are swept in the instance frame, starting from the line's start point,
        // so they can be compared with the re-based profiles from pass one.
        Polyface sweptPolyface = RevitPrimitive.GetSweptPolyface(solid, normal, vector, ((RevitLine)(sweepCurve)).PointS, false);
        if (sweptPolyface != null)
        {
          RevitLoop sweptProfile = RevitLoop.CreateFromPolyface(sweptPolyface);
          if (sweptProfile != null)
          {
            // Each kept profile can match only once, because the first matching index is taken and
            // that profile is removed below. Two identical instance solids therefore need two kept
            // profiles.
            int profileIndex = -1;
            for (int index = 0; index < gainedProfileList.Count; index++)
            {
              RevitLoop profile = gainedProfileList[index];
              // When a kept O-type profile meets a swept rectangle, the comparison uses a
              // rectangle built from the O-type's outer size, base point and directions.
              if (typeof(RevitShapeOfOType).IsInstanceOfType(profile) && typeof(RevitRectangle).IsInstanceOfType(sweptProfile))
              {
                RevitShapeOfOType gainedOType = (RevitShapeOfOType)profile;
                RevitRectangle sweptRectangle = new RevitRectangle();
                sweptRectangle.Shape.Center = gainedOType.Shape.BasePoint;
                sweptRectangle.Shape.Vector = gainedOType.Shape.Vector;
                sweptRectangle.Shape.Normal = gainedOType.Shape.Normal;
                sweptRectangle.Shape.Width = gainedOType.Shape.Width;
                sweptRectangle.Shape.Height = gainedOType.Shape.Height;
                if (sweptProfile.IsNear(sweptRectangle))
                {
                  // The kept O-type is cloned, so the kept list is not changed. The clone takes
                  // the swept rectangle's centre as its base point, joining the wall thickness
                  // found in pass one with the position found in pass two.
                  RevitShapeOfOType newOtype = (RevitShapeOfOType)gainedOType.Clone();
                  newOtype.Shape.BasePoint = ((RevitRectangle)sweptProfile).Shape.Center;
                  sweptProfile = newOtype;
                  profileIndex = index;
                  break;
                }
              }
              else if (sweptProfile.IsNear(profile))
              {
                profileIndex = index;
                break;
              }
            }
            if (profileIndex >= 0)
            {
              bool isBeam = (ElementType == ElementTypes.Beam);
              double startSetBack = 0.0;
              Point startSetNormal = new Point();
              double endSetBack = 0.0;
              Point endSetNormal = new Point();

              // Start and end setbacks and their normals are derived from this single solid, and
              // isBeam selects the beam-specific handling.
              RevitStructure.ComputeSetBack(sweepCurve, sweptProfile, solid, isBeam, ref startSetBack, ref startSetNormal, ref endSetBack, ref endSetNormal);

              RevitSwept newStructure = (RevitSwept)RevitStructure.CreateStructure(StructureTypes.Swept);
              newStructure.Profile = sweptProfile;
              // The curve is cloned so each structure owns its copy.
              newStructure.SweepCurve = (RevitCurve)(sweepCurve.Clone());
              newStructure.StartSetBack = startSetBack;
              newStructure.StartSetNormal = startSetNormal;
              newStructure.EndSetBack = endSetBack;
              newStructure.EndSetNormal = endSetNormal;
              structures.Add(newStructure);
              // Removing the used profile keeps it from matching a second solid.
              gainedProfileList.RemoveAt(profileIndex);

              // In debug mode the replaced solid is also exported, marked Replaced, next to the
              // structure that stands in for it.
              if (ExportSettings.DebugMustExportSolids)
              {
                RevitMeshes item = RevitMeshes.Create(familyInstance.Document, solid);
                item.Replaced = true;
                geometries.Add(item);
              }
              continue;
            }
          }
        }
        // Solids that gave no profile or matched no kept profile are exported unchanged as meshes.
        geometries.Add(RevitMeshes.Create(familyInstance.Document, solid));
      }

      foreach (Mesh mesh in meshList)
      {
        geometries.Add(RevitMeshes.Create(familyInstance.Document, mesh));
      }
      // True even when no solid matched, because by now every solid and mesh has been exported in
      // some form.
      return true;
    }

    /// <summary>
    /// Builds a swept or haunch structure from numbers in the family mapping settings instead of
    /// from geometry. The entry is looked up by category id, family name, instance name and the
    /// sweep curve's primitive type. General and PartsInstance entries export all geometry as
    /// meshes and return true. Entries that are not stick items, or that give no usable profile,
    /// return false. Mapping values move and resize sweepCurve in place.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool InitializeStructure_Mapping(FamilyInstance familyInstance, List<Solid> solidList, List<Mesh> meshList, RevitCurve sweepCurve, Point normal, Point vector)
    {
      FamilySymbol symbol = familyInstance.Symbol;
      if ((symbol != null) && (symbol.Category != null))
      {
        var mappingItem = ExportSettings.FamilyMapping[symbol.Category.Id.IntegerValue, symbol.FamilyName, familyInstance.Name, sweepCurve.PrimitiveType];
        if (mappingItem == null) return false;

        if ((mappingItem.ElementType != ElementTypes.General) && (mappingItem.ElementType != ElementTypes.PartsInstance))
        {
          // vectorE is the unit cross product of normal and vector. It gives the direction for
          // cross-direction setbacks and for the beam offset.
          Point vectorS = Point.Cross(normal, vector);
          Point vectorE = vectorS.UnitVector();
          bool result = false;
          FamilyMapping.ItemOfStick item = mappingItem as FamilyMapping.ItemOfStick;
          if (item == null) return false;

          // Other structure types leave result false, so InitializeStructure goes on to the
          // geometry path.
          if ((item.StructureType == StructureTypes.Swept) || (item.StructureType == StructureTypes.Haunch))
          {
            RevitSwept revitSwept;
            if (item.StructureType == StructureTypes.Haunch)
            {
              revitSwept = new RevitHaunch();
            }
            else
            {
              revitSwept = new RevitSwept();
            }

            RevitLoop sweepProfile = null;
            RevitLoop profileHaunchS = null;
            RevitLoop profileHaunchE = null;
            // Three rectangles share the instance frame: the main section at the curve start, and
            // haunch sections at the start and end points. The haunch rectangles become profiles
            // only when a RevitHaunch is built.
            if (item.ProfileType == PrimitiveTypes.Rectangle)
            {
              Rectangle rectangleOfBasePoint = new Rectangle();
              rectangleOfBasePoint.Center = sweepCurve.PointS;
              rectangleOfBasePoint.Vector = vector;
              rectangleOfBasePoint.Normal = normal;

              Rectangle rectangleOfHaunchS = new Rectangle();
              rectangleOfHaunchS.Center = sweepCurve.PointS;
              rectangleOfHaunchS.Vector = vector;
              rectangleOfHaunchS.Normal = normal;

              Rectangle rectangleOfHaunchE = new Rectangle();
              rectangleOfHaunchE.Center = sweepCurve.PointE;
              rectangleOfHaunchE.Vector = vector;
              rectangleOfHaunchE.Normal = normal;

              Dictionary<FamilyMapping.MappingParameter, object> values;
              values = FamilyMapping.GetMappingValues(item, familyInstance, symbol);
              // Each value is unboxed with a cast to double, so a mapping value of any other type
              // throws InvalidCastException, which Initialize catches and logs.
              foreach (FamilyMapping.MappingParameter parameter in values.Keys)
              {
                object value = values[parameter];
                switch (parameter)
                {
                  case FamilyMapping.MappingParameter.Width:
                    rectangleOfBasePoint.Width = (double)value;
                    break;

                  case FamilyMapping.MappingParameter.Height:
                    rectangleOfBasePoint.Height = (double)value;
                    break;

                  case FamilyMapping.MappingParameter.Length:
                    // The mapped length replaces the curve's own length.
                    sweepCurve.Length = (double)value;
                    break;

                  case FamilyMapping.MappingParameter.SetbackOfNormalDirection:
                    // On an arc the normal-direction setback changes the radius instead of moving
                    // the curve. With the arc normal pointing up (positive Z) the radius shrinks
                    // by the value, otherwise it grows. Example: radius 5000 and value 100 give
                    // 4900 for an upward normal and 5100 for a downward one.
                    if (typeof(RevitArc).IsInstanceOfType(sweepCurve))
                    {
                      RevitArc basePointArc = (RevitArc)sweepCurve;
                      if (basePointArc.Shape.Normal.Z > 0.0)
                      {
                        basePointArc.Shape.Radius -= (double)value;
                      }
                      else
                      {
                        basePointArc.Shape.Radius += (double)value;
                      }
                    }
                    else
                    {
                      // A non-arc curve is moved along vector by the setback. The section centre
                      // below moves by the same amount for both curve kinds.
                      Point moveVector = (Point)(vector * ((double)value));
                      sweepCurve.Move(moveVector);
                    }
                    rectangleOfBasePoint.Center += (Point)(vector * ((double)value));
                    // Haunch rectangles follow the setback only when a haunch is being built; a
                    // plain swept structure never uses them.
                    if (typeof(RevitHaunch).IsInstanceOfType(revitSwept))
                    {
                      rectangleOfHaunchS.Center += (Point)(vector * ((double)value));
                      rectangleOfHaunchE.Center += (Point)(vector * ((double)value));
                    }
                    break;

                  case FamilyMapping.MappingParameter.SetbackOfCrossDirection:
                    {
                      Point moveVector = (Point)(vectorE * ((double)value));
                      sweepCurve.Move(moveVector);
                      rectangleOfBasePoint.Center += (Point)(vectorE * ((double)value));
                      if (typeof(RevitHaunch).IsInstanceOfType(revitSwept))
                      {
                        rectangleOfHaunchS.Center += (Point)(vectorE * ((double)value));
                        rectangleOfHaunchE.Center += (Point)(vectorE * ((double)value));
                      }
                      break;
                    }
                  default:
                    {
                      // The remaining parameters only matter for haunches and are ignored for a
                      // plain RevitSwept.
                      if (!typeof(RevitHaunch).IsInstanceOfType(revitSwept))
                      {
                        break;
                      }
                      RevitHaunch revitHaunch = (RevitHaunch)revitSwept;
                      switch (parameter)
                      {
                        case FamilyMapping.MappingParameter.WidthOfHaunchS:
                          rectangleOfHaunchS.Width = (double)value;
                          break;

                        case FamilyMapping.MappingParameter.HeightOfHaunchS:
                          rectangleOfHaunchS.Height = (double)value;
                          break;

                        case FamilyMapping.MappingParameter.LengthOfHaunchS:
                          revitHaunch.LengthOfHaunchS = (double)value;
                          break;

                        case FamilyMapping.MappingParameter.SetbackOfHaunchS:
                          {
                            // Haunch setbacks move the section back along its own Vector, the
                            // opposite sign of the other setbacks.
                            rectangleOfHaunchS.Center -= (Point)(rectangleOfHaunchS.Vector * ((double)value));
                            break;
                          }
                        case FamilyMapping.MappingParameter.WidthOfHaunchE:
                          rectangleOfHaunchE.Width = (double)value;
                          break;

                        case FamilyMapping.MappingParameter.HeightOfHaunchE:
                          rectangleOfHaunchE.Height = (double)value;
                          break;

                        case FamilyMapping.MappingParameter.LengthOfHaunchE:
                          revitHaunch.LengthOfHaunchE = (double)value;
                          break;

                        case FamilyMapping.MappingParameter.SetbackOfHaunchE:
                          {
                            rectangleOfHaunchE.Center -= (Point)(rectangleOfHaunchE.Vector * ((double)value));
                            break;
                          }
                      }
                      break;
                    }
                }
              }

              // A zero width or height, for example when the mapping supplied neither, leaves
              // sweepProfile null; no structure is created and the method returns false.
              if ((rectangleOfBasePoint.Width != 0.0) && (rectangleOfBasePoint.Height != 0.0))
              {
                if (ElementType == ElementTypes.Beam)
                {
                  // For beams each section is shifted by half its own height against vectorE, so
                  // the curve lies on the section's edge instead of its centre. This happens after
                  // all setbacks. Example: a height of 600 moves the centre 300 away from the
                  // curve.
                  rectangleOfBasePoint.Center -= (Point)(vectorE * (rectangleOfBasePoint.Height * 0.5));

                  rectangleOfHaunchS.Center -= (Point)(vectorE * (rectangleOfHaunchS.Height * 0.5));

                  rectangleOfHaunchE.Center -= (Point)(vectorE * (rectangleOfHaunchE.Height * 0.5));
                }
                RevitRectangle rectangle = new RevitRectangle();
                rectangle.Shape = rectangleOfBasePoint;
                sweepProfile = rectangle;
                // Each haunch profile is created only when both of its sizes are non-zero;
                // otherwise that end keeps a null haunch profile.
                if ((rectangleOfHaunchS.Width != 0.0) && (rectangleOfHaunchS.Height != 0.0))
                {
                  RevitRectangle rectangleHaunchS = new RevitRectangle();
                  rectangleHaunchS.Shape = rectangleOfHaunchS;
                  profileHaunchS = rectangleHaunchS;
                }
                if ((rectangleOfHaunchE.Width != 0.0) && (rectangleOfHaunchE.Height != 0.0))
                {
                  RevitRectangle rectangleHaunchE = new RevitRectangle();
                  rectangleHaunchE.Shape = rectangleOfHaunchE;
                  profileHaunchE = rectangleHaunchE;
                }
              }
            }
            else if (item.ProfileType == PrimitiveTypes.ShapeOfHType)
            {
              // The H-type section adds a flange height and a flange width. As before, zero width
              // or height means no profile, and beams are offset by half the overall height.
              ShapeOfHType shapeOfHType = new ShapeOfHType();
              shapeOfHType.BasePoint = sweepCurve.PointS;
              shapeOfHType.Vector = vector;
              shapeOfHType.Normal = normal;
              Dictionary<FamilyMapping.MappingParameter, object> values = FamilyMapping.GetMappingValues(item, familyInstance, symbol);
              foreach (FamilyMapping.MappingParameter parameter in values.Keys)
              {
                object value = values[parameter];
                switch (parameter)
                {
                  case FamilyMapping.MappingParameter.FlangeHeight:
                    shapeOfHType.FlangeHeight = (double)value;
                    break;

                  case FamilyMapping.MappingParameter.Width:
                    shapeOfHType.Width = (double)value;
                    break;

                  case FamilyMapping.MappingParameter.Height:
                    shapeOfHType.Height = (double)value;
                    break;

                  case FamilyMapping.MappingParameter.Length:
                    sweepCurve.Length = (double)value;
                    break;

                  case FamilyMapping.MappingParameter.FlangeWidth:
                    shapeOfHType.FlangeWidth = (double)value;
                    break;

                  case FamilyMapping.MappingParameter.SetbackOfNormalDirection:
                    if (typeof(RevitArc).IsInstanceOfType(sweepCurve))
                    {
                      RevitArc sweepArc = (RevitArc)sweepCurve;
                      if (sweepArc.Shape.Normal.Z > 0.0)
                      {
                        sweepArc.Shape.Radius -= (double)value;
                      }
                      else
                      {
                        sweepArc.Shape.Radius += (double)value;
                      }
                    }
                    else
                    {
                      Point moveVector = (Point)(vector * ((double)value));
                      sweepCurve.Move(moveVector);
                    }
                    shapeOfHType.BasePoint += (Point)(vector * ((double)value));
                    break;

                  case FamilyMapping.MappingParameter.SetbackOfCrossDirection:
                    {
                      Point moveVector = (Point)(vectorE * ((double)value));
                      sweepCurve.Move(moveVector);
                      shapeOfHType.BasePoint += (Point)(vectorE * ((double)value));
                      break;
                    }
                }
              }
              if ((shapeOfHType.Width != 0.0) && (shapeOfHType.Height != 0.0))
              {
                if (ElementType == ElementTypes.Beam)
                {
                  shapeOfHType.BasePoint -= (Point)(vectorE * (shapeOfHType.Height * 0.5));
                }
                RevitShapeOfHType hTypeProfile = new RevitShapeOfHType();
                hTypeProfile.Shape = shapeOfHType;
                sweepProfile = hTypeProfile;
              }
            }
            // Only one profile branch can run, because ProfileType holds a single value. The
            // O-type section adds a flange thickness, and beams are again offset by half the
            // height.
            if (item.ProfileType == PrimitiveTypes.ShapeOfOType)
            {
              ShapeOfOType shapeOfOType = new ShapeOfOType();
              shapeOfOType.BasePoint = sweepCurve.PointS;
              shapeOfOType.Vector = vector;
              shapeOfOType.Normal = normal;
              Dictionary<FamilyMapping.MappingParameter, object> values = FamilyMapping.GetMappingValues(item, familyInstance, symbol);
              foreach (FamilyMapping.MappingParameter parameter in values.Keys)
              {
                object value = values[parameter];
                switch (parameter)
                {
                  case FamilyMapping.MappingParameter.Width:
                    shapeOfOType.Width = (double)value;
                    break;

                  case FamilyMapping.MappingParameter.Height:
                    shapeOfOType.Height = (double)value;
                    break;

                  case FamilyMapping.MappingParameter.Length:
                    sweepCurve.Length = (double)value;
                    break;

                  case FamilyMapping.MappingParameter.FlangeThickness:
                    shapeOfOType.FlangeThickness = (double)value;
                    break;

                  case FamilyMapping.MappingParameter.SetbackOfNormalDirection:
                    if (typeof(RevitArc).IsInstanceOfType(sweepCurve))
                    {
                      RevitArc sweepArc = (RevitArc)sweepCurve;
                      if (sweepArc.Shape.Normal.Z > 0.0)
                      {
                        sweepArc.Shape.Radius -= (double)value;
                      }
                      else
                      {
                        sweepArc.Shape.Radius += (double)value;
                      }
                    }
                    else
                    {
                      Point moveVector = (Point)(vector * ((double)value));
                      sweepCurve.Move(moveVector);
                    }
                    shapeOfOType.BasePoint += (Point)(vector * ((double)value));
                    break;

                  case FamilyMapping.MappingParameter.SetbackOfCrossDirection:
                    {
                      Point moveVector = (Point)(vectorE * ((double)value));
                      sweepCurve.Move(moveVector);
                      shapeOfOType.BasePoint += (Point)(vectorE * ((double)value));
                      break;
                    }
                }
              }
              if ((shapeOfOType.Width != 0.0) && (shapeOfOType.Height != 0.0))
              {
                if (ElementType == ElementTypes.Beam)
                {
                  shapeOfOType.BasePoint -= (Point)(vectorE * (shapeOfOType.Height * 0.5));
                }
                RevitShapeOfOType oTypeProfile = new RevitShapeOfOType();
                oTypeProfile.Shape = shapeOfOType;
                sweepProfile = oTypeProfile;
              }
            }
            if (item.ProfileType == PrimitiveTypes.Circle)
            {
              Circle shapeOfBasePoint = new Circle();
              shapeOfBasePoint.Center = sweepCurve.PointS;
              shapeOfBasePoint.Vector = vector;
              shapeOfBasePoint.Normal = normal;
              Dictionary<FamilyMapping.MappingParameter, object> values = FamilyMapping.GetMappingValues(item, familyInstance, symbol);
              foreach (FamilyMapping.MappingParameter parameter in values.Keys)
              {
                object value = values[parameter];
                switch (parameter)
                {
                  case FamilyMapping.MappingParameter.Diameter:
                    // The mapping gives a diameter, which is stored as a radius: 300 becomes 150.
                    shapeOfBasePoint.Radius = ((double)value) * 0.5;
                    break;

                  case FamilyMapping.MappingParameter.Length:
                    sweepCurve.Length = (double)value;
                    break;

                  case FamilyMapping.MappingParameter.SetbackOfNormalDirection:
                    if (typeof(RevitArc).IsInstanceOfType(sweepCurve))
                    {
                      RevitArc sweepArc = (RevitArc)sweepCurve;
                      if (sweepArc.Shape.Normal.Z > 0.0)
                      {
                        sweepArc.Shape.Radius -= (double)value;
                      }
                      else
                      {
                        sweepArc.Shape.Radius += (double)value;
                      }
                    }
                    else
                    {
                      Point moveVector = (Point)(vector * ((double)value));
                      sweepCurve.Move(moveVector);
                    }
                    shapeOfBasePoint.Center += (Point)(vector * ((double)value));
                    break;

                  case FamilyMapping.MappingParameter.SetbackOfCrossDirection:
                    {
                      Point moveVector = (Point)(vectorE * ((double)value));
                      sweepCurve.Move(moveVector);
                      shapeOfBasePoint.Center += (Point)(vectorE * ((double)value));
                      break;
                    }
                }
              }
              if (shapeOfBasePoint.Radius != 0.0)
              {
                if (ElementType == ElementTypes.Beam)
                {
                  // Circular beams are offset by the full radius, which is half the diameter, in
                  // line with the half-height shift of the other shapes.
                  shapeOfBasePoint.Center -= (Point)(vectorE * shapeOfBasePoint.Radius);
                }
                RevitCircle circle = new RevitCircle();
                circle.Shape = shapeOfBasePoint;
                sweepProfile = circle;
              }
            }
            if (sweepProfile != null)
            {
              double startSetBack = 0.0;
              // The setback normals start out pointing backward at the start and forward at the
              // end of the curve, and ComputeSetBack may replace them. All solids are passed at
              // once because the mapped profile stands for the whole instance.
              Point startSetNormal = (Point)(-sweepCurve.VectorS);
              double endSetBack = 0.0;
              Point endSetNormal = (Point)sweepCurve.VectorE;
              bool isBeam = (ElementType == ElementTypes.Beam);
              RevitStructure.ComputeSetBack(sweepCurve, sweepProfile, solidList, isBeam, ref startSetBack, ref startSetNormal, ref endSetBack, ref endSetNormal);

              // Outside debug mode the original solids and meshes are not exported, since the
              // structure replaces them. In debug mode they are exported marked Replaced.
              if (ExportSettings.DebugMustExportSolids)
              {
                foreach (Solid solid in solidList)
                {
                  RevitMeshes solidGeometry = RevitMeshes.Create(familyInstance.Document, solid);
                  solidGeometry.Replaced = true;
                  geometries.Add(solidGeometry);
                }
                foreach (Mesh mesh in meshList)
                {
                  RevitMeshes meshGeometry = RevitMeshes.Create(familyInstance.Document, mesh);
                  meshGeometry.Replaced = true;
                  geometries.Add(meshGeometry);
                }
              }
              revitSwept.Profile = sweepProfile;
              // The same curve object that the mapping values changed is stored here, without a
              // copy.
              revitSwept.SweepCurve = sweepCurve;
              revitSwept.StartSetBack = startSetBack;
              revitSwept.StartSetNormal = startSetNormal;
              revitSwept.EndSetBack = endSetBack;
              revitSwept.EndSetNormal = endSetNormal;
              if (item.StructureType == StructureTypes.Haunch)
              {
                RevitHaunch haunch = (RevitHaunch)revitSwept;
                haunch.ProfileOfHaunchS = profileHaunchS;
                haunch.ProfileOfHaunchE = profileHaunchE;
                // For a beam haunch the edge types of both ends are read from the entity type
                // name: the text between "With" and "And" names the start edge type, and the text
                // between "And" and "Of" names the end one. Example: a name shaped like
                // "…WithXAndYOf…" yields X and Y. Text that is not an EdgeType member becomes
                // None.
                if (item.ElementType == ElementTypes.Beam)
                {
                  string entityTypeName = item.EntityTypeName;
                  // The offsets 4 and 3 skip the lengths of "With" and "And". Only Enum.Parse is
                  // guarded: if a marker is missing or the markers are out of order, Substring
                  // throws, and the exception reaches the catch in Initialize.
                  int startIndex = entityTypeName.IndexOf("With") + 4;
                  int andIndex = entityTypeName.IndexOf("And");
                  string edgeTypeNameS = entityTypeName.Substring(startIndex, andIndex - startIndex);
                  try
                  {
                    haunch.EdgeTypeS = (RevitHaunch.EdgeType)Enum.Parse(typeof(RevitHaunch.EdgeType), edgeTypeNameS);
                  }
                  catch (Exception)
                  {
                    haunch.EdgeTypeS = RevitHaunch.EdgeType.None;
                  }
                  int endIndex = andIndex + 3;
                  int ofIndex = entityTypeName.IndexOf("Of");
                  string edgeTypeNameE = entityTypeName.Substring(endIndex, ofIndex - endIndex);
                  try
                  {
                    haunch.EdgeTypeE = (RevitHaunch.EdgeType)Enum.Parse(typeof(RevitHaunch.EdgeType), edgeTypeNameE);
                  }
                  catch (Exception)
                  {
                    haunch.EdgeTypeE = RevitHaunch.EdgeType.None;
                  }
                }
                else if (item.ElementType == ElementTypes.Footing)
                {
                  haunch.EdgeTypeS = RevitHaunch.EdgeType.Haunch;
                }
              }
              structures.Add(revitSwept);
              // Records that this element's structure came from mapping settings.
              mappingStructure = true;
              result = true;
            }
          }
          // False here means the entry was a stick item but no structure was added, and geometries
          // was not touched.
          return result;
        }

        // General and PartsInstance entries end here. All geometry is exported as meshes, and
        // returning true stops InitializeStructure from trying the geometry path.
        foreach (Solid solid in solidList)
        {
          geometries.Add(RevitMeshes.Create(familyInstance.Document, solid));
        }
        foreach (Mesh mesh in meshList)
        {
          geometries.Add(RevitMeshes.Create(familyInstance.Document, mesh));
        }
        return true;
      }
      // Without a symbol or category no lookup is possible, so the geometry path gets its turn.
      return false;
    }
  }
}
