using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.Collections;

namespace SelveFen.Forms
{
	//####################
	//	class TextBoxWithUnitDesigner
	//####################
	/// <summary>
	///		デザインを指定する際の情報を提供します。
	/// </summary>
	public class TextBoxWithUnitDesigner : ControlDesigner
	{
		//####################
		//	void PostFilterProperties( IDictionary Properties )
		//####################
		/// <summary>
		/// 実装時に、Component に対して記述するプロパティ値を調整することができます。
		/// </summary>
		/// <param name="Properties">調整対象のプロパティ値を含む連想配列。</param>
		protected override void PostFilterProperties( IDictionary Properties )
		{
			// These are hidden from the designer: the value properties only reformat Text, and
			// MaxLength and ImeMode are set by ValueType.
			Properties.Remove("ValueDouble");
			Properties.Remove("ValueSingle");
			Properties.Remove("ValueInteger");
			Properties.Remove("MaxLength");
			Properties.Remove("ImeMode");
			// GC.KeepAlive calls throughout these files have no effect on behaviour; they only
			// keep this instance reachable until that point.
			GC.KeepAlive( this );
		}
	}//end class TextBoxWithUnitDesigner


	//####################
	//	ValueMaxLength
	//####################
	/// <summary>
	///		値によるMaxLengthを表します。
	/// </summary>
	public class ValueMaxLength
	{
		/// <summary>
		///		整数型の長さです。
		/// </summary>
		public const int Integer = 11;

		/// <summary>
		///		倍精度浮動小数点型の長さです。
		/// </summary>
		public const int Double = 23;

		/// <summary>
		///		文字列の最大長さです。
		/// </summary>
		public const int Text = 32766;
	}


	//####################
	//	class TextBoxWithUnit
	//####################
	/// <summary>
	///		数値や文字を入力する為のテキストボックスを表します。
	/// </summary>
	[Designer(typeof(TextBoxWithUnitDesigner))]
	public class TextBoxWithUnit : TextBox
	{
		/// <summary>
		/// A left click on an unfocused box selects all its text once the base handler has moved
		/// focus.
		/// </summary>
		private const int WM_LBUTTONDOWN = 0x0201;	//左ボタンを押したときのメッセージ

		private string    helpTopic;		//ヘルプトピック
		/// <summary>
		/// backupText holds the raw value while the box is unfocused and base.Text shows the
		/// formatted form; null means the box is focused and base.Text is the raw value.
		/// </summary>
		private ValueType valueType;		//各種タイプ 1:D 2:I other:String
		private string    formatString;		//出力用文字列フォーマット
		private string    backupText;		//出力用文字列

		/// <summary>
		/// While this is true, OnTextChanged suppresses the event, so swapping between raw and
		/// formatted text raises nothing.
		/// </summary>
		private bool afterNotifyTextChanged;	//textプロパティを変更後

		private EventHandler EventHandlerCalculateOpening;	//計算機表示直前のイベント
		private EventHandler EventHandlerCalculateClosed;	//計算機終了時のイベント

		/// <summary>
		///		コンストラクタです。
		/// </summary>
		public TextBoxWithUnit()
			:base()
		{
			try
			{
				helpTopic    = "";
				valueType    = ValueType.Text;
				formatString = string.Empty;
				// Starting with an empty string, not null, puts a new control in the unfocused
				// state, so the first Text set is formatted.
				backupText   = string.Empty;
			}
			catch
			{
				Dispose(true);
				throw;
			}
		}

		//####################
		//	String HelpTopic
		//####################
		/// <summary>
		///		ヘルプのトピックを取得、設定します。
		/// </summary>
		[DefaultValueAttribute("")]
		[CategoryAttribute("TextBoxWithUnit")]
		[BrowsableAttribute(true)]
		[Description("ヘルプのトピック")]
		public string HelpTopic
		{
			get{ return helpTopic; }
			set{ helpTopic = value; }
		}		

