/*
 * Turns imported element records into Revit elements and supplies the per-part mapping settings
 * used when placing them. The abstract base holds one RevitElement, given through Set, and exposes
 * its ID, geometry, parameters and connectors; its static factory picks a concrete subclass by
 * reflection from the element's type, and subclasses override CreateRevitElement to build the
 * Revit element. Static helpers then work on live Revit elements: they collect solids and meshes,
 * find MEP connectors, and move, rotate, mirror or measure elements. The mapping classes hold a
 * target family, type, placement settings and extra parameters, and can be copied, cloned and
 * written to or read from XML.
 */
using System.Collections.Generic;

using DotCAD.Math;

using Autodesk.Revit.DB;
using DB = Autodesk.Revit.DB;

using SelveFen.Elements;
using SelveFen.Documents;
using SelveFen.Geometries;

namespace SelveFen.UI.Import
{
	/// <summary>Importで使用するエレメント情報の基本抽象クラス</summary>
	public abstract class ImportElement
	{
		/// <summary>取り込み時に生成されたレビットエレメントの情報</summary>
		protected RevitElement revitElement = null;

		/// <summary>コンストラクタ</summary>
		public ImportElement()
		{
		}

		/// <summary>エレメントID</summary>
		public int ID { get { return revitElement.ID; } set { revitElement.ID = value; } }

		/// <summary>ジオメトリ情報</summary>
		public RevitGeometries Geometries { get { return revitElement.Geometries; } }

		/// <summary>パラメタ情報</summary>
		public RevitParameters Parameters { get { return revitElement.Parameters; } }
		/// <summary>
		/// Like ID, Geometries and Parameters, this passes straight through to the element given to
		/// Set. All four dereference revitElement, so reading any of them before Set has been
		/// called throws NullReferenceException.
		/// </summary>
		public RevitConnectors Connectors { get { return revitElement.Connectors; } }

		/// <summary>エレメント情報を設定する</summary>
		/// <param name="element">エレメント情報</param>
		public void Set(RevitElement element)
		{
			// Stores the reference, not a copy, so later changes made through ID or the other
			// pass-through properties also change the caller's RevitElement.
			revitElement = element;
		}

		/// <summary>ImportElementで保持しているエレメント情報を取得する</summary>
		/// <returns>エレメント情報</returns>
		public RevitElement Get()
		{
			// Returns the same instance that was given to Set, or null if Set was never called.
			return revitElement;
		}

		/// <summary>Revitのエレメントを生成する</summary>
		/// <param name="contents">Import対象</param>
		/// <param name="document">ドキュメントと描画ビュー</param>
		/// <returns>エレメントを返す、失敗したらnullを返す</returns>
		public virtual DB.Element CreateRevitElement(ImportDocumentContents contents, DB.Document document)
		{
			// The base class builds nothing and returns null; concrete subclasses override this to
			// create and return the Revit element.
			return null;
		}
		
		/// <summary>RevitのエレメントからImportElementを生成する</summary>
		/// <param name="element">エレメント情報</param>
		/// <returns>ImportElementを返す、失敗したらnullを返す</returns>
		public static ImportElement CreateRevitElement(RevitElement element)
		{
			// General elements have no subclass and get no ImportElement; null is returned before
			// any assembly loading.
			if(element.ElementType == ElementTypes.General) return null;

			string classNameSpace = "SelveFen.UI.Import";
			// The class name is the namespace, then "ImportElement", then the enum member's name.
			// For example, a member named Foo would look up SelveFen.UI.Import.ImportElementFoo,
			// so each subclass must follow this naming and live in that namespace.
			string fullClassName = classNameSpace + "." + "ImportElement" + element.ElementType.ToString();

			ImportElement revitElement = null;
			if(element.ElementType.ToString() == "General") return revitElement;
			try
			{
				// The assembly is loaded by path from Application.AssemblyDirectory on every call,
				// and the file name is built from the namespace string.
				string path = Application.AssemblyDirectory + "/" + classNameSpace + ".dll";
				var assembly = System.Runtime.Loader.AssemblyLoadContext.Default.LoadFromAssemblyPath(path);
				// GetType returns null when no class has that name. CreateInstance(null) then
				// throws ArgumentNullException, which the catch turns into a null result.
				var type = assembly.GetType(fullClassName);
				// Activator.CreateInstance needs a public parameterless constructor; a subclass
				// without one throws here and also ends up as null.
				var instance = System.Activator.CreateInstance(type);
				// The as cast yields null if the found type does not derive from ImportElement, so
				// such a type is skipped without an exception.
				revitElement = instance as ImportElement;
			}
			catch(System.Exception e)
			{
				// Any failure in loading, lookup or construction is only logged, and the method
				// reports it by returning null.
				Debug2.WriteLine(e.Message);
				revitElement = null;
			}
			if(revitElement != null)
			{
				// The new instance is bound to the source element before it is returned, so its
				// pass-through properties work at once.
				revitElement.Set(element);
			}
			return revitElement;
		}

