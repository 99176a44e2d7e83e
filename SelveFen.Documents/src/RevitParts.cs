/*
 * Defines part definitions that elements can share, plus a lookup of display names for
 * classification keys. BunruiGroupNameDictionary keeps three key-to-name maps chosen by
 * BunruiGroupType and serializes them as three count-prefixed blocks. RevitParts holds one part's
 * names, geometry, parameters, connectors, bounding box and per-sub-component geometry, and
 * decides whether two parts match. RevitPartsCollection indexes parts by ID and, through
 * AddToDictionary, groups them by family name and part name, so a part that matches an existing
 * one is counted again instead of stored twice.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.IO;

using DotCAD.Math;
using SelveFen.Geometries;

namespace SelveFen.Documents
{
	public class BunruiGroupNameDictionary
	{
		private Dictionary<string, string> purposeNames;
		private Dictionary<string, string> subsetNames;
		private Dictionary<string, string> partsNames;

		public BunruiGroupNameDictionary()
		{
			purposeNames = new Dictionary<string, string>();
			subsetNames = new Dictionary<string, string>();
			partsNames = new Dictionary<string, string>();
		}

		/// <summary>
		/// Each block is an Int32 count followed by that many key and name string pairs. A zero or
		/// negative count reads nothing more for that block, and a repeated key keeps the last name
		/// read.
		/// </summary>
		public void Read(BinaryReader reader, UInt32 version)
		{
			//目的物
			Int32 num型 = reader.ReadInt32();
			if (0 < num型)
			{
				for (int i = 0; i < num型; i++)
				{
					String key型 = reader.ReadString();
					String name型 = reader.ReadString();
					purposeNames[key型] = name型;
				}
			}

			//サブセット
			Int32 numサブセット = reader.ReadInt32();
			if (0 < numサブセット)
			{
				for (int i = 0; i < numサブセット; i++)
				{
					String keyサブセット = reader.ReadString();
					String nameサブセット = reader.ReadString();
					subsetNames[keyサブセット] = nameサブセット;
				}
			}

			//部品
			Int32 num部品 = reader.ReadInt32();
			if (0 < num部品)
			{
				for (int i = 0; i < num部品; i++)
				{
					String key部品 = reader.ReadString();
					String name部品 = reader.ReadString();
					partsNames[key部品] = name部品;
				}
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Blocks are written in the order Read expects: purpose names, then subset names, then
		/// part names.
		/// </summary>
		public void Write(BinaryWriter writer, UInt32 version)
		{
			//目的物
			writer.Write(purposeNames.Count);
			foreach (String key型 in purposeNames.Keys)
			{
				Calc.WriteString(writer, key型);
				Calc.WriteString(writer, purposeNames[key型]);
			}

			writer.Write(subsetNames.Count);
			foreach (String keyサブセット in subsetNames.Keys)
			{
				Calc.WriteString(writer, keyサブセット);
				Calc.WriteString(writer, subsetNames[keyサブセット]);
			}

			writer.Write(partsNames.Count);
			foreach (String key部品 in partsNames.Keys)
			{
				Calc.WriteString(writer, key部品);
				Calc.WriteString(writer, partsNames[key部品]);
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// A type other than Usage, SubSet or Parts is ignored, and an existing key has its name
		/// replaced.
		/// </summary>
		public void Add(BunruiGroupType type, String key, String name)
		{
			if (type == BunruiGroupType.Usage)
			{
				purposeNames[key] = name;
			}
			else if (type == BunruiGroupType.SubSet)
			{
				subsetNames[key] = name;
			}
			else if (type == BunruiGroupType.Parts)
			{
				partsNames[key] = name;
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Returns the key itself when the map has no entry or the type is not one of the three, so
		/// callers always get a string they can display.
		/// </summary>
		public String Get(BunruiGroupType type, String key)
		{
			String name = "";
			if (type == BunruiGroupType.Usage)
			{
				if (purposeNames.TryGetValue(key, out name))
				{
					GC.KeepAlive(this);
					return name;
				}
			}
			else if (type == BunruiGroupType.SubSet)
			{
				if (subsetNames.TryGetValue(key, out name))
				{
					GC.KeepAlive(this);
					return name;
				}
			}
			else if (type == BunruiGroupType.Parts)
			{
				if (partsNames.TryGetValue(key, out name))
				{
					GC.KeepAlive(this);
					return name;
				}
			}

			return key;
		}
	}

    public class RevitParts
    {
        public string UniqueID;

        public string ParentCategoryName;

        public string CategoryName;

        public string FamilyName;

        public string Name;

        public bool Mirrored;

        public int ID;

        public int Index;

        /// <summary>
        /// Counts how many additions RevitPartsCollection.AddToDictionary has matched to this part.
        /// It is set to 1 when the part is first stored.
        /// </summary>
        public int RefCount;

        public Box BoundingBox;

        private RevitGeometries geometries;

        private RevitParameters parameters;

		private RevitConnectors connectors;

		/// <summary>
		/// Holds geometry per named sub-component. IsSameGeometries compares it by key, and it is
		/// stored only from FileFormat.Version_3_2 on.
		/// </summary>
		private Dictionary<String, RevitGeometries> geometriesOfSubComponents;

        public RevitParts()
        {
			geometries = new RevitGeometries();
            parameters = new RevitParameters();
			connectors= new RevitConnectors();

			geometriesOfSubComponents = new Dictionary<string, RevitGeometries>();
        }

        public RevitGeometries Geometries
        {
            get
            {
                return geometries;
            }
        }

        public RevitParameters Parameters
        {
            get
            {
                return parameters;
            }
        }

        public RevitConnectors Connectors
        {
            get
            {
                return connectors;
            }
        }

        public Dictionary<String, RevitGeometries> GeometriesOfSubComponents
        {
            get
            {
                return geometriesOfSubComponents;
            }
        }

        /// <summary>
        /// Two parts match only when their category, family and part names and the mirrored flag
        /// are equal, both have the same set of sub-component names with near-equal geometry, and
        /// their main geometries are near-equal. The checks stop at the first difference. ID,
        /// Index, RefCount and UniqueID are not compared.
        /// </summary>
        public Boolean IsSameGeometries(RevitParts parts)
        {
            if (ParentCategoryName != parts.ParentCategoryName)
            {
                return false;
            }
            if (CategoryName != parts.CategoryName)
            {
                return false;
            }
            if (FamilyName != parts.FamilyName)
            {
                return false;
            }
            if (Name != parts.Name)
            {
                return false;
            }
			if (Mirrored != parts.Mirrored)
			{
				return false;
			}

			//子コンポーネントの数が等しくなければえめへん
			if (geometriesOfSubComponents.Count != parts.geometriesOfSubComponents.Count)
			{
                GC.KeepAlive(this);
                return false;
			}
			
			//子コンポーネント別ジオメトリがそれぞれ『ほぼ』一致してなければえめへん
			foreach (String key in geometriesOfSubComponents.Keys)
			{
				if (parts.geometriesOfSubComponents.ContainsKey(key) == false)
				{
                    GC.KeepAlive(this);
					return false;
				}
				if (geometriesOfSubComponents[key].IsNearGeometry(parts.geometriesOfSubComponents[key], true) == false)
				{
                    GC.KeepAlive(this);
					return false;
				}
			}

			connectors.IsNear(parts.connectors);

            Boolean result = geometries.IsNearGeometry(parts.geometries, true);

            GC.KeepAlive(this);
			return result;
        }

		//==========================================================================================
		public void SetRevitConnectors(RevitConnectors connectors)
		{
			this.connectors = connectors;
		}

        /// <summary>
        /// The layout is UniqueID (from Version_3), four name strings, the mirrored flag, ID,
        /// Index, RefCount, geometries and parameters. From Version_3 the bounding box and
        /// connectors follow, and from Version_3_2 a count of named sub-component geometry blocks.
        /// Write emits the same sequence.
        /// </summary>
        public void Read(BinaryReader reader, UInt32 version)
        {
            if (version >= FileFormat.Version_3)
            {
                UniqueID = reader.ReadString();
            }
            
            ParentCategoryName = reader.ReadString();
            CategoryName = reader.ReadString();
            FamilyName = reader.ReadString();
            Name = reader.ReadString();
            Mirrored = reader.ReadBoolean();
            ID = reader.ReadInt32();
            Index = reader.ReadInt32();
            RefCount = reader.ReadInt32();

            geometries.Read(reader, version);
            parameters.Read(reader, version);

            //バージョンが上がって境界も入った
            if (version >= FileFormat.Version_3)
            {
                // The box is stored as center, normal and vector points, followed by width, height
                // and depth.
                Point box_center = Calc.ReadPoint(reader);
                BoundingBox.Center = box_center ;
                
                Point box_normal = Calc.ReadPoint(reader);
                BoundingBox.Normal = box_normal;
                
                Point box_vector = Calc.ReadPoint(reader);
                BoundingBox.Vector = box_vector;

                BoundingBox.Width = reader.ReadDouble();
                BoundingBox.Height = reader.ReadDouble();
                BoundingBox.Depth = reader.ReadDouble();

                connectors.Read(reader, version);
            }

			if (version >= FileFormat.Version_3_2)
			{
				Int32 numComponents = reader.ReadInt32();

				// A repeated sub-component name keeps the last block read.
				if (0 < numComponents)
				{
					for (int i = 0; i < numComponents; i++)
					{
						String subComponentName = reader.ReadString();

						RevitGeometries subGeometries = new RevitGeometries();
						subGeometries.Read(reader, version);

						geometriesOfSubComponents[subComponentName] = subGeometries;
					}
				}
			}

            GC.KeepAlive(this);
        }

        public void Write(BinaryWriter writer, UInt32 version)
        {
            if (version >= FileFormat.Version_3)
            {
                Calc.WriteString(writer, UniqueID);
            }
            Calc.WriteString(writer, ParentCategoryName);
            Calc.WriteString(writer, CategoryName);
            Calc.WriteString(writer, FamilyName);
            Calc.WriteString(writer, Name);
            writer.Write(Mirrored);
            writer.Write(ID);
            writer.Write(Index);
            writer.Write(RefCount);

            geometries.Write(writer, version);
            parameters.Write(writer, version);

            //バージョンが上がって境界も入った
            if (version >= FileFormat.Version_3)
            {
                Calc.WritePoint(writer, BoundingBox.Center);
                Calc.WritePoint(writer, BoundingBox.Normal);
                Calc.WritePoint(writer, BoundingBox.Vector);

                writer.Write(BoundingBox.Width);
                writer.Write(BoundingBox.Height);
                writer.Write(BoundingBox.Depth);

                connectors.Write(writer, version);
            }

			if (version >= FileFormat.Version_3_2)
			{
				writer.Write(geometriesOfSubComponents.Count);

				foreach (String subComponentName in geometriesOfSubComponents.Keys)
				{
					Calc.WriteString(writer, subComponentName);

					geometriesOfSubComponents[subComponentName].Write(writer, version);
				}
			}

            GC.KeepAlive(this);
        }
    }

    /// <summary>
    /// Keeps two indexes over the same parts. items maps ID to part for lookup and enumeration,
    /// while dictionary maps family name to part name to the list of parts that AddToDictionary
    /// compares against.
    /// </summary>
    public class RevitPartsCollection : System.Collections.IEnumerable
    {
		//
		//	RevitPartsの辞書。ファミリ名をキーにRevitPartsのリストを作る。
		//

		// 辞書で使うRevitPartsのリスト　なぜか作用素つきの型を使えないので　きゃすとをこころける。
        class RevitPartsList : List<RevitParts>
        {}

		// 辞書で使うRevitPartsLsitの辞書　
        class RevitPartsListDictionary : Dictionary<String, RevitPartsList>
        {}

        private Dictionary<String, RevitPartsListDictionary> dictionary;


        private Dictionary<int, RevitParts> items;

        public RevitPartsCollection()
        {
            dictionary = new Dictionary<String, RevitPartsListDictionary>();
            items = new Dictionary<int, RevitParts>();
        }

        public int Count
        {
            get
            {
                int result = items.Count;

                GC.KeepAlive(this);

                return result;
            }
        }

        /// <summary>
        /// Returns null instead of throwing when no part has that ID.
        /// </summary>
        public RevitParts this[int id]
        {
            get
            {
                RevitParts parts = null;
                if (items.TryGetValue(id, out parts))
                {
                    GC.KeepAlive(this);

                    return parts;
                }

                return null;
            }
        }

        public virtual IEnumerator GetEnumerator()
        {
            IEnumerator result = items.Values.GetEnumerator();

            GC.KeepAlive(this);

            return result;
        }

        /// <summary>
        /// Stores the part under its current ID without touching the name dictionary or RefCount,
        /// so AddToDictionary will not find it when matching. Dictionary.Add throws if the ID is
        /// already in use.
        /// </summary>
        public void Add(RevitParts parts)
        {
            items.Add(parts.ID, parts);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Finds or creates the family bucket and the part-name bucket first. Unless alwaysNew is
        /// true, the first part in the bucket for which IsSameGeometries holds gets its RefCount
        /// raised and its ID returned, and the argument is not stored.
        /// </summary>
        public int AddToDictionary(RevitParts parts, Boolean alwaysNew)
        {
            RevitPartsList revitPartsList = null;

            RevitPartsListDictionary dicFamily = null;
            if (dictionary.TryGetValue(parts.FamilyName, out dicFamily) == false)
            {
                dicFamily = new RevitPartsListDictionary();
                dictionary[parts.FamilyName] = dicFamily;
            }

            revitPartsList = null;

            if (dicFamily.TryGetValue(parts.Name, out revitPartsList) == false)
            {
                revitPartsList = new RevitPartsList();
                dicFamily[parts.Name] = revitPartsList;
            }

            if (alwaysNew == false)
            {
                foreach (RevitParts itParts in revitPartsList)
                {
                    if (itParts.IsSameGeometries(parts))
                    {
                        itParts.RefCount++;
                        GC.KeepAlive(this);
                        return itParts.ID;
                    }
                }
            }

			// A new part without a UniqueID gets a fresh GUID string here.
			if (String.IsNullOrEmpty(parts.UniqueID))
			{
                System.Guid guid = System.Guid.NewGuid();
				parts.UniqueID = guid.ToString();
			}

            // Index is the position within the family-and-name bucket, and ID is one past the
            // current item count. For example, with 3 parts stored and 2 already in this bucket,
            // the new part gets Index 2 and ID 4. IDs stay unique only while every part is added
            // through this method.
            parts.Index = revitPartsList.Count;
            parts.ID = items.Count + 1;
            parts.RefCount = 1;

            revitPartsList.Add(parts);
            items.Add(parts.ID, parts);

            GC.KeepAlive(this);

            return parts.ID;
        }

        /// <summary>
        /// Default form that reuses a matching part when one exists.
        /// </summary>
        public int AddToDictionary(RevitParts parts)
        {
            return AddToDictionary(parts, false);
        }
    }
}
