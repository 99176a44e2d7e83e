/*
 * Collects data exported from a Revit project and writes it to a binary file. RevitFile gathers
 * the project location, the string-valued project parameters, a table of built-in category names
 * and RevitContents objects keyed by ID, and Save streams them out. The file begins with an
 * uncompressed header text and version number, followed by a GZip-compressed body. In that body
 * each class writes its fields through Write(BinaryWriter, version), and where a Read exists it
 * reads them back in the same order. The version decides which fields are present, so writer and
 * reader must agree on it. RevitConnectors keeps connectors by ID together with a separate
 * ordering that can be sorted by position along a vector or by flow direction and size.
 */
using Autodesk.Revit.DB;
using DotCAD.Math;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using Point = DotCAD.Math.Point;

namespace SelveFen
{
	public class RevitFile
	{
		/// <summary>
		/// Save writes this same literal text uncompressed at the start of the file, ahead of the
		/// version number.
		/// </summary>
		public const string FileFormatHeader = "SyrarioLink FromRevit Format";
		/// <summary>
		/// Equals the threshold Save compares against: from this version on, the compressed body
		/// starts with the category table, location, project information and contents count, and
		/// each contents is preceded by its ID.
		/// </summary>
		public const int EnabledReadFileVersion = 513;

		public RevitFile()
		{
			contentsDictionary = new Dictionary<int, RevitContents>();
			projectInformation = new RevitParameters();
			idOfBuiltInCategories = new Dictionary<string, int>();
			builtInCategoryOfIDs = new Dictionary<int, string>();
			// Fills both lookups from every BuiltInCategory name. If two names share one numeric
			// value, the name enumerated later replaces the earlier one in builtInCategoryOfIDs,
			// while both names stay in idOfBuiltInCategories.
			foreach (BuiltInCategory category in Enum.GetValues(typeof(BuiltInCategory)))
			{
				string s = category.ToString();
				int id = (int)category;
				idOfBuiltInCategories[s] = (int)category;
				builtInCategoryOfIDs[(int)category] = s;
			}
		}

		/// <summary>
		/// Returns an empty string, not null, for an ID that has no built-in category name.
		/// </summary>
		public string get_BuiltInCategory(int categoryID)
		{
			string builtInCategory;
			if (!builtInCategoryOfIDs.TryGetValue(categoryID, out builtInCategory))
			{
				return "";
			}
			return builtInCategory;
		}

		/// <summary>
		/// Returns 0 when the name is not a BuiltInCategory name.
		/// </summary>
		public int get_CategoryID(string builtInCategory)
		{
			int categoryID;
			if (!idOfBuiltInCategories.TryGetValue(builtInCategory, out categoryID))
			{
				return 0;
			}
			return categoryID;
		}

		public uint LoadFileFormatVersion
		{
			get
			{
				return loadFileFormatVersion;
			}
		}

		public uint SaveFileFormatVersion
		{
			get
			{
				return saveFileFormatVersion;
			}
		}

		public Point ProjectLocation
		{
			get
			{
				return projectLocation;
			}
		}

		public double Latitude
		{
			get
			{
				return latitude;
			}
		}

		public double Longitude
		{
			get
			{
				return longitude;
			}
		}

		public double Elevation
		{
			get
			{
				return elevation;
			}
		}

		public double Direction
		{
			get
			{
				return direction;
			}
		}

		public Dictionary<int, RevitContents>.KeyCollection Keys
		{
			get
			{
				return contentsDictionary.Keys;
			}
		}

		public Dictionary<int, RevitContents>.ValueCollection Values
		{
			get
			{
				return contentsDictionary.Values;
			}
		}

		/// <summary>
		/// Returns null instead of throwing when no contents has been added under the given ID.
		/// </summary>
		[IndexerName("Contents")]
		public RevitContents this[int contentsId]
		{
			get
			{
				RevitContents value = null;
				if (!contentsDictionary.TryGetValue(contentsId, out value))
				{
					return null;
				}
				return value;
			}
		}

		public RevitParameters ProjectInformation
		{
			get
			{
				return projectInformation;
			}
		}

