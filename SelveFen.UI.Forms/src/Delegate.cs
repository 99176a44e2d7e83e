using System.Windows.Forms;

using Autodesk.Revit.DB;

namespace SelveFen.UI.Forms
{
  #region デリゲート宣言
  #region ドロップダウンリスト用デリゲート
  /// <summary>
  /// ファミリ一覧ドロップダウンリスト用デリゲート
  /// </summary>
  /// <param name="dropDownForm">イベントを呼び出したオブジェクト</param>
  /// <param name="family">選択されたファミリオブジェクト</param>
  public delegate void DropDownFormFamilyListSelectedEventHandler(Form dropDownForm, Family family);

  /// <summary>
  /// MEP系配線ファミリの種類一覧ドロップダウンリスト用デリゲート
  /// </summary>
  /// <param name="dropDownForm">イベントを呼び出したオブジェクト</param>
  /// <param name="mepCurveType">選択されたMEPCurveTypeオブジェクト</param>
  public delegate void DropDownFormMEPCurveTypeListSelectedEventHandler(Form dropDownForm, MEPCurveType mepCurveType);

  /// <summary>
  /// MEP系システムの種類一覧ドロップダウンリスト用デリゲート
  /// </summary>
  /// <param name="dropDownForm">イベントを呼び出したオブジェクト</param>
  /// <param name="mepSystemType">選択されたMEPSystemTypeオブジェクト</param>
  public delegate void DropDownFormMEPSystemTypeListSelectedEventHandler(Form dropDownForm, MEPSystemType mepSystemType);
  #endregion
  #endregion
}
