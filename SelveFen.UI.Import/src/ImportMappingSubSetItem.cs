/*
 * Records how one MEP curve type (pipe, duct, flex duct, cable tray, conduit or any other
 * category) is kept in an import mapping. The base item holds the category, the type name and a
 * fitting flag, and each nested subclass adds the one setting its category needs. The Create
 * factories build items from a Revit type or a category, and Clone duplicates an item by creating
 * the same subclass and running the virtual Copy chain. ReadXML/WriteXML store everything as
 * attributes on one XML element, and every override calls the base first. Duct and flex duct
 * profile shapes come from static caches that are filled by probing the document, so the
 * Initialize methods must run before Create or GetMappingAppropriateness look them up.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using DotCAD.Math;

namespace SelveFen.UI.Import
{
  public class ImportMappingSubSetItem
  {
    /// <summary>
    /// Result of GetMappingAppropriateness. IsMappingEnabled rejects only Disable, so Enabled and
    /// Suitable both count as usable; Enabled marks a weaker match (an oval duct under the
    /// rectangular group).
    /// </summary>
    public enum Appropriateness
    {
      Disable,
      Enabled,
      Suitable
    }

    /// <summary>
    /// Written to XML by WriteXML but not read back by ReadXML, so after loading it keeps whatever
    /// value the item already had, such as the one Create(category) set.
    /// </summary>
    public BuiltInCategory FamilyCategory;
    public string TypeName;

    /// <summary>
    /// Stored in XML as FittingMode: true is written as "Mapping" and false as "Original".
    /// </summary>
    public bool UseTypeFitting;

    /// <summary>
    /// Adds no fields of its own, so each override only defers to the base behaviour. It is kept as
    /// a distinct type so that Create and Clone still produce a pipe-specific item.
    /// </summary>
    public class ImportMappingSubSetPipeItem : ImportMappingSubSetItem
    {
      public ImportMappingSubSetPipeItem()
      {
      }

      /// <summary>
      /// When source is a different subclass, only the base fields are copied and this item's own
      /// fields are left unchanged.
      /// </summary>
      public override void Copy(ImportMappingSubSetItem source)
      {
        base.Copy(source);
        ImportMappingSubSetPipeItem sourcePipe = source as ImportMappingSubSetPipeItem;
        if (null != sourcePipe)
        {
        }
      }

      /// <summary>
      /// Builds the same subclass first, so the virtual Copy reaches this class's override and not
      /// only the base one.
      /// </summary>
      public override ImportMappingSubSetItem Clone()
      {
        ImportMappingSubSetPipeItem clone = new ImportMappingSubSetPipeItem();
        clone.Copy(this);
        return clone;
      }

      public override bool ReadXML(XmlNode xmlNode)
      {
        if (!base.ReadXML(xmlNode)) return false;
        XmlElement xmlMapping = xmlNode as XmlElement;
        if (null == xmlMapping) return false;
        return true;
      }

      public override void WriteXML(XmlDocument doc, XmlNode xmlNode)
      {
        base.WriteXML(doc, xmlNode);
        XmlElement xmlMapping = xmlNode as XmlElement;
        if (null == xmlMapping) return;
      }
    }

    public class ImportMappingSubSetDuctItem : ImportMappingSubSetItem
    {
      /// <summary>
      /// Filled by Create from the cached probe result for the duct type, or by ReadXML from the
      /// ProfileType attribute.
      /// </summary>
      public ConnectorProfileType ProfileType;

      public ImportMappingSubSetDuctItem()
      {
      }

      public override void Copy(ImportMappingSubSetItem source)
      {
        base.Copy(source);
        ImportMappingSubSetDuctItem sourceDuct = source as ImportMappingSubSetDuctItem;
        if (null != sourceDuct)
        {
          ProfileType = sourceDuct.ProfileType;
        }
      }

      public override ImportMappingSubSetItem Clone()
      {
        ImportMappingSubSetDuctItem clone = new ImportMappingSubSetDuctItem();
        clone.Copy(this);
        return clone;
      }

      /// <summary>
      /// Splits the key on backslashes and looks only at its second segment; with fewer than two
      /// segments every profile is accepted. It returns false when roundness equals the
      /// rectangular-group test. For example, a Round profile under the rectangular label gives
      /// true == true, so it returns false; an Oval profile under any other label gives false ==
      /// false, which also returns false.
      /// </summary>
      public bool IsProfileTypeEnabled(string bunruiGroupKey)
      {
        string[] bunruiGroups = bunruiGroupKey.Split('\\');
        if (2 <= bunruiGroups.Length)
        {
          bool rectangular = (bunruiGroups[1] != "矩形ダクト") ? false : true;
          bool isround = (ProfileType == ConnectorProfileType.Round) ? true : false;
          if (isround == rectangular) return false;
        }
        return true;
      }

      public override bool ReadXML(XmlNode xmlNode)
      {
        // ProfileType is required: an empty or missing attribute makes the whole item fail to
        // load, even though the base fields were already read.
        if (!base.ReadXML(xmlNode)) return false;
        XmlElement xmlMapping = xmlNode as XmlElement;
        if (null == xmlMapping) return false;
        string profileType = xmlMapping.GetAttribute("ProfileType");
        if (string.IsNullOrEmpty(profileType)) return false;
        ProfileType = StringConvert.ToEnum<ConnectorProfileType>(profileType);
        return true;
      }

      public override void WriteXML(XmlDocument doc, XmlNode xmlNode)
      {
        base.WriteXML(doc, xmlNode);
        XmlElement xmlMapping = xmlNode as XmlElement;
        if (null == xmlMapping) return;
        xmlMapping.SetAttribute("ProfileType", ProfileType.ToString());
      }

      /// <summary>
      /// Shared by all duct items and keyed by duct family name. Types that share a family name
      /// therefore share one entry, and the first type probed decides its value. It is null until
      /// InitializeDuctProfileTypes runs, so GetDuctProfileType needs that call first.
      /// </summary>
      private static Dictionary<string, ConnectorProfileType> ductProfileTypes;

      /// <summary>
      /// Finds each duct family's connector shape by drawing a 10-unit sample duct along X in a
      /// transaction that is always rolled back, so the model is left unchanged. It uses the first
      /// mechanical system type and the first level found.
      /// </summary>
      public static void InitializeDuctProfileTypes(Document document)
      {
        ductProfileTypes = new Dictionary<string, ConnectorProfileType>();
        MechanicalSystemType mechanicalSystemType = null;
        foreach (Element elem in new FilteredElementCollector(document).OfClass(typeof(MechanicalSystemType)))
        {
          if (elem is MechanicalSystemType)
          {
            mechanicalSystemType = elem as MechanicalSystemType;
            break;
          }
        }
        Level level = null;
        foreach (Element elem in new FilteredElementCollector(document).OfClass(typeof(Level)))
        {
          if (elem is Level)
          {
            level = elem as Level;
            break;
          }
        }
        // Each pass probes at most one new family and then breaks out, and the next pass re-runs
        // the collector from scratch. Families already in the dictionary are skipped, so the loop
        // ends once a full pass finds no new family name.
        bool retry;
        do
        {
          retry = false;
          foreach (DuctType ductType in new FilteredElementCollector(document).OfClass(typeof(DuctType)))
          {
            if (ductProfileTypes.ContainsKey(ductType.FamilyName)) continue;
            // Stored before probing so that a failed probe still marks the family as seen, which
            // stops the retry loop from probing it again; such a family stays Invalid.
            ductProfileTypes[ductType.FamilyName] = ConnectorProfileType.Invalid;
            Transaction transaction = new Transaction(document);
            try
            {
              transaction.Start("Create sample duct routes");
              FailureHandlingOptions option = transaction.GetFailureHandlingOptions();
              // Uses the shared failure handling setup so that failures raised while creating the
              // sample duct are handed to the preprocessor and cleared when the transaction rolls
              // back.
              option.SetClearAfterRollback(true);
              option.SetFailuresPreprocessor(new DeleteElementFailuresPreprocessor());
              transaction.SetFailureHandlingOptions(option);
              // If the document has no mechanical system type or no level, the null dereference
              // here throws inside the try, the empty catch swallows it, and the entry stays
              // Invalid.
              Autodesk.Revit.DB.Mechanical.Duct duct = Autodesk.Revit.DB.Mechanical.Duct.Create(document, mechanicalSystemType.Id, ductType.Id, level.Id, new XYZ(0, 0, 0), new XYZ(10, 0, 0));
              if (null != duct)
              {
                var connectors = ImportElement.GetConnectors(duct);
                if (0 != connectors.Count)
                {
                  // Reads the first connector's shape while the sample duct still exists, because
                  // the rollback in finally removes it.
                  ductProfileTypes[ductType.FamilyName] = connectors[0].Shape;
                }
              }
            }
            catch (Exception)
            {
            }
            finally
            {
              if (null != transaction) transaction.RollBack();
            }
            retry = true;
            break;
          }
        } while (retry);
        return;
      }

      /// <summary>
      /// Returns Invalid for family names that were never probed.
      /// </summary>
      public static ConnectorProfileType GetDuctProfileType(DuctType ductType)
      {
        if (!ductProfileTypes.TryGetValue(ductType.FamilyName, out ConnectorProfileType type)) return ConnectorProfileType.Invalid;
        return type;
      }
    }

    /// <summary>
    /// Works like the duct item but has its own separate static cache for flex duct families.
    /// </summary>
    public class ImportMappingSubSetFlexDuctItem : ImportMappingSubSetItem
    {
      public ConnectorProfileType ProfileType;

      public ImportMappingSubSetFlexDuctItem()
      {
      }

      public override void Copy(ImportMappingSubSetItem source)
      {
        base.Copy(source);
        ImportMappingSubSetFlexDuctItem sourceFlexDuct = source as ImportMappingSubSetFlexDuctItem;
        if (null != sourceFlexDuct)
        {
          ProfileType = sourceFlexDuct.ProfileType;
        }
      }

      public override ImportMappingSubSetItem Clone()
      {
        ImportMappingSubSetFlexDuctItem clone = new ImportMappingSubSetFlexDuctItem();
        clone.Copy(this);
        return clone;
      }

      /// <summary>
      /// Uses the same rule as the duct item: false when a Round profile sits under the rectangular
      /// label, or a non-Round profile sits under any other second segment.
      /// </summary>
      public bool IsProfileTypeEnabled(string bunruiGroupKey)
      {
        string[] bunruiGroups = bunruiGroupKey.Split('\\');
        if (2 <= bunruiGroups.Length)
        {
          bool rectangular = (bunruiGroups[1] != "矩形ダクト") ? false : true;
          bool isround = (ProfileType == ConnectorProfileType.Round) ? true : false;
          if (isround == rectangular) return false;
        }
        return true;
      }

      public override bool ReadXML(XmlNode xmlNode)
      {
        if (!base.ReadXML(xmlNode)) return false;
        XmlElement xmlMapping = xmlNode as XmlElement;
        if (null == xmlMapping) return false;
        string profileType = xmlMapping.GetAttribute("ProfileType");
        if (string.IsNullOrEmpty(profileType)) return false;
        ProfileType = StringConvert.ToEnum<ConnectorProfileType>(profileType);
        return true;
      }

      public override void WriteXML(XmlDocument doc, XmlNode xmlNode)
      {
        base.WriteXML(doc, xmlNode);
        XmlElement xmlMapping = xmlNode as XmlElement;
        if (null == xmlMapping) return;
        xmlMapping.SetAttribute("ProfileType", ProfileType.ToString());
      }

      /// <summary>
      /// Kept separate from the duct item's cache of the same name; it is keyed by flex duct family
      /// name and is null until InitializeFlexDuctProfileTypes runs.
      /// </summary>
      private static Dictionary<string, ConnectorProfileType> ductProfileTypes;

      /// <summary>
      /// Uses the same probe-and-rollback loop as the duct version. One difference is that
      /// FlexDuct.Create takes a point list, so the sample is a three-point path bending at (10, 0,
      /// 0).
      /// </summary>
      public static void InitializeFlexDuctProfileTypes(Document document)
      {
        ductProfileTypes = new Dictionary<string, ConnectorProfileType>();
        MechanicalSystemType mechanicalSystemType = null;
        foreach (Element elem in new FilteredElementCollector(document).OfClass(typeof(MechanicalSystemType)))
        {
          if (elem is MechanicalSystemType)
          {
            mechanicalSystemType = elem as MechanicalSystemType;
            break;
          }
        }
        Level level = null;
        foreach (Element elem in new FilteredElementCollector(document).OfClass(typeof(Level)))
        {
          if (elem is Level)
          {
            level = elem as Level;
            break;
          }
        }
        bool retry;
        do
        {
          retry = false;
          foreach (FlexDuctType flexDuct in new FilteredElementCollector(document).OfClass(typeof(FlexDuctType)))
          {
            if (ductProfileTypes.ContainsKey(flexDuct.FamilyName)) continue;
            ductProfileTypes[flexDuct.FamilyName] = ConnectorProfileType.Invalid;
            Transaction transaction = new Transaction(document);
            try
            {
              transaction.Start("Create sample duct routes");
              FailureHandlingOptions option = transaction.GetFailureHandlingOptions();
              option.SetClearAfterRollback(true);
              option.SetFailuresPreprocessor(new DeleteElementFailuresPreprocessor());
              transaction.SetFailureHandlingOptions(option);
              List <XYZ> points = new List<XYZ>();
              points.Add(new XYZ(0, 0, 0));
              points.Add(new XYZ(10, 0, 0));
              points.Add(new XYZ(10, 10, 0));
              Autodesk.Revit.DB.Mechanical.FlexDuct duct = Autodesk.Revit.DB.Mechanical.FlexDuct.Create(document, mechanicalSystemType.Id, flexDuct.Id, level.Id, points);
              if (null != duct)
              {
                var connectors = ImportElement.GetConnectors(duct);
                if (0 != connectors.Count)
                {
                  ductProfileTypes[flexDuct.FamilyName] = connectors[0].Shape;
                }
              }
            }
            catch (Exception)
            {
            }
            finally
            {
              if (null != transaction) transaction.RollBack();
            }
            retry = true;
            break;
          }
        } while (retry);
        return;
      }

      public static ConnectorProfileType GetDuctProfileType(FlexDuctType flexDuctType)
      {
        if (!ductProfileTypes.TryGetValue(flexDuctType.FamilyName, out ConnectorProfileType type)) return ConnectorProfileType.Invalid;
        return type;
      }

    }

    /// <summary>
    /// IsWithFitting copies the cable tray type's own flag and is written to XML as
    /// bool.ToString(), "True" or "False".
    /// </summary>
    public class ImportMappingSubSetCableTrayItem : ImportMappingSubSetItem
    {
      public bool IsWithFitting;
      public ImportMappingSubSetCableTrayItem()
      {
      }

      public override void Copy(ImportMappingSubSetItem source)
      {
        base.Copy(source);
        ImportMappingSubSetCableTrayItem sourceCableTray = source as ImportMappingSubSetCableTrayItem;
        if (null != sourceCableTray)
        {
          IsWithFitting = sourceCableTray.IsWithFitting;
        }
      }

      public override ImportMappingSubSetItem Clone()
      {
        ImportMappingSubSetCableTrayItem clone = new ImportMappingSubSetCableTrayItem();
        clone.Copy(this);
        return clone;
      }

      public override bool ReadXML(XmlNode xmlNode)
      {
        if (!base.ReadXML(xmlNode)) return false;
        XmlElement xmlMapping = xmlNode as XmlElement;
        if (null == xmlMapping) return false;
        string isWithFitting = xmlMapping.GetAttribute("IsWithFitting");
        // The attribute is required; if it is missing, loading fails even though the base fields
        // were already read.
        if (string.IsNullOrEmpty(isWithFitting)) return false;
        IsWithFitting = StringConvert.ToBoolean(isWithFitting);
        return true;
      }

      public override void WriteXML(XmlDocument doc, XmlNode xmlNode)
      {
        base.WriteXML(doc, xmlNode);
        XmlElement xmlMapping = xmlNode as XmlElement;
        if (null == xmlMapping) return;
        xmlMapping.SetAttribute("IsWithFitting", IsWithFitting.ToString());
      }
    }

    /// <summary>
    /// Mirrors the cable tray item, taking IsWithFitting from the conduit type.
    /// </summary>
    public class ImportMappingSubSetConduitItem : ImportMappingSubSetItem
    {
      public bool IsWithFitting;
      public ImportMappingSubSetConduitItem()
      {
      }

      public override void Copy(ImportMappingSubSetItem source)
      {
        base.Copy(source);
        ImportMappingSubSetConduitItem sourceConduit = source as ImportMappingSubSetConduitItem;
        if (null != sourceConduit)
        {
          IsWithFitting = sourceConduit.IsWithFitting;
        }
      }

      public override ImportMappingSubSetItem Clone()
      {
        ImportMappingSubSetConduitItem clone = new ImportMappingSubSetConduitItem();
        clone.Copy(this);
        return clone;
      }

      public override bool ReadXML(XmlNode xmlNode)
      {
        if (!base.ReadXML(xmlNode)) return false;
        XmlElement xmlMapping = xmlNode as XmlElement;
        if (null == xmlMapping) return false;
        string isWithFitting = xmlMapping.GetAttribute("IsWithFitting");
        if (string.IsNullOrEmpty(isWithFitting)) return false;
        IsWithFitting = StringConvert.ToBoolean(isWithFitting);
        return true;
      }

      public override void WriteXML(XmlDocument doc, XmlNode xmlNode)
      {
        base.WriteXML(doc, xmlNode);
        XmlElement xmlMapping = xmlNode as XmlElement;
        if (null == xmlMapping) return;
        xmlMapping.SetAttribute("IsWithFitting", IsWithFitting.ToString());
      }
    }

    /// <summary>
    /// Converts the type's category id to a BuiltInCategory to choose the subclass, then fills that
    /// subclass's extra field from the type. If the category and the type's class do not match, the
    /// as-cast yields null and the field keeps its default.
    /// </summary>
    public static ImportMappingSubSetItem Create(MEPCurveType mepCurveType)
    {
      var item = Create((BuiltInCategory)Enum.ToObject(typeof(BuiltInCategory), ElementIdUtils.ToIntValue(((Element)mepCurveType).Category.Id)));
      if (mepCurveType is PipeType)
      {
        var pipeItem = item as ImportMappingSubSetPipeItem;
        if (null != pipeItem)
        {
        }
      }
      else if (mepCurveType is DuctType)
      {
        var ductItem = item as ImportMappingSubSetDuctItem;
        if (null != ductItem)
        {
          // Takes the value from the static cache, so InitializeDuctProfileTypes must have run;
          // otherwise the lookup hits a null dictionary.
          ductItem.ProfileType = ImportMappingSubSetDuctItem.GetDuctProfileType(mepCurveType as DuctType);
        }
      }
      else if (mepCurveType is FlexDuctType)
      {
        var flexDuctItem = item as ImportMappingSubSetFlexDuctItem;
        if (null != flexDuctItem)
        {
          flexDuctItem.ProfileType = ImportMappingSubSetFlexDuctItem.GetDuctProfileType(mepCurveType as FlexDuctType);
        }
      }
      else if (mepCurveType is CableTrayType)
      {
        var cableTrayItem = item as ImportMappingSubSetCableTrayItem;
        if (null != cableTrayItem)
        {
          cableTrayItem.IsWithFitting = (mepCurveType as CableTrayType).IsWithFitting;
        }
      }
      else if (mepCurveType is ConduitType)
      {
        var conduitItem = item as ImportMappingSubSetConduitItem;
        if (null != conduitItem)
        {
          conduitItem.IsWithFitting = (mepCurveType as ConduitType).IsWithFitting;
        }
      }
      // TypeName is set on every path, including the base item used for unlisted categories.
      item.TypeName = ((Element)mepCurveType).Name;
      return item;
    }

    /// <summary>
    /// Maps the five MEP curve categories to their subclasses; any other category gets a plain base
    /// item. The category is stored on every item.
    /// </summary>
    public static ImportMappingSubSetItem Create(BuiltInCategory category)
    {
      ImportMappingSubSetItem item = null;
      switch (category)
      {
        case BuiltInCategory.OST_PipeCurves:
          item = new ImportMappingSubSetPipeItem();
          break;
        case BuiltInCategory.OST_DuctCurves:
          item = new ImportMappingSubSetDuctItem();
          break;
        case BuiltInCategory.OST_FlexDuctCurves:
          item = new ImportMappingSubSetFlexDuctItem();
          break;
        case BuiltInCategory.OST_CableTray:
          item = new ImportMappingSubSetCableTrayItem();
          break;
        case BuiltInCategory.OST_Conduit:
          item = new ImportMappingSubSetConduitItem();
          break;
        default:
          item = new ImportMappingSubSetItem();
          break;
      }
      item.FamilyCategory = category;
      return item;
    }

    public static bool IsMappingEnabled(string bunruiGroupKey, MEPCurveType mepCurveType)
    {
      return Appropriateness.Disable != GetMappingAppropriateness(bunruiGroupKey, mepCurveType);
    }

    /// <summary>
    /// Only ducts and flex ducts are judged; keys with fewer than two backslash segments and all
    /// other categories return Suitable. For a DuctType under the rectangular label, Round is
    /// Disable, Oval is Enabled, and Rectangular or Invalid are Suitable. Under any other label,
    /// Round is Suitable and every other shape is Disable. Flex ducts use the same round test but
    /// never return Enabled.
    /// </summary>
    public static Appropriateness GetMappingAppropriateness(string bunruiGroupKey, MEPCurveType mepCurveType)
    {
      string[] bunruiGroups = bunruiGroupKey.Split('\\');
      if (2 > bunruiGroups.Length) return Appropriateness.Suitable;
      // Decides by category id rather than by class; the class checks that follow then pick which
      // cache to query.
      bool isduct = (ElementIdUtils.ToIntValue(mepCurveType.Category.Id) == (int)BuiltInCategory.OST_DuctCurves || ElementIdUtils.ToIntValue(mepCurveType.Category.Id) == (int)BuiltInCategory.OST_FlexDuctCurves) ? true : false;
      if (isduct)
      {
        bool rectangular = (bunruiGroups[1] != "矩形ダクト") ? false : true;
        if (mepCurveType is DuctType)
        {
          ConnectorProfileType type = ImportMappingSubSetDuctItem.GetDuctProfileType(mepCurveType as DuctType);
          if ((type == ConnectorProfileType.Round) == rectangular) return Appropriateness.Disable;
          if (rectangular && type == ConnectorProfileType.Oval) return Appropriateness.Enabled;
        }
        else if (mepCurveType is FlexDuctType)
        {
          bool isround = (ImportMappingSubSetFlexDuctItem.GetDuctProfileType(mepCurveType as FlexDuctType) == ConnectorProfileType.Round) ? true : false;
          if (isround == rectangular) return Appropriateness.Disable;
        }
      }
      return Appropriateness.Suitable;
    }

    /// <summary>
    /// Base step of the Copy chain; subclass overrides call it first and then copy their own
    /// fields.
    /// </summary>
    public virtual void Copy(ImportMappingSubSetItem source)
    {
      this.FamilyCategory = source.FamilyCategory;
      this.TypeName = source.TypeName;
      this.UseTypeFitting = source.UseTypeFitting;
    }

    public virtual ImportMappingSubSetItem Clone()
    {
      ImportMappingSubSetItem subItem = new ImportMappingSubSetItem();
      subItem.Copy(this);
      return subItem;
    }

    /// <summary>
    /// Both TypeName and FittingMode must be non-empty or the read fails. Any FittingMode other
    /// than "Mapping" is read as false, so unknown values load without error.
    /// </summary>
    public virtual bool ReadXML(XmlNode xmlNode)
    {
      XmlElement xmlMapping = xmlNode as XmlElement;
      if (null == xmlMapping) return false;
      this.TypeName = xmlMapping.GetAttribute("TypeName");
      if (string.IsNullOrEmpty(this.TypeName)) return false;
      string fittingMode = xmlMapping.GetAttribute("FittingMode");
      if (string.IsNullOrEmpty(fittingMode)) return false;
      if (fittingMode == "Mapping")
        this.UseTypeFitting = true;
      else
        this.UseTypeFitting = false;
      return true;
    }

    /// <summary>
    /// Writes onto the given element and does nothing when the node is not an XmlElement.
    /// Subclasses add their attributes after this call.
    /// </summary>
    public virtual void WriteXML(XmlDocument doc, XmlNode xmlNode)
    {
      XmlElement xmlMapping = xmlNode as XmlElement;
      if (null == xmlMapping) return;
      xmlMapping.SetAttribute("FamilyCategory", FamilyCategory.ToString());
      xmlMapping.SetAttribute("TypeName", TypeName);
      if (this.UseTypeFitting)
        xmlMapping.SetAttribute("FittingMode", "Mapping");
      else
        xmlMapping.SetAttribute("FittingMode", "Original");    }
  }
}