		/// <summary>ジオメトリ要素から座標情報を割り出すためにIGeometryObjectを分解する</summary>
		/// <param name="sourceElement">Revitのヴァーチャルなエレメント情報</param>
		/// <param name="geometryElement">Revit上の生のジオメトリ情報</param>
		/// <param name="solidList">抽出したSolidのリスト</param>
		/// <param name="meshList">抽出したMeshのリスト</param>
		public static void GetSolidAndMeshList(DB.Element sourceElement, DB.GeometryElement geometryElement, List<Solid> solidList, List<Autodesk.Revit.DB.Mesh> meshList)
		{
			// A null geometry element is treated as empty and adds nothing to either list.
			if(geometryElement == null) return;

			var geometryEnum = geometryElement.GetEnumerator();
			while(geometryEnum.MoveNext())
			{
				var geometry = geometryEnum.Current;
				var graphicsStyle = sourceElement.Document.GetElement(geometry.GraphicsStyleId) as GraphicsStyle;

				// A family instance's geometry is nested inside a GeometryInstance.
				// GetInstanceGeometry returns it already transformed into model coordinates, and
				// the recursion flattens any depth of nesting into the same two lists.
				if(geometry is GeometryInstance)
				{
					var geometryInstance = geometry as GeometryInstance;
					var instanceGeom = geometryInstance.GetInstanceGeometry();
					if(instanceGeom != null)
					{
						GetSolidAndMeshList(sourceElement, instanceGeom, solidList, meshList);
					}
				}
				else if(geometry is Solid)
				{
					// A null solidList means solids are not wanted, so they are skipped rather
					// than collected.
					if(solidList != null)
					{
						var solid = geometry as Solid;
						// Only solids that pass GeometryUtils.IsEnabledSolid are kept; the rest
						// are dropped silently.
						if(GeometryUtils.IsEnabledSolid(solid))
						{
							solidList.Add(solid);
						}
					}
				}
				else if(geometry is Autodesk.Revit.DB.Mesh)
				{
					// As with solids, a null meshList turns off mesh collection, and
					// GeometryUtils.IsEnabledMesh filters what is kept. Any other geometry kind,
					// such as curves, is ignored.
					if(meshList != null)
					{
						var mesh = geometry as Autodesk.Revit.DB.Mesh;
						if(GeometryUtils.IsEnabledMesh(mesh))
						{
							meshList.Add(mesh);
						}
					}
				}
			}
		}
		/// <summary>Revitの各種コネクタを取得する</summary>
		/// <param name="sourceElement">Revitのヴァーチャルなエレメント情報</param>
		/// <returns></returns>
		public static ConnectorManager GetConnectorManager(DB.Element sourceElement)
		{
			// The FamilyInstance check comes first and its else branch holds the other cases. A
			// family instance with no MEPModel therefore returns null at once, without trying the
			// curve-element casts.
			var familyInstance = sourceElement as FamilyInstance;
			if(familyInstance != null)
			{
				if(familyInstance.MEPModel != null)
				{
					return familyInstance.MEPModel.ConnectorManager;
				}
			}
			else
			{
				// Ducts, pipes, flex ducts, flex pipes, wires and cable tray or conduit elements
				// each expose their own ConnectorManager, so each type is tried in turn.
				var duct = sourceElement as Autodesk.Revit.DB.Mechanical.Duct;
				if(duct != null)
				{
					return duct.ConnectorManager;
				}
				var pipe = sourceElement as Autodesk.Revit.DB.Plumbing.Pipe;
				if(pipe != null)
				{
					return pipe.ConnectorManager;
				}
				var flexDuct = sourceElement as Autodesk.Revit.DB.Mechanical.FlexDuct;
				if(flexDuct != null)
				{
					return flexDuct.ConnectorManager;
				}
				var flexPipe = sourceElement as Autodesk.Revit.DB.Plumbing.FlexPipe;
				if(flexPipe != null)
				{
					return flexPipe.ConnectorManager;
				}
				var wire =sourceElement as Autodesk.Revit.DB.Electrical.Wire;
				if(wire != null)
				{
					return wire.ConnectorManager;
				}
				var ctc = sourceElement as Autodesk.Revit.DB.Electrical.CableTrayConduitBase;
				if(ctc != null)
				{
					return ctc.ConnectorManager;
				}
			}
			// Any element that is not one of the handled types has no connector manager here, and
			// null is returned.
			return null;
		}

