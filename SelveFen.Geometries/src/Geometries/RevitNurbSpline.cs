using System;

namespace SelveFen.Geometries
{
	using System.Collections.Generic;
	using System.IO;
	using System.Runtime.CompilerServices;
	using DotCAD.Math;

	/// <summary>
	/// NurbSpline図形クラス
	/// </summary>
	public class RevitNurbSpline : RevitCurve
	{
		/// <summary>
		/// NurbSpline座標
		/// </summary>
		private PointArray points = new PointArray();

		/// <summary>
		/// NurbSplineウェイト
		/// </summary>
		private List<double> weights = new List<double>();

		/// <summary>
		/// NurbSpline点数をアクセス
		/// </summary>
		public int Count { get { return this.points.Count; } }

		/// <summary>
		/// NurbSpline座標をアクセス
		/// </summary>
		/// <param name="index">配列の添字</param>
		/// <returns>NURBS 線を組成する座標</returns>
		[IndexerName("Point")]
		public Point this[int index]
		{
			get
			{
				// An empty spline gives Point.Empty; an index outside the range is clamped to the
				// first or last point rather than throwing.
				if (this.points.Count == 0)
				{
					return Point.Empty;
				}
				if (index < 0)
				{
					return this.points[0];
				}
				if (index >= this.points.Count)
				{
					return this.points[this.points.Count - 1];
				}
				else
				{
					return this.points[index];
				}
			}
		}

		/// <summary>
		/// NurbSpline座標アクセサ
		/// </summary>
		public PointArray Points { get { return this.points; } }

		/// <summary>
		/// NurbSplineウェイトをアクセス
		/// </summary>
		public List<double> Weights { get { return this.weights; } }

		/// <summary>
		/// 線の種類の取得
		/// </summary>
		public override GeometryTypes GeometryType { get { return GeometryTypes.NurbSpline; } }

		/// <summary>
		/// 始点取得
		/// </summary>
		public override Point PointS { get { return this[0]; } }

		/// <summary>
		/// 終点取得
		/// </summary>
		public override Point PointE { get { return this[this.points.Count - 1]; } }

		/// <summary>
		/// 始点位置ベクトル
		/// </summary>
		public override Point VectorS
		{
			get
			{
				Point S = this[0];
				// With one point, this[1] clamps to that same point, so D is a zero vector before
				// UnitVector is applied.
				Point D = this[1] - S;
				Point vector = D.UnitVector();
				GC.KeepAlive(this);
				return vector;
			}
		}

		/// <summary>
		/// 終点位置ベクトル
		/// </summary>
		public override Point VectorE
		{
			get
			{
				// Uses the last two points; with fewer than two, both indexes clamp to the same
				// point.
				Point S = this[this.points.Count - 2];
				Point D = this[this.points.Count - 1] - S;
				Point vector = D.UnitVector();
				GC.KeepAlive(this);
				return vector;
			}
		}

		/// <summary>
		/// 線の長さアクセサ [LOAD ONLY]
		/// </summary>
		public override double Length { get { return 0; } set { return; } }

		/// <summary>
		/// 材料文字色の取得
		/// </summary>
		public override uint MaterialColor { get { return 0; } }

