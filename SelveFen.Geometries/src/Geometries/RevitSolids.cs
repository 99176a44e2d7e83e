/*
 * Groups solid geometries into two lists, solids and voids, and presents them as one solid.
 * Enumeration, Count and MaterialColor look only at the solids list. Read and Write stream the
 * base data, then a count followed by each entry of the solids list, then the same for the voids
 * list, so the two methods must keep that order. Move, Rotate and Copy walk both lists, with Copy
 * cloning every child, and IsNearGeometry compares the lists entry by entry.
 */
using System;

namespace SelveFen.Geometries
{
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;
	using DotCAD.Math;

	/// <summary>
	/// Revitソリッドコレクションクラス
	/// </summary>
	public class RevitSolids : RevitSolid, IEnumerable
	{
		/// <summary>
		/// ソリッド図形管理配列
		/// </summary>
		private List<RevitSolid> solids = new List<RevitSolid>();

		/// <summary>
		/// 空洞図形管理配列
		/// </summary>
		private List<RevitSolid> voids = new List<RevitSolid>();

		/// <summary>
		/// ソリッド図形アクセサ
		/// </summary>
		public List<RevitSolid> Solids { get { return this.solids; } }

		/// <summary>
		/// 空洞図形アクセサ
		/// </summary>
		public List<RevitSolid> Voids { get { return this.voids; } }

        /// <summary>
        /// 列挙子取得
        /// </summary>
        public virtual IEnumerator GetEnumerator()
        {
            // Only the solids list is enumerated; voids are reached through the Voids property.
            IEnumerator enumerator = (IEnumerator)this.solids.GetEnumerator();
            GC.KeepAlive(this);
            return enumerator;
        }

        /// <summary>
        /// 要素数取得
        /// </summary>
        public int Count
        {
            get
            {
                // The count covers solids only, not voids.
                int count = this.solids.Count;
                GC.KeepAlive(this);
                return count;
            }
        }

		/// <summary>
		/// 線の種類の取得
		/// </summary>
		public override GeometryTypes GeometryType { get { return GeometryTypes.Solids; } }

		/// <summary>
		/// 材料文字色の取得
		/// </summary>
        public override uint MaterialColor
        {
            get
            {
                List<RevitSolid>.Enumerator enumerator = this.solids.GetEnumerator();
                // The first solid's color stands for the whole collection; with no solids the
                // result is 0 even if voids exist.
                if (enumerator.MoveNext())
                {
                    uint materialColor = ((RevitSolid)enumerator.Current).MaterialColor;
                    GC.KeepAlive(this);
                    return materialColor;
                }
                GC.KeepAlive(this);
                return 0U;
            }
        }

