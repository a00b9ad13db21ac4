/*
 * Drives a form that checks a four-character password and then offers a password change. Typing
 * into AskPassword clears the alert and enables authorize only at length four. The authorize
 * command asks the shared RestrictPreferViewModel to verify the entry; success locks the password
 * box and enables the change button, failure clears the entry and shows the alert. The change
 * command forwards to the same instance and reopens the box; ReadSettings restores the starting
 * state.
 */
using System.Windows.Input;

namespace Ixtevik.DTV_X.ViewModel
{
	public class RestrictAuthorizePreferViewModel : PreferWorkspaceViewModel
	{
		private static RestrictAuthorizePreferViewModel _restrictAuthorizePreferViewModel;

		private RelayCommand _authorizePasswordCommand;
		private RelayCommand _changePasswordCommand;

		/// <summary>
		/// Null until first set, so the getter returns null before ReadSettings or the view assigns
		/// it.
		/// </summary>
		private string _askPassword;

		private bool _isShowAlertMessage;
		private bool _isEnableAuthorizeButton;
		private bool _isEnableChangePasswordButton;
		private bool _isEnablePasswordBox = true;

		private RestrictAuthorizePreferViewModel()
		{

		}

		public static RestrictAuthorizePreferViewModel GetInstance()
		{
			if (_restrictAuthorizePreferViewModel == null)
			{
				_restrictAuthorizePreferViewModel = new RestrictAuthorizePreferViewModel();
			}

			return _restrictAuthorizePreferViewModel;
		}

		public ICommand AuthorizePasswordCommand
		{
			get
			{
				if (_authorizePasswordCommand == null)
				{
					_authorizePasswordCommand = new RelayCommand(param => OnAuthorizePasswordCommand());
				}
				return _authorizePasswordCommand;
			}
		}

		public ICommand ChangePasswordCommand
		{
			get
			{
				if( _changePasswordCommand == null)
				{
					_changePasswordCommand = new RelayCommand(param => OnChangePasswordCommand());
				}
				return _changePasswordCommand;
			}
		}

		public void OnAuthorizePasswordCommand()
		{
			var authenticate = RestrictPreferViewModel.GetInstance().OnAuthorizePasswordCommand(this.AskPassword);

			if(authenticate == true)
			{
				this.IsEnablePasswordBox = false;
				this.IsEnableAuthorizeButton = false;
				this.IsEnableChangePasswordButton = true;
			}
			else
			{
				// Clearing comes before the alert because the AskPassword setter hides it; in
				// reverse order the alert would be switched straight back off.
				this.AskPassword = "";
				this.IsShowAlertMessage = true;
			}
		}


		public void OnChangePasswordCommand()
		{
			RestrictPreferViewModel.GetInstance().OnChangePasswordCommand();
			// The empty entry also disables the authorize button, since its length is not four.
			this.AskPassword = "";

			this.IsEnablePasswordBox = true;
			this.IsEnableChangePasswordButton = false;
		}

		#region プロパティ

		public WorkspaceViewModel Workspace
		{
			get
			{
				return _restrictAuthorizePreferViewModel;
			}
		}

		public string AskPassword
		{
			get
			{
				return _askPassword;
			}
			set
			{
				// Value must not be null because its Length is read; unlike the flag setters, this
				// notifies even when the text is unchanged.
				_askPassword = value;
				OnPropertyChanged("AskPassword");
				this.IsShowAlertMessage = false;
				this.IsEnableAuthorizeButton = (_askPassword.Length == 4);
			}
		}

		public bool IsEnableAuthorizeButton
		{
			get
			{
				return _isEnableAuthorizeButton;
			}
			set
			{
				if (_isEnableAuthorizeButton != value)
				{
					_isEnableAuthorizeButton = value;
					OnPropertyChanged("IsEnableAuthorizeButton");
				}
			}
		}

		public bool IsEnableChangePasswordButton
		{
			get
			{
				return _isEnableChangePasswordButton;
			}
			set
			{
				if(_isEnableChangePasswordButton != value)
				{
					_isEnableChangePasswordButton = value;
					OnPropertyChanged("IsEnableChangePasswordButton");
				}
			}
		}

		public bool IsEnablePasswordBox
		{
			get
			{
				return _isEnablePasswordBox;
			}
			set
			{
				if (_isEnablePasswordBox != value)
				{
					_isEnablePasswordBox = value;
					OnPropertyChanged("IsEnablePasswordBox");
				}
			}
		}

		public bool IsShowAlertMessage
		{
			get
			{
				return _isShowAlertMessage;
			}
			set
			{
				if (_isShowAlertMessage != value)
				{
					_isShowAlertMessage = value;
					OnPropertyChanged("IsShowAlertMessage");
				}
			}
		}
		#endregion

		#region PreferWorkspaceViewModelメソッド
		protected override int ReadSettings()
		{
			// Going through the setter also hides any alert, so the result is an empty entry, an
			// open password box and both buttons off; returns 0 in every case.
			this.AskPassword = "";
			this.IsEnablePasswordBox = true;
			this.IsEnableAuthorizeButton = false;
			this.IsEnableChangePasswordButton = false;

			return 0;
		}
		#endregion
	}
}
