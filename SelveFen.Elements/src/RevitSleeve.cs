/*
 * A sleeve element with an optional extrusion solid, a type string, a purpose key, a vertical flag
 * and a list of nominal sizes. The purpose key packs three parts separated by backslashes. Three
 * properties each read one part and rebuild the whole key when set, returning "未設定" when the key
 * is empty or has fewer than three parts. Read takes a kind byte, builds geometry from it and
 * keeps the geometry only if it is an extrusion; Write emits a zero byte when there is no
 * extrusion. The sizes are stored only from format 4.3 on, and Move and Rotate pass on to the
 * extrusion when one is present.
 */
using DotCAD.Math;
using SelveFen.Documents;
using SelveFen.Geometries;
using System.Collections.Generic;

namespace SelveFen.Elements
{
    public class RevitSleeve : RevitElement
    {
        private List<double> nominalSizes;

        public RevitExtrusion Extrusion;
        public string SleeveType;
        public string PurposeFullKey;   // "区分ID\躯体工事ID\納まりID"
        public bool IsVertical;     // 垂直方向固定

        public RevitSleeve() { SleeveType = ""; PurposeFullKey = ""; nominalSizes = new List<double>(); }
        public override ElementTypes ElementType => ElementTypes.Sleeve;

        public string PurposeKind
        {
            get
            {
                if (!string.IsNullOrEmpty(PurposeFullKey))
                {
                    var ss = PurposeFullKey.Split('\\');
                    // A key with more than three parts still yields its first part here; fewer
                    // parts fall back to the placeholder.
                    if (3 <= ss.Length)
                        return ss[0];
                }
                return "未設定";
            }
            // The other two parts are read before the key is replaced. Setting "A" on an empty key
            // gives "A\未設定\未設定", because both getters return the placeholder.
            set { PurposeFullKey = value + "\\" + PurposeGroupName + "\\" + PurposeName; System.GC.KeepAlive(this); }
        }

        public string PurposeGroupName
        {
            get
            {
                if (!string.IsNullOrEmpty(PurposeFullKey))
                {
                    var ss = PurposeFullKey.Split('\\');
                    if (3 <= ss.Length)
                        return ss[1];
                }
                return "未設定";
            }
            set { PurposeFullKey = PurposeKind + "\\" + value + "\\" + PurposeName; System.GC.KeepAlive(this); }
        }

        public string PurposeName
        {
            get
            {
                if (!string.IsNullOrEmpty(PurposeFullKey))
                {
                    var ss = PurposeFullKey.Split('\\');
                    if (3 <= ss.Length)
                        return ss[2];
                }
                return "未設定";
            }
            set { PurposeFullKey = PurposeKind + "\\" + PurposeGroupName + "\\" + value; System.GC.KeepAlive(this); }
        }

        public List<double> NominalSizes { get => nominalSizes; }

        public override void Read(System.IO.BinaryReader reader, uint version)
        {
            base.Read(reader, version);
            byte kind = reader.ReadByte();
            // When this returns null, nothing further is read for the geometry. A geometry of
            // another type is still read, which keeps the stream aligned, but it is then dropped.
            RevitGeometry geometry = RevitGeometry.CreateGeometry(kind);
            if (geometry != null)
            {
                geometry.Read(reader, version);
                if (geometry is RevitExtrusion)
                    Extrusion = (RevitExtrusion)geometry;
            }
            SleeveType = reader.ReadString();
            PurposeFullKey = reader.ReadString();
            IsVertical = reader.ReadBoolean();
            // Streams older than Version_4_3 carry no sizes. Otherwise a count is followed by that
            // many doubles, which are appended to the existing list.
            if (FileFormat.Version_4_3 <= version)
            {
                int n = reader.ReadInt32();
                if (0 < n)
                    for (int i = n; 0 < i; i--)
                        nominalSizes.Add(reader.ReadDouble());
            }
            System.GC.KeepAlive(this);
        }

        public override void Write(System.IO.BinaryWriter writer, uint version)
        {
            base.Write(writer, version);
            if (Extrusion != null)
                Extrusion.Write(writer, version);
            else writer.Write((byte)0);
            Calc.WriteString(writer, SleeveType);
            Calc.WriteString(writer, PurposeFullKey);
            writer.Write(IsVertical);
            // The same version guard as Read, so output written for an older format has no size
            // list.
            if (FileFormat.Version_4_3 <= version)
            {
                writer.Write(nominalSizes.Count);
                for (int i = 0; i < nominalSizes.Count; i++)
                    writer.Write(nominalSizes[i]);
            }
            System.GC.KeepAlive(this);
        }

        public override void Move(Point vector)
        {
            base.Move(vector);
            if (Extrusion != null)
                Extrusion.Move(vector);
            System.GC.KeepAlive(this);
        }

        public override void Rotate(Matrix matrix)
        {
            base.Rotate(matrix);
            if (Extrusion != null)
                Extrusion.Rotate(matrix);
            System.GC.KeepAlive(this);
        }
    }
}
