/*
 * Converts one Revit MEP connector into a RevitConnector export record and registers related data
 * with ExportDocumentContents as a side effect. Initialize reads the connector's system, identity,
 * position, orientation, domain-specific shape and size, flow direction and links to other
 * elements' connectors, and Get returns the filled record afterwards. Lengths taken from Revit are
 * multiplied by DesignContents.UnitInMillimeter before they are stored. Each instance owns a
 * single record, so calling Initialize again overwrites the same object that Get returns.
 */
using DotCAD.Math;
using SelveFen.Documents;

namespace SelveFen.UI.Export
{
    public class ExportDocumentConnector
    {
        private RevitConnector revitConnector;

        public ExportDocumentConnector()
        {
            revitConnector = new RevitConnector();
        }

        /// <summary>
        /// Maps the connector's local Y axis into model coordinates and negates it, so the normal
        /// points opposite to that axis.
        /// </summary>
        public static Point GetNormal(Autodesk.Revit.DB.Connector connector)
        {
            return -GeometryUtils.CreatePoint(connector.CoordinateSystem.OfVector(Autodesk.Revit.DB.XYZ.BasisY));
        }

        /// <summary>
        /// Maps the connector's local Z axis into model coordinates; unlike GetNormal, no sign
        /// change is applied.
        /// </summary>
        public static Point GetVector(Autodesk.Revit.DB.Connector connector)
        {
            return GeometryUtils.CreatePoint(connector.CoordinateSystem.OfVector(Autodesk.Revit.DB.XYZ.BasisZ));
        }

