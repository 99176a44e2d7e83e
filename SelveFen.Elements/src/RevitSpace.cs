/*
 * A space element: the spatial base data followed by one double for the height. Read and Write
 * handle the base first and the height last, so both must keep that order.
 */
using SelveFen.Documents;

namespace SelveFen.Elements
{
    public class RevitSpace : RevitSpatial
    {
        public double Height;

        public RevitSpace() {}
        public override ElementTypes ElementType => ElementTypes.Space;

        public override void Read(System.IO.BinaryReader reader, uint version)
        {
            base.Read(reader, version);
            Height = reader.ReadDouble();
            System.GC.KeepAlive(this);
        }

        public override void Write(System.IO.BinaryWriter writer, uint version)
        {
            base.Write(writer, version);
            writer.Write(Height);
            System.GC.KeepAlive(this);
        }
    }
}
