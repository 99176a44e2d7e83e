/*
 * Keeps an ordered list of structures and streams it as a count, followed for each item by its
 * type byte and its own data. Read uses that type byte to recreate each item through
 * CreateStructure before reading the item's fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using DotCAD.Math;

namespace SelveFen
{
	public class RevitStructures : IEnumerable
	{
		private List<RevitStructure> structures;
		
		public RevitStructures()
		{
			structures = new List<RevitStructure>();
		}
		
		public int Count {
			get { return structures.Count; }
		}
		
		public virtual IEnumerator GetEnumerator()
		{
			return (IEnumerator)structures.GetEnumerator();
		}
		
		public void Add(RevitStructure structure)
		{
			structures.Add(structure);
		}
		
		public void Remove(Type type)
		{
			// Matches the exact runtime type only, so removing RevitSwept leaves RevitHaunch items
			// in place. i is stepped back to recheck the slot that shifted in after a removal.
			for(int i = 0; i < structures.Count; i++) {
				if (structures[i].GetType() == type) {
					structures.RemoveAt(i); i--;
				}
			}
		}

		public void Remove(RevitStructure structure)
		{
			// Removes only the first item that is the same reference.
			for (int i = 0; i < structures.Count; i++) {
				if (structures[i] == structure) {
					structures.RemoveAt(i);
					break;
				}
			}
		}
		
		public void Clear()
		{
			structures.Clear();
		}

		public void Read(BinaryReader reader, uint version)
		{
			RevitStructure curveObj;
			int count = reader.ReadInt32();
			if (0 < count) {
				do
				{
					byte curveType = reader.ReadByte();
					curveObj = RevitStructure.CreateStructure((StructureTypes)curveType);
					curveObj.Read(reader, version);
					structures.Add(curveObj);
				}
				while(--count > 0);
			}
		}

		public void Write(BinaryWriter writer, uint version)
		{
			writer.Write(structures.Count);
			foreach (RevitStructure structure in structures)
			{
				writer.Write((byte)structure.StructureType);
				structure.Write(writer, version);
			}
		}
		
	}
	
}
