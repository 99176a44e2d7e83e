/*
 * Exports a Revit family instance as a RevitSleeve and prefers a parametric extrusion over raw
 * geometry. Initialize first tries the export family mapping, which yields a rectangular or
 * circular profile, an extrusion frame from the instance transform and location, and dimensions
 * and purpose values from the mapped parameters. When no mapping applies and the family name
 * passes IsSyrarioSleeveFamily, it reads parameters with fixed names instead. The geometry of the
 * instance's components, collected at fine detail, is added only when neither path builds a
 * structure, or in debug export. Both structure paths write into the object made by Setup, so
 * Setup must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DotCAD.Math;
using SelveFen.Elements;
using SelveFen.Geometries;

namespace SelveFen.UI.Export
{
    /// <summary>
    /// RevitSleeveのエクスポート処理を実装するクラスです。
    /// </summary>
    public class ExportElementSleeve : ExportElement
    {
        #region コンストラクタ

        public ExportElementSleeve() : base()
        {
        }

        #endregion コンストラクタ

        #region プロパティ

        /// <summary>
        /// Typed view of revitElement; it is null until Setup has run, and every structure method
        /// writes through it.
        /// </summary>
        protected RevitSleeve revitSleeve { get => revitElement as RevitSleeve; }

        #endregion プロパティ

        #region メソッド

        /// <summary>
        /// ExportElement派生クラスにオーバーライドし、出力要素のインスタンスを生成します。
        /// </summary>
        public override void Setup()
        {
            revitElement = new RevitSleeve();
        }

        /// <summary>
        /// Passes the family name of the instance's symbol to the string overload; the symbol is
        /// used directly, with no null check.
        /// </summary>
        public static bool IsSyrarioSleeveFamily(Autodesk.Revit.DB.FamilyInstance familyInstance)
        {
            return IsSyrarioSleeveFamily(familyInstance.Symbol.FamilyName);
        }

        public static bool IsSyrarioSleeveFamily(string familyName)
        {
            // ファミリ名が TALDEVIA_? で始まるかどうかを確認し、始まるなら、5文字目まで確認する。
            // 5文字目まで確認して「スリーブ」でないならレブロ専用のファミリではない。
            // ファミリ名のある一定のルールにのっとっているという確認程度。
            if (string.IsNullOrEmpty(familyName))
                return false;

            if (!familyName.StartsWith("TALDEVIA_"))
                return false;

            // IndexOf finds only the first occurrence, and the comparison is exact. A name where
            // '_スリーブ' is missing (-1), or first appears at any index other than 5, gives false.
            if (!(familyName.IndexOf("_スリーブ") == 5))
                return false;

            return true;
        }

        /// <summary>
        /// ExportElement派生クラスにオーバーライドし、指定した要素を初期化します。
        /// </summary>
        /// <param name="sourceElement">Revit API の Element クラスまたはその派生クラスのインスタンスです。</param>
        public override bool Initialize(Autodesk.Revit.DB.Element sourceElement)
        {
            // 元要素の型をチェックします。
            if (!base.Initialize(sourceElement))
                return false;

            // Revit API の FamilyInstance クラスにキャストします。
            var familyInstance = sourceElement as Autodesk.Revit.DB.FamilyInstance;
            if (familyInstance == null)
                return false;

            // The mapping method sets toGeneral when the mapped type is a massing model or generic
            // geometry. That blocks the fixed-name path, so such an instance goes straight to raw
            // geometry.
            bool toGeneral = false;
            var successConvert = InitializeStructure_Mapping(familyInstance,ref toGeneral);
            if (!successConvert && !toGeneral && IsSyrarioSleeveFamily(familyInstance))
            {
                // レブロ専用のファミリは生成済みのプロパティセットがあるので、その構造を利用して対象の情報を取得する

                // マッピングに存在しない場合かつ、レブロ専用のスリーブの場合は、生成済みのプロパティセットを利用して構造取得を行う
                successConvert = InitializeStructure_SyrarioSleeve(familyInstance);
            }
            // 変換できなかった場合は、形状を構築します。
            // または、デバッグエクスポート時
            if (!successConvert || ExportSettings.DebugMustExportSolids)
            {
                // 形状の取得オプションを生成します。
                var options = sourceElement.Document.Application.Create.NewGeometryOptions();
                // Fine detail is requested so the collected meshes come from the most detailed
                // representation the family provides.
                options.DetailLevel = Autodesk.Revit.DB.ViewDetailLevel.Fine;

                // 「このファミリインスタンスを構成しているファミリインスタンス」のマップからインスタンスのリストを取得する
                var components = GetComponents(familyInstance);

                // リストから各要素の形状描画オブジェクトを取得
                foreach (var component in components.Values)
                {

                    // 形状を取得していないならスキップ
                    var geometryElement = component.get_Geometry(options);
                    if (geometryElement == null)
                    {
                        continue;
                    }
                    // 形状を取得
                    var solids = new List<Autodesk.Revit.DB.Solid>();
                    var meshes = new List<Autodesk.Revit.DB.Mesh>();
                    // Splits this component's geometry into fresh solid and mesh lists, so nothing
                    // carries over from one component to the next.
                    GetSolidAndMeshList(component, geometryElement, solids, meshes);
                    foreach (var solid in solids)
                    {
                        var ms = ExportGeometryPolygonMesh.Create(sourceElement.Document, solid);
                        // When a structure was built, the geometry is only an extra debug copy and
                        // is flagged Replaced. Otherwise it is the element's actual shape and
                        // stays unflagged.
                        if(successConvert) ms.Replaced = true;
                        revitElement.Geometries.Add(ms);
                    }
                    foreach (var mesh in meshes)
                    {
                        var ms = ExportGeometryPolygonMesh.Create(sourceElement.Document, mesh);
                        if (successConvert) ms.Replaced = true;
                        revitElement.Geometries.Add(ms);
                    }
                }
            }

            // Succeeds if a structure was built, or if the geometry fallback produced at least one
            // solid; an instance with neither is rejected.
            return successConvert || revitElement.ContainsSolid();

        }

        /// <summary>
        /// Builds the sleeve from the export family mapping, keyed by category id, family name,
        /// instance name and GeometryTypes.None. It returns false with nothing changed when the
        /// symbol, its category or the mapping entry is missing. It returns false with toGeneral
        /// set for massing model or geometry mappings. Any other mapping builds a structure and
        /// returns true.
        /// </summary>
        private bool InitializeStructure_Mapping(Autodesk.Revit.DB.FamilyInstance familyInstance, ref bool toGeneral)
        {
            var familySymbol = familyInstance.Symbol;
            if (familySymbol == null || familySymbol.Category == null)
                return false;
            var mappingValue = ExportSettings.ExportFamilyMapping[ElementIdUtils.ToIntValue(familySymbol.Category.Id), familySymbol.FamilyName, familyInstance.Name, Geometries.GeometryTypes.None];
            if (mappingValue == null)
                return false;

            if (mappingValue.ElementType==Documents.ElementTypes.MassingModel || mappingValue.ElementType == Documents.ElementTypes.Geometry)
            {
                toGeneral = true;
                return false;
            }

            // The entity type name sets both shape and direction. A name ending in Cube or CubeV
            // gives a rectangle, and any name ending in V is vertical. So CubeV is a vertical
            // rectangle, and a name ending only in V is a vertical circle.
            bool isCube = mappingValue.EntityTypeName.EndsWith("Cube") || mappingValue.EntityTypeName.EndsWith("CubeV");
            bool isVertical = mappingValue.EntityTypeName.EndsWith("V");

            revitSleeve.Extrusion = new RevitExtrusion();
            revitSleeve.IsVertical = isVertical;
            RevitRectangle ir = null;
            RevitCircle ic = null;
            // A rectangle reserves two nominal size slots, index 0 for width and index 1 for
            // height, which the Width and Height values below overwrite. A circle reserves one
            // slot.
            if (isCube)
            {
                ir = new RevitRectangle();
                ir.Shape.Normal = Point.ZVector;
                ir.Shape.Vector = Point.XVector;
                revitSleeve.Extrusion.Profiles.Add(ir);
                revitSleeve.NominalSizes.Add(0);
                revitSleeve.NominalSizes.Add(0);
            }
            else
            {
                ic = new RevitCircle();
                ic.Shape.Normal = Point.ZVector;
                ic.Shape.Vector = Point.XVector;
                revitSleeve.Extrusion.Profiles.Add(ic);
                revitSleeve.NominalSizes.Add(0);
            }

            // These defaults give an identity frame at the origin if the instance has no
            // transform.
            Point basePoint = Point.Empty;
            Point xVec = Point.XVector;
            Point yVec = Point.YVector;
            Point zVec = Point.ZVector;

            // family座標情報から外寸情報を得る
            var instanceTransform = familyInstance.GetTotalTransform();
            if (instanceTransform != null)
            {
                var origin = instanceTransform.OfPoint(Autodesk.Revit.DB.XYZ.Zero);
                var xAxis = instanceTransform.OfVector(Autodesk.Revit.DB.XYZ.BasisX);
                var yAxis = instanceTransform.OfVector(Autodesk.Revit.DB.XYZ.BasisY);
                var zAxis = instanceTransform.OfVector(Autodesk.Revit.DB.XYZ.BasisZ);
                // Only the origin is scaled by UnitInMillimeter; the axes are directions and stay
                // unscaled.
                basePoint = GeometryUtils.CreatePoint(origin) * DesignContents.UnitInMillimeter;
                xVec = GeometryUtils.CreatePoint(xAxis);
                yVec = GeometryUtils.CreatePoint(yAxis);
                zVec = GeometryUtils.CreatePoint(zAxis);
            }
            revitSleeve.Extrusion.BasePoint = basePoint;
            // A vertical sleeve extrudes along the instance's Z axis with X as profile direction.
            // A horizontal one extrudes along minus Y with minus X as profile direction.
            if (isVertical)
            {
                revitSleeve.Extrusion.Normal = zVec;
                revitSleeve.Extrusion.Vector = xVec;
            }
            else
            {
                revitSleeve.Extrusion.Normal = -yVec;
                revitSleeve.Extrusion.Vector = -xVec;
            }

            // family配置情報から中心位置情報を得る
            var locationPoint = familyInstance.Location as Autodesk.Revit.DB.LocationPoint;
            if (locationPoint != null)
            {
                // When a location point exists it replaces the transform origin as base point, so
                // the offsets below start from the placement point.
                revitSleeve.Extrusion.BasePoint = GeometryUtils.CreatePoint(locationPoint.Point) * DesignContents.UnitInMillimeter;
            }

            // The values come keyed by mapping parameter and are used as returned. No
            // UnitInMillimeter factor is applied here, unlike the fixed-name path.
            var values = ExportFamilyMapping.GetMappingValues(mappingValue, familyInstance, familySymbol);
            var keys = new List<ExportFamilyMapping.MappingParameter>();
            foreach (var key in values.Keys)
            {
                keys.Add(key);
            }
            // Sorting fixes the order in which values are applied. This matters because offsets
            // add to BasePoint along xVec and zVec, and the Z rotation changes those vectors for
            // any offset applied after it.
            keys.Sort();
            // 内寸サイズと牽引情報を取得する。もし、パラメータ情報にある場合はこちらで動作する。
            // 他から直接取得できないので、パラメータ情報を優先する形になります。
            foreach (var key in keys)
            {
                var value = values[key];
                switch (key)
                {
                    case ExportFamilyMapping.MappingParameter.SleeveType:
                        revitSleeve.SleeveType = value as string;
                        break;
                    // Width and Height overwrite the nominal slots reserved above. Each value is
                    // unboxed with a cast, so it must be a boxed double.
                    case ExportFamilyMapping.MappingParameter.Width:
                        {
                            // 矩形の場合の幅寸法
                            revitSleeve.NominalSizes[0] = (double)value;
                        }
                        break;
                    case ExportFamilyMapping.MappingParameter.Height:
                        {
                            // 矩形の場合の高さ寸法
                            revitSleeve.NominalSizes[1] = (double)value;
                        }
                        break;
                    // The mapped value is a diameter and is halved into the radius, so 100 gives
                    // 50. It is ignored when the profile is a rectangle.
                    case ExportFamilyMapping.MappingParameter.SleeveDiameter:
                        if(ic!=null)
                            ic.Shape.Radius = (double)value * 0.5;
                        break;
                    // The outer rectangle sizes are applied only when the profile is a rectangle.
                    case ExportFamilyMapping.MappingParameter.SleeveSizeW:
                        if (ir != null)
                            ir.Shape.Width = (double)value;
                        break;
                    case ExportFamilyMapping.MappingParameter.SleeveSizeH:
                        if (ir != null)
                            ir.Shape.Height = (double)value;
                        break;
                    case ExportFamilyMapping.MappingParameter.Length:
                        revitSleeve.Extrusion.Length = (double)value;
                        break;
                    case ExportFamilyMapping.MappingParameter.SleevePurposeKind:
                        // 名称： レブロ用途区分
                        revitSleeve.PurposeKind = value as string;
                        break;
                    case ExportFamilyMapping.MappingParameter.SleevePurposeGroupName:
                        // 名称： レブロ用途
                        revitSleeve.PurposeGroupName = value as string;
                        break;
                    case ExportFamilyMapping.MappingParameter.SleevePurposeName:
                        // 名称： レブロ用途
                        revitSleeve.PurposeName = value as string;
                        break;
                    // The offsets move the base point along the current local Z or X axis, so a Z
                    // rotation applied earlier turns the horizontal offset direction.
                    case ExportFamilyMapping.MappingParameter.OffsetOfVertical:
                        {
                            revitSleeve.Extrusion.BasePoint += (zVec * (double)value);
                        }
                        break;
                    case ExportFamilyMapping.MappingParameter.OffsetOfHorizontal:
                        {
                            revitSleeve.Extrusion.BasePoint += (xVec * (double)value);
                        }
                        break;
                    case ExportFamilyMapping.MappingParameter.RotateOfZAxis:
                        {
                            // Rotates the extrusion frame and the local axes about zVec by the
                            // mapped value, so offsets applied after it follow the rotated axes.
                            var rot = Matrix.RotationV(zVec, (double)value);
                            revitSleeve.Extrusion.Vector *= rot;
                            revitSleeve.Extrusion.Normal *= rot;
                            zVec *= rot;
                            xVec *= rot;
                            yVec *= rot;
                        }
                        break;
                }
            }

            return true;
        }


        /// <summary>
        /// Fixed-name path: a family name containing スリーブ(角) gives a rectangle, and any other name
        /// a circle. Parameters are read by exact name, and their double values are scaled by
        /// UnitInMillimeter. It always returns true, even when no named parameter is found, and
        /// sizes not found stay at their defaults.
        /// </summary>
        private bool InitializeStructure_SyrarioSleeve(Autodesk.Revit.DB.FamilyInstance familyInstance)
        {
            revitSleeve.Extrusion = new RevitExtrusion();
            // 角か丸にだけ対応
            var isCube = familyInstance.Symbol.FamilyName.Contains("スリーブ(角)");
            var familyTypeName = familyInstance.Symbol.Name;
            if (isCube)
            {
                var ir = new RevitRectangle();
                ir.Shape.Normal = Point.ZVector;
                ir.Shape.Vector = Point.XVector;

                revitSleeve.Extrusion.Profiles.Add(ir);
                revitSleeve.NominalSizes.Add(0);
                revitSleeve.NominalSizes.Add(0);

                // Parameters are matched first by storage type and then by exact definition name;
                // a known name stored under another type is ignored.
                foreach (Autodesk.Revit.DB.Parameter parameter in familyInstance.Parameters)
                {
                    if (parameter.StorageType == Autodesk.Revit.DB.StorageType.Double)
                    {
                        if (parameter.Definition.Name == "外形サイズ(W)")
                            ir.Shape.Width = parameter.AsDouble() * DesignContents.UnitInMillimeter;
                        else if (parameter.Definition.Name == "外形サイズ(H)")
                            ir.Shape.Height = parameter.AsDouble() * DesignContents.UnitInMillimeter;
                        else if (parameter.Definition.Name == "長さ")
                            revitSleeve.Extrusion.Length = parameter.AsDouble() * DesignContents.UnitInMillimeter;
                        else if (parameter.Definition.Name == "サイズ(W)")
                            revitSleeve.NominalSizes[0] = parameter.AsDouble() * DesignContents.UnitInMillimeter;
                        else if (parameter.Definition.Name == "サイズ(H)")
                            revitSleeve.NominalSizes[1] = parameter.AsDouble() * DesignContents.UnitInMillimeter;
                    }
                    else if (parameter.StorageType == Autodesk.Revit.DB.StorageType.String)
                    {
                        if (parameter.Definition.Name == "レブロ用途")
                        {
                            // 名称： レブロ用途
                            string purposeValue = parameter.AsString();
                            revitSleeve.PurposeName = purposeValue;
                        }

                    }
                    else if (parameter.StorageType == Autodesk.Revit.DB.StorageType.ElementId)
                    {
                        // This purpose category is stored as an element id, so its display text
                        // from AsValueString is split into kind and group keys.
                        if (parameter.Definition.Name == "レブロ用途区分")
                        {
                            // 名称： レブロ用途区分
                            string purposeValue = parameter.AsValueString();
                            string purposeKind;
                            string purposeGroupName;
                            ConvertFamilyValueToPurposeKindGroupKey(purposeValue, out purposeKind, out purposeGroupName);
                            revitSleeve.PurposeKind = purposeKind;
                            revitSleeve.PurposeGroupName = purposeGroupName;
                        }
                    }
                }

                // Default type for rectangles. Only a type name starting with 実管(ダクト用) changes it;
                // 箱入れ keeps the default.
                revitSleeve.SleeveType = "SleeveTypesCorner";
                if (!string.IsNullOrEmpty(familyTypeName))
                {
                    if (familyTypeName.StartsWith("箱入れ"))
                        revitSleeve.SleeveType = "SleeveTypesCorner";
                    else if (familyTypeName.StartsWith("実管(ダクト用)"))
                        revitSleeve.SleeveType = "SleeveTypesCubeZitu";
                }
            }
            else // 丸
            {
                var ic = new RevitCircle();
                ic.Shape.Normal = Point.ZVector;
                ic.Shape.Vector = Point.XVector;
                revitSleeve.Extrusion.Profiles.Add(ic);

                // Unlike the rectangle, the circle reserves no nominal slot. Each サイズ parameter
                // appends one, so the list may end up empty.
                foreach (Autodesk.Revit.DB.Parameter parameter in familyInstance.Parameters)
                {
                    if (parameter.StorageType == Autodesk.Revit.DB.StorageType.Double)
                    {
                        var name = parameter.Definition.Name;
                        // 外径 is a diameter: a stored 0.5 becomes a radius of 0.25 times
                        // UnitInMillimeter.
                        if (name == "外径")
                            ic.Shape.Radius = parameter.AsDouble() * 0.5 * DesignContents.UnitInMillimeter;
                        else if (name == "長さ")
                            revitSleeve.Extrusion.Length = parameter.AsDouble() * DesignContents.UnitInMillimeter;
                        else if (parameter.Definition.Name == "サイズ")
                            revitSleeve.NominalSizes.Add(parameter.AsDouble() * DesignContents.UnitInMillimeter);
                    }
                    else if (parameter.StorageType == Autodesk.Revit.DB.StorageType.String)
                    {
                        if (parameter.Definition.Name == "レブロ用途")
                        {
                            // 名称： レブロ用途
                            string purposeValue = parameter.AsString();
                            revitSleeve.PurposeName = purposeValue;
                        }

                    }
                    else if (parameter.StorageType == Autodesk.Revit.DB.StorageType.ElementId)
                    {
                        if (parameter.Definition.Name == "レブロ用途区分")
                        {
                            // 名称： レブロ用途区分
                            string purposeValue = parameter.AsValueString();
                            string purposeKind;
                            string purposeGroupName;
                            ConvertFamilyValueToPurposeKindGroupKey(purposeValue, out purposeKind, out purposeGroupName);
                            revitSleeve.PurposeKind = purposeKind;
                            revitSleeve.PurposeGroupName = purposeGroupName;
                        }
                    }
                }

                // Type name prefixes are tested in order and the first match wins; a name with no
                // match keeps the default.
                revitSleeve.SleeveType = "SleeveTypesKami";
                if (!string.IsNullOrEmpty(familyTypeName))
                {
                    if (familyTypeName.StartsWith("ボイド"))
                        revitSleeve.SleeveType = "SleeveTypesKami";
                    else if (familyTypeName.StartsWith("実管"))
                        revitSleeve.SleeveType = "SleeveTypesZitu";
                    else if (familyTypeName.StartsWith("ツバ付実管"))
                        revitSleeve.SleeveType = "SleeveTypesZituTuba";
                    else if (familyTypeName.StartsWith("VU管"))
                        revitSleeve.SleeveType = "SleeveTypesVU";
                    else if (familyTypeName.StartsWith("鉄骨スリーブ"))
                        revitSleeve.SleeveType = "SleeveTypesTetu";
                }
            }

            // The direction comes from (竪) in the family name rather than from a mapping; the
            // frame then follows the same rules as the mapping path.
            var isVertical = familyInstance.Symbol.FamilyName.Contains("(竪)");
            revitSleeve.IsVertical = isVertical;
            Point basePoint = Point.Empty;
            Point xVec = Point.XVector;
            Point yVec = Point.YVector;
            Point zVec = Point.ZVector;

            // family座標情報から外寸情報を得る
            var instanceTransform = familyInstance.GetTotalTransform();
            if (instanceTransform != null)
            {
                var origin = instanceTransform.OfPoint(Autodesk.Revit.DB.XYZ.Zero);
                var xAxis = instanceTransform.OfVector(Autodesk.Revit.DB.XYZ.BasisX);
                var yAxis = instanceTransform.OfVector(Autodesk.Revit.DB.XYZ.BasisY);
                var zAxis = instanceTransform.OfVector(Autodesk.Revit.DB.XYZ.BasisZ);
                basePoint = GeometryUtils.CreatePoint(origin) * DesignContents.UnitInMillimeter;
                xVec = GeometryUtils.CreatePoint(xAxis);
                yVec = GeometryUtils.CreatePoint(yAxis);
                zVec = GeometryUtils.CreatePoint(zAxis);
            }
            revitSleeve.Extrusion.BasePoint = basePoint;
            if (isVertical)
            {
                revitSleeve.Extrusion.Normal = zVec;
                revitSleeve.Extrusion.Vector = xVec;
            }
            else
            {
                revitSleeve.Extrusion.Normal = -yVec;
                revitSleeve.Extrusion.Vector = -xVec;
            }

            // family配置情報から中心位置情報を得る
            var locationPoint = familyInstance.Location as Autodesk.Revit.DB.LocationPoint;
            if (locationPoint != null)
            {
                revitSleeve.Extrusion.BasePoint = GeometryUtils.CreatePoint(locationPoint.Point) * DesignContents.UnitInMillimeter;
            }

            return true;
        }

        /// <summary>
        /// Splits a purpose category text on '-' and trims each part. One part becomes both keys.
        /// Two parts give the first as kind and the second as group, except that 空調 as second gives
        /// 空調－ followed by the first. Three parts give the first as kind and the second and third
        /// joined by a full-width '－' as group. Any other count gives 未定 for both. For example, 'A
        /// - B - C' yields kind A and group B－C. familyValue is used directly, so it must not be
        /// null.
        /// </summary>
        private static void ConvertFamilyValueToPurposeKindGroupKey(string familyValue,out string purposeKindKey,out string purposeGroupKey)
        {
            // リストから名称が完全一致するかでget
            var split = familyValue.Split('-');
            for (int i = 0; i < split.Length; i++)
            {
                split[i] = split[i].Trim();
            }
            if(split.Length==1)
            {
                
                purposeKindKey = split[0];
                purposeGroupKey = split[0];
            }
            else if (split.Length == 2)
            {
                purposeKindKey = split[0];
                if (split[1] == "空調")
                    purposeGroupKey = split[1] + "－" + split[0];
                else
                    purposeGroupKey = split[1];
            }
            else if (split.Length == 3)
            {
                purposeKindKey = split[0];
                purposeGroupKey = split[1] + "－" + split[2];
            }
            else
            {
                purposeKindKey = "未定";
                purposeGroupKey = "未定";
            }
        }

        #endregion メソッド

    }
}
