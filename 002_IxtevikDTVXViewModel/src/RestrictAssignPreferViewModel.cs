/*
 * Drives a form where a four-character password is entered twice before it can be assigned.
 * Setting NewPassword or RenewPassword recomputes three flags: whether the second box is enabled,
 * whether a mismatch notice shows, and whether assign is enabled. A change notification is raised
 * only for a flag that flips. The assign command hands NewPassword to the shared
 * RestrictPreferViewModel instance, and ReadSettings routes empty strings through the setters,
 * turning every flag off.
 */
using System.Windows.Input;

namespace Ixtevik.DTV_X.ViewModel
{
	public class RestrictAssignPreferViewModel : PreferWorkspaceViewModel
	{
		private static RestrictAssignPreferViewModel _restrictAssignPreferViewModel;

		private RelayCommand _assignCommand;

		private string _newPassword = "";
		private string _renewPassword = "";

		private bool _isEnableRenewTextBox = false;
		private bool _isEnableAssignButton = false;
		private bool _isShowDisagreement = false;

		private RestrictAssignPreferViewModel()
		{

		}

		/// <summary>
		/// Creates the single instance on first call and returns it afterwards; the constructor is
		/// private, so this is the only way to get one.
		/// </summary>
		public static RestrictAssignPreferViewModel GetInstance()
		{
			if (_restrictAssignPreferViewModel == null)
			{
				_restrictAssignPreferViewModel = new RestrictAssignPreferViewModel();
			}

			return _restrictAssignPreferViewModel;
		}

		public ICommand AssignCommand
		{
			get
			{
				if (_assignCommand == null)
				{
					// Built on first read so bindings keep the same command object; the command
					// parameter is ignored.
					_assignCommand = new RelayCommand(param => OnAssignCommand());
				}
				return _assignCommand;
			}
		}

		public void OnAssignCommand()
		{
			// Only NewPassword is passed, since the setters enable assign only when RenewPassword
			// equals it.
			RestrictPreferViewModel.GetInstance().OnAssignCommand(NewPassword);
		}

		#region プロパティ

		public WorkspaceViewModel Workspace
		{
			get
			{
				return _restrictAssignPreferViewModel;
			}
		}

		/// <summary>
		/// Value must not be null because its Length is read; no notification is raised for
		/// NewPassword itself, only for flags that flip.
		/// </summary>
		public string NewPassword
		{
			get
			{
				return _newPassword;
			}
			set
			{
				_newPassword = value;
				if (_newPassword.Length == 4)
				{
					if (_isEnableRenewTextBox == false)
					{
						_isEnableRenewTextBox = true;
						OnPropertyChanged("IsEnableRenewTextBox");
					}
					// Compare only once the second entry is also four long, e.g. new "1234" with
					// renew "1243" shows the mismatch and disables assign, while "1234" hides it
					// and enables assign.
					if (_renewPassword.Length == 4)
					{
						if (_newPassword == _renewPassword)
						{
							if (_isShowDisagreement == true)
							{
								_isShowDisagreement = false;
								OnPropertyChanged("IsShowDisagreement");
							}
							if (_isEnableAssignButton == false)
							{
								_isEnableAssignButton = true;
								OnPropertyChanged("IsEnableAssignButton");
							}
						}
						else
						{
							if (_isShowDisagreement == false)
							{
								_isShowDisagreement = true;
								OnPropertyChanged("IsShowDisagreement");
							}
							if (_isEnableAssignButton == true)
							{
								_isEnableAssignButton = false;
								OnPropertyChanged("IsEnableAssignButton");
							}
						}
					}
					else
					{
						// Second entry still incomplete, so no mismatch is reported yet and assign
						// stays off.
						if (_isShowDisagreement == true)
						{
							_isShowDisagreement = false;
							OnPropertyChanged("IsShowDisagreement");
						}
						if (_isEnableAssignButton == true)
						{
							_isEnableAssignButton = false;
							OnPropertyChanged("IsEnableAssignButton");
						}
					}
				}
				else
				{
					// A first entry such as "123" or "12345" disables the second box and clears
					// both other flags, though RenewPassword keeps its text.
					if (_isEnableRenewTextBox == true)
					{
						_isEnableRenewTextBox = false;
						OnPropertyChanged("IsEnableRenewTextBox");
					}
					if (_isShowDisagreement == true)
					{
						_isShowDisagreement = false;
						OnPropertyChanged("IsShowDisagreement");
					}
					if (_isEnableAssignButton == true)
					{
						_isEnableAssignButton = false;
						OnPropertyChanged("IsEnableAssignButton");
					}
				}
			}
		}

		public string RenewPassword
		{
			get
			{
				return _renewPassword;
			}
			set
			{
				_renewPassword = value;
				// The first entry's length is not checked here; a four-character value can equal
				// _newPassword only when that is four long too.
				if (_renewPassword.Length == 4)
				{
					if (_newPassword == _renewPassword)
					{
						if (_isShowDisagreement == true)
						{
							_isShowDisagreement = false;
							OnPropertyChanged("IsShowDisagreement");
						}
						if (_isEnableAssignButton == false)
						{
							_isEnableAssignButton = true;
							OnPropertyChanged("IsEnableAssignButton");
						}
					}
					else
					{
						if (_isShowDisagreement == false)
						{
							_isShowDisagreement = true;
							OnPropertyChanged("IsShowDisagreement");
						}
						if (_isEnableAssignButton == true)
						{
							_isEnableAssignButton = false;
							OnPropertyChanged("IsEnableAssignButton");
						}
					}
				}
				else
				{
					if (_isShowDisagreement == true)
					{
						_isShowDisagreement = false;
						OnPropertyChanged("IsShowDisagreement");
					}
					if (_isEnableAssignButton == true)
					{
						_isEnableAssignButton = false;
						OnPropertyChanged("IsEnableAssignButton");
					}
				}
			}
		}

		public bool IsEnableRenewTextBox
		{
			get
			{
				return _isEnableRenewTextBox;
			}
			set
			{
				if (IsEnableRenewTextBox != value)
				{
					_isEnableRenewTextBox = value;
					OnPropertyChanged("IsEnableRenewTextBox");
				}
			}
		}

		public bool IsEnableAssignButton
		{
			get
			{
				return _isEnableAssignButton;
			}
			set
			{
				if (IsEnableAssignButton != value)
				{
					_isEnableAssignButton = value;
					OnPropertyChanged("IsEnableAssignButton");
				}
			}
		}

		public bool IsShowDisagreement
		{
			get
			{
				return _isShowDisagreement;
			}
			set
			{
				if (_isShowDisagreement != value)
				{
					_isShowDisagreement = value;
					OnPropertyChanged("IsShowDisagreement");
				}
			}
		}
		#endregion

		#region PreferWorkspaceViewModelメソッド
		protected override int ReadSettings()
		{
			// Setting NewPassword to empty already turns every flag off, so the explicit sets
			// below find equal values and raise nothing; returns 0 in every case.
			this.NewPassword = "";
			this.RenewPassword = "";
			this.IsEnableAssignButton = false;
			this.IsEnableRenewTextBox = false;

			return 0;
		}
		#endregion
	}
}