		/// <summary>Revitの各種コネクタを取得する</summary>
		/// <param name="sourceElement">Revitのヴァーチャルなエレメント情報</param>
		/// <returns></returns>
		public static List<Connector> GetConnectors(DB.Element sourceElement)
		{
			var connectorManager = GetConnectorManager(sourceElement);
			var connectors = new List<Connector>();
			// When no manager exists the result is an empty list, never null, so callers can loop
			// over it without checking.
			if(connectorManager == null) return connectors;
			foreach(Connector connector in connectorManager.Connectors)
			{
				// Only End, Curve and Aux connectors are kept; connectors of any other
				// ConnectorType are left out.
				if(connector.ConnectorType == ConnectorType.End ||
				   connector.ConnectorType == ConnectorType.Curve ||
				   connector.ConnectorType == ConnectorType.Aux)
				{
					connectors.Add(connector);
				}
			}
			return connectors;
		}

		/// <summary>エレメントを移動する</summary>
		/// <param name="element">Revitのエレメント</param>
		/// <param name="vector">移動量</param>
		public static void MoveElement(DB.Element element, DotCAD.Math.Point vector)
		{
			// The offset is scaled by Constants.MmToFeet before it is turned into an XYZ. For
			// example, a vector of (1000, 0, 0) is multiplied by that factor in each component,
			// and ElementTransformUtils moves the element by that translation rather than to that
			// point.
			var point = vector * Constants.MmToFeet;
			var xyz = GeometryUtils.CreateXYZ(point);
			Autodesk.Revit.DB.ElementTransformUtils.MoveElement(element.Document, element.Id, xyz);
		}
		
		/// <summary>エレメントを回転させる</summary>
		/// <param name="element">Revitのエレメント</param>
		/// <param name="point">回転の中心位置</param>
		/// <param name="matrix">回転角度</param>
		public static void RotateElement(DB.Element element, DotCAD.Math.Point point, Matrix matrix)
		{
			double rotateZ = 0.0;
			double rotateX = 0.0;
			double rotateY = 0.0;
			DotCAD.Math.Point vectorZ = new DotCAD.Math.Point();
			DotCAD.Math.Point vectorX = new DotCAD.Math.Point();
			DotCAD.Math.Point vectorY = new DotCAD.Math.Point();
			// The matrix is split into up to three axis and angle pairs in Z, X, Y order. The
			// rotations below are applied in that same order, because 3D rotations do not commute
			// and another order would give a different final pose.
			matrix.AnalyzeRotationZXY(ref vectorZ, ref rotateZ, ref vectorX, ref rotateX, ref vectorY, ref rotateY);
			
			// The pivot is scaled by the same MmToFeet factor as MoveElement uses, so both take
			// their inputs in the same units.
			var p = point * Constants.MmToFeet;
			var pos = GeometryUtils.CreateXYZ(p);
			// Angles within 0.1 of zero are treated as no rotation and skipped. This also avoids
			// building an axis from a vector that may be degenerate when there is no rotation
			// about it. A matrix that only turns 90 about Z therefore makes a single RotateElement
			// call.
			bool isEnabledZ = Calc.IsNearZero(rotateZ, 0.1) == false;
			bool isEnabledX = Calc.IsNearZero(rotateX, 0.1) == false;
			bool isEnabledY = Calc.IsNearZero(rotateY, 0.1) == false;
			if(isEnabledZ)
			{
				// The axis runs from the pivot along the analysed direction. Line.CreateBound
				// needs two distinct points, so the direction vector must not be zero. Angles are
				// converted with Angle.ToRadian before they are passed to Revit.
				var axis = DB.Line.CreateBound(pos, pos + GeometryUtils.CreateXYZ(vectorZ));
				Autodesk.Revit.DB.ElementTransformUtils.RotateElement(element.Document, element.Id, axis, Angle.ToRadian(rotateZ));
			}
			if(isEnabledX)
			{
				var axis = DB.Line.CreateBound(pos, pos + GeometryUtils.CreateXYZ(vectorX));
				Autodesk.Revit.DB.ElementTransformUtils.RotateElement(element.Document, element.Id, axis, Angle.ToRadian(rotateX));
			}
			if(isEnabledY)
			{
				var axis = DB.Line.CreateBound(pos, pos + GeometryUtils.CreateXYZ(vectorY));
				Autodesk.Revit.DB.ElementTransformUtils.RotateElement(element.Document, element.Id, axis, Angle.ToRadian(rotateY));
			}
		}

		
		/// <summary>エレメントをミラーする</summary>
		/// <param name="element">Revitのエレメント</param>
		public static void MirrorElement(DB.Element element)
		{
			// Only family instances can be mirrored here; any other element returns without a
			// change.
			if(element as FamilyInstance == null) return;
			var familyInstance = element as FamilyInstance;

			DotCAD.Math.Plane plane;
			
			// The mirror plane's normal is the instance's transformed X axis, so the element is
			// reflected across its own local YZ plane, which passes through its origin.
			Transform transform = familyInstance.GetTotalTransform();
			// Without a total transform no plane can be built, and the method returns without
			// mirroring.
			if(transform != null)
			{
				var origin = transform.OfPoint(XYZ.Zero);
				var deltaX = transform.OfVector(XYZ.BasisX);
				
				// The transform origin, scaled by DesignContents.UnitInMillimeter, is the fallback
				// plane point when the instance has no LocationPoint.
				plane.Point = GeometryUtils.CreatePoint(origin) * DesignContents.UnitInMillimeter;
				plane.Normal = GeometryUtils.CreatePoint(deltaX);
			}
			else
			{
				return;
			}

			var location = familyInstance.Location as LocationPoint;
			if(location != null)
			{
				// A point-based instance uses its location point as the plane point instead, with
				// the same scaling.
				plane.Point = GeometryUtils.CreatePoint(location.Point) * DesignContents.UnitInMillimeter;
			}

			DB.Plane originPlane = GeometryUtils.CreatePlane(plane.Normal, plane.Point, true);
			var ids = new List<DB.ElementId>();
			ids.Add(element.Id);
			// Passing false for mirrorCopies reflects the element itself instead of creating a
			// mirrored copy.
			Autodesk.Revit.DB.ElementTransformUtils.MirrorElements(element.Document, ids, originPlane, false);
		}

