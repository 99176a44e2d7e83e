/*
 * Turns Revit MEP route elements into serialisable objects: pipes, ducts, flex pipes, flex ducts,
 * cable trays, conduits and wires. RevitMEPRouteInstance.Initialize reads a straight location line
 * and cuts the connectors down to an ordered start and end pair. Each subclass then checks the
 * Revit type, records the system and type IDs, and registers the system with RevitContents. The
 * flex classes choose their ends by distance from the first route point, and wires keep their
 * vertex list and an arc flag. Read and Write must stay in step: base data, system ID, type ID,
 * then subclass data.
 */
using System;
using System.IO;
using DotCAD.Math;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Electrical;
using Point = DotCAD.Math.Point;

namespace SelveFen
{
	/// <summary>
	/// RevitMEPRouteInstance クラス。
	/// </summary>
	public abstract class RevitMEPRouteInstance : RevitGeneral
	{
		/// <summary>
		/// Integer value of the system's element ID. It stays at its prior value when the element
		/// has no system of the kind a subclass expects.
		/// </summary>
		public int MEPSystemID;
		public int MEPTypeID;
		/// <summary>
		/// Holds only a straight location line and stays null for any other curve kind.
		/// </summary>
		public RevitCurve Curve;

		public RevitMEPRouteInstance()
		{
		}

		/// <summary>
		/// First connector; after Initialize on a line it is the route's start.
		/// </summary>
		public RevitConnector ConnectorS
		{
			get { return this.connectors[0]; }
		}

		/// <summary>
		/// Last connector; in the two-entry list built by Initialize it is the route's end.
		/// </summary>
		public RevitConnector ConnectorE
		{
			get { return this.connectors[this.connectors.Count - 1]; }
		}

		public override void Read(BinaryReader reader, uint version)
		{
			base.Read(reader, version);
			MEPSystemID= reader.ReadInt32();
			MEPTypeID = reader.ReadInt32();
			// A flag byte of 1 means RevitLine data follows; any other value leaves Curve
			// unchanged.
			if (reader.ReadByte() == (byte)1)
			{
				RevitLine line = new RevitLine();
				Curve = line;
				line.Read(reader, version);
			}
		}

		public override void Write(BinaryWriter writer, uint version)
		{
			base.Write(writer, version);
			writer.Write(MEPSystemID);
			writer.Write(MEPTypeID);
			// A 0 byte records that there is no curve, so Read skips line data.
			if (Curve == null)
			{
				writer.Write((byte)0);
			}
			else
			{
				Curve.Write(writer, version);
			}
		}

		public override void Move(Point vector)
		{
			base.Move(vector);

			// Curve is null-checked because routes whose location is not a line never set it.
			if (this.Curve != null)
			{
				this.Curve.Move(vector);
			}
		}

		public override void Rotate(Matrix matrix)
		{
			base.Rotate(matrix);

			if (this.Curve != null)
			{
				this.Curve.Rotate(matrix);
			}
		}

		/// <summary>
		/// Returns false when the element has no LocationCurve. For a non-line curve it keeps the
		/// full connector list, leaves Curve null and still returns true.
		/// </summary>
		public override bool Initialize(Element sourceElement)
		{
			if (base.Initialize(sourceElement)==false)
			{
				return false;
			}

			Location location = sourceElement.Location;
			if (location == null)
			{
				return false;
			}
			LocationCurve locationCurve = location as LocationCurve;
			if (locationCurve == null)
			{
				return false;
			}

			this.connectors = RevitElement.GetRevitConnectors(sourceElement);
			Autodesk.Revit.DB.Line line = locationCurve.Curve as Autodesk.Revit.DB.Line;
			if (line != null)
			{
				RevitLine rl = RevitLine.Create(line);
				Point vl = rl.VectorE;
				this.connectors.Sort(vl);

				// A line with fewer than two connectors is rejected.
				if (2 <= this.connectors.Count)
				{
					RevitConnector conS = null;
					RevitConnector conE = null;
					// With more than two connectors, the start is the one whose offset from PointS
					// has the smallest absolute component along VectorS, and the end is chosen the
					// same way from PointE along VectorE. A connector lying exactly at the start
					// point scores 0 and takes the start.
					if (2 < this.connectors.Count)
					{
						double dS = 0.0;
						double dE = 0.0;
						foreach (RevitConnector rc in this.connectors)
						{
							Point vs = rl.VectorS;
							Point ps = rl.PointS;

							double ds = System.Math.Abs(Point.Dot(rc.Point - ps, vs));
							if (conS == null || ds < dS)
							{
								conS = rc;
								dS = ds;
							}

							Point ve = rl.VectorE;
							Point pe = rl.PointE;
							double de = System.Math.Abs(Point.Dot(rc.Point - pe, ve));
							if (conE == null || de < dE)
							{
								conE = rc;
								dE = de;
							}
						}
						// If one connector wins both ends, the first and last entries after Sort
						// are used instead.
						if (conS.ID == conE.ID)
						{
							conS = this.connectors[0];
							conE = this.connectors[this.connectors.Count - 1];
						}
					}
					else
					{
						conS = this.connectors[0];
						conE = this.connectors[1];
					}

					// An Out flow at the start or an In flow at the end swaps the pair.
					if (conS.FlowDirection == RevitConnectorFlowDirection.Out ||
					 conE.FlowDirection == RevitConnectorFlowDirection.In)
					{
						RevitConnector t = conS;
						conS = conE;
						conE = t;
					}

					// From here connectors holds exactly start then end, which ConnectorS and
					// ConnectorE depend on.
					RevitConnectors cons = new RevitConnectors();
					this.connectors = cons;
					cons.Add(conS);
					this.connectors.Add(conE);

					this.Curve = rl;
				}
				else
				{
					return false;
				}
			}

			return true;
		}
	}

