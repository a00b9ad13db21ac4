using System;
using System.Windows;
using System.Windows.Controls;
using Ixtevik.DTV_X.View.CustomPopup;
using Ixtevik.DTV_X.Model;
using AppViewModel = Ixtevik.DTV_X.ViewModel;

namespace Ixtevik.DTV_X.View.CustomPopup
{
    /// <summary>
    /// バルーンを閉じる時のイベント通知Delegate
    /// </summary>
    public delegate void CloseCustomBalloonDele();

    /// <summary>
    /// 画面再表示確認チェック変更通知Delegate
    /// </summary>
    public delegate void RemainCheckChangeDele(Boolean isChecked);
}
