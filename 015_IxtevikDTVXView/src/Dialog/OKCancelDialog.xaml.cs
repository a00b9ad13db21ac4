/*
 * Shows a two-button confirmation window that works in one of two modes, chosen by the
 * constructor. When built from a view, each button sets DLResult and closes the window directly.
 * When built with a DialogViewModel, the window listens for IsShowDialog changes to show itself
 * modal or non-modal. In that mode it reports the outcome through SetDialogEventArgs, executes the
 * view model's CloseCommand, and closes when IsShowDialog turns false. isCloseCommandSent records
 * that a button or the close timer already executed CloseCommand, so the later IsShowDialog=false
 * change does not execute it again. Window messages are first offered to the remote-control
 * keyboard manager through a hook added once the window is loaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Interop;
using System.Windows.Input;

using Ixtevik.Tracer;
using Ixtevik.DTV_X.ViewModel;
using Ixtevik.DTV_X.View.RemoconKeyboard;
using Ixtevik.Common;

namespace Ixtevik.DTV_X.View.Dialog
{
	public partial class OKCancelDialog : BaseDialog
	{
		#region メンバ

		/// <summary>
		/// Fixed labels for the Yes/No types and OK/Cancel. CustomLabel instead shows the labels passed
		/// to the five-argument constructor.
		/// </summary>
		private const string BUTTON_YES = "はい";
		private const string BUTTON_NO  = "いいえ";
		private const string BUTTON_OK = "OK";
		private const string BUTTON_CANCEL = "キャンセル";

		/// <summary>
		/// Set only by the view-model constructor and null when either view constructor was used,
		/// which is why the button and cancel paths branch on isCalledFromView.
		/// </summary>
		private DialogViewModel dialogViewModel    = null;

		/// <summary>
		/// 終了ダイアログのタイムアウト時間
		/// </summary>
		private DispatcherTimer closeTiemr = null;

		/// <summary>
		/// ダイアログの表示タイプ（モーダル／ノンモーダル）
		/// </summary>
		private bool isModal                       = false;

		/// <summary>
		/// CloseCommand送信フラグ（２度送らないようにする）
		/// </summary>
		private bool isCloseCommandSent            = false;
		
		/// <summary>
		/// True for both view constructors; buttons then set dialogResult and close the window
		/// themselves instead of going through the view model.
		/// </summary>
		private bool isCalledFromView              = false;

		/// <summary>
		/// Decides whether OK or Cancel gets initial focus, and is used only when no input box has
		/// taken focus.
		/// </summary>
		private bool m_isInitFocusOK               = false;
		/// <summary>
		/// Exposed as DLResult; it becomes true only after OK in view mode and stays false after
		/// Cancel or any other way of closing.
		/// </summary>
		private bool dialogResult                  = false;

		/// <summary>
		/// Used by OKButtonText and CancelButtonText only for DialogType.CustomLabel; these stay
		/// null with the other constructors.
		/// </summary>
		private string m_okButtonLabel;
		private string m_cancelButtonLabel;
        
        #endregion

		/// <summary>
		/// コンストラクト（コール元がView）
		/// </summary>
		public OKCancelDialog(string message, DialogType type, bool isInitFocusOK, bool isModal)
		{
			isCalledFromView = true;
			this.Topmost = true;	// この属性を使う前にWPFスタイルでWindowStartupLocationを指定しないと効かなかった。
			this.Initialize(message, type, isInitFocusOK, isModal);
		}

		/// <summary>
		/// Unlike the other constructors this one does not set Topmost, and it always uses
		/// CustomLabel so the two labels passed here appear on the buttons.
		/// </summary>
		public OKCancelDialog(string message, bool isInitFocusOK, bool isModal, string okButtonLabel, string cancelButtonLabel )
		{
			isCalledFromView = true;
			m_okButtonLabel = okButtonLabel;
			m_cancelButtonLabel = cancelButtonLabel;
			this.Initialize(message, DialogType.CustomLabel, isInitFocusOK, isModal);
		}

		/// <summary>
		/// コンストラクト（コール元がViewModel）
		/// </summary>
		public OKCancelDialog (string message, DialogViewModel viewModel, bool isInitFocusOK, bool isModal)
		{
			isCalledFromView = false;
			this.Topmost = true;	// この属性を使う前にWPFスタイルでWindowStartupLocationを指定しないと効かなかった。

			dialogViewModel = viewModel;

			// ダイアログクローズ処理設定
			dialogViewModel.PropertyChanged += dialogViewModel_PropertyChanged;
			// The type comes from the view model, so its DialogType decides the button texts and
			// which input box ShowTextAndPassBox shows.
			this.Initialize(message, viewModel.DialogType, isInitFocusOK, isModal);
		}

		/// <summary>
		/// Stores the settings before InitializeComponent so that handlers run while the XAML is
		/// built, such as the Initialized handler reading m_isInitFocusOK and the dialog type,
		/// already see them; the message is written after the named elements exist.
		/// </summary>
		public void Initialize(string message, DialogType type, bool isInitFocusOK, bool isModal)
		{
			this.m_isInitFocusOK = isInitFocusOK;
			this.m_dialogType    = type;
			this.isModal = isModal;

			this.InitializeComponent();
			text.Text            = message;
		}

		/// <summary>
		/// Gives Yes for both Yes/No types, the caller's label for CustomLabel, and OK for every
		/// other type, including YesNo_Text and YesNo_Pass.
		/// </summary>
		public string OKButtonText
		{
			get
			{
				switch(m_dialogType)
				{
					case DialogType.YesNo:			return BUTTON_YES;
					case DialogType.YesNo_Modal:    return BUTTON_YES;
					case DialogType.CustomLabel:    return m_okButtonLabel;
				}
				return BUTTON_OK;
			}
		}
		
		/// <summary>
		/// Same mapping as OKButtonText: No, the caller's cancel label, or the Cancel text for all
		/// remaining types.
		/// </summary>
		public string CancelButtonText
		{
			get
			{
				switch(m_dialogType)
				{
					case DialogType.YesNo:          return BUTTON_NO;
					case DialogType.YesNo_Modal:    return BUTTON_NO;
					case DialogType.CustomLabel:    return m_cancelButtonLabel;
				}
				return BUTTON_CANCEL;
			}
		}

		public override string Message
		{
			get{ return text.Text; }
		}
		
		public bool DLResult
		{
			get{ return dialogResult;}
		}

		#region クローズタイマー SetCloseTimer

		/// <summary>
		/// クローズタイマー設定
		/// </summary>
		/// <param name="timeoutTime">タイムアウト時間</param>
		public void SetCloseTimer(TimeSpan timeoutTime)
		{
			// Zero means no timeout: the dialog stays until something else closes it, and a timer
			// that is already running is left untouched.
			if(timeoutTime == TimeSpan.Zero)
			{
				return;
			}
			
			// すでにタイマーが設定されていたら破棄する
			if(closeTiemr != null)
			{
				// Replacing the old timer keeps two Tick handlers from both executing
				// CloseCommand.
				closeTiemr.Stop();
				closeTiemr = null;
			}
			
			closeTiemr = new DispatcherTimer();
            closeTiemr.Interval = timeoutTime;
			// DispatcherTimer ticks on the UI thread, and CloseTimerExpire stops it at the first
			// tick, so the timeout acts once.
			closeTiemr.Tick += CloseTimerExpire;
			closeTiemr.Start();
		}

		#endregion

		#region ダイアログサイズ指定

		/// <summary>
		/// 入力されたサイズに従ってダイアログSIZEを設定する
		/// </summary>
		/// <param name="dialogSize"></param>
		public override void SetDialogSize(DialogSize dialogSize)
		{
			AppTrace.Debug("Enter SetDialogSize : DialogSize = " + dialogSize, "[V:OkCancelDialog]");
			
			// Base sizing runs first; only Small then shrinks the margins, buttons and button-area
			// border, while other sizes keep the layout values.
			base.SetDialogSize(dialogSize);

			// Small
			switch(dialogSize)
			{
				case DialogSize.Small:
					upperMargin.Height = new GridLength(m_textAreaMargin);
					lowerMargin.Height = new GridLength(m_textAreaMargin);
					leftMargin.Width = new GridLength(m_textLRAreaMargin);
					rightMargin.Width = new GridLength(m_textLRAreaMargin);
					okButton.Width = m_smallDialogButtonWidth;
					okButton.Height = m_smallDialogButtonHeight;
					okButton.FontSize = m_smallDialogButtonFontSize;
					cancelButton.Width = m_smallDialogButtonWidth;
					cancelButton.Height = m_smallDialogButtonHeight;
					cancelButton.FontSize = m_smallDialogButtonFontSize;
					buttonAreaBorder.Height = m_smallDialogButtonAreaBorderHeight;
					break;
			}

			AppTrace.Debug("Exit SetDialogSize", "[V:OkCancelDialog]");
		}

		#endregion

		#region ダイアログキャンセル CancelDialog

		/// <summary>
		/// ダイアログ設定を行う（ダイアログキャンセル）
		/// </summary>
		/// <remarks>
		/// 処理概要:DialogViewModelを使っている場合に使われるメソッド 
		/// </remarks>
		public void CancelDialog()
		{
			// In view mode Cancel only records false and closes; in view-model mode the window is
			// not closed here but through the IsShowDialog=false notification.
			if(isCalledFromView)
			{
				dialogResult = false;
				this.Close ();
			}
			else
			{
				// Stopping the timer first keeps a later tick from executing CloseCommand a second
				// time.
				if(closeTiemr != null)
				{
					// クローズタイマーが設定されていたら、停止する。
					closeTiemr.Stop();
					closeTiemr = null;
				}

				// Dialogにキャンセル結果を通知する。
				var args = new DialogEventArgs();
				args.IsOKCancel = false;			// ボタンでキャンセルされた
				dialogViewModel.SetDialogEventArgs(args);
				
				// CloseCommandを通知する。
				if(dialogViewModel.CloseCommand != null)
				{
					// Set before Execute so that an IsShowDialog=false change raised by the
					// command does not execute it again.
					isCloseCommandSent = true;
					dialogViewModel.CloseCommand.Execute(null);
				}
			}
		}
		#endregion

		/// <summary>
		/// A message that the remote-control keyboard manager accepts with S_OK is marked handled
		/// so WPF does not process it further; any other result lets normal handling continue.
		/// </summary>
		protected virtual IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			RcKbdManager manager = RcKbdManager.GetInstance();
			if ((manager != null) && (RemoconResult.S_OK == manager.ProcessMessage(msg, wParam, lParam, this)))
			{
				handled = true;
				return System.IntPtr.Zero;
			}

			handled = false;
			return System.IntPtr.Zero;
		}

		/// <summary>
		/// YES/NOダイアログにTextBoxを設定する
		/// </summary>
		private bool ShowTextAndPassBox()
		{
			// Returns true when an input box was made visible and focused, which keeps the
			// Initialized handler from moving focus to a button. YesNo_Text follows the browser
			// input's password flag and length when present, YesNo_Pass always uses the password
			// box, and other types show a box only when a browser input exists.
			if (DialogType.YesNo_Text == m_dialogType) //ブラウザダイアログ内 InuputText
			{
				if (null != dialogViewModel.BrowserInputText)
				{
					if (dialogViewModel.BrowserInputText.IsPassword)
					{
						passwordBox.Visibility = Visibility.Visible;
						passwordBox.MaxLength = (int)dialogViewModel.BrowserInputText.MaxCharacters;
						passwordBox.Focus();
					}
					else
					{
						inputBox.Visibility = Visibility.Visible;
						inputBox.MaxLength = (int)dialogViewModel.BrowserInputText.MaxCharacters;
						inputBox.Focus();
					}
				}
				else
				{
					inputBox.Visibility = Visibility.Visible;
					// uint.MaxValue marks "no limit", leaving the box's own MaxLength; a value
					// such as 20 gives MaxLength 20.
					if (dialogViewModel.InputStringMaxLength != uint.MaxValue)	// MaxLengthを指定あるとき
					{
						inputBox.MaxLength = (int)dialogViewModel.InputStringMaxLength;
					}
					inputBox.Focus();
				}
				return true;
			}
			else if (DialogType.YesNo_Pass == m_dialogType)	//パスワード入力ダイアログ
			{
				passwordBox.Visibility = Visibility.Visible;
				if ( dialogViewModel.InputStringMaxLength != uint.MaxValue)	// MaxLengthを指定あるとき
				{
					passwordBox.MaxLength = (int)dialogViewModel.InputStringMaxLength;
				}
				passwordBox.Focus();
				return true;
			}
			else
			{
				// 通知ウィンドウで HTMLコンテンツ からダイアログが表示指示されたとき
				if ((null != dialogViewModel) && (null != dialogViewModel.BrowserInputText))
				{
					if (dialogViewModel.BrowserInputText.IsPassword)
					{
						passwordBox.Visibility = Visibility.Visible;
						passwordBox.MaxLength = (int)dialogViewModel.BrowserInputText.MaxCharacters;
						passwordBox.Focus();
					}
					else
					{
						inputBox.Visibility = Visibility.Visible;
						inputBox.MaxLength = (int)dialogViewModel.BrowserInputText.MaxCharacters;
						inputBox.Focus();
					}
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// 業務処理ダイアログの表示を指示するイベントハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void dialogViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Only IsShowDialog is acted on: true shows the window, and false executes
			// CloseCommand if no button or timer already did, then queues the close.
			if (e.PropertyName.Equals("IsShowDialog"))
			{
				AppTrace.Info("IsShowDialog:" + dialogViewModel.IsShowDialog.ToString(), "[V:OKCancel]");

				if(dialogViewModel.IsShowDialog)
				{
					// Invoke makes the notifying thread wait until the modal ShowDialog returns,
					// while the non-modal case queues Show with BeginInvoke and returns at once.
					if (isModal)
					{
						// ダイアログをモーダルで表示する
						Dispatcher.Invoke(new ModalWindowShowDelegaet(ShowModalDialog));
					}
					else
					{
						// ダイアログをノンモーダルで表示する
						Dispatcher.BeginInvoke(new WindowShowCloseDelegate(ShowNoModalDialog));
					}
				}
				else
				{
					// 業務画面の表示を指示する。
					if(!isCloseCommandSent)
					{
						if(dialogViewModel.CloseCommand != null)
						{
							isCloseCommandSent = true;
							dialogViewModel.CloseCommand.Execute(null);
						}
					}
					
					// ダイアログを閉じる
					Dispatcher.BeginInvoke(new WindowShowCloseDelegate(CloseDialog));
				}
			}
		}

		//	ダイアログの表示（モーダル）
		private delegate bool? ModalWindowShowDelegaet();
		/// <summary>
		/// The timeout starts just before ShowDialog, which returns only when the window closes, so
		/// the timer runs while the dialog is up.
		/// </summary>
		private bool? ShowModalDialog()
		{
			AppTrace.Debug("Enter : ShowModlaDialog()", "[V:OKDialog]");
			
			// クローズコマンドが途中余計に発行されてしまうのを防ぐ為、発行してからここを通ってくるまで間が必要。
			// クロウズタイマーを設定
			SetCloseTimer(dialogViewModel.Timer);

			bool? check = ShowDialog();			
			
			AppTrace.Debug("Exit : ShowModlaDialog() : check = " + check, "[V:OKDialog]");
			return check;
		}
		
		//	ダイアログの表示（ノンモーダル）
		private delegate void WindowShowCloseDelegate();
		/// <summary>
		/// Starts the view model's timeout, then shows the window without blocking.
		/// </summary>
		private void ShowNoModalDialog()
		{
			AppTrace.Debug("Enter : ShowNoModalDialog()", "[V:OKDialog]");
			
			// クローズコマンドが途中余計に発行されてしまうのを防ぐ為、発行してからここを通ってくるまで間が必要。
			// クロウズタイマーを設定
			SetCloseTimer(dialogViewModel.Timer);
			
			Show();
			
			AppTrace.Debug("Exit : ShowNoModalDialog()", "[V:OKDialog]");
		}
		
		/// <summary>
		/// OKボタンクリックイベントハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ok_Click(object sender, RoutedEventArgs e)
		{
			AppTrace.Info("OKbutton Clicke", "[V:OKCancel]");

			// View mode reports true and closes. View-model mode stops the timer, passes
			// IsOKCancel=true and any typed text, and then executes CloseCommand; the window
			// itself closes only through the IsShowDialog=false path.
			if(isCalledFromView)
			{
				dialogResult = true;
				this.Close ();
			}
			else
			{
				if(closeTiemr != null)
				{
					// クローズタイマーが設定されていたら、停止する。
					closeTiemr.Stop();
					closeTiemr = null;
				}
				
				// ダイアログ結果をViewModelへ渡す。
				var args = new DialogEventArgs();
				args.IsOKCancel = true;
				// InputString is filled only for the two input types; other types leave it unset.
				// A browser input marked as password is typed into the password box.
				if(DialogType.YesNo_Text == m_dialogType)
				{
					args.InputString = (null != dialogViewModel.BrowserInputText && dialogViewModel.BrowserInputText.IsPassword) ? passwordBox.Password : inputBox.Text;
				}
				else if(DialogType.YesNo_Pass == m_dialogType)
				{
					args.InputString = passwordBox.Password;
				}
				dialogViewModel.SetDialogEventArgs(args);
				
				// 業務画面の表示を指示する。
				if(dialogViewModel.CloseCommand != null)
				{
					isCloseCommandSent = true;
					dialogViewModel.CloseCommand.Execute(null);
				}
			}
		}

		/// <summary>
		/// キャンセルボタンクリックイベントハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void cancel_Click(object sender, RoutedEventArgs e)
		{
			AppTrace.Info("Cancelbutton Click", "[V:OKCancel]");
			// The Cancel button and outside callers of CancelDialog end the dialog the same way.
			CancelDialog();
		}
		
		/// <summary>
		/// クローズタイマータイムアウトイベントの処理
		/// </summary>
		/// <remarks>業務処理画面の表示を開始を指示する</remarks>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CloseTimerExpire(object sender, EventArgs e)
		{
			AppTrace.Info("CloseTimerExpire", "[V:OKCancel]");
			
			// A null timer means a button or CloseDialog has already stopped it, so a late tick
			// only logs.
			if(closeTiemr != null)
			{
				// クローズタイマーが設定されていたら、停止する。
				closeTiemr.Stop();
				closeTiemr = null;

				// 業務処理画面の表示を指示する。

				// 2重にイベントを発行しないようにする（R_DEV_0311928 対応）
				isCloseCommandSent = true;
				// Unlike the button paths, the timeout executes CloseCommand without setting any
				// DialogEventArgs first.
				dialogViewModel.CloseCommand.Execute(null);
			}
			else
			{
				AppTrace.Info("Disposed CloseTimer", "[V:OKCancel]");
			}
		}

		/// <summary>
		/// Queued from the IsShowDialog=false notification; it stops any pending timeout so the
		/// timeout cannot fire after the window is gone.
		/// </summary>
		private void CloseDialog()
		{
			AppTrace.Info("OSCancelDialog is Closed", "[V:OKCancel]");
			if(closeTiemr != null)
			{
				// クローズタイマーが設定されていたら、停止する。
				closeTiemr.Stop();
				closeTiemr = null;
			}
			
			Close ();
		}

		/// <summary>
		/// The hook needs the window handle, which exists once the window is loaded; a left mouse
		/// press that reaches the window starts DragMove.
		/// </summary>
		private void OKCancelWindow_Loaded(object sender, RoutedEventArgs e)
		{
			AddHookWindowMessage();

			// マウスでのウィンドウドラッグ移動対応
			this.MouseLeftButtonDown += (param0, param1) =>
			{
				this.DragMove();
			};
		}

		private void OKCancelWindow_Initialized(object sender, EventArgs e)
		{
			// Enter from the remote-control command is turned into an OK button click, so it runs
			// through ok_Click, and the command is marked handled.
			AddHandler(STVCommand.EnterCommandInput, new RoutedEventHandler( 
				( sdr, args ) =>
				{
					okButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent, sdr));
					args.Handled = true;
				}));
				
			// yesno入力タイプのダイアログでは、TextBoxにフォーカスを設定する
			bool isSetTextBox = ShowTextAndPassBox();
			
			// Buttons get focus only when no input box has taken it.
			if(!isSetTextBox)
			{
				// OKボタンかキャンセルボタンにフォーカスを設定する
				if (this.m_isInitFocusOK)
				{
					this.okButton.Focus();
				}
				else
				{
					this.cancelButton.Focus();
				}
			}
		}

		/// <summary>
		/// フックウィンドウメッセージ 追加
		/// </summary>
		private void AddHookWindowMessage()
		{
			System.IntPtr hwnd = new WindowInteropHelper(this).Handle;
			HwndSource source = HwndSource.FromHwnd(hwnd);
			source.AddHook(new HwndSourceHook(this.WndProc));
		}

		/// <summary>
		/// テキストボックスがフォーカス失った時にIMEの無効
		/// </summary>
		private void inputBox_LostFocus(object sender, RoutedEventArgs e)
		{
			// Switches the IME off when the text box loses focus, so its input mode does not carry
			// over to other controls.
			InputMethod.Current.ImeState = InputMethodState.Off;
		}

	}
}