	/// <summary>
	/// RevitMEPPipe クラス。
	/// </summary>
	public class RevitMEPPipe : RevitMEPRouteInstance
	{
		public RevitMEPPipe()
		{
		}

		public override ElementTypes ElementType
		{
			get { return ElementTypes.MEPPipe; }
		}

		public override bool Initialize(Element sourceElement)
		{
			if (base.Initialize(sourceElement) == false)
			{
				return false;
			}

			// The type check runs after base Initialize, so a non-pipe element has its connectors
			// and curve processed before false is returned.
			if (typeof(Pipe).IsInstanceOfType(sourceElement) == false)
			{
				return false;
			}

			Pipe pipe = (Pipe)sourceElement;
			// Only a PipingSystem is recorded and registered; any other system leaves MEPSystemID
			// unchanged.
			PipingSystem pipingSystem = pipe.MEPSystem as PipingSystem;
			if (pipingSystem != null)
			{
				this.MEPSystemID = pipingSystem.Id.IntegerValue;

				RevitContents.AddMEPSystem(pipingSystem);
			}

			PipeType pipeType = pipe.PipeType;
			if (pipeType != null)
			{
				this.MEPTypeID = pipeType.Id.IntegerValue;
			}

			return true;
		}
	}

	/// <summary>
	/// RevitMEPDuct クラス。
	/// </summary>
	public class RevitMEPDuct : RevitMEPRouteInstance
	{
		public RevitMEPDuct()
		{
		}

		public override ElementTypes ElementType
		{
			get { return ElementTypes.MEPDuct; }
		}

		public override bool Initialize(Element sourceElement)
		{
			if (base.Initialize(sourceElement) == false)
			{
				return false;
			}

			if (typeof(Duct).IsInstanceOfType(sourceElement) == false)
			{
				return false;
			}

			Duct duct = (Duct)sourceElement;
			// Only a MechanicalSystem is recorded and registered for a duct.
			MechanicalSystem mechanicalSystem = duct.MEPSystem as MechanicalSystem;
			if (mechanicalSystem != null)
			{
				this.MEPSystemID = mechanicalSystem.Id.IntegerValue;

				RevitContents.AddMEPSystem(mechanicalSystem);
			}

			DuctType ductType = duct.DuctType;
			if (ductType != null)
			{
				this.MEPTypeID = ductType.Id.IntegerValue;
			}

			return true;
		}
	}

	/// <summary>
	/// RevitMEPFlexPipeクラス。
	/// </summary>
	public class RevitMEPFlexPipe : RevitMEPFlexRouteInstance
	{
		public RevitMEPFlexPipe()
		{
		}

		public override ElementTypes ElementType
		{
			get { return ElementTypes.MEPFlexPipe; }
		}

