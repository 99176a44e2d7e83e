/*
 * Exports a family instance as a placed instance that points to a shared parts record. It finds
 * the insertion point and axes from the instance transform, location and level offset. It then
 * gathers fine solids and meshes, and optionally coarse symbolic curves and filled regions, from
 * each component. All geometry is moved into the instance frame. Symbol parameters and, for MEP
 * parts, connectors are collected in the same way. The record is registered with
 * ExportDocumentContents, and its returned ID decides success.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;

using DotCAD.Math;
using Point = DotCAD.Math.Point;
using SelveFen.Documents;
using SelveFen.Elements;
using SelveFen.Geometries;
using Line = Autodesk.Revit.DB.Line;
using Arc = Autodesk.Revit.DB.Arc;
using Ellipse = Autodesk.Revit.DB.Ellipse;

namespace SelveFen.UI.Export {
    /// <summary>書き出しを行うパーツの要素クラスです。</summary>
    public class ExportElementPartsInstance : ExportElement {
        /// <summary>書き出しを行うパーツの要素インスタンスを新規に初期化します。</summary>
        public ExportElementPartsInstance() {
        }

        /// <summary>書き出しを行うパーツの要素の、SyrarioLinkの要素データを戻します。</summary>
        protected RevitPartsInstance revitPartsInstance => revitElement as RevitPartsInstance;

        /// <summary>書き出しを行うパーツの要素をセットアップします。継承先で機能を実装します。</summary>
        public override void Setup() {

            revitElement = new RevitPartsInstance();
        }

        /// <summary>初期化を行います。</summary>
        /// <param name="sourceElement">書き出し元要素</param>
        /// <returns>初期化結果</returns>
        public override bool Initialize(Element sourceElement) {
            // The cast comes before base.Initialize, so non-family elements fail without the base
            // pass running.
            FamilyInstance? instance = sourceElement as FamilyInstance;
            if(instance == null) return false;

            if(!base.Initialize(instance)) return false;

            // BottleNeckChecker.Enter is matched by the Leave near the end. No return path lies
            // between the two.
            BottleNeckChecker.Enter();

            // The origin, X axis and Z axis come from the total transform. Only the origin is
            // scaled to the export unit, while Normal and Vector stay as direction vectors.
            Transform? transform = instance.GetTotalTransform();
            if(transform != null) {
                XYZ origin = transform.OfPoint(XYZ.Zero);
                XYZ xAxis = transform.OfVector(XYZ.BasisX);
                XYZ zAxis = transform.OfVector(XYZ.BasisZ);
                revitPartsInstance.Point = GeometryUtils.CreatePoint(origin) * DesignContents.UnitInMillimeter;
                revitPartsInstance.Normal = GeometryUtils.CreatePoint(zAxis);
                revitPartsInstance.Vector = GeometryUtils.CreatePoint(xAxis);
            }
            else {
                // Without a transform, the instance sits at Point.Empty with the standard Z normal
                // and X reference vector.
                revitPartsInstance.Point = Point.Empty;
                revitPartsInstance.Normal = Point.ZVector;
                revitPartsInstance.Vector = Point.XVector;
            }

            // A LocationPoint, when present, replaces the transform origin as the insertion point.
            LocationPoint? locationPoint = instance.Location as LocationPoint;
            if(locationPoint != null) {
                revitPartsInstance.Point = GeometryUtils.CreatePoint(locationPoint.Point) * DesignContents.UnitInMillimeter;
            }
            // For one-level-based families, the level elevation plus the level offset parameter is
            // added to Z. For example, an elevation of 10 and an offset of 2, both in internal
            // units, raise Point by 12 × UnitInMillimeter.
            if(instance.Symbol.Family.FamilyPlacementType == Autodesk.Revit.DB.FamilyPlacementType.OneLevelBased) {
                Level? level = instance.Document.GetElement(instance.LevelId) as Level;
                double offset = 0.0;
                if(level != null) {
                    offset = level.Elevation;
                }
                Parameter? parameter = instance.get_Parameter(BuiltInParameter.FAMILY_LEVEL_OFFSET_PARAM);
                if(parameter != null) {
                    offset += parameter.AsDouble();
                }
                revitPartsInstance.Point += Point.ZVector * offset * DesignContents.UnitInMillimeter;
            }

            // This matrix comes from the instance's normal and reference vector. After the
            // geometry is moved by −Point, the matrix turns it into the instance frame, so the
            // shared parts record does not depend on the placement.
            Matrix mat = Matrix.ToPlane(revitPartsInstance.Normal, revitPartsInstance.Vector);

            RevitParts revitParts = new RevitParts();
            revitParts.Mirrored = instance.Mirrored;
            revitParts.Name = instance.Name;
            revitParts.FamilyName = instance.Symbol.FamilyName;
            Category cate = instance.Category;
            revitParts.CategoryName = cate.Name;
            // The loop walks up the Parent chain to the top-level category. For a subcategory,
            // CategoryName keeps the direct name and ParentCategoryName gets the root name.
            for(; cate.Parent != null; cate = cate.Parent) { }
            revitParts.ParentCategoryName = cate.Name;

            // Components are keyed by string. An empty key means the instance's own geometry, and
            // any other key is a subcomponent.
            Dictionary<string, Element> components = GetComponents(instance);

            // Fine detail level is requested so the full 3D geometry is exported.
            Options geoOption = sourceElement.Document.Application.Create.NewGeometryOptions();
            geoOption.DetailLevel = Autodesk.Revit.DB.ViewDetailLevel.Fine;
            foreach(string key in components.Keys) {
                Element component = components[key];
                Category category = component.Category;
                // Components whose category ExportDocumentContents reports as hidden are skipped
                // in this 3D pass.
                if(ExportDocumentContents.IsHiddenCategory(category)) continue;

                GeometryElement geometryElement = component.get_Geometry(geoOption);
                if(geometryElement != null) {

                    List<Solid> solids = new List<Solid>();
                    List<Mesh> meshes = new List<Mesh>();
                    GetSolidAndMeshList(sourceElement, geometryElement, solids, meshes);

                    // データの格納先を決める
                    RevitGeometries geometries = null;
                    // Geometry for the empty key goes into the main Geometries. Other keys each
                    // get their own group, created the first time the key is seen.
                    if(string.IsNullOrEmpty(key)) {
                        geometries = revitParts.Geometries;
                    }
                    else {
                        if(!revitParts.GeometriesOfSubComponents.TryGetValue(key, out geometries)) {
                            geometries = new RevitGeometries();
                            revitParts.GeometriesOfSubComponents[key] = geometries;
                        }
                    }

                    RevitGeometries coarseGroup = new RevitGeometries();
                    foreach(Solid solid in solids) {
                        coarseGroup.Add(ExportGeometryPolygonMesh.Create(sourceElement.Document, solid));
                    }
                    foreach(Mesh mesh in meshes) {
                        coarseGroup.Add(ExportGeometryPolygonMesh.Create(sourceElement.Document, mesh));
                    }
                    // The offset is the negative insertion point, then mat is applied. The order
                    // matters because mat is built for geometry already centered on the insertion
                    // point.
                    coarseGroup.Move(-revitPartsInstance.Point);
                    coarseGroup.Rotate(mat);

                    foreach(RevitGeometry geometry in coarseGroup) {
                        RevitGeometryVisibility visibility = new RevitGeometryVisibility();
                        // Model geometry is flagged for fine display only, so it never shows in
                        // coarse.
                        visibility.IsShownInFine = true;
                        visibility.IsShownInCoarse = false;
                        geometry.SetVisibility(visibility);
                        geometries.Add(geometry);
                    }
                }
            }

            // Symbolic plan geometry is collected only when ExportSettings.IsSaveSymbol is set. It
            // uses the view that ExportDocumentContents gives for symbolic curves.
            if(ExportSettings.IsSaveSymbol) {
                Options symbolGeoOption = sourceElement.Document.Application.Create.NewGeometryOptions();
                symbolGeoOption.View = ExportDocumentContents.GetViewPlanForSymbolicCurve();
                foreach(string key in components.Keys) {
                    Element component = components[key];

                    GeometryElement geometryElement = component.get_Geometry(symbolGeoOption);
                    if(geometryElement != null) {

                        List<Curve> curves = new List<Curve>();
                        // Meshes are not requested here; only curves and solids are collected from
                        // the symbolic view.
                        GetCureveList(sourceElement, geometryElement, curves);
                        List<Solid> solids = new List<Solid>();
                        GetSolidAndMeshList(sourceElement, geometryElement, solids, null);

                        // データの格納先を決める
                        RevitGeometries geometries = null;
                        if(string.IsNullOrEmpty(key)) {
                            geometries = revitParts.Geometries;
                        }
                        else {
                            if(!revitParts.GeometriesOfSubComponents.TryGetValue(key, out geometries)) {
                                geometries = new RevitGeometries();
                                revitParts.GeometriesOfSubComponents[key] = geometries;
                            }
                        }

                        RevitGeometries coarseGroup = new RevitGeometries();
                        foreach(Curve curve in curves) {
                            // Lines, arcs and ellipses keep their exact form. Any other curve type
                            // is stored as a polyline from Tessellate.
                            if(curve is Line) {
                                coarseGroup.Add(ExportGeometryLine.Create(curve as Line));
                            }
                            else if(curve is Arc) {
                                coarseGroup.Add(ExportGeometryArc.Create(curve as Arc));
                            }
                            else if(curve is Ellipse) {
                                coarseGroup.Add(ExportGeometryEllipseArc.Create(curve as Ellipse));
                            }
                            else {
                                coarseGroup.Add(ExportGeometryPolyLine.Create(curve.Tessellate()));
                            }
                        }
                        foreach(Solid solid in solids) {
                            // Solid.Volume is in cubic feet, so multiplying by 304.8³ (about 2.83
                            // × 10⁷) gives cubic millimeters before the near-zero test.
                            const double footToMillimeter = 304.8;

                            double volume = solid.Volume;
                            volume *= Math.Pow(footToMillimeter, 3);
                            // Only flat, zero-volume solids are exported, as one filled region per
                            // face. Solids with real volume are left out of the symbol set.
                            if(Calc.IsNearZero(volume)) {
                                foreach(Face face in solid.Faces) {
                                    coarseGroup.Add(ExportGeometryFilledRegion.Create(face, sourceElement.Document));
                                }
                            }
                        }
                        coarseGroup.Move(-revitPartsInstance.Point);
                        coarseGroup.Rotate(mat);

                        foreach(RevitGeometry geometry in coarseGroup) {
                            RevitGeometryVisibility visibility = new RevitGeometryVisibility();
                            // Symbolic geometry is flagged for coarse display only, the reverse of
                            // the model geometry above.
                            visibility.IsShownInFine = false;
                            visibility.IsShownInCoarse = true; // 粗
                            geometry.SetVisibility(visibility);
                            geometries.Add(geometry);
                        }
                    }
                }
            }

            // The parameters come from the family type (Symbol) in its own order, not from the
            // instance.
            IList<Parameter> parameterSet = instance.Symbol.GetOrderedParameters();
            foreach(Parameter parameter in parameterSet) {
                if(parameter.Definition == null) continue;

                RevitParameter revitParameter = new RevitParameter();
                // The key is "Parameter." followed by the parameter's element ID as an integer,
                // for example "Parameter.123".
                revitParameter.ParameterKey = "Parameter." + ElementIdUtils.ToIntValue(parameter.Id).ToString();
                revitParameter.BuiltInParameterGroup = RevitEnumUtils.FindBuiltInParameterGroup(parameter.Definition.GetGroupTypeId());
                revitParameter.Group = LabelUtils.GetLabelForGroup(parameter.Definition.GetGroupTypeId());
                revitParameter.Name = parameter.Definition.Name;
                // The value is taken from the formatted value first, then from the raw string, and
                // is never left null.
                revitParameter.Value = parameter.AsValueString();
                if(string.IsNullOrEmpty(revitParameter.Value)) revitParameter.Value = parameter.AsString();
                if(revitParameter.Value == null) revitParameter.Value = "";
                if(string.IsNullOrEmpty(revitParameter.BuiltInParameterGroup)) revitParameter.BuiltInParameterGroup = "";

                // Parameters with an empty name are dropped after being built.
                if(!string.IsNullOrEmpty(revitParameter.Name)) revitParts.Parameters.Add(revitParameter);
            }

            // Only MEP parts store connectors in the parts record. They are moved and rotated like
            // the geometry, so the connectors line up with the local frame.
            if(revitElement is RevitMEPPartsInstance) {
                revitParts.SetRevitConnectors(GetRevitConnectors(instance));
                revitParts.Connectors.Move(-revitPartsInstance.Point);
                revitParts.Connectors.Rotate(mat);
            }

            // AddParts returns the ID stored on the instance. An ID of 0 makes the method return
            // false at the end.
            revitPartsInstance.PartsID = ExportDocumentContents.AddParts(revitParts);

            int color = 0;
            // The color comes from the main geometry's MaterialColor. If that is 0, the category
            // material color is used. If neither exists, the color stays 0.
            if(color == 0) color = (int)revitParts.Geometries.MaterialColor;
            if(color == 0) {
                if(sourceElement.Category != null && sourceElement.Category.Material != null) {
                    color = (int)GeometryUtils.GetColor(sourceElement.Category.Material.Color);
                }
            }
            revitPartsInstance.MaterialColor = (uint)color;

            BottleNeckChecker.Leave();

            return (revitPartsInstance.PartsID != 0);
        }
    }
}
