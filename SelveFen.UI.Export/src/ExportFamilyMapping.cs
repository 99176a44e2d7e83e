/*
 * Keeps the export mapping from Revit family types to export entity types, reads and writes it as
 * XML, and turns mapping formulas into values. entitySettingTable describes each entity type: the
 * categories and sweep types it accepts and the parameters it maps. Items sit in a three-level
 * table keyed by category ID, family name and type name, and each key holds a list. OpenXMLFile
 * builds Item, ItemOfStick or ItemOfFixture objects and passes them to AddMappingItem, and
 * SaveXMLFile writes the same table back. Loading drops entity types that IsSupportEntityType
 * rejects, so entitySettingTable must be filled before OpenXMLFile runs.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

using DotCAD.Math; 

using Autodesk.Revit.DB;

using SelveFen.Documents;
using SelveFen.Geometries; 

namespace SelveFen.UI.Export
{
	public partial class ExportFamilyMapping
	{
		/// <summary>
		/// Member names are the XML element names for saved parameters: SaveXMLFile writes
		/// parameter.ToString() and OpenXMLFile converts element names back to this enum. Renaming
		/// a member makes older files lose that parameter on load.
		/// </summary>
		public enum MappingParameter : ushort
		{
			None            		= 0x0000, 
			Width           		= 0x0001, 
			Height          		= 0x0002, 
			 
			Length          		= 0x0003, 

			FlangeThickness 		= 0x0004, 
			WebThickness    		= 0x0005, 

			WidthOfLeft     		= 0x0006, 
			HeightOfLeft    		= 0x0007, 
			LengthOfLeft    		= 0x0008, 
			OffsetOfLeft    		= 0x0009, 
			 
			WidthOfRight    		= 0x000A, 
			HeightOfRight   		= 0x000B, 
			LengthOfRight   		= 0x000C, 
			OffsetOfRight   		= 0x000D, 

			WidthOfExtDoor          = 0x000E, 

			SleevePurposeKind       = 0x0010, 
			SleevePurposeGroupName  = 0x0011, 
			SleevePurposeName       = 0x0012, 
			SleeveType              = 0x0013, 
			SleeveDiameter          = 0x0014, 
			SleeveSizeW            	= 0x0015,
			SleeveSizeH            	= 0x0016,

			FixedSetBackOfStartS    = 0x0017,
			FixedSetBackOfStartE    = 0x0018,
			FixedSetBackOfEndS      = 0x0019,
			FixedSetBackOfEndE      = 0x001A,

			/// <summary>
			/// Values from 0x2000 up are option parameters. IsOptionParameter tests the value with
			/// &gt;=, so a new option member must stay at or above this value.
			/// </summary>
			OffsetOfHorizontal      = 0x2000, 
			OffsetOfVertical        = 0x2001, 

			RotateOfZAxis           = 0x2010, 
		}

		/// <summary>
		/// Stands in for a Type entry with no Name attribute when loading. Both indexers that take
		/// a type name fall back to it. SaveXMLFile leaves the Name attribute off for it, so it
		/// survives a save and reload.
		/// </summary>
		public const string  DefaultTypeName = "<default>";

		/// <summary>
		/// Returns the caption of a known entity type, or a localized resource string when the name
		/// is not in entitySettingTable.
		/// </summary>
		public string GetEntityTypeCaption(string entityTypeName)
		{
			if(entitySettingTable.TryGetValue(entityTypeName, out EntitySetting setting))
			{
				return setting.EntityTypeCaption;
			}

			return SelveFen.UI.Export.Properties.LanguageText.ResourceManager.GetString("ExportFamilyMapping.EntityName01"); 
		}

		/// <summary>
		/// Takes the entity setting's name for the parameter. The resource string is the fallback
		/// when the entity type is unknown.
		/// </summary>
		public string GetParameterName(string entityTypeName, MappingParameter parameter)
		{
			if(entitySettingTable.TryGetValue(entityTypeName, out EntitySetting setting))
			{
				string name = setting.GetMappingParameterName(parameter);
				if(name != null)
				{
					return name;
				}
			}

			return SelveFen.UI.Export.Properties.LanguageText.ResourceManager.GetString("ExportFamilyMapping.ParameterName02"); 
		}

		public partial class Item
		{
			/// <summary>
			/// Empty strings rather than null, so the item can be used as an AddMappingItem key or
			/// with Copy right away. categoryID is left at 0.
			/// </summary>
			public Item()
			{
				familyName = "";
				entityTypeName = "";
				typeName = "";

				mappingParameters = new Dictionary<MappingParameter, string>();
			}

			public Item(int categoryID, string familyName, string typeName, string entityTypeName)
			{
				this.categoryID = categoryID;
				this.familyName = familyName;
				this.entityTypeName = entityTypeName;
				this.typeName = typeName;

				mappingParameters = new Dictionary<MappingParameter, string>();

				// SetEntityTypeName is virtual, so a derived class's override runs here before the
				// derived constructor body does. The sweep type passed here is always None.
				SetEntityTypeName(entityTypeName, GeometryTypes.None);
			}

			/// <summary>
			/// Maps each parameter to a formula string that GetMappingValues evaluates. Empty
			/// values are never added when loading from XML.
			/// </summary>
			protected Dictionary<MappingParameter, string> mappingParameters;

			protected int categoryID;

			protected string familyName;

			protected string typeName;

			protected string entityTypeName;
			protected ElementTypes elementType;

			public int CategoryID
            {
				get { return categoryID; }
            }

			public string FamilyName
            {
				get { return familyName; }
            }

			public string TypeName
            {
				get { return typeName; }
            }

			public string EntityTypeName
            {
				get { return entityTypeName; }
            }

			public ElementTypes ElementType
            {
				get { return elementType; }
            }

			public Dictionary<MappingParameter, string> MappingParameters
            {
				get { return mappingParameters; }
            }

			/// <summary>
			/// Derives elementType from the entity type name through the overload with out
			/// parameters, discarding its other outputs. The base type ignores sweepType.
			/// </summary>
			public virtual void SetEntityTypeName(string entityTypeName, GeometryTypes sweepType)
            {
				this.entityTypeName = entityTypeName;

				SetEntityTypeName(entityTypeName, out elementType, out var _, out var _, out var _);
			}
			
			public void SetFamily(Family familyElement)
			{
				// A null family leaves the category and family name unchanged.
				if(familyElement == null) return;

				categoryID = familyElement.FamilyCategoryId.ToIntValue();
				familyName = familyElement.Name; 
			}

			public void SetTypeName(string typeName)
            {
				this.typeName = typeName;
            }

			public void SetCategoryID(int id)
			{
				categoryID = id;
            }

			/// <summary>
			/// Builds a new dictionary so the two items can change their parameters independently.
			/// Overrides call this first and then copy their own fields.
			/// </summary>
			public virtual void Copy(Item item)
            {
				mappingParameters = new Dictionary<MappingParameter, string>();
				foreach(MappingParameter key in item.mappingParameters.Keys)
                {
					mappingParameters[key] = item.mappingParameters[key];
                }

				categoryID = item.categoryID;
				familyName = item.familyName;
				typeName = item.typeName;
				entityTypeName = item.entityTypeName;
				elementType = item.elementType;
			}

			/// <summary>
			/// Each subclass overrides this to create its own type before Copy, so a clone keeps
			/// its runtime type.
			/// </summary>
			public virtual Item Clone()
            {
				Item item = new Item();
				item.Copy(this);
				return item;
            }
		}


		public class ItemOfStick : Item
        {
			public ItemOfStick() : base()
            {
            }

			/// <summary>
			/// Runs the override a second time. The base constructor already called it through
			/// virtual dispatch with GeometryTypes.None, and only this call stores the real sweep
			/// type.
			/// </summary>
			public ItemOfStick(int categoryID, string familyName, string typeName, string entityTypeName, GeometryTypes sweepType) 
				: base(categoryID, familyName, typeName, entityTypeName)
            {
				SetEntityTypeName(entityTypeName, sweepType);
			}

			protected StructureTypes structureType;
			protected GeometryTypes profileType;
			protected GeometryTypes sweepType;	

			public StructureTypes StructureType
            {
				get { return structureType; }
            }

			public GeometryTypes ProfileType
            {
				get { return profileType; }
            }

			public GeometryTypes SweepType
            {
				get { return sweepType; }
            }

			public override void SetEntityTypeName(string entityTypeName, GeometryTypes sweepType)
			{
				this.entityTypeName = entityTypeName;
				this.sweepType = sweepType;
				// Keeps structureType and profileType from the derived values, and sweepType is
				// stored apart from the entity type name.
				SetEntityTypeName(entityTypeName, out elementType, out structureType, out profileType, out var _);
			}

			public override void Copy(Item item)
			{
				base.Copy(item);

				// When the source is a plain Item, only the base fields are copied and the stick
				// fields keep their current values.
				ItemOfStick itemOfStick = item as ItemOfStick;
				if(itemOfStick != null)
                {
					this.structureType = itemOfStick.structureType;
					this.profileType = itemOfStick.profileType;
					this.sweepType = itemOfStick.sweepType;
				}
			}

			public override Item Clone()
			{
				ItemOfStick item = new ItemOfStick();
				item.Copy(this);
				return item;
			}
		}


		public class ItemOfFixture : Item
		{
			public ItemOfFixture() : base()
			{
			}

			public ItemOfFixture(int categoryID, string familyName, string typeName, string entityTypeName) 
				: base(categoryID, familyName, typeName, entityTypeName)
			{
			}

			protected string fixtureTypeName;

			public string FixtureTypeName
			{
				get { return fixtureTypeName; }
			}

			public override void SetEntityTypeName(string entityTypeName, GeometryTypes sweepType)
			{
				this.entityTypeName = entityTypeName;

				// fixtureTypeName is never saved to XML; it is derived again here from the entity
				// type name each time.
				SetEntityTypeName(entityTypeName, out elementType, out var _, out var _, out fixtureTypeName );
			}

			public override void Copy(Item item)
			{
				base.Copy(item);

				ItemOfFixture itemOfFixture = item as ItemOfFixture;
				if(itemOfFixture != null)
				{
					this.fixtureTypeName = itemOfFixture.fixtureTypeName;
				}
			}

			public override Item Clone()
			{
				ItemOfFixture item = new ItemOfFixture();
				item.Copy(this);
				return item;
			}
		}


		/// <summary>
		/// Category ID, then family name, then type name, then a list of items. A list holds
		/// several items so one type can map once per sweep type.
		/// </summary>
		private Dictionary<int, Dictionary<string, Dictionary<string, List<Item>>>> items;

		/// <summary>
		/// All indexer overloads share the name finditem, and each returns null when a level is
		/// missing rather than throwing.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("finditem")]
		public Dictionary<string, Dictionary<string, List<Item>>> this[int categoryID]
		{
			get
			{
				if(items.TryGetValue(categoryID, out var ret))
				{
					return ret; 
				}
				return null; 
			}
		}

		[System.Runtime.CompilerServices.IndexerName("finditem")]
		public Dictionary<string, List<Item>> this[int categoryID, string familyName]
		{
			get
			{
				if(items.TryGetValue(categoryID, out var cat))
				{
					if(cat.TryGetValue(familyName, out var family))
					{
						return family; 
					}
				}
				return null; 
			}
		}

		[System.Runtime.CompilerServices.IndexerName("finditem")]
		public List<Item> this[int categoryID, string familyName, string typeName]
		{
			get
			{
				if(items.TryGetValue(categoryID, out var cat))
				{
					if(cat.TryGetValue(familyName, out var family))
					{
						if(family.TryGetValue(typeName, out var type))
						{
							return type; 
						}
						else if(family.TryGetValue(ExportFamilyMapping.DefaultTypeName, out var defaultType))
						{
							return defaultType;
						}
					}
				}
				return null; 
			}
		}

		[System.Runtime.CompilerServices.IndexerName("finditem")]
		public Item this[int categoryID, string familyName, string typeName, GeometryTypes sweepType]
		{
			get
			{ 
				if(items.TryGetValue(categoryID, out var cat))
				{
					if(cat.TryGetValue(familyName, out var family))
					{
						List<Item> type;  
						if (!family.TryGetValue(typeName, out type))
						{
							if (!family.TryGetValue(ExportFamilyMapping.DefaultTypeName, out type))
							{
								return null;
							}
						}

						// With no sweep type the first item in the list is returned. An empty list
						// ends in the null at the end.
						if (sweepType == GeometryTypes.None)
						{
							if(type.Count>0) return type[0];
						}
						else 
						{ 
							Item matchingItem = null;
							// Only ItemOfStick entries can match, and the loop does not stop at
							// the first match, so the last match in the list is returned. For a
							// list [Stick Line, Stick Arc, Stick Arc], asking for Arc returns the
							// third item.
							foreach (Item item in type)
							{ 
								ItemOfStick itemOfStick = item as ItemOfStick;
								if(itemOfStick != null && itemOfStick.SweepType==sweepType)
								{
									matchingItem = itemOfStick;
								}
							}									

							if(matchingItem != null)
                            {
								return matchingItem;
							}
						} 
					}
				}

				return null; 
			}
		}


		public Dictionary<int, Dictionary<string, Dictionary<string, List<Item>>>>.KeyCollection Keys 
		{
			get { return items.Keys; }
		}

		public Dictionary<int, Dictionary<string, Dictionary<string, List<Item>>>>.ValueCollection Values    
		{
			get { return items.Values; }
		}

		/// <summary>
		/// Entity type name mapped to its EntitySetting. The AddEntitySetting overloads fill it,
		/// and lookups, loading and the name lists all read it.
		/// </summary>
		private Dictionary<string, EntitySetting> entitySettingTable;



		private void AddEntitySetting(string entityTypeName, string entityTypeCaption, Dictionary<MappingParameter, string> mappingParameters, 
			Dictionary<MappingParameter, string> mappingOptionParameters, BuiltInCategory categoryFilter)
        {
			AddEntitySetting(entityTypeName, entityTypeCaption, mappingParameters, mappingOptionParameters, categoryFilter, false); 
		}

		private void AddEntitySetting(string entityTypeName, string entityTypeCaption, Dictionary<MappingParameter, string> mappingParameters,
			Dictionary<MappingParameter, string> mappingOptionParameters, BuiltInCategory categoryFilter, bool supportArcType)
        {
			// Wraps the single category in an array and passes it to the overload that takes an
			// array.
			BuiltInCategory[] categoryFilters = new BuiltInCategory[1];
			categoryFilters[0] = categoryFilter;

			AddEntitySetting(entityTypeName, entityTypeCaption, mappingParameters, mappingOptionParameters, categoryFilters, supportArcType);
		}

		private void AddEntitySetting(string entityTypeName, string entityTypeCaption, Dictionary<MappingParameter, string> mappingParameters,
			Dictionary<MappingParameter, string> mappingOptionParameters, BuiltInCategory[] categoryFilters)
        {
			AddEntitySetting(entityTypeName, entityTypeCaption, mappingParameters, mappingOptionParameters, categoryFilters, false);
		}

		private void AddEntitySetting(string entityTypeName, string entityTypeCaption, Dictionary<MappingParameter, string> mappingParameters,
			Dictionary<MappingParameter, string> mappingOptionParameters, BuiltInCategory[] categoryFilters, bool supportArcType)
        {
			// Line (a straight sweep) is always supported. Arc is added only when supportArcType is true.
			GeometryTypes[] geometryFilters = new GeometryTypes[supportArcType ? 2 : 1];
			geometryFilters[0] = GeometryTypes.Line;
			if (supportArcType) geometryFilters[1] = GeometryTypes.Arc;

			// Indexer assignment, so registering the same name again replaces the earlier setting.
			entitySettingTable[entityTypeName] = new EntitySetting(entityTypeName, entityTypeCaption, mappingParameters, mappingOptionParameters, categoryFilters, geometryFilters); 
		}
		
		public EntitySetting GetEntitySetting(string entityTypeName)
		{
			if (entitySettingTable.TryGetValue(entityTypeName, out var entitySetting))
			{
				return entitySetting; 
			}

			return null; 
		}

		public  List<string> GetEntityTypeNames(int categoryID)
		{ 
			return GetEntityTypeNames(categoryID, GeometryTypes.None); 
		}

		/// <summary>
		/// The list follows the dictionary's enumeration order. With GeometryTypes.None the sweep
		/// filter passes every setting, so only the category decides.
		/// </summary>
		public List<string> GetEntityTypeNames(int categoryID, GeometryTypes sweepType)
		{
			List<string> list = new List<string>();

			foreach(string entityTypeName in entitySettingTable.Keys)
            {
				EntitySetting setting = entitySettingTable[entityTypeName];
				if(setting.IsSupportCategory(categoryID)) 
                {
					if (setting.IsSupportSweepType(sweepType))
					{
						list.Add(entityTypeName);
					}
                }
            }
			return list;
		}

		/// <summary>
		/// Returns an empty list for an unknown entity type. Option parameters are listed apart by
		/// GetEntityOptionParameterNames.
		/// </summary>
		public List<MappingParameter> GetEntityParameterNames(string entityTypeName)
		{
			List<MappingParameter> list = new List<MappingParameter>();

			if (entitySettingTable.TryGetValue(entityTypeName, out var entitySetting))
			{
				foreach (MappingParameter parameter in entitySetting.MappingKeys) 
				{
					list.Add(parameter);
				} 
			}

			return list;
		}

		public List<MappingParameter> GetEntityOptionParameterNames(string entityTypeName)
		{
			List<MappingParameter> list = new List<MappingParameter>();

			if (entitySettingTable.TryGetValue(entityTypeName, out var entitySetting))
			{
				foreach (MappingParameter parameter in entitySetting.MappingOptionKeys)
				{
					list.Add(parameter);
				}
			}

			return list;
		}

		public bool ContainsKey(int categoryID)
		{
			return items.ContainsKey(categoryID);
		}
		
		public bool IsSupportEntityType(string entityTypeName)
		{
			return entitySettingTable.ContainsKey(entityTypeName);
		}

		/// <summary>
		/// Creates the category, family and type levels on demand. A second item with the same keys
		/// is appended to the list, not replaced.
		/// </summary>
		public void AddMappingItem(Item item)
		{ 
			if(!items.TryGetValue(item.CategoryID, out var cat))
			{
				cat = new Dictionary<string, Dictionary<string, List<Item>>>();
				items[item.CategoryID] = cat;
			}
			if(!cat.TryGetValue(item.FamilyName, out var family))
			{
				family = new Dictionary<string, List<Item>>();
				cat[item.FamilyName] = family;
			}
			if (!family.TryGetValue(item.TypeName, out var type))
			{
				type = new List<Item>();
				family[item.TypeName] = type;
			}

			type.Add(item); 
		}
		
		/// <summary>
		/// Adds to whatever items already hold without clearing them first. It returns false only
		/// when the file cannot be loaded or has no root element, and entries it cannot use are
		/// skipped.
		/// </summary>
		public bool OpenXMLFile(string fileName)
		{ 
			var doc = new XmlDocument();
			try
			{
				doc.Load(fileName); 
			}
			catch(Exception)
			{
				return false;
			}

			var root = doc.DocumentElement;
			if(root == null) return false;
			
			foreach(var catNode in root.ChildNodes)
			{ 
				var catElement = catNode as XmlElement;
				if(catElement == null || catElement.Name != "Category") continue;
					
				var catKey = catElement.GetAttribute("Key");
				if(string.IsNullOrEmpty(catKey)) continue;
					
				BuiltInCategory builtInCategory = BuiltInCategory.INVALID; 
				try
				{
					// Any exception from the conversion is caught, and the category then falls
					// back to INVALID.
					builtInCategory = catKey.ToEnum<BuiltInCategory>();
				}
				catch(Exception)
				{
					builtInCategory = BuiltInCategory.INVALID; 
				}
					
				// INVALID is -1 in BuiltInCategory, so categories whose key failed to convert are
				// skipped.
				if((int)builtInCategory==(-1)) continue; 
				int categoryID = (int)builtInCategory;
					
				foreach(var famNode in catElement.ChildNodes)
				{
					var famElement = famNode as XmlElement;
					if(famElement == null || famElement.Name != "Family") continue;
						
					var famName = famElement.GetAttribute("Name");
					if(string.IsNullOrEmpty(famName)) continue; 

					foreach(var typeNode in famElement.ChildNodes)
					{
						var typeElement = typeNode as XmlElement;
						if(typeElement == null || typeElement.Name != "Type") continue;

						string typeName = typeElement.GetAttribute("Name");
						// A Type with no name is stored under DefaultTypeName, which the indexers
						// use as a fallback for any type in the family.
						if(string.IsNullOrEmpty(typeName)) typeName = DefaultTypeName;

						string entityTypeName = typeElement.GetAttribute("Entity"); 
						// An entity type that is not registered in entitySettingTable drops the
						// whole Type entry.
						if(string.IsNullOrEmpty(entityTypeName)) entityTypeName = "Automatic"; 
						if(!IsSupportEntityType(entityTypeName)) continue;

						GeometryTypes geometryType = GeometryTypes.Line;
						// A missing SweepType reads as Line. SaveXMLFile writes the attribute
						// only when the sweep type is not Line, so both ends must agree on
						// this default.
						string geometryTypeName = typeElement.GetAttribute("SweepType"); 
						if(!string.IsNullOrEmpty(geometryTypeName))
						{
							try
							{
								geometryType = geometryTypeName.ToEnum<GeometryTypes>();
							}
							catch(Exception)
							{
								geometryType = GeometryTypes.Line;
							}
						}

						ElementTypes elementTypes = ElementTypes.None;
						var structureTypes = StructureTypes.None; 
						GeometryTypes profileType = GeometryTypes.None;
						string fixtureTypeName = "";
						// Derives the element, structure, profile and fixture values from the
						// entity type name. An entity whose element type comes out as None is not
						// loaded.
						Item.SetEntityTypeName(entityTypeName, out elementTypes, out structureTypes, out profileType, out fixtureTypeName);

						if(!string.IsNullOrEmpty(famName) && elementTypes != ElementTypes.None)
						{
							Item newitem = null;
							// The category decides the item class: framing, columns and
							// foundations become sticks carrying a sweep type, and doors and
							// windows become fixtures.
							if (categoryID == (int)BuiltInCategory.OST_StructuralFraming 
								|| categoryID == (int)BuiltInCategory.OST_StructuralColumns
								|| categoryID == (int)BuiltInCategory.OST_StructuralFoundation )
                            {
								newitem = new ItemOfStick(categoryID, famName, typeName, entityTypeName, geometryType);
							}
							else if (categoryID == (int)BuiltInCategory.OST_Doors
								|| categoryID == (int)BuiltInCategory.OST_Windows)
							{
								newitem = new ItemOfFixture(categoryID, famName, typeName, entityTypeName);
							}
							else
                            {
								newitem = new Item(categoryID, famName, typeName, entityTypeName);
							} 
							// Every child element is taken as a parameter named by its element
							// name, with its inner text as the formula. Unknown names convert to
							// None, and they are dropped along with empty values.
							foreach (var paramNode in typeElement.ChildNodes)
                            {
								var paramElement = paramNode as XmlElement;
								if(paramElement != null)
                                {
									MappingParameter parameter = MappingParameter.None;
									try
                                    {
										parameter = paramElement.Name.ToEnum<MappingParameter>();
									}
									catch(Exception)
                                    {
										parameter = MappingParameter.None;
									}

									string value = paramElement.InnerText; 
									if(!string.IsNullOrEmpty(value) && parameter != MappingParameter.None)
                                    {
										newitem.MappingParameters[parameter] = value;
									}
                                }
                            }
							// Older opening entries with no SleeveType get one from the profile. A
							// circle copies Width into SleeveDiameter. A square copies Width and
							// Height into SleeveSizeW and SleeveSizeH, over any sleeve size already
							// loaded. The entry is skipped if the Width or Height the copy needs was
							// not loaded from the file.
							if(elementTypes == ElementTypes.Opninng)
                            {
								if(!newitem.MappingParameters.ContainsKey(MappingParameter.SleeveType))
                                {
									if(profileType==GeometryTypes.Circle)
                                    {
										if(!newitem.MappingParameters.TryGetValue(MappingParameter.Width, out var circleWidth)) continue;
										// Add cannot throw here, because the check above found no
										// SleeveType key.
										newitem.MappingParameters.Add(MappingParameter.SleeveType, "SleeveTypesKami");
										newitem.MappingParameters[MappingParameter.SleeveDiameter] = circleWidth;
									}
									else if (profileType == GeometryTypes.Square)
									{
										if(!newitem.MappingParameters.TryGetValue(MappingParameter.Width, out var squareWidth)
											|| !newitem.MappingParameters.TryGetValue(MappingParameter.Height, out var squareHeight)) continue;
										newitem.MappingParameters.Add(MappingParameter.SleeveType, "SleeveTypesCorner");
										newitem.MappingParameters[MappingParameter.SleeveSizeW] = squareWidth;
										newitem.MappingParameters[MappingParameter.SleeveSizeH] = squareHeight;
									}
                                }
                            }
							this.AddMappingItem(newitem);
						}

					}
				}
			}
              
			return true;
		}

		/// <summary>
		/// Starts from a fixed XML template and creates every element in the root's namespace, so
		/// children carry the same namespace as the root.
		/// </summary>
		public bool SaveXMLFile(string fileName)
		{
			var doc = new XmlDocument(); 
			doc.LoadXml(
				"<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\n" + 
				"<root xmlns=\"urn:schemas-taldevia-systems-com:default.root\" >\n" + 
				"</root>");

			var root = doc.DocumentElement;
			if(root == null) return false; 

			foreach(int categoryID in Keys)
            {
				var catNd = doc.CreateElement("Category", root.NamespaceURI);
				// Writes the BuiltInCategory name rather than the number, which is the form
				// OpenXMLFile converts back with ToEnum.
				catNd.SetAttribute("Key", ((BuiltInCategory)Enum.ToObject(typeof(BuiltInCategory), categoryID)).ToString()); 

				Dictionary <string, Dictionary<string, List <Item>>> cat = this[categoryID];

				foreach (var familyName in cat.Keys)
				{
					XmlNode fmlyNd = doc.CreateElement("Family", root.NamespaceURI);

					((XmlElement)fmlyNd).SetAttribute("Name", familyName);

					Dictionary<string, List<Item>> family = cat[familyName];

					foreach (var typeName in family.Keys)
					{
						List<Item> type = family[typeName];

						// Each item in a type list becomes its own Type element, so several items
						// under one type name save as sibling Type elements.
						foreach (var item in type)
						{
							var typeNd = doc.CreateElement("Type", root.NamespaceURI);

							if (typeName != DefaultTypeName)
							{
								typeNd.SetAttribute("Name", typeName);
							}

							typeNd.SetAttribute("Entity", item.EntityTypeName);

							foreach (MappingParameter parameter in item.MappingParameters.Keys)
                            {
								XmlNode paramNd = doc.CreateElement(parameter.ToString(), root.NamespaceURI);
								paramNd.InnerText = item.MappingParameters[parameter];
								typeNd.AppendChild(paramNd);
							}

							if (item is ItemOfStick itemOfStick)
							{
								// Line is left out because OpenXMLFile reads a missing SweepType
								// as Line.
								if (itemOfStick.SweepType != GeometryTypes.Line)
								{
									typeNd.SetAttribute("SweepType", itemOfStick.SweepType.ToString());
								}
							}	

							fmlyNd.AppendChild(typeNd);
						}

					} 					

					catNd.AppendChild(fmlyNd);
				}

				root.AppendChild(catNd);
			}

			// Save is not wrapped in a try, so a write failure throws rather than returning false.
			doc.Save(fileName); 

			return true;
		}

		/// <summary>
		/// True for OffsetOfHorizontal, OffsetOfVertical and RotateOfZAxis, the members at 0x2000
		/// and above.
		/// </summary>
		public static bool IsOptionParameter(MappingParameter parameter)
        {
			return parameter >= MappingParameter.OffsetOfHorizontal;
        }

		/// <summary>
		/// Turns each formula into a value by substituting parameters. A name in square brackets is
		/// read from familySymbol and a name in braces from sourceElement. Plain characters are
		/// copied into the expression as they are.
		/// </summary>
		public static Dictionary<MappingParameter, object> GetMappingValues(Item item, Element sourceElement, Element familySymbol)
		{ 
			Dictionary<MappingParameter, object> ret = new Dictionary<MappingParameter, object>();
			foreach (MappingParameter key in item.MappingParameters.Keys)
			{
				string formula = item.MappingParameters[key];

				string val = "";
				string s = "";
				bool isSourceElement = false;
				bool isFloatingString = false;
				// The name between the brackets builds up in s, and the expression builds up in
				// val. For example, "[W]+10", where W is a double whose converted value is 300,
				// becomes "300+10".
				for (int i = 0; i < formula.Length; i++)
				{
					char ch = formula[i];
					if (!isSourceElement && ch == '[')
					{
						isSourceElement = true;
					}
					else if( !isFloatingString && ch=='{')
                    {
						isFloatingString = true;
                    }
					else if (isSourceElement && ch == ']' || isFloatingString && ch=='}')
					{
						IList<Parameter> p;
						if (isSourceElement)
						{
							p = familySymbol.GetParameters(s.Trim());
						}
						else
						{
							p = sourceElement.GetParameters(s.Trim());
						}

						// Stays "0" when no parameter by that name holds a double. When several
						// do, the last one wins, and its value is scaled by
						// DesignContents.UnitInMillimeter.
						string selectVal = "0";
						foreach (Parameter pi in p)
						{
							if (pi.StorageType == StorageType.Double)
							{
								selectVal = (DesignContents.UnitInMillimeter * pi.AsDouble()).ToString();
							}
						}

						s = "";
						val += selectVal;

						isSourceElement = false;
						isFloatingString = false;
					} 
					else
					{
						if (isSourceElement || isFloatingString)
						{
							s += ch;
						}
						else
						{
							val += ch;
						}
					}
				}

				// The sleeve purpose and sleeve type keys keep the text as it was built, while
				// every other key is evaluated by Calculate into a double. An empty expression
				// gives 0.
				if(key==MappingParameter.SleevePurposeKind || key== MappingParameter.SleevePurposeGroupName
					|| key == MappingParameter.SleevePurposeName || key == MappingParameter.SleeveType )
                {
					ret[key] = val;
				}
                else
                {
					double value = 0;
					if (!string.IsNullOrEmpty(val))
					{
						value = val.Calculate();
					}
					ret[key] = value;
				}
			}

			return ret; 
		}

		/// <summary>
		/// Describes one entity type: its caption, the parameters it maps, its option parameters,
		/// and the categories and sweep types it accepts.
		/// </summary>
		public class EntitySetting
		{ 
			public string EntityTypeName
			{
				get { return entityTypeName; }
			}

			public string EntityTypeCaption
            {
				get { return entityTypeCaption; }
            }

			public EntitySetting(string entityTypeName, string entityTypeCaption, Dictionary<MappingParameter, string> mappingParameters,
				Dictionary<MappingParameter, string> mappingOptionParameters, BuiltInCategory[] categoryFilters, GeometryTypes[] geometryFilters)
			{
				this.entityTypeName = entityTypeName;
				this.entityTypeCaption = entityTypeCaption;

				// The parameter dictionaries are stored by reference, not copied, while the filter
				// arrays are copied into lists below.
				this.mappingParameters = mappingParameters;
				this.mappingOptionParameters = mappingOptionParameters;

				categoryFilterIDList = new List<int>();
				foreach (BuiltInCategory id in categoryFilters)
				{
					categoryFilterIDList.Add((int)id);
				}

				geometryFilterList = new List<GeometryTypes>();
				foreach (GeometryTypes id in geometryFilters)
				{
					geometryFilterList.Add(id);
				}
			}

			private string entityTypeName;
			private string entityTypeCaption;

			private Dictionary<MappingParameter, string> mappingParameters;
			private Dictionary<MappingParameter, string> mappingOptionParameters;
			private List<int> categoryFilterIDList;
			private List<GeometryTypes> geometryFilterList;


			/// <summary>
			/// Looks in the mapped parameters first and then in the option parameters. When neither
			/// holds the parameter, a localized resource string is returned.
			/// </summary>
			public string GetMappingParameterName(MappingParameter parameter)
			{
				if (mappingParameters.TryGetValue(parameter, out string name))
				{
					return name; 
				}
				else if (mappingOptionParameters.TryGetValue(parameter, out name))
				{
					return name;
				}

				return SelveFen.UI.Export.Properties.LanguageText.ResourceManager.GetString("ExportFamilyMapping.ParameterName01");
			}

			public Dictionary<MappingParameter, string>.KeyCollection MappingKeys 
			{
				get { return mappingParameters.Keys; }
			}

			public Dictionary<MappingParameter, string>.KeyCollection MappingOptionKeys
			{
				get { return mappingOptionParameters.Keys; }
			}

			public bool IsSupportCategory(int categoryID) {
				return categoryFilterIDList.Contains(categoryID);
			}

			public bool IsSupportSweepType(GeometryTypes sweepType)
            {
				// None stands for no sweep filter, so every setting accepts it. Other values must
				// appear in geometryFilterList: Line always does, and Arc only when the setting
				// was registered with supportArcType.
				if (sweepType == GeometryTypes.None) return true;

				return geometryFilterList.Contains(sweepType);
			} 

			/// <summary>
			/// Returns the caption, so a list control that shows the setting displays its caption.
			/// </summary>
			public override string ToString()
            {
				return EntityTypeCaption; 
            }
		}
	}
}
