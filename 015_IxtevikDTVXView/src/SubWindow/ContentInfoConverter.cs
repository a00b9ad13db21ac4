using System.Windows;

namespace Ixtevik.DTV_X.View.SubWindow
{
    /// <summary>
    /// コンテンツ情報表示用の変換 (一覧の各コンバータが共有する)
    /// </summary>
    internal static class ContentInfoConverter
    {
        /// <summary>
        /// true なら表示、false なら非表示 (行のレイアウトは保つ)
        /// </summary>
        public static Visibility ToVisibility(bool value)
        {
            return value ? Visibility.Visible : Visibility.Hidden;
        }
    }
}
