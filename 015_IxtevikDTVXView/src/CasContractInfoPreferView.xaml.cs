/*
 * Shows the contract-information settings screen bound to the view model from GetInstance, and
 * marks the settings as changed whenever the contract-status combo box closes its drop-down.
 */
using System;
using System.Windows.Controls;

namespace Ixtevik.DTV_X.View
{
    /// <summary>
    /// 契約情報設定画面
    /// </summary>
    public partial class CasContractInfoPreferView : UserControl
    {
        /// <summary>
        /// コンストラクタ．
        /// </summary>
        public CasContractInfoPreferView()
        {
            InitializeComponent();
            this.DataContext = Ixtevik.DTV_X.ViewModel.CasContractInfoPreferViewModel.GetInstance();
        }

        #region public property

        /// <summary>
        /// UI制御用のビューモデルを取得します．
        /// </summary>
        public ViewModel.CasContractInfoPreferViewModel ViewModel
        {
            get
            {
                // Yields null if DataContext has since been replaced by an object of another type.
                return this.DataContext as Ixtevik.DTV_X.ViewModel.CasContractInfoPreferViewModel;
            }
        }

        #endregion

        #region private method

        /// <summary>
        /// COMBOBOX選択完了イベントハンドラ
        /// </summary>
        /// <param name="sender">呼出し元オブジェクト</param>
        /// <param name="args">イベント引数</param>
        private void ContractStatus_DropDownClosed(object sender, EventArgs args)
        {
            // The flag is set on every close of the drop-down, even when the user closes it
            // without picking a different status.
            ViewModel.IsSettingChanged = true;
        }

        #endregion
    }
}
