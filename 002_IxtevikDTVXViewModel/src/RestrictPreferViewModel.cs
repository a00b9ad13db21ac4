/*
 * Drives the parental-restriction preferences pane as one shared instance. It shows either the
 * password-assign or the password-authorize sub-workspace, depending on whether the settings layer
 * reports a stored password, and swaps between them on the register and change-password commands.
 * A nested wrapper caches the entered password, starting at uint.MaxValue as the not-set marker,
 * and forwards password and level reads and writes to IAppSetting, passing the cached password
 * with each level write. The level edited in the pane is held locally and flagged through
 * IsSettingChanged, and leaving the pane with unsaved changes asks whether to save or discard.
 */
using Ixtevik.DTV_X.Model;
using Ixtevik.Tracer;
using System.Windows;

namespace Ixtevik.DTV_X.ViewModel
{
	/// <summary>
	/// 視聴制限ペインのViewModelです。
	/// このクラスはシングルトパターンで実装されています。
	/// 視聴制限はGetInstaceメソッドから参照して下さい。
	/// </summary>
	/// <remarks>
	///  [SW_DTV01] RS-SW-DTV01_SD_DTV-X_UM-03_20140406
	/// </remarks>
	public class RestrictPreferViewModel : PreferWorkspaceViewModel
	{
		#region メンバ変数

		private const string _displayName = "視聴制限";

		// 設定未登録用説明文
		private const string _prefaceAssign =
			"番組視聴時の年齢制限を設定するために暗証番号を登録します。\n" +
			"4桁の数字を入力して、[登録]ボタンをクリックしてください。\n" +
			"年齢制限のある番組を見ようとしたときに、ここで登録した暗証番号の入力が必要になります。";

		// 設定済み用説明文
		private const string _prefaceAuthorize =
			"視聴を制限する年齢を設定します。\n" +
			"暗証番号を入力して[確定]ボタンをクリックしてください。";

		// 変更を保存せずに別のページへ移るときの確認
		private const string MSG13_20 = "視聴制限の設定が変更されています。変更を保存しますか？";

		private static RestrictPreferViewModel _restrictPreferViewModel;

		/// <summary>
		/// Level being edited in the pane; uint.MaxValue is the value the settings layer reports
		/// when no level is stored, and WriteSettings never writes it.
		/// </summary>
		private uint _parentalLevel;

		/// <summary>
		/// True only after a password check succeeds; false locks the level controls.
		/// </summary>
		private bool _isEnableParentalLevel;

		/// <summary>
		/// Selects the Preface text: true gives the authorize wording, false the assign wording.
		/// </summary>
		private bool _isAuthrizeSubWorkspace;

		private WorkspaceViewModel _subWorkspace = RestrictAssignPreferViewModel.GetInstance();

		#endregion

		#region 生成・破棄処理

		private RestrictPreferViewModel() : base() { }

		/// <summary>
		/// Returns the one shared instance, creating it on the first call.
		/// </summary>
		public static RestrictPreferViewModel GetInstance()
		{
			if (_restrictPreferViewModel == null)
			{
				_restrictPreferViewModel = new RestrictPreferViewModel();
			}

			return _restrictPreferViewModel;
		}

		#endregion

		#region プロパティ

		public bool IsSetParentalLevel
		{
			get
			{
				// The settings layer returns uint.MaxValue when no level has been stored yet.
				if (LayerManager.GetInstance().IAppSetting.GetParentalLevel() != uint.MaxValue)
				{
					return true;
				}
				return false;
			}
		}

		#endregion

		#region メソッド(プロパティバインド、コマンド)

