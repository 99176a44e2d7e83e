/*
 * Holds a piece of model text with its font, size, alignment and placement. It supports binary
 * Read and Write, moving, rotating, copying and tolerance comparison. Write puts the geometry type
 * byte before the base data, but Read starts at the base data, so whoever reads the type byte must
 * consume it before calling Read.
 */
using System;
using System.IO;
using DotCAD.Math;

namespace SelveFen.Geometries
{
    /// <summary>
    /// Model text: the string, its font and size in millimetres, the horizontal alignment by name
    /// (Left, Center, Right) and its base point on the plane given by Normal.
    /// </summary>
    public class RevitText : RevitGeometry
    {
        public string Text;
        public string Font;
        public double Size;
        public string HorizontalAlignment;
        public Point BasePoint;
        public Point Normal;

        public override GeometryTypes GeometryType
        {
            get { return GeometryTypes.Text; }
        }

        /// <summary>
        /// Text carries no material colour, so this always returns 0.
        /// </summary>
        public override uint MaterialColor
        {
            get { return 0; }
        }

        /// <summary>
        /// Layout after the base data: text, font, size, alignment, base point, normal.
        /// </summary>
        public override void Read(BinaryReader reader, uint version)
        {
            base.Read(reader, version);
            // The fields follow the order Write uses after the base data; a change to either side
            // must be made in both.
            Text = reader.ReadString();
            Font = reader.ReadString();
            Size = reader.ReadDouble();
            HorizontalAlignment = reader.ReadString();
            BasePoint = Calc.ReadPoint(reader);
            Normal = Calc.ReadPoint(reader);
        }

        public override void Write(BinaryWriter writer, uint version)
        {
            // The type byte comes first so a reader can create the class through CreateGeometry.
            writer.Write((byte)GeometryType);
            base.Write(writer, version);
            Calc.WriteString(writer, Text);
            Calc.WriteString(writer, Font);
            writer.Write(Size);
            Calc.WriteString(writer, HorizontalAlignment);
            Calc.WritePoint(writer, BasePoint);
            Calc.WritePoint(writer, Normal);
        }

        public override void Move(Point vector)
        {
            // Only the anchor moves; the normal is a direction.
            BasePoint += vector;
        }

        public override void Rotate(Matrix matrix)
        {
            // The normal turns with the base point, so the text plane follows the rotation.
            BasePoint *= matrix;
            Normal *= matrix;
        }

        public override bool IsNearGeometry(RevitGeometry geometry, bool isCheckPosition)
        {
            if (!base.IsNearGeometry(geometry, isCheckPosition))
            {
                return false;
            }
            RevitText text = (RevitText)geometry;
            if (isCheckPosition && !BasePoint.IsNear(text.BasePoint))
            {
                return false;
            }
            // The strings must match exactly (ordinal, case-sensitive), the size uses the
            // tolerance of Calc.IsNearValue, and the normal is compared even when position is
            // ignored.
            return Text == text.Text && Font == text.Font && HorizontalAlignment == text.HorizontalAlignment
                && Calc.IsNearValue(Size, text.Size) && Normal.IsNear(text.Normal);
        }

        public override void Copy(RevitGeometry source)
        {
            base.Copy(source);
            RevitText text = source as RevitText;
            // When the source is another geometry type, only the base data is copied and the text
            // fields keep their values.
            if (text != null)
            {
                Text = text.Text;
                Font = text.Font;
                Size = text.Size;
                HorizontalAlignment = text.HorizontalAlignment;
                BasePoint = text.BasePoint;
                Normal = text.Normal;
            }
        }

        public override RevitGeometry Clone()
        {
            RevitText geometry = new RevitText();
            geometry.Copy(this);
            return geometry;
        }
    }
}
