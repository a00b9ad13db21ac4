/*
 * Backs the settings page for the remote recording reservation login: it holds a user name and
 * password that the view edits, and moves them to and from the stored connection parameter. Only
 * one page exists, handed out by GetInstance. The UserName and LoginPassword setters mark the page
 * as changed. ReadSettings and WriteSettings both fetch the stored parameter through
 * GetICommandParameter first, and return its error without touching anything if that fails.
 */
using Ixtevik.DigitalTV;
using Ixtevik.DTV_X.Model;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// リモート録画予約サービスのログイン情報 (ユーザー名・パスワード) の設定ページ
    /// </summary>
    public class LoginInformationPreferViewModel : PreferWorkspaceViewModel
    {
        private const string _displayName = "ログイン情報";
        private const string _preface = "リモート録画予約サービスにログインするユーザー名とパスワードを入力してください。";

        /// <summary>
        /// Created on the first GetInstance call and returned on every later call; the private
        /// constructor leaves GetInstance as the only way to get the page.
        /// </summary>
        private static LoginInformationPreferViewModel _loginInformationPreferViewModel;

        private string m_userName = string.Empty;
        private string m_loginPassword = string.Empty;

        private LoginInformationPreferViewModel()
        {
        }

        public static LoginInformationPreferViewModel GetInstance()
        {
            if (_loginInformationPreferViewModel == null)
            {
                _loginInformationPreferViewModel = new LoginInformationPreferViewModel();
            }
            return _loginInformationPreferViewModel;
        }

        public override string DisplayName
        {
            get { return _displayName; }
        }

        public string Preface
        {
            get { return _preface; }
        }

        /// <summary>
        /// ユーザー名
        /// </summary>
        public string UserName
        {
            get { return m_userName; }
            set
            {
                // Writing back an equal value does nothing, so re-setting the same text neither
                // marks the page as changed nor raises a change notice.
                if (m_userName == value)
                {
                    return;
                }
                m_userName = value;
                IsSettingChanged = true;
                OnPropertyChanged("UserName");
            }
        }

        /// <summary>
        /// パスワード (PasswordBox からビューが設定する)
        /// </summary>
        public string LoginPassword
        {
            get { return m_loginPassword; }
            set
            {
                if (m_loginPassword == value)
                {
                    return;
                }
                m_loginPassword = value;
                IsSettingChanged = true;
                OnPropertyChanged("LoginPassword");
            }
        }

        protected override int ReadSettings()
        {
            ICommandParameter parameter;
            int result = GetICommandParameter(out parameter);
            if (result != (int)Result.SUCCESS)
            {
                return result;
            }
            // The fields are set directly instead of through the setters, so loading stored values
            // does not set IsSettingChanged; the two notices are raised by hand instead. A null
            // stored value is shown as an empty string.
            m_userName = parameter.UserName ?? string.Empty;
            m_loginPassword = parameter.Password ?? string.Empty;
            OnPropertyChanged("UserName");
            OnPropertyChanged("LoginPassword");
            return (int)Result.SUCCESS;
        }

        protected override int WriteSettings()
        {
            ICommandParameter parameter;
            int result = GetICommandParameter(out parameter);
            if (result != (int)Result.SUCCESS)
            {
                return result;
            }
            // Only the user name and password are replaced in the freshly read parameter, so the
            // other connection settings in it are saved back as they were.
            parameter.UserName = m_userName;
            parameter.Password = m_loginPassword;
            return AppSetting.SetICommandParameter(parameter);
        }

        /// <summary>
        /// 保存されているリモート録画予約の接続設定を取得する
        /// </summary>
        /// <returns>0:成功, 0以外:エラー</returns>
        private int GetICommandParameter(out ICommandParameter parameter)
        {
            int result = AppSetting.GetICommandParameter(out parameter);
            if (!PixResult.IsSuccess(result) || parameter == null)
            {
                AppTrace.Error("GetICommandParameter: " + result, CATEGORY);
                // If the call returned 0 but gave no parameter, kProcNoData is returned instead,
                // so callers never see 0 without a parameter.
                return result == 0 ? AppConst.kProcNoData : result;
            }
            return (int)Result.SUCCESS;
        }
    }
}