		// プロパティバインド、コマンド用メソッドを記入
		#region 登録ビューのRegisterButtonのコマンド
		/// <summary>
		/// AssignFormのRegisterButtonのコマンド
		/// </summary>
		/// <param name="newPassword"></param>
		public void OnAssignCommand(string newPassword)
		{
			// パスワードを登録
			// [SW_DTV-U1-01] SD_DTV-X_20140311(3.3.3 視聴制限【更新】)
			// パスワードを設定
			AppSettingWrapper.GetInstance().Password = uint.Parse(newPassword);

			// デフォルトワークスペースは指定する
			SetActiveSubWorkspace(RestrictAuthorizePreferViewModel.GetInstance());
			// The pane switches to the authorize form after registering. This happens whether or
			// not the wrapper accepted the value, for example when the entry is over 9999.
			RestrictAuthorizePreferViewModel.GetInstance().RestoreDB();
			// Raises the Preface change so the text switches to the authorize wording.
			IsAuthrizeSubWorkspace = true;
		}
		#endregion

		#region 認証ビューのAuthrizeButtonのコマンド
		/// <summary>
		/// AuthorizeFormのAuthorizeButtonのコマンド
		/// </summary>
		/// <param name="askPassword"></param>
		/// <returns></returns>
		public bool OnAuthorizePasswordCommand(string askPassword)
		{
			// [A_DTV05-93]
			// パスワードを設定
			if (AppSettingWrapper.GetInstance().IsDefaultPassword())
			{		// 仕様では許可されていないが念のため
				// [SW_DTV-U1-01] SD_DTV-X_20140311(3.3.3 視聴制限【更新】)
				// [NA_DTV03_ST02_071][NA_DTV03_ST02_081][NA_DTV03_ST02_088]
				// 初期値のときだけパスワードを確認する。
				// すでにパスワードがある場合は確認する必要はない。
				// （パスワードを変更している場合は、変更したと同時に認証を済ませているから。）
				if (LayerManager.GetInstance().IAppSetting.IsCorrectPassword(uint.Parse(askPassword)))
				{
					// Caches the verified password in the wrapper. Its cached value is still the
					// default here, so SetNewPassword receives the not-set marker as the old
					// password.
					AppSettingWrapper.GetInstance().Password = uint.Parse(askPassword);
				}
			}
			// Unlocks the level only when the entry equals the cached password. With 1234 cached,
			// "1234" gives true. "0000" gives false, and the setter then reverts the edited level
			// to the stored one.
			IsEnableParentalLevel = (AppSettingWrapper.GetInstance().Password == uint.Parse(askPassword));

			AppTrace.Debug("Pass=" + (IsEnableParentalLevel ? "OK" : "NG"), "[Prefer]");

			return IsEnableParentalLevel;
		}
		#endregion

		#region パスワードビューのReassignButtonのコマンド
		/// <summary>
		/// AuthorizeFormのReassignButtonのコマンド
		/// </summary>
		public void OnChangePasswordCommand()
		{
			// Returns to the assign form so that a new password can be entered.
			SetActiveSubWorkspace(RestrictAssignPreferViewModel.GetInstance());
			RestrictAssignPreferViewModel.GetInstance().RestoreDB();
			ParentalLevel = AppSettingWrapper.GetInstance().ParentalLevel;
			// Cleared after the level reset, because the ParentalLevel setter sets this flag
			// whenever the value differs.
			IsSettingChanged = false;
			// Locks the level controls; the setter also rereads the stored level.
			IsEnableParentalLevel = false;
			// Switches Preface back to the assign text.
			IsAuthrizeSubWorkspace = false;		// [A_DTV01-1131]
		}
		#endregion
		#endregion

		#region PreferWorkspaceViewModel

		/// <summary>
		/// メニューに表示される名前を返す。
		/// </summary>
		public override string DisplayName
		{
			get { return _displayName; }
		}

		// 設定テンプレート
		public string Preface
		{
			get
			{
				if (IsAuthrizeSubWorkspace)
				{
					// 設定済み用説明文
					return _prefaceAuthorize;
				}
				else
				{
					// 設定未登録用説明文
					return _prefaceAssign;
				}
			}
		}

		/// <summary>
		/// 認証ワークスペースが操作対象かどうか
		/// </summary>
        public bool IsAuthrizeSubWorkspace
        {
            get { return _isAuthrizeSubWorkspace; }
            // Preface depends on this flag, so its change is announced here. No change is raised
            // for the flag itself.
            set { _isAuthrizeSubWorkspace = value; OnPropertyChanged("Preface"); }
        }

