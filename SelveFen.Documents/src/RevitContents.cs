/*
 * Holds the collections loaded from or saved to one document's binary stream and serializes them
 * in one fixed section order. These are categories, levels, grids, MEP types and systems, layers,
 * parameters, board types, parts and elements. Write and Read must mirror each other: each section
 * is an Int32 count followed by its entries, and both methods include or skip sections at the same
 * version thresholds. Changing one side without the other therefore shifts every later section.
 * Both methods report progress through UpdateProgress, and Read stops and returns Cancel when a
 * handler returns true. GetDocumentFolder builds a per-document working folder from ContentsID.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SelveFen.Documents
{
    public class RevitContents
    {
        /// <summary>
        /// Raised with a progress value; during Read a handler that returns true stops loading,
        /// while Write ignores the returned value.
        /// </summary>
        public event RevitContentsUpdateProgressHandler UpdateProgress;
        /// <summary>
        /// Starting count for Write's progress. Write copies it to a local and adds one for each
        /// parts entry and element written, so this field itself is never changed. Together with
        /// WriteTotalProgressCount it scales progress into 0–80.
        /// </summary>
        public int WriteOffsetProgressCount;
        public int WriteTotalProgressCount;

        /// <summary>
        /// Position of this document among ReadTotalFileCount files read in one batch; it selects
        /// which slice of the 20–100 progress band Read reports in.
        /// </summary>
        public int ReadOffsetFileCount;
        public int ReadTotalFileCount;

        /// <summary>
        /// The dictionaries are keyed by each entry's ID, except projectParameters, keyed by the
        /// key stored in the stream, and parameterOrders, keyed by name. Read fills categories,
        /// layers, levels, grids and room compatibles with Add, which throws on a duplicate ID. It
        /// fills the others through the indexer, where a later entry with the same ID replaces the
        /// earlier one.
        /// </summary>
        protected Dictionary<int, RevitCategory> categories;
        protected Dictionary<int, RevitLayer> layers;
        protected Dictionary<int, RevitLevel> levels;
        protected Dictionary<int, RevitGrid> grids;
        protected Dictionary<int, RevitRoomCompatible> roomCompatibles;
        protected Dictionary<int, RevitMEPSystemType> mepSystemTypes;
        protected Dictionary<int, RevitMEPSystem> mepSystems;
        protected Dictionary<int, RevitMEPRouteType> mepRouteTypes;
        protected Dictionary<int, RevitMEPFamily> mepFamilies;
        protected Dictionary<int, RevitParameters> projectParameters;
        /// <summary>
        /// Maps a parameter name to an order number; this map is written and read only for versions
        /// from FileFormat.Version_3.
        /// </summary>
        protected Dictionary<string, int> parameterOrders;
        protected Dictionary<int, RevitBoardType> boardTypes;
        protected RevitElements elements;
        protected RevitPartsCollection partsCollection;
        protected RevitConnectorLinkages connectorLinkages;


        /// <summary>
        /// Names this document's subfolder in GetDocumentFolder; it is not part of the stream that
        /// Write and Read handle.
        /// </summary>
        protected int contentsID;
        protected BunruiGroupNameDictionary bunruiGroupNameDictionary;

        /// <summary>
        /// Every collection starts empty and non-null, so Write can run on a fresh instance and
        /// emits zero counts for the dictionary sections.
        /// </summary>
        public RevitContents()
        {
            this.categories = new Dictionary<int, RevitCategory>();
            this.layers = new Dictionary<int, RevitLayer>();
            this.levels = new Dictionary<int, RevitLevel>();
            this.grids = new Dictionary<int, RevitGrid>();
            this.roomCompatibles = new Dictionary<int, RevitRoomCompatible>();
            this.mepSystemTypes = new Dictionary<int, RevitMEPSystemType>();
            this.mepSystems = new Dictionary<int, RevitMEPSystem>();
            this.mepRouteTypes = new Dictionary<int, RevitMEPRouteType>();
            this.mepFamilies = new Dictionary<int, RevitMEPFamily>();
            this.projectParameters = new Dictionary<int, RevitParameters>();
            this.parameterOrders = new Dictionary<string, int>();
            this.boardTypes = new Dictionary<int, RevitBoardType>();
            this.elements = new RevitElements();
            this.partsCollection = new RevitPartsCollection();
            this.connectorLinkages = new RevitConnectorLinkages();
            this.bunruiGroupNameDictionary = new BunruiGroupNameDictionary();            
        }

        /// <summary>
        /// Copies the event to a local before the null check, so a handler removed between the
        /// check and the call cannot cause a NullReferenceException. With several subscribers only
        /// the last handler's result comes back; with none the result is false, which Read treats
        /// as "continue".
        /// </summary>
        protected bool raise_UpdateProgress( int value )
        {
            RevitContentsUpdateProgressHandler handler = UpdateProgress;
            if( handler != null ){
                bool result = handler( value );
                // GC.KeepAlive keeps this instance reachable until after the handler has returned;
                // the same call recurs throughout the class.
                GC.KeepAlive( this );
                return result;
            }

            GC.KeepAlive( this );
            return false;
        }


        /// <summary>
        /// These properties hand out the live collections rather than copies, so callers that add
        /// or remove entries change what Write will save.
        /// </summary>
        public Dictionary<int, RevitCategory> Categories{get{return this.categories;}}
        public Dictionary<int, RevitLayer> Layers{get{return this.layers;}}
        public Dictionary<int, RevitLevel> Levels{get{return this.levels;}}
        public Dictionary<int, RevitGrid> Grids{get{return this.grids;}}
        public Dictionary<int, RevitRoomCompatible> RoomCompatibles{get{return this.roomCompatibles;}}
        public Dictionary<int, RevitMEPSystemType> MEPSystemTypes{get{return this.mepSystemTypes;}}
        public Dictionary<int, RevitMEPSystem> MEPSystems{get{return this.mepSystems;}}
        public Dictionary<int, RevitMEPRouteType> MEPRouteTypes{get{return this.mepRouteTypes;}}
        public Dictionary<int, RevitMEPFamily> MEPFamilies{get{return this.mepFamilies;}}
        public Dictionary<int, RevitParameters> ProjectParameters{get{return this.projectParameters;}}
        public Dictionary<string,int> ParameterOrders{get{return this.parameterOrders;}}
        public Dictionary<int, RevitBoardType> BoardTypes{get{return this.boardTypes;}}
        public RevitElements Elements{get{return this.elements;}}
        public RevitConnectorLinkages ConnectorLinkages{get{return this.connectorLinkages;}}

        public RevitPartsCollection PartsCollection{get{return this.partsCollection;}}

        /// <summary>
        /// IndexerName makes this indexer appear as a property named "Parts" to reflection and
        /// other .NET languages instead of the default "Item"; the lookup goes straight to
        /// partsCollection, just as in GetParts.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName( "Parts" )]
        public RevitParts this[int partsID]{
            get{
                RevitParts parts = partsCollection[partsID];
                GC.KeepAlive( this );
                return parts;
            }
        }

        /// <summary>
        /// The parts with this ID, or null when there is none.
        /// </summary>
        public RevitParts GetParts( int partsID )
        {
            RevitParts parts = partsCollection[partsID];
            GC.KeepAlive( this );
            return parts;
        }

        public int PartsCollectionCount{
            get{
                int count = this.partsCollection.Count;
                GC.KeepAlive( this );
                return count;
            }
        }

        public int ContentsID{
            get{return this.contentsID;}
            set{this.contentsID = value;}
        }

        public BunruiGroupNameDictionary BunruiGroupNames{get{return this.bunruiGroupNameDictionary;}}

        /// <summary>
        /// Returns temporaryFolder/Documents/&lt;ContentsID&gt; and creates it, with any missing
        /// parents, when it is absent. For example, temporaryFolder "tmp" and ContentsID 7 give
        /// "tmp/Documents/7" with the platform separator. A null or empty temporaryFolder returns
        /// "" without touching the disk. IO errors from Directory.CreateDirectory reach the caller.
        /// </summary>
        public string GetDocumentFolder( string temporaryFolder ) 
        {
            if( string.IsNullOrEmpty( temporaryFolder ) ){
                GC.KeepAlive( this );
                return "";
            }

            int id = ContentsID;
            temporaryFolder = Path.Combine( temporaryFolder, "Documents", id.ToString() );
            if( !Directory.Exists( temporaryFolder ) ){
                if( Directory.CreateDirectory( temporaryFolder ) == null ){
                    GC.KeepAlive( this );
                    return "";
                }
            }

            return temporaryFolder;
        }

        /// <summary>
        /// Writes the sections in the order Read expects, and version selects the layout, so the
        /// same contents can be saved in an older format. Each dictionary is written in its
        /// enumeration order; Read rebuilds it by ID, so that order has no effect on the loaded
        /// result.
        /// </summary>
        public void Write( BinaryWriter writer, uint version )
        {
            writer.Write( categories.Count );
            foreach( RevitCategory category in categories.Values ){
                category.Write( writer, version );
            }

            writer.Write( levels.Count );
            foreach( RevitLevel level in levels.Values ){
                level.Write( writer, version );
            }

            writer.Write( grids.Count );
            foreach( RevitGrid grid in grids.Values ){
                grid.Write( writer, version );
            }

            // Room compatibles exist only before FileFormat.Version_3_1; newer versions leave out
            // this section entirely, count included.
            if( version < FileFormat.Version_3_1 ){
                writer.Write( roomCompatibles.Count );
                foreach( RevitRoomCompatible revitRoomCompatible in roomCompatibles.Values ){
                    revitRoomCompatible.Write( writer, version );
                }
            }

            // Version 1 streams stop after the room-compatible section and go straight on to parts
            // and elements.
            if( version >= 2u ){
                writer.Write( this.mepSystemTypes.Count );
                foreach( RevitMEPSystemType systemType in this.mepSystemTypes.Values ){
                    // The kind byte comes before each entry so that Read can build the matching
                    // subclass before reading its body; Read's switch maps this byte to a type.
                    writer.Write( (byte)(systemType.MEPSystemKind) );
                    systemType.Write( writer, version );
                }

                writer.Write( this.mepSystems.Count );
                foreach( RevitMEPSystem system in this.mepSystems.Values ){
                    writer.Write( (byte)(system.MEPSystemKind) );
                    system.Write( writer, version );
                }

                if( version >= FileFormat.Version_3 ){
                    writer.Write( this.mepRouteTypes.Count );
                    foreach( RevitMEPRouteType routeType in this.mepRouteTypes.Values ){
                        writer.Write( (byte)(routeType.MEPRouteKind) );
                        routeType.Write( writer, version );
                    }
                    
                    // Formats from Version_3 up to but not including Version_3_1 carry an extra
                    // Int32 here; a zero is written, and Read reads and discards it.
                    if( version < FileFormat.Version_3_1 ){
                        writer.Write( 0 );
                    }

                    writer.Write( layers.Count );
                    foreach( RevitLayer layer in layers.Values ){
                        layer.Write( writer, version );
                    }

                    writer.Write( projectParameters.Count );
                    // Each parameter set is preceded by its dictionary key, because Read takes the
                    // key from the stream and not from the parameters object.
                    foreach( int key in projectParameters.Keys ){
                        RevitParameters parameters = projectParameters[key];
                        writer.Write( key );
                        parameters.Write( writer, version );
                    }

                    writer.Write( parameterOrders.Count );
                    // Each entry is stored as the name followed by its Int32 order.
                    foreach( string name in parameterOrders.Keys ){
                        Calc.WriteString( writer, name );
                        writer.Write( parameterOrders[name] );
                    }
                }

                writer.Write( mepFamilies.Count );
                foreach( RevitMEPFamily family in this.mepFamilies.Values ){
                    family.Write( writer, version );
                }

                // Read keys these linkages by ConnectorID.
                writer.Write( connectorLinkages.Count );
                foreach( RevitConnectorLinkage connectorLinkage in connectorLinkages.Values ){
                    connectorLinkage.Write( writer, version );
                }

                if( version >= FileFormat.Version_3 ){
                    bunruiGroupNameDictionary.Write( writer, version );
                }

                if( version >= FileFormat.Version_4_2 ){
                    writer.Write( boardTypes.Count );
                    foreach( RevitBoardType boardType in boardTypes.Values ){
                        writer.Write( (byte)(boardType.BoardKind) );
                        boardType.Write( writer, version );
                    }
                }
            }

            // f scales a running item count into 0–80. For example, WriteTotalProgressCount 200
            // and WriteOffsetProgressCount 50 give f = 0.4, so the first report is 20, and each
            // parts entry or element adds 0.4.
            double f = 80.0 / WriteTotalProgressCount;
            int offsetCount = WriteOffsetProgressCount;

            writer.Write( partsCollection.Count );
            foreach( RevitParts parts in partsCollection ){
                // Progress is reported before each item, so the value counts only items already
                // written; the handler's result is ignored, and Write cannot be cancelled.
                raise_UpdateProgress( (int)(offsetCount * f) );
                parts.Write( writer, version );
                ++ offsetCount;
            }

            writer.Write( elements.Count );
            foreach( RevitElement element in elements ){
                raise_UpdateProgress( (int)(offsetCount * f) );
                // WriteElement puts the element's type byte first so that ReadElement can recreate
                // the right subclass.
                RevitElements.WriteElement( element, writer, version );
                ++ offsetCount;
            }

            GC.KeepAlive( this );
        }

        /// <summary>
        /// Reads the sections in the same order and with the same version gates as Write, adding to
        /// the existing collections without clearing them. Progress is checked between sections and
        /// before each room compatible, parts entry and element. A true result from the handler
        /// returns Cancel at once, leaving whatever was read so far in the collections and the
        /// stream part-way through a section. ReadTotalFileCount must be non-zero, since integer
        /// division by it throws.
        /// </summary>
        public RevitFileLoadErrorNo Read( FileStream fileStream, BinaryReader reader, uint version )
        {
            int i;
            // Base of this file's slice in the 20–100 band. For example, with ReadOffsetFileCount
            // 1 and ReadTotalFileCount 4, progressBase is 40, and the stream position adds up to
            // 80/4 = 20 more, giving 40–60.
            int progressBase = ((ReadOffsetFileCount * 80) / ReadTotalFileCount) + 20;

            // The value is this file's byte position scaled into its slice, worked in long
            // arithmetic. For example, with Length 1000, Position 500, ReadTotalFileCount 4 and
            // progressBase 40: 500*80/1000 = 40, 40/4 = 10, and adding 40 gives 50.
            if( this.raise_UpdateProgress( (int)((fileStream.Position * 80L) / fileStream.Length / ReadTotalFileCount + progressBase ) ) ){
                return RevitFileLoadErrorNo.Cancel;
            }

            int count = reader.ReadInt32();
            // A zero or negative count reads nothing for the section.
            if( count > 0 ){
                for( i = count; i > 0; i-- ){
                    RevitCategory category = new RevitCategory();
                    category.Read( reader, version );
                    this.categories.Add( category.ID, category );
                }
            }

            if( this.raise_UpdateProgress( (int)((fileStream.Position * 80L) / fileStream.Length / ReadTotalFileCount + progressBase ) ) ){
                return RevitFileLoadErrorNo.Cancel;
            }

            count = reader.ReadInt32();
            if( count > 0 ){
                for( i = count; i > 0; i-- ){
                    RevitLevel level = new RevitLevel();
                    level.Read( reader, version );
                    this.levels.Add( level.ID, level );
                }
            }

            if( this.raise_UpdateProgress( (int)((fileStream.Position * 80L) / fileStream.Length / ReadTotalFileCount + progressBase ) ) ){
                return RevitFileLoadErrorNo.Cancel;
            }

            count = reader.ReadInt32();
            if( count > 0 ){
                for( i = count; i > 0; i-- ){
                    RevitGrid grid = new RevitGrid();
                    grid.Read( reader, version );
                    this.grids.Add( grid.ID, grid );
                }
            }

            // Room compatibles are read only for pre-3.1 formats, matching Write, with a progress
            // check before each one.
            if( version < FileFormat.Version_3_1 ){
                count = reader.ReadInt32();
                if( count > 0 ){
                    for( i = 0; i < count; ++ i ){
                        if( this.raise_UpdateProgress( (int)((fileStream.Position * 80L) / fileStream.Length / ReadTotalFileCount + progressBase ) ) ){
                            GC.KeepAlive( this );
                            return RevitFileLoadErrorNo.Cancel;
                        }

                        RevitRoomCompatible roomCompatible = new RevitRoomCompatible();
                        roomCompatible.Read( reader, version );
                        this.roomCompatibles.Add( roomCompatible.ID, roomCompatible );
                    }
                }
            }

            if( version >= 2u ){
                if( this.raise_UpdateProgress( (int)((fileStream.Position * 80L) / fileStream.Length / ReadTotalFileCount + progressBase ) ) ){
                    return RevitFileLoadErrorNo.Cancel;
                }

                count = reader.ReadInt32();
                if( count > 0 ){
                    for( i = count; i > 0; i -- ){
                        RevitMEPSystemType systemType = null;
                        // Kind byte 1 builds a piping system type and 2 a mechanical one.
                        switch( (int)reader.ReadByte() )
                        {
                        case 1:
                            systemType = new RevitPipingSystemType();
                            break;
                        case 2:
                            systemType = new RevitMechanicalSystemType();
                            break;
                        }

                        if( systemType != null ){
                            systemType.Read( reader, version );
                        }

                        this.mepSystemTypes[systemType.ID] = systemType;
                    }
                }

                if( this.raise_UpdateProgress( (int)((fileStream.Position * 80L) / fileStream.Length / ReadTotalFileCount + progressBase ) ) ){
                    return RevitFileLoadErrorNo.Cancel;
                }

                count = reader.ReadInt32();
                if( count > 0){
                    for(i=count; i>0; i-- ){
                        RevitMEPSystem system = null;
                        // Kind byte 1 builds a piping system, 2 a mechanical one and 3 an
                        // electrical one.
                        switch( (int)reader.ReadByte() )
                        {
                        case 1:
                            system = new RevitPipingSystem();
                            break;
                        case 2:
                            system = new RevitMechanicalSystem();
                            break;
                        case 3:
                            system = new RevitElectricalSystem();
                            break;
                        }

                        if( system != null ){
                            system.Read( reader, version );
                        }

                        this.mepSystems[system.ID] = system;
                    }
                }

                if( version >= FileFormat.Version_3 ){
                    if( this.raise_UpdateProgress( (int)((fileStream.Position * 80L) / fileStream.Length / ReadTotalFileCount + progressBase ) ) ){
                        return RevitFileLoadErrorNo.Cancel;
                    }

                    count = reader.ReadInt32();
                    if( count > 0 ){
                        for( i = count; i > 0; i -- ){
                            RevitMEPRouteType routeType = null;
                            // Kind byte 1 builds a pipe route type, 2 a duct one and 3 an electric
                            // one; only a route type that was built is read and stored.
                            switch( (int)reader.ReadByte() )
                            {
                            case 1:
                                routeType = new RevitPipeRouteType();
                                break;
                            case 2:
                                routeType = new RevitDuctRouteType();
                                break;
                            case 3:
                                routeType = new RevitElectricRouteType();
                                break;
                            }

                            if( routeType != null ){
                                routeType.Read( reader, version );
                                this.mepRouteTypes[routeType.ID] = routeType;
                            }
                        }
                    }

                    // Discards the placeholder Int32 that Write emits for formats from Version_3
                    // below Version_3_1.
                    if( version < FileFormat.Version_3_1 ){
                        reader.ReadInt32();
                    }

                    if( this.raise_UpdateProgress( (int)((fileStream.Position * 80L) / fileStream.Length / ReadTotalFileCount + progressBase ) ) ){
                        return RevitFileLoadErrorNo.Cancel;
                    }

                    count = reader.ReadInt32();
                    if( count > 0 ){
                        for( i = count; i > 0; i -- ){
                            RevitLayer layer = new RevitLayer();
                            layer.Read( reader, version );
                            this.layers.Add( layer.ID, layer );
                        }
                    }

                    if( this.raise_UpdateProgress( (int)((fileStream.Position * 80L) / fileStream.Length / ReadTotalFileCount + progressBase ) ) ){
                        return RevitFileLoadErrorNo.Cancel;
                    }

                    count = reader.ReadInt32();
                    if( count > 0 ){
                        for( i = count; i > 0; i -- ){
                            // The key is read before the parameters body, mirroring Write, and an
                            // existing key is overwritten.
                            int key = reader.ReadInt32();
                            RevitParameters parameters = new RevitParameters();
                            parameters.Read( reader, version );
                            this.projectParameters[key] = parameters;
                        }
                    }

                    if( this.raise_UpdateProgress( (int)((fileStream.Position * 80L) / fileStream.Length / ReadTotalFileCount + progressBase ) ) ){
                        return RevitFileLoadErrorNo.Cancel;
                    }

                    count = reader.ReadInt32();
                    if( count > 0 ){
                        for( i = count; i > 0; i -- ){
                            // BinaryReader.ReadString reads a length-prefixed string; when a name
                            // repeats, its last order is kept.
                            string name = reader.ReadString();
                            int order = reader.ReadInt32();
                            this.parameterOrders[name] = order;
                        }
                    }                    
                }

                if( this.raise_UpdateProgress( (int)((fileStream.Position * 80L) / fileStream.Length / ReadTotalFileCount + progressBase ) ) ){
                    return RevitFileLoadErrorNo.Cancel;
                }

                count = reader.ReadInt32();
                if( count > 0 ){
                    for( i = count; i > 0; i-- ){
                        RevitMEPFamily family = new RevitMEPFamily();
                        family.Read( reader, version );
                        this.mepFamilies[family.ID] = family;
                    }
                }

                if( this.raise_UpdateProgress( (int)((fileStream.Position * 80L) / fileStream.Length / ReadTotalFileCount + progressBase ) ) ){
                    return RevitFileLoadErrorNo.Cancel;
                }

                count = reader.ReadInt32();
                if( count > 0 ){
                    for( i = count; i > 0; i-- ){
                        RevitConnectorLinkage connectorLinkage = new RevitConnectorLinkage();
                        connectorLinkage.Read( reader, version );
                        // Keyed by ConnectorID, so when two linkages share a connector only the
                        // later one remains.
                        this.connectorLinkages[connectorLinkage.ConnectorID] = connectorLinkage;
                    }
                }

                if( this.raise_UpdateProgress( (int)((fileStream.Position * 80L) / fileStream.Length / ReadTotalFileCount + progressBase ) ) ){
                    return RevitFileLoadErrorNo.Cancel;
                }

                // Group names follow the linkages only from Version_3, the same gate Write uses.
                if( version >= FileFormat.Version_3 ){
                    bunruiGroupNameDictionary.Read( reader, version );
                }

                if( version >= FileFormat.Version_4_2 ){
                    count = reader.ReadInt32();
                    if( count > 0 ){
                        for(i=count; i>0; i -- ){
                            RevitBoardType boardType = null;
                            // Kind byte 1 builds a wall board type, 2 a floor one, 3 a ceiling one
                            // and 4 a roof one.
                            switch( (int)reader.ReadByte() )
                            {
                            case 1:
                                boardType = new RevitBoardWallType();
                                break;
                            case 2:
                                boardType = new RevitBoardFloorType();
                                break;
                            case 3:
                                boardType = new RevitBoardCeilingType();
                                break;
                            case 4:
                                boardType = new RevitBoardRoofType();
                                break;
                            }

                            if( boardType != null ){
                                boardType.Read( reader, version );
                                this.boardTypes[boardType.ID] = boardType;
                            }
                        }
                    }
                }
            }

            // Parts and elements are present in every version and come last; each item is preceded
            // by a progress check, so a long load can be cancelled between items.
            count = reader.ReadInt32();
            if( count > 0 ){
                for( i = 0; i < count; ++ i ){
                    if( this.raise_UpdateProgress( (int)((fileStream.Position * 80L) / fileStream.Length / ReadTotalFileCount + progressBase ) ) ){
                        GC.KeepAlive( this );
                        return RevitFileLoadErrorNo.Cancel;
                    }

                    RevitParts parts = new RevitParts();
                    parts.Read( reader, version );
                    partsCollection.Add( parts );
                }
            }

            count = reader.ReadInt32();
            if( count > 0 ){
                for( i = 0; i < count; i++ ){
                    if( this.raise_UpdateProgress( (int)((fileStream.Position * 80L) / fileStream.Length / ReadTotalFileCount + progressBase ) ) ){
                        GC.KeepAlive( this );
                        return RevitFileLoadErrorNo.Cancel;
                    }

                    // ReadElement reads the type byte and builds the subclass; elements.Add
                    // replaces any element that has the same ID.
                    RevitElement element = RevitElements.ReadElement( reader, version );
                    elements.Add( element );
                }
            }

            GC.KeepAlive( this );
            // Success is returned only once every section has been read without a cancel.
            return RevitFileLoadErrorNo.Success;
        }
    }
}