		/// <summary>エレメントの外接Boxを取得する</summary>
		/// <param name="element">Revitのエレメント</param>
		/// <param name="view">ビュー</param>
		/// <returns>外接Boxを返す</returns>
		public static Box GetBoundingBox(DB.Element element, DB.View view)
		{
			var box = element.get_BoundingBox(view);
			// When Revit has no bounding box for the element in that view, a default Box is
			// returned instead of null, so callers cannot tell it apart from a real box with
			// default values.
			if(box == null) return new Box();
			
			var min = GeometryUtils.CreatePoint(box.Min, true);
			var max = GeometryUtils.CreatePoint(box.Max, true);
			
			var upVector = GeometryUtils.CreatePoint(box.Transform.OfVector(XYZ.BasisZ));
			var rightVector = GeometryUtils.CreatePoint(box.Transform.OfVector(XYZ.BasisX));
			var forwardVector = GeometryUtils.CreatePoint(box.Transform.OfVector(XYZ.BasisY));
			
			// Width, height and depth are taken along the box's local X, Y and Z; min and max are
			// in the box's own coordinates, not in model space.
			var width = max.X - min.X;
			var height = max.Y - min.Y;
			var depth = max.Z - min.Z;
			
			// The centre lies in the middle of the box in X and Y but on its lowest face in Z. For
			// example, with an identity transform, min (0,0,0) and max (100,40,20) give width 100,
			// height 40, depth 20 and a Center of (50,20,0).
			var origin =
				GeometryUtils.CreatePoint(box.Transform.Origin, true) +
					rightVector * (min.X + width * 0.5) + 
					forwardVector * (min.Y + height * 0.5) + 
					upVector * min.Z;
			
			Box value;
			value.Center = origin;
			// Normal is the box's up direction and Vector its right direction; together with the
			// sizes they fix the box's orientation.
			value.Normal = upVector;
			value.Vector = rightVector;
			value.Width = width;
			value.Height = height;
			value.Depth = depth;
			return value;
		}
	}

	/// <summary>パーツの取り込みの際に追加するパラメータ</summary>
	public class ImportMappingPartsItemParameter
	{
		/// <summary>パラメータ名</summary>
		public string Name;
		
		/// <summary>パラメータ文字列</summary>
		public string Value;

		/// <summary>ファイルに保存するための情報を設定する</summary>
		/// <param name="xmlElement">保存先</param>
		public void SetAttributeToXmlElement(System.Xml.XmlElement xmlElement)
		{
			// Name goes into an attribute and Value into the element's text, which is the layout
			// ReadXML expects for TypeParameter and InstanceParameter elements.
			xmlElement.SetAttribute("Name", Name);
			xmlElement.InnerText = Value;
		}

		/// <summary>コピー</summary>
		/// <param name="source">貰うやつ</param>
		public void Copy(ImportMappingPartsItemParameter source)
		{
			// Both fields are strings, so this copy fully separates the two objects.
			Name = source.Name;
			Value = source.Value;
		}

		/// <summary>クローン</summary>
		/// <returns>クローンを返す</returns>
		public ImportMappingPartsItemParameter Clone()
		{
			ImportMappingPartsItemParameter param = new ImportMappingPartsItemParameter();
			// The clone shares no state with this object, because Copy only assigns the two string
			// fields.
			param.Copy(this);
			return param;
		}
	}

	/// <summary>パーツの取り込みの際に追加するパラメータ群</summary>
	public class ImportMappingPartsItemParameters : System.Collections.IEnumerable
	{
		/// <summary>パラメータ辞書</summary>
		private Dictionary<string, ImportMappingPartsItemParameter> dictionary = null;
		
		/// <summary>コンストラクタ</summary>
		public ImportMappingPartsItemParameters()
		{
			// Parameters are keyed by their Name, so the collection holds at most one parameter
			// per name.
			dictionary = new Dictionary<string, ImportMappingPartsItemParameter>();
		}

