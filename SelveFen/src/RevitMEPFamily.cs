/*
 * Serialises an MEP family description: identifiers, name, part type, a map from index to type
 * name, a map from index to lists of candidate strings, and a list of PropertyInfo records. Read
 * and Write walk the same sections in the same order, each collection preceded by its Int32 count,
 * so the stream layout is fixed by the pair together.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace SelveFen
{
	//--------------------------------------------------------------------------

	public class RevitMEPFamily
	{
		public RevitMEPFamily()
		{
			this.typeNames = new Dictionary<int, string>();
			this.propertyCandidates = new Dictionary<int, List<string>>();
			this.propertyInfos = new List<RevitMEPFamily.PropertyInfo>();
		}

		public Dictionary<int, string> TypeNames
		{
			get { return this.typeNames; }
		}

		public Dictionary<int, List<string>> PropertyCandidates
		{
			get { return this.propertyCandidates; }
		}

		public List<RevitMEPFamily.PropertyInfo> PropertyInfos
		{
			get { return this.propertyInfos; }
		}

		public override string ToString()
		{
			return this.Name;
		}

		/// <summary>
		/// Entries are added to the existing collections without clearing them, so reading into a
		/// used instance merges with what is already there, and a repeated index replaces the
		/// earlier value.
		/// </summary>
		public virtual void Read(BinaryReader reader, uint version)
		{
			this.ID = reader.ReadInt32();
			this.CategoryID = reader.ReadInt32();
			this.Name = reader.ReadString();
			this.PartType = reader.ReadString();

			int count1 = reader.ReadInt32();

			for (int i = 0; i < count1; i++)
			{
				int index = reader.ReadInt32();
				string name = reader.ReadString();

				this.typeNames[index] = name;
			}

			int count2 = reader.ReadInt32();

			for (int i = 0; i < count2; i++)
			{
				int index = reader.ReadInt32();
				int count3 = reader.ReadInt32();

				List<string> candidates = new List<string>();

				for (int j = 0; j < count3; j++)
				{
					string name = reader.ReadString();
					candidates.Add(name);
				}

				this.propertyCandidates[index] = candidates;
			}

			int count4 = reader.ReadInt32();

			for (int i = 0; i < count4; i++)
			{
				var propertyInfo = new RevitMEPFamily.PropertyInfo();
				propertyInfo.Read(reader, version);
				this.propertyInfos.Add(propertyInfo);
			}
		}

		public virtual void Write(BinaryWriter writer, uint version)
		{
			writer.Write(this.ID);
			writer.Write(this.CategoryID);
			writer.Write(this.Name);
			writer.Write(this.PartType);

			// Key order follows dictionary enumeration, and Read stores each pair by its index, so
			// that order does not matter; for example {0:"A", 2:"B"} is written as 2, 0, "A", 2,
			// "B".
			writer.Write(this.typeNames.Count);

			foreach (int index in this.typeNames.Keys)
			{
				writer.Write(index);
				writer.Write(this.typeNames[index]);
			}

			writer.Write(this.propertyCandidates.Count);

			foreach (int index in this.propertyCandidates.Keys)
			{
				writer.Write(index);

				var candidates = this.propertyCandidates[index];
				// Each candidate list carries its own count, so lists of different lengths,
				// including empty ones, round-trip.
				writer.Write(candidates.Count);

				foreach (string name in candidates)
					writer.Write(name);
			}

			writer.Write(this.propertyInfos.Count);

			for (int i = 0; i < this.propertyInfos.Count; i++)
				this.propertyInfos[i].Write(writer, version);
		}

		//----------------------------------

		private Dictionary<int, string> typeNames;
		private Dictionary<int, List<string>> propertyCandidates;
		private List<RevitMEPFamily.PropertyInfo> propertyInfos;

		//----------------------------------

		public int ID;
		public int CategoryID;
		public string Name;
		public string PartType;

		//----------------------------------

		public class PropertyInfo
		{
			public void Read(BinaryReader reader, uint version)
			{
				this.Group = reader.ReadString();
				this.Name = reader.ReadString();
				this.FamilyID = reader.ReadInt32();
				this.CandidateCategoryID = reader.ReadInt32();
				this.IsShared = reader.ReadBoolean();
				this.IsReadOnly = reader.ReadBoolean();
			}

			public void Write(BinaryWriter writer, uint version)
			{
				writer.Write(this.Group);
				writer.Write(this.Name);
				writer.Write(this.FamilyID);
				writer.Write(this.CandidateCategoryID);
				writer.Write(this.IsShared);
				writer.Write(this.IsReadOnly);
			}

			public string Group;
			public string Name;
			public int FamilyID;
			public int CandidateCategoryID;
			public bool IsShared;
			public bool IsReadOnly;
		}
	}
}
