/*
 * Turns a door or window family instance into a fixture record and stores that record in a binary
 * stream. When the instance is hosted in a wall, Initialize first asks InitializeStructure_Mapping
 * for a configured fixture mapping. If one exists, the instance's location, facing and flip state
 * become BasePoint, Normal, Vector and Reverse, and HostID becomes the wall's id. Without a
 * mapping, or when ExportSettings.DebugMustExportSolids is on, the instance's solids and meshes
 * are collected as geometry, and they are marked Replaced if a mapping was found. Read and Write
 * use the same field order, and both skip the fixture fields when HostID is zero.
 */
using System;
using System.Collections.Generic;
using System.IO;

using DotCAD.Math;
using Autodesk.Revit.DB;

namespace SelveFen
{
    /// <summary>
    /// Shared base for RevitDoor and RevitWindow; the subclasses differ only in the ElementType
    /// they report.
    /// </summary>
    public abstract class RevitFixture : RevitElement
	{
        /// <summary>
        /// Id of the host wall, set by Initialize; zero means no fixture fields are serialized
        /// after it.
        /// </summary>
        public Int32 HostID;
        /// <summary>
        /// Insertion point in millimetres, shifted by any mapped BasePointVector and NormalVector
        /// amounts; Move and Rotate both transform it.
        /// </summary>
        public Point BasePoint;
        /// <summary>
        /// Normal and Vector are directions: Rotate turns them, but Move leaves them alone because
        /// a translation does not change a direction.
        /// </summary>
        public Point Normal;
        public Point Vector;
        /// <summary>
        /// Set in Initialize from the fixture type name and the instance's hand/facing flip state.
        /// </summary>
        public bool Reverse;
        public double Width;
        public double WidthOfExtDoor;
        public double Height;
        public string FixtureTypeName;

        public RevitFixture()
		{
		}

        /// <summary>
        /// Reads the fields in the same order that Write emits them, after the base fields; when
        /// HostID is zero nothing more is read, so the two methods must stay in step.
        /// </summary>
        public override void Read(BinaryReader reader, uint version)
        {
            base.Read(reader, version);

            HostID = reader.ReadInt32();

            if (HostID != 0)
            {
                BasePoint = RevitPrimitive.ReadPoint(reader);
                Normal = RevitPrimitive.ReadPoint(reader);
                Vector = RevitPrimitive.ReadPoint(reader);

                Width = reader.ReadDouble();
                WidthOfExtDoor = reader.ReadDouble();
                Height = reader.ReadDouble();

                Reverse = reader.ReadBoolean();
                FixtureTypeName = reader.ReadString();
            }
        }

        /// <summary>
        /// HostID is always written, but the points, sizes, Reverse and FixtureTypeName are written
        /// only for a non-zero HostID, mirroring Read.
        /// </summary>
        public override void Write(BinaryWriter writer, uint version)
        {
            base.Write(writer, version);

            writer.Write(HostID);

            if (HostID != 0)
            {
                RevitPrimitive.WritePoint(writer, BasePoint);
                RevitPrimitive.WritePoint(writer, Normal);
                RevitPrimitive.WritePoint(writer, Vector);

                writer.Write(Width);
                writer.Write(WidthOfExtDoor);
                writer.Write(Height);

                writer.Write(Reverse);
                writer.Write(FixtureTypeName);
            }
        }

        /// <summary>
        /// Only BasePoint is shifted; Normal and Vector keep their values.
        /// </summary>
        public override void Move(Point vector)
        {
            base.Move(vector);
            BasePoint += vector;
        }
        /// <summary>
        /// All three points are multiplied by the same matrix, so position and orientation stay
        /// consistent with each other.
        /// </summary>
        public override void Rotate(Matrix matrix)
        {
            base.Rotate(matrix);

			BasePoint *= matrix;
			Normal *= matrix;
			Vector *= matrix;
        }

