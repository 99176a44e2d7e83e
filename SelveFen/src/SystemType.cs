/*
 * Holds MEP system types, piping or mechanical by subclass, each with identifiers, a name, a
 * classification string and a parameter set serialised after the plain fields. The kind is not
 * written, so the caller picks the subclass before Read.
 */
using System;
using System.IO;

using DotMath = DotCAD.Math;

namespace SelveFen
{
	//--------------------------------------------------------------------------

	public abstract class RevitMEPSystemType
	{
		public RevitMEPSystemType()
		{
			this.parameters = new RevitParameters();
		}

		/// <summary>
		/// The setter replaces the instance that Read and Write use, so it must hold a non-null
		/// value before either is called.
		/// </summary>
		public RevitParameters Parameters
		{
			get { return this.parameters; }
			set { this.parameters = value; }
		}

		public override string ToString()
		{
			return this.Name;
		}

		public abstract RevitMEPSystemKinds MEPSystemKind { get; }

		public virtual void Read(BinaryReader reader, uint version)
		{
			this.ID = reader.ReadInt32();
			this.CategoryID = reader.ReadInt32();
			this.Name = reader.ReadString();
			this.SystemClassification = reader.ReadString();
			this.parameters.Read(reader, version);
		}

		public virtual void Write(BinaryWriter writer, uint version)
		{
			writer.Write(this.ID);
			writer.Write(this.CategoryID);
			// A null Name or SystemClassification is written as an empty string, so it comes back
			// as empty, not null, after a round trip.
			writer.Write(this.Name ?? string.Empty);
			writer.Write(this.SystemClassification ?? string.Empty);
			this.parameters.Write(writer, version);
		}

		//----------------------------------

		private RevitParameters parameters;

		//----------------------------------

		public int ID;
		public int CategoryID;
		public string Name;
		public string SystemClassification;
	}

	//--------------------------------------------------------------------------

	public class RevitPipingSystemType : RevitMEPSystemType
	{
		public override RevitMEPSystemKinds MEPSystemKind
		{
			get { return RevitMEPSystemKinds.PipingSystem; }
		}
	}

	//--------------------------------------------------------------------------

	public class RevitMechanicalSystemType : RevitMEPSystemType
	{
		public override RevitMEPSystemKinds MEPSystemKind
		{
			get { return RevitMEPSystemKinds.MechanicalSystem; }
		}
	}
}
