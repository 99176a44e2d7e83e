/*
 * Exports MEP family instances such as fittings and equipment. It reuses the parts export, which
 * builds the shared parts record with geometry, parameters and connectors. It then adds the family
 * ID, the type ID, the mirror flag and the instance's connectors, and registers the element type
 * with ExportDocumentContents. For three-connector parts, the order of the two branch connectors
 * is settled before the connectors are stored.
 */
using System;

using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;

using DotCAD.Math;
using SelveFen.Documents;
using SelveFen.Elements;
using SelveFen.Geometries;

namespace SelveFen.UI.Export {
    /// <summary>書き出しを行うMEPPartsの要素クラスです。</summary>
    public class ExportElementMEPPartsInstance : ExportElementPartsInstance {
        /// <summary>書き出しを行うMEPPartsの要素インスタンスを新規に初期化します。</summary>
        public ExportElementMEPPartsInstance() {
        }

        /// <summary>書き出しを行うMEPPartsの要素の、SyrarioLinkの要素データを戻します。</summary>
        protected RevitMEPPartsInstance revitMEPPartsInstance => revitElement as RevitMEPPartsInstance;

        /// <summary>書き出しを行うMEPPartsの要素をセットアップします。継承先で機能を実装します。</summary>
        public override void Setup() {

            revitElement = new RevitMEPPartsInstance();
        }

        /// <summary>初期化を行います。</summary>
        /// <param name="sourceElement">書き出し元要素</param>
        public override bool Initialize(Element sourceElement) {
            // The base parts pass runs first and has already registered the parts record. These
            // null checks only guard the MEP-specific fields.
            if(!base.Initialize(sourceElement)) return false;
            FamilyInstance? instance = sourceElement as FamilyInstance;
            if(instance == null) return false;
            if(instance.Symbol == null) return false;
            Family? family = instance.Symbol.Family;
            if(family == null) return false;

            // BottleNeckChecker.Enter is paired with the Leave below, and no return path lies
            // between them.
            BottleNeckChecker.Enter();

            revitMEPPartsInstance.MEPFamilyID = ElementIdUtils.ToIntValue(family.Id);
            revitMEPPartsInstance.MEPTypeID = ElementIdUtils.ToIntValue(instance.GetTypeId());
            revitMEPPartsInstance.Mirrored = instance.Mirrored;

            RevitConnectors connectors = GetRevitConnectors(sourceElement);
            // This applies only to three-connector parts, whose connector 0 is treated as the
            // reference. The two branches are reordered only when their sizes are equal. Unequal
            // sizes keep the order GetRevitConnectors gave.
            if(connectors.Count == 3) {
                // The branch whose Point.Angle from connector 0 is smaller goes to index 1. For
                // example, angles of 30 and 10 cause a swap, so the connector at 10 comes first.
                if(connectors[1].Size.Equals(connectors[2].Size)) {
                    double side1Ang = connectors[0].Point.Angle(connectors[1].Point);
                    double side2Ang = connectors[0].Point.Angle(connectors[2].Point);
                    if(side2Ang < side1Ang) {
                        connectors.Swap(1, 2);
                    }
                }
            }
            // These connectors go onto the instance element. The parts record got its own copy in
            // base.Initialize, moved into the local frame.
            revitElement.Connectors.Add(connectors);

            ExportDocumentContents.AddMEPElementType(instance.Symbol, instance);

            BottleNeckChecker.Leave();

            return true;
        }
    }
}