		/// <summary>
		/// Enumeration yields the parameter objects, not key and value pairs, which is why callers
		/// can foreach over it with ImportMappingPartsItemParameter as the item type.
		/// </summary>
		public virtual System.Collections.IEnumerator GetEnumerator()
		{
			return dictionary.Values.GetEnumerator();
		}

		/// <summary>パラメータを追加</summary>
		/// <param name="parameter">パラメータ情報</param>
		public void Add(ImportMappingPartsItemParameter parameter)
		{
			// A parameter whose name is already present replaces the earlier one, so the last one
			// added wins. A null Name makes the Dictionary indexer throw ArgumentNullException.
			dictionary[parameter.Name] = parameter;
		}

		/// <summary>コピー</summary>
		/// <param name="source">貰うやつ</param>
		public void Copy(ImportMappingPartsItemParameters source)
		{
			// Existing entries are removed first, so after the call the contents match the source
			// rather than being merged with it.
			dictionary.Clear();
			foreach(ImportMappingPartsItemParameter value in source)
			{
				// Each parameter is cloned, so later edits to the source's parameters do not reach
				// this collection.
				Add(value.Clone());
			}
		}
		
		/// <summary>クローン</summary>
		/// <returns>クローンを返す</returns>
		public ImportMappingPartsItemParameters Clone()
		{
			ImportMappingPartsItemParameters value = new ImportMappingPartsItemParameters();
			// Copy clones each parameter, so the new collection is a deep copy.
			value.Copy(this);
			return value;
		}	
	}

	/// <summary>パーツの取り込みの際のマッピング情報</summary>
	public class ImportMappingPartsItem
	{
		/// <summary>検索時にプロパティをピックアップする情報</summary>
		private Dictionary<string, string> propertyKeys;
		
		/// <summary>タイプに追加するパラメータ</summary>
		private ImportMappingPartsItemParameters typeParameters = null;
		
		/// <summary>インスタンスに追加するパラメータ</summary>
		private ImportMappingPartsItemParameters instanceParameters = null;

		/// <summary>取り込み先の削除ファミリーカテゴリ</summary>
		public Autodesk.Revit.DB.BuiltInCategory FamilyCategory;
		
		/// <summary>取り込み先の削除ファミリー名</summary>
		public string FamilyName;
		
		/// <summary>取り込み先の削除ファミリータイプ名</summary>
		public string TypeName;

		/// <summary>ミラーするか</summary>
		public bool Mirrored;

		/// <summary>配置のアライメントZ</summary>
		public AlignmentZ AlignZ;
		
		/// <summary>配置のアライメントX</summary>
		public AlignmentX AlignX;
		
		/// <summary>配置のアライメントY</summary>
		public AlignmentY AlignY;
		
		/// <summary>配置のアングルZ</summary>
		public double AngleZ;
		
		/// <summary>配置のアングルX</summary>
		public double AngleX;
		
		/// <summary>配置のアングルY</summary>
		public double AngleY;
		
		/// <summary>配置のオフセットZ</summary>
		public double OffsetZ;
		
		/// <summary>配置のオフセットX</summary>
		public double OffsetX;
		
		/// <summary>配置のオフセットY</summary>
		public double OffsetY;
		
		/// <summary>配置のリバース</summary>
		public bool Reverse;

		/// <summary>配置のアライメントZ</summary>
		public enum AlignmentZ
		{
			/// <summary>なし</summary>
			None,
			/// <summary>最下部</summary>
			Lower,
			/// <summary>最下部+10%</summary>
			Lower10,
			/// <summary>最下部+20%</summary>
			Lower20,
			/// <summary>最下部+30%</summary>
			Lower30,
			/// <summary>最下部+40%</summary>
			Lower40,
			/// <summary>中央</summary>
			Center,
			/// <summary>最上部-40%</summary>
			Upper40,
			/// <summary>最上部-30%</summary>
			Upper30,
			/// <summary>最上部-20%</summary>
			Upper20,
			/// <summary>最上部-10%</summary>
			Upper10,
			/// <summary>最上部</summary>
			Upper,
		};

		/// <summary>配置のアライメントX</summary>
		public enum AlignmentX
		{
			/// <summary>なし</summary>
			None,
			/// <summary>最左</summary>
			Left,
			/// <summary>最左+10%</summary>
			Left10,
			/// <summary>最左+20%</summary>
			Left20,
			/// <summary>最左+30%</summary>
			Left30,
			/// <summary>最左+40%</summary>
			Left40,
			/// <summary>中央</summary>
			Center,
			/// <summary>最右-40%</summary>
			Right40,
			/// <summary>最右-30%</summary>
			Right30,
			/// <summary>最右-20%</summary>
			Right20,
			/// <summary>最右-10%</summary>
			Right10,
			/// <summary>最右</summary>
			Right,
		};

