/*
 * Describes board types for walls, floors and ceilings and saves them to a binary stream. The
 * abstract base holds an id, a category id, a name and a parameter set, and its Read and Write
 * handle them in one fixed order. Each subclass only reports its board kind. The version number is
 * passed through to the parameter set and is not checked here.
 */
using System;
using System.IO;

namespace SelveFen.Documents
{
    //****************************************
    // 板種別
    //****************************************
    public abstract class RevitBoardType
    {
        /// <summary>
        /// Created in the constructor and replaceable through Parameters. Read and Write work on
        /// whichever instance is current when they run.
        /// </summary>
        private RevitParameters parameters;

        public int ID;
        public int CategoryID;
        public string Name;

        public abstract RevitBoardKinds BoardKind { get; }

        //========================================
        // 構築
        //========================================
        public RevitBoardType()
        {
            parameters = new RevitParameters();
        }

        //========================================
        // 引数設定
        //========================================
        public RevitParameters Parameters
        {
            set { parameters = value; }
            get { return parameters; }
        }

        public override string ToString()
        {
            return Name;
        }

        //========================================
        // 復旧
        //========================================
        public virtual void Read(BinaryReader reader, uint version)
        {
            // The read order must match Write: ID, CategoryID, Name, then the parameter block. A
            // change on one side alone shifts every later field in the stream.
            ID = reader.ReadInt32();
            CategoryID = reader.ReadInt32();
            Name = reader.ReadString();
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
            parameters.Write(writer, version);

            GC.KeepAlive(this);
        }
    }

    //****************************************
    // 壁種別
    //****************************************
    public class RevitBoardWallType : RevitBoardType
    {
        public RevitBoardWallType()
        {
        }

        /// <summary>
        /// Subclasses differ only in the kind they report, and the stream does not record that
        /// kind, so the caller must create the right subclass before calling Read.
        /// </summary>
        public override RevitBoardKinds BoardKind { get { return RevitBoardKinds.Wall; } }
    }

    //****************************************
    // 床種別
    //****************************************
    public class RevitBoardFloorType : RevitBoardType
    {
        public RevitBoardFloorType()
        {
        }

        public override RevitBoardKinds BoardKind { get { return RevitBoardKinds.Floor; } }
    }

    //****************************************
    // 天井種別
    //****************************************
    public class RevitBoardCeilingType : RevitBoardType
    {
        public RevitBoardCeilingType()
        {
        }

        public override RevitBoardKinds BoardKind { get { return RevitBoardKinds.Ceiling; } }
    }
}