		/// <summary>
		/// JumpWorkspaceでワークスペースを非表示にして通常のワークスペースに戻るために使ってる。
		/// </summary>
		public WorkspaceViewModel Workspace
		{
			get
			{
				return _restrictPreferViewModel;
			}
		}

		/// <summary>
		/// 視聴制限レベル
		/// </summary>
		public uint ParentalLevel
		{
			get
			{
				return _parentalLevel;
			}
			set
			{
				// Only a real change notifies and marks the pane dirty. Assigning the current
				// value leaves IsSettingChanged untouched.
				if (_parentalLevel != value)
				{
					_parentalLevel = value;
					OnPropertyChanged("ParentalLevel");
					IsSettingChanged = true;
				}
			}
		}

		/// <summary>
		/// 視聴制限レベルが設定してるかどうか
		/// </summary>
		public bool IsEnableParentalLevel
		{
			get
			{
				return _isEnableParentalLevel;
			}
			set
			{
				if (_isEnableParentalLevel != value)
				{
					_isEnableParentalLevel = value;
					OnPropertyChanged("IsEnableParentalLevel");
				}

				// These branches run on every assignment, even when the value did not change.
				// Locking discards any edited level by rereading the stored one. Unlocking while
				// no level is stored marks the pane dirty, so leaving it prompts to save.
				if (!value)
				{
					// 視聴制限レベルを消去
					ParentalLevel = AppSettingWrapper.GetInstance().ParentalLevel;
				}
				else
				{
					if (!IsSetParentalLevel)
					{
						IsSettingChanged = true;
					}
				}
			}
		}

		/// <summary>
		/// 設定の書き込み
		/// </summary>
		/// <returns></returns>
		protected override int WriteSettings()
		{
			// [SW_DTV-U1-01] SD_DTV-X_20140311(3.3.3 視聴制限【更新】)
			// シーケンス図の
			// パスワード設定(0000～9999 or 初期値(FFFFFFFF))
			// 適合する年齢定義
			// を参照してください。

			if (_parentalLevel != uint.MaxValue)	// [SW_DTV-U1-01]未設定･･･15に
			{
				// The wrapper sends its cached password along with the level.
				AppSettingWrapper.GetInstance().ParentalLevel = _parentalLevel;
			}

			return 0;
		}

		/// <summary>
		/// 設定の読み込み
		/// </summary>
		/// <returns></returns>
		protected override int ReadSettings()
		{
			// IsEnableParentalLevel変更する必要があるので順番は維持
			if (LayerManager.GetInstance().IAppSetting.HavePassword())
			{
				// With a stored password the pane opens on the authorize form; otherwise it opens
				// on the assign form.
				SetActiveSubWorkspace(RestrictAuthorizePreferViewModel.GetInstance());
				IsAuthrizeSubWorkspace = true;
			}
			else
			{
				SetActiveSubWorkspace(RestrictAssignPreferViewModel.GetInstance());
				IsAuthrizeSubWorkspace = false;
			}
            // Assigned to the field directly and before IsEnableParentalLevel is cleared. The
            // setter's reread then finds an equal value, so IsSettingChanged stays false after
            // loading.
            _parentalLevel = AppSettingWrapper.GetInstance().ParentalLevel;
			IsEnableParentalLevel = false;

			// Both sub-workspaces reload their data, whichever one is active.
			RestrictAssignPreferViewModel.GetInstance().ReadDB();
			RestrictAuthorizePreferViewModel.GetInstance().ReadDB();

			return 0;
		}
		/// <summary>
		/// 別のサブワークスペースがアクティブになったときに呼び出されます。
		/// このワークスペースは編集しました#Changedが設定されてるのに、
		/// 登録しないペインに変更した場合、変更された設定を元に戻す
		/// </summary>
		/// <param name="newSubWorkspace">非表示にするワークスペース</param>
		public override void InactiveWorkspace(PreferWorkspaceViewModel newSubWorkspace)
		{
			if (IsSettingChanged)
			{
				// Yes saves through WriteDB. No locks the controls, which reverts the level, and
				// only then clears the flag, since that revert can set it again.
				if (System.Windows.MessageBox.Show(MSG13_20, string.Empty, System.Windows.MessageBoxButton.YesNo) == System.Windows.MessageBoxResult.Yes)
				{
					//入力が無いときはエンターキーを押しても、登録ボタンが押せないようにするので、エラーメッセージはいらない
					WriteDB();
				}
				else
				{
					IsEnableParentalLevel = false;
					IsSettingChanged = false;
				}
			}
			// Base handling runs in every case, after any prompt.
			base.InactiveWorkspace(newSubWorkspace);
		}
		#endregion

