/*
 * Base for every element stored in the binary document. It holds identity and display fields plus
 * four owned sub-collections (structures, geometries, parameters, connectors), which the
 * constructor creates empty and Read fills. Read and Write walk the same fields in the same order,
 * and version checks decide which blocks exist, so the reader must be given the version the writer
 * used. Move and Rotate pass the transform on to every geometry, structure and connector. The
 * static CreateRevitElement overloads build a concrete subclass by reflection from an ElementTypes
 * value.
 */
using System;

using System.IO;

using DotCAD.Math;
using SelveFen.Geometries;

namespace SelveFen.Documents
{
	public abstract class RevitElement
	{
		public string ElementClassName;

		public int ID;

		public int CategoryID;

		public int LevelID;

		public int LayerID;

		public UInt32 MaterialColor;

		public String FamilyName;

		public String TypeName;

		public String UniqueID;

		public String SyrarioGuid;

		protected RevitStructures structures;

		protected RevitGeometries geometries;

		protected RevitParameters parameters;

		protected RevitConnectors connectors;

		public abstract ElementTypes ElementType
		{
			get;
		}

		public RevitElement()
		{
			structures = new RevitStructures();
			geometries = new RevitGeometries();
			parameters = new RevitParameters();
			connectors = new RevitConnectors();
		}

		public RevitStructures Structures
		{
			get
			{
				return structures;
			}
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

		public virtual Boolean Is2D
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Looks up the Identification.ExternalID parameter and converts its text to an unsigned
		/// number. An element without that parameter reports 0, so 0 also stands for absent.
		/// </summary>
		public UInt32 SyrarioExternalID
		{
			get
			{
				RevitParameter parameter = parameters["Identification.ExternalID"];
				if (parameter != null)
				{
					UInt32 returnValue = DotCAD.Math.StringConvert.ToUInt32(parameter.Value);
					GC.KeepAlive(this);
					return returnValue;					
				}

				GC.KeepAlive(this);
				return 0;
			}
		}

		public UInt32 SyrarioEntityID
		{
			get
			{
				RevitParameter parameter = parameters["Identification.ID"];
				if (parameter != null)
				{
					UInt32 returnValue = DotCAD.Math.StringConvert.ToUInt32(parameter.Value);
					GC.KeepAlive(this);
					return returnValue;
				}

				GC.KeepAlive(this);
				return 0;
			}
		}

		/// <summary>
		/// Returns true as soon as one geometry is a RevitPolygonMesh or a subclass of it, because
		/// IsInstanceOfType accepts derived types. An element with no geometries returns false.
		/// </summary>
		public Boolean ContainsSolid()
		{
			foreach (RevitGeometry geometry in geometries)
			{
				if (typeof(RevitPolygonMesh).IsInstanceOfType(geometry))
				{
					GC.KeepAlive(this);
					return true;
				}
			}
			
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// The field order here must match Write exactly. The layer ID and the family, type and
		/// GUID strings exist only from their format versions on, and older streams leave those
		/// fields at their defaults.
		/// </summary>
		public virtual void Read(BinaryReader reader, UInt32 version)
		{
			ElementClassName = reader.ReadString();
			ID = reader.ReadInt32();
			CategoryID = reader.ReadInt32();
			LevelID = reader.ReadInt32();

			//レイヤが追加された
			if (version >= FileFormat.Version_3)
			{
				LayerID = reader.ReadInt32();
			}

			MaterialColor = reader.ReadUInt32();

			//ファミリ名、タイプ名、GUIDが追加された
			if (version >= FileFormat.Version_4)
			{
				FamilyName = reader.ReadString();
				TypeName = reader.ReadString();
				SyrarioGuid = reader.ReadString();
			}

			structures.Read(reader, version);

			geometries.Read(reader, version);

			parameters.Read(reader, version);

			// UniqueID and the connector block exist only from format version 2 on. They come
			// after the parameters, so the three collections must be read first.
			if (version >= 2)
			{
				UniqueID = reader.ReadString();
				connectors.Read(reader, version);
			}

			GC.KeepAlive(this);
		}

		public virtual void Write(BinaryWriter writer, UInt32 version)
		{
			Calc.WriteString(writer, ElementClassName);
			writer.Write(ID);
			writer.Write(CategoryID);
			writer.Write(LevelID);

			//レイヤが追加された
			if (version >= FileFormat.Version_3)
			{
				writer.Write(LayerID);
			}

			writer.Write(MaterialColor);

			//ファミリ名、タイプ名、GUIDが追加された
			if (version >= FileFormat.Version_4)
			{
				Calc.WriteString(writer, FamilyName);
				Calc.WriteString(writer, TypeName);
				Calc.WriteString(writer, SyrarioGuid);
			}

			structures.Write(writer, version);

			geometries.Write(writer, version);

			parameters.Write(writer, version);

			if (version >= 2)
			{
				Calc.WriteString(writer, UniqueID);
				connectors.Write(writer, version);
			}

			GC.KeepAlive(this);
		}

		//---------------------------------------------------------------------------------------
		public virtual void Move(Point vector)
		{
			// Geometry, structures and connectors are moved by the same vector so that they stay
			// aligned with one another.
			foreach (RevitGeometry geometry in geometries)
			{
				geometry.Move(vector);
			}

			foreach (RevitStructure structure in structures)
			{
				structure.Move(vector);
			}

			foreach (RevitConnector connector in connectors)
			{
				connector.Move(vector);
			}
			
			GC.KeepAlive(this);
		}

		public virtual void Rotate(Matrix matrix)
		{
			foreach (RevitGeometry geometry in geometries)
			{
				geometry.Rotate(matrix);
			}

			foreach (RevitStructure structure in structures)
			{
				structure.Rotate(matrix);
			}

			foreach (RevitConnector connector in connectors)
			{
				connector.Rotate(matrix);
			}
			
			GC.KeepAlive(this);
		}

		public static RevitElement CreateRevitElement(byte elementType, Int32 id)
		{
			RevitElement element = CreateRevitElement((ElementTypes)elementType);
			if (element != null)
			{
				element.ID = id;
			}

			return element;
		}

		public static RevitElement CreateRevitElement(ElementTypes elementType, Int32 id)
		{
			RevitElement element = CreateRevitElement(elementType);
			if (element != null)
			{
				element.ID = id;
			}

			return element;
		}

		public static RevitElement CreateRevitElement(byte elementType)
		{
			return CreateRevitElement((ElementTypes)elementType);
		}

		/// <summary>
		/// ElementTypes.None returns null without using reflection. For a member named Foo, the
		/// class looked up is SelveFen.Elements.RevitFoo in the SelveFen.Elements assembly. A byte
		/// outside the enum converts to its digits, so no matching class is found.
		/// </summary>
		public static RevitElement CreateRevitElement(ElementTypes elementType)
		{
			if (elementType == ElementTypes.None)
			{
				return null;
			}

			RevitElement element = null;

			String AssemblyName = "SelveFen.Elements";
			String className =	AssemblyName +
								".Revit" +
								elementType.ToString();

			element = null;

			// Any load or construction failure, and any created object that is not a RevitElement,
			// leaves the result null, so callers must test for null.
			try
			{
				element =
					AppDomain.CurrentDomain.CreateInstanceAndUnwrap(AssemblyName, className)
						as RevitElement;
			}
			catch (Exception)
			{
				element = null;
			}

			return element;
		}
	}
}
