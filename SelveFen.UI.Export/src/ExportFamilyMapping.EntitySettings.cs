/*
 * Defines the fixed catalogue of entity kinds that can be mapped to Revit family types, and how an
 * entity name is split into its classification. SetEntityTypeName reads prefix and suffix tests on
 * a name to produce an element type, a structure type, a profile type and, for doors and windows,
 * a fixture type string. The constructor registers every known entity name through
 * AddEntitySetting into entitySettingTable. Each registration takes a localized display name, a
 * map from MappingParameter keys to family parameter names, an option map and one or more built-in
 * categories. It then creates the empty items tree. Many registrations share the same dictionary
 * instances, so changing one shared map later changes it for every entity that received it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Autodesk.Revit.DB;
using SelveFen.Documents;
using SelveFen.Geometries;

namespace SelveFen.UI.Export
{
    /// <summary>
    /// モデル作成において、「概算数量エンティティ（外部参照オブジェクト）」とRevitの「(系統族の)タイプ」を対応付けるクラスです。
    /// </summary>
    public partial class ExportFamilyMapping
    {
        /// <summary>
        /// 各エンティティにおける対応付けの内容を表すデータの定義クラスです。
        /// </summary>
        public partial class Item
        {
            /// <summary>
            /// エンティティ名から各種設定項目を取得します。
            /// </summary>
            /// <param name="entityTypeName">エンティティの種類を表す名称を設定します。</param>
            /// <param name="elementType">エンティティが対象にできるRevit.ElementTypeを返します。</param>
            /// <param name="structureType">エンティティが対象にできる骨格タイプを返します。</param>
            /// <param name="profileType">エンティティが対象にできる輪郭タイプを返します。</param>
            /// <param name="fixtureType">エンティティが対象にできる建具タイプを返します。</param>
            public static void SetEntityTypeName(string entityTypeName, out ElementTypes elementType, out StructureTypes structureType, out GeometryTypes profileType, out string fixtureType)
            {
                // All four outputs are reset before any test, so every path returns defined
                // values, and branches that do not touch an output leave it at None or empty. The
                // prefix, suffix and substring tests are case-sensitive, so "beamOfCube" matches
                // nothing and ends as None. A null name throws on the first StartsWith call.
                elementType = ElementTypes.None;
                structureType = StructureTypes.None;
                profileType = GeometryTypes.None;
                fixtureType = "";
                // Classification goes by prefix in this order, so the first matching prefix
                // decides the element type. Names that match no prefix and are not "General" or
                // "PartsInstance" get ElementTypes.None. The loader skips such entries.
                if (entityTypeName.StartsWith("Column"))
                {
                    // Every column is Swept whatever its suffix. A column name ending in none of
                    // the four tested suffixes keeps profile None, so "ColumnOfCube" gives Column,
                    // Swept, Rectangle while a name like "ColumnOfBox" gives Column, Swept, None.
                    elementType = ElementTypes.Column;
                    structureType = StructureTypes.Swept;
                    if (entityTypeName.EndsWith("Cube"))
                    {
                        // The four suffixes cannot overlap at the end of one name, so at most one
                        // of these branches runs and their order does not change the result.
                        profileType = GeometryTypes.Rectangle;
                    }
                    else if (entityTypeName.EndsWith("Cylinder"))
                    {
                        // Only the column branch maps "Cylinder" to Circle. A beam or footing name
                        // ending in "Cylinder" keeps profile None because those branches have no
                        // such test.
                        profileType = GeometryTypes.Circle;
                    }
                    else if (entityTypeName.EndsWith("HType"))
                    {
                        profileType = GeometryTypes.ShapeOfHType;
                    }
                    else if (entityTypeName.EndsWith("OType"))
                    {
                        // Only columns test for "OType". "ColumnOfOType" gives ShapeOfOType, and
                        // the constructor registers it with a WebThickness key but no
                        // FlangeThickness key.
                        profileType = GeometryTypes.ShapeOfOType;
                    }
                }
                else if (entityTypeName.StartsWith("Beam"))
                {
                    // Beams start as Swept and are switched to Haunch by the "With" test below.
                    // The profile comes only from the suffix, so the end-condition words in the
                    // middle of the name never affect it.
                    elementType = ElementTypes.Beam;
                    structureType = StructureTypes.Swept;
                    if (entityTypeName.EndsWith("Cube"))
                    {
                        // Every haunched and dropped beam name registered below ends with
                        // "OfCube". "BeamWithHaunchAndDropOfCube" therefore gets Rectangle here
                        // and then Haunch from the "With" test, and "BeamOfCube" stays Rectangle
                        // and Swept.
                        profileType = GeometryTypes.Rectangle;
                    }
                    else if (entityTypeName.EndsWith("HType"))
                    {
                        // "BeamOfHType" gives ShapeOfHType and, having no "With", keeps the Swept
                        // structure type.
                        profileType = GeometryTypes.ShapeOfHType;
                    }
                    // Any beam name containing "With" becomes Haunch, whether its ends are
                    // haunches or drops. "BeamOfCube" and "BeamOfHType" stay Swept.
                    if (entityTypeName.IndexOf("With") != -1)
                    {
                        structureType = StructureTypes.Haunch;
                    }
                }
                else if (entityTypeName.StartsWith("Footing"))
                {
                    // Footings follow the same shape as beams: Swept by default, a profile chosen
                    // from the suffix, and a later substring test that can change the structure
                    // type.
                    elementType = ElementTypes.Footing;
                    structureType = StructureTypes.Swept;
                    // "FootingOfCubeLean" does not end with "Cube", so it needs its own test to
                    // get a Rectangle profile. The "Lean" test below then turns its structure type
                    // into Haunch.
                    if (entityTypeName.EndsWith("Cube") || entityTypeName.EndsWith("CubeLean"))
                    {
                        profileType = GeometryTypes.Rectangle;
                    }
                    else if (entityTypeName.EndsWith("HType"))
                    {
                        // "FootingOfHType" gives ShapeOfHType and stays Swept, since it does not
                        // contain "Lean".
                        profileType = GeometryTypes.ShapeOfHType;
                    }
                    // IndexOf matches "Lean" anywhere in the name, not only at the end. Any
                    // footing name containing it becomes Haunch even when its suffix set no
                    // profile.
                    if (entityTypeName.IndexOf("Lean") != -1)
                    {
                        structureType = StructureTypes.Haunch;
                    }
                }
                else if (entityTypeName.StartsWith("Door"))
                {
                    // A door gets neither a structure type nor a profile type. Only the fixture
                    // type changes, and structure and profile stay None from the reset at the
                    // start.
                    elementType = ElementTypes.Door;
                    // This strips the six characters of "DoorOf", so "DoorOfSwingBoth" gives
                    // "SwingBoth". A name that starts with "Door" but is shorter than six
                    // characters throws ArgumentOutOfRangeException.
                    fixtureType = entityTypeName.Substring(6);
                }
                else if (entityTypeName.StartsWith("Window"))
                {
                    // Every window name registered by the constructor starts with "WindowOf".
                    // "WindowOfOverlapThree" therefore gives fixture type "OverlapThree", with
                    // structure and profile left at None.
                    elementType = ElementTypes.Window;
                    // This strips the eight characters of "WindowOf", so "WindowOfFix" gives
                    // "Fix". A name shorter than eight characters throws.
                    fixtureType = entityTypeName.Substring(8);
                }
                else if (entityTypeName == "General" || entityTypeName == "PartsInstance")
                {
                    // Both names must match exactly, so "GeneralBeam" or "PartsInstance2" fall
                    // through to None. Both special names share one element type, so callers
                    // cannot tell them apart from the outputs of this method alone.
                    elementType = ElementTypes.General;
                }
                else
                {
                    // This assignment repeats the reset value. Every name the constructor
                    // registers reaches one of the branches above, so only names from elsewhere
                    // end here.
                    elementType = ElementTypes.None;
                }
            }
        }

        #region FamilyMapping Members and Constructors

        /// <summary>
        /// インスタンスの初期化を行います。
        /// </summary>
        public ExportFamilyMapping()
        {
            // The table must exist before the AddEntitySetting calls below write into it.
            this.entitySettingTable = new Dictionary<string, EntitySetting>();

            // This empty option set is shared by "General" and "PartsInstance", so neither offers
            // option parameters.
            Dictionary<MappingParameter, string> mappingOptionParameters = new Dictionary<MappingParameter, string>();

            /////////////////////////////////////////////////////////////////
            /////////////////////////////////////////////////////////////////
            // 梁（キューブ）
            /////////////////////////////////////////////////////////////////
            Dictionary<MappingParameter, string> mappingBeamParameters = new Dictionary<MappingParameter, string>() {
                { MappingParameter.Width,           LanguageText.ExportFamilyMapping.ParameterNameOfBeam01 },
                { MappingParameter.Height,          LanguageText.ExportFamilyMapping.ParameterNameOfBeam02 },
            };

            // All beam entities share this option dictionary instance.
            Dictionary<MappingParameter, string> mappingBeamOptionParameters = new Dictionary<MappingParameter, string>() {
                { MappingParameter.OffsetOfHorizontal,    LanguageText.ExportFamilyMapping.ParameterNameOfBeamOption01 },
                { MappingParameter.OffsetOfVertical,      LanguageText.ExportFamilyMapping.ParameterNameOfBeamOption02 }
            };

            // "BeamOfCube" passes true as an extra last argument; among the settings here, only it
            // and "General" do. The beam maps Width and Height to Beam01 and Beam02, and every
            // beam setting below reuses those two names.
            this.AddEntitySetting("BeamOfCube", LanguageText.ExportFamilyMapping.EntityNameOfBeam01, mappingBeamParameters, mappingBeamOptionParameters, BuiltInCategory.OST_StructuralFraming, true);


            /////////////////////////////////////////////////////////////////
            // 梁（キューブ・端部ハンチ）
            /////////////////////////////////////////////////////////////////
            Dictionary<MappingParameter, string> mappingBeamHaunchEndParameters = new Dictionary<MappingParameter, string>() {
                { MappingParameter.Width,           LanguageText.ExportFamilyMapping.ParameterNameOfBeam01 },
                { MappingParameter.Height,          LanguageText.ExportFamilyMapping.ParameterNameOfBeam02 },
                { MappingParameter.WidthOfLeft,     LanguageText.ExportFamilyMapping.ParameterNameOfBeam03 },
                { MappingParameter.HeightOfLeft,    LanguageText.ExportFamilyMapping.ParameterNameOfBeam04 },
                { MappingParameter.LengthOfLeft,    LanguageText.ExportFamilyMapping.ParameterNameOfBeam05 },
            };

            // The left-end haunch adds the three Left keys. Its width and height names match the
            // left-end drop below, and only LengthOfLeft differs: Beam05 here, Beam06 for the
            // drop.
            this.AddEntitySetting("BeamWithHaunchAndNoneOfCube", LanguageText.ExportFamilyMapping.EntityNameOfBeam02, mappingBeamHaunchEndParameters, mappingBeamOptionParameters, BuiltInCategory.OST_StructuralFraming);


            /////////////////////////////////////////////////////////////////
            // 梁（キューブ・端部ドロップ）
            /////////////////////////////////////////////////////////////////
            Dictionary<MappingParameter, string> mappingBeamDropEndParameters = new Dictionary<MappingParameter, string>() {
                { MappingParameter.Width,           LanguageText.ExportFamilyMapping.ParameterNameOfBeam01 },
                { MappingParameter.Height,          LanguageText.ExportFamilyMapping.ParameterNameOfBeam02 },
                { MappingParameter.WidthOfLeft,     LanguageText.ExportFamilyMapping.ParameterNameOfBeam03 },
                { MappingParameter.HeightOfLeft,    LanguageText.ExportFamilyMapping.ParameterNameOfBeam04 },
                { MappingParameter.LengthOfLeft,    LanguageText.ExportFamilyMapping.ParameterNameOfBeam06 },
            };

            // The left-end drop differs from the left-end haunch only in LengthOfLeft, which maps
            // to Beam06 instead of Beam05.
            this.AddEntitySetting("BeamWithDropAndNoneOfCube", LanguageText.ExportFamilyMapping.EntityNameOfBeam03, mappingBeamDropEndParameters, mappingBeamOptionParameters, BuiltInCategory.OST_StructuralFraming);


            /////////////////////////////////////////////////////////////////
            // 梁（キューブ・基点ハンチ）
            /////////////////////////////////////////////////////////////////
            Dictionary<MappingParameter, string> mappingBeamHaunchRootParameters = new Dictionary<MappingParameter, string>() {
                { MappingParameter.Width,           LanguageText.ExportFamilyMapping.ParameterNameOfBeam01 },
                { MappingParameter.Height,          LanguageText.ExportFamilyMapping.ParameterNameOfBeam02 },
                { MappingParameter.WidthOfRight,    LanguageText.ExportFamilyMapping.ParameterNameOfBeam03 },
                { MappingParameter.HeightOfRight,   LanguageText.ExportFamilyMapping.ParameterNameOfBeam04 },
                { MappingParameter.LengthOfRight,   LanguageText.ExportFamilyMapping.ParameterNameOfBeam05 },
            };

            // The root variants mirror the end variants onto the Right keys while reusing the same
            // family parameter names, Beam03 to Beam05. The family parameter each name reaches
            // therefore depends on which entity is chosen, not on the name alone.
            this.AddEntitySetting("BeamWithNoneAndHaunchOfCube", LanguageText.ExportFamilyMapping.EntityNameOfBeam04, mappingBeamHaunchRootParameters, mappingBeamOptionParameters, BuiltInCategory.OST_StructuralFraming);



            /////////////////////////////////////////////////////////////////
            // 梁（キューブ・基点ドロップ）
            /////////////////////////////////////////////////////////////////
            Dictionary<MappingParameter, string> mappingBeamDropRootParameters = new Dictionary<MappingParameter, string>() {
                { MappingParameter.Width,           LanguageText.ExportFamilyMapping.ParameterNameOfBeam01 },
                { MappingParameter.Height,          LanguageText.ExportFamilyMapping.ParameterNameOfBeam02 },
                { MappingParameter.WidthOfRight,    LanguageText.ExportFamilyMapping.ParameterNameOfBeam03 },
                { MappingParameter.HeightOfRight,   LanguageText.ExportFamilyMapping.ParameterNameOfBeam04 },
                { MappingParameter.LengthOfRight,   LanguageText.ExportFamilyMapping.ParameterNameOfBeam06 },
            };

            // The root drop pairs LengthOfRight with Beam06, just as the end drop pairs
            // LengthOfLeft with Beam06.
            this.AddEntitySetting("BeamWithNoneAndDropOfCube", LanguageText.ExportFamilyMapping.EntityNameOfBeam05, mappingBeamDropRootParameters, mappingBeamOptionParameters, BuiltInCategory.OST_StructuralFraming);


            /////////////////////////////////////////////////////////////////
            // 梁（キューブ・両側ハンチ）
            /////////////////////////////////////////////////////////////////
            Dictionary<MappingParameter, string> mappingBeamHaunchBothParameters = new Dictionary<MappingParameter, string>() {
                { MappingParameter.Width,           LanguageText.ExportFamilyMapping.ParameterNameOfBeam01 },
                { MappingParameter.Height,          LanguageText.ExportFamilyMapping.ParameterNameOfBeam02 },
                { MappingParameter.WidthOfLeft,     LanguageText.ExportFamilyMapping.ParameterNameOfBeam07 },
                { MappingParameter.HeightOfLeft,    LanguageText.ExportFamilyMapping.ParameterNameOfBeam08 },
                { MappingParameter.LengthOfLeft,    LanguageText.ExportFamilyMapping.ParameterNameOfBeam09 },
                { MappingParameter.WidthOfRight,    LanguageText.ExportFamilyMapping.ParameterNameOfBeam11 },
                { MappingParameter.HeightOfRight,   LanguageText.ExportFamilyMapping.ParameterNameOfBeam12 },
                { MappingParameter.LengthOfRight,   LanguageText.ExportFamilyMapping.ParameterNameOfBeam13 },
            };

            // The two-sided sets use Beam07 to Beam09 for the left end and Beam11 to Beam13 for
            // the right end. A drop on either side changes only that side's length name, to Beam10
            // on the left or Beam14 on the right.
            this.AddEntitySetting("BeamWithHaunchAndHaunchOfCube", LanguageText.ExportFamilyMapping.EntityNameOfBeam06, mappingBeamHaunchBothParameters, mappingBeamOptionParameters, BuiltInCategory.OST_StructuralFraming);


            /////////////////////////////////////////////////////////////////
            // 梁（キューブ・片ハンチ・片ドロップ）
            /////////////////////////////////////////////////////////////////
            Dictionary<MappingParameter, string> mappingBeamHaunchDropParameters = new Dictionary<MappingParameter, string>() {
                { MappingParameter.Width,           LanguageText.ExportFamilyMapping.ParameterNameOfBeam01 },
                { MappingParameter.Height,          LanguageText.ExportFamilyMapping.ParameterNameOfBeam02 },
                { MappingParameter.WidthOfLeft,     LanguageText.ExportFamilyMapping.ParameterNameOfBeam07 },
                { MappingParameter.HeightOfLeft,    LanguageText.ExportFamilyMapping.ParameterNameOfBeam08 },
                { MappingParameter.LengthOfLeft,    LanguageText.ExportFamilyMapping.ParameterNameOfBeam09 },
                { MappingParameter.WidthOfRight,    LanguageText.ExportFamilyMapping.ParameterNameOfBeam11 },
                { MappingParameter.HeightOfRight,   LanguageText.ExportFamilyMapping.ParameterNameOfBeam12 },
                { MappingParameter.LengthOfRight,   LanguageText.ExportFamilyMapping.ParameterNameOfBeam14 },
            };

            // A haunch on the left with a drop on the right differs from the two-sided haunch only
            // in LengthOfRight, which maps to Beam14.
            this.AddEntitySetting("BeamWithHaunchAndDropOfCube", LanguageText.ExportFamilyMapping.EntityNameOfBeam07, mappingBeamHaunchDropParameters, mappingBeamOptionParameters, BuiltInCategory.OST_StructuralFraming);


            /////////////////////////////////////////////////////////////////
            // 梁（キューブ・片ドロップ・片ハンチ）
            /////////////////////////////////////////////////////////////////
            Dictionary<MappingParameter, string> mappingBeamDropHaunchParameters = new Dictionary<MappingParameter, string>() {
                { MappingParameter.Width,           LanguageText.ExportFamilyMapping.ParameterNameOfBeam01 },
                { MappingParameter.Height,          LanguageText.ExportFamilyMapping.ParameterNameOfBeam02 },
                { MappingParameter.WidthOfLeft,     LanguageText.ExportFamilyMapping.ParameterNameOfBeam07 },
                { MappingParameter.HeightOfLeft,    LanguageText.ExportFamilyMapping.ParameterNameOfBeam08 },
                { MappingParameter.LengthOfLeft,    LanguageText.ExportFamilyMapping.ParameterNameOfBeam10 },
                { MappingParameter.WidthOfRight,    LanguageText.ExportFamilyMapping.ParameterNameOfBeam11 },
                { MappingParameter.HeightOfRight,   LanguageText.ExportFamilyMapping.ParameterNameOfBeam12 },
                { MappingParameter.LengthOfRight,   LanguageText.ExportFamilyMapping.ParameterNameOfBeam13 },
            };

            // A drop on the left with a haunch on the right differs from the two-sided haunch only
            // in LengthOfLeft, which maps to Beam10.
            this.AddEntitySetting("BeamWithDropAndHaunchOfCube", LanguageText.ExportFamilyMapping.EntityNameOfBeam08, mappingBeamDropHaunchParameters, mappingBeamOptionParameters, BuiltInCategory.OST_StructuralFraming);


            /////////////////////////////////////////////////////////////////
            // 梁（キューブ・両サイドドロップ）
            /////////////////////////////////////////////////////////////////
            Dictionary<MappingParameter, string> mappingBeamDropBothParameters = new Dictionary<MappingParameter, string>() {
                { MappingParameter.Width,           LanguageText.ExportFamilyMapping.ParameterNameOfBeam01 },
                { MappingParameter.Height,          LanguageText.ExportFamilyMapping.ParameterNameOfBeam02 },
                { MappingParameter.WidthOfLeft,     LanguageText.ExportFamilyMapping.ParameterNameOfBeam07 },
                { MappingParameter.HeightOfLeft,    LanguageText.ExportFamilyMapping.ParameterNameOfBeam08 },
                { MappingParameter.LengthOfLeft,    LanguageText.ExportFamilyMapping.ParameterNameOfBeam10 },
                { MappingParameter.WidthOfRight,    LanguageText.ExportFamilyMapping.ParameterNameOfBeam11 },
                { MappingParameter.HeightOfRight,   LanguageText.ExportFamilyMapping.ParameterNameOfBeam12 },
                { MappingParameter.LengthOfRight,   LanguageText.ExportFamilyMapping.ParameterNameOfBeam14 },
            };

            // Dropping both ends swaps both length names, Beam10 on the left and Beam14 on the
            // right, while both width and height pairs stay as in the two-sided haunch.
            this.AddEntitySetting("BeamWithDropAndDropOfCube", LanguageText.ExportFamilyMapping.EntityNameOfBeam09, mappingBeamDropBothParameters, mappingBeamOptionParameters, BuiltInCategory.OST_StructuralFraming);


            /////////////////////////////////////////////////////////////////
            // 梁（H型鋼）
            /////////////////////////////////////////////////////////////////
            Dictionary<MappingParameter, string> mappingBeamOfHTypeParameters = new Dictionary<MappingParameter, string>() {
                { MappingParameter.Width,           LanguageText.ExportFamilyMapping.ParameterNameOfBeam01 },
                { MappingParameter.Height,          LanguageText.ExportFamilyMapping.ParameterNameOfBeam02 },
                { MappingParameter.FlangeThickness, LanguageText.ExportFamilyMapping.ParameterNameOfBeam15 },
                { MappingParameter.WebThickness,    LanguageText.ExportFamilyMapping.ParameterNameOfBeam16 },
            };

            // The H-section beam has no end keys. It adds FlangeThickness and WebThickness
            // (Beam15, Beam16) to the shared Width and Height names, and it still shares the beam
            // option map with all nine other beam settings.
            this.AddEntitySetting("BeamOfHType", LanguageText.ExportFamilyMapping.EntityNameOfBeam10, mappingBeamOfHTypeParameters, mappingBeamOptionParameters, BuiltInCategory.OST_StructuralFraming);


            /////////////////////////////////////////////////////////////////
            /////////////////////////////////////////////////////////////////
            // 柱（キューブ）
            /////////////////////////////////////////////////////////////////
            Dictionary<MappingParameter, string> mappingColumnOfCubeParameters = new Dictionary<MappingParameter, string>() {
                { MappingParameter.Height,          LanguageText.ExportFamilyMapping.ParameterNameOfColumn01 },
                { MappingParameter.Width,           LanguageText.ExportFamilyMapping.ParameterNameOfColumn02 },
            };

            // The column options use the same two offset keys as the beams but map them to
            // column-specific names. All four column settings share this one map.
            Dictionary<MappingParameter, string> mappingColumnOptionParameters = new Dictionary<MappingParameter, string>() {
                { MappingParameter.OffsetOfVertical,      LanguageText.ExportFamilyMapping.ParameterNameOfColumnOption01 },
                { MappingParameter.OffsetOfHorizontal,    LanguageText.ExportFamilyMapping.ParameterNameOfColumnOption02 }
            };

            // Column entities accept both architectural and structural column categories, while
            // the loader creates ItemOfStick only for the structural one.
            BuiltInCategory[] columnCategoryFilters = new BuiltInCategory[]
                {
                    BuiltInCategory.OST_Columns,
                    BuiltInCategory.OST_StructuralColumns
                };

            // The same category array instance is passed to all four column settings, so each of
            // them covers both column categories.
            this.AddEntitySetting("ColumnOfCube", LanguageText.ExportFamilyMapping.EntityNameOfColumn01, mappingColumnOfCubeParameters, mappingColumnOptionParameters, columnCategoryFilters);


            /////////////////////////////////////////////////////////////////
            // 柱（円管）
            /////////////////////////////////////////////////////////////////
            Dictionary<MappingParameter, string> mappingColumnOfCylinderParameters = new Dictionary<MappingParameter, string>() {
                { MappingParameter.Width,               LanguageText.ExportFamilyMapping.ParameterNameOfColumn03 },
            };

            // The cylindrical column maps only Width, to Column03, and has no Height key, unlike
            // the other three columns.
            this.AddEntitySetting("ColumnOfCylinder", LanguageText.ExportFamilyMapping.EntityNameOfColumn02, mappingColumnOfCylinderParameters, mappingColumnOptionParameters, columnCategoryFilters);


            /////////////////////////////////////////////////////////////////
            // 柱（H型鋼）
            /////////////////////////////////////////////////////////////////
            Dictionary<MappingParameter, string> mappingColumnOfHTypeParameters = new Dictionary<MappingParameter, string>() {
                { MappingParameter.Height,              LanguageText.ExportFamilyMapping.ParameterNameOfColumn01 },
                { MappingParameter.Width,               LanguageText.ExportFamilyMapping.ParameterNameOfColumn02 },
                { MappingParameter.FlangeThickness,     LanguageText.ExportFamilyMapping.ParameterNameOfColumn04 },
                { MappingParameter.WebThickness,        LanguageText.ExportFamilyMapping.ParameterNameOfColumn05 },
            };

            // The H-section column reuses Column01 and Column02 from the box column and adds
            // thickness names Column04 and Column05.
            this.AddEntitySetting("ColumnOfHType", LanguageText.ExportFamilyMapping.EntityNameOfColumn03, mappingColumnOfHTypeParameters, mappingColumnOptionParameters, columnCategoryFilters);


            /////////////////////////////////////////////////////////////////
            // 柱（鋼管）
            /////////////////////////////////////////////////////////////////
            Dictionary<MappingParameter, string> mappingColumnOfOTypeParameters = new Dictionary<MappingParameter, string>() {
                { MappingParameter.Height,              LanguageText.ExportFamilyMapping.ParameterNameOfColumn01 },
                { MappingParameter.Width,               LanguageText.ExportFamilyMapping.ParameterNameOfColumn02 },
                { MappingParameter.WebThickness,        LanguageText.ExportFamilyMapping.ParameterNameOfColumn06 },
            };

            // The O-section column reuses the box column's height and width names and maps
            // WebThickness to Column06, with no FlangeThickness entry.
            this.AddEntitySetting("ColumnOfOType", LanguageText.ExportFamilyMapping.EntityNameOfColumn04, mappingColumnOfOTypeParameters, mappingColumnOptionParameters, columnCategoryFilters);


            /////////////////////////////////////////////////////////////////
            /////////////////////////////////////////////////////////////////
            // 基礎（キューブ）
            /////////////////////////////////////////////////////////////////
            Dictionary<MappingParameter, string> mappingFootingOfCubeParameters = new Dictionary<MappingParameter, string>() {
                { MappingParameter.Height,              LanguageText.ExportFamilyMapping.ParameterNameOfFooting01 },
                { MappingParameter.Width,               LanguageText.ExportFamilyMapping.ParameterNameOfFooting02 },
                { MappingParameter.Length,              LanguageText.ExportFamilyMapping.ParameterNameOfFooting03 },
            };

            // The lean footing maps Height, Width and Length to Footing04 to Footing06 and adds
            // the three Left keys on Footing07 to Footing09. It is the only footing with per-side
            // keys, which matches SetEntityTypeName giving it the Haunch structure type.
            Dictionary<MappingParameter, string> mappingFootingOfCubeLeanParameters = new Dictionary<MappingParameter, string>() {
                { MappingParameter.Height,              LanguageText.ExportFamilyMapping.ParameterNameOfFooting04 },
                { MappingParameter.Width,               LanguageText.ExportFamilyMapping.ParameterNameOfFooting05 },
                { MappingParameter.Length,              LanguageText.ExportFamilyMapping.ParameterNameOfFooting06 },
                { MappingParameter.HeightOfLeft,        LanguageText.ExportFamilyMapping.ParameterNameOfFooting07 },
                { MappingParameter.WidthOfLeft,         LanguageText.ExportFamilyMapping.ParameterNameOfFooting08 },
                { MappingParameter.LengthOfLeft,        LanguageText.ExportFamilyMapping.ParameterNameOfFooting09 },
            };

            // The H-section footing reuses the box footing's Footing01 to Footing03 names and adds
            // Footing10 and Footing11 for the two thicknesses.
            Dictionary<MappingParameter, string> mappingFootingOfHTypeParameters = new Dictionary<MappingParameter, string>() {
                { MappingParameter.Height,              LanguageText.ExportFamilyMapping.ParameterNameOfFooting01 },
                { MappingParameter.Width,               LanguageText.ExportFamilyMapping.ParameterNameOfFooting02 },
                { MappingParameter.Length,              LanguageText.ExportFamilyMapping.ParameterNameOfFooting03 },
                { MappingParameter.FlangeThickness,     LanguageText.ExportFamilyMapping.ParameterNameOfFooting10 },
                { MappingParameter.WebThickness,        LanguageText.ExportFamilyMapping.ParameterNameOfFooting11 },
            };

            // All three footing settings share this option map, and it maps vertical and
            // horizontal offsets to footing-specific names.
            Dictionary<MappingParameter, string> mappingFootingOptionParameters = new Dictionary<MappingParameter, string>() {
                { MappingParameter.OffsetOfVertical,      LanguageText.ExportFamilyMapping.ParameterNameOfFootingOption01 },
                { MappingParameter.OffsetOfHorizontal,    LanguageText.ExportFamilyMapping.ParameterNameOfFootingOption02 }
            };

            // Footings are registered under OST_StructuralFoundation only, while "General" below
            // also lists that category.
            this.AddEntitySetting("FootingOfCube", LanguageText.ExportFamilyMapping.EntityNameOfFooting01, mappingFootingOfCubeParameters, mappingFootingOptionParameters, BuiltInCategory.OST_StructuralFoundation);
            // The lean footing uses its own set of parameter names for height, width and length,
            // separate from the plain cube footing.
            this.AddEntitySetting("FootingOfCubeLean", LanguageText.ExportFamilyMapping.EntityNameOfFooting02, mappingFootingOfCubeLeanParameters, mappingFootingOptionParameters, BuiltInCategory.OST_StructuralFoundation);
            this.AddEntitySetting("FootingOfHType", LanguageText.ExportFamilyMapping.EntityNameOfFooting03, mappingFootingOfHTypeParameters, mappingFootingOptionParameters, BuiltInCategory.OST_StructuralFoundation);


            /////////////////////////////////////////////////////////////////
            /////////////////////////////////////////////////////////////////
            // 建具（扉）
            /////////////////////////////////////////////////////////////////
            Dictionary<MappingParameter, string> mappingDoorOfSideParameters = new Dictionary<MappingParameter, string>() {
                { MappingParameter.Width,       LanguageText.ExportFamilyMapping.ParameterNameOfDoor01 },
                { MappingParameter.Height,      LanguageText.ExportFamilyMapping.ParameterNameOfDoor02 },
            };

            // The main-and-extension door maps Width to a different family parameter than the side
            // door and adds WidthOfExtDoor.
            Dictionary<MappingParameter, string> mappingDoorOfMainAndExtParameters = new Dictionary<MappingParameter, string>() {
                { MappingParameter.Width,           LanguageText.ExportFamilyMapping.ParameterNameOfDoor03 },
                { MappingParameter.WidthOfExtDoor,  LanguageText.ExportFamilyMapping.ParameterNameOfDoor04 },
                { MappingParameter.Height,          LanguageText.ExportFamilyMapping.ParameterNameOfDoor02 },
            };

            // Doors have no option parameters; this one empty dictionary is shared by every door
            // setting.
            Dictionary<MappingParameter, string> mappingDoorOfOtherParameters = new Dictionary<MappingParameter, string>();

            // Every door name starts with "DoorOf", which SetEntityTypeName relies on when it
            // strips six characters; "DoorOfSide" gives fixture type "Side". This setting and the
            // five at the end use the side-door map, so they expose the same Width and Height
            // names.
            this.AddEntitySetting("DoorOfSide", LanguageText.ExportFamilyMapping.EntityNameOfDoor01, mappingDoorOfSideParameters, mappingDoorOfOtherParameters, BuiltInCategory.OST_Doors);
            // This is the only door setting given the main-and-extension map, so it is the only
            // door that offers WidthOfExtDoor.
            this.AddEntitySetting("DoorOfMainAndExt", LanguageText.ExportFamilyMapping.EntityNameOfDoor02, mappingDoorOfMainAndExtParameters, mappingDoorOfOtherParameters, BuiltInCategory.OST_Doors);
            // The swing and overlap door variants share the side-door parameter map and the empty
            // option map. They differ only in entity name, display name and, through
            // SetEntityTypeName, fixture type.
            this.AddEntitySetting("DoorOfSwingSide", LanguageText.ExportFamilyMapping.EntityNameOfDoor03, mappingDoorOfSideParameters, mappingDoorOfOtherParameters, BuiltInCategory.OST_Doors);
            this.AddEntitySetting("DoorOfSwingBoth", LanguageText.ExportFamilyMapping.EntityNameOfDoor04, mappingDoorOfSideParameters, mappingDoorOfOtherParameters, BuiltInCategory.OST_Doors);
            this.AddEntitySetting("DoorOfOverlapTwo", LanguageText.ExportFamilyMapping.EntityNameOfDoor05, mappingDoorOfSideParameters, mappingDoorOfOtherParameters, BuiltInCategory.OST_Doors);
            this.AddEntitySetting("DoorOfOverlapThree", LanguageText.ExportFamilyMapping.EntityNameOfDoor06, mappingDoorOfSideParameters, mappingDoorOfOtherParameters, BuiltInCategory.OST_Doors);
            this.AddEntitySetting("DoorOfOverlapFour", LanguageText.ExportFamilyMapping.EntityNameOfDoor07, mappingDoorOfSideParameters, mappingDoorOfOtherParameters, BuiltInCategory.OST_Doors);


            /////////////////////////////////////////////////////////////////
            /////////////////////////////////////////////////////////////////
            // 建具（窓）
            /////////////////////////////////////////////////////////////////
            Dictionary<MappingParameter, string> mappingWindowOfFixParameters = new Dictionary<MappingParameter, string>() {
                { MappingParameter.Width,       LanguageText.ExportFamilyMapping.ParameterNameOfWindow01 },
                { MappingParameter.Height,      LanguageText.ExportFamilyMapping.ParameterNameOfWindow02 },
            };

            // Windows likewise have no option parameters, and every window setting shares this
            // empty dictionary.
            Dictionary<MappingParameter, string> mappingWindowOfOtherParameters = new Dictionary<MappingParameter, string>();

            // All four window settings share one Width and Height map and the empty option map.
            // Their fixture types from SetEntityTypeName are "Fix", "OverlapTwo", "OverlapThree"
            // and "OverlapFour".
            this.AddEntitySetting("WindowOfFix", LanguageText.ExportFamilyMapping.EntityNameOfWindow01, mappingWindowOfFixParameters, mappingWindowOfOtherParameters, BuiltInCategory.OST_Windows);
            this.AddEntitySetting("WindowOfOverlapTwo", LanguageText.ExportFamilyMapping.EntityNameOfWindow02, mappingWindowOfFixParameters, mappingWindowOfOtherParameters, BuiltInCategory.OST_Windows);
            this.AddEntitySetting("WindowOfOverlapThree", LanguageText.ExportFamilyMapping.EntityNameOfWindow03, mappingWindowOfFixParameters, mappingWindowOfOtherParameters, BuiltInCategory.OST_Windows);
            this.AddEntitySetting("WindowOfOverlapFour", LanguageText.ExportFamilyMapping.EntityNameOfWindow04, mappingWindowOfFixParameters, mappingWindowOfOtherParameters, BuiltInCategory.OST_Windows);



            // This empty parameter map is shared by "General" and "PartsInstance", so neither
            // fallback exposes any mapping parameters.
            Dictionary<MappingParameter, string> mappingGeneralParameters = new Dictionary<MappingParameter, string>();

            // "General" covers the structural and column categories so that any such family can be
            // mapped without a specific entity.
            BuiltInCategory[] generalCategoryFilters = new BuiltInCategory[]
                {
                    BuiltInCategory.OST_StructuralFraming,
                    BuiltInCategory.OST_Columns,
                    BuiltInCategory.OST_StructuralColumns,
                    BuiltInCategory.OST_StructuralFoundation
                };


            // "PartsInstance" is the equivalent fallback for doors and windows.
            BuiltInCategory[] instanceCategoryFilters = new BuiltInCategory[]
                {
                    BuiltInCategory.OST_Doors,
                    BuiltInCategory.OST_Windows,
                };


            // "General" passes true as the last argument, like "BeamOfCube". Its categories
            // overlap the beam, column and footing categories, so a family in
            // OST_StructuralFraming, for example, falls under both "BeamOfCube" and "General".
            this.AddEntitySetting("General", LanguageText.ExportFamilyMapping.EntityNameOfOther01, mappingGeneralParameters, mappingOptionParameters, generalCategoryFilters, true);

            // "PartsInstance" shares General's empty parameter and option maps. Its categories
            // overlap those of every door and window setting.
            this.AddEntitySetting("PartsInstance", LanguageText.ExportFamilyMapping.EntityNameOfOther02, mappingGeneralParameters, mappingOptionParameters, instanceCategoryFilters);


            // The mapping tree starts empty. Only OpenXMLFile and AddMappingItem fill it.
            this.items = new Dictionary<int, Dictionary<string, Dictionary<string, List<Item>>>>();
        }

        #endregion


    }
}
