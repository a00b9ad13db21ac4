/*
 * Lists recorded contents from its ContentsListViewModel and reloads them each time the control is
 * loaded. Double-click and the play button play the selected item, resuming from where it stopped.
 * The delete button deletes every selected item after a yes/no confirmation.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Ixtevik.DTV_X.View.Dialog;
using Ixtevik.DTV_X.ViewModel;

namespace Ixtevik.DTV_X.View.SubWindow
{
    /// <summary>
    /// サブウインドウの録画一覧 (表示した時に一覧を読み込み、選んだ録画を再生・削除する)
    /// DataContext はサブウインドウのビューモデルの ContentsListViewModel。
    /// </summary>
    public partial class ContentsList : UserControl
    {
        public ContentsList()
        {
            InitializeComponent();
        }

        private ContentsListViewModel ViewModel
        {
            get { return this.DataContext as ContentsListViewModel; }
        }

        private void ContentsList_Loaded(object sender, RoutedEventArgs e)
        {
            // Does nothing when DataContext is not a ContentsListViewModel.
            if (ViewModel != null)
            {
                ViewModel.GetContentMetadataList();
            }
        }

        private void lbContents_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            PlaySelectedContent();
        }

        private void btnPlay_Click(object sender, RoutedEventArgs e)
        {
            PlaySelectedContent();
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // IDs are taken from all selected items, so several can be deleted at once. A click
            // with nothing selected does nothing.
            var contentIds = lbContents.SelectedItems.OfType<ContentMetadata>().Select(metadata => metadata.ContentId).ToArray();
            if (ViewModel == null || contentIds.Length == 0)
            {
                return;
            }
            if (!DialogManager.GetInstance().ShowOKCancelDialogForView(Window.GetWindow(this), DialogManager.MSG09_08, DialogType.YesNo, false))
            {
                return;
            }
            // The view model's multiple select flag is passed along with the IDs.
            ViewModel.DeleteRecordContents(contentIds, ViewModel.IsMultipleSelectMode);
        }

        /// <summary>
        /// 選んだ録画を前回の続きから再生する
        /// </summary>
        private void PlaySelectedContent()
        {
            // Only SelectedItem is used, so when several are selected just that one is played.
            var metadata = lbContents.SelectedItem as ContentMetadata;
            if (ViewModel != null && metadata != null)
            {
                ViewModel.StartFilePlay(metadata, true, PlayType.Normal);
            }
        }
    }
}
