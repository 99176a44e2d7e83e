/*
 * Round-trip and rejection tests for the link file classes RevitFile and RfaFamilyFile. The
 * fixtures build one contents table of every kind, plus one element of every concrete RevitElement
 * class found by reflection. The cross-referencing IDs are chosen so that levels, layers, systems
 * and families all resolve. Each test saves to a fresh temporary folder and loads the file back.
 * Objects are compared by the bytes their own Write method produces at the file's version, rather
 * than field by field. The remaining tests check that Load returns a specific error code for a
 * non-zip file, the wrong file type, a too-new version, and cancellation from the progress
 * handler. Dispose deletes every folder created by the test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DotCAD.Math;
using Ionic.Zip;
using SelveFen.Documents;
using SelveFen.Elements;
using SelveFen.Geometries;
using Xunit;

namespace SelveFen.Tests
{
    /// <summary>SyrarioLink files (SelveFen.Documents RevitFile, RfaFamilyFile) holding SelveFen.Elements' elements.</summary>
    public class DocumentsTests : IDisposable
    {
        /// <summary>
        /// Every folder made by NewFolder, removed recursively in Dispose. xUnit creates a new
        /// instance per test, so each test cleans up only its own folders.
        /// </summary>
        private readonly List<string> folders = new List<string>();

        private string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "docs-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            folders.Add(folder);
            return folder;
        }

        public void Dispose()
        {
            foreach (string folder in folders) Directory.Delete(folder, true);
        }

        /// <summary>
        /// Runs a writer over an in-memory stream and returns the bytes. Two objects count as equal
        /// when they serialize to the same bytes.
        /// </summary>
        private static byte[] Bytes(Action<BinaryWriter> write)
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            write(writer);
            writer.Flush();
            return stream.ToArray();
        }

        /// <summary>
        /// A 1000 mm line parallel to Y at the given X. The X value makes each line distinct and so
        /// shows up in the byte comparison.
        /// </summary>
        private static RevitLine Line(double x) => new RevitLine { Shape = new Line(new Point(x, 0, 0), new Point(x, 1000, 0)) };

        private static RevitRectangle Rectangle() => new RevitRectangle { Shape = new Rectangle { Center = new Point(0, 0, 0), Normal = Point.XVector, Vector = new Point(0, 1, 0), Width = 300, Height = 600 } };

        private static RevitCurveLoop CurveLoop()
        {
            var loop = new RevitCurveLoop();
            loop.Curves.Add(Line(1));
            return loop;
        }

        /// <summary>
        /// The ParameterKey has the form @"0\Other\" + name. The "Width" key matches the entry
        /// registered in ParameterOrders.
        /// </summary>
        private static RevitParameter Parameter(string name, string value) =>
            new RevitParameter { BuiltInParameterGroup = "PG_GEOMETRY", ParameterKey = @"0\Other\" + name, Group = "Other", Name = name, Value = value, IsShared = true };

        /// <summary>
        /// The owner ID is also used as the connector point's X, so connectors of different
        /// elements serialize differently.
        /// </summary>
        private static RevitConnector Connector(string id, int owner) =>
            new RevitConnector { ID = id, OwnerElementID = owner, MEPSystemID = 11, Point = new Point(owner, 2, 3), Normal = Point.XVector, Vector = Point.ZVector, Type = RevitConnectorTypes.RoundDuct, FlowDirection = RevitConnectorFlowDirection.OutFlow, Flow = 1.5, IsWedge = true, Size = new RevitConnectorSize { Size1 = 150, Size2 = 100 } };

        /// <summary>An element of the given SelveFen.Elements class with base data and the data its class adds.</summary>
        private static RevitElement Element(Type type, int id)
        {
            // Built through the parameterless constructor, so every concrete element class must
            // have one or the fixture throws.
            var element = (RevitElement)Activator.CreateInstance(type);
            element.ID = id;
            element.ElementClassName = type.Name;
            // These IDs match the category, level and layer registered in Contents: -2000011, 3
            // and 4.
            element.CategoryID = -2000011;
            element.LevelID = 3;
            element.LayerID = 4;
            element.MaterialColor = 0x808080;
            element.FamilyName = "Family";
            element.TypeName = "Type";
            element.UniqueID = "unique-" + id;
            element.SyrarioGuid = "guid-" + id;
            element.Parameters.Add(Parameter("Width", "150"));
            element.Geometries.Add(Line(id));
            element.Connectors.Add(Connector("c" + id, id));
            // Every element carries both a swept and a haunch structure, so structure
            // serialization is exercised for every class.
            element.Structures.Add(new RevitSwept { Profile = Rectangle(), SweepCurve = Line(0), StartSetBack = 10, StartSetNormal = Point.XVector, EndSetNormal = Point.XVector });
            element.Structures.Add(new RevitHaunch { Profile = Rectangle(), SweepCurve = Line(0), EdgeTypeS = RevitHaunch.EdgeType.Haunch, LengthOfHaunchS = 500, ProfileOfHaunchS = Rectangle(), EdgeTypeE = RevitHaunch.EdgeType.Drop });
            // A pattern switch runs only the first matching case, and the compiler rejects a case
            // already covered by an earlier one. A class matching several cases therefore gets the
            // data of the earliest, and a class matching none keeps only the base data.
            switch (element)
            {
                case RevitSpatial spatial:
                    spatial.Name = "Room 1";
                    spatial.Point = new Point(1, 1, 0);
                    spatial.Profile.Curves.Add(Line(2));
                    if (spatial is RevitRoom room) room.Height = 2700;
                    if (spatial is RevitSpace space) space.Height = 2800;
                    break;
                case RevitZone zone:
                    zone.Name = "Zone 1";
                    zone.Height = 3000;
                    // SpaceProfiles is keyed by an integer. Key 7 holds a one-line loop.
                    zone.SpaceProfiles[7] = CurveLoop();
                    break;
                case RevitSleeve sleeve:
                    sleeve.Extrusion = new RevitExtrusion { BasePoint = new Point(0, 0, 100), Normal = Point.ZVector, Vector = Point.XVector, Length = 200 };
                    sleeve.Extrusion.Profiles.Add(Rectangle());
                    sleeve.SleeveType = "SleeveTypesKami";
                    sleeve.PurposeFullKey = @"A\B\C";
                    sleeve.NominalSizes.Add(100);
                    break;
                case RevitMEPFlexRouteInstance flex:
                    flex.Points.Add(new Point(1, 2, 3));
                    flex.MEPSystemID = 11;
                    flex.Curve = Line(3);
                    break;
                case RevitMEPWire wire:
                    wire.Points.Add(new Point(4, 5, 6));
                    wire.IsArcType = true;
                    break;
                case RevitMEPRouteInstance route:
                    route.MEPSystemID = 11;
                    route.MEPTypeID = 12;
                    route.Curve = Line(3);
                    break;
                case RevitMEPPartsInstance mepParts:
                    mepParts.PartsID = 1;
                    mepParts.MEPFamilyID = 21;
                    mepParts.MEPTypeID = 22;
                    mepParts.Mirrored = true;
                    break;
                case RevitPartsInstance parts:
                    parts.PartsID = 1;
                    parts.Point = new Point(5, 5, 0);
                    break;
                case RevitBoard board:
                    board.BoardTypeID = 1;
                    // Openings is keyed by an integer. Key 1 holds three points.
                    board.Openings[1] = new PointArray { new Point(0, 0, 0), new Point(900, 0, 0), new Point(900, 2000, 0) };
                    break;
                case RevitFixture fixture:
                    fixture.HostID = 9;
                    fixture.BasePoint = new Point(100, 0, 0);
                    fixture.Width = 900;
                    fixture.Height = 2000;
                    fixture.FixtureTypeName = "SwingBoth";
                    break;
                case RevitColumn column:
                    column.CutStyleOfLower = RevitColumn.CutStyle.Horizon;
                    break;
            }
            return element;
        }

        /// <summary>A document with every table RevitContents writes and one element of each class SelveFen.Elements declares.</summary>
        private static RevitContents Contents(int contentsId)
        {
            // The tables reference each other. System 11 uses system type 1, family 21 has type
            // name 22, and elements use MEPSystemID 11, MEPFamilyID 21 and MEPTypeID 22, so those
            // references resolve.
            var contents = new RevitContents { ContentsID = contentsId };
            contents.Categories[-2000011] = new RevitCategory { ID = -2000011, Name = "Walls", CategoryType = "Model", BuiltInCategory = "OST_Walls" };
            contents.Levels[3] = new RevitLevel { ID = 3, Name = "1FL", Elevation = 100 };
            contents.Grids[5] = new RevitGrid { ID = 5, Name = "X1", StartBalloon = true, Curve = Line(0) };
            contents.Layers[4] = new RevitLayer { ID = 4, Name = "Layer", PenColor = 7 };
            contents.MEPSystemTypes[1] = new RevitPipingSystemType { ID = 1, Name = "Supply", SystemClassification = "SupplyHydronic" };
            contents.MEPSystemTypes[2] = new RevitMechanicalSystemType { ID = 2, Name = "Exhaust", SystemClassification = "ExhaustAir" };
            contents.MEPSystems[11] = new RevitPipingSystem { ID = 11, SystemTypeID = 1, Name = "P-1" };
            contents.MEPSystems[12] = new RevitMechanicalSystem { ID = 12, SystemTypeID = 2, Name = "M-1" };
            contents.MEPSystems[13] = new RevitElectricalSystem { ID = 13, Name = "E-1", ElectricalSystemType = "PowerCircuit" };
            contents.MEPRouteTypes[31] = new RevitPipeRouteType { ID = 31, Name = "Steel", BunruiGroupKey = @"Pipe\Steel" };
            contents.MEPRouteTypes[32] = new RevitDuctRouteType { ID = 32, Name = "Round" };
            contents.MEPRouteTypes[33] = new RevitElectricRouteType { ID = 33, Name = "Cable" };
            contents.ProjectParameters[1] = new RevitParameters();
            contents.ProjectParameters[1].Add(Parameter("Comment", "text"));
            contents.ParameterOrders[@"0\Other\Width"] = 1;
            var family = new RevitMEPFamily { ID = 21, CategoryID = -2008049, Name = "Elbow", PartType = "Elbow", BunruiGroupKey = @"SleeveOrInsert\Sleeve", HiddenMapping = true };
            family.TypeNames[22] = "50A";
            family.PartTypes[1] = "Elbow";
            family.PropertyCandidates[22] = new List<string> { "Size" };
            family.Parameters.Add(Parameter("Size", "50"));
            family.AnnotationSymbolGeometries.Add(Line(0));
            family.AnnotationSymbolDWGInfos[1] = new RevitAnnotationSymbolDWGInfo { Offset = new Point(1, 0, 0), Normal = Point.ZVector, Vector = Point.XVector };
            family.AnnotationSymbolDWGInfos[1].TargetElementIds.Add(1);
            contents.MEPFamilies[21] = family;
            // Linkages are keyed by connector ID. This one joins connector "c1" of element 1 to
            // "c2" of element 2.
            contents.ConnectorLinkages["c1"] = new RevitConnectorLinkage { ElementID = 1, ConnectorID = "c1", NextElementID = 2, NextConnectorID = "c2" };
            contents.BunruiGroupNames.Add(BunruiGroupType.Parts, @"Pipe\Elbow", "Elbow");
            contents.BoardTypes[1] = new RevitBoardWallType { ID = 1, Name = "Wall 200" };
            contents.BoardTypes[2] = new RevitBoardFloorType { ID = 2, Name = "Floor 150" };
            contents.BoardTypes[3] = new RevitBoardCeilingType { ID = 3, Name = "Ceiling" };
            contents.BoardTypes[4] = new RevitBoardRoofType { ID = 4, Name = "Roof" };
            var parts = new RevitParts { UniqueID = "parts-1", ParentCategoryName = "", CategoryName = "Pipe Fittings", FamilyName = "Elbow", Name = "50A", ID = 1, RefCount = 1 };
            parts.Geometries.Add(Line(0));
            parts.Parameters.Add(Parameter("Size", "50"));
            parts.Connectors.Add(Connector("p1", 1));
            parts.GeometriesOfSubComponents["Flange"] = new RevitGeometries();
            parts.GeometriesOfSubComponents["Flange"].Add(Line(1));
            contents.PartsCollection.Add(parts);
            int id = 100;
            // Scans the assembly that declares RevitGeneral for every non-abstract RevitElement
            // subclass. Ordering by name keeps element order stable between the two Contents calls
            // and across save and load. IDs start at 100 and rise by one, and a newly added
            // element class joins the round trip automatically.
            foreach (Type type in typeof(RevitGeneral).Assembly.GetTypes().Where(t => typeof(RevitElement).IsAssignableFrom(t) && !t.IsAbstract).OrderBy(t => t.Name))
            {
                contents.Elements.Add(Element(type, id++));
            }
            return contents;
        }

        /// <summary>
        /// The working folder and the output folder are separate temporary folders. The saved
        /// file's path is returned for Load.
        /// </summary>
        private string Save(RevitFileType fileType, uint version, params RevitContents[] documents)
        {
            var file = new RevitFile(NewFolder());
            foreach (RevitContents contents in documents) file.AddContents(contents);
            string path = Path.Combine(NewFolder(), "model.SyrarioLink");
            file.Save(path, fileType, version);
            return path;
        }

        /// <summary>
        /// FromRevit files are written at format 4.3. ToRevit files are written at the highest
        /// version the reader accepts.
        /// </summary>
        [Theory]
        [InlineData(RevitFileType.FromRevit, (uint)FileFormat.Version_4_3)]
        [InlineData(RevitFileType.ToRevit, (uint)RevitFile.EnabledReadFileVersion)]
        public void SaveAndLoadRoundTripEveryDocumentAndElementKind(RevitFileType fileType, uint version)
        {
            var file = new RevitFile(NewFolder()) { AppVersionName = "Syrario 5.1", ProjectLocation = new Point(10, 20, 30), Latitude = 35.6, Longitude = 139.7, Direction = 0.5 };
            file.SetBuiltInCategory(-2000011, "OST_Walls");
            file.ProjectInformation.Add(Parameter("Project Name", "Sample"));
            // Two contents with IDs 1 and 2. Load must restore both under the same keys.
            file.AddContents(Contents(1));
            file.AddContents(Contents(2));
            string path = Path.Combine(NewFolder(), "model.SyrarioLink");
            file.Save(path, fileType, version);

            using (ZipFile zip = ZipFile.Read(path))
            {
                // The saved file is a zip archive with an encrypted Header.xml. Each contents is
                // stored as Documents/<ContentsID>/Document.dat.
                Assert.True(zip["Header.xml"].UsesEncryption);
                Assert.NotNull(zip["ProjectInformation.dat"]);
                Assert.NotNull(zip["Documents/2/Document.dat"]);
            }

            var loaded = new RevitFile(NewFolder());
            Assert.Equal(RevitFileLoadErrorNo.Success, loaded.Load(path, fileType));
            // The version recorded in the file is the one passed to Save.
            Assert.Equal(version, loaded.LoadFileFormatVersion);
            Assert.Equal("Syrario 5.1", loaded.AppVersionName);
            Assert.Equal(file.ProjectLocation, loaded.ProjectLocation);
            Assert.Equal(139.7, loaded.Longitude);
            Assert.Equal("OST_Walls", loaded.get_BuiltInCategory(-2000011));
            // Project information is compared by its serialized bytes at the same version. This
            // covers every field that Write emits.
            Assert.Equal(Bytes(w => file.ProjectInformation.Write(w, version)), Bytes(w => loaded.ProjectInformation.Write(w, version)));
            Assert.Equal(new[] { 1, 2 }, loaded.Keys.OrderBy(k => k));
            foreach (int id in file.Keys)
            {
                RevitContents expected = file[id], actual = loaded[id];
                // Checking the type sequence first confirms each element was rebuilt as its own
                // class, not just with equal bytes.
                Assert.Equal(expected.Elements.Cast<RevitElement>().Select(e => e.GetType()), actual.Elements.Cast<RevitElement>().Select(e => e.GetType()));
                Assert.Equal(Bytes(w => expected.Write(w, version)), Bytes(w => actual.Write(w, version)));
            }
        }

        [Fact]
        public void RfaFamilyFileWriteAndReadRoundTrip()
        {
            var family = new RfaFamily { FamilyUniqueId = "family-1", RevisionGuid = Guid.NewGuid(), FamilyCategoryId = -2008049, Name = "Elbow" };
            RfaFamilyType familyType = family.AddFamilyType("50A");
            familyType.Geometries.Add(Line(0));
            familyType.AnnotationGeometries.Add(Line(1));
            familyType.Parameters.Add(Parameter("Size", "50"));
            familyType.Connectors.Add(Connector("c1", 1));
            family.AddFamilyType("65A").Geometries.Add(Line(2));
            var file = new RfaFamilyFile(NewFolder());
            file.AddFamily(family);
            string path = Path.Combine(NewFolder(), "families.zip");
            file.Write(path);

            var loaded = new RfaFamilyFile(NewFolder());
            Assert.Equal(RevitFileLoadErrorNo.Success, loaded.Read(path));
            // Each family is written at the file's version and compared in order, including its
            // two types "50A" and "65A".
            Assert.Equal(file.Families.Select(f => Bytes(w => f.Write(w, file.Version))), loaded.Families.Select(f => Bytes(w => f.Write(w, file.Version))));
        }

        [Fact]
        public void LoadRefusesAFileThatIsNotAZipArchive()
        {
            string path = Path.Combine(NewFolder(), "text.SyrarioLink");
            // Plain text with no zip structure. Load fails at extraction before reading any
            // header.
            File.WriteAllText(path, string.Concat(Enumerable.Repeat("not a zip archive ", 20)));
            Assert.Equal(RevitFileLoadErrorNo.FailedExtract, new RevitFile(NewFolder()).Load(path, RevitFileType.Unknown));
        }

        [Fact]
        public void LoadRefusesTheHeaderOfTheOtherFileType()
        {
            // The header records the file type. A FromRevit file opened as ToRevit returns
            // InvalidHeader.
            string path = Save(RevitFileType.FromRevit, FileFormat.Version_4_3, new RevitContents());
            Assert.Equal(RevitFileLoadErrorNo.InvalidHeader, new RevitFile(NewFolder()).Load(path, RevitFileType.ToRevit));
        }

        [Fact]
        public void LoadRefusesAVersionAboveTheReadableOne()
        {
            // One above EnabledReadFileVersion is the smallest version the reader refuses.
            string path = Save(RevitFileType.ToRevit, RevitFile.EnabledReadFileVersion + 1, new RevitContents());
            Assert.Equal(RevitFileLoadErrorNo.InvalidVersion, new RevitFile(NewFolder()).Load(path, RevitFileType.ToRevit));
        }

        [Fact]
        public void LoadStopsWhenTheProgressHandlerAsksToCancel()
        {
            string path = Save(RevitFileType.FromRevit, FileFormat.Version_4_3, Contents(1));
            var file = new RevitFile(NewFolder());
            // A handler that returns true asks Load to stop. Load then returns Cancel instead of
            // Success.
            file.UpdateProgress += position => true;
            Assert.Equal(RevitFileLoadErrorNo.Cancel, file.Load(path, RevitFileType.FromRevit));
        }
    }
}