		#region AppSettingWrapper

		/// <summary>
		/// IAppSettingと繋ぐ中継クラスです。
		/// </summary>
		private class AppSettingWrapper
		{
			/// <summary>
			/// パスワード未設定情報[SW-DTV01]
			/// </summary>
			private const uint PASSWORD_DEFAULT = 0xFFFFFFFF;

			private static AppSettingWrapper s_instance = null;

			/// <summary>
			/// Holds PASSWORD_DEFAULT until a value has been accepted by the settings layer.
			/// </summary>
			private uint m_password = PASSWORD_DEFAULT;

			#region 生成処理

			private AppSettingWrapper()
			{ }

			/// <summary>
			/// インスタンスを取得
			/// </summary>
			/// <returns></returns>
			public static AppSettingWrapper GetInstance()
			{
				if (s_instance == null)
				{
					s_instance = new AppSettingWrapper();
				}
				return s_instance;
			}
			#endregion

			#region パスワード

			/// <summary>
			/// ・[IDTV_005-PA0238]
			/// ・未設定の場合は、４桁固定の数字[A_DTV05-198:要変更]
			/// </summary>
			public uint Password
			{
				get
				{
					// 暗証番号
					AppTrace.Debug("Password: " + (IsDefaultPassword() ? "未設定" : "設定済み"), "[VM:Setting]");
					return m_password;
				}
				set
				{
					// Values above 9999, such as 12345, are rejected and leave the cache
					// unchanged; 0 to 9999 pass.
					if (9999u < value)
					{
						AppTrace.Error("Password: 最大4桁の10進数ではない", "[VM:Setting]");
						return;
					}

					IAppSetting appSetting = LayerManager.GetInstance().IAppSetting;
					// The cached value is passed as the old password, so before any acceptance the
					// settings layer receives the not-set marker.
					appSetting.SetNewPassword(m_password, value);

					// If the settings layer still reports no password, the cache falls back to the
					// not-set marker.
					if (!appSetting.HavePassword())
					{
						m_password = PASSWORD_DEFAULT;
						AppTrace.Error("Password: パスワードがない", "[VM:Setting]");
						return;
					}

					// The cache takes the new value only when the settings layer confirms it;
					// otherwise it keeps the previous one.
					if (appSetting.IsCorrectPassword(value))
					{
						m_password = value;
						AppTrace.Info("Password: パスワード変更成功", "[VM:Setting]");
						return;
					}

					AppTrace.Error("Password: 設定済みのパスワードと異なっていた", "[VM:Setting]");
				}
			}

			/// <summary>
			/// パスワードが初期値なら true を返す
			/// </summary>
			public bool IsDefaultPassword()
			{
				return PASSWORD_DEFAULT == m_password;
			}

			/// <summary>
			/// 視聴制限レベル
			/// </summary>
			/// <remarks>
			///  [SW_DTV01] RS-SW-DTV01_SD_DTV-X_UM-03_20140406
			/// </remarks>
			public uint ParentalLevel
			{
				get
				{
					// Always read from the settings layer, never cached here.
					return LayerManager.GetInstance().IAppSetting.GetParentalLevel();
				}
				set
				{
					// Every level write carries the cached password.
					LayerManager.GetInstance().IAppSetting.SetParentalLevel(value, m_password);
				}
			}
			#endregion
		}
		#endregion
	}
}
