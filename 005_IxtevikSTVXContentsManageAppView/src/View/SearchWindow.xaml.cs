/*
 * Search window shell; MainWindow creates it with its ViewModel as DataContext and closes it.
 */
using System.Windows;

namespace Ixtevik.STVXContentsManageApp
{
    /// <summary>
    /// 録画番組の詳細検索 (検索条件の選択、登録、削除)。メインウィンドウが開閉する
    /// </summary>
    public partial class SearchWindow : Window
    {
        public SearchWindow()
        {
            InitializeComponent();
        }
    }
}