        /// <summary>
        /// 建具の初期化
        /// </summary>
        public override bool Initialize(Autodesk.Revit.DB.Element sourceElement)
        {
			if (!base.Initialize(sourceElement))
				return false;

            // Only family instances carry the Host and flip data used below; any other element
            // fails initialization.
            Autodesk.Revit.DB.FamilyInstance familyInstance = sourceElement as Autodesk.Revit.DB.FamilyInstance;
            if (familyInstance == null) return false;

            bool structure = false;

            // A fixture is built from the mapping only when the host is a wall; other hosts fall
            // through to plain geometry export.
            Autodesk.Revit.DB.Wall wall = familyInstance.Host as Autodesk.Revit.DB.Wall;

            if (wall != null)
            {
                // Fills FixtureTypeName and the sizes from the family mapping; a false result
                // sends the instance down the geometry path below.
                structure = this.InitializeStructure_Mapping(familyInstance);

                if (structure)
                {
                    // BasePoint is set here, after the mapping call, which overwrites any offset
                    // it added; the mapping is applied again below once Normal and Vector are set.
                    Autodesk.Revit.DB.LocationPoint locationPoint = sourceElement.Location as Autodesk.Revit.DB.LocationPoint;
                    // With a mapping but no point location, the element is rejected, even though
                    // the mapping has already filled FixtureTypeName and the sizes.
                    if (locationPoint == null)
                        return false;

                    // The location point is scaled by Parameter.Feet2Millimeter to give BasePoint
                    // in millimetres.
                    BasePoint = RevitPrimitive.CreatePoint(locationPoint.Point) * Parameter.Feet2Millimeter;
                    Autodesk.Revit.DB.Transform totalTransform = familyInstance.GetTotalTransform();

                    // Normal is always the Z axis; Vector is the instance's local X axis in world
                    // terms, or the world X axis when there is no transform.
                    Normal = Point.ZVector;

                    if (totalTransform != null)
                        { Vector = RevitPrimitive.CreatePoint(totalTransform.OfVector(Autodesk.Revit.DB.XYZ.BasisX)); }
                    else
                        { Vector = Point.XVector; }

                    // Apply the mapped offsets again now that BasePoint, Normal and Vector are set.
                    this.InitializeStructure_Mapping(familyInstance);

                    //---------------------------------------------

                    if (this.FixtureTypeName.IndexOf("Overlap") == -1)
                        this.Reverse = true;

                    //---------------------------------------------

                    if (familyInstance.HandFlipped != familyInstance.FacingFlipped)
                    {
                        // When exactly one of hand and facing is flipped, Vector is reversed and
                        // Reverse is toggled; two flips cancel out. Example: a type name without
                        // "Overlap" sets Reverse to true, and a hand flip alone then turns it back
                        // to false.
                        this.Vector.Reverse();
                        this.Reverse = (this.Reverse) ? false : true;
                    }

                    //---------------------------------------------

                    this.HostID = wall.Id.IntegerValue;

                    // In normal runs the mapped fixture is the whole result; the debug setting
                    // also exports the solids below, marked Replaced.
                    if (!ExportSettings.DebugMustExportSolids)
                        return structure;
                }
            }

            //---------------------------------------------

            Autodesk.Revit.DB.GeometryElement geometryElement;
            // Fine detail level asks Revit for its most detailed geometry of the instance.
            Autodesk.Revit.DB.Options geometryOptions = sourceElement.Document.Application.Create.NewGeometryOptions();
            {
                geometryOptions.DetailLevel = Autodesk.Revit.DB.ViewDetailLevel.Fine;
            }

            geometryElement = sourceElement.get_Geometry(geometryOptions);

            if (geometryElement != null)
            {
                List<Autodesk.Revit.DB.Solid> solidList = new List<Autodesk.Revit.DB.Solid>();
                List<Autodesk.Revit.DB.Mesh> meshList = new List<Autodesk.Revit.DB.Mesh>();

                // Sorts the element's geometry into solids and meshes; each one becomes its own
                // RevitMeshes entry in geometries.
                RevitElement.GetSolidAndMeshList(sourceElement, geometryElement, solidList, meshList);

                foreach (Autodesk.Revit.DB.Solid solid in solidList)
                {
                    RevitMeshes geometryMesh = RevitMeshes.Create(sourceElement.Document, solid);
                    if (structure) geometryMesh.Replaced = true;
                    geometries.Add(geometryMesh);
                }

                foreach (Autodesk.Revit.DB.Mesh mesh in meshList)
                {
                    RevitMeshes geometryMeshes = RevitMeshes.Create(sourceElement.Document, mesh);
                    if (structure) geometryMeshes.Replaced = true;
                    geometries.Add(geometryMeshes);
                }
            }

            // Without a mapping, the element counts only if it produced at least one solid; a
            // mapped fixture succeeds even with no geometry.
            if (!structure &&
                !this.ContainsSolid()) return false;

			return true;
		}
        /// <summary>
        /// Looks up the mapping by category id, family name and instance name, then copies its
        /// sizes and offsets onto this fixture. Returns true only for a fixture mapping; a missing
        /// symbol or category, no mapping, a General or PartsInstance mapping, or a non-fixture
        /// item all return false before any field is changed.
        /// </summary>
        public bool InitializeStructure_Mapping(Autodesk.Revit.DB.FamilyInstance familyInstance)
        {
            Autodesk.Revit.DB.FamilySymbol familySymbol = familyInstance.Symbol;

            if (familySymbol != null &&
                familySymbol.Category != null)
            {
                FamilyMapping.Item mapping = ExportSettings.FamilyMapping[familySymbol.Category.Id.IntegerValue,
                    familySymbol.FamilyName, familyInstance.Name, PrimitiveTypes.None];

                if (mapping == null)
                    return false;

                switch (mapping.ElementType)
                {
                    case ElementTypes.General:
                    case ElementTypes.PartsInstance:
                        return false;
                }

                FamilyMapping.ItemOfFixture fixture = mapping as FamilyMapping.ItemOfFixture;
                if (fixture == null) return false;

                this.FixtureTypeName = fixture.FixtureTypeName;

                // Only keys present in the returned dictionary are applied, and every other field
                // keeps its previous value; each value is unboxed directly to double.
                Dictionary<FamilyMapping.MappingParameter, Object> mappingVaues =
                    FamilyMapping.GetMappingValues(fixture, familyInstance, familySymbol);

                foreach (FamilyMapping.MappingParameter key in mappingVaues.Keys)
                {
                    Object mappingValue = mappingVaues[key];

                    switch (key)
                    {
                        case FamilyMapping.MappingParameter.Width:
                            Width = (double)mappingValue;
                            break;
                        case FamilyMapping.MappingParameter.Height:
                            Height = (double)mappingValue;
                            break;
                        case FamilyMapping.MappingParameter.WidthOfExtDoor:
                            WidthOfExtDoor = (double)mappingValue;
                            break;
                        // These offsets are added along the current Vector and Normal, so
                        // Initialize calls this again after it has set BasePoint, Normal and
                        // Vector.
                        case FamilyMapping.MappingParameter.BasePointVector:
                            // Example: with Vector (1,0,0) and a mapped value of 50, BasePoint
                            // moves by (50,0,0).
                            Point bpv = Vector * (double)mappingValue;
                            BasePoint += bpv;
                            break;
                        case FamilyMapping.MappingParameter.NormalVector:
                            // Initialize fixes Normal to the Z axis, so a mapped value of 30
                            // raises BasePoint by 30.
                            Point nv = Normal * (double)mappingValue;
                            BasePoint += nv;
                            break;
                    }
                }

                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Door fixture; all of its behaviour comes from RevitFixture.
    /// </summary>
    public class RevitDoor : RevitFixture
	{
		public RevitDoor()
		{
		}

        public override ElementTypes ElementType
        {
            get { return ElementTypes.Door; }
        }
	}

    /// <summary>
    /// Window fixture; all of its behaviour comes from RevitFixture.
    /// </summary>
    public class RevitWindow : RevitFixture
	{
		public RevitWindow()
		{
		}

        public override ElementTypes ElementType
        {
            get { return ElementTypes.Window; }
        }
	}
}