		/// <summary>
		/// Leaves the stored location fields unchanged when the document, its active project
		/// location or its project position is null. The three site fields also stay unchanged when
		/// there is no site location.
		/// </summary>
		public void SetLocation(Document document)
		{
			if (document != null && document.ActiveProjectLocation != null)
			{
				// Takes the shared-coordinate position of the internal origin, which gives the
				// project's offset and rotation.
				ProjectPosition projectPos = document.ActiveProjectLocation.get_ProjectPosition(new XYZ(0, 0, 0));
				if (projectPos != null)
				{
					// Revit's internal lengths are in feet, and ToMillimeter converts them; for
					// example, an east-west offset of 10 ft becomes 3048 mm.
					double num = projectPos.EastWest * 304.8;
					double num2 = projectPos.NorthSouth * 304.8;
					double num3 = projectPos.Elevation * 304.8;
					projectLocation = new Point(num, num2, num3);
					direction = Angle.ToDegree(projectPos.Angle);
					SiteLocation siteLocation = document.ActiveProjectLocation.SiteLocation;
					if (siteLocation != null)
					{
						latitude = Angle.Revise(Angle.ToDegree(siteLocation.Latitude));
						longitude = Angle.Revise(Angle.ToDegree(siteLocation.Longitude));
						elevation = siteLocation.Elevation * 304.8;
					}
				}
			}
		}

		/// <summary>
		/// Replaces projectInformation with a fresh list built from the project's ordered
		/// parameters. Only parameters that have a definition, store a string and have a non-empty
		/// name are kept.
		/// </summary>
		public void SetProjectInformation(Document document)
		{
			ProjectInfo projInfo = document.ProjectInformation;
			if (projInfo != null)
			{
				RevitParameters parameters = new RevitParameters();
				using (IEnumerator<Parameter> enumerator = projInfo.GetOrderedParameters().GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						Parameter item = enumerator.Current;
						if (item.Definition != null && item.StorageType == StorageType.String)
						{
							RevitParameter p = new RevitParameter();
							p.BuiltInParameterGroup = item.Definition.ParameterGroup.ToString();
							p.Group = LabelUtils.GetLabelFor(item.Definition.ParameterGroup);
							p.Name = item.Definition.Name;
							// Prefers the formatted value and falls back to the raw string when
							// that is empty. A null value is stored as an empty string, because
							// RevitParameter.Write passes each string field to BinaryWriter.Write.
							string value = item.AsValueString();
							p.Value = value;
							if (string.IsNullOrEmpty(value))
							{
								p.Value = item.AsString();
							}
							if (p.Value == null)
							{
								p.Value = "";
							}
							if (string.IsNullOrEmpty(p.BuiltInParameterGroup))
							{
								p.BuiltInParameterGroup = "";
							}
							if (!string.IsNullOrEmpty(p.Name))
							{
								parameters.Add(p);
							}
						}
					}
				}
				// Assigned only when ProjectInformation is not null; otherwise the earlier
				// parameter list is kept.
				projectInformation = parameters;
			}
		}

		/// <summary>
		/// A contents with an ID that is already present replaces the earlier entry.
		/// </summary>
		public void AddContents(RevitContents contents)
		{
			contentsDictionary[contents.ContentsID] = contents;
		}