		/// <summary>配置のアライメントY</summary>
		public enum AlignmentY
		{
			/// <summary>なし</summary>
			None,
			/// <summary>最奥</summary>
			Bottom,
			/// <summary>最奥+10%</summary>
			Bottom10,
			/// <summary>最奥+20%</summary>
			Bottom20,
			/// <summary>最奥+30%</summary>
			Bottom30,
			/// <summary>最奥+40%</summary>
			Bottom40,
			/// <summary>中央</summary>
			Center,
			/// <summary>最手前-40%</summary>
			Top40,
			/// <summary>最手前-30%</summary>
			Top30,
			/// <summary>最手前-20%</summary>
			Top20,
			/// <summary>最手前-10%</summary>
			Top10,
			/// <summary>最手前</summary>
			Top,
		};

		/// <summary>コンストラクタ</summary>
		public ImportMappingPartsItem()
		{
			// The property-key dictionary and both parameter sets are created here and never
			// replaced, so the TypeParameters, InstanceParameters and PropertyKeys getters never
			// return null.
			propertyKeys = new Dictionary<string, string>();
			typeParameters = new ImportMappingPartsItemParameters();
			instanceParameters = new ImportMappingPartsItemParameters();
		}
		
		/// <summary>コンストラクタ</summary>
		/// <param name="familyCategory">取り込み先の削除ファミリーカテゴリ</param>
		/// <param name="familyName">取り込み先の削除ファミリー名</param>
		/// <param name="typeName">取り込み先の削除ファミリータイプ名</param>
		/// <param name="propertyKeys">検索時にプロパティをピックアップする情報</param>
		public ImportMappingPartsItem(Autodesk.Revit.DB.BuiltInCategory familyCategory, string familyName, string typeName, Dictionary<string, string> propertyKeys)
		{
			FamilyCategory = familyCategory;
			FamilyName = familyName;
			TypeName = typeName;
			// The caller's property keys are copied into a new dictionary, so later changes to the
			// caller's dictionary do not affect this item. A null argument leaves the dictionary
			// empty.
			this.propertyKeys = new Dictionary<string, string>();
			typeParameters = new ImportMappingPartsItemParameters();
			instanceParameters = new ImportMappingPartsItemParameters();
			if(propertyKeys != null)
			{
				foreach(var key in propertyKeys.Keys)
				{
					this.propertyKeys[key] = propertyKeys[key];
				}
			}
		}
		
		/// <summary>タイプに追加するパラメータ</summary>
		public ImportMappingPartsItemParameters TypeParameters { get { return typeParameters; } }
		
		/// <summary>インスタンスに追加するパラメータ</summary>
		public ImportMappingPartsItemParameters InstanceParameters { get { return instanceParameters; } }

		/// <summary>検索時にプロパティをピックアップするキー群</summary>
		public Dictionary<string, string> PropertyKeys { get { return propertyKeys; } }

		/// <summary>コピー</summary>
		/// <param name="source">貰うやつ</param>
		public void Copy(ImportMappingPartsItem source)
		{
			// Every public field is copied from source, including the placement settings, before
			// the collections are handled.
			FamilyCategory = source.FamilyCategory;
			FamilyName = source.FamilyName;
			TypeName = source.TypeName;
			Mirrored = source.Mirrored;

			AlignZ = source.AlignZ;
			AlignX = source.AlignX;
			AlignY = source.AlignY;
			AngleZ = source.AngleZ;
			AngleX = source.AngleX;
			AngleY = source.AngleY;
			OffsetZ = source.OffsetZ;
			OffsetX = source.OffsetX;
			OffsetY = source.OffsetY;
			Reverse = source.Reverse;
			
			// The key map is cleared and refilled, and both parameter sets are deep copied, so the
			// two items share no mutable state afterwards.
			propertyKeys.Clear();
			foreach(var key in source.propertyKeys.Keys)
			{
				propertyKeys[key] = source.propertyKeys[key];
			}

			TypeParameters.Copy(source.TypeParameters);
			InstanceParameters.Copy(source.InstanceParameters);
		}
		
		/// <summary>クローン</summary>
		/// <returns>クローンを返す</returns>
		public ImportMappingPartsItem Clone()
		{
			ImportMappingPartsItem mapping = new ImportMappingPartsItem();
			// A fresh item receives everything through Copy, so the clone is independent of this
			// one.
			mapping.Copy(this);
			return mapping;
		}
		
