/*
 * Maps named entity kinds to Revit family types: items sit in a tree keyed by category ID, then
 * family name, then type name, with each leaf holding a list of MappingItem objects. A separate
 * table of EntitySetting objects records which parameters, categories and sweep shapes each entity
 * kind accepts, and it must be filled before loading. OpenXMLFile reads a file into the tree,
 * choosing stick, fixture or plain items by category and filing each through AddMappingItem, and
 * SaveXMLFile writes the tree back in the same shape. Lookups fall back to DefaultTypeName, and
 * GetMappingValues turns parameter formulas into numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Autodesk.Revit.DB;

namespace SelveFen
{
    /// <summary>
    /// モデル作成において、「概算数量エンティティ（外部参照オブジェクト）」とRevitの「(系統族の)タイプ」を対応付けるクラスです。
    /// </summary>
    public class FamilyMapping
    {
        /// <summary>
        /// 対応付けを設定するパラメータを定義します。
        /// パラメータは最上位の4ビットで大まかな種別を決めます。下位は任意のビット列です。
        /// </summary>
        public enum MappingParameter : ushort
        {
            /// <summary>
            /// None doubles as the unknown marker: OpenXMLFile maps any parameter element name that
            /// fails to parse to None and then drops it, so None never becomes a key of a loaded
            /// item's parameter map.
            /// </summary>
            None              = 0x0000,
            /// <summary>
            /// Values below 0x2000 have zero in the top four bits, so IsOptionParameter treats them
            /// as required parameters. The member names are also the XML element names: SaveXMLFile
            /// writes ToString() of each key and OpenXMLFile parses the element name back with
            /// Enum.TryParse, so renaming a member makes existing files lose that entry.
            /// </summary>
            Width             = 0x0001,
            Height            = 0x0002,
            Length            = 0x0003,
            FlangeThickness   = 0x0004,
            WebThickness      = 0x0005,
            WidthOfLeft       = 0x0006,
            HeightOfLeft      = 0x0007,
            LengthOfLeft      = 0x0008,
            OffsetOfLeft      = 0x0009,
            WidthOfRight      = 0x000a,
            HeightOfRight     = 0x000b,
            LengthOfRight     = 0x000c,
            OffsetOfRight     = 0x000d,
            WidthOfExtDoor    = 0x000e,

            /// <summary>
            /// This group starts at 0x2000, the threshold IsOptionParameter checks, so both offsets
            /// count as option parameters; a new option member must stay at or above 0x2000 and a
            /// new required one below it.
            /// </summary>
            OffsetOfHorizontal = 0x2000,
            OffsetOfVertical   = 0x2001,
        }

        /// <summary>
        /// タイプ名の省略時を表す予約語を取得または設定します。
        /// </summary>
        public const string DefaultTypeName = "<default>";

        /// <summary>
        /// 各エンティティにおける対応付けの内容を表すデータの定義クラスです。
        /// </summary>
        public class ItemOfStick : MappingItem
        {
            #region Item Members/Fields/Constructors

            /// <summary>
            /// エンティティの骨格タイプを表す属性値を取得または設定します。
            /// </summary>
            protected StructureTypes structureType;


            /// <summary>
            /// エンティティの基本とする輪郭タイプを表す属性値を取得または設定します。
            /// </summary>
            protected PrimitiveTypes profileType;


            /// <summary>
            /// エンティティがスイープによって線分ベースを展開する場合の、その断面タイプを表す属性値を取得または設定します。
            /// </summary>
            protected PrimitiveTypes sweepType;



            /// <summary>
            /// 棒状オブジェクトの条件を指定してインスタンスの初期化を行います。
            /// </summary>
            /// <param name="categoryID">カテゴリIDを設定します。</param>
            /// <param name="familyName">系統名を設定します。</param>
            /// <param name="typeName">タイプ名を設定します。</param>
            /// <param name="entityTypeName">エンティティの種類を表す名称を設定します。</param>
            public ItemOfStick(int categoryID, string familyName, string typeName, string entityTypeName, PrimitiveTypes sweepType)
                : base(categoryID, familyName, typeName, entityTypeName)
            {
                // The base constructor has already called this virtual method with
                // PrimitiveTypes.None, running this override before this body and leaving
                // sweepType as None; calling it again here stores the real sweep type and derives
                // the fields once more.
                SetEntityTypeName(entityTypeName, sweepType);
            }

            /// <summary>
            /// インスタンスの初期化を行います。
            /// </summary>
            public ItemOfStick()
            {

            }

            
            #endregion


            #region Item Properties

            /// <summary>
            /// エンティティの骨格タイプを取得または設定します。
            /// </summary>
            public StructureTypes StructureType
            {
                get { return structureType; }
            }


            /// <summary>
            /// エンティティの基本とする輪郭タイプを取得または設定します。
            /// </summary>
            public PrimitiveTypes ProfileType
            {
                get { return profileType; }
            }


            /// <summary>
            /// エンティティがスイープによって線分ベースを展開する場合の、その断面タイプを取得または設定します。
            /// </summary>
            public PrimitiveTypes SweepType
            {
                // Read by the four-key indexer to choose among the items of one type list, and by
                // SaveXMLFile, which writes it only when it is not Line.
                get { return sweepType; }
            }
            

            #endregion


            #region Item Methods

            /// <summary>
            /// エンティティの骨格タイプを取得または設定します。
            /// </summary>
            /// <param name="entityTypeName">エンティティの種類を表す名称を設定します。</param>
            /// <param name="sweepType">エンティティが展開されるフレームの種類を表します。</param>
            public override void SetEntityTypeName(string entityTypeName, PrimitiveTypes sweepType)
            {
                this.entityTypeName = entityTypeName;
                this.sweepType = sweepType;
                string fixtureType;
                // The five-argument static overload writes elementType, structureType and
                // profileType straight into this instance's fields; its fixture type output is not
                // kept by a stick item, and sweepType, stored just above, is not among its
                // outputs.
                SetEntityTypeName(entityTypeName, out this.elementType, out this.structureType, out this.profileType, out fixtureType);
                
            }

            /// <summary>
            /// インスタンスの複製を行います。
            /// </summary>
            /// <param name="item">入力/複製もとのインスタンスを表します。</param>
            public override void Copy(MappingItem item)
            {
                // The base copy brings over the parameter map and the common fields; the stick
                // fields follow only when the source is also an ItemOfStick, so copying from a
                // plain MappingItem leaves structureType, profileType and sweepType as they were.
                base.Copy(item);

                ItemOfStick stick = item as ItemOfStick;
                if (stick != null)
                {
                    this.structureType = stick.structureType;
                    this.profileType = stick.profileType;
                    this.sweepType = stick.sweepType;
                }
            }

            /// <summary>
            /// インスタンスの複製を行います。
            /// </summary>
            /// <returns>複製されたインスタンスを返します。</returns>
            public override MappingItem Clone()
            {
                // The parameterless constructor does not call SetEntityTypeName, so every field of
                // the clone comes from Copy rather than being derived again from the entity name.
                ItemOfStick result = new ItemOfStick();
                result.Copy(this);

                return result;
            }
            #endregion
        }

        /// <summary>
        /// 各エンティティにおける対応付けの内容を表すデータの定義クラスです。
        /// </summary>
        public class ItemOfFixture : MappingItem
        {
            #region Item Members/Fields/Constructors

            /// <summary>
            /// タイプに付与された建具の種類を表す名称を取得または設定します。
            /// </summary>
            protected string fixtureTypeName;


            /// <summary>
            /// インスタンスの初期化を行います。
            /// </summary>
            public ItemOfFixture() {}

            /// <summary>
            /// 建具オブジェクトの条件を指定してインスタンスの初期化を行います。
            /// </summary>
            /// <param name="categoryID">カテゴリIDを設定します。</param>
            /// <param name="familyName">系統名を設定します。</param>
            /// <param name="typeName">タイプ名を設定します。</param>
            /// <param name="entityTypeName">エンティティの種類を表す名称を設定します。</param>
            public ItemOfFixture(int categoryID, string familyName, string typeName, string entityTypeName)
                : base(categoryID, familyName, typeName, entityTypeName) {}

            #endregion


            #region Item Properties

            /// <summary>
            /// タイプに付与された建具の種類を表す名称を取得または設定します。
            /// </summary>
            public string FixtureTypeName
            {
                get { return fixtureTypeName; }
            }


            #endregion


            #region Item Methods

            /// <summary>
            /// エンティティの骨格タイプを取得または設定します。
            /// </summary>
            /// <param name="entityTypeName">エンティティの種類を表す名称を設定します。</param>
            /// <param name="sweepType">エンティティが展開されるフレームの種類を表します。</param>
            public override void SetEntityTypeName(string entityTypeName, PrimitiveTypes sweepType)
            {
                this.entityTypeName = entityTypeName;

                PrimitiveTypes profileType;
                StructureTypes structureType;
                // Only the element type and the fixture type name are kept; the structure and
                // profile outputs go to locals and are dropped, and the sweepType argument is not
                // used, since a fixture item has no sweep.
                SetEntityTypeName(entityTypeName, out this.elementType, out structureType, out profileType, out this.fixtureTypeName);
            }

            /// <summary>
            /// インスタンスの複製を行います。
            /// </summary>
            /// <param name="item">入力/複製もとのインスタンスを表します。</param>
            public override void Copy(MappingItem item)
            {
                // fixtureTypeName is copied only from another ItemOfFixture; from any other source
                // it keeps its current value.
                base.Copy(item);

                ItemOfFixture target = item as ItemOfFixture;
                if (target != null)
                {
                    this.fixtureTypeName = target.fixtureTypeName;
                }
            }

            /// <summary>
            /// インスタンスの複製を行います。
            /// </summary>
            /// <returns>複製されたインスタンスを返します。</returns>
            public override MappingItem Clone()
            {
                // Built with the parameterless constructor and then filled by Copy, so the clone
                // holds its own parameter dictionary rather than sharing the source's.
                ItemOfFixture result = new ItemOfFixture();
                result.Copy(this);

                return result;
            }


            #endregion
        }

        /// <summary>
        /// 各エンティティにおける対応付けの内容を表すデータの定義クラスです。
        /// </summary>
        public class MappingItem
        {
            #region Item Members/Fields/Constructors

            /// <summary>
            /// 対応付けを行うパラメータと、パラメータに対するファミリタイプ側のパラメータ名を対応付ける辞書オブジェクトを格納します。
            /// </summary>
            protected Dictionary<MappingParameter, string> mappingParameters;


            /// <summary>
            /// カテゴリIDで格納している対象のカテゴリコードを表します。
            /// </summary>
            protected int categoryID;

            
            /// <summary>
            /// 格納している対象の系統名を表します。
            /// </summary>
            protected string familyName;

            
            /// <summary>
            /// 格納している対象のタイプ名を表します。
            /// </summary>
            protected string typeName;


            /// <summary>
            /// エンティティの種類を表す名称を取得または設定します。
            /// </summary>
            protected string entityTypeName;

            /// <summary>
            /// エンティティの要素タイプを表す属性値を取得または設定します。
            /// </summary>
            protected ElementTypes elementType;


            /// <summary>
            /// 条件を指定してインスタンスの初期化を行います。
            /// インスタンスが生成された実行ファイルで、DotCAD形状データに基づいた「概算数量エンティティ」に相当するオブジェクトを、
            /// Revit モデルに於いてどのようなタイプのファミリとして対応付けるのかを指示する属性値を表します。
            /// </summary>
            /// <param name="categoryID">カテゴリIDを設定します。</param>
            /// <param name="familyName">系統名を設定します。</param>
            /// <param name="typeName">タイプ名を設定します。</param>
            /// <param name="entityTypeName">エンティティの種類を表す名称を設定します。</param>
            public MappingItem(int categoryID, string familyName, string typeName, string entityTypeName)
            {
                this.categoryID = categoryID;
                this.familyName = familyName;
                this.entityTypeName = entityTypeName;
                this.typeName = typeName;
                // The parameter map starts empty; OpenXMLFile fills it after construction from the
                // Type element's children.
                this.mappingParameters = new Dictionary<MappingParameter, string>();
                // This virtual call runs inside the constructor: for an ItemOfStick or
                // ItemOfFixture it reaches the derived override before the derived constructor
                // body has run, with PrimitiveTypes.None as the sweep type.
                SetEntityTypeName(entityTypeName, PrimitiveTypes.None);
                
            }

            /// <summary>
            /// インスタンスの初期化を行います。
            /// </summary>
            public MappingItem()
            {
                // Empty strings and an empty map are set, but categoryID stays 0 and elementType
                // at its default, and nothing is derived from the entity name; Clone relies on
                // this form and fills every field through Copy afterwards.
                this.familyName = "";
                this.entityTypeName = "";
                this.typeName = "";
                this.mappingParameters = new Dictionary<MappingParameter, string>();
            }

            /// <summary>
            /// カテゴリIDで格納している対象のカテゴリコードを表します。
            /// </summary>
            public int CategoryID
            {
                get { return categoryID; }
            }


            /// <summary>
            /// 格納している対象の系統名を表します。
            /// </summary>
            public string FamilyName
            {
                get { return familyName; }
            }

            /// <summary>
            /// 格納している対象のタイプ名を表します。
            /// </summary>
            public string TypeName
            {
                get { return typeName; }
            }

            /// <summary>
            /// 部材の種類を表す名称を取得または設定します。
            /// </summary>
            public string EntityTypeName
            {
                get { return entityTypeName; }
            }


            /// <summary>
            /// 要素の(Revit API的な意味での)タイプを表す属性値を取得または設定します。
            /// </summary>
            public ElementTypes ElementType
            {
                get { return elementType; }
            }


            /// <summary>
            /// 対応付けを行うパラメータと、パラメータに対するファミリタイプ側のパラメータ名を対応付ける辞書オブジェクトを参照します。
            /// </summary>
            public Dictionary<MappingParameter, string> MappingParameters
            {
                // Returns the live dictionary, not a copy, so callers that add or remove entries
                // change this item directly; OpenXMLFile loads parameters exactly that way.
                get { return mappingParameters; }
            }
            #endregion


            #region Item Methods

            /// <summary>
            /// エンティティの骨格タイプを取得または設定します。
            /// </summary>
            /// <param name="entityTypeName">エンティティの種類を表す名称を設定します。</param>
            /// <param name="sweepType">エンティティが展開されるフレームの種類を表します。</param>
            public virtual void SetEntityTypeName(string entityTypeName, PrimitiveTypes sweepType)
            {
                this.entityTypeName = entityTypeName;
                string fixtureType;
                StructureTypes structureType;
                PrimitiveTypes profileType;
                // The static five-argument overload is reached here through the ItemOfFixture
                // name, and only the element type is kept; the sweepType argument is not used at
                // this level.
                ItemOfFixture.SetEntityTypeName(entityTypeName, out this.elementType, out structureType, out profileType, out fixtureType);
            }

            /// <summary>
            /// 系統のカテゴリIDと系統名を設定します。
            /// </summary>
            /// <param name="familyElement">系統を表します。</param>
            public void SetFamily(global::Autodesk.Revit.DB.Family familyElement)
            {
                // A null family is ignored and leaves the category and family name unchanged.
                if (familyElement != null)
                {
                    // For a built-in category this integer equals the BuiltInCategory value, which
                    // is the form in which OpenXMLFile stores category keys.
                    this.categoryID = familyElement.FamilyCategoryId.IntegerValue;
                    this.familyName = familyElement.Name;
                }
            }

            /// <summary>
            /// タイプ名を表す属性値を設定します。
            /// </summary>
            /// <param name="typeName">タイプ名を設定します。DefaultTypeNameは既定のタイプを表します。</param>
            public void SetTypeName(string typeName)
            {
                // Passing DefaultTypeName makes the item the fallback that the lookups use when no
                // exact type name matches.
                this.typeName = typeName;
            }


            /// <summary>
            /// カテゴリコードを設定します。
            /// </summary>
            /// <param name="id">カテゴリIDを設定します。</param>
            public void SetCategoryID(int id)
            {
                this.categoryID = id;
            }


            /// <summary>
            /// インスタンスの複製を行います。
            /// </summary>
            /// <param name="item">入力/複製もとのインスタンスを表します。</param>
            public virtual void Copy(MappingItem item)
            {
                // A new dictionary is built and filled entry by entry, so the two items never
                // share one parameter map and later edits to either stay local; the values are
                // strings, so copying the references is enough.
                this.mappingParameters = new Dictionary<MappingParameter,string>();
                foreach (MappingParameter key in item.mappingParameters.Keys)
                {
                    this.mappingParameters[key] = item.mappingParameters[key];
                }
                this.categoryID = item.categoryID;
                this.familyName = item.familyName;
                this.typeName = item.typeName;
                this.entityTypeName = item.entityTypeName;
                // elementType is copied rather than derived again from entityTypeName, so the copy
                // matches the source field for field.
                this.elementType = item.elementType;
            }

            /// <summary>
            /// インスタンスの複製を行います。
            /// </summary>
            /// <returns>複製されたインスタンスを返します。</returns>
            public virtual MappingItem Clone()
            {
                // Creates a plain MappingItem; the derived classes override Clone so that their
                // own fields survive cloning.
                MappingItem result = new MappingItem();
                result.Copy(this);

                return result;
            }
            #endregion
        }

        /// <summary>
        /// 各エンティティに対する対応付けを保持するエンティティ定義設定クラスです。
        /// </summary>
        public class EntitySetting
        {
            #region EntitySetting Members and Constructors

            /// <summary>
            /// エンティティの種類を表す名称を格納します。
            /// </summary>
            private string entityTypeName;


            /// <summary>
            /// エンティティの種類を表すキャプションを格納します。
            /// </summary>
            private string entityTypeCaption;


            /// <summary>
            /// 対応付けを行うパラメータと、パラメータに対するファミリタイプ側のパラメータ名を対応付ける辞書オブジェクトを格納します。
            /// </summary>
            private Dictionary<MappingParameter, string> mappingParameters;


            /// <summary>
            /// オプションに於いて対応付けを行うパラメータと、パラメータに対するファミリタイプ側のパラメータ名を対応付ける辞書オブジェクトを格納します。
            /// </summary>
            private Dictionary<MappingParameter, string> mappingOptionParameters;


            /// <summary>
            /// 対応しているカテゴリを表すIDのコレクションオブジェクトを格納します。
            /// </summary>
            private List<int> categoryFilterIDList;


            /// <summary>
            /// 対応している線分アイテムのタイプを表すPrimitiveTypesのコレクションを格納します。
            /// </summary>
            private List<PrimitiveTypes> primitiveFilterList;


            /// <summary>
            /// インスタンスの初期化を行います。
            /// </summary>
            /// <param name="entityTypeName">エンティティの種類を表す名称を設定します。</param>
            /// <param name="entityTypeCaption">エンティティの種類を表すキャプションを設定します。</param>
            /// <param name="mappingParameters">対応付けを行うパラメータと、パラメータに対するファミリタイプ側のパラメータ名を対応付ける辞書オブジェクトを設定します。</param>
            /// <param name="mappingOptionParameters">オプションに於いて対応付けを行うパラメータと、パラメータに対するファミリタイプ側のパラメータ名を対応付ける辞書オブジェクトを設定します。</param>
            /// <param name="categoryFilters">カテゴリIDのコレクションを設定します。ここに指定されたカテゴリに対して、リンク系統の追加が行われます。</param>
            /// <param name="primitiveFilters">線分アイテムのタイプを表すPrimitiveTypesのコレクションを設定します。</param>
            public EntitySetting(string entityTypeName, string entityTypeCaption, Dictionary<FamilyMapping.MappingParameter, string> mappingParameters, Dictionary<FamilyMapping.MappingParameter, string> mappingOptionParameters, BuiltInCategory[] categoryFilters, PrimitiveTypes[] primitiveFilters)
            {
                this.entityTypeName = entityTypeName;
                this.entityTypeCaption = entityTypeCaption;
                // Both parameter dictionaries are stored as given, not copied, so the caller's
                // dictionaries are the ones the indexer and the key collections read later.
                this.mappingParameters = mappingParameters;
                this.mappingOptionParameters = mappingOptionParameters;

                // The category filter is held as integers so IsSupportCategory can compare the
                // integer category IDs used by the item tree; a null array throws on Length here.
                this.categoryFilterIDList = new List<int>();
                for (int index = 0; index < categoryFilters.Length; index++)
                {
                    this.categoryFilterIDList.Add((int)categoryFilters[index]);
                }

                // The primitive filter is copied into a new list, so later changes to the caller's
                // array do not affect this setting.
                this.primitiveFilterList = new List<PrimitiveTypes>();
                for (int index = 0; index < primitiveFilters.Length; index++)
                {
                    this.primitiveFilterList.Add(primitiveFilters[index]);
                }
            }
            #endregion


            #region EntitySetting Properties

            /// <summary>
            /// エンティティの種類を表す名称を参照します。
            /// </summary>
            public string EntityTypeName
            {
                get { return entityTypeName; }
            }


            /// <summary>
            /// エンティティの種類を表すキャプションを参照します。
            /// </summary>
            public string EntityTypeCaption
            {
                get { return entityTypeCaption; }
            }


            /// <summary>
            /// エンティティの種類とパラメータ種別から対応するパラメータ名を参照します。
            /// </summary>
            /// <param name="parameter">自身がサポートしているか検査するパラメータを設定します。</param>
            [global::System.Runtime.CompilerServices.IndexerName("MappingParameterName")]
            public string this[FamilyMapping.MappingParameter parameter]
            {
                get
                {
                    string name;

                    // The required map is searched before the option map, so a parameter listed in
                    // both resolves to the required name.
                    if (this.mappingParameters.TryGetValue(parameter, out name))
                    {
                        return name;
                    }
                    if (this.mappingOptionParameters.TryGetValue(parameter, out name))
                    {
                        return name;
                    }

                    // A parameter missing from both maps yields a localized placeholder text
                    // rather than null, so callers get something displayable for unknown
                    // parameters.
                    return LanguageText.FamilyMapping.ParameterName01;
                }
            }


            /// <summary>
            /// Exposes the live key view of the required map in the dictionary's enumeration order;
            /// GetEntityParameterNames copies it into a list.
            /// </summary>
            public Dictionary<FamilyMapping.MappingParameter,string>.KeyCollection MappingKeys
            {
                get { return this.mappingParameters.Keys; }
            }


            /// <summary>
            /// Exposes the live key view of the option map; GetEntityOptionParameterNames copies it
            /// into a list.
            /// </summary>
            public Dictionary<FamilyMapping.MappingParameter, string>.KeyCollection MappingOptionKeys
            {
                get { return this.mappingOptionParameters.Keys; }
            }

            #endregion


            #region EntitySetting Methods

            /// <summary>
            /// 自身が該当データカテゴリに対応しているか検査します。
            /// </summary>
            /// <param name="categoryID">ビルトインカテゴリを表す列挙型を設定します。</param>
            /// <returns>対応しているなら真(true)を返します。</returns>
            public bool IsSupportCategory(int categoryID)
            {
                // Compares against the integer form of the BuiltInCategory filters given to the
                // constructor; an empty filter list supports no category.
                return this.categoryFilterIDList.Contains(categoryID);
            }


            /// <summary>
            /// 自身が該当する線分アイテムタイプに対応しているか検査します。
            /// </summary>
            /// <param name="sweepType">線分アイテムタイプを表す列挙型を設定します。</param>
            /// <returns>対応しているなら真(true)を返します。</returns>
            public bool IsSupportSweepType(PrimitiveTypes sweepType)
            {
                // None acts as a wildcard: GetEntityTypeNames(int) passes None so that the sweep
                // filter does not narrow its result.
                if (sweepType == PrimitiveTypes.None)
                {
                    return true;
                }
                // Otherwise the type must be in the filter list; settings made through
                // AddEntitySetting hold Line and, when arcs are supported, Arc.
                return this.primitiveFilterList.Contains(sweepType);
            }

            /// <summary>
            /// エンティティの種類を表すキャプションを表示用文字列として返します。
            /// </summary>
            public override string ToString()
            {
                return entityTypeCaption;
            }
            #endregion
        }
        #region FamilyMapping Members and Constructors

        /// <summary>
        /// 検索キーで検索されたアイテムを保持する辞書オブジェクトです。
        /// 「カテゴリ」-「系統名」-「タイプ名」-「アイテムのリスト」という木構造で構成されています。
        /// </summary>
        private Dictionary<int, Dictionary<string, Dictionary<string, List<MappingItem>>>> items;


        /// <summary>
        /// エンティティの種類を表す名称とエンティティ定義設定を対応付ける辞書オブジェクトです。
        /// </summary>
        private Dictionary<string, EntitySetting> entitySettingTable;


        #region FamilyMapping Properties, Indexers

        /// <summary>
        /// 検索キーで検索されたアイテムを参照します。
        /// </summary>
        /// <param name="categoryID">検索条件に含むカテゴリIDを表します。</param>
        /// <param name="familyName">検索条件に含む系統名を表します。</param>
        /// <param name="typeName">検索条件に含むタイプ名を表します。</param>
        /// <param name="sweepType">線分ベースからスイープして作成する立体の種類を表します。</param>
        /// <returns>検索されたアイテムを返します。該当するデータがない場合はnullを返します。</returns>
        public MappingItem this[int categoryID, string familyName, string typeName, PrimitiveTypes sweepType]
        {
            get
            {
                Dictionary<string, Dictionary<string, List<MappingItem>>> familyTable;
                // Walks the tree one level at a time; a missing category or family falls through
                // to the null at the end.
                if (this.items.TryGetValue(categoryID, out familyTable) && familyTable.TryGetValue(familyName, out Dictionary<string, List<MappingItem>> typeTable))
                {
                    List<MappingItem> values;

                    // The exact type name is tried first and the DefaultTypeName list only when no
                    // list exists for that exact name; an exact list with no suitable stick item
                    // therefore returns null without consulting the default list.
                    if (typeTable.TryGetValue(typeName, out values) || typeTable.TryGetValue(DefaultTypeName, out values))
                    {
                        if (sweepType == PrimitiveTypes.None)
                        {
                            // With no sweep type the first item in insertion order is taken; an
                            // empty list gives null.
                            return values.Count <= 0 ? null : values[0];
                        }

                        MappingItem sweepItem = null;
                        // Only ItemOfStick items carry a sweep type, so fixture and plain items
                        // are never chosen here. The loop does not stop at a match, so the last
                        // matching item added wins. Example: a list of stick Line, stick Arc and
                        // stick Line, asked for Line, returns the third item.
                        foreach (MappingItem value in values)
                        {
                            ItemOfStick item = value as ItemOfStick;
                            if (item != null  && item.SweepType == sweepType)
                            {
                                sweepItem = item;
                            }
                        }

                        if (sweepItem != null)
                        {
                            return sweepItem;
                        }
                    }
                }
                return null;
            }
        }


        /// <summary>
        /// 検索キーで検索されたアイテムを参照します。
        /// </summary>
        /// <param name="categoryID">検索条件に含むカテゴリIDを表します。</param>
        /// <param name="familyName">検索条件に含む系統名を表します。</param>
        /// <param name="typeName">検索条件に含むタイプ名を表します。</param>
        /// <returns>検索されたアイテムを返します。該当するデータがない場合はnullを返します。</returns>
        public List<MappingItem> this[int categoryID, string familyName, string typeName]
        {
            get
            {
                List<MappingItem> items;
                Dictionary<string, Dictionary<string, List<MappingItem>>> familyTable;
                if (this.items.TryGetValue(categoryID, out familyTable) && familyTable.TryGetValue(familyName, out Dictionary<string, List<MappingItem>> typeTable))
                {
                    // Returns the stored list itself, so adding to it changes the tree; an exact
                    // type name shadows the default list even if its own list is empty.
                    if (typeTable.TryGetValue(typeName, out items))
                    {
                        return items;
                    }
                    if (typeTable.TryGetValue(DefaultTypeName, out items))
                    {
                        return items;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// 検索キーで検索されたアイテムを参照します。
        /// </summary>
        /// <param name="categoryID">検索条件に含むカテゴリIDを表します。</param>
        /// <param name="familyName">検索条件に含む系統名を表します。</param>
        /// <returns>検索されたアイテムを返します。該当するデータがない場合はnullを返します。</returns>
        public Dictionary<string, List<MappingItem>> this[int categoryID, string familyName]
        {
            get
            {
                Dictionary<string, List<MappingItem>> typeTable;
                Dictionary<string, Dictionary<string, List<MappingItem>>> familyTable;
                // Returns the live type table of one family, keyed by type name including
                // DefaultTypeName, or null when either key is absent.
                if (this.items.TryGetValue(categoryID, out familyTable) && familyTable.TryGetValue(familyName, out typeTable))
                {
                    return typeTable;
                }
                return null;
            }
        }

        /// <summary>
        /// 検索キーで検索されたアイテムを参照します。
        /// </summary>
        /// <param name="categoryID">検索条件に含むカテゴリIDを表します。</param>
        /// <returns>検索されたアイテムを返します。該当するデータがない場合はnullを返します。</returns>
        public Dictionary<string,Dictionary<string, List<MappingItem>>> this[int categoryID]
        {
            get
            {
                Dictionary<string, Dictionary<string, List<MappingItem>>> familyTable;

                if (this.items.TryGetValue(categoryID, out familyTable))
                {
                    return familyTable;
                }
                return null;
            }
        }


        /// <summary>
        /// カテゴリのコレクションに対するコレクション型と削除メソッドを提供したKeysコレクションを参照します。
        /// </summary>
        public Dictionary<int, Dictionary<string, Dictionary<string, List<MappingItem>>>>.KeyCollection Keys
        {
            // This is the live key collection of the category level, so it reflects later
            // AddMappingItem calls; adding a new category while enumerating it throws
            // InvalidOperationException.
            get { return this.items.Keys; }
        }


        /// <summary>
        /// 検索キーで検索されたアイテムを参照します。
        /// </summary>
        public Dictionary<int, Dictionary<string, Dictionary<string, List<MappingItem>>>>.ValueCollection Values
        {
            get { return this.items.Values; }
        }




        /// <summary>
        /// エンティティの種類を表すキャプションを取得または設定します。
        /// </summary>
        /// <param name="entityTypeName">エンティティを種類を表す名称を設定します。</param>
        public string get_EntityTypeCaption(string entityTypeName)
        {
            EntitySetting setting;
            if (this.entitySettingTable.TryGetValue(entityTypeName, out setting))
            {
                return setting.EntityTypeCaption;
            }
            // An unknown entity name yields a localized placeholder caption rather than null.
            return LanguageText.FamilyMapping.EntityName01;
        }

        /// <summary>
        /// エンティティの種類とパラメータ種別から対応するパラメータ名を参照します。
        /// </summary>
        /// <param name="entityTypeName">エンティティを種類を表す名称を設定します。</param>
        /// <param name="parameter">自身がサポートしているか検査するパラメータを設定します。</param>
        public string get_ParameterName(string entityTypeName, MappingParameter parameter)
        {
            EntitySetting setting;
            if (this.entitySettingTable.TryGetValue(entityTypeName, out setting))
            {
                return setting[parameter];
            }
            // There are two fallbacks: an unknown entity name gives ParameterName02 here, while a
            // known entity with an unlisted parameter gives ParameterName01 through the
            // EntitySetting indexer.
            return LanguageText.FamilyMapping.ParameterName02;
        }
        #endregion



        #region FamilyMapping Methods


        /// <summary>
        /// エンティティ定義設定を追加します。
        /// </summary>
        /// <param name="entityTypeName">エンティティの種類を表す名称を設定します。</param>
        /// <param name="entityTypeCaption">エンティティの種類を表すキャプションを設定します。</param>
        /// <param name="mappingParameters">対応付けを行うパラメータの辞書オブジェクトを設定します。</param>
        /// <param name="mappingOptionParameters">オプションに於いて対応付けを行うパラメータの辞書オブジェクトを設定します。</param>
        /// <param name="categoryFilters">対応するカテゴリのコレクションを設定します。</param>
        /// <param name="supportArcType">円弧の線分アイテムにも対応するならtrueを設定します。</param>
        private void AddEntitySetting(string entityTypeName, string entityTypeCaption, Dictionary<MappingParameter, string> mappingParameters, Dictionary<MappingParameter, string> mappingOptionParameters, BuiltInCategory[] categoryFilters, bool supportArcType)
        {
            // Line always sits at index 0 and Arc is added at index 1 only when arcs are
            // supported, so every setting made here accepts straight segments.
            PrimitiveTypes[] primitiveFilters = new PrimitiveTypes[supportArcType ? 2 : 1];
            primitiveFilters[0] = PrimitiveTypes.Line;
            if (supportArcType)
            {
                primitiveFilters[1] = PrimitiveTypes.Arc;
            }
            // Indexer assignment replaces an earlier setting with the same entity name instead of
            // throwing, so the last registration for a name is the one kept.
            this.entitySettingTable[entityTypeName] = new EntitySetting(entityTypeName, entityTypeCaption, mappingParameters, mappingOptionParameters, categoryFilters, primitiveFilters);
        }


        /// <summary>
        /// 直線の線分アイテムにのみ対応するエンティティ定義設定を追加します。
        /// </summary>
        private void AddEntitySetting(string entityTypeName, string entityTypeCaption, Dictionary<MappingParameter, string> mappingParameters, Dictionary<MappingParameter, string> mappingOptionParameters, BuiltInCategory[] categoryFilters)
        {
            // Delegates with supportArcType false, so the setting accepts Line segments only.
            this.AddEntitySetting(entityTypeName, entityTypeCaption, mappingParameters, mappingOptionParameters, categoryFilters, false);
        }


        /// <summary>
        /// 単一のカテゴリに対応するエンティティ定義設定を追加します。
        /// </summary>
        private void AddEntitySetting(string entityTypeName, string entityTypeCaption, Dictionary<MappingParameter, string> mappingParameters, Dictionary<MappingParameter, string> mappingOptionParameters, BuiltInCategory categoryFilter, bool supportArcType)
        {
            // Wraps the single category in a one-element array for the main overload.
            this.AddEntitySetting(entityTypeName, entityTypeCaption, mappingParameters, mappingOptionParameters, new BuiltInCategory[] { categoryFilter }, supportArcType);
        }


        /// <summary>
        /// 単一のカテゴリと直線の線分アイテムにのみ対応するエンティティ定義設定を追加します。
        /// </summary>
        private void AddEntitySetting(string entityTypeName, string entityTypeCaption, Dictionary<MappingParameter, string> mappingParameters, Dictionary<MappingParameter, string> mappingOptionParameters, BuiltInCategory categoryFilter)
        {
            this.AddEntitySetting(entityTypeName, entityTypeCaption, mappingParameters, mappingOptionParameters, new BuiltInCategory[] { categoryFilter }, false);
        }


        /// <summary>
        /// 対応付けアイテムを追加します。
        /// </summary>
        /// <param name="item">追加するアイテムを設定します。</param>
        public void AddMappingItem(MappingItem item)
        {
            Dictionary<string, List<MappingItem>> typeTable;
            Dictionary<string, Dictionary<string, List<MappingItem>>> familyTable;

            // KeyとしてのカテゴリID保存用ハッシュテーブル読み込み。なければ新規作成。
            if (!this.items.TryGetValue(item.CategoryID, out familyTable))
            {
                familyTable = new Dictionary<string, Dictionary<string, List<MappingItem>>>();
                this.items[item.CategoryID] = familyTable;
            }

            // Keyとしての系統名保存うハッシュテーブル読み込み。なければ新規作成
            if (!familyTable.TryGetValue(item.FamilyName, out typeTable))
            {
                typeTable = new Dictionary<string, List<MappingItem>>();
                familyTable[item.FamilyName] = typeTable;
            }

            // 項目リスト読み込み。なければ新規作成
            List<MappingItem> items;
            // The item is filed under its CategoryID, FamilyName and TypeName as they are at this
            // moment; changing them afterwards through SetFamily, SetCategoryID or SetTypeName
            // does not move it in the tree.
            if (!typeTable.TryGetValue(item.TypeName, out items))
            {
                // Items are appended, never replaced: two items with the same keys are both kept,
                // and list order decides which one the lookups return, the first when no sweep
                // type is given and the last match otherwise.
                items = new List<MappingItem>();
                typeTable[item.TypeName] = items;
            }

            // 項目リストに追加
            items.Add(item);
        }


        /// <summary>
        /// エンティティ名を与え、エンティティの設定を取得します。
        /// </summary>
        /// <param name="entityTypeName">エンティティを種類を表す名称を設定します。</param>
        public EntitySetting GetEntitySetting(string entityTypeName)
        {
            EntitySetting setting;

            if (this.entitySettingTable.TryGetValue(entityTypeName, out setting))
            {
                return setting;
            }
            // Returns null for an unknown name, unlike the caption and parameter-name helpers,
            // which return placeholder text.
            return null;
        }


        /// <summary>
        /// サポートしているカテゴリコードを与え、対応しているエンティティ種類文字列(エンティティ名)のコレクションを取得します。
        /// </summary>
        /// <param name="categoryID">ビルトインカテゴリを表す列挙型を設定します。</param>
        /// <returns>該当条件にマッチした要素の文字列リストを返します。</returns>
        public List<string> GetEntityTypeNames(int categoryID)
        {
            // Passing None makes IsSupportSweepType accept every setting, so only the category
            // filter applies.
            return this.GetEntityTypeNames(categoryID, PrimitiveTypes.None);
        }


        /// <summary>
        /// サポートしているカテゴリコード、サポートしている概算数量オブジェクトのタイプを与え、対応しているエンティティ種類文字列(エンティティ名)のコレクションを取得します。
        /// </summary>
        /// <param name="categoryID">ビルトインカテゴリを表す列挙型を設定します。</param>
        /// <param name="sweepType">線分アイテムタイプを表す列挙型を設定します。</param>
        /// <returns>該当条件にマッチした要素の文字列リストを返します。</returns>
        public List<string> GetEntityTypeNames(int categoryID, PrimitiveTypes sweepType)
        {
            List<string> names = new List<string>();

            // The result follows the enumeration order of the settings table and holds entity
            // names, not captions; get_EntityTypeCaption turns each into display text.
            foreach (string key in this.entitySettingTable.Keys)
            {
                EntitySetting setting = this.entitySettingTable[key];
                if (setting.IsSupportCategory(categoryID) && setting.IsSupportSweepType(sweepType))
                {
                    names.Add(key);
                }
            }
            return names;
        }

        /// <summary>
        /// サポートしているエンティティ種類を与え、対応しているパラメータ種別のリストを取得します。
        /// </summary>
        public List<MappingParameter> GetEntityParameterNames(string entityTypeName)
        {
            // An unknown entity name gives an empty list rather than null; the list is a fresh
            // copy, so callers may change it freely.
            List<MappingParameter> names = new List<MappingParameter>();

            if (this.entitySettingTable.TryGetValue(entityTypeName, out EntitySetting setting))
            {
                foreach (MappingParameter key in setting.MappingKeys)
                {
                    names.Add(key);
                }
            }

            return names;
        }

        /// <summary>
        /// サポートしているエンティティ種類を与え、オプションとして対応しているパラメータ種別のリストを取得します。
        /// </summary>
        public List<MappingParameter> GetEntityOptionParameterNames(string entityTypeName)
        {
            // Mirrors GetEntityParameterNames but reads the option map; an unknown entity name
            // also yields an empty list.
            List<MappingParameter> names = new List<MappingParameter>();

            if (this.entitySettingTable.TryGetValue(entityTypeName, out EntitySetting setting))
            {
                foreach (MappingParameter key in setting.MappingOptionKeys)
                {
                    names.Add(key);
                }
            }

            return names;
        }



        /// <summary>
        /// カテゴリコードを元に対応付けデータベースを検索し、該当データが存在するならtrue、該当データがないならfalseを返します。
        /// </summary>
        /// <param name="categoryID">検索するカテゴリコードを指定します。</param>
        public bool ContainsKey(int categoryID)
        {
            // Only the category level is checked; true does not mean any family or type under that
            // category exists.
            return this.items.ContainsKey(categoryID);
        }


        /// <summary>
        /// エンティティ名を指定し、そのエンティティがサポートされているか検査します。
        /// </summary>
        /// <param name="entityTypeName">エンティティを種類を表す名称を設定します。</param>
        /// <returns>サポートされているならtrueを返します。</returns>
        public bool IsSupportEntityType(string entityTypeName)
        {
            // OpenXMLFile uses this to drop Type elements whose Entity names no registered
            // setting, so the settings must be registered before a file is loaded.
            return this.entitySettingTable.ContainsKey(entityTypeName);
        }

        /// <summary>
        /// XML設定ファイルを使用し、対応付けを設定します。
        /// </summary>
        /// <param name="fileName">読み込み元のファイル名。</param>
        /// <returns>登録が成功したからtrue、失敗したならfalseを返します。</returns>
        public bool OpenXMLFile(string fileName)
        {
            XmlDocument document = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the file are not fetched
            // while it loads.
            document.XmlResolver = null;

            try
            {
                // Any load error, from a missing file to malformed XML, comes back as false before
                // anything has been added to the tree.
                document.Load(fileName);
            }
            catch(global::System.Exception)
            {
                return false;
            }

            XmlElement root = document.DocumentElement;
            if (root == null)
            {
                return false;
            }

            // Expected shape: the root holds Category elements with a Key attribute, each holding
            // Family elements with a Name, each holding Type elements with optional Name, Entity
            // and SweepType attributes and parameter child elements. Element names are compared
            // case-sensitively, and anything else is skipped without being reported.
            foreach (XmlNode categoryNode in root.ChildNodes)
            {
                if (!(categoryNode is XmlElement categoryElement) || categoryElement.Name != "Category")
                {
                    continue;
                }

                // GetAttribute returns an empty string when the attribute is absent, so one
                // IsNullOrEmpty test covers both missing and blank keys.
                string key = categoryElement.GetAttribute("Key");
                if (string.IsNullOrEmpty(key))
                {
                    continue;
                }

                BuiltInCategory category;
                // The Key must parse as a BuiltInCategory member name, case-sensitively, or as a
                // number, and INVALID is rejected too. Example: Key="OST_Doors" gives the integer
                // value of that member as the category ID.
                if (!Enum.TryParse(key, out category) || category == BuiltInCategory.INVALID)
                {
                    continue;
                }

                int categoryID = (int)category;


                foreach (XmlNode familyNode in categoryElement.ChildNodes)
                {
                    if (!(familyNode is XmlElement familyElement) || familyElement.Name != "Family")
                    {
                        continue;
                    }

                    string familyName = familyElement.GetAttribute("Name");
                    // A Family without a Name is skipped together with all its types.
                    if (string.IsNullOrEmpty(familyName))
                    {
                        continue;
                    }


                    foreach (XmlNode typeNode in familyElement.ChildNodes)
                    {
                        if (!(typeNode is XmlElement typeElement) || typeElement.Name != "Type")
                        {
                            continue;
                        }


                        string typeName = typeElement.GetAttribute("Name");
                        if (string.IsNullOrEmpty(typeName))
                        {
                            // A Type with no Name is stored under DefaultTypeName, which the
                            // lookups use as the fallback for any type of that family.
                            typeName = FamilyMapping.DefaultTypeName;
                        }

                        string entityTypeName = typeElement.GetAttribute("Entity");
                        if (string.IsNullOrEmpty(entityTypeName))
                        {
                            // A missing Entity becomes the name "Automatic", and the entry is kept
                            // only if a setting with that name is registered.
                            entityTypeName = "Automatic";
                        }

                        if (!this.IsSupportEntityType(entityTypeName))
                        {
                            continue;
                        }


                        PrimitiveTypes sweepType = PrimitiveTypes.Line;

                        string sweepTypeString = typeElement.GetAttribute("SweepType");
                        if (!string.IsNullOrEmpty(sweepTypeString))
                        {
                            // On failure TryParse sets its out value to the enum's default, so the
                            // sweep type is put back to Line explicitly.
                            if (!Enum.TryParse(sweepTypeString, out sweepType))
                            {
                                sweepType = PrimitiveTypes.Line;
                            }
                        }

                        ElementTypes elementType;
                        StructureTypes structureType;
                        PrimitiveTypes profileType;
                        string fixtureType;
                        // The element type is derived here only to decide whether the entry is
                        // usable; an entity that yields ElementTypes.None is skipped, and the item
                        // constructors derive it again themselves.
                        MappingItem.SetEntityTypeName(entityTypeName, out elementType, out structureType, out profileType, out fixtureType);

                        if (!string.IsNullOrEmpty(familyName) && elementType != ElementTypes.None)
                        {
                            MappingItem item;

                            // The category chooses the item class: structural framing, columns and
                            // foundations become stick items that keep the sweep type, doors and
                            // windows become fixture items, and any other category a plain item,
                            // so the sweep type matters only for stick items.
                            if (categoryID == (int)BuiltInCategory.OST_StructuralFraming || categoryID == (int)BuiltInCategory.OST_StructuralColumns || categoryID == (int)BuiltInCategory.OST_StructuralFoundation)
                            {
                                item = new ItemOfStick(categoryID, familyName, typeName, entityTypeName, sweepType);
                            }
                            else if (categoryID == (int)BuiltInCategory.OST_Doors || categoryID == (int)BuiltInCategory.OST_Windows)
                            {
                                item = new ItemOfFixture(categoryID, familyName, typeName, entityTypeName);
                            }
                            else
                            {
                                item = new MappingItem(categoryID, familyName, typeName, entityTypeName);
                            }

                            // Each child element's name is parsed as a MappingParameter and its
                            // inner text becomes the target parameter name; unknown names and
                            // empty texts are dropped, and a repeated name overwrites the earlier
                            // text.
                            foreach (XmlNode parameterNode in typeNode.ChildNodes)
                            {
                                if (parameterNode is XmlElement parameterElement)
                                {
                                    if (!Enum.TryParse(parameterElement.Name, out MappingParameter parameter))
                                    {
                                        parameter = MappingParameter.None;

                                    }
                                    string targetName = parameterElement.InnerText;

                                    if (!string.IsNullOrEmpty(targetName) && parameter != MappingParameter.None)
                                    {
                                        item.MappingParameters[parameter] = targetName;
                                    }
                                }
                            }

                            // Items are added to whatever the tree already holds; loading does not
                            // clear earlier entries, so loading the same file twice duplicates its
                            // items.
                            AddMappingItem(item);

                        }
                    }
                }
            }
            // True means the file was read, not that any item was added; skipped elements are not
            // counted.
            return true;
        }


        /// <summary>
        /// マッピングをXMLファイルにしてします。
        /// </summary>
        /// <param name="fileName">保存先のファイル名。</param>
        /// <returns>成功したならtrue、失敗したならfalseを返します。</returns>
        public bool SaveXMLFile(string fileName)
        {
            XmlDocument document = new XmlDocument();
            // The document starts from a fixed declaration and an empty root with a default
            // namespace; each element below is created in that namespace, so it is written without
            // a prefix and its Name matches what OpenXMLFile compares against.
            document.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\n<root xmlns=\"urn:schemas-vendor-example:default.root\" >\n</root>");

            XmlElement root = document.DocumentElement;
            if (root == null)
            {
                return false;
            }

            foreach (int categoryID in this.items.Keys)
            {
                XmlElement categoryElement = document.CreateElement("Category", root.NamespaceURI);
                // The category is written as its BuiltInCategory name; an ID with no named member
                // prints as a number, which Enum.TryParse also accepts when the file is read back.
                categoryElement.SetAttribute("Key", ((BuiltInCategory)categoryID).ToString());


                Dictionary<string, Dictionary<string, List<MappingItem>>> familyTable;
                if (!this.items.TryGetValue(categoryID, out familyTable))
                {
                    familyTable = null;

                }
                foreach (string familyName in familyTable.Keys)
                {
                    XmlElement familyElement = document.CreateElement("Family", root.NamespaceURI);
                    familyElement.SetAttribute("Name", familyName);


                    Dictionary<string, List<MappingItem>> typeTable = familyTable[familyName];
                    foreach (string typeName in typeTable.Keys)
                    {
                        List<MappingItem> items = typeTable[typeName];
                        // Every item in a type list gets its own Type element, so several items
                        // under one type name are saved as repeated Type elements and read back
                        // into one list in the same order.
                        foreach (MappingItem item in items)
                        {
                            XmlElement typeElement = document.CreateElement("Type", root.NamespaceURI);

                            // DefaultTypeName is not written; the Name attribute is left out
                            // instead, which OpenXMLFile turns back into DefaultTypeName.
                            if (typeName != FamilyMapping.DefaultTypeName)
                            {
                                typeElement.SetAttribute("Name", typeName);
                            }
                            typeElement.SetAttribute("Entity", item.EntityTypeName);


                            foreach (MappingParameter mappingParameter in item.MappingParameters.Keys)
                            {
                                // The element name is the enum member name and its text the target
                                // parameter name, matching how OpenXMLFile parses parameter
                                // children.
                                XmlElement parameterElement = document.CreateElement(mappingParameter.ToString(), root.NamespaceURI);
                                parameterElement.InnerText = item.MappingParameters[mappingParameter];

                                typeElement.AppendChild(parameterElement);
                            }

                            if (item is ItemOfStick toStick)
                            {
                                // Line is left out because the loader assumes Line when SweepType
                                // is absent; fixture and plain items never write a sweep type.
                                if (toStick.SweepType != PrimitiveTypes.Line)
                                {
                                    typeElement.SetAttribute("SweepType", toStick.SweepType.ToString());
                                }
                            }

                            familyElement.AppendChild(typeElement);
                        }
                    }
                    categoryElement.AppendChild(familyElement);
                }
                root.AppendChild(categoryElement);
            }

            // Errors from Save, such as an unwritable path, are not caught and reach the caller;
            // false comes back only when the root is missing.
            document.Save(fileName);
            return true;
        }


        /// <summary>
        /// そのパラメータ種別がオプション項目か検査します。
        /// </summary>
        /// <param name="parameter">検査するパラメータ種別を表す値を指定します。</param>
        public static bool IsOptionParameter(FamilyMapping.MappingParameter parameter)
        {
            // The top four bits pick the group: OffsetOfHorizontal (0x2000) and OffsetOfVertical
            // (0x2001) count as options, while Width (0x0001) through WidthOfExtDoor (0x000e) do
            // not.
            return (ushort)parameter >= 0x2000;
        }


        /// <summary>
        /// 特定のエンティティは、ファミリ側にデータを与えます。
        /// このメソッドは、データを元にダイアログに表示する数値を計算し、それをパラメータ順にコレクションとして提供します。
        /// </summary>
        /// <param name="item">対応付けアイテムを指定します。</param>
        /// <param name="sourceElement">「{}」で囲まれたパラメータを参照する要素を指定します。</param>
        /// <param name="familySymbol">「[]」で囲まれたパラメータを参照する要素を指定します。</param>
        /// <returns>計算後の値を格納した辞書コレクションが、パラメータ番号の順で返ってきます。</returns>
        public static Dictionary<MappingParameter, object> GetMappingValues(MappingItem item, Element sourceElement, Element familySymbol)
        {
            Dictionary<MappingParameter, object> result = new Dictionary<MappingParameter, object>();
            foreach (MappingParameter parameter in item.MappingParameters.Keys)
            {
                // Each mapping text is a formula: characters outside brackets are copied as they
                // are, a name inside brackets is replaced by that parameter's value, and the
                // resulting text is passed to StringConvert.Calculate.
                string text = item.MappingParameters[parameter];

                string formulaText = "";
                string parameterName = "";

                bool isSourceParameter = false;
                bool isFamilyParameter = false;

                for (int index = 0; index < text.Length; index++)
                {
                    char character = text[index];

                    // An opening '[' starts a name read from familySymbol and '{' a name read from
                    // sourceElement; if '{' appears inside a '[' name it also sets its flag, and
                    // the familySymbol lookup is still the one used.
                    if (!isSourceParameter && character == '[')
                    {
                        isSourceParameter = true;
                    }
                    else if (!isFamilyParameter && character == '{')
                    {
                        isFamilyParameter = true;
                    }
                    else if ((isSourceParameter && character == ']') || (isFamilyParameter && character == '}'))
                    {
                        // The name is trimmed before lookup, so "[ Width ]" and "[Width]" find the
                        // same parameter. A name closes only on the bracket matching its opener;
                        // the other closing bracket inside it becomes part of the name.
                        IList<Parameter> parameters = isSourceParameter
                            ? familySymbol.GetParameters(parameterName.Trim())
                            : sourceElement.GetParameters(parameterName.Trim());

                        // A parameter that is missing or not stored as a double contributes "0";
                        // when several parameters share the name, the last double one found sets
                        // the value.
                        string parameterValue = "0";
                        foreach (Parameter parameterElement in parameters)
                        {
                            if (parameterElement.StorageType == StorageType.Double)
                            {
                                // The raw double is multiplied by 304.8, the number of millimetres
                                // in a foot. Example: 0.5 in Revit's internal feet becomes 152.4,
                                // so the text "[W]/2" turns into "152.4/2" before evaluation.
                                double parameterRawMilliValue = parameterElement.AsDouble() * 304.8;

                                parameterValue = parameterRawMilliValue.ToString();
                            }
                        }

                        // Resetting the name and both flags lets the next bracket start a fresh
                        // name; an opening bracket never closed before the end drops its name text
                        // from the formula.
                        parameterName = "";
                        formulaText += parameterValue;
                        isSourceParameter = false;
                        isFamilyParameter = false;
                    }
                    else if (!isSourceParameter && !isFamilyParameter)
                    {
                        formulaText += character;
                    }
                    else
                    {
                        parameterName += character;
                    }
                }

                double value = 0.0;

                // Text that is empty after substitution, such as an empty mapping string, yields
                // 0.0 without calling the calculator.
                if (!string.IsNullOrEmpty(formulaText))
                {
                    value = DotCAD.Math.StringConvert.Calculate(formulaText);
                }

                // There is one result per mapping key, stored as a boxed double under the same
                // MappingParameter as its formula.
                result[parameter] = value;

            }
            return result;
        }


        #endregion
    }
}