		public void Save(string filename, uint version)
		{
			// Adds up element counts and parts-collection counts over all contents and hands the
			// total to the progress dialog before any writing starts. For example, two contents
			// with 5 elements and 2 parts each give 14.
			int num = 0;
			int num2 = 0;
			using (Dictionary<int, RevitContents>.ValueCollection.Enumerator enumerator = contentsDictionary.Values.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					RevitContents current = enumerator.Current;
					num += current.Elements.Count;
					num2 += current.PartsCollectionCount;
				}
			}
			ExportProgressDialog.SetSection(3, num2 + num);
			// The header and version go to the file stream uncompressed. The GZip stream is opened
			// with leaveOpen true, so closing it flushes the compressed body without closing
			// fileStream, which is then closed separately.
			FileStream fileStream = new FileStream(filename, FileMode.Create, FileAccess.Write);
			BinaryWriter binaryWriter = new BinaryWriter(fileStream);
			binaryWriter.Write("SyrarioLink FromRevit Format");
			binaryWriter.Write(version);
			GZipStream output = new GZipStream(fileStream, CompressionMode.Compress, true);
			BinaryWriter binaryWriter2 = new BinaryWriter(output);
			if (version >= 513u)
			{
				// Writes the category table as a count followed by (ID, name) pairs, in dictionary
				// enumeration order.
				binaryWriter2.Write(builtInCategoryOfIDs.Count);
				using (Dictionary<int, string>.KeyCollection.Enumerator enumerator2 = builtInCategoryOfIDs.Keys.GetEnumerator())
				{
					while (enumerator2.MoveNext())
					{
						int current2 = enumerator2.Current;
						binaryWriter2.Write(current2);
						binaryWriter2.Write(builtInCategoryOfIDs[current2]);
					}
				}
				RevitPrimitive.WritePoint(binaryWriter2, projectLocation);
				binaryWriter2.Write(latitude);
				binaryWriter2.Write(longitude);
				binaryWriter2.Write(elevation);
				binaryWriter2.Write(direction);
				projectInformation.Write(binaryWriter2, version);
				// The contents count is written only in this branch. For versions below 513, a
				// reader has no count to go by.
				binaryWriter2.Write(contentsDictionary.Count);
			}
			using (Dictionary<int, RevitContents>.KeyCollection.Enumerator enumerator3 = contentsDictionary.Keys.GetEnumerator())
			{
				while (enumerator3.MoveNext())
				{
					int current3 = enumerator3.Current;
					RevitContents revitContents = contentsDictionary[current3];
					// Each contents ID precedes its data only for version 513 and above, matching
					// the count written above.
					if (version >= 513u)
					{
						binaryWriter2.Write(current3);
					}
					// Registers each contents through the static RevitContents.SetCurrentContents
					// immediately before that contents writes itself.
					RevitContents.SetCurrentContents(revitContents);
					revitContents.Write(binaryWriter2, version);
					// For version 2 or lower, the loop stops after the first contents in
					// enumeration order, so only one contents is written.
					if (version <= 2u)
					{
						break;
					}
				}
			}
			output.Close();
			fileStream.Close();
		}

		public const double ToMillimeter = 304.8;

		/// <summary>
		/// Name-to-ID and ID-to-name lookups built once in the constructor; the second is also the
		/// table Save writes.
		/// </summary>
		private Dictionary<string, int> idOfBuiltInCategories;

		private Dictionary<int, string> builtInCategoryOfIDs;

		/// <summary>
		/// Keyed by RevitContents.ContentsID through AddContents; Save writes the entries in this
		/// dictionary's enumeration order.
		/// </summary>
		private Dictionary<int, RevitContents> contentsDictionary;

		private uint loadFileFormatVersion;

		private uint saveFileFormatVersion;

		private Point projectLocation;

		private double latitude;

		private double longitude;

		private double elevation;

		private double direction;

		private RevitParameters projectInformation;
	}

	public class RevitParameter
	{
		public void Read(BinaryReader reader, uint version)
		{
			// BuiltInParameterGroup appears in the stream only from version 2 on. Read and Write
			// must use the same version and field order, or every later string shifts.
			if (version >= 2u)
			{
				BuiltInParameterGroup = reader.ReadString();
			}
			Group = reader.ReadString();
			Name = reader.ReadString();
			Value = reader.ReadString();
		}

		public void Write(BinaryWriter writer, uint version)
		{
			if (version >= 2u)
			{
				writer.Write(BuiltInParameterGroup);
			}
			writer.Write(Group);
			writer.Write(Name);
			writer.Write(Value);
		}

		public string BuiltInParameterGroup;

		public string Group;

		public string Name;

		public string Value;
	}

	public class RevitParameters : IEnumerable
	{
		public RevitParameters()
		{
			parameters = new List<RevitParameter>();
		}

		public virtual IEnumerator GetEnumerator()
		{
			return parameters.GetEnumerator();
		}

		public void Add(RevitParameter parameter)
		{
			parameters.Add(parameter);
		}

		public void Read(BinaryReader reader, uint version)
		{
			// Count-prefixed list. A count of zero or less reads nothing, and read parameters are
			// appended to any already held rather than replacing them.
			int num = reader.ReadInt32();
			if (0 < num)
			{
				for (int i = num; i > 0; i--)
				{
					RevitParameter revitParameter = new RevitParameter();
					revitParameter.Read(reader, version);
					parameters.Add(revitParameter);
				}
			}
		}

		public void Write(BinaryWriter writer, uint version)
		{
			writer.Write(parameters.Count);
			using (List<RevitParameter>.Enumerator enumerator = parameters.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					enumerator.Current.Write(writer, version);
				}
			}
		}

		private List<RevitParameter> parameters;
	}

	/// <summary>
	/// Stores just two numbers. Inside, W and Size1 all read and write size1, and Outsize, H and
	/// Size2 all read and write size2, so round and rectangular sizes share the same storage.
	/// </summary>
	public class RevitConnectorSize
	{
		public double Inside
		{
			get
			{
				return size1;
			}
			set
			{
				size1 = value;
			}
		}

		public double Outsize
		{
			get
			{
				return size2;
			}
			set
			{
				size2 = value;
			}
		}

		public double W
		{
			get
			{
				return size1;
			}
			set
			{
				size1 = value;
			}
		}

		public double H
		{
			get
			{
				return size2;
			}
			set
			{
				size2 = value;
			}
		}

		public double Size1
		{
			get
			{
				return size1;
			}
			set
			{
				size1 = value;
			}
		}

		public double Size2
		{
			get
			{
				return size2;
			}
			set
			{
				size2 = value;
			}
		}

		/// <summary>
		/// Compares both sizes with the tolerance in Calc.IsNearValue rather than exact equality,
		/// and returns false for null or for an object of another type.
		/// </summary>
		public override bool Equals(object obj)
		{
			RevitConnectorSize revitConnectorSize = obj as RevitConnectorSize;
			if (revitConnectorSize == null)
			{
				return false;
			}
			double num = revitConnectorSize.size1;
			double num2 = size1;
			if (Calc.IsNearValue(num2, num))
			{
				double num3 = revitConnectorSize.size2;
				double num4 = size2;
				if (Calc.IsNearValue(num4, num3))
				{
					return true;
				}
			}
			return false;
		}

		public void Read(BinaryReader reader, uint version)
		{
			size1 = reader.ReadDouble();
			size2 = reader.ReadDouble();
		}

		public void Write(BinaryWriter writer, uint version)
		{
			writer.Write(size1);
			writer.Write(size2);
		}

		private double size1;

		private double size2;
	}

	public class RevitConnector
	{
		public RevitConnector()
		{
		}

		public bool IsPipe
		{
			get
			{
				return Type == RevitConnectorTypes.Pipe;
			}
		}

		public bool IsDuct
		{
			get
			{
				// Three connector types count as ducts: rectangular, circular and oval.
				return Type == RevitConnectorTypes.RectDuct || Type == RevitConnectorTypes.CircleDuct || Type == RevitConnectorTypes.OvalDuct;
			}
		}

		/// <summary>
		/// Unit vector of Normal × Vector, perpendicular to both; it is only meaningful when the
		/// two are not parallel.
		/// </summary>
		public Point YVector
		{
			get
			{
				Point point = Point.Cross(Normal, Vector);
				return point.UnitVector();
			}
		}

		/// <summary>
		/// Reads fields in exactly the order Write emits them. Type and FlowDirection each take one
		/// byte, and a new RevitConnectorSize is always created.
		/// </summary>
		public void Read(BinaryReader reader, uint version)
		{
			ID = reader.ReadString();
			OwnerElementID = reader.ReadInt32();
			MEPSystemID = reader.ReadInt32();
			Point = RevitPrimitive.ReadPoint(reader);
			Normal = RevitPrimitive.ReadPoint(reader);
			Vector = RevitPrimitive.ReadPoint(reader);
			Type = (RevitConnectorTypes)reader.ReadByte();
			FlowDirection = (RevitConnectorFlowDirection)reader.ReadByte();
			Flow = reader.ReadDouble();
			RevitConnectorSize revitConnectorSize = new RevitConnectorSize();
			Size = revitConnectorSize;
			revitConnectorSize.Read(reader, version);
		}

		public void Write(BinaryWriter writer, uint version)
		{
			writer.Write(ID);
			writer.Write(OwnerElementID);
			writer.Write(MEPSystemID);
			RevitPrimitive.WritePoint(writer, Point);
			RevitPrimitive.WritePoint(writer, Normal);
			RevitPrimitive.WritePoint(writer, Vector);
			writer.Write((byte)Type);
			writer.Write((byte)FlowDirection);
			writer.Write(Flow);
			Size.Write(writer, version);
		}

		/// <summary>
		/// Only the position moves; Normal and Vector are directions and stay as they are.
		/// </summary>
		public void Move(Point vector)
		{
			Point += vector;
		}

		/// <summary>
		/// Applies the matrix to the position and to both direction vectors.
		/// </summary>
		public void Rotate(Matrix mat)
		{
			Point *= mat;
			Normal *= mat;
			Vector *= mat;
		}

		public void Mirror()
		{
			Point.Reverse();
			Normal.Reverse();
			Vector.Reverse();
		}

		public string ID;

		public int OwnerElementID;

		public int MEPSystemID;

		public Point Point;

		public Point Normal;

		public Point Vector;

		public RevitConnectorTypes Type;

		public RevitConnectorSize Size;

		public RevitConnectorFlowDirection FlowDirection;

		public double Flow;

		public const double ToCubicMetersPerHour = 101.9406477312;
	}

	/// <summary>
	/// Connectors are held in a dictionary by ID, and their order is held in the order list of IDs.
	/// Add and Remove keep the two in step, so Count, Values and Write agree.
	/// </summary>
	public class RevitConnectors : IEnumerable
	{
		public RevitConnectors()
		{
			order = new List<string>();
			connectors = new Dictionary<string, RevitConnector>();
		}

		/// <summary>
		/// Builds a new list in the current order on each call, so changing the returned list does
		/// not reorder the collection.
		/// </summary>
		public List<RevitConnector> Values
		{
			get
			{
				List<RevitConnector> list = new List<RevitConnector>();
				using (List<string>.Enumerator enumerator = order.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						string key = enumerator.Current;
						list.Add(connectors[key]);
					}
				}
				return list;
			}
		}

		/// <summary>
		/// Returns the live order list itself, so changes made through it alter the order used by
		/// Values, the index accessor and Write.
		/// </summary>
		public List<string> Keys
		{
			get
			{
				return order;
			}
		}

		public RevitConnector this[string id]
		{
			get
			{
				RevitConnector value;
				if (connectors.TryGetValue(id, out value))
				{
					return value;
				}
				return null;
			}
		}

		/// <summary>
		/// Index is a position in the current order. Out-of-range indexes give null instead of
		/// throwing.
		/// </summary>
		public RevitConnector this[int index]
		{
			get
			{
				if (index >= 0 && index < order.Count)
				{
					RevitConnector value;
					if (!connectors.TryGetValue(order[index], out value))
					{
						value = null;
					}
					return value;
				}
				return null;
			}
		}

		public int Count
		{
			get
			{
				return connectors.Count;
			}
		}

		public virtual IEnumerator GetEnumerator()
		{
			return Values.GetEnumerator();
		}

		/// <summary>
		/// Adding an ID that is already present replaces the connector but keeps its original
		/// position in the order.
		/// </summary>
		public void Add(RevitConnector connector)
		{
			connectors[connector.ID] = connector;
			if (!order.Contains(connector.ID))
			{
				order.Add(connector.ID);
			}
		}

		/// <summary>
		/// Does nothing for an unknown ID.
		/// </summary>
		public void Remove(string id)
		{
			if (connectors.ContainsKey(id))
			{
				connectors.Remove(id);
				order.Remove(id);
			}
		}

		/// <summary>
		/// Orders connectors by their position along vector, nearest the negative end first. With
		/// vector (1,0,0), a connector at x=0 comes before one at x=5 because the dot product of
		/// (5,0,0) and the vector is positive.
		/// </summary>
		public void Sort(Point vector)
		{
			List<RevitConnector> list = Values;
			list.Sort(new RevitConnectors.CompareOfRoute(vector));
			order.Clear();
			using (List<RevitConnector>.Enumerator enumerator = list.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					RevitConnector revitConnector = enumerator.Current;
					order.Add(revitConnector.ID);
				}
			}
		}

		/// <summary>
		/// Uses CompareOfParts: connectors are grouped by flow direction first, then ordered by
		/// size from largest to smallest.
		/// </summary>
		public void Sort()
		{
			List<RevitConnector> list = Values;
			list.Sort(new RevitConnectors.CompareOfParts());
			order.Clear();
			using (List<RevitConnector>.Enumerator enumerator = list.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					RevitConnector revitConnector = enumerator.Current;
					order.Add(revitConnector.ID);
				}
			}
		}

		/// <summary>
		/// Does nothing when the indexes are equal or either one is outside the current order.
		/// </summary>
		public void Swap(int index1, int index2)
		{
			if (index1 != index2 && index1 >= 0 && index1 < order.Count && index2 >= 0 && index2 < order.Count)
			{
				string text = order[index2];
				order[index2] = order[index1];
				order[index1] = text;
			}
		}

		public void Reverse()
		{
			order.Reverse();
		}

		/// <summary>
		/// Each connector goes through Add, so a repeated ID in the stream collapses to one entry
		/// in its first position.
		/// </summary>
		public void Read(BinaryReader reader, uint version)
		{
			int num = reader.ReadInt32();
			if (0 < num)
			{
				for (int i = num; i > 0; i--)
				{
					RevitConnector revitConnector = new RevitConnector();
					revitConnector.Read(reader, version);
					Add(revitConnector);
				}
			}
		}

		/// <summary>
		/// Writes the count followed by connectors in the current order. Read restores that order
		/// because Add appends new IDs in sequence.
		/// </summary>
		public void Write(BinaryWriter writer, uint version)
		{
			writer.Write(connectors.Count);
			using (List<RevitConnector>.Enumerator enumerator = Values.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					enumerator.Current.Write(writer, version);
				}
			}
		}

		public void Move(Point vector)
		{
			using (Dictionary<string, RevitConnector>.ValueCollection.Enumerator enumerator = connectors.Values.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					enumerator.Current.Move(vector);
				}
			}
		}

		public void Rotate(Matrix mat)
		{
			using (Dictionary<string, RevitConnector>.ValueCollection.Enumerator enumerator = connectors.Values.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					enumerator.Current.Rotate(mat);
				}
			}
		}

		public void Mirror()
		{
			using (Dictionary<string, RevitConnector>.ValueCollection.Enumerator enumerator = connectors.Values.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					enumerator.Current.Mirror();
				}
			}
		}

		private List<string> order;

		private Dictionary<string, RevitConnector> connectors;

		private class CompareOfRoute : IComparer<RevitConnector>
		{
			public CompareOfRoute(Point vector)
			{
				this.vector = vector;
			}

			/// <summary>
			/// An empty vector makes every pair compare equal, so Sort(vector) then gives no
			/// defined order.
			/// </summary>
			public virtual int Compare(RevitConnector x, RevitConnector y)
			{
				if (vector.IsEmpty())
				{
					return 0;
				}
				double dot = Point.Dot(y.Point - x.Point, vector);
				if (dot > 0.0)
				{
					return -1;
				}
				if (dot < 0.0)
				{
					return 1;
				}
				return 0;
			}

			private Point vector;
		}

		private class CompareOfParts : IComparer<RevitConnector>
		{
			/// <summary>
			/// When flow directions differ, x comes first if it flows In or y flows Out. Otherwise
			/// the connector with the larger Size1 comes first, then the one with the larger Size2,
			/// for example 100 before 50. Sizes within the Calc.IsNearValue tolerance count as
			/// equal.
			/// </summary>
			public virtual int Compare(RevitConnector x, RevitConnector y)
			{
				RevitConnectorFlowDirection flowDirection = x.FlowDirection;
				RevitConnectorFlowDirection flowDirection2 = y.FlowDirection;
				if (flowDirection != flowDirection2)
				{
					if (flowDirection == RevitConnectorFlowDirection.In || flowDirection2 == RevitConnectorFlowDirection.Out)
					{
						return -1;
					}
					return 1;
				}
				else
				{
					bool flag = Calc.IsNearValue(x.Size.Size1, y.Size.Size1);
					bool flag2 = Calc.IsNearValue(x.Size.Size2, y.Size.Size2);
					if (!flag)
					{
						if (x.Size.Size1 - y.Size.Size1 <= 0.0)
						{
							return 1;
						}
						return -1;
					}
					else if (!flag2)
					{
						if (x.Size.Size2 - y.Size.Size2 <= 0.0)
						{
							return 1;
						}
						return -1;
					}
					return 0;
				}
			}
		}
	}

	/// <summary>
	/// Links one connector of an element to a connector of another element, by element ID and
	/// connector ID; it is written as two int–string pairs in field order.
	/// </summary>
	public class RevitConnectorLinkage
	{
		public void Read(BinaryReader reader, uint version)
		{
			ElementID = reader.ReadInt32();
			ConnectorID = reader.ReadString();
			NextElementID = reader.ReadInt32();
			NextConnectorID = reader.ReadString();
		}

		public void Write(BinaryWriter writer, uint version)
		{
			writer.Write(ElementID);
			writer.Write(ConnectorID);
			writer.Write(NextElementID);
			writer.Write(NextConnectorID);
		}

		public int ElementID;

		public string ConnectorID;

		public int NextElementID;

		public string NextConnectorID;
	}

	public class RevitConnectorLinkages : Dictionary<string, RevitConnectorLinkage>
	{
		public RevitConnectorLinkages()
		{
		}
	}
}
