/*
 * Code-behind for the main window. It opens and closes the search window as the content list's
 * SearchWindowViewModel changes, copies ListView selections into the ViewModels, starts drags of
 * the selected rows, and forwards drag-over and drop events to each list's DropSpecifications.
 */
using Ixtevik.STVXContentsManageApp.ViewModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixtevik.STVXContentsManageApp
{
    /// <summary>
    /// 録画番組の一覧、詳細、書き込みリスト。一覧と書き込みリストの間で番組をドラッグできる
    /// </summary>
    public partial class MainWindow : Window
    {
        private SearchWindow m_searchWindow;

        public MainWindow()
        {
            InitializeComponent();
            // Subscribes on Loaded because App assigns DataContext after the constructor has run,
            // so ViewModel would still be null here.
            Loaded += (sender, e) => ViewModel.ContentListViewModel.PropertyChanged += ContentListViewModel_PropertyChanged;
        }

        private ContentsManageViewModel ViewModel
        {
            get { return (ContentsManageViewModel)DataContext; }
        }

        /// <summary>
        /// 検索ウィンドウの ViewModel ができたら開き、なくなったら閉じる
        /// </summary>
        private void ContentListViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(ContentsListViewModel.SearchWindowViewModel))
            {
                return;
            }
            // Invoke runs the swap on the UI thread, whichever thread raised the change. Closing
            // first keeps at most one search window open, and a null ViewModel just closes it.
            Dispatcher.Invoke(() =>
            {
                m_searchWindow?.Close();
                m_searchWindow = null;
                SearchWindowViewModel searchWindowViewModel = ViewModel.ContentListViewModel.SearchWindowViewModel;
                if (searchWindowViewModel != null)
                {
                    // Owner keeps the search window above the main window.
                    m_searchWindow = new SearchWindow { DataContext = searchWindowViewModel, Owner = this };
                    m_searchWindow.Show();
                }
            });
        }

        private void ContentsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Copies the current selection into a new list of row ViewModels on every change.
            ViewModel.ContentListViewModel.SelectedContents = contentsList.SelectedItems.Cast<ContentsListItemViewModel>().ToList();
        }

        private void WriteList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ViewModel.WriterViewModel.SelectedWriteItems = writeList.SelectedItems.Cast<WriteItemViewModel>().ToList();
        }

        /// <summary>
        /// 選んだ行をドラッグする (データは行の ViewModel のリスト)
        /// </summary>
        private void List_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            var list = (ListView)sender;
            if (e.LeftButton == MouseButtonState.Pressed && list.SelectedItems.Count > 0)
            {
                List<object> items = list.SelectedItems.Cast<object>().ToList();
                // DoDragDrop blocks until the drag ends; the List<object> type is the format key
                // that WriterViewModel's DragOver and DragDrop test for.
                DragDrop.DoDragDrop(list, new DataObject(typeof(List<object>), items), DragDropEffects.Move);
            }
        }

        private void ContentsList_DragOver(object sender, DragEventArgs e)
        {
            ViewModel.ContentListViewModel.DropSpecifications.OnDragOver(sender, e);
        }

        private void ContentsList_Drop(object sender, DragEventArgs e)
        {
            ViewModel.ContentListViewModel.DropSpecifications.OnDragDrop(sender, e);
        }

        private void WriteList_DragOver(object sender, DragEventArgs e)
        {
            ViewModel.WriterViewModel.DropSpecifications.OnDragOver(sender, e);
        }

        private void WriteList_Drop(object sender, DragEventArgs e)
        {
            // The target ViewModel decides what a drop does; for the write list, it adds the
            // content list's selection rather than the dragged data.
            ViewModel.WriterViewModel.DropSpecifications.OnDragDrop(sender, e);
        }
    }
}
