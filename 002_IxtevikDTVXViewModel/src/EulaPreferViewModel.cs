/*
 * Shows the software licence agreement page with a fixed title and preface and Yes and No
 * commands. Both answers execute the inherited CloseCommand, so this class records no difference
 * between accepting and declining.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Ixtevik.DTV_X.Config;

namespace Ixtevik.DTV_X.ViewModel
{
    public class EulaPreferViewModel : PreferWorkspaceViewModel
    {
        #region シングルトン
        static EulaPreferViewModel _eulaPreferViewModel = null;
        /// <summary>
        /// Unlike the other setting pages, this constructor is public, so instances can be created
        /// directly.
        /// </summary>
        public EulaPreferViewModel()
        {
            this.DisplayName = _displayName;

            this.RequestClose += EulaPreferViewModel_RequestClose;
        }
        #endregion
        #region プロパティー
        private static readonly string _displayNameBase = AppConfig.AppName + " [ソフトウェア使用許諾書]";
        public override string DisplayName { get { return _displayName; } }
        private const string _displayName = "ソフトウェア使用許諾書";
        private const string _preface = "以下の「ソフトウェア使用許諾書」「個人情報の取り扱いについて」のすべての条項に同意いただける場合は[はい]を押してください。[いいえ]を押された場合は、このアプリケーションをご利用になれません。予めご了承ください。";
        public string Preface { get { return _preface; } }

        public WorkspaceViewModel Workspace { get { return _eulaPreferViewModel; } }
        #endregion

        #region コマンドのプロパティ及びメソッド
        #region プロパティ
        #region private フィールド
        RelayCommand _buttonYesCommand;
        RelayCommand _buttonNoCommand;
        #endregion


        /// <summary>
        /// Created on the first read and reused afterwards; the parameter is ignored.
        /// </summary>
        public ICommand ButtonYesCommand
        {
            get
            {
                if (_buttonYesCommand == null)
                {
                    _buttonYesCommand = new RelayCommand(param => this.OnButtonYesCommand());
                }
                return _buttonYesCommand;
            }
        }

        /// <summary>
        /// Created on the first read and reused afterwards; the parameter is ignored.
        /// </summary>
        public ICommand ButtonNoCommand
        {
            get
            {
                if (_buttonNoCommand == null)
                {
                    _buttonNoCommand = new RelayCommand(param => this.OnButtonNoCommand());
                }
                return _buttonNoCommand;
            }
        }
        #endregion

        #region イベント
        void EulaPreferViewModel_RequestClose(object sender, EventArgs e)
        {
        }
        #endregion

        #region コマンドメソッド
        /// <summary>
        /// Closes the page without storing the answer.
        /// </summary>
        public void OnButtonYesCommand()
        {
            CloseCommand.Execute(null);
        }

        /// <summary>
        /// Makes the same call as the Yes command.
        /// </summary>
        public void OnButtonNoCommand()
        {
            // 閉じるコマンド
            CloseCommand.Execute(null);

        }
        #endregion
        #endregion

    } //EulaPreferViewModel
}
