/*
 * Holds static helpers for Revit connectors and for the connector graph of loaded contents.
 * GetNormal and GetVector map axes of a connector's coordinate system into world-space points.
 * GetNextLinkageForSkipFlange follows connector linkages through chains of flange parts to the
 * first element that is not a flange, recording each flange it passes.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using DotCAD.Math;
using SelveFen.Documents;
using SelveFen.Elements;

namespace SelveFen.UI.Import
{
    /// <summary>
    /// Revitの接続コネクタをラップするクラス
    /// </summary>
    public class ImportDocumentConnector
    {

        //--------------------------
        // コンストラクタ
        //--------------------------
        public ImportDocumentConnector() { }

        //--------------------------
        // static メソッド
        //--------------------------
        /// <summary>
        /// コネクタの法線方向(逆)を取得する
        /// </summary>
        /// <param name="connector">コネクタ</param>
        /// <returns>法線方向ベクトル(逆)</returns>
        public static DotCAD.Math.Point GetNormal(Connector connector)
        {
            // Maps the local Y axis into world coordinates and negates it.
            return -GeometryUtils.CreatePoint(connector.CoordinateSystem.OfVector(XYZ.BasisY));
        }
        /// <summary>
        /// コネクタの方向ベクトルを取得する
        /// </summary>
        /// <param name="connector">コネクタ</param>
        /// <returns>法線方向ベクトル</returns>
        public static DotCAD.Math.Point GetVector(Connector connector)
        {
            // Maps the local Z axis into world coordinates; unlike GetNormal, the result is not
            // negated.
            return GeometryUtils.CreatePoint(connector.CoordinateSystem.OfVector(XYZ.BasisZ));
        }

        /// <summary>
        /// 結合先のフランジよりも先の結合ファミリの情報を含んだRevitConnectorLinkageインスタンスを取得する
        /// </summary>
        /// <param name="contents">Contents</param>
        /// <param name="linkageItem">結合情報</param>
        /// <param name="flangeIDs">Flangeファミリの登録されていたID</param>
        /// <returns>直接の接続先ではない結合情報</returns>
        public static RevitConnectorLinkage GetNextLinkageForSkipFlange(RevitContents contents, RevitConnectorLinkage linkageItem, List<int> flangeIDs)
        {
            // Starts at the element and connector that linkageItem points to. The method returns
            // the linkage that reached the first route instance or non-flange part, or null when
            // the chain cannot be followed.
            RevitConnectorLinkage ret = linkageItem;
            var element = contents.Elements[ret.NextElementID];
            var connectID = ret.NextConnectorID;
            while (true)
            {
                if (element == null) return null;
                if (element is RevitMEPRouteInstance) break;
                if (!(element is RevitMEPPartsInstance)) return null;
                RevitMEPPartsInstance partsInstance = element as RevitMEPPartsInstance;
                var family = contents.MEPFamilies[partsInstance.MEPFamilyID];
                if (family == null) return null;
                string partsTypeName;
                if (family.PartTypes.TryGetValue(partsInstance.MEPTypeID, out partsTypeName) == false) return null;
                // A part whose type name is anything other than exactly Flange ends the walk, and
                // the linkage that reached it is returned.
                if (partsTypeName != "Flange") break;
                if (partsInstance.Connectors.Count < 2) return null;
                // Each flange passed is added here, even when the walk later returns null.
                flangeIDs.Add(partsInstance.ID);
                // The walk leaves a flange through its other connector. For example, pipe A links
                // into flange F at connector 0, and F's connector 1 links into pipe B: F is added
                // and the linkage into B is returned.
                if (partsInstance.Connectors[0].ID == connectID)
                {
                    if (contents.ConnectorLinkages.TryGetValue(partsInstance.Connectors[1].ID, out ret) == false) return null;
                    element = contents.Elements[ret.NextElementID];
                    connectID = ret.NextConnectorID;
                }
                else if (partsInstance.Connectors[1].ID == connectID)
                {
                    if (contents.ConnectorLinkages.TryGetValue(partsInstance.Connectors[0].ID, out ret) == false) return null;
                    element = contents.Elements[ret.NextElementID];
                    connectID = ret.NextConnectorID;
                }
                else
                {
                    // Arriving at neither of the first two connectors means the linkage does not
                    // match this flange.
                    return null;
                }
            }
            return ret;

        }



    }
}
