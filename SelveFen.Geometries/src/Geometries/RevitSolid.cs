using System;
using System.IO;
using DotCAD.Math;

namespace SelveFen.Geometries
{
    /// <summary>
    /// Base of the solid geometries (extrusion, revolution, blend, sweep, ...). Each carries a
    /// material colour and, optionally, the polygon mesh it was made from, which an importer can
    /// fall back on when the solid itself cannot be built.
    /// </summary>
    public abstract class RevitSolid : RevitGeometry
    {
        private uint materialColor;

        /// <summary>
        /// Source mesh of the solid; null when there is none.
        /// </summary>
        public RevitPolygonMesh OriginalMesh;

        public override uint MaterialColor
        {
            get { return materialColor; }
        }

        public void SetMaterialColor(uint materialColor)
        {
            this.materialColor = materialColor;
        }

        /// <summary>
        /// Layout after the type byte: base data, colour, then the original mesh with its own type
        /// byte, or a single zero byte when there is none.
        /// </summary>
        public override void Read(BinaryReader reader, uint version)
        {
            base.Read(reader, version);
            materialColor = reader.ReadUInt32();
            byte type = reader.ReadByte();
            RevitGeometry geometry = RevitGeometry.CreateGeometry(type);
            if (geometry != null)
            {
                geometry.Read(reader, version);
                OriginalMesh = geometry as RevitPolygonMesh;
            }
        }

        public override void Write(BinaryWriter writer, uint version)
        {
            writer.Write((byte)GeometryType);
            base.Write(writer, version);
            writer.Write(materialColor);
            if (OriginalMesh != null)
            {
                OriginalMesh.Write(writer, version);
            }
            else
            {
                writer.Write((byte)0);
            }
        }

        /// <summary>
        /// Moves the original mesh; subclasses move their own shape.
        /// </summary>
        public override void Move(Point vector)
        {
            if (OriginalMesh != null)
            {
                OriginalMesh.Move(vector);
            }
        }

        public override void Rotate(Matrix matrix)
        {
            if (OriginalMesh != null)
            {
                OriginalMesh.Rotate(matrix);
            }
        }

        /// <summary>
        /// The original mesh is cloned, so the copy never shares it with the source.
        /// </summary>
        public override void Copy(RevitGeometry source)
        {
            base.Copy(source);
            RevitSolid solid = source as RevitSolid;
            if (solid != null)
            {
                materialColor = solid.materialColor;
                OriginalMesh = (solid.OriginalMesh != null) ? (RevitPolygonMesh)solid.OriginalMesh.Clone() : null;
            }
        }
    }
}