		//####################
		//	String FormatString
		//####################
		/// <summary>
		///		出力する文字列のフォーマットを表す値を取得、設定します。
		/// </summary>
		/// <remarks>
		///		この値を設定すると単位の設定は無視されます。
		/// </remarks>
		[BrowsableAttribute(true)]
		[CategoryAttribute("TextBoxWithUnit")]
		[DefaultValueAttribute("")]
		[LocalizableAttribute(true)]
		[Description("文字列の表示書式を設定します。この値が設定されると単位は無視されます。")]
		public string FormatString
		{
			get{ return this.formatString; }
			set
			{
				this.formatString = value;
				RefreshDisplayText();
			}
		}

		//####################
		//	String Text
		//####################
		/// <summary>
		/// コントロールに表示されているテキストを取得または設定します。
		/// </summary>
		[DefaultValueAttribute("")]
		[CategoryAttribute("TextBoxWithUnit")]
		[BrowsableAttribute(true)]
		[Description("表示される文字を設定します。")]
		[LocalizableAttribute(true)]
		public override string Text
		{
			get
			{
				// Unfocused, the getter returns the raw value rather than the formatted text on
				// screen.
				if( backupText != null )
				{
					GC.KeepAlive( this );
					return backupText;
				}
				return base.Text;
			}
			set
			{
				// Null is stored as an empty string, so backupText never becomes null this way and
				// the focused/unfocused flag stays intact.
				if( value == null )
				{
					value = string.Empty;
				}
				if( backupText != null )
				{
					// Setting the same raw value again does nothing and raises no TextChanged.
					if( backupText == value )
					{
						GC.KeepAlive( this );
						return;
					}
					// The new raw value is shown in its formatted form, and one TextChanged is
					// raised by hand for it.
					backupText = value;
					RefreshDisplayText();
					OnTextChanged( EventArgs.Empty );
				}
				else
				{
					// Focused, the value is shown unformatted and the normal TextChanged path
					// runs.
					base.Text = value;
				}
			}
		}

		//####################
		//	ValueType ValueType
		//####################
		/// <summary>
		/// 値のタイプを取得または設定します。
		/// </summary>
		[CategoryAttribute("TextBoxWithUnit")]
		[DescriptionAttribute("値のタイプ")]
		[DefaultValueAttribute(ValueType.Text)]
		[BrowsableAttribute(true)]
		public ValueType ValueType
		{
			get { return this.valueType; }
			set
			{
				this.valueType = value;
				// MaxLength 11 fits a signed Int32 such as "-2147483648"; Text uses 32766, and
				// other enum values leave MaxLength and ImeMode unchanged.
				switch( value )
				{
				case ValueType.Integer:
					MaxLength = ValueMaxLength.Integer;
					ImeMode = ImeMode.Off;
					break;
				case ValueType.Double:
					MaxLength = ValueMaxLength.Double;
					ImeMode = ImeMode.Off;
					break;
				case ValueType.Text:
					MaxLength = ValueMaxLength.Text;
					ImeMode = ImeMode.Inherit;
					break;
				}
				RefreshDisplayText();
			}
		}

		//####################
		//	Double ValueDouble
		//####################
		/// <summary>
		///		浮動小数点型表記されたテキストを 倍精度浮動小数点数型 (Double) に変換し取得、設定します。
		/// </summary>
		public double ValueDouble
		{
			get
			{
				// Reads Text, which is the raw value even when the box shows formatted text.
				double result = DotCAD.Math.StringConvert.ToDouble(Text);
				GC.KeepAlive( this );
				return result;
			}
			set
			{
				double d = value;
				// Uses the current culture's default format, so the stored text can differ from
				// what FormatString shows.
				Text = d.ToString();
				GC.KeepAlive( this );
			}
		}

