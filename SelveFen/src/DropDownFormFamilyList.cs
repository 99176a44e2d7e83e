/*
 * Shows Revit families in a borderless pop-up list, grouped by family category, and reports the
 * family the user confirms. A caller fills the list with SetDropDownItems, then sizes and places
 * it against a cell rectangle with CalcBounds. It may preselect an entry through SelectedFamily
 * before showing the form. Hovering selects the row under the cursor, and a click or Return
 * confirms the choice and closes the form, while Escape or losing focus closes it without
 * confirming. OnClosed then calls the Selected handler with the chosen family, once and only for a
 * confirmed choice.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Autodesk.Revit.DB;

namespace SelveFen
{
	public class DropDownFormFamilyList : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListView listView;
		private System.Windows.Forms.ColumnHeader columnHeader;

		private System.ComponentModel.Container components;

		Dictionary<string, FamilyMapping.EntitySetting> entitySettingTable;

		/// <summary>
		/// Guards OnClosed so that the Selected handler runs at most once, even if closing is
		/// reported again.
		/// </summary>
		private bool closed;

		/// <summary>
		/// Set by a click or by Return just before closing; Escape and deactivation leave it false,
		/// so closing then reports nothing.
		/// </summary>
		private bool selected;

		/// <summary>
		/// 確定時に呼ばれるイベント
		/// </summary>
		private DropDownFormFamilyListSelectedEventHandler eventHandler;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public DropDownFormFamilyList()
		{
			// Becomes true only after setup succeeds; if InitializeComponent or the font setup
			// throws, the finally block disposes the partly built form before the exception
			// propagates.
			bool disposeStatus = false;
			try
			{

			InitializeComponent();

			LanguageText.SetupDefaultFont( this );

			disposeStatus = true;

			}
			finally
			{
				if ( !disposeStatus )
				{
					base.Dispose( true );
				}
			}
		}

		public DropDownFormFamilyListSelectedEventHandler Selected
		{
			get
			{
				return eventHandler;
			}

			set
			{
				eventHandler = value;
			}
		}

		/// <summary>
		/// The getter returns the Tag of the first selected row, or null when no row is selected;
		/// MultiSelect is off, so there is at most one such row. The setter first clears every
		/// selection and then selects the first row whose Tag equals the value, so with no match no
		/// row stays selected.
		/// </summary>
		public Autodesk.Revit.DB.Family SelectedFamily
		{
			get
			{
				foreach ( ListViewItem listViewItem in listView.SelectedItems )
				{
					return (Autodesk.Revit.DB.Family)listViewItem.Tag;
				}
				return null;
			}
			set
			{
				foreach ( ListViewItem listViewItem in listView.Items )
				{
					listViewItem.Selected = false;
				}

				foreach ( ListViewItem listViewItem in listView.Items )
				{
					if ( listViewItem.Tag.Equals( value ) )
					{
						listViewItem.Selected = true;
						return;
					}
				}
			}
		}

		/// <summary>
		/// Adds one row per family, named and tagged with that family, and places it in a group for
		/// its category, creating the group on first use. New groups are inserted so that they
		/// follow the order of categoryFilter. For example, with filter [A, B, C] and groups [A, C]
		/// present, adding B (index 1) skips C (2 is not below 1) and stops at A, so num is 1 and B
		/// lands between them. A category absent from the filter has index -1 and goes first, and a
		/// family with no category stays ungrouped.
		/// </summary>
		public void SetDropDownItems( Dictionary<int, Family> items, List<int> categoryFilter )
		{
			Dictionary<int, ListViewGroup> inner = new Dictionary<int, ListViewGroup>();

			foreach ( int id in items.Keys )
			{
				ListViewItem listViewItem = listView.Items.Add( items[ id ].Name );

				listViewItem.Name = items[ id ].Name;

				listViewItem.Tag = items[ id ];

				Autodesk.Revit.DB.Category category = ( items[ id ] ).FamilyCategory;

				if ( category != null )
				{
					ListViewGroup listViewGroup;
					if ( !inner.TryGetValue( category.Id.IntegerValue, out listViewGroup ) )
					{
						int num = 0;
						int index = categoryFilter.IndexOf( category.Id.IntegerValue );
						for ( int i = listView.Groups.Count - 1; i >= 0; i-- )
						{
							// Group names hold the category id as text, set below, and are read
							// back here to find each existing group's position in the filter.
							int temp = DotCAD.Math.StringConvert.ToInt32( listView.Groups[ i ].Name );
							if ( index <= categoryFilter.IndexOf( temp ) )
							{
								continue;
							}
							num = i + 1;
							break;
						}

						listViewGroup = new ListViewGroup( category.Name );
						listViewGroup.Name = category.Id.IntegerValue.ToString();

						listView.Groups.Insert( num, listViewGroup );
						inner[ category.Id.IntegerValue ] = listViewGroup;
					}

					listViewGroup.Items.Add( listViewItem );
				}			
			}
		}

		/// <summary>
		/// 領域を拡張する
		/// </summary>
		/// <param name="cellBounds"></param>
		public void CalcBounds( Rectangle cellBounds )
		{
			CalcBounds( cellBounds, false );
		}

		/// <summary>
		/// The width is the widest item text plus both borders and a vertical scroll bar, kept at
		/// least the cell width and at most 1000; the height is fixed at 300. For example, text 150
		/// wide with 1-pixel borders and a 17-pixel scroll bar gives 169, which a 200-wide cell
		/// raises to 200. ControlPaint then places this size below the cell, or above it when
		/// dropup is true.
		/// </summary>
		public void CalcBounds( Rectangle cellBounds, bool dropup )
		{
			Size size = new Size();
			Size borderSize = SystemInformation.BorderSize;

			for ( int i = 0; i < listView.Items.Count; i++ )
			{
				Size textSize = ControlPaint.MeasureTextItem( listView.Items[ i ].Text, listView.Font );
				if ( size.Width < textSize.Width )
				{
					size.Width = textSize.Width;
				}
			}

			int sizeWidth2 = borderSize.Width * 2;

			size.Width += sizeWidth2;
			size.Height = 300;
			size.Width += SystemInformation.VerticalScrollBarWidth;

			if ( size.Width < cellBounds.Width )
			{
				size.Width = cellBounds.Width;
			}

			if ( size.Width > 1000 )
			{
				size.Width = 1000;
			}

			if ( dropup )
			{
				Rectangle dropUpBounds = ControlPaint.GetDropUpBounds( cellBounds, size );
				base.Bounds = dropUpBounds;
			}
			else
			{
				Rectangle dropDownBounds = ControlPaint.GetDropDownBounds( cellBounds, size );
				base.Bounds = dropDownBounds;
			}
		}

		/// <summary>
		/// Return confirms and closes, and Escape closes without confirming; both keys are reported
		/// as handled, so base processing never sees them.
		/// </summary>
		protected override bool ProcessDialogKey( Keys keyData )
		{
			if ( keyData == Keys.Return )
			{
				selected = true;
				Close();
				return true;
			}
			if ( keyData == Keys.Escape )
			{
				Close();
				return true;
			}
			return base.ProcessDialogKey( keyData );
		}

		protected override void OnShown( EventArgs e )
		{
			base.OnShown( e );
			// Scrolls the preselected row into view; the loop stops after the first selected item.
			foreach ( ListViewItem listViewItem in listView.SelectedItems )
			{
				listViewItem.EnsureVisible();
				break;
			}
		}

		protected override void OnClosed( EventArgs e )
		{
			base.OnClosed( e );
			if ( !closed )
			{
				closed = true;
				if ( selected && eventHandler != null )
				{
					eventHandler( SelectedFamily );
				}
			}
		}

		/// <summary>
		/// 非アクティブ時（クローズ）
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void DropDownFormListView_Deactivate( object sender, System.EventArgs e )
		{
			// Losing activation to another window dismisses the pop-up without confirming a
			// choice.
			Close();
		}

		/// <summary>
		/// リサイズ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void DropDownFormListView_Resize( object sender, System.EventArgs e )
		{
			Size border3DSize = SystemInformation.Border3DSize;
			// Sizes the single column to the form width minus the scroll bar and the 3D border, so
			// that the one column fills the visible width.
			int num = base.Width - SystemInformation.VerticalScrollBarWidth;
			columnHeader.Width = num - border3DSize.Width;
		}

		/// <summary>
		/// マウスムーブ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ListView_MouseMove( object sender, System.Windows.Forms.MouseEventArgs e )
		{
			// Only while no mouse button is held, the row under the pointer becomes selected, so
			// the highlight follows the cursor and a later click confirms that row.
			if ( e.Button == MouseButtons.None )
			{
				ListViewItem itemAt = listView.GetItemAt( e.Location.X, e.Location.Y );
				if ( null != itemAt )
				{
					itemAt.Selected = true;
				}
			}
		}

		/// <summary>
		/// クリック
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ListView_Click( object sender, System.EventArgs e )
		{
			selected = true;
			Close();
		}

		/// <summary>
		/// リソースをクリーンアップ
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				// The finally block still runs the base disposal if disposing the designer
				// components throws.
				try
				{
					if ( components != null )
					{
						components.Dispose();
					}
				}
				finally
				{
					base.Dispose( true );
				}
			}
			else
			{
				base.Dispose( false );
			}
		}

		#region Windows フォーム デザイナによって生成されたコード
		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.listView = new System.Windows.Forms.ListView();
			this.columnHeader = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// listView
			// 
			this.listView.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.listView.Columns.AddRange( new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader} );
			this.listView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView.FullRowSelect = true;
			this.listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.listView.Location = new System.Drawing.Point( 0, 0 );
			this.listView.MultiSelect = false;
			this.listView.Name = "listView";
			this.listView.Size = new System.Drawing.Size( 192, 171 );
			this.listView.TabIndex = 0;
			this.listView.UseCompatibleStateImageBehavior = false;
			this.listView.View = System.Windows.Forms.View.Details;
			this.listView.Click += new System.EventHandler( this.ListView_Click );
			this.listView.MouseMove += new System.Windows.Forms.MouseEventHandler( this.ListView_MouseMove );
			// 
			// columnHeader
			// 
			this.columnHeader.Width = 100;
			// 
			// DropDownFormFamilyList
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 12F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size( 192, 171 );
			this.ControlBox = false;
			this.Controls.Add( this.listView );
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "DropDownFormFamilyList";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Deactivate += new System.EventHandler( this.DropDownFormListView_Deactivate );
			this.Resize += new System.EventHandler( this.DropDownFormListView_Resize );
			this.ResumeLayout( false );
		}
		#endregion
	}
}
