/*
 * Mapping sub-set items for flex ducts, cable trays and conduits each add one setting to
 * ImportMappingSubSetItem. Copy transfers that setting, Clone works through Copy, and the XML
 * methods write or read it as an attribute after the base fields. The flex duct item also keeps a
 * static table that maps each flex duct family name to its connector profile.
 * InitializeFlexDuctProfileTypes builds that table by creating a sample duct for each family and
 * rolling it back, and GetDuctProfileType reads from it, so the initializer must run first for the
 * document in use.
 */
using DotCAD.Math;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Xml;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;

namespace SelveFen.UI.Import
{
	public class ImportMappingSubSetFlexDuctItem : ImportMappingSubSetItem
	{
		/// <summary>
		/// Profile this mapping expects; IsProfileTypeEnabled compares it against the group key,
		/// and XML stores it as its enum name.
		/// </summary>
		public ConnectorProfileType ProfileType;
		/// <summary>
		/// Static and shared by all instances; each InitializeFlexDuctProfileTypes call replaces
		/// it, so it reflects the last document passed.
		/// </summary>
		private static Dictionary<string, ConnectorProfileType> ductProfileTypes;

		public override void Copy(ImportMappingSubSetItem source)
		{
			base.Copy(source);

			// A source of another subclass copies only the base fields and leaves ProfileType
			// unchanged.
			ImportMappingSubSetFlexDuctItem ds = source as ImportMappingSubSetFlexDuctItem;
			if (ds == null)
			{
				return;
			}

			this.ProfileType = ds.ProfileType;
		}

		public override ImportMappingSubSetItem Clone()
		{
			ImportMappingSubSetFlexDuctItem ms = new ImportMappingSubSetFlexDuctItem();
			ms.Copy(this);
			return ms;
		}

		public override bool ReadXML(XmlNode xmlNode)
		{
			// A failure in the base read, or a missing or empty ProfileType attribute, makes the
			// whole read fail.
			if (base.ReadXML(xmlNode) == false)
			{
				return false;
			}

			XmlElement xml = xmlNode as XmlElement;
			if (xml == null)
			{
				return false;
			}

			string text = xml.GetAttribute("ProfileType");
			if (String.IsNullOrEmpty(text))
			{
				return false;
			}
			this.ProfileType = StringConvert.ToEnum<Autodesk.Revit.DB.ConnectorProfileType>(text);

			return true;
		}

		public override void WriteXML(XmlDocument doc, XmlNode xmlNode)
		{
			base.WriteXML(doc, xmlNode);

			if (xmlNode is XmlElement xml)
			{
				xml.SetAttribute("ProfileType", this.ProfileType.ToString());
			}
		}
		/// <summary>
		/// Only the second backslash-separated segment is judged: a Round profile is disabled when
		/// that segment equals the literal below, and any other profile is disabled when it does
		/// not. Keys with fewer than two segments always pass. Example: "X\矩形ダクト" gives false for
		/// Round and true for Rectangular.
		/// </summary>
		public bool IsProfileTypeEnabled(string bunruiGroupKey)
		{
			var groups = bunruiGroupKey.Split('\\');
			if (groups.Length >= 2)
			{
				if ((this.ProfileType == ConnectorProfileType.Round) == (groups[1] == "矩形ダクト"))
				{
					return false;
				}
			}
			return true;
		}

