using System;

namespace SelveFen.Geometries
{
	using DotCAD.Math;
	using System.IO;
	
    /// <summary>
    /// Revit H型鋼クラス
    /// </summary>
    public class RevitShapeOfHType : RevitLoop
	{
		/// <summary>
		/// 形状情報
		/// </summary>
		public ShapeOfHType Shape = new ShapeOfHType();

		/// <summary>
		/// 線の中点の取得
		/// </summary>
		public override Point CenterPoint { get { return Shape.BasePoint; } }

		/// <summary>
		/// 法線ベクトルの取得
		/// </summary>
		public override Point Normal { get { return Shape.Normal; } }

		/// <summary>
		/// 高さベクトルの取得
		/// </summary>
		public override Point Vector { get { return Shape.Vector; } }

		/// <summary>
		/// 線の種類の取得
		/// </summary>
		public override GeometryTypes GeometryType { get { return GeometryTypes.ShapeOfHType; } }

		/// <summary>
		/// 幅の取得
		/// </summary>
		public override double Width { get { return Shape.Width; } }

		/// <summary>
		/// 高さの取得
		/// </summary>
		public override double Height { get { return Shape.Height; } }

		/// <summary>
		/// 材料文字色の取得
		/// </summary>
		public override uint MaterialColor { get { return 0; } }

		/// <summary>
		/// 図形情報を読込む
		/// </summary>
		/// <param name="reader">図形情報</param>
		/// <param name="version">作成ソフト情報</param>
		public override void Read(BinaryReader reader, uint version)
		{
			// スーパークラスの呼出し
			base.Read(reader, version);

			// 図形情報の読込み
			Point basePoint = Calc.ReadPoint(reader);
			// Read order is base point, normal, height vector, then width, height, flange width
			// and flange height; it must match Write field for field or every later value in the
			// stream shifts.
			Shape.BasePoint = basePoint;
			Point normal = Calc.ReadPoint(reader);
			Shape.Normal = normal;
			Point vector = Calc.ReadPoint(reader);
			Shape.Vector = vector;
			Shape.Width = reader.ReadDouble();
			Shape.Height = reader.ReadDouble();
			Shape.FlangeWidth = reader.ReadDouble();
			Shape.FlangeHeight = reader.ReadDouble();

			// The base class has already consumed its own fields, so this layout starts right
			// after them.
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

			// 図形情報の出力
			Calc.WritePoint(writer, Shape.BasePoint);
			// Same order as Read: three points followed by four doubles, written for every
			// version.
			Calc.WritePoint(writer, Shape.Normal);
			Calc.WritePoint(writer, Shape.Vector);
			writer.Write(Shape.Width);
			writer.Write(Shape.Height);
			writer.Write(Shape.FlangeWidth);
			writer.Write(Shape.FlangeHeight);

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 移動する
		/// </summary>
		/// <param name="vector">移動ベクトル</param>
		public override void Move(Point vector)
		{
			// 値の移動
			Shape.Move(vector);

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 回転する
		/// </summary>
		/// <param name="matrix">回転行列</param>
		public override void Rotate(Matrix matrix)
		{
			// 値の回転
			Shape.Rotate(matrix);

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
			// The base check is relied on to have rejected other geometry types, so this cast
			// assumes source is an H-beam.
			RevitShapeOfHType geometry = (RevitShapeOfHType)source;
			// 位置
			if (isCheckPosition == true)
			{
				if (Shape.BasePoint.IsNear(geometry.Shape.BasePoint) == false)
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			// 法線ベクトル
			if (DotCAD.Math.Calc.IsNearValue(Math.Abs(Point.Dot(Shape.Normal, geometry.Shape.Normal)), 1.0) == false)
			{
				GC.KeepAlive(this);
				return false;
			}
			// 高さベクトル
			if (DotCAD.Math.Calc.IsNearValue(Math.Abs(Point.Dot(Shape.Vector, geometry.Shape.Vector)), 1.0) == false)
			{
				GC.KeepAlive(this);
				return false;
			}
			// 幅
			if (DotCAD.Math.Calc.IsNearValue(Shape.Width, geometry.Shape.Width) == false)
			{
				GC.KeepAlive(this);
				return false;
			}
			// 高さ
			if (DotCAD.Math.Calc.IsNearValue(Shape.Height, geometry.Shape.Height) == false)
			{
				GC.KeepAlive(this);
				return false;
			}
			// フランジ幅
			if (DotCAD.Math.Calc.IsNearValue(Shape.FlangeWidth, geometry.Shape.FlangeWidth) == false)
			{
				GC.KeepAlive(this);
				return false;
			}
			// フランジ高さ
			if (DotCAD.Math.Calc.IsNearValue(Shape.FlangeHeight, geometry.Shape.FlangeHeight) == false)
			{
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}

		/// <summary>
		/// 点群に分解する
		/// </summary>
		/// <returns>点格納配列</returns>
		public override PointArray Tessellate()
		{
			PointArray points = new PointArray();
			// The points come straight from the shape's edge list; no extra points are computed
			// here.
			points.Add(Shape.Edges);

			GC.KeepAlive(this);
			return points;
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
			if (typeof(RevitShapeOfHType).IsInstanceOfType(source) == false)
			{
				GC.KeepAlive(this);
				return;
			}
			// 値のコピー
			RevitShapeOfHType shape = (RevitShapeOfHType)source;
			// The values are copied, so a Move or Rotate on either object leaves the other as it is.
			Shape = new ShapeOfHType { BasePoint = shape.Shape.BasePoint, Normal = shape.Shape.Normal, Vector = shape.Shape.Vector, Width = shape.Shape.Width, Height = shape.Shape.Height, FlangeWidth = shape.Shape.FlangeWidth, FlangeHeight = shape.Shape.FlangeHeight };
		}

		/// <summary>
		/// 図形の複製を生成する
		/// </summary>
		/// <returns>複製された図形</returns>
		public override RevitGeometry Clone()
		{
			RevitShapeOfHType clone = new RevitShapeOfHType();
			clone.Copy(this);
			return clone;
		}
	}
}