		/// <summary>
		/// 座標を追加する
		/// </summary>
		/// <param name="point">座標点</param>
		/// <param name="weight">ウェイト</param>
		public void Add(Point point, double weight)
		{
			// Points and weights are kept as parallel lists of equal length; every change to one
			// must be made to the other.
			this.points.Add(point);
			this.weights.Add(weight);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 座標を挿入する
		/// </summary>
		/// <param name="index">配列の添字</param>
		/// <param name="point">座標点</param>
		/// <param name="weight">ウェイト</param>
		public void Insert(int index, Point point, double weight)
		{
			this.points.Insert(index, point);
			this.weights.Insert(index, weight);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 座標を削除する
		/// </summary>
		/// <param name="index">配列の添字</param>
		public void RemoveAt(int index)
		{
			this.points.RemoveAt(index);
			this.weights.RemoveAt(index);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 座標をクリアする
		/// </summary>
		public void Clear()
		{
			this.points.Clear();
			this.weights.Clear();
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

			// 座標点の読込み
			int count = reader.ReadInt32();
			// Each entry in the stream is a point followed by its weight; a count of zero or less
			// reads no points.
			if (0 < count)
			{
				// 反復処理
				for (int i = count; 0 < i; i--)
				{
					// 座標点の読込みと追加
					Point point = Calc.ReadPoint(reader);
					this.points.Add(point);
					double weight = reader.ReadDouble();
					this.weights.Add(weight);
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

			// 座標点の出力
			writer.Write(this.points.Count);
			// 反復処理
			for (int i = 0; i < this.points.Count; i++)
			{
				// 座標点の出力
				Point point = this.points[i];
				Calc.WritePoint(writer, point);
				// This assumes weights is at least as long as points; Add, Insert and RemoveAt
				// keep both lists the same length.
				writer.Write(this.weights[i]);
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 移動する
		/// </summary>
		/// <param name="vector">移動ベクトル</param>
		public override void Move(Point vector)
		{
			// 座標の移動
			this.points.Move(vector);

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 回転する
		/// </summary>
		/// <param name="matrix">回転行列</param>
		public override void Rotate(Matrix matrix)
		{
			// 座標の回転
			this.points.Rotate(matrix);

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 図形が同形状かどうかを取得する
		/// </summary>
		/// <param name="source">比較する図形</param>
		/// <param name="isCheckPosition">位置をチェックするかどうか</param>
		/// <returns>判定結果[true:同形状/false:異形状]</returns>
		public override bool IsNearGeometry(RevitGeometry source, bool isCheckPosition)
		{
			// スーパークラスの呼出し
			if (base.IsNearGeometry(source, isCheckPosition) == false)
			{
				return false;
			}
			// The base check is relied on to have rejected other types, so this cast assumes
			// source is a spline.
			RevitNurbSpline geometry = (RevitNurbSpline)source;
			// 座標数
			if (this.points.Count != geometry.points.Count)
			{
				GC.KeepAlive(this);
				return false;
			}
			// 位置をチェックする？
			if (isCheckPosition == true)
			{
				// 始点位置
				Point pointS1 = geometry[0];
				Point pointS2 = this[0];
				if (pointS2.IsNear(pointS1) == false)
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			// 指定配列に複製する
			PointArray points = geometry.points.Clone();
			// 同一始点移動ベクトル取得
			Point S2 = geometry[0];
			Point S1 = this[0];
			// For example, starts of (10,0,0) here and (4,0,0) in the source give V=(6,0,0).
			Point V = S1 - S2;
			// 始点オフセット
			points.Move(V);
			// 座標点
			if (this.points.IsNear(points) == false)
			{
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}

		/// <summary>
		/// 垂線足座標の取得
		/// </summary>
		/// <param name="point">基点</param>
		/// <returns>垂線足座標</returns>
		public override Point Project(Point point)
		{
			return Point.Empty;
		}

		/// <summary>
		/// 点群に分解する
		/// </summary>
		/// <returns>点格納配列</returns>
		public override PointArray Tessellate()
		{
			return new PointArray();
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
			if (typeof(RevitNurbSpline).IsInstanceOfType(source) == false)
			{
				GC.KeepAlive(this);
				return;
			}
			// 値のコピー
			RevitNurbSpline nurbSpline = (RevitNurbSpline)source;
			// The points are cloned and the weights copied value by value, so the copy does not
			// share either list with the source.
			this.points = nurbSpline.points.Clone();
			this.weights.Clear();
			// 反復処理
			foreach (double weight in nurbSpline.weights)
			{
				// 追加
				this.weights.Add(weight);
			}
		}

		/// <summary>
		/// 図形の複製を生成する
		/// </summary>
		/// <returns>複製された図形</returns>
		public override RevitGeometry Clone()
		{
			RevitNurbSpline line = new RevitNurbSpline();
			line.Copy(this);
			return line;
		}
	}
}
