/*
 * Defines MEP systems whose kind is fixed by subclass: piping, mechanical and electrical systems
 * share an ID, a system type ID and a name, and the electrical one adds a system-type string. The
 * kind itself is never written to the stream, so a reader must already know which subclass to
 * construct before calling Read.
 */
using System;
using System.IO;

using DotMath = DotCAD.Math;

namespace SelveFen
{
	//--------------------------------------------------------------------------

	public abstract class RevitMEPSystem
	{
		public abstract RevitMEPSystemKinds MEPSystemKind { get; }

		public virtual void Read(BinaryReader reader, uint version)
		{
			this.ID = reader.ReadInt32();
			this.SystemTypeID = reader.ReadInt32();
			this.Name = reader.ReadString();
		}

		public virtual void Write(BinaryWriter writer, uint version)
		{
			writer.Write(this.ID);
			writer.Write(this.SystemTypeID);
			writer.Write(this.Name);
		}

		//----------------------------------

		public int ID;
		public int SystemTypeID;
		public string Name;
	}

	//--------------------------------------------------------------------------

	public class RevitPipingSystem : RevitMEPSystem
	{
		public override RevitMEPSystemKinds MEPSystemKind
		{
			get { return RevitMEPSystemKinds.PipingSystem; }
		}
	}

	//--------------------------------------------------------------------------

	public class RevitMechanicalSystem : RevitMEPSystem
	{
		public override RevitMEPSystemKinds MEPSystemKind
		{
			get { return RevitMEPSystemKinds.MechanicalSystem; }
		}
	}

	//--------------------------------------------------------------------------

	public class RevitElectricalSystem : RevitMEPSystem
	{
		public override RevitMEPSystemKinds MEPSystemKind
		{
			get { return RevitMEPSystemKinds.ElectricalSystem; }
		}

		/// <summary>
		/// Base fields come first and the extra string follows, matching Write, so an electrical
		/// record is one string longer than the other kinds.
		/// </summary>
		public override void Read(BinaryReader reader, uint version)
		{
			base.Read(reader, version);
			this.ElectricalSystemType = reader.ReadString();
		}

		public override void Write(BinaryWriter writer, uint version)
		{
			base.Write(writer, version);
			writer.Write(this.ElectricalSystemType);
		}

		//----------------------------------

		public string ElectricalSystemType;
	}
}
