/*
 * Keeps the export settings as static state shared by the whole add-in: category visibility, save
 * options, debug switches and a family mapping. Load reads key/value pairs from Settings.xml in
 * the user's local application data folder, or from a copy beside the command's assembly. It
 * applies those values with defaults and then opens the mapping file from the same two places.
 * Save writes the current values and the mapping back to the local folder. The dialog methods copy
 * values into and out of the settings and configuration dialogs, and since FamilyMapping and
 * ExportCategories start null, Load should run first.
 */
using System;

using System.Drawing;
using System.Collections.Generic;
using System.IO;

using DotCAD.Math;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using System.Xml;


namespace SelveFen
{
	/// <summary>
	/// エクスポート設定
	/// </summary>
	public class ExportSettings
	{
		public static FamilyMapping FamilyMapping = null;
		public static Dictionary<string, bool> ExportCategories = null;

		/// <summary>
		/// Stored by SetDefaultAutoScaleFactor and read back through DefaultAutoScaleFactor;
		/// neither Save nor Load touches it.
		/// </summary>
		private static SizeF defaultAutoScaleFactor = new SizeF();

		private static bool isSaveModel = false;
		private static bool isSaveLink = false;

		/// <summary>
		/// Reloaded only when a load asks for all debug settings, and reported as 2 whenever Debug
		/// is off.
		/// </summary>
		private static UInt32 debugSaveVersion = 0;

		private static bool debug = false;
		private static bool debugWarningLog = false;
		private static bool debugMustExportSolids = false;
		private static bool debugExportAllFamilies = false;

		public static SizeF DefaultAutoScaleFactor
		{
			get
			{
				return defaultAutoScaleFactor;
			}
		}

		public static bool IsSaveModel
		{
			get
			{
				return isSaveModel;
			}
		}

		public static bool IsSaveLink
		{
			get
			{
				return isSaveLink;
			}
		}

		public static bool Debug
		{
			get
			{
				return debug;
			}
		}

		/// <summary>
		/// Outside debug mode this reports 2, whatever value was loaded or set.
		/// </summary>
		public static UInt32 DebugSaveVersion
		{
			get
			{
				return ( Debug ) ? debugSaveVersion : 2;
			}
		}

		/// <summary>
		/// Each detailed debug option reads false unless Debug is also on, so its stored value
		/// matters only in debug mode.
		/// </summary>
		public static bool DebugWarningLog
		{
			get
			{
				return ( Debug && debugWarningLog ) ? true : false;
			}
		}

		public static bool DebugMustExportSolids
		{
			get
			{
				return ( Debug && debugMustExportSolids ) ? true : false;
			}
		}

		public static bool DebugExportAllFamilies
		{
			get
			{
				return ( Debug && debugExportAllFamilies ) ? true : false;
			}
		}

		/// <summary>
		/// 自動スケールファクター
		/// </summary>
		/// <param name="scaleFactor"></param>
		public static void SetDefaultAutoScaleFactor( SizeF scaleFactor )
		{
			defaultAutoScaleFactor = scaleFactor;
		}