		/// <summary>XmlNodeから構築する</summary>
		/// <param name="xmlNode">作るやつのデータ</param>
		/// <returns>成功したらtrue</returns>
		public virtual bool ReadXML(System.Xml.XmlNode xmlNode)
		{
			var xmlElement = xmlNode as System.Xml.XmlElement;
			// Anything that is not an element is rejected before any field is changed.
			if(xmlElement == null) return false;

			FamilyName = xmlElement.GetAttribute("FamilyName");
			// A missing or empty FamilyName or TypeName makes the read fail with false. FamilyName
			// may already have been set when TypeName is the one missing.
			if(string.IsNullOrEmpty(FamilyName)) return false;

			TypeName = xmlElement.GetAttribute("TypeName");
			if(string.IsNullOrEmpty(TypeName)) return false;

			var keys = xmlElement.GetAttribute("PropertyKeys");
			if(string.IsNullOrEmpty(keys) == false)
			{
				// Entries are separated by '|', and each is split at its first ':'. For example,
				// "Size:100|Kind:A:B" gives Size mapped to 100 and Kind mapped to A:B. Entries
				// without a colon are skipped, and keys are added to any already present without
				// clearing them.
				var collection = keys.Split('|');
				foreach(var value in collection)
				{
					int index = value.IndexOf(':');
					if(index < 0) continue;
					PropertyKeys[value.Substring(0, index)] = value.Substring(index + 1);
				}
			}

			foreach(System.Xml.XmlNode childNode in xmlElement.ChildNodes)
			{
				var childElement = childNode as System.Xml.XmlElement;
				if(childElement == null) continue;

				// The PlacementSetting child holds one element per placement field. Names that are
				// not recognised are ignored, and fields with no element keep their current
				// values.
				if(childElement.Name == "PlacementSetting")
				{
					foreach(System.Xml.XmlNode placementSettingNode in childElement.ChildNodes)
					{
						var placementSettingElement = placementSettingNode as System.Xml.XmlElement;
						if(placementSettingElement == null) continue;
						
						if(placementSettingElement.Name == "AlignmentZ")
						{
							AlignZ = StringConvert.ToEnum<AlignmentZ>(placementSettingElement.InnerText);
						}
						else if(placementSettingElement.Name == "AlignmentX")
						{
							AlignX = StringConvert.ToEnum<AlignmentX>(placementSettingElement.InnerText);
						}
						else if(placementSettingElement.Name == "AlignmentY")
						{
							AlignY = StringConvert.ToEnum<AlignmentY>(placementSettingElement.InnerText);
						}
						else if(placementSettingElement.Name == "AngleZ")
						{
							AngleZ = StringConvert.ToDouble(placementSettingElement.InnerText);
						}
						else if(placementSettingElement.Name == "AngleX")
						{
							AngleX = StringConvert.ToDouble(placementSettingElement.InnerText);
						}
						else if(placementSettingElement.Name == "AngleY")
						{
							AngleY = StringConvert.ToDouble(placementSettingElement.InnerText);
						}
						else if(placementSettingElement.Name == "OffsetZ")
						{
							OffsetZ = StringConvert.ToDouble(placementSettingElement.InnerText);
						}
						else if(placementSettingElement.Name == "OffsetX")
						{
							OffsetX = StringConvert.ToDouble(placementSettingElement.InnerText);
						}
						else if(placementSettingElement.Name == "OffsetY")
						{
							OffsetY = StringConvert.ToDouble(placementSettingElement.InnerText);
						}
						else if(placementSettingElement.Name == "Reverse")
						{
							Reverse = StringConvert.ToBoolean(placementSettingElement.InnerText);
						}
					}
				}
				else
				{
					// Every child other than PlacementSetting must have a non-empty Name attribute
					// and non-empty text. Otherwise it is skipped, so a parameter written with an
					// empty value is not read back.
					var name = childElement.GetAttribute("Name");
					if(string.IsNullOrEmpty(name))
					{
						continue;
					}

					var value = childElement.InnerText;
					if(string.IsNullOrEmpty(value))
					{
						continue;
					}
					
					ImportMappingPartsItemParameter param = new ImportMappingPartsItemParameter();
					param.Name = name;
					param.Value = value;
					// Only InstanceParameter and TypeParameter elements are kept; any other
					// element name is dropped after the parameter has been built.
					if(childElement.Name == "InstanceParameter")
					{
						InstanceParameters.Add(param);
					}
					else if(childElement.Name == "TypeParameter")
					{
						TypeParameters.Add(param);
					}
				}
			}
			// True is returned even when no child elements were found.
			return true;
		}
		
