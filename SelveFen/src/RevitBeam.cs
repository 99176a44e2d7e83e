/*
 * Builds a beam stick whose sweep path and profile placement follow the beam's offsets and
 * justification. CreateSweepCurve shifts the inherited curve sideways and vertically, then drops
 * it if it is shorter than 0.1. Initialize runs the inherited setup and records the reference
 * level. It then measures the widest and tallest profile across all swept structures, haunch ends
 * included, and uses those sizes to offset every structure sideways and, when mappingStructure is
 * set, vertically.
 */
using System;
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Point = DotCAD.Math.Point;

namespace SelveFen
{
    public class RevitBeam : RevitStick
    {
        #region Constructors
        public RevitBeam()
            : base()
        {
        }
        #endregion

        #region Properties
        public override ElementTypes ElementType
        {
            get { return ElementTypes.Beam; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Accepts Rectangle and ShapeOfHType; every other profile kind returns false.
        /// </summary>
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
        /// Returns null when the inherited step yields no curve or the shifted curve is shorter
        /// than 0.1; otherwise it returns the same curve object, moved in place.
        /// </summary>
        public override RevitCurve CreateSweepCurve(Element sourceElement)
        {
            RevitCurve curve = base.CreateSweepCurve(sourceElement);
            if (curve == null)
                return curve;

            Parameter param = sourceElement.get_Parameter(BuiltInParameter.Y_OFFSET_VALUE);
            if (param != null)
            {
                // Revit stores lengths in feet; multiplying by 304.8 gives millimetres, so 0.5 ft
                // becomes 152.4.
                double value = param.AsDouble() * 304.8;
                if (curve is RevitLine)
                {
                    RevitLine line = curve as RevitLine;
                    // Z crossed with the line's direction is horizontal and perpendicular to the
                    // line, to its left when looking along it: for a line running along +X the
                    // move goes along +Y.
                    Point move = Point.Cross(Point.ZVector, line.Shape.Vector) * value;
                    line.Move(move);
                }
                else if (curve is RevitArc)
                {
                    RevitArc arc = curve as RevitArc;
                    // An arc is not moved sideways; the offset is applied to its radius instead,
                    // with the sign set by which way its normal points. With normal +Z and offset
                    // 100, radius 5000 becomes 4900.
                    if (arc.Shape.Normal.Z > 0)
                        arc.Shape.Radius -= value;
                    else
                        arc.Shape.Radius += value;
                }
            }

            param = sourceElement.get_Parameter(BuiltInParameter.Z_OFFSET_VALUE);
            if (param != null)
            {
                double value = param.AsDouble() * 304.8;
                Point vector = Point.ZVector * value;
                curve.Move(vector);
            }

            // Rejects a path shorter than 0.1 after both offsets, leaving the caller with no sweep
            // curve.
            if(curve.Length < 0.1)
                return null;

            return curve;
        }

        public override Point GetOriginalInstanceNormal()
        {
            return Point.XVector;
        }

        public override Point GetOriginalInstanceVector()
        {
            return Point.YVector;
        }

        /// <summary>
        /// Returns false without further work when the inherited setup fails; otherwise it returns
        /// true after the level, size and justification steps.
        /// </summary>
        public override bool Initialize(Element sourceElement)
        {
            if (!base.Initialize(sourceElement))
                return false;

            Parameter param = sourceElement.get_Parameter(BuiltInParameter.INSTANCE_REFERENCE_LEVEL_PARAM);
            if (param != null)
            {
                ElementId level_id = param.AsElementId();
                if (level_id != null)
                    levelID = level_id.IntegerValue;
            }

            // width and height become the largest profile extents found. Structures that are not
            // RevitSwept, or profiles of another kind, add nothing, so both may stay zero.
            double width = 0, height = 0;
            foreach (RevitStructure structure in structures)
            {
                if (structure is RevitSwept)
                {
                    RevitSwept swept = structure as RevitSwept;
                    double w = 0;
                    double h = 0;
                    if (swept.Profile is RevitRectangle)
                    {
                        DotCAD.Math.Rectangle shape = ((RevitRectangle)swept.Profile).Shape;
                        w = shape.Width;
                        h = shape.Height;
                    }
                    else if (swept.Profile is RevitShapeOfHType)
                    {
                        DotCAD.Math.ShapeOfHType shape = ((RevitShapeOfHType)swept.Profile).Shape;
                        w = shape.Width;
                        h = shape.Height;
                    }

                    if (width < w)
                        width = w;
                    if (height < h)
                        height = h;

                    // A haunch has separate start and end profiles that may be larger than its
                    // main profile, so both are measured too.
                    if (swept is RevitHaunch)
                    {
                        RevitHaunch haunch = (RevitHaunch)swept;

                        double w0 = 0, h0 = 0;
                        if (haunch.ProfileOfHaunchS is RevitRectangle)
                        {
                            DotCAD.Math.Rectangle shape = ((RevitRectangle)haunch.ProfileOfHaunchS).Shape;
                            w0 = shape.Width;
                            h0 = shape.Height;
                        }
                        else if (haunch.ProfileOfHaunchS is RevitShapeOfHType)
                        {
                            DotCAD.Math.ShapeOfHType shape = ((RevitShapeOfHType)haunch.ProfileOfHaunchS).Shape;
                            w0 = shape.Width;
                            h0 = shape.Height;
                        }

                        if (width < w0)
                            width = w0;
                        if (height < h0)
                            height = h0;

                        double w1 = 0, h1 = 0;
                        if (haunch.ProfileOfHaunchE is RevitRectangle)
                        {
                            DotCAD.Math.Rectangle shape = ((RevitRectangle)haunch.ProfileOfHaunchE).Shape;
                            w1 = shape.Width;
                            h1 = shape.Height;
                        }
                        else if (haunch.ProfileOfHaunchE is RevitShapeOfHType)
                        {
                            DotCAD.Math.ShapeOfHType shape = ((RevitShapeOfHType)haunch.ProfileOfHaunchE).Shape;
                            w1 = shape.Width;
                            h1 = shape.Height;
                        }

                        if (width < w1)
                            width = w1;
                        if (height < h1)
                            height = h1;
                    }
                }
            }

            param = sourceElement.get_Parameter(BuiltInParameter.Y_JUSTIFICATION);
            if (param != null)
            {
                int pos = param.AsInteger();
                // Only codes 0 and 3 shift the structures, by minus or plus half the widest
                // profile. With width 300 they move by -150 or 150; any other code leaves them in
                // place.
                switch (pos)
                {
                    case 0: foreach (RevitStructure structure in structures) structure.OffsetHorizontal(-width / 2.0, mappingStructure); break;
                    case 3: foreach (RevitStructure structure in structures) structure.OffsetHorizontal(width / 2.0, mappingStructure); break;
                }
            }

            // Vertical justification is applied only when mappingStructure is set. Codes 1 and 2
            // both offset by half the greatest height and code 3 by the full height, so a height
            // of 400 gives 200 or 400.
            if (mappingStructure)
            {
                param = sourceElement.get_Parameter(BuiltInParameter.Z_JUSTIFICATION);
                if (param != null)
                {
                    int pos = param.AsInteger();
                    switch (pos)
                    {
                        case 1: foreach (RevitStructure structure in structures) structure.OffsetVertical(height / 2.0, true); break;
                        case 2: foreach (RevitStructure structure in structures) structure.OffsetVertical(height / 2.0, true); break;
                        case 3: foreach (RevitStructure structure in structures) structure.OffsetVertical(height * 1.0, true); break;
                    }
                }
            }

            return true;
        }
        #endregion
    }
}
