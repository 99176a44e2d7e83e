/*
 * Three patterns for producing a value, with short as the underlying type.
 */
using System;

namespace SelveFen.Forms
{
  #region ドロップダウンリスト用enum
  /// <summary>
  /// 値を精製するパターンの種類
  /// </summary>
  public enum ValueType : short
  {
    Text,
    Double,
    Integer,
  }
  #endregion
}