		/// <summary>
		/// ソリッド図形を追加する
		/// </summary>
		/// <param name="solid">ソリッド図形</param>
        public void Add(RevitSolid solid)
        {
            // Add and the two removal methods touch only the solids list; the Void methods below
            // handle the voids list.
            this.solids.Add(solid);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ソリッド図形を削除する
        /// </summary>
        /// <param name="solid">ソリッド図形</param>
        public void Remove(RevitSolid solid)
        {
            this.solids.Remove(solid);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ソリッド図形を削除する
        /// </summary>
        /// <param name="index">管理番号</param>
        public void RemoveAt(int index)
        {
            this.solids.RemoveAt(index);
            GC.KeepAlive(this);
        }

		/// <summary>
		/// 空洞図形を追加する
		/// </summary>
		/// <param name="solid">空洞図形</param>
        public void VoidAdd(RevitSolid solid)
        {
            this.voids.Add(solid);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 空洞図形を削除する
        /// </summary>
        /// <param name="solid">空洞図形</param>
        public void VoidRemove(RevitSolid solid)
        {
            this.voids.Remove(solid);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 空洞図形を削除する
        /// </summary>
        /// <param name="index">管理番号</param>
        public void VoidRemoveAt(int index)
        {
            this.voids.RemoveAt(index);
            GC.KeepAlive(this);
        }

		/// <summary>
		/// 図形情報を読込む
		/// </summary>
		/// <param name="reader">図形情報</param>
		/// <param name="version">作成ソフト情報</param>
		public override void Read(BinaryReader reader, uint version)
		{
			// スーパークラスの呼出し
			base.Read(reader, version);

			// ソリッド数の読込み
			int count = reader.ReadInt32();
			// A count of zero or less skips the loop; read entries are appended to whatever the
			// list already holds.
			if (0 < count)
			{
				// 反復処理
				for (int i = count; 0 < i; i--)
				{
					// 図形情報タイプの読込み
					byte type = reader.ReadByte();
					// 図形情報インスタンス生成
					RevitSolid solid = RevitGeometry.CreateGeometry(type) as RevitSolid;
					// Entries whose type byte does not yield a RevitSolid are not added, so the
					// list can end up shorter than the stored count.
					if (solid != null)
					{
						// 図形情報の読込み
						solid.Read(reader, version);
						this.solids.Add(solid);
					}
				}
			}
			// 空洞数の読込み
			count = reader.ReadInt32();
			// The voids section follows directly after the last solid and is read the same way.
			if (0 < count)
			{
				// 反復処理
				for (int i = count; 0 < i; i--)
				{
					// 図形情報タイプの読込み
					byte type = reader.ReadByte();
					// 図形情報インスタンス生成
					RevitSolid solid = RevitGeometry.CreateGeometry(type) as RevitSolid;
					if (solid != null)
					{
						// 図形情報の読込み
						solid.Read(reader, version);
						this.voids.Add(solid);
					}
				}
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 図形情報を出力する
		/// </summary>
		/// <param name="writer">出力ストリーム</param>
		/// <param name="version">作成ソフト情報</param>
		public override void Write(BinaryWriter writer, uint version)
		{
			// スーパークラスの呼出し
			base.Write(writer, version);

			// ソリッド数の出力
			writer.Write(this.solids.Count);
			// 反復処理
			foreach (RevitSolid solid in this.solids)
			{
				// 図形情報の出力
				solid.Write(writer, version);
			}
			// 空洞数の出力
			writer.Write(this.voids.Count);
			// 反復処理
			foreach (RevitSolid solid in this.voids)
			{
				// 図形情報の出力
				solid.Write(writer, version);
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 移動する
		/// </summary>
		/// <param name="vector">移動ベクトル</param>
		public override void Move(Point vector)
		{
			// スーパークラスの呼出し
			base.Move(vector);
			// 反復処理
			foreach (RevitSolid solid in this.solids)
			{
				// ソリッドごとの移動
				solid.Move(vector);
			}
			// Voids get the same vector as the solids, keeping both lists in step.
			foreach (RevitSolid solid in this.voids)
			{
				// 空洞ごとの移動
				solid.Move(vector);
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 回転する
		/// </summary>
		/// <param name="matrix">回転行列</param>
		public override void Rotate(Matrix matrix)
		{
			// スーパークラスの呼出し
			base.Rotate(matrix);
			// 反復処理
			foreach (RevitSolid solid in this.solids)
			{
				// ソリッドごとの回転
				solid.Rotate(matrix);
			}
			// Voids are rotated by the same matrix as the solids.
			foreach (RevitSolid solid in this.voids)
			{
				// 空洞ごとの回転
				solid.Rotate(matrix);
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 図形の複製を行う
		/// </summary>
		/// <param name="source">複製元図形</param>
		public override void Copy(RevitGeometry source)
		{
			// スーパークラスの呼出し
			base.Copy(source);
			// 型の判定
			RevitSolids solids = source as RevitSolids;
			// Only a RevitSolids source replaces the children; for any other source only the base
			// state is copied and both lists stay unchanged.
			if (solids != null)
			{
				// ソリッド図形のクリア
				this.solids.Clear();
				// 反復処理
				foreach (RevitSolid solid in solids.solids)
				{
					// 図形の複製生成と追加
					this.solids.Add((RevitSolid)solid.Clone());
				}
				// 空洞図形のクリア
				this.voids.Clear();
				// 反復処理
				foreach (RevitSolid _void in solids.voids)
				{
					// 図形の複製生成と追加
					this.voids.Add((RevitSolid)_void.Clone());
				}
				// Both lists now hold new objects from each child's Clone rather than the source's
				// own instances.
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 図形の複製を生成する
		/// </summary>
		/// <returns>複製された図形</returns>
		public override RevitGeometry Clone()
        {
            // Clone builds an empty collection and fills it through Copy, which clones every
            // child.
            RevitSolids geometry = new RevitSolids();
            geometry.Copy((RevitGeometry)this);
            return (RevitGeometry)geometry;
        }

		/// <summary>
		/// 図形が同形状かどうかを取得する
		/// </summary>
		/// <param name="geometry">比較する図形</param>
		/// <param name="isCheckPosition">位置をチェックするかどうか</param>
		/// <returns>判定結果[true:同形状/false:異形状]</returns>
		public override bool IsNearGeometry(RevitGeometry geometry, bool isCheckPosition)
		{
			// The base comparison is not called here; a null or non-RevitSolids argument simply
			// gives false.
			RevitSolids solids = geometry as RevitSolids;
			if (solids == null)
			{
				return false;
			}
			// ソリッド数
			if (this.solids.Count != solids.solids.Count)
			{
				// Differing list sizes fail before any child is compared.
				GC.KeepAlive(this);
				return false;
			}
			// 空洞数
			if (this.voids.Count != solids.voids.Count)
			{
				GC.KeepAlive(this);
				return false;
			}
			// ソリッド図形
			for (int i = 0; i < solids.solids.Count; i++)
			{
				// ソリッド図形
				if (this.solids[i].IsNearGeometry(solids.solids[i], isCheckPosition) == false)
				{
					// Children are matched by index, so the same solids held in a different order
					// compare as different: lists [A, B] and [B, A] fail on the first pair unless
					// A and B are themselves near each other.
					return false;
				}
			}
			// 空洞図形
			for (int i = 0; i < solids.voids.Count; i++)
			{
				// 空洞図形
				if (this.voids[i].IsNearGeometry(solids.voids[i], isCheckPosition) == false)
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			// True only when every solid and every void matched its counterpart.
			return true;
		}
    }
}