		public static void InitializeFlexDuctProfileTypes(Document document)
		{
			ductProfileTypes = new Dictionary<string, ConnectorProfileType>();

			// Only the first mechanical system type and the first level found are used, as the ids
			// passed to FlexDuct.Create.
			MechanicalSystemType systemType = null;
			foreach (Element element in new FilteredElementCollector(document).OfClass(typeof(MechanicalSystemType)))
			{
				if (element is MechanicalSystemType type)
				{
					systemType = type;
					break;
				}
			}

			Level level = null;
			foreach (Element element in new FilteredElementCollector(document).OfClass(typeof(Level)))
			{
				if (element is Level lv)
				{
					level = lv;
					break;
				}
			}

			// Each pass creates at most one sample duct and then restarts enumeration with a fresh
			// collector. The tried set keeps a family that failed from being attempted again, so
			// the loop ends once every family name has been tried.
			HashSet<string> triedFamilyNames = new HashSet<string>();
			bool isRetry;
			do
			{
				isRetry = false;
				foreach (Element element in new FilteredElementCollector(document).OfClass(typeof(FlexDuctType)))
				{
					if (element is FlexDuctType type && !ductProfileTypes.ContainsKey(type.FamilyName) && triedFamilyNames.Add(type.FamilyName))
					{
						Transaction tran = new Transaction(document);
						try
						{
							// Start Transaction
							tran.Start("Create sample duct routes");

							// Failure Call Back
							var failHandleOptions = tran.GetFailureHandlingOptions();
							// Rollback clears recorded failures, and the preprocessor receives any
							// failures raised while the sample duct is created.
							failHandleOptions.SetClearAfterRollback(true);
							failHandleOptions.SetFailuresPreprocessor(new DeleteElementFailuresPreprocessor());
							tran.SetFailureHandlingOptions(failHandleOptions);

							// Three points give a bent route in the XY plane at elevation zero;
							// only the resulting connector shape is kept.
							List<XYZ> points = new List<XYZ>();
							points.Add(new XYZ(0.0, 0.0, 0.0));
							points.Add(new XYZ(10.0, 0.0, 0.0));
							points.Add(new XYZ(10.0, 10.0, 0.0));

							FlexDuct duct = FlexDuct.Create(document, systemType.Id, type.Id, level.Id, points);
							if (duct != null)
							{
								var connectors = ImportElement.GetConnectors(duct);
								if (connectors.Count > 0)
								{
									// The first connector's Shape stands for the whole family.
									ductProfileTypes[type.FamilyName] = connectors[0].Shape;
								}
							}
						}
						catch
						{
						}
						finally
						{
							// The rollback runs on every path, so no sample duct stays in the
							// model; an exception leaves the family without an entry.
							tran?.RollBack();
						}
						isRetry = true;
						break;
					}
				}
			} while (isRetry);
		}
		/// <summary>
		/// Needs InitializeFlexDuctProfileTypes to have run first; families with no recorded shape
		/// return Invalid instead of the initial Round.
		/// </summary>
		public static ConnectorProfileType GetDuctProfileType(FlexDuctType flexDuctType)
		{
			ConnectorProfileType type = ConnectorProfileType.Round;
			if (ductProfileTypes.TryGetValue(flexDuctType.FamilyName, out type))
			{
				return type;
			}
			else
			{
				return ConnectorProfileType.Invalid;
			}
		}
	}

	public class ImportMappingSubSetCableTrayItem : ImportMappingSubSetItem
	{
		/// <summary>
		/// Written as the bool's string form and read back through StringConvert.ToBoolean.
		/// </summary>
		public bool IsWithFitting;

		public override void Copy(ImportMappingSubSetItem source)
		{
			base.Copy(source);

			ImportMappingSubSetCableTrayItem ds = source as ImportMappingSubSetCableTrayItem;
			if (ds == null)
			{
				return;
			}

			this.IsWithFitting = ds.IsWithFitting;
		}

		public override ImportMappingSubSetItem Clone()
		{
			ImportMappingSubSetCableTrayItem ms = new ImportMappingSubSetCableTrayItem();
			ms.Copy(this);
			return ms;
		}

		public override bool ReadXML(XmlNode xmlNode)
		{
			if (base.ReadXML(xmlNode) == false)
			{
				return false;
			}

			XmlElement xml = xmlNode as XmlElement;
			if (xml == null)
			{
				return false;
			}

			string text = xml.GetAttribute("IsWithFitting");
			// A missing or empty attribute fails the read instead of defaulting IsWithFitting.
			if (String.IsNullOrEmpty(text))
			{
				return false;
			}
			this.IsWithFitting = StringConvert.ToBoolean(text);

			return true;
		}

		public override void WriteXML(XmlDocument doc, XmlNode xmlNode)
		{
			base.WriteXML(doc, xmlNode);

			if (xmlNode is XmlElement xml)
			{
				xml.SetAttribute("IsWithFitting", this.IsWithFitting.ToString());
			}
		}
	}

	public class ImportMappingSubSetConduitItem : ImportMappingSubSetItem
	{
		/// <summary>
		/// Follows the same copy and XML rules as the cable tray item, under the same attribute
		/// name.
		/// </summary>
		public bool IsWithFitting;

		public override void Copy(ImportMappingSubSetItem source)
		{
			base.Copy(source);

			ImportMappingSubSetConduitItem ds = source as ImportMappingSubSetConduitItem;
			if (ds == null)
			{
				return;
			}

			this.IsWithFitting = ds.IsWithFitting;
		}

		public override ImportMappingSubSetItem Clone()
		{
			ImportMappingSubSetConduitItem ms = new ImportMappingSubSetConduitItem();
			ms.Copy(this);
			return ms;
		}

		public override bool ReadXML(XmlNode xmlNode)
		{
			if (base.ReadXML(xmlNode) == false)
			{
				return false;
			}

			XmlElement xml = xmlNode as XmlElement;
			if (xml == null)
			{
				return false;
			}

			string text = xml.GetAttribute("IsWithFitting");
			if (String.IsNullOrEmpty(text))
			{
				return false;
			}
			this.IsWithFitting = StringConvert.ToBoolean(text);

			return true;
		}

		public override void WriteXML(XmlDocument doc, XmlNode xmlNode)
		{
			base.WriteXML(doc, xmlNode);

			if (xmlNode is XmlElement xml)
			{
				xml.SetAttribute("IsWithFitting", this.IsWithFitting.ToString());
			}
		}
	}
}