		/// <summary>xmlNodeの下に自分を吐き出す</summary>
		/// <param name="doc">ドキュメント</param>
		/// <param name="xmlNode">出力先</param>
		public virtual void WriteXML(System.Xml.XmlDocument doc, System.Xml.XmlNode xmlNode)
		{
			var xmlElement = xmlNode as System.Xml.XmlElement;
			// A node that is not an element leaves the XML unchanged.
			if(xmlElement == null) return;

			xmlElement.SetAttribute("FamilyCategory", FamilyCategory.ToString());
			xmlElement.SetAttribute("FamilyName", FamilyName);
			xmlElement.SetAttribute("TypeName", TypeName);
			// Keys are joined as key:value pairs separated by '|'. For ReadXML to split them back
			// the same way, no key may contain ':' and neither keys nor values may contain '|'.
			// The attribute is left out when there are no keys.
			if(PropertyKeys.Count > 0)
			{
				string keys = "";
				foreach(var key in PropertyKeys.Keys)
				{
					if(string.IsNullOrEmpty(keys) == false) keys += "|";
					keys += key + ":" + PropertyKeys[key];
				}
				xmlElement.SetAttribute("PropertyKeys", keys);
			}
			
			// Child elements are created in the parent's namespace so they stay in the same
			// namespace as the item element.
			var placementSettingElement = doc.CreateElement("PlacementSetting", xmlElement.NamespaceURI);
			if(placementSettingElement != null)
			{
				var alignZElement = doc.CreateElement("AlignmentZ", placementSettingElement.NamespaceURI);
				if(alignZElement != null)
				{
					// Enum values are written by member name, which is the text
					// StringConvert.ToEnum receives when the setting is read back.
					alignZElement.InnerText = AlignZ.ToString();
					placementSettingElement.AppendChild(alignZElement);
				}
				var alignXElement = doc.CreateElement("AlignmentX", placementSettingElement.NamespaceURI);
				if(alignXElement != null)
				{
					alignXElement.InnerText = AlignX.ToString();
					placementSettingElement.AppendChild(alignXElement);
				}
				var alignYElement = doc.CreateElement("AlignmentY", placementSettingElement.NamespaceURI);
				if(alignYElement != null)
				{
					alignYElement.InnerText = AlignY.ToString();
					placementSettingElement.AppendChild(alignYElement);
				}
				var angleZElement = doc.CreateElement("AngleZ", placementSettingElement.NamespaceURI);
				if(angleZElement != null)
				{
					angleZElement.InnerText = AngleZ.ToString();
					placementSettingElement.AppendChild(angleZElement);
				}
				var angleXElement = doc.CreateElement("AngleX", placementSettingElement.NamespaceURI);
				if(angleXElement != null)
				{
					angleXElement.InnerText = AngleX.ToString();
					placementSettingElement.AppendChild(angleXElement);
				}
				var angleYElement = doc.CreateElement("AngleY", placementSettingElement.NamespaceURI);
				if(angleYElement != null)
				{
					angleYElement.InnerText = AngleY.ToString();
					placementSettingElement.AppendChild(angleYElement);
				}
				var offsetZElement = doc.CreateElement("OffsetZ", placementSettingElement.NamespaceURI);
				if(offsetZElement != null)
				{
					offsetZElement.InnerText = OffsetZ.ToString();
					placementSettingElement.AppendChild(offsetZElement);
				}
				var offsetXElement = doc.CreateElement("OffsetX", placementSettingElement.NamespaceURI);
				if(offsetXElement != null)
				{
					offsetXElement.InnerText = OffsetX.ToString();
					placementSettingElement.AppendChild(offsetXElement);
				}
				var offsetYElement = doc.CreateElement("OffsetY", placementSettingElement.NamespaceURI);
				if(offsetYElement != null)
				{
					offsetYElement.InnerText = OffsetY.ToString();
					placementSettingElement.AppendChild(offsetYElement);
				}
				var reverseElement = doc.CreateElement("Reverse", placementSettingElement.NamespaceURI);
				if(reverseElement != null)
				{
					reverseElement.InnerText = Reverse.ToString();
					placementSettingElement.AppendChild(reverseElement);
				}
			}
			// The PlacementSetting element is appended before the parameters, but ReadXML tells
			// the children apart by name, so it does not depend on this order.
			xmlElement.AppendChild(placementSettingElement);
			
			foreach(ImportMappingPartsItemParameter param in TypeParameters)
			{
				// Type parameters are written first, then instance parameters, each as an element
				// whose name tells ReadXML which set it belongs to.
				var paramElement = doc.CreateElement("TypeParameter", xmlElement.NamespaceURI);
				if(paramElement == null) continue;
				param.SetAttributeToXmlElement(paramElement);
				xmlElement.AppendChild(paramElement);
			}
			foreach(ImportMappingPartsItemParameter param in InstanceParameters)
			{
				var paramElement = doc.CreateElement("InstanceParameter", xmlElement.NamespaceURI);
				if(paramElement == null) continue;
				param.SetAttributeToXmlElement(paramElement);
				xmlElement.AppendChild(paramElement);
			}
		}
		
		/// <summary>カテゴリを指定してマッピングを構築する</summary>
		/// <param name="category">カテゴリ</param>
		/// <returns>Itemを返す</returns>
		public static ImportMappingPartsItem Create(Autodesk.Revit.DB.BuiltInCategory category)
		{
			// Only the category is set. Because None is the first member of each alignment enum,
			// the default alignments are None, and the angles and offsets are zero.
			ImportMappingPartsItem item = new ImportMappingPartsItem();
			item.FamilyCategory = category;
			return item;
		}
	}
}
