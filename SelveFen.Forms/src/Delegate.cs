using System.Collections.Generic;
using System.Windows.Forms;

namespace SelveFen.Forms
{
  #region デリゲート宣言
  #region 独自デリゲート
  /// <summary>
  /// 汎用メソッドの型宣言
  /// </summary>
  public delegate void InvokeDelegate();
  #endregion

  #region ドロップダウンリスト用デリゲート
  /// <summary>
  /// プロパティ一覧ドロップダウンリスト用デリゲート
  /// </summary>
  /// <param name="sender">イベントを呼び出したオブジェクト</param>
  /// <param name="parameterName">選択されたプロパティ名</param>
  public delegate void DropDownFormPropertyListSelectedEventHandler(object sender, string parameterName);

  /// <summary>
  /// パラメータ値一覧ドロップダウンリスト用デリゲート
  /// </summary>
  /// <param name="dropDownForm">イベントを呼び出したオブジェクト</param>
  /// <param name="value">選択されたパラメータ値</param>
  public delegate void DropDownFormParameterListSelectedEventHandler(Form dropDownForm, object value);

  /// <summary>
  /// プロパティ一覧の辞書型取得用デリゲート
  /// </summary>
  /// <param name="sender">イベントを呼び出したオブジェクト</param>
  /// <param name="properties">選択されたプロパティのキー・値を含む辞書型</param>
  public delegate void DropDownFormPropertyKeysSelectedEventHandler(object sender, Dictionary<string, string> properties);

  /// <summary>
  /// 項目順序変更可能なドロップダウンリスト用デリゲート
  /// </summary>
  /// <param name="sender">イベントを呼び出したオブジェクト</param>
  /// <param name="e">値と現在表示されている順番</param>
  public delegate void DropDownFormSortChangingEventHandler(object sender, DropDownFormSortChangingEventArgs e);

  /// <summary>
  /// 値一覧の項目選択前に発生するイベント用デリゲート
  /// </summary>
  /// <param name="sender">イベントを呼び出したオブジェクト</param>
  /// <param name="e">選択される項目のインデックスと値</param>
  public delegate void SelectingIndexEventHandler(object sender, SelectingIndexEventArgs e);
  #endregion

  #region DataGridView用デリゲート
  /// <summary>
  /// DataGridView向けGridRowMove
  /// </summary>
  public delegate void DataGridViewRowsMoveEventHandler(object sender, DataGridViewRowsMoveEventArgs e);

  /// <summary>
  /// DataGridView向けGridRowMove開始
  /// </summary>
  public delegate void DataGridViewRowsMoveStartEventHandler(object sender, DataGridViewRowsMoveStartEventArgs e);

  /// <summary>
  /// DataGridView向けGridRowMove挿入
  /// </summary>
  public delegate void DataGridViewRowsMoveInsertEventHandler(object sender, DataGridViewRowsMoveInsertEventArgs e);
  #endregion
  #endregion
}
