/*
 * Builds a footing stick whose fallback sweep path runs straight down from its structural top
 * elevation to its bottom elevation at the instance's point. Initialize records the footing's
 * level after the inherited setup, and only rectangle and H-shaped profiles are accepted.
 */
using System;

using Autodesk.Revit.DB;
using Point = DotCAD.Math.Point;

namespace SelveFen
{
    public class RevitFooting : RevitStick
    {
        #region Constructors
        public RevitFooting()
            : base()
        {
        }
        #endregion

        #region Properties
        public override ElementTypes ElementType
        {
            get { return ElementTypes.Footing; }
        }
        #endregion

        #region Methods
        public override bool IsSupportProfile(PrimitiveTypes profileType)
        {
            switch (profileType)
            {
                case PrimitiveTypes.Rectangle:
                case PrimitiveTypes.ShapeOfHType:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// An inherited curve takes precedence. The top and bottom elevations are read directly in
        /// feet and converted to millimetres, and each is zero when missing.
        /// </summary>
        public override RevitCurve CreateSweepCurve(Element sourceElement)
        {
            RevitCurve curve = base.CreateSweepCurve(sourceElement);
            if (curve != null)
                return curve;

            Document doc = sourceElement.Document;

            double top = 0;
            Parameter param = sourceElement.get_Parameter(BuiltInParameter.STRUCTURAL_ELEVATION_AT_TOP);
            if (param != null)
                top = param.AsDouble() * 304.8;

            double bottom = 0;
            param = sourceElement.get_Parameter(BuiltInParameter.STRUCTURAL_ELEVATION_AT_BOTTOM);
            if (param != null)
                bottom = param.AsDouble() * 304.8;

            RevitLine line = new RevitLine();

            LocationPoint location = sourceElement.Location as LocationPoint;
            if (location != null)
            {
                Point point_of_instance = RevitPrimitive.CreatePoint(location.Point * 304.8);
                line.Shape.S = point_of_instance;
                // The line starts at top and subtracts top minus bottom, ending at bottom: top
                // -500 and bottom -1100 give a 600 mm line pointing down.
                line.Shape.S.Z = top;
                Point vector = Point.ZVector * (top - bottom);
                Point ps_end = line.Shape.S - vector;
                line.Shape.E = ps_end;
            }

            // Rejects a line shorter than 0.1, such as when the top and bottom elevations match.
            if (line.Length < 0.1)
                return null;

            return line;
        }

        public override bool Initialize(Element sourceElement)
        {
            if (!base.Initialize(sourceElement))
                return false;

            // Unlike columns, the level comes from FAMILY_LEVEL_PARAM; a missing parameter leaves
            // levelID unchanged.
            Parameter param = sourceElement.get_Parameter(BuiltInParameter.FAMILY_LEVEL_PARAM);
            if (param != null)
            {
                ElementId level_id = param.AsElementId();
                if (level_id != null)
                    levelID = level_id.IntegerValue;
            }

            return true;
        }
        #endregion
    }
}
