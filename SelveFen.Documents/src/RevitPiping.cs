/*
 * Defines MEP system types, systems and route types and their binary layout. Systems and route
 * types each have an abstract base that reads and writes the shared fields in a fixed order. The
 * electrical system appends one string after the base fields, and route types add a parameter
 * block from Version_4_2. The other subclasses only report their kind, which the stream does not
 * carry, so the caller must create the right subclass before calling Read.
 */
using System;
using System.IO;

namespace SelveFen.Documents
{
    //****************************************
    // 配管システム種別
    //****************************************
    public class RevitPipingSystemType : RevitMEPSystemType
    {
        public RevitPipingSystemType()
        {
        }

        /// <summary>
        /// These system types add nothing to their base except the kind they report.
        /// </summary>
        public override RevitMEPSystemKinds MEPSystemKind { get { return RevitMEPSystemKinds.Piping; } }
    }

    //****************************************
    // 機械システム種別
    //****************************************
    public class RevitMechanicalSystemType : RevitMEPSystemType
    {
        public RevitMechanicalSystemType()
        {
        }

        public override RevitMEPSystemKinds MEPSystemKind { get { return RevitMEPSystemKinds.Mechanical; } }
    }

    //****************************************
    // 系統
    //****************************************
    public abstract class RevitMEPSystem
    {
        public int ID;                              // 系統id
        public int SystemTypeID;                    // タイプid
        public string Name;                         // 名前

        public abstract RevitMEPSystemKinds MEPSystemKind { get; }

        public RevitMEPSystem()
        {
        }

        //========================================
        // 復旧
        //========================================
        public virtual void Read(BinaryReader reader, uint version)
        {
            // The base layout is system id, type id, then name. A subclass that extends it must
            // call this first so that its own fields follow.
            ID = reader.ReadInt32();
            SystemTypeID = reader.ReadInt32();
            Name = reader.ReadString();

            GC.KeepAlive(this);
        }

        //========================================
        // 保存
        //========================================
        public virtual void Write(BinaryWriter writer, uint version)
        {
            writer.Write(ID);
            writer.Write(SystemTypeID);
            Calc.WriteString(writer, Name);

            GC.KeepAlive(this);
        }
    }

    //****************************************
    // 系統
    //****************************************
    public class RevitPipingSystem : RevitMEPSystem
    {
        /// <summary>
        /// The piping and mechanical systems share the base layout exactly and differ only in the
        /// kind they report.
        /// </summary>
        public override RevitMEPSystemKinds MEPSystemKind { get { return RevitMEPSystemKinds.Piping; } }
    }

    //****************************************
    // 系統
    //****************************************
    public class RevitMechanicalSystem : RevitMEPSystem
    {
        public override RevitMEPSystemKinds MEPSystemKind { get { return RevitMEPSystemKinds.Mechanical; } }
    }

    //****************************************
    // 系統
    //****************************************
    public class RevitElectricalSystem : RevitMEPSystem
    {
        /// <summary>
        /// Stored in the stream after the base fields: written with Calc.WriteString and read back
        /// with ReadString.
        /// </summary>
        public string ElectricalSystemType;

        public override RevitMEPSystemKinds MEPSystemKind { get { return RevitMEPSystemKinds.Electrical; } }

        //========================================
        // 復旧
        //========================================
        public override void Read(BinaryReader reader, uint version)
        {
            // Base fields are read first and the electrical system type string after them,
            // matching the order in Write.
            base.Read(reader, version);

            ElectricalSystemType = reader.ReadString();

            GC.KeepAlive(this);
        }

        //========================================
        // 保存
        //========================================
        public override void Write(BinaryWriter writer, uint version)
        {
            base.Write(writer, version);

            Calc.WriteString(writer, ElectricalSystemType);

            GC.KeepAlive(this);
        }
    }

    //****************************************
    // 系統経路種別
    //****************************************
    public abstract class RevitMEPRouteType
    {
        /// <summary>
        /// Replaceable through Parameters. Read fills whichever instance is current, and for
        /// streams before Version_4_2 it stays as the constructor made it.
        /// </summary>
        private RevitParameters parameters;

        public int ID;
        public int CategoryID;
        public string Name;
        public string BunruiGroupKey;

        public abstract RevitMEPRouteKinds MEPRouteKind { get; }

        public RevitMEPRouteType()
        {
            parameters = new RevitParameters();
        }

        public override string ToString()
        {
            return Name;
        }

        //========================================
        // 引数設定
        //========================================
        public RevitParameters Parameters
        {
            set { parameters = value; }
            get { return parameters; }
        }

        //========================================
        // 復旧
        //========================================
        public virtual void Read(BinaryReader reader, uint version)
        {
            // The order matches Write: id, category id, name, classification key, then the
            // parameter block from Version_4_2 on.
            ID = reader.ReadInt32();
            CategoryID = reader.ReadInt32();
            Name = reader.ReadString();
            BunruiGroupKey = reader.ReadString();   // 分類グループ
            if (version >= FileFormat.Version_4_2)
                parameters.Read(reader, version);

            GC.KeepAlive(this);
        }

        //========================================
        // 保存
        //========================================
        public virtual void Write(BinaryWriter writer, uint version)
        {
            writer.Write(ID);
            writer.Write(CategoryID);
            Calc.WriteString(writer, Name);
            Calc.WriteString(writer, BunruiGroupKey);
            // The same version test guards both sides. Writing with a version below Version_4_2
            // drops the parameters, so they do not survive a save in that format.
            if (version >= FileFormat.Version_4_2)
                parameters.Write(writer, version);

            GC.KeepAlive(this);
        }
    }

    //****************************************
    // 配管系統種別
    //****************************************
    public class RevitPipeRouteType : RevitMEPRouteType
    {        
        public RevitPipeRouteType()
        {
        }

        /// <summary>
        /// Route type subclasses only report a kind. The stream stores no kind, so the caller must
        /// pick the subclass before calling Read.
        /// </summary>
        public override RevitMEPRouteKinds MEPRouteKind { get { return RevitMEPRouteKinds.Pipe; } }
    }

    //****************************************
    // ダクト系統種別
    //****************************************
    public class RevitDuctRouteType : RevitMEPRouteType
    {
        public RevitDuctRouteType()
        {
        }

        public override RevitMEPRouteKinds MEPRouteKind { get { return RevitMEPRouteKinds.Duct; } }
    }

    //****************************************
    // 電気線種別
    //****************************************
    public class RevitElectricRouteType : RevitMEPRouteType
    {
        public RevitElectricRouteType()
        {
        }

        public override RevitMEPRouteKinds MEPRouteKind { get { return RevitMEPRouteKinds.Electric; } }
    }
}
