/*
 * Builds a stored copy of a Revit family instance used as an MEP part. Initialize takes the family
 * ID and type ID and a sorted connector list from the element, then registers its type with
 * RevitContents. Read and Write stream the two IDs after the base class data.
 */
using System;
using System.Windows;
using System.IO;
using Autodesk.Revit.DB;
using DotCAD.Math;

namespace SelveFen
{
	/// <summary>   
    /// RevitMEPPartsInstance クラス。
	/// </summary>
	public class RevitMEPPartsInstance : RevitPartsInstance
	{
		/// <summary>
		/// Integer value of the family's element ID, set by Initialize or Read.
		/// </summary>
		public int MEPFamilyID;
		/// <summary>
		/// Integer value of the instance's type ID, taken from GetTypeId.
		/// </summary>
		public int MEPTypeID;

		public RevitMEPPartsInstance()
		{
		}

		public override ElementTypes ElementType
		{
			get { return ElementTypes.MEPPartsInstance; }
		}

		public override void Read(BinaryReader reader, uint version)
		{
			// Base data comes first, so Read and Write must keep the same
			// base-then-family-then-type order for a given version.
			base.Read(reader, version);
			MEPFamilyID = reader.ReadInt32();
			MEPTypeID = reader.ReadInt32();
		}

		public override void Write(BinaryWriter writer, uint version)
		{
			base.Write(writer, version);
			writer.Write(MEPFamilyID);
			writer.Write(MEPTypeID);
		}

		public override bool Initialize(Element sourceElement)
		{
			// Every failed check returns false before RevitContents is called, so a rejected
			// element registers no type.
			if (base.Initialize(sourceElement) == false)
			{
				return false;
			}

			FamilyInstance fi = sourceElement as FamilyInstance;
			if (fi == null)
			{
				return false;
			}

			if (fi.Symbol == null)
			{
				return false;
			}

			Family family = fi.Symbol.Family;
			if (family == null)
			{
				return false;
			}

			MEPFamilyID = family.Id.IntegerValue;
			MEPTypeID = fi.GetTypeId().IntegerValue;

			RevitConnectors rcs = RevitElement.GetRevitConnectors(sourceElement);

			this.connectors = rcs;
			rcs.Sort();
			// With three connectors whose second and third sizes are equal, the pair is ordered by
			// Point.Angle from connector 0, smaller first. For example, angles of 90 and 45 swap
			// them.
			if (this.connectors.Count == 3 && this.connectors[1].Size.Equals(this.connectors[2].Size))
			{
				double a1 = this.connectors[0].Point.Angle(this.connectors[1].Point);
				double a2 = this.connectors[0].Point.Angle(this.connectors[2].Point);
				if (a2 < a1)
				{
					this.connectors.Swap(1, 2);
				}
			}

			RevitContents.AddMEPElementType(fi.Symbol, fi);
			return true;
		}
	}
}
