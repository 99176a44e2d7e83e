/*
 * Holds Revit family-instance parts and a collection that merges matching parts into one shared
 * entry. A RevitParts carries identifying strings, counters and its own geometry and parameter
 * sets, and serialises them in a fixed field order through Read and Write. RevitPartsCollection
 * keeps every stored part in an ID-keyed map for lookup and enumeration. AddToDictionary also
 * groups parts by FamilyName, then Name, so a new part is compared only against parts in the same
 * group. When one of those matches, that part's RefCount goes up and its ID is returned, and the
 * new part is not stored.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace SelveFen
{
	//--------------------------------------------------------------------------

	public class RevitParts
    {
        public RevitParts()
        {
			this.geometries = new RevitGeometries();
			this.parameters = new RevitParameters();
		}

		public RevitGeometries Geometries
		{
			get { return this.geometries; }
		}

		public RevitParameters Parameters
		{
			get { return this.parameters; }
		}

		/// <summary>
		/// Returns false as soon as category, parent category, family, name or mirroring differ, so
		/// the geometry comparison runs only for parts that already agree on all five.
		/// </summary>
		public bool IsSameGeometries(RevitParts parts)
		{
			if (this.ParentCategoryName != parts.ParentCategoryName ||
				this.CategoryName != parts.CategoryName ||
				this.FamilyName != parts.FamilyName ||
				this.Name != parts.Name ||
                this.Mirrored != parts.Mirrored)
				return false;

			return this.geometries.IsNear(parts.geometries);
		}

		/// <summary>
		/// Fields are read in exactly the order Write emits them, with geometries and parameters
		/// last, so the two methods must change together.
		/// </summary>
		public void Read(BinaryReader reader, uint version)
        {
            this.ParentCategoryName = reader.ReadString();
            this.CategoryName = reader.ReadString();
            this.FamilyName = reader.ReadString();
            this.Name = reader.ReadString();
            this.Mirrored = reader.ReadBoolean();
            this.ID = reader.ReadInt32();
            this.Index = reader.ReadInt32();
            this.RefCount = reader.ReadInt32();
			this.geometries.Read(reader, version);
			this.parameters.Read(reader, version);
		}

        /// <summary>
        /// BinaryWriter.Write(string) throws on null, so all four name strings must be set before
        /// writing.
        /// </summary>
        public void Write(BinaryWriter writer, uint version)
        {
            writer.Write(this.ParentCategoryName);
            writer.Write(this.CategoryName);
            writer.Write(this.FamilyName);
            writer.Write(this.Name);
            writer.Write(this.Mirrored);
            writer.Write(this.ID);
            writer.Write(this.Index);
            writer.Write(this.RefCount);
			this.geometries.Write(writer, version);
			this.parameters.Write(writer, version);
		}

		//----------------------------------

		private RevitGeometries geometries;
		private RevitParameters parameters;

		//----------------------------------

		public string ParentCategoryName;
        public string CategoryName;
        public string FamilyName;
        public string Name;
        public bool Mirrored;
        public int ID;
        public int Index;
        public int RefCount;
    }

    //--------------------------------------------------------------------------

    public class RevitPartsCollection : System.Collections.IEnumerable
	{
		private class RevitPartsList : List<RevitParts>
		{
		}

		private class RevitPartsListDictionary : Dictionary<string, RevitPartsList>
		{
		}

		//----------------------------------

		public RevitPartsCollection()
		{
			this.dictionary = new Dictionary<string, RevitPartsListDictionary>();
			this.items = new Dictionary<int, RevitParts>();
		}

        public int Count
        {
            get { return this.items.Count; }
        }

        /// <summary>
        /// A missing ID yields null instead of throwing.
        /// </summary>
        public RevitParts this[int id]
        {
            get
            {
                RevitParts parts = null;

                if (this.items.TryGetValue(id, out parts))
                    return parts;

                return null;
            }
        }

        public virtual System.Collections.IEnumerator GetEnumerator()
        {
            return ((IEnumerable<RevitParts>)this.items.Values).GetEnumerator();
        }

        public void Add(RevitParts parts)
        {
            // Stores by ID without touching the family/name grouping, so parts added here are
            // never candidates for merging in AddToDictionary; Dictionary.Add throws if the ID is
            // already present.
            this.items.Add(parts.ID, parts);
        }

        public int AddToDictionary(RevitParts parts)
        {
            RevitPartsListDictionary partsListDictionary = null;

            if (!this.dictionary.TryGetValue(parts.FamilyName, out partsListDictionary))
            {
                partsListDictionary = new RevitPartsListDictionary();
                this.dictionary[parts.FamilyName] = partsListDictionary;
            }

            RevitPartsList partsList = null;

            if (!partsListDictionary.TryGetValue(parts.Name, out partsList))
            {
                partsList = new RevitPartsList();
                partsListDictionary[parts.Name] = partsList;
            }

            foreach (RevitParts item in partsList)
            {
                if (item.IsSameGeometries(parts))
                {
                    item.RefCount++;
                    return item.ID;
                }
            }

            // Index is the part's position within its family/name list, and the ID is one past the
            // current total: with three parts stored and one already under this name, the new part
            // gets ID 4 and Index 1.
            parts.Index = partsList.Count;
            parts.ID = this.items.Count + 1;
            parts.RefCount = 1;
            partsList.Add(parts);
            this.items.Add(parts.ID, parts);

            return parts.ID;
        }

        //----------------------------------

        private Dictionary<string, RevitPartsListDictionary> dictionary;
        private Dictionary<int, RevitParts> items;
	}
}
