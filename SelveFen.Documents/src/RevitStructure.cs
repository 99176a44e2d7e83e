/*
 * Structures are polymorphic pieces of an element; each type serializes itself and supports move,
 * rotate and horizontal or vertical offsets. RevitStructures keeps them in a list and writes each
 * one as a type byte followed by its own data. Read uses that byte with CreateStructure to build
 * the right subclass before asking it to read its data.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.IO;

using DotCAD.Math;

namespace SelveFen.Documents
{
	public abstract class RevitStructure
	{
		public abstract StructureTypes StructureType
		{
			get;
		}

		public abstract void Read(BinaryReader reader, UInt32 version);

		public abstract void Write(BinaryWriter writer, UInt32 version);

		public abstract void Move(Point vector);

		public abstract void Rotate(Matrix matrix);

		public abstract void OffsetHorizontal(double range, Boolean moveProfile);

		public abstract void OffsetVertical(double range, Boolean moveProfile);

		public RevitStructure()
		{
		}

		public static RevitStructure CreateStructure(byte structureType)
		{
			return CreateStructure((StructureTypes)structureType);
		}

		/// <summary>
		/// For a member named Foo, the class is SelveFen.Documents.RevitFoo in the
		/// SelveFen.Documents assembly. None, an unknown class, a failed construction or a type
		/// that is not a RevitStructure all give null.
		/// </summary>
		public static RevitStructure CreateStructure(StructureTypes structureType)
		{
			if (structureType == StructureTypes.None)
			{
				return null;
			}

			RevitStructure structure = null;

			String AssemblyName = "SelveFen.Documents";
			String className = AssemblyName +
									".Revit" +
									structureType.ToString();

			structure = null;

			try
			{
				structure =
					AppDomain.CurrentDomain.CreateInstanceAndUnwrap(AssemblyName, className)
						as RevitStructure;
			}
			catch (Exception)
			{
				structure = null;
			}
			return structure;
		}
	}

	public class RevitStructures : IEnumerable
	{
		private List<RevitStructure> structures;

		public RevitStructures()
		{
			structures = new List<RevitStructure>();
		}

		public int Count
		{
			get
			{
				int result = structures.Count;

				GC.KeepAlive(this);

				return result;
			}
		}

		public virtual IEnumerator GetEnumerator()
		{
			IEnumerator result = structures.GetEnumerator();

			GC.KeepAlive(this);

			return result;
		}

		public void Add(RevitStructure structure)
		{
			structures.Add(structure);

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Removes every item whose runtime type equals the given type exactly, so subclasses are
		/// kept. Stepping i back rechecks the item that shifted into the removed slot.
		/// </summary>
		public void Remove(Type type)
		{
			for (int i = 0; i < structures.Count; i++)
			{
				if (structures[i].GetType() == type)
				{
					structures.RemoveAt(i);
					i--;
				}
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Removes only the first entry that is the same object reference.
		/// </summary>
		public void Remove(RevitStructure structure)
		{
			for (int i = 0; i < structures.Count; i++)
			{
				if (structures[i] == structure)
				{
					structures.RemoveAt(i);
					break;
				}
			}

			GC.KeepAlive(this);
		}

		public void Clear()
		{
			structures.Clear();

			GC.KeepAlive(this);
		}

		public void Read(BinaryReader reader, UInt32 version)
		{
			Int32 numStructures = reader.ReadInt32();
			if (0 < numStructures)
			{
				for (int i = 0; i < numStructures; i++)
				{
					Byte type = reader.ReadByte();
					RevitStructure structure = RevitStructure.CreateStructure((StructureTypes)type);
					structure.Read(reader, version);
					structures.Add(structure);
				}
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// The type byte must come before each structure's data, because Read picks the class from
		/// it before reading.
		/// </summary>
		public void Write(BinaryWriter writer, UInt32 version)
		{
			writer.Write(structures.Count);
			foreach (RevitStructure structure in structures)
			{
				writer.Write((byte)structure.StructureType);
				structure.Write(writer, version);
			}

			GC.KeepAlive(this);
		}

	}
}
