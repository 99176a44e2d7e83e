/*
 * Holds MEP family data, connectors and connector links, and moves them to and from a binary
 * stream whose layout depends on a format version. RevitMEPFamily reads and writes its names, type
 * tables and parameters, plus annotation symbol geometry and DWG placement records from Version_4,
 * in the same order on both sides. RevitConnectors keeps connectors in a dictionary keyed by their
 * string ID and in a separate list that fixes their sequence. Enumeration, indexing by position,
 * both sorts, Swap, Reverse, IsNear and Write all follow that list. Connectors can also be moved
 * and rotated as a group.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DotCAD.Math;
using SelveFen.Geometries;

namespace SelveFen.Documents
{
    //****************************************
    // 記号DWG情報
    //****************************************
    public class RevitAnnotationSymbolDWGInfo
    {
        public DotCAD.Math.Point Offset;                // 変位
        public DotCAD.Math.Point Normal;                // 法線ベクトル
        public DotCAD.Math.Point Vector;                // 方向ベクトル
        /// <summary>
        /// Created once in the constructor and exposed only through a getter, so callers edit this
        /// same list in place. Read empties it before filling it.
        /// </summary>
        private List<int> targetElementIds;             // 対象要素id

        public RevitAnnotationSymbolDWGInfo()
        {
            this.targetElementIds = new List<int>();
        }

        public List<int> TargetElementIds
        {
            get { return this.targetElementIds; }
        }

        public void Read(BinaryReader reader, uint version)
        {
            this.Offset = Calc.ReadPoint(reader);
            this.Normal = Calc.ReadPoint(reader);
            this.Vector = Calc.ReadPoint(reader);

            // Clearing first makes Read replace the earlier contents instead of appending to them.
            this.targetElementIds.Clear();

            // A zero or negative count reads no ids. The loop counts down, but ids are appended in
            // stream order, so the sequence Write produced reads back unchanged.
            int count1 = reader.ReadInt32();
            if (count1 > 0)
            {
                for (int i = count1; --i >= 0; )
                {
                    int id = reader.ReadInt32();
                    this.targetElementIds.Add(id);
                }
            }

            GC.KeepAlive(this);
        }

        public void Write(BinaryWriter writer, uint version)
        {
            Calc.WritePoint(writer, this.Offset);
            Calc.WritePoint(writer, this.Normal);
            Calc.WritePoint(writer, this.Vector);

            writer.Write(this.targetElementIds.Count);
            foreach (int idElement in this.targetElementIds)
            {
                writer.Write(idElement);
            }

            GC.KeepAlive(this);
        }
    }

    /// <summary>
    /// Maps an int key to one DWG record. In the stream, each entry is its key followed immediately
    /// by the record.
    /// </summary>
    [System.Reflection.DefaultMember("Item")]
    public class RevitAnnotationSymbolDWGInfos : Dictionary<int, RevitAnnotationSymbolDWGInfo>
    {
        public void Read(BinaryReader reader, uint version)
        {
            // Read replaces the whole dictionary. If the stream holds a key twice, the later
            // record wins, because it is stored with the indexer rather than Add.
            this.Clear();

            var count = reader.ReadInt32();
            if (count > 0)
            {
                for (int i = count; --i >= 0; )
                {
                    int key = reader.ReadInt32();

                    var value = new RevitAnnotationSymbolDWGInfo();
                    // Each record is read right after its key, so Write must keep every key and
                    // its record adjacent.
                    value.Read(reader, version);

                    this[key] = value;
                }
            }
        }

        public void Write(BinaryWriter writer, uint version)
        {
            writer.Write(this.Count);
            foreach (int key in this.Keys)
            {
                writer.Write(key);

                var value = this[key];
                value.Write(writer, version);
            }
        }
    }

    //****************************************
    // MEPファミリ情報
    //****************************************
    public class RevitMEPFamily
    {
        public int ID;                                                              // 文書内での一意のid
        public int CategoryID;                                                      // カテゴリid
        public string Name;                                                         // 名前
        public string PartType;                                                     // パーツの種類
        private Dictionary<int, string> typeNames;                                  // タイプ名<typeId, typeName>
        private Dictionary<int, string> partTypes;                                  // パーツの種類<No, partType>
        public string BunruiGroupKey;                                               // 分類グループ
        public string FolderFullID;                                                 // 所属フォルダ
        /// <summary>
        /// Holds a list of candidate key strings for each type id. Read stores a fresh list per id,
        /// and Write emits the id, the list length, then each string.
        /// </summary>
        private Dictionary<int, List<string>> propertyCandidates;

        /// <summary>
        /// The set is created in the constructor and has no setter, so Read appends to this
        /// instance rather than swapping it.
        /// </summary>
        public RevitParameters Parameters { get { return parameters; } }

        private RevitParameters parameters;

        public Dictionary<int, string> TypeNames { get { return typeNames; } }
        public Dictionary<int, string> PartTypes { get { return partTypes; } }
        public Dictionary<int, List<string>> PropertyCandidates { get { return propertyCandidates; } }
        public RevitGeometries AnnotationSymbolGeometries { get { return this.annotationSymbolGeometries; } }

        private RevitGeometries annotationSymbolGeometries;

        public RevitAnnotationSymbolDWGInfos AnnotationSymbolDWGInfos { get { return this.annotationSymbolDWGInfos; } }

        private RevitAnnotationSymbolDWGInfos annotationSymbolDWGInfos;
        public bool HiddenMapping;                            // 写像非表示
        public bool ElectricalMaintainAnnotationOrientation;            // 記号の向きを維持するか否か

        /// <summary>
        /// Every collection is created here and none has a setter, so their getters never return
        /// null.
        /// </summary>
        public RevitMEPFamily()
        {
            typeNames = new Dictionary<int, string>();
            partTypes = new Dictionary<int, string>();
            propertyCandidates = new Dictionary<int, List<string>>();
            parameters = new RevitParameters();
            annotationSymbolGeometries = new RevitGeometries();
            annotationSymbolDWGInfos = new RevitAnnotationSymbolDWGInfos();

            // 分類
            this.BunruiGroupKey = @"\";
            // BunruiGroupKey and FolderFullID keep these defaults when Read gets a stream older
            // than Version_3, which carries neither value.
            this.FolderFullID = "";
        }

        public string FullName
        {
            get
            {
                // The name comes first and the folder id second, joined by one backslash. For
                // example, Name Pump with FolderFullID F1 gives Pump\F1, and an empty folder id
                // leaves a trailing backslash.
                string name = this.Name + "\\" + this.FolderFullID;

                GC.KeepAlive(this);
                return name;
            }
        }

        // スリーブファミリか否か
        public bool IsSleeveFamily
        {
            get
            {
                // This is an exact, case-sensitive comparison with SleeveOrInsert\Sleeve. The
                // constructor default of a single backslash is never a sleeve.
                bool sleeve = this.BunruiGroupKey == "SleeveOrInsert\\Sleeve";

                GC.KeepAlive(this);
                return sleeve;
            }
        }

        public override string ToString()
        {
            return this.Name;
        }

        //========================================
        // 復旧
        //========================================
        public virtual void Read(BinaryReader reader, uint version)
        {
            // Fields come in the order Write emits them. Any change here must be matched there, or
            // every later field is read from the wrong bytes.
            ID = reader.ReadInt32();
            CategoryID = reader.ReadInt32();
            Name = reader.ReadString();
            PartType = reader.ReadString();
            // Part types, the classification key, the folder id and the mapping flag exist only
            // from Version_3. Older streams go straight to the type names and leave the
            // constructor defaults in place.
            if (version >= FileFormat.Version_3)
            {
                int count2 = reader.ReadInt32();
                // The guard is needed because a do-while body runs at least once. With a count of
                // 3, i goes 3, 2, 1, and the loop stops when --i reaches 0, giving three entries.
                if (0 < count2)
                {
                    var i = count2;
                    do
                    {
                        int no = reader.ReadInt32();
                        string type = reader.ReadString();
                        // Entries are stored with the indexer and the dictionary is not emptied
                        // first. Read therefore merges into existing contents, and a number that
                        // is already present is overwritten rather than rejected.
                        this.partTypes[no] = type;
                    }
                    while (0 < --i);
                }
                this.BunruiGroupKey = reader.ReadString();
                this.FolderFullID = reader.ReadString();
                this.HiddenMapping = reader.ReadBoolean();
            }

            int count = reader.ReadInt32();
            if (0 < count)
            {
                var i = count;
                do
                {
                    int typeID = reader.ReadInt32();
                    string typeName = reader.ReadString();
                    this.typeNames[typeID] = typeName;
                }
                while (0 < --i);
            }

            {
                // Each type id is followed by its own count of candidate strings. A count of zero
                // still stores an empty list for that id.
                int count0 = reader.ReadInt32();
                if (0 < count0)
                {
                    var i = count0;
                    do
                    {
                        int idType = reader.ReadInt32();
                        int count1 = reader.ReadInt32();
                        var list = new List<string>();
                        if (0 < count1)
                        {
                            var j = count1;
                            do
                            {
                                string candidateKey = reader.ReadString();
                                list.Add(candidateKey);
                            }
                            while (0 < --j);
                        }
                        this.propertyCandidates[idType] = list;
                    }
                    while (0 < --i);
                }
            }

            // パラメータ
            int count8 = reader.ReadInt32();
            if (0 < count8)
            {
                var i = count8;
                do
                {
                    var para = new RevitParameter();
                    // Streams older than Version_3 store each parameter in the interchangeable
                    // property layout, so the reader is chosen per version. Write makes the same
                    // choice for the same version.
                    if (version < FileFormat.Version_3)
                    {
                        para.Read_InterchangeablePropertyInfoMode(reader, version);
                    }
                    else
                    {
                        para.Read(reader, version);
                    }
                    // Parameters are appended to the existing set in stream order.
                    this.parameters.Add(para);
                }
                while (0 < --i);
            }
            // The orientation flag, symbol geometries and DWG records exist only from Version_4.
            // For older streams the data ends here and those members keep what they already held.
            if (version >= FileFormat.Version_4)
            {
                this.ElectricalMaintainAnnotationOrientation = reader.ReadBoolean();
                this.annotationSymbolGeometries.Read(reader, version);
                this.annotationSymbolDWGInfos.Read(reader, version);
            }
            GC.KeepAlive(this);
        }

        //========================================
        // 保存
        //========================================
        public virtual void Write(BinaryWriter writer, uint version)
        {
            writer.Write(ID);
            writer.Write(CategoryID);
            Calc.WriteString(writer, Name);
            Calc.WriteString(writer, PartType);
            // The version checks mirror Read exactly. Writing with an older version number drops
            // the newer fields, so the output follows that version's layout.
            if (version >= FileFormat.Version_3)
            {
                writer.Write(this.partTypes.Count);
                foreach (int key in this.partTypes.Keys)
                {
                    var value = this.partTypes[key];

                    writer.Write(key);
                    Calc.WriteString(writer, value);
                }
                Calc.WriteString(writer, this.BunruiGroupKey);
                Calc.WriteString(writer, this.FolderFullID);
                writer.Write(this.HiddenMapping);
            }

            writer.Write(this.typeNames.Count);
            foreach (int key in this.typeNames.Keys)
            {
                var value = this.typeNames[key];

                writer.Write(key);
                Calc.WriteString(writer, value);
            }

            {
                writer.Write(this.propertyCandidates.Count);
                // Each entry writes its type id, the list length, then the strings, which is the
                // nesting Read unpacks.
                foreach (var entry in this.propertyCandidates)
                {
                    writer.Write(entry.Key);

                    var list = entry.Value;
                    writer.Write(list.Count);

                    foreach (var value in list)
                    {
                        Calc.WriteString(writer, value);
                    }
                }
            }

            // Parameters go out in the set's enumeration order, with the same per-version layout
            // choice that Read makes.
            writer.Write(this.parameters.Count);
            foreach (RevitParameter para in this.parameters)
            {
                if (version < FileFormat.Version_3)
                {
                    para.Write_InterchangeablePropertyInfoMode(writer, version);
                }
                else
                {
                    para.Write(writer, version);
                }
            }

            if (version >= FileFormat.Version_4)
            {
                writer.Write(this.ElectricalMaintainAnnotationOrientation);
                this.annotationSymbolGeometries.Write(writer, version);
                this.annotationSymbolDWGInfos.Write(writer, version);
            }
            GC.KeepAlive(this);
        }
    }

    //****************************************
    // コネクタサイズ
    //****************************************
    public class RevitConnectorSize
    {
        /// <summary>
        /// size1 and size2 back three alias pairs. Inside, W and Size1 share size1, while Outsize,
        /// H and Size2 share size2, so setting W also changes Inside and Size1.
        /// </summary>
        private double size1;
        private double size2;

        //========================================
        // サイズ
        //========================================
        public double Inside { set { size1 = value; } get { return size1; } }
        public double Outsize { set { size2 = value; } get { return size2; } }
        public double W { set { size1 = value; } get { return size1; } }
        public double H { set { size2 = value; } get { return size2; } }
        public double Size1 { set { size1 = value; } get { return size1; } }
        public double Size2 { set { size2 = value; } get { return size2; } }

        //========================================
        // 等しいか否かを取得
        //========================================
        public override bool Equals(object obj)
        {
            // Two sizes are equal when both components pass IsNearValue. Null or any other object
            // type gives false.
            RevitConnectorSize s = obj as RevitConnectorSize;
            if (s == null)
                return false;
            if (DotCAD.Math.Calc.IsNearValue(size1, s.size1) && DotCAD.Math.Calc.IsNearValue(size2, s.size2))
                return true;
            return false;
        }

        //========================================
        // 復旧
        //========================================
        public void Read(BinaryReader reader, uint version)
        {
            // Values pass through Calc.Round with 3 on the way in, but Write stores them as they
            // stand. A size set in memory can therefore differ from the one read back after a
            // save.
            size1 = DotCAD.Math.Calc.Round(reader.ReadDouble(), 3);
            size2 = DotCAD.Math.Calc.Round(reader.ReadDouble(), 3);
        }

        //========================================
        // 保存
        //========================================
        public void Write(BinaryWriter writer, uint version)
        {
            writer.Write(size1);
            writer.Write(size2);
        }
    }

    //****************************************
    // Revitコネクタ
    //****************************************
    public class RevitConnector
    {
        public const double ToCubicMetersPerHour = 101.9406477312;

        public string ID;                                // id
        public int OwnerElementID;                       // 所属要素のid
        public int MEPSystemID;                          // MEPシステムのid
        public Point Point;                              // 位置
        public Point Normal;                             // 法線ベクトル
        public Point Vector;                             // 方向ベクトル
        public RevitConnectorTypes Type;                 // 断面タイプ
        public RevitConnectorSize Size;                  // サイズ
        public RevitConnectorFlowDirection FlowDirection;		// 流れの向き
        public double Flow = 0.0;                           // 流量
        public bool IsWedge;                             // 楔形・変形フラグ
        public RevitMEPSystemClassification MEPSystemClassification;             // システム分類
        /// <summary>
        /// IsPipe is true only for the Pipe type, and IsDuct only for the rectangular, circular and
        /// oval duct types. Any other type is neither.
        /// </summary>
        public bool IsPipe { get { return Type == RevitConnectorTypes.Pipe ? true : false; } }
        public bool IsDuct { get { return Type == RevitConnectorTypes.RectDuct || Type == RevitConnectorTypes.CircleDuct || Type == RevitConnectorTypes.OvalDuct ? true : false; } }
        /// <summary>
        /// YVector comes from the cross product of Normal and Vector, so it is perpendicular to
        /// both and completes the connector's local frame.
        /// </summary>
        public Point YVector { get { var yVector = Point.Cross(Normal, Vector); var yUnitVector = yVector.UnitVector(); GC.KeepAlive(this); return yUnitVector; } }

        //========================================
        // 復旧
        //========================================
        public void Read(BinaryReader reader, uint version)
        {
            // The order matches Write: string id, owner and system ids, position, normal,
            // direction, type and flow direction as single bytes, flow, size, then the
            // version-gated wedge flag and system classification.
            ID = reader.ReadString();
            OwnerElementID = reader.ReadInt32();
            MEPSystemID = reader.ReadInt32();
            Point = Calc.ReadPoint(reader);
            Normal = Calc.ReadPoint(reader);
            Vector = Calc.ReadPoint(reader);
            // Each enum is stored as one byte, so only values from 0 to 255 come back as they were
            // written.
            Type = (RevitConnectorTypes)reader.ReadByte();
            FlowDirection = (RevitConnectorFlowDirection)reader.ReadByte();
            Flow = reader.ReadDouble();
            this.Size = new RevitConnectorSize();
            this.Size.Read(reader, version);
            // IsWedge exists from Version_3 and the classification from Version_4_6. For older
            // streams both keep the values they already had.
            if (version >= FileFormat.Version_3)
                IsWedge = reader.ReadBoolean();
            if (version >= FileFormat.Version_4_6)
                MEPSystemClassification = (RevitMEPSystemClassification)reader.ReadByte();

            GC.KeepAlive(this);
        }

        //========================================
        // 保存
        //========================================
        public void Write(BinaryWriter writer, uint version)
        {
            Calc.WriteString(writer, ID);
            writer.Write(OwnerElementID);
            writer.Write(MEPSystemID);
            Calc.WritePoint(writer, Point);
            Calc.WritePoint(writer, Normal);
            Calc.WritePoint(writer, Vector);
            writer.Write((byte)Type);
            writer.Write((byte)FlowDirection);
            writer.Write(Flow);
            // Size must be set before Write. Only Read creates it here, so a connector built by
            // hand needs a size assigned first.
            this.Size.Write(writer, version);
            if (version >= FileFormat.Version_3)
                writer.Write(this.IsWedge);
            if (version >= FileFormat.Version_4_6)
                writer.Write((byte)this.MEPSystemClassification);

            GC.KeepAlive(this);
        }

        //========================================
        // 移動
        //========================================
        public void Move(Point vector)
        {
            // Only the position is shifted. Normal and Vector are directions, so a translation
            // leaves them unchanged.
            Point += vector;

            GC.KeepAlive(this);
        }

        //========================================
        // 回転
        //========================================
        public void Rotate(Matrix mat)
        {
            // The same matrix is applied to the position and to both directions, so the local
            // frame turns along with the connector.
            Point *= mat;
            Normal *= mat;
            Vector *= mat;

            GC.KeepAlive(this);
        }
    }

    //****************************************
    // Revitコネクタ群
    //****************************************
    public class RevitConnectors : System.Collections.IEnumerable
    {
        /// <summary>
        /// order holds each key of connectors exactly once and fixes the sequence used by Values,
        /// the int indexer, enumeration and Write. Add, Remove and Clear keep the list and the
        /// dictionary in step.
        /// </summary>
        private List<string> order;                                         // 順序用ID一覧
        private Dictionary<string, RevitConnector> connectors;              // コネクタ

        //========================================
        // 構築
        //========================================
        public RevitConnectors()
        {
            order = new List<string>();
            connectors = new Dictionary<string, RevitConnector>();
        }

        //========================================
        // コネクタ一覧
        //========================================
        public List<RevitConnector> Values
        {
            get
            {
                // Values builds a new list on each call, so sorting or editing the result does not
                // affect this collection.
                List<RevitConnector> list = new List<RevitConnector>();
                foreach (string id in order)
                    list.Add(connectors[id]);

                GC.KeepAlive(this);
                return list;
            }
        }

        //========================================
        // id群
        //========================================
        public List<string> Keys { get { return order; } }

        //========================================
        // id指定による取得
        //========================================
        public RevitConnector this[string id]
        {
            get
            {
                // An unknown id gives null instead of an exception.
                RevitConnector connector = null;
                if (connectors.TryGetValue(id, out connector))
                {
                    GC.KeepAlive(this);
                    return connector;
                }
                return null;
            }
        }

        //========================================
        // 添字指定による取得
        //========================================
        public RevitConnector this[int index]
        {
            get
            {
                // Any position outside 0 to Count-1 gives null rather than throwing.
                if (index >= 0 && index < order.Count)
                {
                    var result = this[order[index]];

                    GC.KeepAlive(this);
                    return result;
                }

                GC.KeepAlive(this);
                return null;
            }
        }

        //========================================
        // コネクタ数を取得
        //========================================
        public int Count { get { int i = connectors.Count; GC.KeepAlive(this); return i; } }

        //========================================
        // 巡回用
        //========================================
        public virtual IEnumerator<RevitConnector> GetEnumerator()
        { var x = Values.GetEnumerator(); GC.KeepAlive(this); return x; }
        /// <summary>
        /// Enumeration walks a snapshot built by Values. Adding or removing connectors inside a
        /// foreach over this collection therefore does not disturb the loop.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }

        //========================================
        // 接続口の追加
        //========================================
        public void Add(RevitConnectors cons)
        {
            // Each connector goes through the single-item Add. Ids already present here are
            // replaced in place, and new ones are appended in the order cons enumerates them.
            foreach (RevitConnector connector in cons)
                Add(connector);

            GC.KeepAlive(this);
        }

        //========================================
        // 接続口の追加
        //========================================
        public void Add(RevitConnector connector)
        {
            // A repeated ID replaces the stored connector but keeps its place in order. A null ID
            // makes the dictionary throw.
            connectors[connector.ID] = connector;
            if (!order.Contains(connector.ID))
                order.Add(connector.ID);

            GC.KeepAlive(this);
        }

        //========================================
        // コネクタの破棄
        //========================================
        public void Remove(string id)
        {
            // Removing an unknown id does nothing.
            if (connectors.ContainsKey(id))
            {
                connectors.Remove(id);
                // The key leaves both structures together, so order never names a connector that
                // the dictionary no longer holds.
                order.Remove(id);
            }

            GC.KeepAlive(this);
        }

        //========================================
        // 破棄
        //========================================
        public void Clear()
        {
            connectors.Clear();
            order.Clear();

            GC.KeepAlive(this);
        }

        //****************************************
        // ルート用比較クラス
        //****************************************
        private class CompareOfRoute : IComparer<RevitConnector>
        {
            private Point vector;

            //========================================
            // 構築(基準ベクトルを設定)
            //========================================
            public CompareOfRoute(Point vector)
            {
                this.vector = vector;
            }

            //========================================
            // 比較
            //========================================
            public virtual int Compare(RevitConnector x, RevitConnector y)
            {
                // An empty reference vector makes every pair equal, so there is no direction to
                // order by.
                if (vector.IsEmpty())
                    return 0;
                // Connectors are ordered along the reference vector: x comes first when y lies
                // ahead of it; connectors at the same place compare equal.
                double dot = Point.Dot(y.Point - x.Point, vector);
                if (dot > 0.0)
                    return -1;
                if (dot < 0.0)
                    return 1;
                return 0;
            }
        }

        //========================================
        // ソート
        //========================================
        public void Sort(Point vector)
        {
            // The method sorts a snapshot and then rebuilds order from it. For example, with
            // vector (1,0,0), connectors at x = 5, 0 and 2 end up ordered 0, 2, 5. List.Sort is
            // not stable, so connectors that compare equal may swap places.
            List<RevitConnector> list = this.Values;
            list.Sort(new CompareOfRoute(vector));

            order.Clear();
            foreach (RevitConnector connector in list)
                order.Add(connector.ID);

            GC.KeepAlive(this);
        }

        //****************************************
        // 部材用比較クラス
        //****************************************
        private class CompareOfParts : IComparer<RevitConnector>
        {
            //========================================
            // 構築
            //========================================
            public CompareOfParts()
            {
            }

            //========================================
            // 比較
            //========================================
            public virtual int Compare(RevitConnector x, RevitConnector y)
            {
                // Connectors with different flow directions are ordered by direction alone. Out
                // comes first and In last, and any other direction falls between them.
                var inOrOut1 = x.FlowDirection;
                var inOrOut2 = y.FlowDirection;
                if (inOrOut1 != inOrOut2)
                {
                    if (inOrOut1 == RevitConnectorFlowDirection.In || inOrOut2 == RevitConnectorFlowDirection.Out)
                        return 1;
                    return -1;
                }
                // When the directions match, the larger Size1 comes first, and when Size1 is
                // near-equal, the larger Size2 comes first. For example, Size1 values 100 and 50
                // give c = 50, so the 100 connector sorts first.
                var result1 = DotCAD.Math.Calc.IsNearValue(x.Size.Size1, y.Size.Size1);
                var result2 = DotCAD.Math.Calc.IsNearValue(x.Size.Size2, y.Size.Size2);
                if (!result1)
                {
                    var c = x.Size.Size1 - y.Size.Size1;
                    if (c > 0.0)
                        return -1;
                    return 1;
                }
                else if (!result2)
                {
                    var c = x.Size.Size2 - y.Size.Size2;
                    if (c > 0.0)
                        return -1;
                    return 1;
                }
                return 0;
            }
        }

        //========================================
        // ソートによる入れ替え
        //========================================
        public void Sort()
        {
            List<RevitConnector> list = this.Values;
            list.Sort(new CompareOfParts());

            order.Clear();
            foreach (RevitConnector connector in list)
                order.Add(connector.ID);

            GC.KeepAlive(this);
        }

        //========================================
        // 入れ替え
        //========================================
        public void Swap(int index1, int index2)
        {
            // Equal or out-of-range indices leave the order untouched.
            if (index1 != index2 && index1 >= 0 && index1 < order.Count && index2 >= 0 && index2 < order.Count)
            {
                string def = order[index2];
                order[index2] = order[index1];
                order[index1] = def;

                GC.KeepAlive(this);
                return;
            }

            GC.KeepAlive(this);
        }

        //========================================
        // 逆転
        //========================================
        public void Reverse()
        {
            // Only the order is reversed; the connectors themselves are not altered.
            order.Reverse();

            GC.KeepAlive(this);
        }

        //========================================
        // 接続口が同じ位置にあるか否か
        //========================================
        public bool IsNear(RevitConnectors revitConnectors)
        {
            // Connectors are compared position by position in the current order, so the same
            // connectors listed in a different order are not near. IDs, owner ids and the system
            // classification are not compared.
            if (Count != revitConnectors.Count)
            {
                GC.KeepAlive(this);
                return false;
            }

            for (int i = 0; i < this.Count; i++)
            {
                if (revitConnectors[i].Type != this[i].Type)
                    return false;
                if (revitConnectors[i].FlowDirection != this[i].FlowDirection)
                    return false;
                if (revitConnectors[i].MEPSystemID != this[i].MEPSystemID)
                    return false;
                if (revitConnectors[i].IsWedge != this[i].IsWedge)
                    return false;
                // Flow and sizes are compared with a tolerance, and points and directions with
                // Point.IsNear.
                if (!DotCAD.Math.Calc.IsNearValue(this[i].Flow, revitConnectors[i].Flow))
                    return false;
                if (!DotCAD.Math.Calc.IsNearValue(this[i].Size.Size1, revitConnectors[i].Size.Size1))
                    return false;
                if (!DotCAD.Math.Calc.IsNearValue(this[i].Size.Size2, revitConnectors[i].Size.Size2))
                    return false;
                if (!this[i].Point.IsNear(revitConnectors[i].Point))
                    return false;
                if (!this[i].Vector.IsNear(revitConnectors[i].Vector))
                    return false;
                if (!this[i].Normal.IsNear(revitConnectors[i].Normal))
                    return false;
            }
            GC.KeepAlive(this);
            return true;
        }

        //========================================
        // 復旧
        //========================================
        public void Read(BinaryReader reader, uint version)
        {
            // Read adds to whatever is already held. A connector whose ID is already present
            // replaces the earlier one in its existing position.
            int count = reader.ReadInt32();
            if (0 < count)
            {
                var i = count;
                do
                {
                    var connector = new RevitConnector();
                    connector.Read(reader, version);
                    this.Add(connector);
                }
                while (0 < --i);
            }
        }

        //========================================
        // 保存
        //========================================
        public void Write(BinaryWriter writer, uint version)
        {
            // The count comes from the dictionary and the connectors from order. The invariant on
            // order makes the two agree, which Read relies on.
            writer.Write(connectors.Count);
            foreach (var connector in this.Values)
            {
                connector.Write(writer, version);
            }

            GC.KeepAlive(this);
        }

        //========================================
        // 移動
        //========================================
        public void Move(Point vector)
        {
            // Move and Rotate visit every connector once, so the order list does not matter here.
            foreach (var connector in connectors.Values)
            {
                connector.Move(vector);
            }

            GC.KeepAlive(this);
        }

        //========================================
        // 回転
        //========================================
        public void Rotate(Matrix mat)
        {
            foreach (var connector in connectors.Values)
            {
                connector.Rotate(mat);
            }

            GC.KeepAlive(this);
        }
    }

    //****************************************
    // Revitコネクタ連携情報群
    //****************************************
    [System.Reflection.DefaultMember("Item")]
    public class RevitConnectorLinkages : Dictionary<string, RevitConnectorLinkage>
    {
    }

    //****************************************
    // Revitコネクタ連携情報
    //****************************************
    public class RevitConnectorLinkage
    {
        // 要素id
        public int ElementID;
        // コネクタid
        public string ConnectorID;
        // 相手の要素id
        public int NextElementID;
        // 相手のコネクタid
        public string NextConnectorID;

        public void Read(BinaryReader reader, uint version)
        {
            // Fields are read in the order Write emits them: element id, connector id, then the
            // partner's element id and connector id.
            this.ElementID = reader.ReadInt32();
            this.ConnectorID = reader.ReadString();
            this.NextElementID = reader.ReadInt32();
            this.NextConnectorID = reader.ReadString();

            GC.KeepAlive(this);
        }

        public void Write(BinaryWriter writer, uint version)
        {
            writer.Write(ElementID);
            Calc.WriteString(writer, ConnectorID);
            writer.Write(NextElementID);
            Calc.WriteString(writer, NextConnectorID);

            GC.KeepAlive(this);
        }
    }
}
