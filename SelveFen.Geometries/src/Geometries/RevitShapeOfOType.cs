/*
 * Represents an O-type steel section as a loop whose geometry lives in one ShapeOfOType value:
 * base point, normal, height vector, width, height and flange thickness. The overridden properties
 * read straight from that shape, and Move and Rotate hand off to it. Read and Write stream its
 * fields after the base class data. Writing for version 512 or below falls back to a rectangle
 * record that holds only the outline fields. Tessellate gives a four-corner outline, and
 * IsNearGeometry compares every field within tolerance.
 */
using System;

namespace SelveFen.Geometries
{
	using DotCAD.Math;
	using System.IO;
	
	/// <summary>
	/// Revit O型鋼クラス
	/// </summary>
	public class RevitShapeOfOType : RevitLoop
	{
		/// <summary>
		/// 形状情報
		/// </summary>
		public ShapeOfOType Shape = new ShapeOfOType();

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
		public override GeometryTypes GeometryType { get { return GeometryTypes.ShapeOfOType; } }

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
			// Fields are read after the base data in the same order the newer Write branch emits
			// them, and no version check is made here.
			Shape.BasePoint = basePoint;
			Point normal = Calc.ReadPoint(reader);
			Shape.Normal = normal;
			Point vector = Calc.ReadPoint(reader);
			Shape.Vector = vector;
			Shape.Width = reader.ReadDouble();
			Shape.Height = reader.ReadDouble();
			Shape.FlangeThickness = reader.ReadDouble();

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 図形情報を出力する
		/// </summary>
		/// <param name="writer">出力ストリーム</param>
		/// <param name="version">作成ソフト情報</param>
		public override void Write(BinaryWriter writer, uint version)
		{
			// バージョン情報判定
			if (512U < version)
			{
				// スーパークラスの呼出し
				base.Write(writer, version);

				// 図形情報の出力
				Calc.WritePoint(writer, Shape.BasePoint);
				// For versions above 512, for example 513, the base data is followed by three
				// points and three doubles in the order Read expects.
				Calc.WritePoint(writer, Shape.Normal);
				Calc.WritePoint(writer, Shape.Vector);
				writer.Write(Shape.Width);
				writer.Write(Shape.Height);
				writer.Write(Shape.FlangeThickness);
			}
			else
			{
				// O型鋼断面を長方形として表現する
				RevitRectangle rectangle = new RevitRectangle();
				// At version 512 or below the shape goes through a temporary RevitRectangle
				// carrying center, normal, vector, width and height. FlangeThickness is not
				// written, and base.Write of this object is not called because the rectangle
				// writes its own record.
				rectangle.Shape.Center = Shape.BasePoint;
				rectangle.Shape.Normal = Shape.Normal;
				rectangle.Shape.Vector = Shape.Vector;
				rectangle.Shape.Width = Shape.Width;
				rectangle.Shape.Height = Shape.Height;
				rectangle.Write(writer, version);
			}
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
			RevitShapeOfOType geometry = (RevitShapeOfOType)source;
			// 位置
			if (isCheckPosition == true)
			{
				// Position is compared only when requested, so two shapes at different places can
				// still match otherwise.
				if (Shape.BasePoint.IsNear(geometry.Shape.BasePoint) == false)
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			// 法線ベクトル
			if (DotCAD.Math.Calc.IsNearValue(Math.Abs(Point.Dot(Shape.Normal, geometry.Shape.Normal)), 1.0) == false)
			{
				// Taking the absolute dot product accepts parallel and opposite directions alike:
				// for unit normals (0,0,1) and (0,0,-1) the dot is -1, its absolute value is 1,
				// and the check passes.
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
			// フランジ厚
			if (DotCAD.Math.Calc.IsNearValue(Shape.FlangeThickness, geometry.Shape.FlangeThickness) == false)
			{
				GC.KeepAlive(this);
				return false;
			}
			// All dimension checks use Calc.IsNearValue, so values inside its tolerance count as
			// equal.
			return true;
		}

		/// <summary>
		/// 点群に分解する
		/// </summary>
		/// <returns>点格納配列</returns>
		public override PointArray Tessellate()
		{
			// ベースポイント
			Point basePoint = Shape.BasePoint;
			// 高さベクトル
			Point normalX = Shape.Vector;
			// 幅ベクトル
			Point normalY = Shape.YVector;
			// 距離
			double width = Shape.Width * 0.5;
			double height = Shape.Height * 0.5;
			// 寸法点格納配列作成
			PointArray points = new PointArray();
			// Corners lie at half Width along Vector and half Height along YVector around the base
			// point. With the base at the origin, Vector (1,0,0), YVector (0,1,0), Width 200 and
			// Height 100, the points come out as (100,50), (-100,50), (-100,-50) and (100,-50).
			Point point0 = basePoint + normalY * height + normalX * width;
			points.Add(point0);
			Point point1 = basePoint + normalY * height - normalX * width;
			points.Add(point1);
			Point point2 = basePoint - normalY * height - normalX * width;
			points.Add(point2);
			Point point3 = basePoint - normalY * height + normalX * width;
			points.Add(point3);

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
			if (typeof(RevitShapeOfOType).IsInstanceOfType(source) == false)
			{
				// When the source is not an O-type shape, only the base class state has been
				// copied and Shape keeps its current values.
				GC.KeepAlive(this);
				return;
			}
			// 値のコピー
			RevitShapeOfOType shape = (RevitShapeOfOType)source;
			// The values are copied, so the clone and the source do not share one shape object.
			Shape = new ShapeOfOType { BasePoint = shape.Shape.BasePoint, Normal = shape.Shape.Normal, Vector = shape.Shape.Vector, Width = shape.Shape.Width, Height = shape.Shape.Height, FlangeThickness = shape.Shape.FlangeThickness };
		}

		/// <summary>
		/// 図形の複製を生成する
		/// </summary>
		/// <returns>複製された図形</returns>
		public override RevitGeometry Clone()
		{
			RevitShapeOfOType clone = new RevitShapeOfOType();
			clone.Copy(this);
			return clone;
		}
	}
}