		public override bool Initialize(Element sourceElement)
		{
			if (base.Initialize(sourceElement) == false)
			{
				return false;
			}
			if (typeof(FlexPipe).IsInstanceOfType(sourceElement) == false)
			{
				return false;
			}

			RevitConnector conSe = null;
			RevitConnector conSs = null;

			FlexPipe fp = (FlexPipe)sourceElement;
			// Each flex point is converted, scaled by 304.8 and added to points in Revit's order.
			foreach (Autodesk.Revit.DB.XYZ xyz in fp.Points)
			{
				Point pt = RevitPrimitive.CreatePoint(xyz) * 304.8;
				this.points.Add(pt);
			}

			// Fewer than two points makes the method return false.
			if (2 <= this.points.Count)
			{
				Point p0 = this.points[0];

				conSs = null; // s
				conSe = null; // e
				double dSE = 0.0;
				double dSS = 0.0;
				// In one pass the connector nearest the first point becomes the start and the
				// farthest becomes the end. With a single connector both are the same one; with
				// none both stay null and false is returned.
				foreach (RevitConnector con in this.connectors)
				{
                    double d = p0.Distance(con.Point);
					if (conSs == null || d < dSS)
					{
                        conSs = con;
                        dSS = d;
					}
					if (conSe == null || d > dSE)
					{
                        conSe = con;
                        dSE = d;
					}
				}

				if (conSs != null && conSe != null)
				{
					// The same flow rule as straight routes: an Out start or an In end swaps the
					// pair.
					if (conSs.FlowDirection == RevitConnectorFlowDirection.Out ||
					 conSe.FlowDirection == RevitConnectorFlowDirection.In)
					{
						RevitConnector t = conSs;
						conSs = conSe;
						conSe = t;
					}

					// The connector list is replaced by exactly the start and end pair.
					RevitConnectors cons = new RevitConnectors();
					this.connectors = cons;
					cons.Add(conSs);
					this.connectors.Add(conSe);

					PipingSystem pipingSystem = fp.MEPSystem as PipingSystem;
					if (pipingSystem != null)
					{
						this.MEPSystemID = pipingSystem.Id.IntegerValue;

						RevitContents.AddMEPSystem(pipingSystem);
					}

					// The system is registered before the type is read, and a missing type leaves
					// MEPTypeID unchanged while still returning true.
					FlexPipeType flexPipeType = fp.FlexPipeType;
					if (flexPipeType != null)
					{
						this.MEPTypeID = flexPipeType.Id.IntegerValue;
					}

					return true;
				}
				else
				{
					return false;
				}
			}

			return false;
		}
	}

	/// <summary>
	/// RevitMEPFlexDuctクラス。
	/// </summary>
	public class RevitMEPFlexDuct : RevitMEPFlexRouteInstance
	{
		public RevitMEPFlexDuct()
		{
		}

		public override ElementTypes ElementType
		{
			get { return ElementTypes.MEPFlexDuct; }
		}

		public override bool Initialize(Element sourceElement)
		{
			if (base.Initialize(sourceElement) == false)
			{
				return false;
			}
			if (typeof(FlexDuct).IsInstanceOfType(sourceElement) == false)
			{
				return false;
			}

			RevitConnector conSe = null;
			RevitConnector conSs = null;

			FlexDuct fd = (FlexDuct)sourceElement;
			// Same point scaling and end selection as the flex pipe, but only a MechanicalSystem
			// is recorded.
			foreach (Autodesk.Revit.DB.XYZ xyz in fd.Points)
			{
				Point pt = RevitPrimitive.CreatePoint(xyz) * 304.8;
				this.points.Add(pt);
			}

			if (2 <= this.points.Count)
			{
				Point p0 = this.points[0];

				conSs = null; // s
				conSe = null; // e
				double dSE = 0.0;
				double dSS = 0.0;
				foreach (RevitConnector con in this.connectors)
				{
                    double d = p0.Distance(con.Point);
					if (conSs == null || d < dSS)
					{
                        conSs = con;
                        dSS = d;
					}
					if (conSe == null || d > dSE)
					{
                        conSe = con;
                        dSE = d;
					}
				}

				if (conSs != null && conSe != null)
				{
					if (conSs.FlowDirection == RevitConnectorFlowDirection.Out ||
					 conSe.FlowDirection == RevitConnectorFlowDirection.In)
					{
						RevitConnector t = conSs;
						conSs = conSe;
						conSe = t;
					}

					RevitConnectors cons = new RevitConnectors();
					this.connectors = cons;
					cons.Add(conSs);
					this.connectors.Add(conSe);

					MechanicalSystem mechanicalSystem = fd.MEPSystem as MechanicalSystem;
					if (mechanicalSystem != null)
					{
						this.MEPSystemID = mechanicalSystem.Id.IntegerValue;

						RevitContents.AddMEPSystem(mechanicalSystem);
					}

					FlexDuctType flexDuctType = fd.FlexDuctType;
					if (flexDuctType != null)
					{
						this.MEPTypeID = flexDuctType.Id.IntegerValue;
					}

					return true;
				}
				else
				{
					return false;
				}
			}

			return false;
		}
	}

	/// <summary>
	/// RevitMEPCableTrayクラス。
	/// </summary>
	public class RevitMEPCableTray : RevitMEPRouteInstance
	{
		public RevitMEPCableTray()
		{
		}

		public override ElementTypes ElementType
		{
			get { return ElementTypes.MEPCableTray; }
		}

		public override bool Initialize(Element sourceElement)
		{
			if (base.Initialize(sourceElement) == false)
			{
				return false;
			}

			if (typeof(CableTray).IsInstanceOfType(sourceElement) == false)
			{
				return false;
			}

			CableTray ct = (CableTray)sourceElement;
			ElectricalSystem s = ct.MEPSystem as ElectricalSystem;
			if (s != null)
			{
				this.MEPSystemID = s.Id.IntegerValue;

				RevitContents.AddMEPSystem(s);
			}

			// The type is looked up through the document by type ID. A result that is not a
			// CableTrayType leaves MEPTypeID unchanged.
			CableTrayType type = ct.Document.GetElement(ct.GetTypeId()) as CableTrayType;
			if (type != null)
			{
				this.MEPTypeID = type.Id.IntegerValue;
			}

			return true;
		}
	}