		/// <summary>
		/// 保存
		/// </summary>
		/// <returns></returns>
		public static bool Save()
		{
			// Makes sure the settings folder exists; the directory check further down repeats this
			// for the folder of the file path itself.
			CreateSettingPath();

			XmlDocument doc = new XmlDocument();

			// Starts from an empty root element in a fixed default namespace. Each value element
			// is created in the root's namespace without a prefix, so Load finds it again by the
			// plain name Value.
			doc.LoadXml( "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\n" +
				"<root xmlns=\"urn:schemas-taldevia-systems-com:default.root\" >\n" + "</root>" );

			XmlElement root = doc.DocumentElement;
			if ( root == null )
			{
				return false;
			}

			Dictionary<string, string> values = GetValues();
			foreach ( string key in values.Keys )
			{
				string value = values[ key ];

				XmlElement element = doc.CreateElement( "Value", root.NamespaceURI );
				element.SetAttribute( "Key", key );
				element.InnerText = value;

				root.AppendChild( element );
			}

			// Any I/O or XML error while writing makes Save return false before the mapping file
			// is attempted.
			try
			{
				string filepath = GetSettingsFileName();
				string dir = Path.GetDirectoryName( filepath );

				if ( !Directory.Exists( dir ) )
				{
					Directory.CreateDirectory( dir );
				}

				doc.Save( filepath );
			}
			catch ( System.Exception )
			{
				return false;
			}

			// The mapping is written after the settings, so a false result here can follow a
			// settings file that has already been saved.
			if ( FamilyMapping.SaveXMLFile( GetMappingFileName() ) == false )
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// 読込
		/// </summary>
		/// <param name="command"></param>
		/// <param name="document"></param>
		/// <param name="loadAllDebugSettings"></param>
		/// <returns></returns>
		public static bool Load( IExternalCommand command, Document document, bool loadAllDebugSettings )
		{
			// The category table is rebuilt on every load, so only the categories listed in the
			// file end up in it.
			ExportCategories = new Dictionary<string, bool>();

			string filepath = GetSettingsFileName();

			if ( !File.Exists( filepath ) )
			{
				// Falls back to a Settings.xml next to the add-in assembly when the user has no
				// settings file yet.
				filepath = Path.GetDirectoryName( command.GetType().Assembly.Location ) + "\\Settings.xml";
			}

			Dictionary<string, string> values = new Dictionary<string, string>();

			XmlDocument doc = new XmlDocument();
			// With no resolver, external DTDs and entities are not fetched while the file is
			// parsed.
			doc.XmlResolver = null;

			try
			{
				doc.Load( filepath );

				XmlElement root = doc.DocumentElement;
				if ( root == null )
				{
					return false;
				}

				foreach ( XmlNode node in root.ChildNodes )
				{
					XmlElement element = node as XmlElement;
					if ( element == null )
					{
						continue;
					}

					// Only child elements named Value that have a non-empty Key attribute are
					// kept, and a repeated key keeps its last value.
					if ( element.Name != "Value" )
					{
						continue;
					}

					string key = element.GetAttribute( "Key" );
					string value = element.InnerText;

					if ( !string.IsNullOrEmpty( key ) )
					{
						values[ key ] = value;
					}
				}
			}
			catch ( System.Exception )
			{
				// A missing or malformed file does not fail the load: values keeps whatever was
				// read before the error, and SetValues supplies defaults for the rest.
				debug = false;
			}

			SetValues( values, document, loadAllDebugSettings );

			// <マッピング設定>
			{
				FamilyMapping = new FamilyMapping();

				// When the user's mapping file cannot be opened, the Mapping.xml beside the
				// assembly is tried instead; Load returns true whatever that second attempt gives.
				bool sts = FamilyMapping.OpenXMLFile( GetMappingFileName() );
				if ( sts == false )
				{
					string assyPath = command.GetType().Assembly.Location;
					string mappingFileName = Path.GetDirectoryName( assyPath ) + @"\Mapping.xml";

					FamilyMapping.OpenXMLFile( mappingFileName );
				}
			}

			return true;
		}

		public static void LoadToSettingDialogFromExportSettings( SettingDialog settingDialog )
		{
			settingDialog.SetFamilyMapping( FamilyMapping );
		}

		/// <summary>
		/// Replaces the shared mapping with the instance the dialog returns.
		/// </summary>
		public static void SaveToExportSettingsFromSettingDialog( SettingDialog settingDialog )
		{
			FamilyMapping = settingDialog.GetFamilyMapping();
		}

		/// <summary>
		/// Copies the raw fields rather than the Debug-gated properties, so the dialog shows the
		/// stored debug options even while Debug is off.
		/// </summary>
		public static void LoadToConfigurationDialogFromExportSettings( ExportConfigurationDialog configurationDialog )
		{
			configurationDialog.Debug = debug;
			configurationDialog.DebugSaveVersion = debugSaveVersion;
			configurationDialog.DebugWarningLog = debugWarningLog;
			configurationDialog.DebugMustExportSolids = debugMustExportSolids;
			configurationDialog.DebugExportAllFamilies = debugExportAllFamilies;
			configurationDialog.IsSaveModel = isSaveModel;
			configurationDialog.IsSaveLink = isSaveLink;
			configurationDialog.ExportCategories = ExportCategories;
		}

		public static void SaveToExportSettingsFromConfigurationDialog( ExportConfigurationDialog configurationDialog )
		{
			debug = configurationDialog.Debug;
			debugSaveVersion = configurationDialog.DebugSaveVersion;
			debugWarningLog = configurationDialog.DebugWarningLog;
			debugMustExportSolids = configurationDialog.DebugMustExportSolids;
			debugExportAllFamilies = configurationDialog.DebugExportAllFamilies;
			isSaveModel = configurationDialog.IsSaveModel;
			isSaveLink = configurationDialog.IsSaveLink;
			ExportCategories = configurationDialog.ExportCategories;
		}

		/// <summary>
		/// 値の取得
		/// </summary>
		/// <returns></returns>
		private static Dictionary<string, string> GetValues()
		{
			// Only hidden categories are written, as an ExportCategories.<name> key with the value
			// False; visible ones are left out and are read back as absent. For example, {Walls:
			// true, Doors: false} yields only ExportCategories.Doors.
			Dictionary<string, string> values = new Dictionary<string, string>();

			if ( ExportCategories != null )
			{
				foreach ( string key in ExportCategories.Keys )
				{
					bool visible = ExportCategories[ key ];
					if ( !visible )
					{
						values[ "ExportCategories." + key ] = ( false ).ToString();
					}
				}
			}
			values[ "IsSaveModel" ] = ( isSaveModel ).ToString();
			values[ "IsSaveLink" ] = ( isSaveLink ).ToString();

			values[ "Debug" ] = ( debug ).ToString();
			values[ "DebugSaveVersion" ] = ( debugSaveVersion ).ToString();
			values[ "DebugWarningLog" ] = ( debugWarningLog ).ToString();
			values[ "DebugMustExportSolids" ] = ( debugMustExportSolids ).ToString();
			values[ "DebugExportAllFamilies" ] = ( debugExportAllFamilies ).ToString();
			return values;
		}

		/// <summary>
		/// 値の設定
		/// </summary>
		/// <param name="values"></param>
		/// <param name="document"></param>
		/// <param name="loadAllDebugSettings"></param>
		private static void SetValues( Dictionary<string, string> values, Document document, bool loadAllDebugSettings )
		{
			// Keys starting with ExportCategories. fill the category table with the text after the
			// first dot; for example, ExportCategories.Doors gives the entry Doors.
			foreach ( string key in values.Keys )
			{
				if ( key.StartsWith( "ExportCategories." ) )
				{
					string name = key.Substring( key.IndexOf( '.' ) + 1 );
					bool visible = StringConvert.ToBoolean( values[ key ] );

					ExportCategories[ name ] = visible;
				}
			}

			string is_save_model;
			// Missing keys take defaults: IsSaveModel false, IsSaveLink true and Debug false.
			isSaveModel = ( values.TryGetValue( "IsSaveModel", out is_save_model ) ) ? StringConvert.ToBoolean( is_save_model ) : false;
			string is_save_link;
			isSaveLink = ( values.TryGetValue( "IsSaveLink", out is_save_link ) ) ? StringConvert.ToBoolean( is_save_link ) : true;

			string debug_;
			debug = ( values.TryGetValue( "Debug", out debug_ ) ) ? StringConvert.ToBoolean( debug_ ) : false;

			// When loadAllDebugSettings is false, the four detailed debug fields keep their
			// current values and only Debug itself is reloaded.
			if ( loadAllDebugSettings )
			{
				string debug_save_version_;
				debugSaveVersion = ( values.TryGetValue( "DebugSaveVersion", out debug_save_version_ ) ) ? StringConvert.ToUInt32( debug_save_version_ ) : 2;
				string debug_warning_log;
				debugWarningLog = ( values.TryGetValue( "DebugWarningLog", out debug_warning_log ) ) ? StringConvert.ToBoolean( debug_warning_log ) : false;
				string debug_must_export_solids;
				debugMustExportSolids = ( values.TryGetValue( "DebugMustExportSolids", out debug_must_export_solids ) ) ? StringConvert.ToBoolean( debug_must_export_solids ) : false;
				string debug_export_all_families;
				debugExportAllFamilies = ( values.TryGetValue( "DebugExportAllFamilies", out debug_export_all_families ) ) ? StringConvert.ToBoolean( debug_export_all_families ) : false;
			}
		}

		/// <summary>
		/// Returns the stored text for the key, or defaultValue when the key is absent.
		/// </summary>
		private static string ValueToString( Dictionary<string, string> values, string key, string defaultValue )
		{
			string value;
			if ( !values.TryGetValue( key, out value ) )
			{
				return defaultValue;
			}

			return value;
		}

		/// <summary>
		/// Uses the same lookup as ValueToString but converts a present value with StringConvert,
		/// so only a missing key yields the default.
		/// </summary>
		private static bool ValueToBoolean( Dictionary<string, string> values, string key, bool defaultValue )
		{
			string value;
			if ( !values.TryGetValue( key, out value ) )
			{
				return defaultValue;
			}

			return StringConvert.ToBoolean( value );
		}

		private static UInt32 ValueToUInt32( Dictionary<string, string> values, string key, UInt32 defaultValue )
		{
			string value;
			if ( !values.TryGetValue( key, out value ) )
			{
				return defaultValue;
			}

			return StringConvert.ToUInt32( value );
		}

		/// <summary>
		/// ディレクトリの作成
		/// </summary>
		/// <returns></returns>
		public static bool CreateSettingPath()
		{
			// Creates the parent folder under local application data and then the SelveFen folder
			// inside it, the folder both file-name helpers point to; Directory.CreateDirectory
			// does nothing to a folder that already exists.
			if ( !Directory.Exists( Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData ) + "\\TALDEVIA Systems" ) )
			{
				if ( Directory.CreateDirectory( Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData ) + "\\TALDEVIA Systems" ) == null )
				{
					return false;
				}
			}
			if ( !Directory.Exists( Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData ) + "\\TALDEVIA Systems\\SelveFen" ) )
			{
				if ( Directory.CreateDirectory( Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData ) + "\\TALDEVIA Systems\\SelveFen" ) == null )
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// 設定ファイルのパス
		/// </summary>
		/// <returns></returns>
		public static string GetSettingsFileName()
		{
			// Built from local application data on each call; Settings.xml and Mapping.xml sit
			// side by side in this folder.
			return Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData ) + "\\TALDEVIA Systems\\SelveFen" + "\\Settings.xml";
		}

		/// <summary>
		/// マッピングファイルのパス
		/// </summary>
		/// <returns></returns>
		public static string GetMappingFileName()
		{
			return Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData ) + "\\TALDEVIA Systems\\SelveFen" + "\\Mapping.xml";
		}
	}
}
