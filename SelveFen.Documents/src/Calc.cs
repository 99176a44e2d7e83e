using System.IO;

namespace SelveFen.Documents
{
    /// <summary>
    /// 記録ファイルの点と文字列の読み書き (DotCAD.Math.Calc による)
    /// Reading and writing of points and strings in recording files, by DotCAD.Math.Calc. Internal,
    /// so that files of other assemblies importing both namespaces still bind to DotCAD.Math.Calc.
    /// </summary>
    internal static class Calc
    {
        public static DotCAD.Math.Point ReadPoint(BinaryReader reader)
        {
            return DotCAD.Math.Calc.ReadPoint(reader);
        }

        public static void WritePoint(BinaryWriter writer, DotCAD.Math.Point point)
        {
            DotCAD.Math.Calc.WritePoint(writer, point);
        }

        public static void WriteString(BinaryWriter writer, string value)
        {
            DotCAD.Math.Calc.WriteString(writer, value);
        }
    }
}
