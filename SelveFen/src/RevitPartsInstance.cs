/*
 * Stores a Revit family instance as a placement (origin, normal and x direction) plus the ID of
 * shared part geometry registered with RevitContents. Initialize reads the solids and meshes of
 * the instance's components into a RevitParts object. It moves and rotates that geometry into the
 * instance's local frame, copies the symbol's parameters, and keeps the returned parts ID. Read
 * and Write use the field order base, PartsID, Point, Normal, Vector, and the two must stay in
 * step.
 */
using System.Collections.Generic;
using System.IO;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using DotCAD.Math;

namespace SelveFen
{
  public class RevitPartsInstance : RevitElement
  {
    public int PartsID;
    public Point Point;
    public Point Normal;
    public Point Vector;


    public RevitPartsInstance()
    {
    }


    public override ElementTypes ElementType
    {
      get
      {
        return ElementTypes.PartsInstance;
      }
    }
    
    
    public override void Read(BinaryReader reader, uint version)
    {
      base.Read(reader, version);
      PartsID = reader.ReadInt32();
      Point = RevitPrimitive.ReadPoint(reader);
      Normal = RevitPrimitive.ReadPoint(reader);
      Vector = RevitPrimitive.ReadPoint(reader);
    }
    
    
    public override void Write(BinaryWriter writer, uint version)
    {
      base.Write(writer, version);
      writer.Write(PartsID);
      RevitPrimitive.WritePoint(writer, Point);
      RevitPrimitive.WritePoint(writer, Normal);
      RevitPrimitive.WritePoint(writer, Vector);
    }
    
    
    /// <summary>
    /// Only the origin moves, because Normal and Vector are directions.
    /// </summary>
    public override void Move(Point vector)
    {
      base.Move(vector);
      Point += vector;
    }
    
    
    /// <summary>
    /// All three fields turn with the matrix so the frame stays consistent.
    /// </summary>
    public override void Rotate(Matrix matrix)
    {
      base.Rotate(matrix);
      Point *= matrix;
      Normal *= matrix;
      Vector *= matrix;
    }
    

    public override bool Initialize(Element sourceElement)
    {
      FamilyInstance sourceInstans = sourceElement as FamilyInstance;
      // Elements that are not family instances fail before the base class initializes anything.
      if (sourceInstans == null)
        return false;
      
      if (!base.Initialize(sourceElement))
        return false;
      
      Options options = sourceElement.Document.Application.Create.NewGeometryOptions();
      options.DetailLevel = ViewDetailLevel.Fine;
      Autodesk.Revit.DB.Transform transform = sourceInstans.GetTransform();
      if (transform != null)
      {
        Autodesk.Revit.DB.XYZ origin = transform.OfPoint(Autodesk.Revit.DB.XYZ.Zero);
        Autodesk.Revit.DB.XYZ xvector = transform.OfVector(Autodesk.Revit.DB.XYZ.BasisX);
        Autodesk.Revit.DB.XYZ zvector = transform.OfVector(Autodesk.Revit.DB.XYZ.BasisZ);
        // Only the origin is scaled, from Revit's internal feet to millimetres (1 ft = 304.8 mm).
        // The transformed basis vectors are directions and are left unscaled.
        Point = RevitPrimitive.CreatePoint(origin) * 304.8;
        Normal = RevitPrimitive.CreatePoint(zvector);
        Vector = RevitPrimitive.CreatePoint(xvector);
      }
      else
      {
        // Without a transform, the instance sits at the origin with the world Z and X axes.
        Point = Point.Empty;
        Normal = Point.ZVector;
        Vector = Point.XVector;
      }
      // The geometry is first shifted by the negated origin and then rotated into the
      // Normal/Vector frame, so the parts are stored relative to the instance. Swapping the two
      // steps would rotate about the wrong point.
      Point offset = -Point;
      Matrix matrix = Matrix.ToPlane(Normal, Vector);

      RevitParts parts = new RevitParts();
      parts.Mirrored = sourceInstans.Mirrored;
      parts.Name = ((Autodesk.Revit.DB.Element)sourceInstans).Name;
      parts.FamilyName = sourceInstans.Symbol.FamilyName;
      Category category  = ((Autodesk.Revit.DB.Element)sourceInstans).Category;
      parts.CategoryName = category.Name;
      
      // Walks up to the top-level category. With no parent, ParentCategoryName equals
      // CategoryName.
      if (category.Parent != null)
      {
        do
        {
          category = category.Parent;
        }
        while (category.Parent != null);
      }
      parts.ParentCategoryName = category.Name;
      
      foreach (Autodesk.Revit.DB.Element element in GetComponents(sourceInstans))
      {
        GeometryElement geometryElement = element.get_Geometry(options);
        
        if (geometryElement != null)
        {
          List<Solid> solids = new List<Solid>();
          List<Autodesk.Revit.DB.Mesh> meshes = new List<Autodesk.Revit.DB.Mesh>();
          // Each solid and each mesh found becomes its own entry in Geometries.
          RevitElement.GetSolidAndMeshList(sourceElement, geometryElement, solids, meshes);
          
          foreach (Solid solid in solids)
            parts.Geometries.Add(RevitMeshes.Create(sourceElement.Document, solid));
          foreach (Autodesk.Revit.DB.Mesh mesh in meshes)
            parts.Geometries.Add(RevitMeshes.Create(sourceElement.Document, mesh));
        }
      }
      // The move and rotation happen once, after the geometry of every component has been
      // gathered.
      parts.Geometries.Move(offset);
      parts.Geometries.Rotate(matrix);
      
      foreach (Autodesk.Revit.DB.Parameter currentParam in sourceInstans.Symbol.GetOrderedParameters())
      {
        if (currentParam.Definition == null)
          continue;
        
        RevitParameter parameter = new RevitParameter();
        parameter.BuiltInParameterGroup = ((BuiltInParameterGroup)currentParam.Definition.ParameterGroup).ToString();
        parameter.Name = currentParam.Definition.Name;
        parameter.Group = LabelUtils.GetLabelFor(currentParam.Definition.ParameterGroup);
        // An empty formatted value falls back to the raw string, and a null result becomes "".
        string valueString = currentParam.AsValueString();
        parameter.Value    = valueString;
        if (string.IsNullOrEmpty(valueString))
          parameter.Value = currentParam.AsString();
        if (parameter.Value == null)
          parameter.Value = "";
        
        if (string.IsNullOrEmpty(parameter.BuiltInParameterGroup))
          parameter.BuiltInParameterGroup = "";
        // Parameters with an empty name are dropped.
        if (!string.IsNullOrEmpty(parameter.Name))
          parameters.Add(parameter);
      }
      
      PartsID = RevitContents.AddParts(parts);
      
      // The colour is filled only while it is still 0. The first geometry material is tried, then
      // the category's material.
      if (materialColor == 0)
        materialColor = parts.Geometries.GetFirstMaterialColor();
      
      if (materialColor == 0 && sourceElement.Category != null && sourceElement.Category.Material != null)
      {
        materialColor = RevitPrimitive.GetColor(sourceElement.Category.Material.Color);
      }
      
      // A parts ID of 0 counts as failure.
      return PartsID != 0;
    }
  }
}
