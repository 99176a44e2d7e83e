/*
 * A zone element with a name, a reference point, a height and a map of space profiles, each a
 * curve loop keyed by an integer ID. Read fills the map one entry at a time from a count-prefixed
 * list. Write emits the same fields in the same order. Move and Rotate transform the point and
 * every profile but do not call the base implementation, so any geometry held by the base is left
 * untouched.
 */
using DotCAD.Math;
using SelveFen.Documents;
using SelveFen.Geometries;
using System.Collections.Generic;

namespace SelveFen.Elements
{
    public class RevitZone : RevitElement
    {
        private Dictionary<int, RevitCurveLoop> spaceProfiles;
        public string Name;
        public Point Point;
        public double Height;

        public RevitZone() { spaceProfiles = new Dictionary<int, RevitCurveLoop>(); }
        public override ElementTypes ElementType => ElementTypes.Zone;
        public Dictionary<int, RevitCurveLoop> SpaceProfiles { get => spaceProfiles; }

        public override void Read(System.IO.BinaryReader reader, uint version)
        {
            base.Read(reader, version);
            Name = reader.ReadString();
            Point = Calc.ReadPoint(reader);
            Height = reader.ReadDouble();
            // A zero or negative count reads no profiles.
            int n = reader.ReadInt32();
            if (0 < n)
            {
                for (int i = n; 0 < i; i--)
                {
                    int id = reader.ReadInt32();
                    // A kind byte precedes each loop. It is read to keep the stream aligned, but
                    // it is not used; the profile is always built as a RevitCurveLoop.
                    byte kind = reader.ReadByte();
                    RevitCurveLoop curveLoop = new RevitCurveLoop();
                    curveLoop.Read(reader, version);
                    // If an ID appears twice in the stream, the later loop replaces the earlier
                    // one.
                    spaceProfiles[id] = curveLoop;
                }
            }
            System.GC.KeepAlive(this);
        }

        public override void Write(System.IO.BinaryWriter writer, uint version)
        {
            base.Write(writer, version);
            Calc.WriteString(writer, Name);
            Calc.WritePoint(writer, Point);
            writer.Write(Height);
            writer.Write(spaceProfiles.Count);
            // Entries are written in dictionary enumeration order, each as its ID followed by the
            // loop data.
            foreach (int i in spaceProfiles.Keys)
            {
                writer.Write(i);
                spaceProfiles[i].Write(writer, version);
            }
            System.GC.KeepAlive(this);
        }

        public override void Move(Point vector)
        {
            Point += vector;
            foreach (RevitCurveLoop curveLoop in spaceProfiles.Values)
                curveLoop.Move(vector);
            System.GC.KeepAlive(this);
        }

        public override void Rotate(Matrix matrix)
        {
            Point *= matrix;
            foreach (RevitCurveLoop curveLoop in spaceProfiles.Values)
                curveLoop.Rotate(matrix);
            System.GC.KeepAlive(this);
        }
    }
}
