/*
 * Holds the chapter-list panel, whose selection handler hands the work to the enclosing
 * EditorWindow, and a converter that shows millisecond values as hours:minutes:seconds.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Ixtevik.DTV_X.STVXEditor.View
{
    /// <summary>
    /// チャプター (区間) の一覧。選択はスライダーの区間と揃う (EditorWindow の SelectionSyncManager)
    /// </summary>
    public partial class EditorChapterListPanel : UserControl
    {
        public EditorChapterListPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 一覧の選択が変わった (スライダーに写した後): 選んだ区間へ再生位置を動かし、前に出し、再生を止める
        /// </summary>
        public void LBItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            EditorWindow window = Window.GetWindow(this) as EditorWindow;
            // Does nothing when the panel is not hosted in an EditorWindow.
            if (window == null)
            {
                return;
            }
            window.MoveSliderForSelectionChanged(LBItems, e);
            window.UpdateMostFrontSelectedItem(LBItems, e);
            window.PauseOnSelectionChaged(LBItems, e);
        }
    }

    /// <summary>
    /// 位置・長さ (ミリ秒) を h:mm:ss で表す
    /// </summary>
    public class PositionToTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any numeric value is taken as milliseconds: 3,725,000 gives 1:02:05, and hours do
            // not wrap at 24, so 90,000,000 gives 25:00:00.
            TimeSpan time = TimeSpan.FromMilliseconds(System.Convert.ToDouble(value));
            return string.Format("{0}:{1:mm\\:ss}", (int)time.TotalHours, time);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