	/// <summary>
	/// RevitMEPConduitクラス。
	/// </summary>
	public class RevitMEPConduit : RevitMEPRouteInstance
	{
		public RevitMEPConduit()
		{
		}

		public override ElementTypes ElementType
		{
			get { return ElementTypes.MEPConduit; }
		}

		public override bool Initialize(Element sourceElement)
		{
			if (base.Initialize(sourceElement) == false)
			{
				return false;
			}

			if (typeof(Conduit).IsInstanceOfType(sourceElement) == false)
			{
				return false;
			}

			Conduit cd = (Conduit)sourceElement;
			ElectricalSystem s = cd.MEPSystem as ElectricalSystem;
			if (s != null)
			{
				this.MEPSystemID = s.Id.IntegerValue;

				RevitContents.AddMEPSystem(s);
			}

			// Same document lookup as the cable tray, keeping the ID only for a ConduitType.
			ConduitType type = cd.Document.GetElement(cd.GetTypeId()) as ConduitType;
			if (type != null)
			{
				this.MEPTypeID = type.Id.IntegerValue;
			}

			return true;
		}
	}

	/// <summary>
	/// RevitMEPWireクラス。
	/// </summary>
	public class RevitMEPWire : RevitMEPRouteInstance
	{
		/// <summary>
		/// Wire vertices in Revit's vertex order, scaled by 304.8 in Initialize and kept in step
		/// with Move and Rotate.
		/// </summary>
		protected PointArray points;
		/// <summary>
		/// True when the wire's WiringType is Arc.
		/// </summary>
		public bool IsArcType;

		public RevitMEPWire()
		{
			this.points = new PointArray();
		}

		public PointArray Points
		{
			get { return points; }
		}

		public override ElementTypes ElementType
		{
			get { return ElementTypes.MEPWire; }
		}

		/// <summary>
		/// Every wire reports itself as 2D, whatever its vertex coordinates are.
		/// </summary>
		public override bool Is2D
		{
			get
			{
				return true;
			}
		}

		public override void Read(BinaryReader reader, uint version)
		{
			base.Read(reader, version);
			int cnt = reader.ReadInt32();
			// A count of zero or less reads no points, and a count of 3 reads three. The arc flag
			// is always read next, matching the order Write uses.
			if (0 < cnt)
			{
				do
				{
					Point point = RevitPrimitive.ReadPoint(reader);
					this.points.Add(point);
				} while (0 < --cnt);
			}
			this.IsArcType = reader.ReadBoolean();
		}

		public override void Write(BinaryWriter writer, uint version)
		{
			base.Write(writer, version);
			writer.Write(this.points.Count);
			foreach (Point point in this.points)
			{
				RevitPrimitive.WritePoint(writer, point);
			}
			writer.Write(this.IsArcType);
		}

		public override void Move(Point vector)
		{
			base.Move(vector);
			this.points.Move(vector);
		}

		public override void Rotate(Matrix matrix)
		{
			base.Rotate(matrix);
			this.points.Rotate(matrix);
		}

		public override bool Initialize(Element sourceElement)
		{
			if (base.Initialize(sourceElement) == false)
			{
				return false;
			}

			if (typeof(Wire).IsInstanceOfType(sourceElement) == false)
			{
				return false;
			}

			Wire wr = (Wire)sourceElement;
			ElectricalSystem s = wr.MEPSystem as ElectricalSystem;
			// When the wire carries no ElectricalSystem directly, RevitContents.GetMEPSystem is
			// asked for one before the ID is recorded.
			if (s == null)
			{
				s = RevitContents.GetMEPSystem(sourceElement) as ElectricalSystem;
			}
			if (s != null)
			{
				this.MEPSystemID = s.Id.IntegerValue;

				RevitContents.AddMEPSystem(s);
			}

			WireType type = wr.Document.GetElement(wr.GetTypeId()) as WireType;
			if (type != null)
			{
				this.MEPTypeID = type.Id.IntegerValue;
			}

			int n;
			// Vertices are read by index from 0 to NumberOfVertices - 1, so a wire with no
			// vertices leaves points empty.
			for (n = 0; n < wr.NumberOfVertices; n++)
			{
				Point point = RevitPrimitive.CreatePoint(wr.GetVertex(n)) * 304.8;
				this.points.Add(point);
			}

			this.IsArcType = wr.WiringType == WiringType.Arc;

			return true;
		}
	}
}
