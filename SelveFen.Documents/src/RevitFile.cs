/*
 * Reads and writes a project snapshot holding built-in category names and IDs, the project
 * location and geodetic values, project parameters and a set of RevitContents keyed by ID. It has
 * two on-disk formats chosen by version. The older one is a binary stream with a plain header
 * string and version number, followed by a GZip-compressed body. The newer one writes Header.xml,
 * ProjectInformation.dat and one Document.dat per contents into the temporary folder and then
 * packs that folder into a zip. Load tries the older format first and switches to the zip reader
 * when that reports an invalid header; both paths forward progress from RevitContents and from the
 * zip library through UpdateProgress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections;
using System.IO;
using System.IO.Compression;
using System.Xml;

using DotCAD.Math;
using Ionic.Zip;

namespace SelveFen.Documents
{
    /// <summary>
    /// Revitファイルのクラス
    /// Revit File class
    /// </summary>
    public class RevitFile
    {
        #region クラス定数定義
        /// <summary>
        /// RevitファイルのZipファイルを開くときのパスワード
        /// RevitFile zip file password
        /// </summary>
        private const string filePassword = "<zip-password>";
        /// <summary>
        /// Revit ⇒ 記録メディアファイルのヘッダ
        /// Revit ⇒ Recording media file header
        /// </summary>
        public const string FileFormatFromRevitHeader = "SyrarioLink FromRevit Format";
        /// <summary>
        /// 記録メディアファイル ⇒ Revitファイルのヘッダ
        /// Recording media file ⇒ Revit file header
        /// </summary>
        public const string FileFormatToRevitHeader = "SyrarioLink ToRevit Format";
		/// <summary>
		/// 読込み可能な記録メディアファイルのバージョン
		/// Highest version of the recording media file that can be read
		/// </summary>
		public const int EnabledReadFileVersion = FileFormat.Version_4_5;

        #endregion

        #region イベント定義
        /// <summary>
        /// 読込み処理中の進捗表示ハンドラ
        /// Progress display handler during loading process
        /// </summary>
        public event RevitContentsUpdateProgressHandler UpdateProgress;
        #endregion

        #region メンバー変数定義
        /// <summary>
        /// 再要求無しで読み書きしたファイルの形式の一時保存フォルダ
        /// Temporary storage folder for files read / written without request
        /// </summary>
        private string temporaryFolder;
        /// <summary>
        /// 再要求無しで読み書きしたファイルのバージョン
        /// File version read / write without request
        /// </summary>
        public UInt32 LoadFileFormatVersion = 0;

        /// <summary>
        /// ジェネレータバージョン名
        /// Generator version name
        /// </summary>
        public string GeneratorVersionName;
        /// <summary>
        /// アプリケーションのバージョン名
        /// Application version name
        /// </summary>
        public string AppVersionName;
        /// <summary>
        /// アプリケーションビルドバージョン
        /// Application build version
        /// </summary>
        public string AppVersionBuild;
        /// <summary>
        /// アプリケーション言語
        /// Application language
        /// </summary>
        public string AppLanguage;

        /// <summary>
        /// 組込みカテゴリのIDの辞書(キー：名前、値：ID)
        /// Dictionary of built-in category IDs (Key: name, value: ID)
        /// </summary>
        private Dictionary<string, int> idsOfBuiltInCategories;
        /// <summary>
        /// 組込みカテゴリの名前の辞書(キー：ID、値：名前)
        /// Dictionary of built-in category names (Key: ID, value: name)
        /// </summary>
        private Dictionary<int, string> builtInCategoryOfIDs;

        /// <summary>
        /// Documentの辞書(キー：ID、値：Contents)
        /// Document dictionary (Key: ID, Value: Contents)
        /// </summary>
        private Dictionary<int, RevitContents> contentsDictionary;
        /// <summary>
        /// プロジェクト情報のパラメータ
        /// Project information parameters
        /// </summary>
        private RevitParameters projectInformation;
        /// <summary>
        /// プロジェクトの位置名
        /// Project location name
        /// </summary>
        public Point ProjectLocation;
		/// <summary>
		/// 緯度
		/// Latitude
		/// </summary>
        public double Latitude;
		/// <summary>
		/// 経度
		/// Longitude
		/// </summary>
        public double Longitude;
		/// <summary>
		/// 標高
		/// altitude
		/// </summary>
        public double Elevation;
		/// <summary>
		/// プロジェクトの方位角
		/// Azimuth of the project
		/// </summary>
        public double Direction;

        /// 型替え読込み時の進行状況計算用変数
        /// Variables for calculating the progress at the time of casting
        private int progressEntriesTotal;
        /// <summary>
        /// These two counters are shared by OnSaveProgressEvent and OnExtractProgressEvent: the
        /// before-entry event stores them and the later byte-count events read them, so they only
        /// hold meaningful values during a zip save or extract.
        /// </summary>
        private int progressEntriesCurrent;
 
        #endregion

        #region メンバー関数定義
        /// <summary>
        /// コンストラクタ
        /// constructor
        /// </summary>
        /// <param name="temporaryFolder">一時保存フォルダ</param>
        public RevitFile(string temporaryFolder)
        {
            // All four collections start empty and are filled by Load or by callers. The folder is
            // kept exactly as given; if it is null or empty, the zip-based save returns without
            // writing anything and the zip-based load returns InvalidHeader.
            contentsDictionary = new Dictionary<int, RevitContents>();
            projectInformation = new RevitParameters();
            idsOfBuiltInCategories = new Dictionary<string, int>();
            builtInCategoryOfIDs = new Dictionary<int, string>();
            this.temporaryFolder = temporaryFolder;
        }

        /// <summary>
        /// 進捗イベントを送信する
        /// Raise progress event
        /// </summary>
        /// <param name="value">進捗位置
        /// Progress position</param>
        /// <returns>ハンドラの戻り値(ハンドラ無しはfalse)</returns>
        protected bool raise_UpdateProgress(int value)
        {
            // The event is copied to a local before the null test, so a handler removed between
            // the test and the call cannot leave a null delegate to invoke.
            RevitContentsUpdateProgressHandler handler = UpdateProgress;
            if (handler != null)
            {
                return handler(value);
            }

            // With no subscriber the result is false; OnUpdateProgress passes this value back to
            // the RevitContents that raised the progress.
            return false;
        }

        /// <summary>
        /// 組込みカテゴリのIDの辞書を取得(キー：名前、値：ID)
        /// Get dictionary of built-in category IDs (Key: name, value: ID)
        /// </summary>
        public Dictionary<string, int> IDsOfBuiltInCategories
        {
            // The getter returns the live dictionary itself, so edits made through it change what
            // Save writes, and edits that bypass SetBuiltInCategory can leave this map and
            // BuiltInCategoryOfIDs no longer inverse to each other.
            get { return idsOfBuiltInCategories; }
        }
        /// <summary>
        /// 組込みカテゴリの名前の辞書を取得(キー：ID、値：名前)
        /// Get dictionary of built-in category names (Key: ID, value: name)
        /// </summary>
        public Dictionary<int, string> BuiltInCategoryOfIDs
        {
            // The live ID-to-name map; Save writes its entries in the map's enumeration order.
            get { return builtInCategoryOfIDs; }
        }
        /// <summary>
        /// プロジェクト情報のパラメータを取得
        /// Get project information parameters
        /// </summary>
        public RevitParameters ProjectInformation
        {
            get { return projectInformation; }
        }
        /// <summary>
        /// 一時保存フォルダを取得
        /// Get temporary storage folder
        /// </summary>
        public string TemporaryFolder
        {
            get { return temporaryFolder; }
        }

        /// <summary>
        /// 組込みカテゴリ名を取得
        /// Get built-in category name
        /// </summary>
        /// <param name="categoryID">カテゴリID</param>
        /// <returns>組込みカテゴリ名</returns>
        public string get_BuiltInCategory(int categoryID)
        {
            string builtInCategory = null;
            // An unknown ID gives an empty string rather than null, so a caller cannot tell an
            // unregistered ID from one registered with an empty name.
            if (builtInCategoryOfIDs.TryGetValue(categoryID, out builtInCategory) == false)
            {
                return "";
            }

            return builtInCategory;
        }

        /// <summary>
        /// カテゴリIDを取得
        /// Get category ID
        /// </summary>
        /// <param name="builtInCategory">組込みカテゴリ名</param>
        /// <returns>カテゴリID</returns>
        public int get_CategoryID(string builtInCategory)
        {
            int categoryID;
            // A name that is not registered gives 0 rather than an exception; a null name still
            // throws ArgumentNullException from the dictionary lookup.
            if (idsOfBuiltInCategories.TryGetValue(builtInCategory, out categoryID) == false)
            {
                return 0;
            }

            return categoryID;
        }

        /// <summary>
        /// Documentのキー情報を取得
        /// Get key information of Document
        /// </summary>
        public Dictionary<int,RevitContents>.KeyCollection Keys
        {
            // A live key view: adding contents while a caller enumerates it makes that enumeration
            // throw.
            get { return contentsDictionary.Keys; }
        }

        /// <summary>
        /// Documentの値情報を取得
        /// Get Document value information
        /// </summary>
        public Dictionary<int,RevitContents>.ValueCollection Values
        {
            // A live value view over the same dictionary; it follows the same enumeration rules as
            // Keys.
            get { return contentsDictionary.Values; }
        }

        /// <summary>
        /// Contentsをインデックス付けで取得
        /// Get Contents by indexing
        /// </summary>
        /// <param name="contentsId">ContentsのID</param>
        /// <returns>Contentsのインスタンス</returns>
        [System.Runtime.CompilerServices.IndexerName("Contents")]
        public RevitContents this[int contentsId]
        {
            get
            {
                RevitContents contents = null;
                // A missing ID gives null instead of the KeyNotFoundException a plain dictionary
                // indexer would throw.
                if (contentsDictionary.TryGetValue(contentsId, out contents) == false)
                {
                    return null;
                }

                return contents;
            }
        }

        /// <summary>
        /// Contentsを読込み順の位置で取得
        /// Get Contents by its position in load order
        /// </summary>
        /// <param name="index">位置(0から)</param>
        /// <returns>Contentsのインスタンス(範囲外はnull)</returns>
        public RevitContents GetContents(int index)
        {
            // Negative or too-large positions give null rather than throwing.
            if (index < 0 || index >= contentsDictionary.Count)
            {
                return null;
            }

            // ElementAt walks the value collection from the start on every call, so the cost grows
            // with the index, and the position follows the dictionary's enumeration order.
            return contentsDictionary.Values.ElementAt(index);
        }

        /// <summary>
        /// 進捗ハンドラが非nullの場合に進捗イベントを送信する
        /// Send progress event when progress handler is non-null
        /// </summary>
        /// <param name="progressPosition">進捗位置（百分率[%]　0～100）
        /// Progress position (percentage [%] 0 to 100)</param>
        private bool OnUpdateProgress(int progressPosition)
        {
            // Subscribed to each RevitContents during Save and Load, so progress raised inside a
            // contents reaches UpdateProgress and the handler's answer goes back to that contents.
            return raise_UpdateProgress( progressPosition );
        }

        /// <summary>
        /// Contentsを追加する
        /// Add Contents
        /// </summary>
        /// <param name="contents">Documentのインスタンス</param>
        public void AddContents(RevitContents contents)
        {
            // Contents are keyed by their own ContentsID, so adding a second contents with the
            // same ID replaces the first.
            contentsDictionary[contents.ContentsID] = contents;
        }

        /// <summary>
        /// 組込みカテゴリを設定する
        /// Set built-in category
        /// </summary>
        /// <param name="categoryID">カテゴリID</param>
        /// <param name="builtInCategory">組込みカテゴリ名</param>
        public void SetBuiltInCategory(int categoryID, string builtInCategory)
        {
            // Both maps are written so each lookup direction works. Reusing a name is not undone
            // in the other map: after (-5,"A") and then (-6,"A"), "A" maps to -6, but -5 still
            // maps to "A".
            builtInCategoryOfIDs[categoryID] = builtInCategory;
            idsOfBuiltInCategories[builtInCategory] = categoryID;
        }

        /// <summary>
        /// ver 2.0/3.2 -> 記録ファイルの保存
        /// ver 2.0/3.2 -> Save recording file
        /// </summary>
        /// <param name="filename">フルパスファイル名</param>
        /// <param name="fileType">ファイルタイプ</param>
		/// <param name="version">バージョン</param>
        private void Save_Under_3_2(string filename, RevitFileType fileType, UInt32 version)
        {
            // Layout: an uncompressed header string and a UInt32 version, then a GZip body with
            // the version strings, the category table, location values, project parameters, a
            // contents count and each contents. Sections are gated by version so older readers
            // find only the fields they expect.
            FileStream fileStream = new FileStream(filename, FileMode.Create, FileAccess.Write);
            BinaryWriter writer = new BinaryWriter(fileStream);

            // Any type other than ToRevit, including Unknown, gets the FromRevit header.
            if (fileType == RevitFileType.ToRevit)
            {
                //記録メディアファイルのセーブ
                Calc.WriteString( writer, FileFormatToRevitHeader );
            }
            else
            {
                //Revitファイルのセーブ
                Calc.WriteString( writer, FileFormatFromRevitHeader );
            }
            // The version goes out as four bytes of UInt32; Load_Under_3_2 reads it back with
            // ReadInt32 and casts it to UInt32.
            writer.Write(version);


            // leaveOpen is true so that closing the GZip stream at the end flushes the compressed
            // trailer without closing fileStream, which is closed separately afterwards.
            GZipStream gzipStream = new GZipStream(fileStream, CompressionMode.Compress, true);
            BinaryWriter compWriter = new BinaryWriter(gzipStream);

            // 1.29.00で追加
            //Added in 1.29.00
            if (version >= FileFormat.Version_3)
            {
                // The four version strings open the compressed body, in the same order
                // Load_Under_3_2 reads them.
                Calc.WriteString( compWriter, GeneratorVersionName );
                Calc.WriteString( compWriter, AppVersionName );
                Calc.WriteString( compWriter, AppVersionBuild );
                Calc.WriteString( compWriter, AppLanguage );
            }

            // Ver1.0.2 - 1.28.01で追加
            // Added in Ver1.0.2 - 1.28.01
            if (version >= FileFormat.Version_2_1)
            {
                // The category table is a count followed by (ID, name) pairs; the loader rebuilds
                // both maps from these pairs.
                compWriter.Write(builtInCategoryOfIDs.Count);
                foreach (int categoryID in builtInCategoryOfIDs.Keys)
                {
                    compWriter.Write(categoryID);

                    string builtInCategory = builtInCategoryOfIDs[categoryID];
                    Calc.WriteString( compWriter, builtInCategory );
                }

                // 1.13.00で追加
                // Added in 1.13.00
                Calc.WritePoint(compWriter, ProjectLocation);
                // After the location point come four doubles in the fixed order latitude,
                // longitude, elevation, direction, and the loader reads them in that same order.
                compWriter.Write(Latitude);
                compWriter.Write(Longitude);
                compWriter.Write(Elevation);
                compWriter.Write(Direction);

                // 1.28.00で追加
                // Added in 1.28.00
                projectInformation.Write(compWriter, version);

                // The contents count is written only in this version range; below it, the format
                // holds a single contents without a count or ID.
                compWriter.Write(contentsDictionary.Count);
            }
            // Progress covers all contents together: the total of parts plus elements is counted
            // first, and each contents then gets its starting offset. For two contents with 10+5
            // and 3+2 items, the total is 20, the first starts at 0 and the second at 15.
            int addParts = 0;
            int totalParts = 0;
            foreach (int contentsId in contentsDictionary.Keys)
            {
                RevitContents contents = contentsDictionary[contentsId];

                totalParts += contents.PartsCollection.Count;
                totalParts += contents.Elements.Count;
            }

            foreach (int contentsId in contentsDictionary.Keys)
            {
                RevitContents contents = contentsDictionary[contentsId];

                // 1.13.00で追加
                // Added in 1.13.00
                if (version >= FileFormat.Version_2_1)
                {
                    // From Version_2_1 on, each contents is preceded by its ID, which the loader
                    // uses as the dictionary key.
                    compWriter.Write(contentsId);
                }

                contents.WriteOffsetProgressCount = addParts;
                contents.WriteTotalProgressCount = totalParts;
                // The subscription is added on every save, so saving the same contents more than
                // once attaches the handler again each time.
                contents.UpdateProgress += OnUpdateProgress;

                contents.Write(compWriter, version);
                // At version 2 or below only the first contents is written, matching the
                // single-contents layout that the loader reads for old versions.
                if (version <= 2)
                {
                    break;
                }
                // The offset grows only after the write, so the next contents reports its progress
                // after everything written before it.
                addParts += contents.PartsCollection.Count;
                addParts += contents.Elements.Count;
            }

            // The GZip stream must be closed before the file stream so that the compressed data
            // and trailer reach the file.
            gzipStream.Close();
            fileStream.Close();
        }

        /// <summary>
        /// 1.3以上保存中の進捗イベント
        /// Progress event during storage of 1.3 or more
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">進捗イベント引数</param>
        private void OnSaveProgressEvent(object sender, SaveProgressEventArgs e)
        {
            // At the start of each entry the library reports the total number of entries and how
            // many are already saved; the byte events that follow use these values.
            if (e.EventType == ZipProgressEventType.Saving_BeforeWriteEntry)
            {
                progressEntriesTotal = e.EntriesTotal;
                progressEntriesCurrent = e.EntriesSaved;
            }
            if (e.EventType == ZipProgressEventType.Saving_EntryBytesRead)
            {
                // Progress is scaled to 0–20 over the whole zip. With 4 entries, 1 already saved
                // and half of the current entry read: 1/4*20 + 20/4*0.5 = 5 + 2.5 = 7.5, which is
                // cast to 7. On the last entry fully read the value reaches 20.
                double entriesCurrent = progressEntriesCurrent;
                double bytesTransferred = e.BytesTransferred;
                double fileRatio = bytesTransferred / e.TotalBytesToTransfer;
                double entriesTotal = (double)progressEntriesTotal;
                raise_UpdateProgress
                (
                    (int)((entriesCurrent / entriesTotal * 20.0 + 20.0 / entriesTotal * fileRatio))
                );
            }
        }

        /// <summary>
        /// ver 3.4以上 ヘッダ情報のファイルセーブ
        /// ver 3.4 and above Save header information file
        /// </summary>
        /// <param name="saveFolder">一時フォルダ</param>
        /// <param name="fileType">ファイルタイプ</param>
		/// <param name="version">バージョン</param>
		/// <returns>正常に処理できたらtrue</returns>
        private bool Save_Over_4_Header( string saveFolder, RevitFileType fileType, UInt32 version )
        {
            // Xml.CreateXmlDocument is expected to supply a document that already has a root
            // element; the method stops with false if either the document or its root is missing.
            XmlDocument xmlData = Xml.CreateXmlDocument();
            if( xmlData == null )
            {
                return false;
            }

            XmlElement rootElement = xmlData.DocumentElement;
            if( rootElement == null )
            {
                return false;
            }

            XmlElement element;
            // Each child is created in the root's namespace, so the names match when
            // Load_Over_4_Header compares element names.
            element = xmlData.CreateElement( "FileType", rootElement.NamespaceURI );
            if (element != null)
            {
                if (fileType == RevitFileType.ToRevit)
                {
                    // The same header strings as the binary format mark the direction;
                    // Load_Over_4_Header compares them when a specific file type is requested.
                    element.InnerText = FileFormatToRevitHeader;
                }
                else
                {
                    element.InnerText = FileFormatFromRevitHeader;
                }
                rootElement.AppendChild( element );
            }

            element = xmlData.CreateElement( "FileVersion", rootElement.NamespaceURI );
            if (element != null)
            {
                // The version packs the major number in bits 8–15 and the minor number in bits
                // 0–7. For example, 0x0405 is written as "4.5", and any bits above 16 are dropped.
                uint major = (version >> 8) & 0xFF;
                uint minor = (version >> 0) & 0xFF;
                element.InnerText = major.ToString() + "." + minor.ToString();
                rootElement.AppendChild( element );
            }

            element = xmlData.CreateElement( "GeneratorVersionName", rootElement.NamespaceURI );
            if (element != null)
            {
                // The four version strings are copied as they are; Load_Over_4_Header reads them
                // back by element name.
                element.InnerText = GeneratorVersionName;
                rootElement.AppendChild( element );
            }

            element = xmlData.CreateElement( "AppVersionName", rootElement.NamespaceURI );
            if (element != null)
            {
                element.InnerText = AppVersionName;
                rootElement.AppendChild( element );
            }

            element = xmlData.CreateElement( "AppVersionBuild", rootElement.NamespaceURI );
            if (element != null)
            {
                element.InnerText = AppVersionBuild;
                rootElement.AppendChild( element );
            }

            element = xmlData.CreateElement( "AppLanguage", rootElement.NamespaceURI );
            if (element != null)
            {
                element.InnerText = AppLanguage;
                rootElement.AppendChild( element );
            }

            try
            {
                // The name Header.xml is fixed because Load_Over_4_Header opens that exact file
                // after extraction. A save failure returns false instead of throwing.
                xmlData.Save( Path.Combine( saveFolder, "Header.xml" ) );
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// ver 3.4以上 プロジェクト情報のファイルセーブ
        /// ver 3.4 and above Save project information file
        /// </summary>
        /// <param name="saveFolder">一時フォルダ</param>
        /// <param name="fileType">ファイルタイプ</param>
		/// <param name="version">バージョン</param>
        private void Save_Over_4_ProjectInformation(string saveFolder, RevitFileType fileType, UInt32 version)
        {
            // The content matches the project block in the older compressed body: category table,
            // location, four doubles and parameters. It is written uncompressed here and has no
            // contents count, because each contents gets its own file.
            FileStream fileStream = new FileStream(Path.Combine(saveFolder, "ProjectInformation.dat"), FileMode.Create, FileAccess.Write);
            BinaryWriter writer = new BinaryWriter(fileStream);

            // The table is a count followed by (ID, name) pairs, which
            // Load_Over_4_ProjectInformation reads back in the same order.
            writer.Write(builtInCategoryOfIDs.Count);
            foreach (int categoryID in builtInCategoryOfIDs.Keys)
            {
                writer.Write(categoryID);

                string builtInCategory = builtInCategoryOfIDs[categoryID];
                Calc.WriteString(writer, builtInCategory);
            }

            Calc.WritePoint(writer, ProjectLocation);
            writer.Write(Latitude);
            writer.Write(Longitude);
            writer.Write(Elevation);
            writer.Write(Direction);

            // The version is passed on so the parameters can write a layout that depends on the
            // version; the loader passes the version taken from Header.xml.
            projectInformation.Write(writer, version);

            fileStream.Close();
        }

        /// <summary>
        /// ver 3.4以上 ドキュメントのファイルセーブ
        /// ver 3.4 and above to save document file
        /// </summary>
        /// <param name="filename">フルパスファイル名</param>
        /// <param name="fileType">ファイルタイプ</param>
		/// <param name="version">バージョン</param>
        private void Save_Over_4(string filename, RevitFileType fileType, UInt32 version)
        {
            // All parts are first written as files into the temporary folder and then zipped, so a
            // missing folder ends the save with no output file and no error.
            string saveFolder = temporaryFolder;
            if (string.IsNullOrEmpty(saveFolder))
            {
                return;
            }

            //ヘッダ情報保存
            Save_Over_4_Header( saveFolder, fileType, version );

            //プロジェクト情報保存
            Save_Over_4_ProjectInformation(saveFolder, fileType, version);

            // As in the older writer, the total is counted before any contents is written, so each
            // Document.dat write reports progress against the whole save.
            int totalParts = 0;
            foreach (int contentsId in contentsDictionary.Keys)
            {
                RevitContents contents = contentsDictionary[contentsId];
                totalParts += contents.PartsCollection.Count;
                totalParts += contents.Elements.Count;
            }

            int addParts = 0;
            foreach (int contentsId in contentsDictionary.Keys)
            {
                RevitContents contents = contentsDictionary[contentsId];

                // The loader takes each immediate subfolder of Documents, opens Document.dat there
                // and parses the contents ID from the folder's name, so the folder given here must
                // follow that pattern.
                string documentFolder = contents.GetDocumentFolder(saveFolder);

                FileStream fileStream = new FileStream(Path.Combine(documentFolder, "Document.dat"), FileMode.Create, FileAccess.Write);
                BinaryWriter writer = new BinaryWriter(fileStream);

                // The offset and total let each contents report overall rather than per-file
                // progress; the same handler subscription as in the older writer is added.
                contents.WriteOffsetProgressCount = addParts;
                contents.WriteTotalProgressCount = totalParts;
                contents.UpdateProgress += OnUpdateProgress;

                contents.Write(writer, version);

                addParts += contents.PartsCollection.Count;
                addParts += contents.Elements.Count;

                fileStream.Close();
            }

            //Zipファイル化します
            using (ZipFile zip = new ZipFile(Encoding.UTF8))
            {
                // Zip64 is forced for every save, whatever the size of the entries.
                zip.UseZip64WhenSaving = Zip64Option.Always;

                // The password is applied only when the constant is non-empty; Load_Over_4 uses
                // the same rule before extracting.
                if( string.IsNullOrEmpty( filePassword ) == false )
                {
                    zip.Password = filePassword;
                }

                // The whole temporary folder is added, so any other files already in it are packed
                // as well. The progress handler is attached before Save so that the save events
                // reach OnSaveProgressEvent.
                zip.AddDirectory(saveFolder);
                zip.SaveProgress += OnSaveProgressEvent;
                zip.Save(filename);
            }
        }

        /// <summary>
        /// 記録ファイルの保存
        /// Save recording file
        /// </summary>
        /// <param name="filename">フルパスファイル名</param>
        /// <param name="fileType">ファイルタイプ</param>
		/// <param name="version">バージョン</param>
        public void Save(string filename, RevitFileType fileType, UInt32 version)
        {
            // The version alone picks the format: from Version_4 up the zip folder format, below
            // it the single gzip binary file. Load does not need this version to choose, because
            // it detects the format itself.
            if (version >= FileFormat.Version_4)
            {
                Save_Over_4(filename, fileType, version);
            }
            else
            {
                Save_Under_3_2(filename, fileType, version);
            }
        }

        /// <summary>
        /// ver 2.0/3.2 -> 記録ファイルの読込み
        /// ver 2.0/3.2 -> Read recording file
        /// </summary>
        /// <param name="filename">フルパスファイル名</param>
        /// <param name="fileType">ファイルタイプ</param>
        private RevitFileLoadErrorNo Load_Under_3_2(string filename, RevitFileType fileType)
        {
            // The file is opened before the try block, so a failure to open it propagates to the
            // caller of Load instead of becoming an error code.
            FileStream fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read);
            RevitFileLoadErrorNo result = RevitFileLoadErrorNo.Success;
            try
            {
                BinaryReader reader = new BinaryReader(fileStream);

                //ファイルのヘッダ情報と指定されたファイルタイプの整合性を確認する
                string saveHeader =  reader.ReadString();
                
                // Unknown accepts either header, while a specific type accepts only its own. For
                // example, a ToRevit header read with FromRevit requested gives InvalidHeader, and
                // Load then retries the file as a zip.
                bool isFromRevitFileType =
                    ( fileType == RevitFileType.Unknown || fileType == RevitFileType.FromRevit )
                    && ( saveHeader == FileFormatFromRevitHeader );
                bool isToRevitFileType =
                    ( fileType == RevitFileType.Unknown || fileType == RevitFileType.ToRevit )
                    && ( saveHeader == FileFormatToRevitHeader );
                if ( isFromRevitFileType == false && isToRevitFileType == false )
                {
                    fileStream.Close();
                    return RevitFileLoadErrorNo.InvalidHeader;
                }

                // The version is read as signed and then cast, which mirrors the UInt32 written by
                // Save_Under_3_2.
                UInt32 version = (UInt32)reader.ReadInt32();

                // The version is recorded before the range check, so after InvalidVersion the
                // caller can still see which version the file declared.
                LoadFileFormatVersion = version;

                if (version > EnabledReadFileVersion)
                {
                    fileStream.Close();
                    return RevitFileLoadErrorNo.InvalidVersion;
                }

                // leaveOpen is true because the file stream is passed to each contents' Read and
                // is closed in the finally block.
                GZipStream gzipStream = new GZipStream(fileStream, CompressionMode.Decompress, true);
                BinaryReader compReader = new BinaryReader(gzipStream);

                // 1.29.00で追加
                // Added in 1.29.00
                if (version >= FileFormat.Version_3)
                {
                    // These are present only from Version_3 on; for older files the version fields
                    // keep whatever values they had before.
                    GeneratorVersionName = compReader.ReadString();
                    AppVersionName = compReader.ReadString();
                    AppVersionBuild = compReader.ReadString();
                    AppLanguage = compReader.ReadString();
                }

                //特定のビルドで作成されたファイルはベータ版として処理を終了する。
                if( isToRevitFileType && version == FileFormat.Version_3 )
                {
                    if( AppVersionBuild != null )
                    {
                        List<string> prototypeList = new List<string>();
                        prototypeList.Add( "4.0.1.4" );
                        prototypeList.Add( "4.0.1.5" );
                        prototypeList.Add( "4.0.1.6" );
                        bool isPrototypeBuild = false;
                        foreach( string prototypeBuild in prototypeList )
                        {
                            if( AppVersionBuild.StartsWith( prototypeBuild ) == true )
                            {
                                isPrototypeBuild = true;
                                break;
                            }
                        }

                        if( isPrototypeBuild == true )
                        {
                            gzipStream.Close();
                            fileStream.Close();

                            return RevitFileLoadErrorNo.BetaVersion;
                        }
                    }
                }

                // Ver1.0.2 - 1.28.01で追加
                // Added in Ver1.0.2 - 1.28.01
                if (version >= FileFormat.Version_2_1)
                {
                    // Pairs are applied in file order, so a repeated ID or name keeps the last
                    // value read.
                    int numOfbuiltInCategory = compReader.ReadInt32();
                    for (int i = 0; i < numOfbuiltInCategory; ++i)
                    {
                        int categoryID = compReader.ReadInt32();
                        string builtInCategory = compReader.ReadString();

                        builtInCategoryOfIDs[categoryID] = builtInCategory;
                        idsOfBuiltInCategories[builtInCategory] = categoryID;
                    }

                    // 1.13.00で追加
                    // Added in 1.13.00
                    Point location = Calc.ReadPoint(compReader);
                    // The location point and the four doubles are read in the order Save_Under_3_2
                    // wrote them.
                    ProjectLocation = location;
                    Latitude = compReader.ReadDouble();
                    Longitude = compReader.ReadDouble();
                    Elevation = compReader.ReadDouble();
                    Direction = compReader.ReadDouble();

                    // 1.28.00で追加
                    // Added in 1.28.00
                    RevitParameters parameters = projectInformation;
                    // Parameters are read into the existing projectInformation object, so values
                    // from an earlier load on the same instance are not cleared here.
                    parameters.Read(compReader, version);
                }

                //Ver2.0の時
                int numOfContents = 1;
                // Files below Version_2_1 hold exactly one contents with no count and no ID; it is
                // stored under ID 0.
                if (version >= FileFormat.Version_2_1)
                {
                    numOfContents = compReader.ReadInt32();
                }
                for (int i = 0; i < numOfContents; ++i)
                {
                    // 1.13.00で追加
                    // Added in 1.13.00
                    int contentsId = 0;
                    if (version >= FileFormat.Version_2_1)
                    {
                        contentsId = compReader.ReadInt32();
                    }

                    RevitContents contents = new RevitContents();
                    contents.ContentsID = contentsId;
                    // Offset 0 and total 1 make this contents report progress as the whole of the
                    // single loaded file.
                    contents.ReadOffsetFileCount = 0;
                    contents.ReadTotalFileCount = 1;
                    contents.UpdateProgress += OnUpdateProgress;

                    //登録
                    result = contents.Read( fileStream, compReader, version );
                    // A failed read stops the loop and becomes the return value; contents read
                    // successfully before it stay in the dictionary.
                    if (result != RevitFileLoadErrorNo.Success)
                    {
                        break;
                    }
                    // The contents is stored only after a successful read, so a failing contents
                    // never enters the dictionary.
                    contentsDictionary[contentsId] = contents;
                }

                // Closing the GZip stream leaves the file stream open because of leaveOpen; the
                // finally block closes the file.
                gzipStream.Close();

                if (result == RevitFileLoadErrorNo.Success)
                {
                    //1.6までの処理
                    if (version <= 2)
                    {
                        // Old files at version 2 or below have no stored category table, so it is
                        // rebuilt from the categories of contents 0. Only categories with a
                        // negative ID count as built-in.
                        RevitContents contents = null;
                        if (contentsDictionary.TryGetValue(0, out contents))
                        {
                            foreach (RevitCategory category in contents.Categories.Values)
                            {
                                int categoryID = category.ID;
                                //組み込みカテゴリ
                                if (categoryID < 0)
                                {
                                    builtInCategoryOfIDs[categoryID] = category.BuiltInCategory;
                                    idsOfBuiltInCategories[category.BuiltInCategory] = category.ID;
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                // The finally block closes the file on every path, including exceptions from
                // reading; the early returns above have already closed it.
                fileStream.Close();
            }

            return result;
        }

        /// <summary>
        /// 1.3以降 解凍中の進捗イベント
        /// 1.3 or later Progress event during decompression
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">進捗イベント引数</param>
        private void OnExtractProgressEvent(object sender, ExtractProgressEventArgs e)
        {
            // This is the extraction counterpart of OnSaveProgressEvent, storing the entry counts
            // when each entry starts.
            if (e.EventType == ZipProgressEventType.Extracting_BeforeExtractEntry)
            {
                progressEntriesTotal = e.EntriesTotal;
                progressEntriesCurrent = e.EntriesExtracted;
            }
            if (e.EventType == ZipProgressEventType.Extracting_EntryBytesWritten)
            {
                // The same 0–20 scaling as for saving: with 5 entries, 2 extracted and a quarter
                // of the current entry written, 2/5*20 + 20/5*0.25 = 8 + 1 = 9.
                double entriesCurrent = progressEntriesCurrent;
                double bytesTransferred = e.BytesTransferred;
                double fileRatio = bytesTransferred / e.TotalBytesToTransfer;
                double entriesTotal = (double)progressEntriesTotal;
                raise_UpdateProgress
                (
                    (int)((entriesCurrent / entriesTotal * 20.0 + 20.0 / entriesTotal * fileRatio))
                );
            }
        }

        /// <summary>
        /// ver 3.4以上　ヘッダ情報のファイル読込み
        /// ver 3.4 and above Load header information file
        /// </summary>
        /// <param name="loadFolder">一時フォルダ</param>
        /// <param name="fileType">ファイルタイプ</param>
        private RevitFileLoadErrorNo Load_Over_4_Header(string loadFolder, RevitFileType fileType)
        {
            // Header.xml must be in the root of the extracted folder; a missing or unreadable file
            // gives InvalidHeader.
            XmlDocument xmlData = Xml.OpenXmlDocument(Path.Combine(loadFolder, "Header.xml"));
            if( xmlData == null )
            {
                return RevitFileLoadErrorNo.InvalidHeader;
            }

            XmlElement rootElement = xmlData.DocumentElement;
            if( rootElement == null )
            {
                return RevitFileLoadErrorNo.InvalidHeader;
            }

            foreach (XmlNode xnode in rootElement.ChildNodes)
            {
                // Non-element children such as comments or whitespace nodes are skipped.
                XmlElement element = xnode as XmlElement;
                if (element == null)
                {
                    continue;
                }

                if (element.Name == "FileType")
                {
                    // With Unknown requested, any FileType text is accepted.
                    if (fileType == RevitFileType.Unknown)
                    {
                        continue;
                    }

                    string checkFileType = element.InnerText;

                    // A requested type must match the stored header exactly. For example,
                    // FromRevit requested with "SyrarioLink ToRevit Format" stored gives
                    // InvalidHeader.
                    if( checkFileType != FileFormatFromRevitHeader &&
                        fileType == RevitFileType.FromRevit )
                    {
                        return RevitFileLoadErrorNo.InvalidHeader;
                    }
                    if (checkFileType != FileFormatToRevitHeader &&
                        fileType == RevitFileType.ToRevit)
                    {
                        return RevitFileLoadErrorNo.InvalidHeader;
                    }
                }
                else if (element.Name == "FileVersion")
                {
                    // The text must split into exactly two numbers: "4.5" becomes (4<<8)|5 = 1029,
                    // while "4" or "4.5.1" gives InvalidVersion. Each part is masked to 8 bits, as
                    // the writer packs it.
                    UInt32[] splitValues = StringConvert.SplitToUInt32( element.InnerText, '.' );
                    if( splitValues.Length != 2 )
                    {
                        return RevitFileLoadErrorNo.InvalidVersion;
                    }
                    LoadFileFormatVersion = (splitValues[0]&0xFF)<<8 | splitValues[1]&0xFF;
                }
                else if (element.Name == "GeneratorVersionName")
                {
                    GeneratorVersionName = element.InnerText;
                }
                else if (element.Name == "AppVersionName")
                {
                    AppVersionName = element.InnerText;
                }
                else if (element.Name == "AppVersionBuild")
                {
                    AppVersionBuild = element.InnerText;
                }
                else if (element.Name == "AppLanguage")
                {
                    AppLanguage = element.InnerText;
                }
            }

            // The range check runs after all elements are read. If no FileVersion element exists,
            // the version keeps its previous value.
            if (LoadFileFormatVersion > EnabledReadFileVersion)
            {
                return RevitFileLoadErrorNo.InvalidVersion;
            }

            return RevitFileLoadErrorNo.Success;
        }

        /// <summary>
        /// ver 3.4以上　プロジェクト情報のファイル読込み
        /// ver 3.4 and above Load project information file
        /// </summary>
        /// <param name="loadFolder">一時フォルダ</param>
        /// <param name="version">バージョン</param>
        private RevitFileLoadErrorNo Load_Over_4_ProjectInformation(string loadFolder, uint version)
        {
            // Any exception, such as a missing or truncated ProjectInformation.dat, is turned into
            // FailedExtract instead of propagating.
            RevitFileLoadErrorNo result = RevitFileLoadErrorNo.Success;

            FileStream fileStream = null;
            try
            {
                fileStream = new FileStream(Path.Combine(loadFolder, "ProjectInformation.dat"), FileMode.Open, FileAccess.Read);
                BinaryReader reader = new BinaryReader(fileStream);

                // Categories are merged into the existing maps in file order, so entries from an
                // earlier load on this instance remain unless overwritten.
                int numOfbuiltInCategory = reader.ReadInt32();
                for (int i = 0; i < numOfbuiltInCategory; ++i)
                {
                    int categoryID = reader.ReadInt32();
                    string builtInCategory = reader.ReadString();

                    builtInCategoryOfIDs[categoryID] = builtInCategory;
                    idsOfBuiltInCategories[builtInCategory] = categoryID;
                }

                Point location = Calc.ReadPoint(reader);
                ProjectLocation = location;
                Latitude = reader.ReadDouble();
                Longitude = reader.ReadDouble();
                Elevation = reader.ReadDouble();
                Direction = reader.ReadDouble();

                RevitParameters parameters = projectInformation;
                // The version from Header.xml is passed on so the parameters are read with the
                // layout that was written.
                parameters.Read(reader, version);
            }
            catch (Exception)
            {
                result = RevitFileLoadErrorNo.FailedExtract;
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }

            return result;
        }

        /// <summary>
        /// ver 3.4以上 ドキュメントのファイル読込み
        /// ver 3.4 and above Read document file
        /// </summary>
        /// <param name="filename">フルパスファイル名</param>
        /// <param name="fileType">ファイルタイプ</param>
        private RevitFileLoadErrorNo Load_Over_4(string filename, RevitFileType fileType)
        {
            RevitFileLoadErrorNo result = RevitFileLoadErrorNo.Success;

            // Extraction needs the temporary folder; without it the load reports InvalidHeader.
            string loadFolder = temporaryFolder;
            if (string.IsNullOrEmpty(loadFolder))
            {
                return RevitFileLoadErrorNo.InvalidHeader;
            }

            //Unzipして一時フォルダに入れます。
            try
            {
                var readOptions = new ReadOptions();
                // Entry names are decoded with Encoding.Default when reading, while Save_Over_4
                // writes the zip with UTF-8.
                readOptions.Encoding = System.Text.Encoding.Default;
                using( ZipFile zip = ZipFile.Read(filename, readOptions) )
                {
                    if( string.IsNullOrEmpty( filePassword ) == false )
                    {
                        zip.Password = filePassword;
                    }

                    // Every entry is checked before anything is written; if any entry would land
                    // outside loadFolder, nothing is extracted and the result is FailedExtract.
                    bool entriesInsideFolder = true;
                    foreach (ZipEntry entry in zip.Entries)
                    {
                        if (IsEntryInsideFolder(loadFolder, entry.FileName) == false)
                        {
                            entriesInsideFolder = false;
                            break;
                        }
                    }

                    if (entriesInsideFolder)
                    {
                        zip.ExtractProgress += OnExtractProgressEvent;
                        // Existing files are overwritten without prompting, and files in the
                        // folder that are not in the zip remain there.
                        zip.ExtractAll(loadFolder, ExtractExistingFileAction.OverwriteSilently);
                    }
                    else
                    {
                        result = RevitFileLoadErrorNo.FailedExtract;
                    }
                }
            }
            catch (Exception)
            {
                // Any failure to open, decrypt or extract the zip becomes FailedExtract.
                result = RevitFileLoadErrorNo.FailedExtract;
            }

            if (result != RevitFileLoadErrorNo.Success)
            {
                return result;
            }

            // The header is read before the project information because it sets
            // LoadFileFormatVersion, which the later reads use.
            result = Load_Over_4_Header(loadFolder, fileType);
            if (result != RevitFileLoadErrorNo.Success)
            {
                return result;
            }

            result = Load_Over_4_ProjectInformation(loadFolder, LoadFileFormatVersion);
            if (result != RevitFileLoadErrorNo.Success)
            {
                return result;
            }
            // Only the immediate subfolders of Documents are taken as contents folders.
            IEnumerable<string> docFolderenum = System.IO.Directory.EnumerateDirectories(Path.Combine(loadFolder, "Documents"), "*", System.IO.SearchOption.TopDirectoryOnly);

            // The folders are collected into a list first, so their count can serve as the
            // progress total.
            List<string> folders = new List<string>();
            foreach (var docFolder in docFolderenum)
            {
                folders.Add(docFolder);
            }

            int readFileCount = 0;
            foreach (string docFolder in folders)
            {
                FileStream fileStream = null;
                try
                {
                    fileStream = new FileStream(Path.Combine(docFolder, "Document.dat"), FileMode.Open, FileAccess.Read);
                    BinaryReader reader = new BinaryReader(fileStream);

                    // The contents ID comes from the folder's own name, and it is used as the
                    // dictionary key.
                    int contentsId = StringConvert.ToInt32( Path.GetFileName( docFolder ) );
                
                    RevitContents contents = new RevitContents();
                    contents.ContentsID = contentsId;
                    // Progress is counted in files: the offset is the number of folders already
                    // read and the total is the folder count.
                    contents.ReadOffsetFileCount = readFileCount;
                    contents.ReadTotalFileCount = folders.Count;
                    contents.UpdateProgress += OnUpdateProgress;

                    result = contents.Read(fileStream, reader, LoadFileFormatVersion);
                    if (result == RevitFileLoadErrorNo.Success)
                    {
                        // Only contents that read successfully are stored; a failing one ends the
                        // loop below, and earlier ones remain stored.
                        contentsDictionary[contentsId] = contents;
                    }
                }
                catch (Exception)
                {
                    // An exception while opening or reading a Document.dat stops loading of the
                    // remaining folders.
                    result = RevitFileLoadErrorNo.FailedExtract;
                    break;
                }
                finally
                {
                    if (fileStream != null)
                    {
                        fileStream.Close();
                    }
                }
                if (result != RevitFileLoadErrorNo.Success)
                {
                    break;
                }
                // The counter advances only after a successful folder, so it feeds the next
                // contents' progress offset.
                ++readFileCount;
            }

            return result;
        }

        /// <summary>
        /// Zipエントリの展開先がフォルダ内に収まるか確認する
        /// Check that a zip entry is extracted inside the folder
        /// </summary>
        /// <param name="baseFolder">展開先フォルダ</param>
        /// <param name="entryName">エントリ名</param>
        /// <returns>フォルダ内に収まる場合true</returns>
        internal static bool IsEntryInsideFolder(string baseFolder, string entryName)
        {
            // Both paths are made absolute and the base gets a trailing separator, so "C:\tmp"
            // does not prefix-match "C:\tmp2\x". The test is a case-insensitive prefix comparison;
            // an entry such as "..\a.dat" resolves above the base and gives false.
            string basePath = Path.GetFullPath(baseFolder);
            if (basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) == false)
            {
                basePath += Path.DirectorySeparatorChar;
            }
            string entryPath = Path.GetFullPath(Path.Combine(basePath, entryName));
            return entryPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 記録ファイルの読込み
        /// Read recording file
        /// </summary>
        /// <param name="filename">フルパスファイル名</param>
        /// <param name="fileType">ファイルタイプ</param>
        public RevitFileLoadErrorNo Load(string filename, RevitFileType fileType)
        {
            // The older reader is tried first. Only an InvalidHeader result, which also covers a
            // zip file whose first bytes are not a known header string, leads to the zip-based
            // reader; other errors are returned as they are.
            RevitFileLoadErrorNo result = Load_Under_3_2( filename, fileType );

            if (result == RevitFileLoadErrorNo.InvalidHeader)
            {
                result = Load_Over_4( filename, fileType );
            }

            return result;
        }
        #endregion
    }
}
