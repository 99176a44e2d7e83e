/*
 * Models a packaged family file: a zip archive that holds a Header.xml and one binary .dat file
 * per family. Each family lists named types, and each type carries geometries, annotation
 * geometries, parameters and connectors. RfaFamilyFile.Read extracts the archive into the
 * temporary folder, validates the header's format name and versions, and then loads every .dat
 * file in sorted name order. Write works the other way: it writes the header and one .dat per
 * family into the same folder, then zips the whole folder. Zip progress events from the Ionic.Zip
 * library are turned into percentages and passed to UpdateProgress subscribers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using DotCAD.Math;
using SelveFen.Geometries;
using Ionic.Zip;

namespace SelveFen.Documents
{
    /// <summary>
    /// 族タイプ.
    /// </summary>
    public class RfaFamilyType
    {
        /// <summary>
        /// 親の族.
        /// </summary>
        private RfaFamily parentFamily;

        /// <summary>
        /// タイプのシンボル名.
        /// </summary>
        private string name;

        /// <summary>
        /// 幾何学形状のコレクション.
        /// </summary>
        private RevitGeometries geometries;

        /// <summary>
        /// 注釈の幾何学形状のコレクション.
        /// </summary>
        private RevitGeometries annotationGeometries;

        /// <summary>
        /// パラメーターリスト.
        /// </summary>
        private RevitParameters parameters;

        /// <summary>
        /// コネクタのコレクション.
        /// </summary>
        private RevitConnectors connectors;

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public RfaFamilyType(RfaFamily parentFamily)
        {
            // The parent is kept so TypeIndex can look this type up by name in the family's list.
            this.parentFamily = parentFamily;
            // All four collections start empty and are filled in place by Read or by callers; none
            // is ever replaced, so references returned by the getters stay valid.
            geometries = new RevitGeometries();
            annotationGeometries = new RevitGeometries();
            parameters = new RevitParameters();
            connectors = new RevitConnectors();
        }

        /// <summary>
        /// シンボルタイプインデックス.
        /// </summary>
        public int TypeIndex
        {
            get
            {
                // The lookup is by name, not by reference, so two types sharing a name both report
                // the first one's index, and -1 is returned when the name is absent.
                int index = parentFamily.IndexOfTypeName(name);
                GC.KeepAlive(this);
                return index;
            }
        }

        /// <summary>
        /// タイプのシンボル名.
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        /// <summary>
        /// 幾何学形状のコレクション.
        /// </summary>
        public RevitGeometries Geometries
        {
            get
            {
                return geometries;
            }
        }

        /// <summary>
        /// 注釈の幾何学形状のコレクション.
        /// </summary>
        public RevitGeometries AnnotationGeometries
        {
            get { return annotationGeometries; }
        }

        /// <summary>
        /// パラメーターリスト.
        /// </summary>
        public Documents.RevitParameters Parameters
        {
            get
            {
                return parameters;
            }
        }

        /// <summary>
        /// コネクタのコレクション.
        /// </summary>
        public RevitConnectors Connectors
        {
            get
            {
                return connectors;
            }
        }

        /// <summary>
        /// バイナリを読み込む.
        /// </summary>
        /// <param name="reader">バイナリ入力ストリーム.</param>
        public void Read(BinaryReader reader, uint version)
        {
            // The order is name, geometries, annotation geometries, parameters, then connectors,
            // and it must match Write.
            this.name = reader.ReadString();
            this.geometries.Read(reader, version);
            this.annotationGeometries.Read(reader, version);
            this.parameters.Read(reader, version);
            this.connectors.Read(reader, version);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// バイナリを書き込む.
        /// </summary>
        /// <param name="writer">バイナリ出力ストリーム.</param>
        public void Write(BinaryWriter writer, uint version)
        {
            // BinaryWriter.Write(string) writes a length-prefixed string and throws on null, so
            // Name must be set before writing.
            writer.Write(this.name);
            this.geometries.Write(writer, version);
            this.annotationGeometries.Write(writer, version);
            this.parameters.Write(writer, version);
            this.connectors.Write(writer, version);
            GC.KeepAlive(this);
        }

    }

    /// <summary>
    /// 族.
    /// </summary>
    public class RfaFamily
    {
        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public RfaFamily()
        {
            // The type list exists from construction, so AddFamilyType and Read can append to it
            // at once.
            familyTypes = new List<RfaFamilyType>();
        }

        /// <summary>
        /// 族タイプを追加.
        /// </summary>
        public void AddFamilyType(RfaFamilyType familyType)
        {
            // The given type keeps whatever parent it was built with; it is not re-parented to
            // this family.
            familyTypes.Add(familyType);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 族タイプを追加.
        /// </summary>
        public RfaFamilyType AddFamilyType(string typeName)
        {
            // Unlike the other overload, this one builds the type with this family as its parent,
            // so its TypeIndex resolves against this list.
            RfaFamilyType familyType = new RfaFamilyType(this);
            familyType.Name = typeName;
            familyTypes.Add(familyType);
            GC.KeepAlive(this);
            return familyType;
        }

        /// <summary>
        /// ユニークID.
        /// </summary>
        private string familyUniqueId;

        /// <summary>
        /// ユニークID.
        /// </summary>
        public string FamilyUniqueId
        {
            get
            {
                return familyUniqueId;
            }
            set
            {
                familyUniqueId = value;
            }
        }

        /// <summary>
        /// ファイルのGUID.
        /// </summary>
        private Guid revisionGuid;

        /// <summary>
        /// ファイルのGUID.
        /// </summary>
        public Guid RevisionGuid
        {
            get
            {
                return revisionGuid;
            }
            set
            {
                revisionGuid = value;
            }
        }

        /// <summary>
        /// 族カテゴリのID.
        /// </summary>
        private long familyCategoryId;

        /// <summary>
        /// 族カテゴリのID.
        /// </summary>
        public long FamilyCategoryId
        {
            get
            {
                return familyCategoryId;
            }
            set
            {
                familyCategoryId = value;
            }
        }

        /// <summary>
        /// 族名.
        /// </summary>
        private string name;

        /// <summary>
        /// 族名.
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        /// <summary>
        /// 族タイプのコレクション.
        /// </summary>
        private List<RfaFamilyType> familyTypes;

        /// <summary>
        /// 族タイプのコレクション.
        /// </summary>
        public List<RfaFamilyType> FamilyTypes
        {
            get
            {
                return familyTypes;
            }
        }

        /// <summary>
        /// 族タイプのインデックスを検索.
        /// </summary>
        public int IndexOfTypeName(string typeName)
        {
            // A linear search with ordinal string equality, where the first match wins; a null
            // typeName matches a type whose Name is null.
            for (int index = 0; index < familyTypes.Count; index++)
            {
                if (familyTypes[index].Name == typeName) return index;
            }
            GC.KeepAlive(this);
            return -1;
        }

        /// <summary>
        /// バイナリを読み込む.
        /// </summary>
        /// <param name="reader">バイナリ入力ストリーム.</param>
        public void Read(BinaryReader reader, uint version)
        {
            // Header fields are read in the order Write emits them: unique ID, GUID text, category
            // ID, name, then type count.
            this.familyUniqueId = reader.ReadString();
            // The GUID is stored in string form, and new Guid throws a FormatException if the text
            // is not a valid GUID.
            this.revisionGuid = new Guid(reader.ReadString());
            this.familyCategoryId = reader.ReadInt64();
            this.name = reader.ReadString();
            // A zero or negative count reads no types, and read types are appended to the existing
            // list rather than replacing it.
            int familyTypeCount = reader.ReadInt32();
            if (0 < familyTypeCount)
            {
                // The countdown only sets the number of passes; types are still added in stream
                // order.
                for (int index = familyTypeCount; 0 < index; index--)
                {
                    RfaFamilyType familyType = new RfaFamilyType(this);
                    familyType.Read(reader, version);
                    this.familyTypes.Add(familyType);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// バイナリを読み込む.
        /// </summary>
        /// <param name="fileName">入力ファイル名を含むパス.</param>
        public void Read(string fileName, uint version)
        {
            // The file is opened read-only and one family is read from its start.
            FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
            BinaryReader reader = new BinaryReader(fileStream);
            this.Read(reader, version);
            fileStream.Close();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// バイナリを書き込む.
        /// </summary>
        /// <param name="writer">バイナリ出力ストリーム.</param>
        public void Write(BinaryWriter writer, uint version)
        {
            // The GUID is written as text so Read can parse it back with new Guid(string).
            writer.Write(this.familyUniqueId);
            writer.Write(this.revisionGuid.ToString());
            writer.Write(this.familyCategoryId);
            writer.Write(this.name);
            // The type count comes before the types so Read knows how many to read back.
            writer.Write(this.familyTypes.Count);
            foreach (var familyType in familyTypes) familyType.Write(writer, version);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// バイナリを書き込む.
        /// </summary>
        /// <param name="fileName">出力ファイル名を含むパス.</param>
        public void Write(string fileName, uint version)
        {
            // FileMode.Create replaces any existing file at this path.
            FileStream fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write);
            BinaryWriter writer = new BinaryWriter(fileStream);
            this.Write(writer, version);
            fileStream.Close();
            GC.KeepAlive(this);
        }

    }

    /// <summary>
    /// Packs and unpacks a family package through a temporary folder, which holds the extracted or
    /// to-be-zipped Header.xml and .dat files between steps.
    /// </summary>
    public class RfaFamilyFile
    {
        /// <summary>
        /// 進捗状況を伝えるデリゲート.
        /// </summary>
        private event RevitContentsUpdateProgressHandler RevitContentsUpdateProgress;
        /// <summary>
        /// Each add and remove is marked Synchronized, which locks on the instance so concurrent
        /// subscriptions do not lose handlers.
        /// </summary>
        public event RevitContentsUpdateProgressHandler UpdateProgress {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                RevitContentsUpdateProgress =
                    (RevitContentsUpdateProgressHandler)Delegate.Combine(RevitContentsUpdateProgress, value);
                GC.KeepAlive(this);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                RevitContentsUpdateProgress =
                    (RevitContentsUpdateProgressHandler)Delegate.Remove(RevitContentsUpdateProgress, value);
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// With several handlers, Invoke on the multicast delegate returns the last handler's
        /// result; with none, false is returned.
        /// </summary>
        protected bool raise_UpdateProgress(int value) {
            if (RevitContentsUpdateProgress != null) {
                var resultValue = RevitContentsUpdateProgress.Invoke(value);
                GC.KeepAlive(this);
                return resultValue;
            }
            GC.KeepAlive(this);
            return false;
        }

        // パスワード.
        private const string filePassword = "<ZIP_PASSWORD>";
        // ファイル形式.
        private const string fileFormat = "SyrarioLink Family FromRevit Format";

        // 読み込め可能な族ファイルバージョンの最大値.
        public const int EnabledReadFamilyFileVersion = FamilyFileFormat.Version_1;
        // 読み込め可能なファイルバージョンの最大値.
        public const int EnabledReadFileVersion = FileFormat.Version_4_6;

        // ファイルバージョン.
        private uint version;

        /// <summary>
        /// ファイルバージョン.
        /// </summary>
        public uint Version
        {
            get
            {
                return version;
            }
        }

        /// <summary>
        /// 族のコレクション.
        /// </summary>
        private List<RfaFamily> families;

        /// <summary>
        /// 族のコレクション.
        /// </summary>
        public List<RfaFamily> Families
        {
            get
            {
                return families;
            }
        }

        /// <summary>
        /// テンポラリフォルダ.
        /// </summary>
        private string temporaryFolder;

        /// <summary>
        /// テンポラリフォルダ.
        /// </summary>
        public string TemporaryFolder
        {
            get
            {
                return temporaryFolder;
            }
        }

        /// <summary>
        /// エントリ総数.
        /// </summary>
        int progressEntriesTotal;

        /// <summary>
        /// エントリ処理数.
        /// </summary>
        int progressEntriesCurrent;

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public RfaFamilyFile(string temporaryFolder)
        {
            this.families = new List<RfaFamily>();
            // A new object starts at the newest readable file version; Read never changes it, and
            // it is the version passed to every family's Read and Write.
            this.version = EnabledReadFileVersion;
            this.temporaryFolder = temporaryFolder;
        }

        /// <summary>
        /// 族を追加.
        /// </summary>
        public void AddFamily(RfaFamily family)
        {
            families.Add(family);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 逆変換したファイル名を取得.
        /// </summary>
        /// <param name="typeName">タイプのシンボル名.</param>
        public string GetDwgFileName(string familyUniqueId, string typeName)
        {
            // The path is only built, not checked on disk: folder tmp, ID abc and type T1 give
            // tmp/DwgSymbol-abc/T1.dwg with the platform separator.
            string fileName = Path.Combine(temporaryFolder, "DwgSymbol-" + familyUniqueId, typeName + ".dwg");
            GC.KeepAlive(this);
            return fileName;
        }

        /// <summary>
        /// 族ファイルを読み込む.
        /// </summary>
        /// <param name="fileName">ファイル名を含むパス.</param>
        /// <returns>エラーコード.</returns>
        public RevitFileLoadErrorNo Read(string fileName)
        {
            try
            {
                // Entry names in the archive are decoded with Encoding.Default.
                ReadOptions options = new ReadOptions();
                options.Encoding = Encoding.Default;
                using (var package = ZipFile.Read(fileName, options))
                {
                    // A password is set only when the constant is non-empty.
                    if (!string.IsNullOrEmpty(filePassword)) package.Password = filePassword;
                    package.ExtractProgress += OnExtractProgressEvent;
                    // Every entry is checked before anything is extracted; if
                    // RevitFile.IsEntryInsideFolder rejects one, the IOException ends the load
                    // before ExtractAll runs.
                    foreach (ZipEntry entry in package)
                    {
                        if (!RevitFile.IsEntryInsideFolder(this.temporaryFolder, entry.FileName)) throw new IOException();
                    }
                    package.ExtractAll(this.temporaryFolder, ExtractExistingFileAction.OverwriteSilently);
                }
            }
            catch (Exception)
            {
                // Every exception from opening, checking or extracting maps to this one code.
                return RevitFileLoadErrorNo.FailedExtract;
            }
            // The header is checked only after a successful extract, and families are loaded only
            // if it passes.
            RevitFileLoadErrorNo result = ReadHeader(temporaryFolder);
            if (result != RevitFileLoadErrorNo.Success) return result;
            // Exceptions from reading the .dat files are not caught here and reach the caller.
            ReadDocuments(temporaryFolder);
            return RevitFileLoadErrorNo.Success;
        }

        /// <summary>
        /// 族ファイルのヘッダを読み込む.
        /// </summary>
        /// <param name="loadFolder">読み込めるファイルの入っているフォルダ.</param>
        /// <returns>エラーコード.</returns>
        private RevitFileLoadErrorNo ReadHeader(string loadFolder)
        {
            // A null document from Xml.OpenXmlDocument, or one without a root element, is reported
            // as InvalidHeader.
            XmlDocument xmlDocument = Xml.OpenXmlDocument(Path.Combine(loadFolder, "Header.xml"));
            if (xmlDocument == null) return RevitFileLoadErrorNo.InvalidHeader;
            XmlElement xmlRootElement = xmlDocument.DocumentElement;
            if (xmlRootElement == null) return RevitFileLoadErrorNo.InvalidHeader;
            // Children are matched by element name, and non-element nodes and unknown names are
            // skipped. A missing FileType or version element is not an error; the version fields
            // then keep their earlier values, which are 0 on a new object.
            foreach (XmlNode xmlNode in xmlRootElement.ChildNodes)
            {
                XmlElement xmlElement = xmlNode as XmlElement;
                if (xmlElement == null) continue;
                if (xmlElement.Name == "FileType")
                {
                    // The format name must match exactly, including case and whitespace.
                    if (xmlElement.InnerText != fileFormat) return RevitFileLoadErrorNo.InvalidHeader;
                }
                else if (xmlElement.Name == "FileVersion")
                {
                    // Version text such as 2.5 is split at the dot, and anything other than
                    // exactly two parts is rejected.
                    uint[] fileVersion = DotCAD.Math.StringConvert.SplitToUInt32(xmlElement.InnerText, '.');
                    if (fileVersion.Length != 2) return RevitFileLoadErrorNo.InvalidVersion;
                    // The major part goes in the high byte and the minor part in the low byte,
                    // each masked to 8 bits: 2.5 gives 0x205 (517), and 300.1 gives 0x2C01 because
                    // 300 is cut to 44.
                    this.LoadFileFormatVersion = (fileVersion[0] & 0xFF) << 8 | fileVersion[1] & 0xFF;
                }
                else if (xmlElement.Name == "FamilyFileVersion")
                {
                    uint[] fileVersion = DotCAD.Math.StringConvert.SplitToUInt32(xmlElement.InnerText, '.');
                    if (fileVersion.Length != 2) return RevitFileLoadErrorNo.InvalidVersion;
                    // The family format version is packed the same way.
                    this.LoadFamilyFileFormatVersion = (fileVersion[0] & 0xFF) << 8 | fileVersion[1] & 0xFF;
                }
                else if (xmlElement.Name == "GeneratorVersionName")
                {
                    // The generator and application fields are plain text kept for WriteHeader and
                    // are not validated.
                    this.GeneratorVersionName = xmlElement.InnerText;
                }
                else if (xmlElement.Name == "AppVersionName")
                {
                    this.AppVersionName = xmlElement.InnerText;
                }
                else if (xmlElement.Name == "AppVersionBuild")
                {
                    this.AppVersionBuild = xmlElement.InnerText;
                }
                else if (xmlElement.Name == "AppLanguage")
                {
                    this.AppLanguage = xmlElement.InnerText;
                }
            }
            // The file version is tested first, so a file that fails both checks reports
            // InvalidVersion; a version equal to the maximum is accepted.
            if (LoadFileFormatVersion > EnabledReadFileVersion) return RevitFileLoadErrorNo.InvalidVersion;
            // A newer family format gets its own VersionMismatchFamily code.
            return LoadFamilyFileFormatVersion <= EnabledReadFamilyFileVersion ? RevitFileLoadErrorNo.Success : RevitFileLoadErrorNo.VersionMismatchFamily;
        }

        /// <summary>
        /// 読み込んだ族ファイルを展開する.
        /// </summary>
        /// <param name="loadFolder">読み込めるファイルの入っているフォルダ.</param>
        private void ReadDocuments(string loadFolder)
        {
            // Only .dat files directly in the folder are read, so Header.xml and anything in
            // subfolders are not loaded as families.
            List<string> fileSort = new List<string>();
            foreach (var fileName in System.IO.Directory.EnumerateFiles(loadFolder, "*.dat", System.IO.SearchOption.TopDirectoryOnly))
            {
                fileSort.Add(fileName);
            }
            // Full paths are sorted with the default culture-aware comparer, and the zero-padded
            // counter in the names keeps saved order, so Family0002 comes before Family0010.
            fileSort.Sort();
            foreach (var fileName in fileSort)
            {
                RfaFamily family = new RfaFamily();
                // Families are appended after any already in the list.
                family.Read(fileName, this.version);
                this.families.Add(family);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 族ファイルを保存する.
        /// </summary>
        /// <param name="fileName">ファイル名を含むパス.</param>
        public void Write(string fileName)
        {
            // The header goes into the temporary folder so it is zipped together with the
            // families.
            WriteHeader(temporaryFolder, version);
            // Family files left by an earlier load or save are removed first.
            foreach (var staleFile in Directory.GetFiles(temporaryFolder, "*.dat"))
            {
                // Every .dat file directly in the folder is deleted before the current families
                // are written.
                File.Delete(staleFile);
            }
            // Numbering starts at 1 and is padded to four digits, so the second family with ID abc
            // becomes Family0002(abc).dat.
            int count = 1;
            foreach (var family in this.families)
            {
                int countWork = count;
                family.Write(Path.Combine(temporaryFolder, "Family" + countWork.ToString("0000") + "(" + family.FamilyUniqueId + ").dat"), version);
                count++;
            }
            // Entry names in the saved archive are encoded as UTF-8.
            using (ZipFile package = new ZipFile(Encoding.UTF8))
            {
                // 常にZip64拡張を使用する.
                package.UseZip64WhenSaving = Zip64Option.Always;
                // The whole temporary folder is archived, including any leftover non-family files
                // from earlier runs.
                if (!string.IsNullOrEmpty(filePassword)) package.Password = filePassword;
                package.AddDirectory(temporaryFolder);
                package.SaveProgress += OnSaveProgressEvent;
                package.Save(fileName);
            }
            // The archive is complete once Save returns inside the using block.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 族ファイルのヘッダを保存する.
        /// </summary>
        /// <param name="saveFolder">保存先のファイルフォルダ.</param>
        /// <param name="version">保存するファイルのバージョン.</param>
        /// <returns>処理結果.</returns>
        private bool WriteHeader(string saveFolder, uint version)
        {
            // Each element uses the root's namespace so ReadHeader finds it by name. An element is
            // appended only when CreateElement returns one.
            XmlDocument xmlDocument = Xml.CreateXmlDocument();
            if (xmlDocument == null) return false;
            XmlElement xmlRootElement = xmlDocument.DocumentElement;
            if (xmlRootElement == null) return false;
            XmlElement xmlElement = xmlDocument.CreateElement("FileType", xmlRootElement.NamespaceURI);
            if (xmlElement != null)
            {
                xmlElement.InnerText = fileFormat;
                xmlRootElement.AppendChild(xmlElement);
            }
            xmlElement = xmlDocument.CreateElement("FileVersion", xmlRootElement.NamespaceURI);
            if (xmlElement != null)
            {
                // The version is split back into the minor part from bits 0–7 and the major part
                // from bits 8–15, reversing ReadHeader, so 517 (0x205) is written as 2.5.
                uint subVersion = (version & 0xFF);
                uint majorVersion = (version >> 8 & 0xFF);
                xmlElement.InnerText = majorVersion.ToString() + "." + subVersion.ToString();
                xmlRootElement.AppendChild(xmlElement);
            }
            xmlElement = xmlDocument.CreateElement("FamilyFileVersion", xmlRootElement.NamespaceURI);
            if (xmlElement != null)
            {
                // The family format is always written as 1.0.
                xmlElement.InnerText = "1.0";
                xmlRootElement.AppendChild(xmlElement);
            }
            xmlElement = xmlDocument.CreateElement("GeneratorVersionName", xmlRootElement.NamespaceURI);
            if (xmlElement != null)
            {
                xmlElement.InnerText = this.GeneratorVersionName;
                xmlRootElement.AppendChild(xmlElement);
            }
            xmlElement = xmlDocument.CreateElement("AppVersionName", xmlRootElement.NamespaceURI);
            if (xmlElement != null)
            {
                xmlElement.InnerText = this.AppVersionName;
                xmlRootElement.AppendChild(xmlElement);
            }
            xmlElement = xmlDocument.CreateElement("AppVersionBuild", xmlRootElement.NamespaceURI);
            if (xmlElement != null)
            {
                xmlElement.InnerText = this.AppVersionBuild;
                xmlRootElement.AppendChild(xmlElement);
            }
            xmlElement = xmlDocument.CreateElement("AppLanguage", xmlRootElement.NamespaceURI);
            if (xmlElement != null)
            {
                xmlElement.InnerText = this.AppLanguage;
                xmlRootElement.AppendChild(xmlElement);
            }
            try
            {
                // A failed save is reported as false instead of an exception.
                xmlDocument.Save(Path.Combine(saveFolder, "Header.xml"));
            }
            catch (Exception)
            {
                GC.KeepAlive(this);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 族ファイルを保存する.
        /// </summary>
        /// <param name="saveFolder">保存先のファイルフォルダ.</param>
        /// <param name="version">保存するファイルのバージョン.</param>
        private void WriteDocuments(string saveFolder, uint version)
        {
            // Numbering here starts at 0 and puts a space before the parenthesis, so the first
            // family with ID abc becomes 'Family0000 (abc).dat'.
            int count = 0;
            foreach (var family in this.families)
            {
                int countWork = count;
                family.Write(Path.Combine(saveFolder, "Family" + countWork.ToString("0000") + " (" + family.FamilyUniqueId + ").dat"), version);
                count += 1;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Zip圧縮解凍の進捗状況をイベントハンドラで報告.
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト.</param>
        private void OnExtractProgressEvent(object sender, ExtractProgressEventArgs e)
        {
            // At the start of each entry the percentage is entries done over the total, so 3 of 12
            // gives 25.
            if (e.EventType == ZipProgressEventType.Extracting_BeforeExtractEntry)
            {
                progressEntriesTotal = e.EntriesTotal;
                // The finished-entry count is stored so the byte-level branch below can build on
                // it.
                raise_UpdateProgress((int)((double)(progressEntriesCurrent = e.EntriesExtracted) / progressEntriesTotal * 100));
            }
            // Within an entry, the written fraction is added as a share of one entry: with 3 of 12
            // done and half of the fourth written, (3/12 + 1/12 × 0.5) × 100 = 29.17, which
            // truncates to 29.
            if (e.EventType == ZipProgressEventType.Extracting_EntryBytesWritten)
            {
                double progressValue = 0;
                double bytesTransferred = e.BytesTransferred;
                progressValue = bytesTransferred / e.TotalBytesToTransfer;
                // The local double shadows the field so the divisions below are floating-point.
                double progressEntriesTotal = this.progressEntriesTotal;
                raise_UpdateProgress((int)((((double)progressEntriesCurrent / progressEntriesTotal) + ((1 / progressEntriesTotal) * progressValue)) * 100));
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Zip圧縮保存の進捗状況をイベントハンドラで報告.
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト.</param>
        private void OnSaveProgressEvent(object sender, SaveProgressEventArgs e)
        {
            // Saving mirrors extraction, counting entries saved and bytes read instead.
            if (e.EventType == ZipProgressEventType.Saving_BeforeWriteEntry)
            {
                progressEntriesTotal = e.EntriesTotal;
                raise_UpdateProgress((int)((double)(progressEntriesCurrent = e.EntriesSaved) / progressEntriesTotal * 100));
            }
            if (e.EventType == ZipProgressEventType.Saving_EntryBytesRead)
            {
                double progressValue = 0;
                double bytesTransferred = e.BytesTransferred;
                progressValue = bytesTransferred / e.TotalBytesToTransfer;
                double progressEntriesTotal = this.progressEntriesTotal;
                raise_UpdateProgress((int)((((double)progressEntriesCurrent / progressEntriesTotal) + ((1 / progressEntriesTotal) * progressValue)) * 100));
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 進捗状況を独自イベントに報告.
        /// </summary>
        /// <param name="progressPosition">進捗状況.</param>
        /// <returns>処理結果.</returns>
        private bool OnUpdateProgress(int progressPosition)
        {
            // Forwards to raise_UpdateProgress and returns the subscriber's result, or false if
            // there is none.
            return raise_UpdateProgress(progressPosition);
        }

        /// <summary>
        /// 読み込んだファイルのバージョン.
        /// </summary>
        public uint LoadFileFormatVersion;

        /// <summary>
        /// 読み込んだ族ファイルのバージョン.
        /// </summary>
        public uint LoadFamilyFileFormatVersion;

        /// <summary>
        /// 族ファイルを保存するAPIの情報.
        /// </summary>
        public string GeneratorVersionName;

        /// <summary>
        /// 族ファイルを保存したアプリケーションの情報.
        /// </summary>
        public string AppVersionName;

        /// <summary>
        /// 族ファイルを保存したアプリケーションの情報.
        /// </summary>
        public string AppVersionBuild;

        /// <summary>
        /// 族ファイルを保存したアプリケーションの情報.
        /// </summary>
        public string AppLanguage;

    }
}