        /// <summary>
        /// Returns false when reading the MEP system throws or the domain is not one of the four
        /// handled below; otherwise returns true with the record filled.
        /// </summary>
        public bool Initialize(Autodesk.Revit.DB.Connector connector)
        {
            Autodesk.Revit.DB.MEPSystem mepSystem = null;

            try
            {
                // Reading MEPSystem can throw, so the exception is logged against the owning
                // element and the connector is rejected before any field is set.
                mepSystem = connector.MEPSystem;
            }
            catch (System.Exception ex)
            {
                Debugger.AddException(ex, connector.Owner);
                return false;
            }
              
            // A connector without a system keeps its default MEPSystemID, and later it also gets
            // no flow direction.
            if (mepSystem != null)
            {
                revitConnector.MEPSystemID = mepSystem.Id.ToIntValue();
                ExportDocumentContents.AddMEPSystem(mepSystem);
            }

            // Common parameter data

            revitConnector.ID = ExportDocumentContents.GetConnectorGuid(connector);
            // A fresh GUID is used when ExportDocumentContents returns null or empty, so every
            // exported connector carries an ID.
            if (string.IsNullOrEmpty(revitConnector.ID))
            {
                revitConnector.ID = System.Guid.NewGuid().ToString();
            }
            revitConnector.OwnerElementID = connector.Owner.Id.ToIntValue();
            revitConnector.Point = GeometryUtils.CreatePoint(connector.Origin) * DesignContents.UnitInMillimeter;
            // A new size object is created here so that the domain branches below only have to
            // fill in the dimensions that apply to them.
            revitConnector.Size = new RevitConnectorSize();
            revitConnector.Normal = GetNormal(connector);
            revitConnector.Vector = GetVector(connector);

            // Data by domain

            switch (connector.Domain)
            {
                // Round ducts store a diameter, for example radius 0.25 becomes 0.5 before unit
                // scaling, while rectangular and oval ducts store width and height; any other
                // shape leaves Type unset.
                case Autodesk.Revit.DB.Domain.DomainHvac:
                    {
                        switch (connector.Shape)
                        {
                            case Autodesk.Revit.DB.ConnectorProfileType.Round:
                                revitConnector.Type = RevitConnectorTypes.RoundDuct;
                                revitConnector.Size.Inside = connector.Radius * 2 * DesignContents.UnitInMillimeter;
                                break;
                            case Autodesk.Revit.DB.ConnectorProfileType.Rectangular:
                                revitConnector.Type = RevitConnectorTypes.Rectangle;
                                revitConnector.Size.W = connector.Width * DesignContents.UnitInMillimeter;
                                revitConnector.Size.H = connector.Height * DesignContents.UnitInMillimeter;
                                break;
                            case Autodesk.Revit.DB.ConnectorProfileType.Oval:
                                revitConnector.Type = RevitConnectorTypes.Oval;
                                revitConnector.Size.W = connector.Width * DesignContents.UnitInMillimeter;
                                revitConnector.Size.H = connector.Height * DesignContents.UnitInMillimeter;
                                break;
                        }
                        revitConnector.Flow = connector.Flow;
                        // The Revit duct system type is converted to the export classification by
                        // its enum name.
                        revitConnector.MEPSystemClassification = DotCAD.Math.StringConvert.ToEnum<RevitMEPSystemClassification>(connector.DuctSystemType.ToString());
                        break;
                    }
                case Autodesk.Revit.DB.Domain.DomainPiping:
                    {
                        revitConnector.Type = RevitConnectorTypes.Round;
                        revitConnector.Size.Inside = connector.Radius * 2 * DesignContents.UnitInMillimeter;
                        revitConnector.Flow = connector.Flow;
                        revitConnector.MEPSystemClassification = DotCAD.Math.StringConvert.ToEnum<RevitMEPSystemClassification>(connector.PipeSystemType.ToString());
                        break;
                    }
                case Autodesk.Revit.DB.Domain.DomainElectrical:
                    {
                        revitConnector.Type = RevitConnectorTypes.Electricity;
                        revitConnector.MEPSystemClassification = DotCAD.Math.StringConvert.ToEnum<RevitMEPSystemClassification>(connector.ElectricalSystemType.ToString());
                        break;
                    }
                // Cable tray and conduit have no system type to read here, so the classification
                // is always Other.
                case Autodesk.Revit.DB.Domain.DomainCableTrayConduit:
                    {
                        switch (connector.Shape)
                        {
                            case Autodesk.Revit.DB.ConnectorProfileType.Round:
                                revitConnector.Type = RevitConnectorTypes.RoundConduit;
                                revitConnector.Size.Inside = connector.Radius * 2 * DesignContents.UnitInMillimeter;
                                break;
                            case Autodesk.Revit.DB.ConnectorProfileType.Rectangular:
                                revitConnector.Type = RevitConnectorTypes.CableTray;
                                revitConnector.Size.W = connector.Width * DesignContents.UnitInMillimeter;
                                revitConnector.Size.H = connector.Height * DesignContents.UnitInMillimeter;
                                break;
                        }
                        revitConnector.MEPSystemClassification = RevitMEPSystemClassification.Other;
                        break;
                    }
                // Any other domain is rejected after the MEP system has already been added and the
                // common fields above have been set.
                default: return false;
            }

            // If the ID of the MEPSystem exists, set the direction.

            if (mepSystem != null)
            {
                // Directions other than the three listed leave FlowDirection at its default.
                switch (connector.Direction)
                {
                    case Autodesk.Revit.DB.FlowDirectionType.Bidirectional:
                        revitConnector.FlowDirection = RevitConnectorFlowDirection.BidirectionFlow;
                        break;
                    case Autodesk.Revit.DB.FlowDirectionType.In:
                        revitConnector.FlowDirection = RevitConnectorFlowDirection.InFlow;
                        break;
                    case Autodesk.Revit.DB.FlowDirectionType.Out:
                        revitConnector.FlowDirection = RevitConnectorFlowDirection.OutFlow;
                        break;
                }
            }

            // Connection information between elements

            if (connector.IsConnected)
            {
                var refConnectors = connector.AllRefs;
                if (refConnectors != null)
                {
                    foreach (Autodesk.Revit.DB.Connector refConnector in refConnectors)
                    {
                        // Only End, Curve and Physical connectors are treated as real neighbours;
                        // other kinds of reference are skipped.
                        if (refConnector.ConnectorType != Autodesk.Revit.DB.ConnectorType.End &&
                            refConnector.ConnectorType != Autodesk.Revit.DB.ConnectorType.Curve &&
                            refConnector.ConnectorType != Autodesk.Revit.DB.ConnectorType.Physical)
                        {
                            continue;
                        }

                        // References whose owner is this connector's own element are not links to
                        // another element and are skipped.
                        if (refConnector.Owner.Id.ToIntValue() == revitConnector.OwnerElementID)
                        {
                            continue;
                        }

                        // One linkage record is added per qualifying neighbour, pointing from this
                        // element and connector to the neighbour's element and its connector GUID.
                        RevitConnectorLinkage connectorLinkage = new RevitConnectorLinkage();
                        connectorLinkage.ElementID = revitConnector.OwnerElementID;
                        connectorLinkage.ConnectorID = revitConnector.ID;
                        connectorLinkage.NextElementID = refConnector.Owner.Id.ToIntValue();
                        connectorLinkage.NextConnectorID = ExportDocumentContents.GetConnectorGuid(refConnector);

                        ExportDocumentContents.AddConnectorLinkage(connectorLinkage);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the same record instance every time, including when Initialize has not run or
        /// has returned false.
        /// </summary>
        public RevitConnector Get()
        {
            return revitConnector;
        }
    }
}
