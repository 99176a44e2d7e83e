namespace SelveFen
{
    /// <summary>
    /// 分類の種類
    /// </summary>
    public enum BunruiGroupType
    {
        Purpose,
        SubSet,
        Parts,
        // The names the document and import code use for the same three groups.
        Usage = Purpose,
        Division = SubSet,
        MEPParts = Parts
    }
}

namespace SelveFen.Geometries
{
    /// <summary>
    /// ジオメトリの種類
    /// Geometry 名前空間の定義を元にしている
    /// Jw_cad 向けの拡張
    /// </summary>
    public enum GeometryTypes : byte
    {
        None = 0x0,
        Line = 0x01,        // 線分, TYPE_LINE
        Arc = 0x02,         // 円弧, TYPE_ARC
        EllipseArc = 0x03,       // 楕円弧, TYPE_ELLIPSEARC
        NurbSpline = 0x04,       // NURBS 曲線
        PolyLine = 0x05,    // ポリライン, TYPE_MLINE
        Text = 0x10,        // 文字列, TYPE_TEXT
        CurveLoop = 0x20,   // カーブループ, TYPE_SOLID
        Polyface = 0x21,    // ポリフェースメッシュ
        Rectangle = 0x22,   // 矩形長方形
        Circle = 0x23,   // 円
        ShapeOfHType = 0x24,   // H 形断面
        ShapeOfOType = 0x25,   // O 形断面
        Ellipse = 0x26,   // 楕円
        RegularPolygon = 0x27,   // 正多角形
        Square = 0x28,   // 正方形

        /// <summary>
        /// Values sit in bands by high bits: 0x0_ for curves, 0x10 for text, 0x2_ for closed
        /// profiles, 0x4_ for meshes and solid operations.
        /// </summary>
        PolygonMesh = 0x40, // ポリゴンメッシュ、TYPE_MESH

        Extrusion = 0x41,   // 押し出し加工
        Revolution = 0x42,   // 回転加工
        Blend = 0x43,
        Sweep = 0x44,
        SweptBlend = 0x45,
        FilledRegion = 0x46,  // 領域の塗りつぶし線

        /// <summary>
        /// 0x7f lies outside every band above, so it never matches another member.
        /// </summary>
        Solids = 0x7f
    }
}
