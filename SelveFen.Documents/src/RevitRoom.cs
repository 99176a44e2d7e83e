/*
 * Holds one room's ID, category, name, level, label point, outline and ceiling height, and stores
 * them in a binary stream. Read and Write handle the fields in the same fixed order (ID, category,
 * name, level, point, outline count and points, height), so a change to one must be mirrored in
 * the other. Move and Rotate transform the label point and the outline together.
 */
using System.IO;
using System.Linq;

using DSP = DotCAD.Math;

namespace SelveFen.Documents
{
    /// <summary>ルーム情報を表します。</summary>
    public class RevitRoom
    {
        /// <summary>ルームのIDを取得または設定します。</summary>
        public int ID;

        /// <summary>カテゴリの種類を取得または設定します。</summary>
        public int CategoryID;
        /// <summary>ルーム名を取得または設定します。</summary>
        public string Name;

        /// <summary>平面図の階IDを取得または設定します。</summary>
        public int LevelID;

        /// <summary>用途情報を付加する適当な点を取得または設定します。</summary>
        public DSP.Point Point;

        /// <summary>平面図周長線を取得または設定します。</summary>
        public DSP.PointArray EdgeLoop;

        /// <summary>フロア仕上面から天井までの高さを取得または設定します。</summary>
        public double Height;

        /// <summary>ルーム情報クラスの新しいインスタンスを初期化します。</summary>
        public RevitRoom()
        {
        }

        /// <summary>ルーム情報を読み込みます。</summary>
        /// <param name="reader">読取先ストリーム</param>
        /// <param name="version">データバージョン</param>
        public virtual void Read(BinaryReader reader, uint version)
        {
            // ルーム情報を読み込みます。
            this.ID = reader.ReadInt32();
            this.CategoryID = reader.ReadInt32();
            this.Name = reader.ReadString();
            this.LevelID = reader.ReadInt32();
            this.Point = Calc.ReadPoint(reader);

            // 周長線を読み込みます。
            int count = reader.ReadInt32();
            // A count of zero or below leaves EdgeLoop null; since Write emits 0 for a null loop,
            // a null outline and an empty one both read back as null.
            if (0 < count)
            {
                this.EdgeLoop = new DSP.PointArray();
                // The loop runs count times, appending points in stream order; for example, a
                // count of 3 reads three points.
                for (int i = count; 0 < i; i--)
                {
                    DSP.Point point = Calc.ReadPoint(reader);
                    this.EdgeLoop.Add(point);
                }
            }
            else
            {
                this.EdgeLoop = null;
            }

            // 天井高を読み込みます。
            this.Height = reader.ReadDouble();
        }

        /// <summary>ルーム情報を保存します。</summary>
        /// <param name="writer">保存先ストリーム</param>
        /// <param name="version">データバージョン</param>
        public virtual void Write(BinaryWriter writer, uint version)
        {
            // ルーム情報を保存します。
            writer.Write(this.ID);
            writer.Write(this.CategoryID);
            // A null name is written as an empty string, so it reads back as empty rather than
            // null.
            writer.Write(this.Name ?? string.Empty);
            writer.Write(this.LevelID);
            Calc.WritePoint(writer, this.Point);

            // 周長線を保存します。
            if (this.EdgeLoop != null)
            {
                // The point count comes first so that Read knows how many points follow.
                writer.Write(this.EdgeLoop.Count);
                foreach (DSP.Point point in this.EdgeLoop)
                {
                    Calc.WritePoint(writer, point);
                }
            }
            else
            {
                writer.Write(0);
            }

            // 天井高を保存します。
            writer.Write(this.Height);
        }

        /// <summary>ルームを平行移動します。</summary>
        /// <param name="vector">移動量</param>
        public void Move(DSP.Point vector)
        {
            // The label point is always shifted, and the outline is shifted only when it exists.
            this.Point += vector;
            if (this.EdgeLoop != null)
            {
                this.EdgeLoop += vector;
            }
        }

        /// <summary>ルームを回転します。</summary>
        /// <param name="matrix">回転行列</param>
        public void Rotate(DSP.Matrix matrix)
        {
            // The label point is multiplied by the matrix, while the outline is rotated in place
            // through its own Rotate method.
            this.Point *= matrix;
            if (this.EdgeLoop != null)
            {
                this.EdgeLoop.Rotate(matrix);
            }
        }
    }
}
