using System;
using Autodesk.Revit.DB;
using Point = DotCAD.Math.Point;
using SelveFen.Geometries;

namespace SelveFen.UI.Import
{
    /// <summary>
    /// 文字クラス
    /// </summary>
    public class ImportGeometryText : ImportGeometry
    {
        #region プロパティ
        /// <summary>
        /// 文字を取得します。
        /// </summary>
        public RevitText revitText
        {
            // Null when the wrapped geometry is not a RevitText.
            get { return revitGeometry as RevitText; }
        }
        #endregion

        #region 操作
        /// <summary>
        /// ジオメトリオブジェクトの生成
        /// </summary>
        /// <returns>ジオメトリオブジェクト</returns>
        public override GeometryObject CreateGeometryObject()
        {
            // Text has no free-standing geometry, so callers must use CreateGeometryElement.
            return null;
        }
        /// <summary>
        /// ジオメトリエレメントの生成
        /// </summary>
        /// <param name="document">ドキュメント</param>
        /// <param name="isSolid">ソリッド</param>
        /// <returns>ジオメトリエレメント</returns>
        public override Element CreateGeometryElement(Autodesk.Revit.DB.Document document, bool isSolid)
        {
            // Reuses the type named "DamperTextType_<size>_<font>" for this text if it exists.
            // Otherwise it duplicates the first ModelTextType found under that name and sets the
            // new type's size and font from this text.
            FilteredElementCollector collector = new FilteredElementCollector(document);
            ModelTextType revitModelTextType = null;
            string typeName = "DamperTextType_" + revitText.Size + "_" + revitText.Font;
            foreach (ModelTextType value in collector.OfClass(typeof(ModelTextType)))
            {
                if (value.Name == typeName)
                {
                    revitModelTextType = value;
                    break;
                }
            }
            if (revitModelTextType is null)
            {
                // The loop always breaks after the first type, so at most one duplicate is made.
                // Each new type takes the size and font of the text that needs it; later texts
                // reuse it only when their size and font match.
                foreach (ModelTextType value in collector.OfClass(typeof(ModelTextType)))
                {
                    revitModelTextType = value.Duplicate(typeName) as ModelTextType;
                    if (revitModelTextType is not null)
                    {
                        var parameter = revitModelTextType.get_Parameter(BuiltInParameter.TEXT_SIZE);
                        if (parameter is not null)
                        {
                            // The source size is in millimetres and Revit stores feet, so for
                            // example 3.5 mm becomes 3.5 × MillimetersToFeet.
                            parameter.Set(revitText.Size * Application.MillimetersToFeet);
                        }
                        parameter = revitModelTextType.get_Parameter(BuiltInParameter.TEXT_FONT);
                        if (parameter is not null)
                        {
                            parameter.Set(revitText.Font);
                        }
                    }
                    break;
                }
            }
            // Returns null when the document has no ModelTextType at all.
            if (revitModelTextType is null)
            {
                return null;
            }

            // SketchPlaneこしらえた
            Plane plane = GeometryUtils.CreatePlane(this.revitText.Normal, Point.Empty, true);
            SketchPlane sketchPlane = SketchPlane.Create(document, plane);

            HorizontalAlign horizontalAlign = DotCAD.Math.StringConvert.ToEnum<HorizontalAlign>(revitText.HorizontalAlignment);
            XYZ basePoint = GeometryUtils.CreateXYZ(revitText.BasePoint,true);
            // Extrusion depth is fixed at 1 mm, converted to feet.
            double Depth = 1.0 * Application.MillimetersToFeet; // 1mm

            ModelText modelText = document.FamilyCreate.NewModelText(revitText.Text, revitModelTextType, sketchPlane, basePoint, horizontalAlign, Depth);
            if (modelText is not null && modelText.Location is not null)
            {
                // Revit may place the text away from the requested base point, for example because
                // of alignment. The element is moved by the difference so it lands on
                // revitText.BasePoint.
                if (modelText.Location is LocationPoint location)
                {
                    Point point = GeometryUtils.CreatePoint(location.Point, true);

                    Point move = this.revitText.BasePoint - point;
                    ImportElement.MoveElement(modelText, move);
                }
            }

            return modelText;
        }
        #endregion
    }
}
