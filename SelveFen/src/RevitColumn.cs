/*
 * Builds a column stick that adds two cut styles, stored after the inherited data and read from
 * slanted columns. When the inherited step yields no sweep curve, a vertical line is made from the
 * instance point. It rises from the base level plus its offset to the top level plus its offset.
 * Initialize records the base level and requires a FamilyInstance. Rectangle, H, O and circle
 * profiles are accepted.
 */
using System;
using System.IO;

using Autodesk.Revit.DB;
using Point = DotCAD.Math.Point;

namespace SelveFen
{
    public class RevitColumn : RevitStick
    {
        public enum CutStyle : byte
        {
            None = 0,
            Horizon = 1,
            Vertical = 2,
        }

        /// <summary>
        /// Both start as None on a new instance. Read and Initialize cast raw numbers into them, so
        /// the enum's values must match both the stored byte and Revit's integer cut-style codes.
        /// </summary>
        public CutStyle CutStyleOfLower;
        public CutStyle CutStyleOfUpper;

        #region Constructors
        public RevitColumn()
            : base()
        {
        }
        #endregion

        #region Properties
        public override ElementTypes ElementType
        {
            get { return ElementTypes.Column; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Must read exactly what Write writes, in the same order: the base data first, then the
        /// lower and upper cut style as one byte each.
        /// </summary>
        public override void Read(BinaryReader reader, UInt32 version)
        {
            base.Read(reader, version);

            CutStyleOfLower = (CutStyle)reader.ReadByte();
            CutStyleOfUpper = (CutStyle)reader.ReadByte();
        }

        public override void Write(BinaryWriter writer, UInt32 version)
        {
            base.Write(writer, version);

            writer.Write((byte)CutStyleOfLower);
            writer.Write((byte)CutStyleOfUpper);
        }

        public override bool IsSupportProfile(PrimitiveTypes profileType)
        {
            switch (profileType)
            {
                case PrimitiveTypes.Rectangle:
                case PrimitiveTypes.ShapeOfHType:
                case PrimitiveTypes.ShapeOfOType:
                case PrimitiveTypes.Circle:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Unlike a beam, an inherited curve is returned as is; a line is built from the level
        /// parameters only when there is none.
        /// </summary>
        public override RevitCurve CreateSweepCurve(Element sourceElement)
        {
            RevitCurve curve = base.CreateSweepCurve(sourceElement);
            if (curve != null)
                return curve;

            Document doc = sourceElement.Document;

            // A missing level or parameter counts as zero. With the base level at 10 ft and an
            // offset of 1 ft, bottom is 3048 + 304.8 = 3352.8 mm.
            double bottom = 0;
            Parameter param = sourceElement.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_PARAM);
            if (param != null)
            {
                ElementId level_id = param.AsElementId();
                if (level_id != null)
                {
                    Level level = doc.GetElement(level_id) as Level;
                    if (level != null)
                        bottom = level.Elevation * 304.8;
                }
            }
            param = sourceElement.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM);
            if (param != null)
                bottom = param.AsDouble() * 304.8 + bottom;

            double top = 0;
            param = sourceElement.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM);
            if (param != null)
            {
                ElementId level_id = param.AsElementId();
                if (level_id != null)
                {
                    Level level = doc.GetElement(level_id) as Level;
                    if (level != null)
                        top = level.Elevation * 304.8;
                }
            }
            param = sourceElement.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM);
            if (param != null)
                top = param.AsDouble() * 304.8 + top;

            RevitLine line = new RevitLine();

            LocationPoint location = sourceElement.Location as LocationPoint;
            if (location != null)
            {
                // Starts at the instance's plan position at height bottom and ends straight above
                // it; bottom 0 and top 3048 give a 3048 mm line.
                Point point_of_instance = RevitPrimitive.CreatePoint(location.Point * 304.8);
                line.Shape.S = point_of_instance;
                line.Shape.S.Z = bottom;
                Point vector = Point.ZVector * (top - bottom);
                Point ps_end = line.Shape.S + vector;
                line.Shape.E = ps_end;
            }

            // Rejects a line shorter than 0.1, which includes equal top and bottom; without a
            // point location the line is left as constructed.
            if (line.Length < 0.1)
                return null;

            return line;
        }

        public override bool Initialize(Element sourceElement)
        {
            if (!base.Initialize(sourceElement))
                return false;

            Parameter param = sourceElement.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_PARAM);
            if (param != null)
            {
                ElementId level_id = param.AsElementId();
                if (level_id != null)
                    levelID = level_id.IntegerValue;
            }

            // Returns false for anything that is not a FamilyInstance, after levelID has already
            // been set.
            FamilyInstance instance = sourceElement as FamilyInstance;
            if (instance == null)
                return false;

            // Cut styles are read only for slanted columns; vertical ones keep whatever values
            // they already had.
            if (instance.IsSlantedColumn)
            {
                param = instance.get_Parameter(BuiltInParameter.SLANTED_COLUMN_BASE_CUT_STYLE);
                if (param != null)
                    CutStyleOfLower = (CutStyle)param.AsInteger();
                param = instance.get_Parameter(BuiltInParameter.SLANTED_COLUMN_TOP_CUT_STYLE);
                if (param != null)
                    CutStyleOfUpper = (CutStyle)param.AsInteger();
            }

            return true;
        }
        #endregion
    }
}
