/*
 * Exports a Revit beam as a RevitBeam whose structures are profiles swept along a curve.
 * CreateSweepCurve takes the base class's sweep curve, shifts it by the beam's Y and Z offset
 * parameters, and drops it if it ends up shorter than 0.1. Initialize needs Setup to have created
 * the RevitBeam first. It sets the level ID, then measures the largest width and height among all
 * rectangle and H-shaped profiles, haunch ends included, and uses them to move every structure to
 * match the beam's Y and Z justification.
 */
using System;
using SelveFen.Elements;
using SelveFen.Documents;
using SelveFen.Geometries;

namespace SelveFen.UI.Export
{
    /// <summary>
    /// 梁の配置情報
    /// </summary>
    public class ExportElementBeam : ExportElementStick
    {
        public ExportElementBeam()
        { }

        #region 拡張

        /// <summary>
        /// Only rectangular and H-shaped profiles are accepted, and these are also the only two
        /// kinds Initialize measures for justification.
        /// </summary>
        public override bool IsSupportProfile(Geometries.GeometryTypes profileType)
        {
            return (GeometryTypes.Rectangle == profileType)
                || (GeometryTypes.ShapeOfHType == profileType);
        }

        /// <summary>
        /// These axes are fixed, with normal X here and direction Y below, whatever the source
        /// element is.
        /// </summary>
        public override DotCAD.Math.Point GetOriginalInstanceNormal()
        {
            return DotCAD.Math.Point.XVector;
        }

        public override DotCAD.Math.Point GetOriginalInstanceVector()
        {
            return DotCAD.Math.Point.YVector;
        }

        public override RevitCurve CreateSweepCurve(
            Autodesk.Revit.DB.Element sourceElement)
        {
            var result = base.CreateSweepCurve(sourceElement);
            if (null == result) { return result; }

            // Y
            var parameter = sourceElement.get_Parameter(
                Autodesk.Revit.DB.BuiltInParameter.Y_OFFSET_VALUE);

            if (null != parameter)
            {
                // The parameter value is scaled by DesignContents.UnitInMillimeter so it can be
                // applied to the curve's coordinates.
                var y = parameter.AsDouble() * DesignContents.UnitInMillimeter;

                if (result is RevitLine)
                {
                    var line = (result as RevitLine);
                    line.Move((DotCAD.Math.Point.Cross(DotCAD.Math.Point.ZVector, line.Shape.Vector)) * y);
                }
                else if (result is RevitArc)
                {
                    var arc = (result as RevitArc);
                    // For an arc, the sideways shift becomes a radius change. With a positive
                    // normal Z, a positive y shrinks the radius: radius 5000 and y 100 gives 4900.
                    // With the normal pointing down, the same y grows it to 5100.
                    if (0 < arc.Shape.Normal.Z)
                        arc.Shape.Radius -= y;
                    else
                        arc.Shape.Radius += y;
                }
            }

            // Z
            var parameterZ = sourceElement.get_Parameter(
                Autodesk.Revit.DB.BuiltInParameter.Z_OFFSET_VALUE);
            if (null != parameterZ)
            {
                var z = parameterZ.AsDouble() * DesignContents.UnitInMillimeter;
                // The Z offset lifts or lowers the whole curve, line or arc alike, by the
                // converted amount.
                result.Move(DotCAD.Math.Point.ZVector * z);
            }

            // A curve shorter than 0.1 after the shifts is returned as null, the same result as a
            // null base curve.
            if (result.Length < 0.1) { return null; }

            return result;
        }

        #endregion

        #region ExportElementの拡張

        /// <summary>
        /// xml出力を生成する場合、
        /// 生成前の初期化が必要です。
        /// </summary>
        public override void Setup()
        {
            this.revitElement
              = new RevitBeam();
        }

