using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace SelveFen.Forms
{
	//####################
	//	class ThreeStateCheckTreeViewDesigner
	//####################
	/// <summary>
	/// デザインを指定する際の情報を提供します。
	/// </summary>
	public class ThreeStateCheckTreeViewDesigner : ControlDesigner
	{
		//####################
		//	void PostFilterProperties
		//####################
		/// <summary>
		/// 継承クラスで実装されると、 Component に対して記述するプロパティ値を調整できます。
		/// </summary>
		/// <param name="properties">調整対象のプロパティ値を含む連想配列。</param>
		protected override void PostFilterProperties( IDictionary properties )
		{
			// The base filter runs first, then CheckBoxes is removed so it cannot be set or
			// serialized from the designer.
			base.PostFilterProperties(properties);
			properties.Remove("CheckBoxes");
			GC.KeepAlive( this );
		}//end void PostFilterProperties( IDictionary properties )
	}//end class ThreeStateCheckTreeViewDesigner
}//end namespace SelveFen.Forms
