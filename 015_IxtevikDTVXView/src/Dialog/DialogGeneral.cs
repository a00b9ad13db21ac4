/*
 * Supplies dialogs with a width scaling factor: the constant 96 divided by whatever
 * DTV_X.Model.DeviceUtility.HorizontalPixelsPerInch returns.
 */
using System.Windows;

namespace Ixtevik.DTV_X.View.Dialog
{
    /// <summary>
    /// ダイアログ共通クラス
    /// </summary>
    internal static class DialogGeneral
    {
        #region// 横幅倍率を取得する
        public static double GetMagnification()
        {
            return 96 / DTV_X.Model.DeviceUtility.HorizontalPixelsPerInch();
        }
        #endregion
    }
}
