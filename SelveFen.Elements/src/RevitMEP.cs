/*
 * Defines the MEP route and part elements. Flex duct, flex pipe and pipe add nothing but the
 * ElementTypes value they report. Wire and the MEP parts instance add their own fields to the
 * binary stream. Each Read and Write handles the base data first and then the class's own fields
 * in the same order, so the two methods must stay in step. Wire keeps a point list that Move and
 * Rotate transform together with the base. The parts instance stores a mirrored flag only from
 * file format 3.1 on.
 */
using DotCAD.Math;
using SelveFen.Documents;
using SelveFen.Geometries;

namespace SelveFen.Elements
{
    public class RevitMEPFlexDuct : RevitMEPFlexRouteInstance
    {
        public RevitMEPFlexDuct() {}
        public override ElementTypes ElementType => ElementTypes.DuctFlex;
    }

    public class RevitMEPFlexPipe : RevitMEPFlexRouteInstance
    {
        public RevitMEPFlexPipe() {}
        public override ElementTypes ElementType => ElementTypes.PipeFlex;
    }

    public class RevitMEPWire : RevitMEPRouteInstance
    {
        protected PointArray points;
        public PointArray Points => points;
        public bool IsArcType;

        public RevitMEPWire() : base() { points = new PointArray(); }
        public override ElementTypes ElementType => ElementTypes.Wire;
        public override bool Is2D => true;

        public override void Read(System.IO.BinaryReader reader, uint version)
        {
            base.Read(reader, version);
            // The points are stored as a count followed by that many points. A zero or negative
            // count reads no points. Points are appended to the existing list, so a freshly
            // constructed wire ends up with exactly the stored points.
            int n = reader.ReadInt32();
            if (0 < n)
                for (int i = n; 0 < i; i--)
                {
                    Point p = Calc.ReadPoint(reader);
                    points.Add(p);
                }
            // IsArcType comes after the points, matching the order Write uses.
            IsArcType = reader.ReadBoolean();
            System.GC.KeepAlive(this);
        }

        public override void Write(System.IO.BinaryWriter writer, uint version)
        {
            base.Write(writer, version);
            writer.Write(points.Count);
            foreach (Point p in points)
                Calc.WritePoint(writer, p);
            writer.Write(IsArcType);
            System.GC.KeepAlive(this);
        }

        public override void Move(Point vector)
        {
            base.Move(vector);
            // The base moves only its own data, so the point list held here has to be shifted
            // separately; Rotate below does the same.
            points.Move(vector);
            System.GC.KeepAlive(this);
        }

        public override void Rotate(Matrix matrix)
        {
            base.Rotate(matrix);
            points.Rotate(matrix);
            System.GC.KeepAlive(this);
        }
    }

    public class RevitMEPPipe : RevitMEPRouteInstance
    {
        public RevitMEPPipe() {}
        public override ElementTypes ElementType => ElementTypes.Pipe;
    }

    public class RevitMEPPartsInstance : RevitPartsInstance
    {
        public int MEPFamilyID;
        public int MEPTypeID;
        public bool Mirrored;

        public RevitMEPPartsInstance() {}
        public override ElementTypes ElementType => ElementTypes.MEPParts;

        public override void Read(System.IO.BinaryReader reader, uint version)
        {
            base.Read(reader, version);
            MEPFamilyID = reader.ReadInt32();
            MEPTypeID = reader.ReadInt32();
            // Streams older than Version_3_1 end after MEPTypeID, so Mirrored keeps its default of
            // false. Write uses the same guard, so output for an older version reads back
            // correctly.
            if (FileFormat.Version_3_1 <= version)
                Mirrored = reader.ReadBoolean();
            System.GC.KeepAlive(this);
        }

        public override void Write(System.IO.BinaryWriter writer, uint version)
        {
            base.Write(writer, version);
            writer.Write(MEPFamilyID);
            writer.Write(MEPTypeID);
            if (FileFormat.Version_3_1 <= version)
                writer.Write(Mirrored);
            System.GC.KeepAlive(this);
        }
    }
}
