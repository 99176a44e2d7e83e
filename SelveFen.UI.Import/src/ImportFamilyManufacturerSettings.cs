/*
 * Keeps a table of composer, manufacturer and category settings keyed by GUID string, and persists
 * it as Settings.xml under the given folder. Callers read entries through the one-argument indexer
 * and change them through the two-argument indexer or the remove methods. Nothing is written
 * automatically: Save rewrites the file from the current table, while Load merges the file's
 * entries into it without clearing existing ones.
 */
using Autodesk.Revit.DB;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using DotCAD.Math;

namespace SelveFen.UI.Import
{
	/// <summary>
	/// ファミリ設定
	/// </summary>
	public class ImportFamilyManufacturerSettings
	{
		/// <summary>
		/// バージョン情報
		/// </summary>
		private Dictionary<string, ImportFamilyManufacturerSetting> versionOfFamilyNames;

		/// <summary>
		/// ファミリのパス
		/// </summary>
		private string filePath;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ImportFamilyManufacturerSettings(string filePath)
		{
			// Keys are GUID strings compared ordinally and case-sensitively by the default
			// dictionary comparer.
			this.versionOfFamilyNames = new Dictionary<string, ImportFamilyManufacturerSetting>();
			this.filePath = filePath;
		}

		/// <summary>
		/// バージョンの取得または設定
		/// </summary>
		/// <param name="guid">GUID文字列</param>
		/// <returns>バージョン</returns>
		public ImportFamilyManufacturerSetting this[string guid]
		{
			get
			{
				// A missing GUID yields a fresh default setting with Unknown names and INVALID
				// category. It is not stored, so changes made to it are not kept.
				if (!this.versionOfFamilyNames.TryGetValue(guid, out var versionInfo))
				{
					return new ImportFamilyManufacturerSetting();
				}
				return versionInfo;
			}
		}

		/// <summary>
		/// バージョンの取得または設定
		/// </summary>
		/// <param name="guid">GUIDの文字列</param>
		/// <param name="versionInfo">バージョン</param>
		public ImportFamilyManufacturerSetting this[string guid, ImportFamilyManufacturerSetting versionInfo]
		{
			set
			{
				// Adds the entry, or replaces an existing one under the same GUID.
				this.versionOfFamilyNames[guid] = versionInfo;
			}
		}

		/// <summary>
		/// バージョンの削除
		/// </summary>
		/// <param name="guid">GUIDの文字列</param>
		public void Remove(string guid)
		{
			this.versionOfFamilyNames.Remove(guid);
		}

		/// <summary>
		/// バージョンの削除（旧型式）
		/// </summary>
		/// <param name="guid">GUID文字列が途中まで含まれている</param>
		public void RemoveForOld(string guid)
		{
			// GUIDが一致
			this.Remove(guid);

			// Keys to delete are gathered first, because removing from the dictionary while
			// enumerating its keys throws.
			var delete = new List<string>();

			// GUID文字列が途中まで含まれているか検索
			foreach (var g in this.versionOfFamilyNames.Keys)
			{
				// This is a substring match, so any stored key containing the given text anywhere
				// is removed along with the exact match.
				if (g.Contains(guid))
				{
					delete.Add(g);
				}
			}

			// 上記を削除
			foreach (var g in delete)
			{
				this.versionOfFamilyNames.Remove(g);
			}
		}


		/// <summary>
		/// 設定データのファイル名を取得する
		/// </summary>
		/// <returns>ファイルのパス＆ファイル名</returns>
		private string GetFileName()
		{
			// The folder and the file name are joined with a backslash, so a folder path ending in
			// a separator yields a doubled one.
			return this.filePath + @"\Settings.xml";
		}

		/// <summary>
		/// ファイルを保存する
		/// </summary>
		/// <returns>成功したらtrue</returns>
		public bool Save()
		{
			// xmlドキュメントを準備
			var xmlDocument = new XmlDocument();
			// The document is rebuilt from scratch, so the file holds only the entries currently
			// in the table.
			xmlDocument.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\n"
				+ "<root xmlns=\"urn:schemas-taldevia-systems-com:default.root\" >\n"
				+ "</root>");

			// root
			var root = xmlDocument.DocumentElement;
			if (root == null) return false;

			// 各バージョン設定を保存
			foreach (var guid in this.versionOfFamilyNames.Keys)
			{
				// Each entry becomes a Setting element in the root's namespace with the GUID as
				// its text; Category is written by its enum name so Load can parse it back.
				var element = xmlDocument.CreateElement("Setting", root.NamespaceURI);
                element.SetAttribute("Composer", this.versionOfFamilyNames[guid].Composer);
                element.SetAttribute("Manufacturer", this.versionOfFamilyNames[guid].Manufacturer);
				element.SetAttribute("Category", this.versionOfFamilyNames[guid].Category.ToString());
				element.InnerText = guid;
				root.AppendChild(element);
			}

			// xmlを保存
			try
			{
				var fileName = GetFileName();
				var path = System.IO.Path.GetDirectoryName(fileName);
				// A missing target folder is created before saving.
				if (!System.IO.Directory.Exists(path))
				{
					// 無い場合はフォルダを作成する
					System.IO.Directory.CreateDirectory(path);
				}
				xmlDocument.Save(fileName);
			}
			catch (Exception)
			{
				// Any error while creating the folder or writing the file is reported as false.
				return false;
			}
			return true;
		}

		/// <summary>
		/// ファイルを読み込む
		/// </summary>
		/// <returns>成功したらtrue</returns>
		public bool Load()
		{
			// ファイルが無ければ失敗
			if (!System.IO.File.Exists(GetFileName())) return false;

			// ファイルを読み込む
			var xmlDocument = new XmlDocument();
			try
			{
				// xmlの読み込み
				xmlDocument.Load(GetFileName());

				// root
				var root = xmlDocument.DocumentElement;
                // A missing file returns false before parsing; a file without a root element also
                // fails.
                if (root == null) return false;

				// 各バージョン設定を履歴
				foreach (var n in root.ChildNodes)
				{
					// Only child elements named Setting are read, and all other nodes are ignored.
					var element = n as XmlElement;
					if (element != null && element.Name == "Setting")
					{
                        var composer = element.GetAttribute("Composer"); // 作図者
                        if (string.IsNullOrEmpty(composer))
                        {
                            // When Composer is empty, the value of the SyrarioVersion attribute is
                            // used instead.
                            composer = element.GetAttribute("SyrarioVersion"); // Rebroのバージョン
                        }

                        var manufacturer = element.GetAttribute("Manufacturer");
						// Manufacturer likewise falls back to the AddinVersion attribute; if both
						// values are empty, the setting constructor stores Unknown.
						if (string.IsNullOrEmpty(manufacturer))
						{
							manufacturer = element.GetAttribute("AddinVersion"); // Addinのバージョン

                        }

                        // Category stays INVALID when the attribute is absent or empty.
                        var category = BuiltInCategory.INVALID;
						var cs = element.GetAttribute("Category");
						if (!string.IsNullOrEmpty(cs))
						{
							category = StringConvert.ToEnum<BuiltInCategory>(cs);
						}

						var guid = element.InnerText;
						// Elements with no GUID text are skipped. A GUID already in the table is
						// overwritten, and entries not in the file remain.
						if (!string.IsNullOrEmpty(guid))
						{
                            this.versionOfFamilyNames[guid] = new ImportFamilyManufacturerSetting(composer, manufacturer, category);
						}
					}
				}
			}
            catch (Exception)
            {
				// An exception returns false, but entries added before it stay in the table.
				return false;
			}
			return true;
		}
	}
}
