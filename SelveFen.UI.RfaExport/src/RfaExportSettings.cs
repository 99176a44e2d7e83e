/*
 * Exposes one shared RfaExportFilterSettings through static members. Initialize must run before
 * any other member, because the shared instance is null until then. Load prefers the file in the
 * user settings directory and falls back to the install directory. Save always writes to the
 * settings directory.
 */
using System.Collections.Generic;
using System.IO;

using DotCAD.Math;

using SelveFen.Geometries;

namespace SelveFen.UI.RfaExport {
	public class RfaExportSettings {
		public static bool IsDebugAllPolymesh;

		public static Dictionary<string, string> ExcludeSubCategoryPatterns {
			get { return filterSettings.ExcludeSubCategoryPatterns; }
		}

		public static Dictionary<string, string> ExcludeSubFamilyPatterns {
			get { return filterSettings.ExcludeSubFamilyPatterns; }
		}

		public static void Initialize() {
			IsDebugAllPolymesh = false;
			filterSettings = new RfaExportFilterSettings();
		}

		public static void SetFilterPatterns(Dictionary<string, string> excludeSubCategoryPatterns, Dictionary<string, string> excludeSubFamilyPatterns) {
			filterSettings.SetFilterPatterns(excludeSubCategoryPatterns, excludeSubFamilyPatterns);
		}

		/// <summary>
		/// The installed file acts only as a default. Once a user file exists, it is always the one
		/// read.
		/// </summary>
		public static void Load() {
			string xmlFileName = Path.Combine(SelveFen.Application.GetSettingsDirectory(), "RfaExportSettings.xml");
			if (!File.Exists(xmlFileName)) {
				xmlFileName = Path.Combine(SelveFen.Application.GetInstallFilesDirectory(), "RfaExportSettings.xml");
			}

			filterSettings.Load(xmlFileName);
		}

		/// <summary>
		/// The settings path is created first so that the write has a directory to go into.
		/// </summary>
		public static void Save() {
			SelveFen.Application.CreateSettingPath();
			string xmlFileName = Path.Combine(SelveFen.Application.GetSettingsDirectory(), "RfaExportSettings.xml");
			filterSettings.Save(xmlFileName);
		}

		private static RfaExportFilterSettings filterSettings;
	}
}