        public override bool Initialize(
          Autodesk.Revit.DB.Element sourceElement)
        {
            if (false == base.Initialize(sourceElement))
                return false;

            // Enter and Leave bracket all the level, measurement and offset work, and no return
            // sits between them.
            BottleNeckChecker.Enter();

            // The reference level parameter is used when it holds a valid id. Otherwise the
            // element's own LevelId is used, so LevelID is set on both paths.
            bool isLevelIdInit = false;
            var targetParameter = sourceElement.get_Parameter(
                Autodesk.Revit.DB.BuiltInParameter.INSTANCE_REFERENCE_LEVEL_PARAM);
            if (null != targetParameter)
            {
                var levelId = targetParameter.AsElementId();
                if (null != levelId
                    && levelId != Autodesk.Revit.DB.ElementId.InvalidElementId)
                {
                    revitElement.LevelID
                      = ElementIdUtils.ToIntValue(levelId);
                    isLevelIdInit = true;
                }
            }

            if (false == isLevelIdInit)
            {
                revitElement.LevelID
                    = ElementIdUtils.ToIntValue(sourceElement.LevelId);
            }


            // offset
            double widthMax = 0.0;
            double heightMax = 0.0;

            // Width and height start at 0 and only grow. Profiles of other types, non-swept
            // structures or an empty structure list leave the maxima at 0, which makes the
            // justification shifts below zero moves.
            foreach (var structure 
                in revitElement.Structures)
            {
                if (structure is RevitSwept)
                {
                    var swept = (structure as RevitSwept);

                    {
                        double width = 0.0;
                        double height = 0.0;

                        if (swept.Profile is RevitRectangle)
                        {
                            var rect = (swept.Profile as RevitRectangle).Shape;
                            width = rect.Width;
                            height = rect.Height;
                        }
                        else if (swept.Profile is RevitShapeOfHType)
                        {
                            var shapeOfHeight = (swept.Profile as RevitShapeOfHType).Shape;
                            width = shapeOfHeight.Width;
                            height = shapeOfHeight.Height;
                        }

                        if (widthMax < width)
                            widthMax = width;

                        if (heightMax < height)
                            heightMax = height;

                        // A haunch also carries start and end profiles, and both are measured with
                        // the same rectangle and H-shape rules as the main profile.
                        if (swept is RevitHaunch)
                        {
                            var haunch = (swept as RevitHaunch);

                            {
                                double w = 0.0;
                                double h = 0.0;
                                if (haunch.ProfileOfHaunchS is RevitRectangle)
                                {
                                    var r = (haunch.ProfileOfHaunchS as RevitRectangle).Shape;
                                    w = r.Width;
                                    h = r.Height;
                                }
                                else if (haunch.ProfileOfHaunchS is RevitShapeOfHType)
                                {
                                    var s = (haunch.ProfileOfHaunchS as RevitShapeOfHType).Shape;
                                    w = s.Width;
                                    h = s.Height;
                                }

                                if (widthMax < w)
                                    widthMax = w;

                                if (heightMax < h)
                                    heightMax = h;
                            }
                            {
                                double w = 0.0;
                                double h = 0.0;
                                if (haunch.ProfileOfHaunchE is RevitRectangle)
                                {
                                    var r = (haunch.ProfileOfHaunchE as RevitRectangle).Shape;
                                    w = r.Width;
                                    h = r.Height;
                                }
                                else if (haunch.ProfileOfHaunchE is RevitShapeOfHType)
                                {
                                    var s = (haunch.ProfileOfHaunchE as RevitShapeOfHType).Shape;
                                    w = s.Width;
                                    h = s.Height;
                                }

                                if (widthMax < w)
                                    widthMax = w;

                                if (heightMax < h)
                                    heightMax = h;
                            }
                        }
                    }
                }
            }

            {
                var p = sourceElement.get_Parameter(
                    Autodesk.Revit.DB.BuiltInParameter.Y_JUSTIFICATION);
                if (null != p)
                {
                    // Rebroの梁は鉄骨フレームの左上が起点
                    var j = p.AsInteger();
                    // Justification 0 shifts every structure by half the maximum width in one
                    // direction and 3 in the other, so widthMax 300 gives -150 or +150. Any other
                    // value leaves the structures in place. mappingStructure is passed on to each
                    // offset.
                    if (j == 0) // 左
                        foreach (RevitStructure structure
                            in revitElement.Structures)
                        {
                            structure.OffsetHorizontal(-widthMax * 0.5, this.mappingStructure);
                        }
                    else if (j == 3) // 右
                        foreach (RevitStructure structure
                            in revitElement.Structures)
                        {
                            structure.OffsetHorizontal(+widthMax * 0.5, this.mappingStructure);
                        }
                }
            }

            // Vertical justification is applied only when mappingStructure is set. Values 1 and 2
            // raise every structure by half the maximum height and 3 by the full height, so
            // heightMax 400 gives +200 or +400. Any other value leaves them unchanged.
            if (this.mappingStructure)
            {
                var p = sourceElement.get_Parameter(
                    Autodesk.Revit.DB.BuiltInParameter.Z_JUSTIFICATION);
                if (null != p)
                {
                    var j = p.AsInteger();
                    if (j == 1 || j == 2)
                        foreach (RevitStructure structure
                            in revitElement.Structures)
                        {
                            structure.OffsetVertical(+heightMax * 0.5, true);
                        }
                    else if (j == 3)
                        foreach (RevitStructure structure
                            in revitElement.Structures)
                        {
                            structure.OffsetVertical(+heightMax, true);
                        }
                }
            }

            BottleNeckChecker.Leave();

            return true;
        }

        #endregion
    }
}
