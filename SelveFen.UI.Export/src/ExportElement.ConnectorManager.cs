using Autodesk.Revit.DB;

namespace SelveFen.UI.Export
{
    /// <summary>
    /// The rest of ExportElement: the connector manager GetConnectors reads.
    /// </summary>
    public abstract partial class ExportElement
    {
        /// <summary>
        /// The connector manager of a family instance (through its MEP model), a duct, pipe,
        /// flexible duct or pipe, wire, cable tray or conduit; null for any other element.
        /// </summary>
        public static ConnectorManager GetConnectorManager(Element sourceElement)
        {
            if (sourceElement is FamilyInstance)
            {
                FamilyInstance familyInstance = (FamilyInstance)sourceElement;
                if (familyInstance.MEPModel != null)
                {
                    return familyInstance.MEPModel.ConnectorManager;
                }
            }
            else if (sourceElement is MEPCurve)
            {
                return ((MEPCurve)sourceElement).ConnectorManager;
            }
            return null;
        }
    }
}