		//####################
		//	Single ValueSingle
		//####################
		/// <summary>
		///		浮動小数点型表記されたテキストを 単精度浮動小数点数型 (Single) に変換し取得、設定します。
		/// </summary>
		public float ValueSingle
		{
			get
			{
				float result = DotCAD.Math.StringConvert.ToSingle(Text);
				GC.KeepAlive( this );
				return result;
			}
			set
			{
				float f = value;
				Text = f.ToString();
				GC.KeepAlive( this );
			}
		}

		//####################
		//	Int32 ValueInteger
		//####################
		/// <summary>
		///		浮動小数点型表記されたテキストを 32 ビット符号付き整数 (Int32) に変換し取得、設定します。
		/// </summary>
		public int ValueInteger
		{
			get
			{
				int result = DotCAD.Math.StringConvert.ToInt32(Text);
				GC.KeepAlive( this );
				return result;
			}
			set
			{
				int i = value;
				Text = i.ToString();
				GC.KeepAlive( this );
			}
		}

		//####################
		//	event EventHandler CalculateOpening
		//####################
		/// <summary>
		///		計算機が表示される直前に発生します。
		/// </summary>
		[Browsable(true)]
		[CategoryAttribute("TextBoxWithUnit")]
		[Description("計算機が表示される直前に発生するイベントです。")]
		public event EventHandler CalculateOpening
		{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				this.EventHandlerCalculateOpening
					= (EventHandler)Delegate.Combine(this.EventHandlerCalculateOpening,value);
				GC.KeepAlive( this );
			}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				this.EventHandlerCalculateOpening
					= (EventHandler)Delegate.Remove(this.EventHandlerCalculateOpening,value);
				GC.KeepAlive( this );
			}
		}//end event CalculateOpening

		//####################
		//	raise_CalculateOpening
		//####################
		/// <summary>
		/// CalculateOpeningイベントを発生させます。
		/// </summary>
		/// <param name="sender">イベントの発生元。</param>
		/// <param name="e">イベントに関連のあるデータです。</param>
		protected void raise_CalculateOpening(object sender, EventArgs e)
		{
			EventHandler handler = this.EventHandlerCalculateOpening;
			if( handler != null )
			{
				handler( sender , e );
			}
		}//end raise_CalculateOpening

		//####################
		//	event EventHandler CalculateClosed
		//####################
		/// <summary>
		///		計算機が閉じられた時に発生します。
		/// </summary>
		[Browsable(true)]
		[CategoryAttribute("TextBoxWithUnit")]
		[Description("計算機が閉じられた時に発生するイベントです。")]
		public event EventHandler CalculateClosed
		{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				this.EventHandlerCalculateClosed
					= (EventHandler)Delegate.Combine(this.EventHandlerCalculateClosed,value);
				GC.KeepAlive( this );
			}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				this.EventHandlerCalculateClosed
					= (EventHandler)Delegate.Remove(this.EventHandlerCalculateClosed,value);
				GC.KeepAlive( this );
			}
		}//end event CalculateClosed

		//####################
		//	raise_CalculateClosed
		//####################
		/// <summary>
		/// CalculateClosedイベントを発生させます。
		/// </summary>
		/// <param name="sender">イベントの発生元。</param>
		/// <param name="e">イベントに関連のあるデータです。</param>
		protected void raise_CalculateClosed(object sender, EventArgs e)
		{
			EventHandler handler = this.EventHandlerCalculateClosed;
			if( handler != null )
			{
				handler( sender, e);
			}
		}//end raise_CalculateClosed

		//####################
		//	String GetHelpTopic()
		//####################
		/// <summary>
		///		ヘルプのトピックを取得して返します。
		/// </summary>
		public virtual string GetHelpTopic()
		{
			return this.helpTopic;
		}

		//####################
		//	String GetDisplayText( string text )
		//####################
		/// <summary>
		///		表示テキストを取得して返します。
		/// </summary>
		protected string GetDisplayText( string text )
		{
			// Empty input always shows empty, whatever the format.
			if( string.IsNullOrEmpty( text ) )
			{
				GC.KeepAlive( this );
				return string.Empty;
			}
			// With no FormatString the raw text is shown as it is.
			if( string.IsNullOrEmpty( formatString ) )
			{
				GC.KeepAlive( this );
				return text;
			}
			switch( valueType )
			{
			case ValueType.Integer:
				{
					int i = 0;
					// Text that does not parse as the chosen type is shown unformatted; for
					// example with "{0:N2}" and Double, "1234.5" shows "1,234.50" but "abc" shows
					// "abc".
					if( int.TryParse(text,out i) )
					{
						text = String.Format( this.formatString, i );
					}
				}
				break;
			case ValueType.Double:
				{
					double d = 0;
					if( double.TryParse(text,out d) )
					{
						text = String.Format( this.formatString, d );
					}
				}
				break;
			default:
				// Text values go straight into String.Format, so the format string must use only
				// placeholder 0.
				text = String.Format( this.formatString, text );
				break;
			}
			GC.KeepAlive( this );
			return text;
		}

		/// <summary>
		///		フォーカスが無い場合、表示テキストを現在の書式で更新します。
		///		backupText is cleared during the swap so the nested base.Text call sees the
		///		focused state, and no TextChanged is raised.
		/// </summary>
		private void RefreshDisplayText()
		{
			if( backupText != null )
			{
				string text = backupText;
				backupText = null;
				afterNotifyTextChanged = true;
				base.Text = this.GetDisplayText( text );
				backupText = text;
				afterNotifyTextChanged = false;
			}
		}

		//####################
		//	void WndProc( ref Message m )
		//####################
		/// <summary>
		/// Windows メッセージを処理します。
		/// </summary>
		/// <param name="m">処理対象の Windows メッセージ。</param>
		protected override void WndProc(ref Message m)
		{
			bool doSelectAll = false;
			if( m.Msg == WM_LBUTTONDOWN )
			{
				// Focused is checked before the base handler runs, since the click itself gives
				// focus.
				doSelectAll = !Focused;
			}
			base.WndProc( ref m );
			if( doSelectAll )
			{
				SelectAll();
			}
		}

		//####################
		//	void OnGotFocus( EventArgs e )
		//####################
		/// <summary>
		///		コントロールがフォーカスを受け取ったときの処理をします。
		/// </summary>
		protected override void OnGotFocus( EventArgs e )
		{
			// On focus the raw value replaces the formatted display for editing, without raising
			// TextChanged.
			if( backupText != null )
			{
				string result = backupText;
				backupText = null;
				afterNotifyTextChanged = true;
				base.Text = result;
				afterNotifyTextChanged = false;
			}
			base.OnGotFocus( e );
			// All text is selected on every focus gain, including from the keyboard.
			this.SelectAll();
		}

		//####################
		//	OnLostFocus
		//####################
		/// <summary>
		///		コントロールでフォーカスを失ったときに発生します。
		/// </summary>
		protected override void OnLostFocus( EventArgs e )
		{
			// On losing focus the edited text becomes the raw value and the formatted form is
			// shown; no TextChanged is raised for this swap.
			if( backupText == null )
			{
				string text = base.Text;
				backupText = text;
				afterNotifyTextChanged = true;
				base.Text = this.GetDisplayText( text );
				afterNotifyTextChanged = false;
			}
			base.OnLostFocus( e );
		}

		//####################
		//	OnTextChanged
		//####################
		/// <summary>
		///		Textプロパティの値がコントロールで変更されたときに発生します。
		/// </summary>
		protected override void OnTextChanged( EventArgs e )
		{
			// Only the flag decides; user edits and the manual call in the Text setter pass
			// through.
			if( !afterNotifyTextChanged )
			{
				base.OnTextChanged( e );
			}
		}
	}//end class TextBoxWithUnit
}//end namespace SelveFen.Forms
